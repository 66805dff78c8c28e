/*
 * Checks how AppConfig keeps or drops fetcher and processor elements and ties processors to
 * fetchers, and how the basic loader of both record kinds reads name, type and active. The first
 * test traces one configuration through AppConfig; the theory feeds single elements through the
 * Load helper.
 */
using System;
using System.Linq;
using System.Xml;

using FetchAndProcess.Config;
using FetchAndProcess.WordCount;
using Xunit;

namespace FetchAndProcess.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void AppConfig_KeepsActiveLoadableRecordsAndTiesEachProcessorToItsFetchers()
        {
            // Expected trace: 'asleep' and 'off' are inactive, 'unknown' and 'lost' have no
            // binary, and 'broken' has a binary whose DLL cannot load, so CreatePlugIn returns
            // null for those three. The 'fetchers' value is split on commas and trimmed, so "
            // second" becomes "second".
            AppConfig cfg = new AppConfig(TestFiles.Config(
                "<General><FetcherBin type='Broken' dll='/nonexistent/Broken.dll'/></General><Fetchers>"
                + "<Fetcher name='first' type='TextFile' file='f'/>"
                + "<Fetcher name='asleep' type='TextFile' active='false' file='f'/>"
                + "<Fetcher name='unknown' type='NoSuchType' file='f'/>"
                + "<Fetcher name='broken' type='Broken' file='f'/>"
                + "<Fetcher name='second' type='TextFile' file='f'/>"
                + "<Fetcher name='untied' type='TextFile' file='f'/>"
                + "</Fetchers><Processors>"
                + "<Processor name='both' type='WordCount' fetchers='first, second'/>"
                + "<Processor name='off' type='WordCount' active='false' fetchers='first'/>"
                + "<Processor name='lost' type='NoSuchType' fetchers='first'/>"
                + "</Processors>"));

            // FetcherRecords keeps document order, because records are appended as the Fetcher
            // elements are walked.
            Assert.Equal(new[] { "first", "second", "untied" }, cfg.FetcherRecords.Select(r => r.FetcherName));
            ProcessorRecord both = Assert.Single(cfg.getProcesserListAssociatedWithFetcher("first"));
            // Assert.Same holds because AppConfig builds one ProcessorRecord before the split loop
            // and adds that same object to each fetcher's list.
            Assert.Same(both, Assert.Single(cfg.getProcesserListAssociatedWithFetcher("second")));
            Assert.Equal("both", both.processorConfig.ProcessorName);
            // AssemblyDllName comes from the bin's dll attribute, which TestFiles.Config sets to
            // the example assembly's location.
            Assert.Equal(typeof(WordCountProcessor).Assembly.Location, both.AssemblyDllName);
            // A fetcher with no processor gets null from TryGetValue, not an empty list.
            Assert.Null(cfg.getProcesserListAssociatedWithFetcher("untied"));
            Assert.Null(cfg.appgeneralConfig.GetFetcherBin("NoSuchType"));
        }

        [Theory]
        [InlineData("Fetcher")]
        [InlineData("Processor")]
        public void LoadBasicConfiguration_ReadsNameTypeAndActive(string kind)
        {
            // With no active attribute the record counts as active.
            Assert.Equal((true, "n", "t", true), Load($"<{kind} name='n' type='t'/>"));
            Assert.Equal((true, "n", "t", false), Load($"<{kind} name='n' type='t' active='False'/>"));
            // A missing name makes the load fail and leaves every field at its default.
            Assert.Equal((false, null, null, false), Load($"<{kind} type='t'/>"));
            // The name is still set when only the type is missing, so a failed record can hold a
            // name.
            Assert.Equal((false, "kept", null, false), Load($"<{kind} name='kept'/>"));
            Assert.Throws<FormatException>(() => Load($"<{kind} name='n' type='t' active='yes'/>"));
        }

        /// <summary>
        /// Loads the element into the example's record of its kind and returns what was read.
        /// </summary>
        private static (bool, string, string, bool) Load(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            // The element name picks the example record type, so both kinds run through one
            // theory.
            if (doc.DocumentElement.Name == "Fetcher")
            {
                TextFileFetcherConfig f = new TextFileFetcherConfig();
                return (f.LoadBasicConfiguration(doc.DocumentElement), f.FetcherName, f.FetcherType, f.isActive);
            }
            WordCountProcessorConfig p = new WordCountProcessorConfig();
            return (p.LoadBasicConfiguration(doc.DocumentElement), p.ProcessorName, p.ProcessorType, p.isActive);
        }
    }
}
