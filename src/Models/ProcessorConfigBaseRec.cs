using System;
using log4net;
using System.Reflection;
using System.Xml;

namespace FetchAndProcess.Models
{
    /// <summary>
    /// Purpose of all these abstract models is to act as contract between one more
    /// interface that provides the Interal Context of Operations for the module.
    /// And provides a contract to write all the C-Sharp Code.
    /// 
    /// Also, the plug-In Module should return this type when caller requests it. 
    /// with respective properties filled appropriately.
    /// This same configuration record when passed to the vendor module, should be able 
    /// to provide it with all the needed configuration/ dependency etc. 
    /// </summary>
    public abstract class ProcessorConfigBaseRec
    {
        #region Constants
        private const string nameAttrString = "name"; //Name of the processor.
        private const string typeAttrStr = "type"; // Lookup for this name to Get the Type. The Input Xml Has to be right.
        private const string activeAttrString = "active";  ///Is this active.
        #endregion
        #region Properties
        protected string _ProcessorName;
        protected string _ProcessorType;

        protected bool _isActive;
        #endregion

		public string ProcessorType { get { return _ProcessorType; } }
        public string ProcessorName { get { return _ProcessorName; } }
        public bool isActive { get { return _isActive; } }
        /// <summary>
        /// Reads name, type and active from the processor element. The node must be an element,
        /// because Attributes is null otherwise. Returns false at the first missing required
        /// attribute, and fields set before that point keep their new values.
        /// </summary>
        public bool LoadBasicConfiguration(XmlNode fetcherNode)
        {
            bool isSuccess = true;

           XmlAttribute attrib = null; //Attr Reference Temp.

           attrib = fetcherNode.Attributes[nameAttrString];
           // A missing name is logged only at Debug level, while a missing type is logged as
           // Fatal.
           if (attrib == null)
           {
               log.DebugFormat("AttributeMissing : name :  For Processor Record ");
               return false;
           }
           this._ProcessorName = attrib.Value;
            log.DebugFormat("Name: " + ProcessorName);
           attrib = fetcherNode.Attributes[typeAttrStr];

           if (attrib == null)
           {
               log.FatalFormat("AttributeMissing : type :  For Processor Record ");
               return false;
           }

           this._ProcessorType = attrib.Value;


          // The default must be set before the lookup so that an absent attribute leaves the
          // processor active.
          this._isActive = true; // Assume Active in Case there is no node & value.
           attrib = fetcherNode.Attributes[activeAttrString];
           if (attrib != null)
           {
               // Only "true" or "false" in any letter case is accepted; text such as "1" or "yes"
               // throws FormatException instead of returning false.
               this._isActive =  Convert.ToBoolean(attrib.Value);
           }
           
          
            return isSuccess;
        }
        #region Protected Constructor. Only derived classes create instances.

        protected ProcessorConfigBaseRec()
        {

        }
        #endregion

        /// <summary>
        /// The logger is named after this base class, not after the derived type.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
