using System;
using System.Collections.Generic;
using System.Xml;

namespace FetchAndProcess.Config
{
    /// <summary>
    /// The General section of the configuration: the FetcherBin and ProcessorBin elements, each
    /// naming the DLL of one plug-in type.
    /// </summary>
    public class AppGeneralConfig
    {
        private List<FetcherAndProcessorBin> _fetcherBins;
        private List<FetcherAndProcessorBin> _processorBins;

        public AppGeneralConfig(XmlNode rootNode)
        {
            _fetcherBins = ReadBins(rootNode, "General/FetcherBin");
            _processorBins = ReadBins(rootNode, "General/ProcessorBin");
        }

        /// <summary>
        /// Returns the fetcher binary of this type, or null when the General section has none.
        /// </summary>
        public FetcherAndProcessorBin GetFetcherBin(string fetcherType)
        {
            return _fetcherBins.Find(b => b.Type == fetcherType);
        }

        /// <summary>
        /// Returns the processor binary of this type, or null when the General section has none.
        /// </summary>
        public FetcherAndProcessorBin GetProcessorBin(string processorType)
        {
            return _processorBins.Find(b => b.Type == processorType);
        }

        private static List<FetcherAndProcessorBin> ReadBins(XmlNode rootNode, string xpath)
        {
            List<FetcherAndProcessorBin> bins = new List<FetcherAndProcessorBin>();
            foreach (XmlElement binNode in rootNode.SelectNodes(xpath))
            {
                bins.Add(new FetcherAndProcessorBin(binNode.GetAttribute("type"), binNode.GetAttribute("dll")));
            }
            return bins;
        }
    }
}
