using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

using log4net;

using FetchAndProcess.Models;

namespace FetchAndProcess.WordCount
{
    /// <summary>
    /// Processor record of the word count: name, type and active only.
    /// </summary>
    public class WordCountProcessorConfig : ProcessorConfigBaseRec
    {
    }

    /// <summary>
    /// Example processor that counts the lines and words each fetcher returned, and prints the
    /// counts per fetcher in its summary.
    /// </summary>
    public class WordCountProcessor : ProcessInterface, ReportSummaryIntf
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // Every call gets a new instance and items are processed in parallel, so the counts
        // (lines, words per fetcher name) are static and taken under their lock.
        private static readonly SortedDictionary<string, long[]> _counts = new SortedDictionary<string, long[]>();

        /// <summary>
        /// Builds the record from the Processor element, or null when name or type is missing.
        /// </summary>
        public ProcessorConfigBaseRec getConfiguration(XmlNode processorNode)
        {
            WordCountProcessorConfig rec = new WordCountProcessorConfig();
            return rec.LoadBasicConfiguration(processorNode) ? rec : null;
        }

        public bool processrawData(String fetcherName, Object rawDatatoProcess, ProcessorConfigBaseRec processorConfigObject)
        {
            string[] lines = (string[])rawDatatoProcess;
            long words = 0;
            foreach (string line in lines)
            {
                words += line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Length;
            }
            log.DebugFormat("{0} counted {1} lines, {2} words from Fetcher : {3}", processorConfigObject.ProcessorName, lines.Length, words, fetcherName);
            lock (_counts)
            {
                long[] count;
                if (!_counts.TryGetValue(fetcherName, out count))
                {
                    count = new long[2];
                    _counts[fetcherName] = count;
                }
                count[0] += lines.Length;
                count[1] += words;
            }
            return true;
        }

        public bool reportSummary()
        {
            lock (_counts)
            {
                foreach (var entry in _counts)
                {
                    Console.WriteLine("{0} : {1} lines, {2} words", entry.Key, entry.Value[0], entry.Value[1]);
                }
            }
            return true;
        }
    }
}
