using System;

using System.Xml;

namespace FetchAndProcess.Models
{
    /// <summary>
    /// Processor contract; processrawData receives the raw result a fetcher produced, which may be
    /// null when no fetcher class matched.
    /// </summary>
    public interface ProcessInterface
    {
        /* Build a ProcessorConfigurationRecord based this Processor routine */
        ProcessorConfigBaseRec getConfiguration(XmlNode processorNode);


        /* process extracted raw data 
         * Input        : 1. Fetcher Name
         *              : 2. rawData extracted by Fetcher's crawler
         *              : 3. Processor Configuration object, this method is expected to convert
         *                      it to specific configuration type  
         */
        bool processrawData( String fetcherName, Object rawDatatoProcess, ProcessorConfigBaseRec processorConfigObject);
    }
}
