using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

using log4net;

using FetchAndProcess.Models;

namespace FetchAndProcess.Config
{
    /// <summary>
    /// The application configuration read from one XML file: the plug-in binaries, the active
    /// fetcher records and the active processors tied to each fetcher. Every record is built by
    /// its own plug-in through getConfiguration.
    /// </summary>
    public class AppConfig
    {
        private const string fetcherInterfaceStr = "FetchAndProcess.Models.FetcherInterface";
        private const string processorInterfaceStr = "FetchAndProcess.Models.ProcessInterface";

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private Dictionary<string, List<ProcessorRecord>> _processorsByFetcher = new Dictionary<string, List<ProcessorRecord>>();

        public AppGeneralConfig appgeneralConfig { get; private set; }
        public List<FetcherConfigBaseRec> FetcherRecords { get; private set; }

        /// <summary>
        /// Loads the file. An element whose type has no binary, whose DLL does not load, or whose
        /// record is null or inactive is left out; the rest loads.
        /// </summary>
        /// <param name="xmlFilePath">Path of the configuration file</param>
        public AppConfig(string xmlFilePath)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(xmlFilePath);
            XmlElement root = doc.DocumentElement;

            appgeneralConfig = new AppGeneralConfig(root);
            FetcherRecords = new List<FetcherConfigBaseRec>();

            foreach (XmlElement fetcherNode in root.SelectNodes("Fetchers/Fetcher"))
            {
                FetcherAndProcessorBin bin = appgeneralConfig.GetFetcherBin(fetcherNode.GetAttribute("type"));
                FetcherInterface fetcher = CreatePlugIn(bin, fetcherInterfaceStr, fetcherNode) as FetcherInterface;
                if (fetcher == null)
                {
                    continue;
                }
                FetcherConfigBaseRec rec = fetcher.getConfiguration(fetcherNode);
                if (rec != null && rec.isActive)
                {
                    FetcherRecords.Add(rec);
                }
            }

            foreach (XmlElement processorNode in root.SelectNodes("Processors/Processor"))
            {
                FetcherAndProcessorBin bin = appgeneralConfig.GetProcessorBin(processorNode.GetAttribute("type"));
                ProcessInterface processor = CreatePlugIn(bin, processorInterfaceStr, processorNode) as ProcessInterface;
                if (processor == null)
                {
                    continue;
                }
                ProcessorConfigBaseRec rec = processor.getConfiguration(processorNode);
                if (rec == null || !rec.isActive)
                {
                    continue;
                }
                ProcessorRecord procRec = new ProcessorRecord(bin.Dll, rec);

                // A processor joins the list of every fetcher named in its fetchers attribute.
                foreach (string name in processorNode.GetAttribute("fetchers").Split(','))
                {
                    string fetcherName = name.Trim();
                    if (!_processorsByFetcher.ContainsKey(fetcherName))
                    {
                        _processorsByFetcher[fetcherName] = new List<ProcessorRecord>();
                    }
                    _processorsByFetcher[fetcherName].Add(procRec);
                }
            }
        }

        /// <summary>
        /// Returns the processors tied to the fetcher, or null when none is.
        /// </summary>
        public List<ProcessorRecord> getProcesserListAssociatedWithFetcher(string fetcherName)
        {
            List<ProcessorRecord> procList = null;
            _processorsByFetcher.TryGetValue(fetcherName, out procList);
            return procList;
        }

        /// <summary>
        /// Creates the first class in the binary's DLL that implements the named interface, found
        /// the way the managers find it. Returns null, after logging why, when there is no binary,
        /// the DLL does not load or no class matches.
        /// </summary>
        private static object CreatePlugIn(FetcherAndProcessorBin bin, string interfaceStr, XmlElement node)
        {
            if (bin == null)
            {
                log.FatalFormat("Binary Missing for {0} : {1} of type : {2}", node.Name, node.GetAttribute("name"), node.GetAttribute("type"));
                return null;
            }
            Assembly assemblyRef = null;
            try
            {
                assemblyRef = Assembly.LoadFrom(bin.Dll);
            }
            catch (Exception e)
            {
                log.FatalFormat("Unable to Load DLL : {0} : {1}", bin.Dll, e.Message);
                return null;
            }
            foreach (Type type in assemblyRef.GetTypes())
            {
                if (type.IsClass && type.GetInterface(interfaceStr) != null)
                {
                    return Activator.CreateInstance(type);
                }
            }
            log.FatalFormat("No Class implements {0} in DLL : {1}", interfaceStr, bin.Dll);
            return null;
        }
    }
}
