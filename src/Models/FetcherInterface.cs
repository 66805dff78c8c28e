using System;

using System.Xml;

namespace FetchAndProcess.Models
{
    /// <summary>
    /// Implemented by dynamically loaded fetcher classes, which need a parameterless constructor
    /// for Activator.CreateInstance.
    /// </summary>
    public interface FetcherInterface
    {
        /* Build a FetcherConfigurationRecord based this Fetcher routine */
        FetcherConfigBaseRec getConfiguration(XmlNode fetcherNode);


        /* Crawl data 
         * return : return whatever the data (single object or array) raw data that will be
         *          passed to Process() for parsing and proeccing 
         */
        Object crawlForData(FetcherConfigBaseRec configRec );
    }
}
