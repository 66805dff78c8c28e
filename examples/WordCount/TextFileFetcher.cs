using System;
using System.IO;
using System.Reflection;
using System.Xml;

using log4net;

using FetchAndProcess.Models;

namespace FetchAndProcess.WordCount
{
    /// <summary>
    /// Fetcher record of a text file: name, type and active, plus the path in the file attribute.
    /// </summary>
    public class TextFileFetcherConfig : FetcherConfigBaseRec
    {
        public string FilePath { get; set; }
    }

    /// <summary>
    /// Example fetcher that returns the lines of the text file its record names.
    /// </summary>
    public class TextFileFetcher : FetcherInterface
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Builds the record from the Fetcher element, or null when name or type is missing.
        /// </summary>
        public FetcherConfigBaseRec getConfiguration(XmlNode fetcherNode)
        {
            TextFileFetcherConfig rec = new TextFileFetcherConfig();
            if (!rec.LoadBasicConfiguration(fetcherNode))
            {
                return null;
            }
            rec.FilePath = ((XmlElement)fetcherNode).GetAttribute("file");
            return rec;
        }

        public Object crawlForData(FetcherConfigBaseRec configRec)
        {
            TextFileFetcherConfig rec = (TextFileFetcherConfig)configRec;
            log.DebugFormat("Reading {0} for Fetcher : {1}", rec.FilePath, rec.FetcherName);
            return File.ReadAllLines(rec.FilePath);
        }
    }
}
