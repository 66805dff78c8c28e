using System;
using log4net;
using System.Reflection;


using FetchAndProcess.Models;


namespace FetchAndProcess.QueuMgr
{
	public  class QueueWorkItem
    {
		private const string interfaceStr = "FetchAndProcess.Models.ProcessInterface";

        #region Properties
        public QUEUE_WORK_ITEM_TYPE cmdType { get; private set; } //Inidclate whether this is an init command or nzormal command.
        public Object ConfigRecord { get; private set; }
        public Object ResultRecord { get; private set; }
        public Guid uniqueID { get; private set; }
        #endregion
        #region Constructor and Initializer
        /// <summary>
        /// Ctor to Load Query Work Item
        /// </summary>
        /// <param name="workType"></param>
        /// <param name="ConfigRec"></param>
        public QueueWorkItem( QUEUE_WORK_ITEM_TYPE workType, Object ConfigRec , Object resultRec)
        {
            this.cmdType = workType;
            this.ConfigRecord = ConfigRec;
            this.ResultRecord = resultRec;
            // Each construction gets a fresh Guid, so two items built from the same records still
            // differ.
            this.uniqueID = Guid.NewGuid();

        }//end of Constructor
        #endregion

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }//end of Class.
}
