/*
 * Runs the pipeline end to end and in parts: through Program.Main, the fetch stage alone, the
 * process stage alone on hand-queued items, and both stages with failing pieces. The queue and the
 * WordCount counts are static and keyed by fetcher name, so each test uses its own name prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FetchAndProcess.Config;
using FetchAndProcess.FetcherAndProcessor;
using FetchAndProcess.Models;
using FetchAndProcess.QueuMgr;
using Xunit;

namespace FetchAndProcess.Tests
{
    public class PipelineTests
    {
        [Fact]
        public void Main_RunsTheWholePipelineAndPrintsTheCountsOfEachActiveFetcher()
        {
            // With no argument, Main prints the usage line and returns 1 before any configuration
            // is read.
            Assert.Equal(1, Program.Main(new string[0]));

            // ReadAllLines turns a.txt into "alpha beta", "  gamma" and "", which gives 3 lines
            // and 2+1+0 = 3 words. b.txt gives 1 line and 4 words. mainOff is named by the
            // processor but is inactive, so it is never fetched.
            string config = TestFiles.Config("<Fetchers>"
                + $"<Fetcher name='mainA' type='TextFile' file='{TestFiles.Text("a.txt", "alpha beta\n  gamma\n\n")}'/>"
                + $"<Fetcher name='mainB' type='TextFile' file='{TestFiles.Text("b.txt", "one two three four\n")}'/>"
                + $"<Fetcher name='mainOff' type='TextFile' active='false' file='{TestFiles.Text("c.txt", "x\n")}'/>"
                + "</Fetchers><Processors><Processor name='counts' type='WordCount' fetchers='mainA, mainB, mainOff'/></Processors>");

            // Run bounds the call to 30 seconds, so a pipeline that never ends fails the test
            // instead of hanging it.
            string output = TestFiles.Run(() => Assert.Equal(0, Program.Main(new[] { config })));

            Assert.Contains("mainA : 3 lines, 3 words", output);
            Assert.Contains("mainB : 1 lines, 4 words", output);
            Assert.DoesNotContain("mainOff :", output);
        }

        [Fact]
        public void KickOffDataFetcher_QueuesEachFetchedResultThenTheEndMarker()
        {
            AppConfig cfg = new AppConfig(TestFiles.Config("<Fetchers>"
                + $"<Fetcher name='fetchA' type='TextFile' file='{TestFiles.Text("fa.txt", "a\nb\n")}'/>"
                + $"<Fetcher name='fetchB' type='TextFile' file='{TestFiles.Text("fb.txt", "c\n")}'/>"
                + "</Fetchers>"));

            List<QueueWorkItem> items = new List<QueueWorkItem>();
            TestFiles.Run(() =>
            {
                FetcherManager.KickOffDataFetcher(cfg);
                // Exactly three items are expected: one result per fetcher, then the end marker.
                items.AddRange(new[] { QueueManager.Dequeue(), QueueManager.Dequeue(), QueueManager.Dequeue() });
            });

            Assert.Equal(QUEUE_WORK_ITEM_TYPE.PROCESS_END, items[2].cmdType);
            // The two results are keyed by fetcher name, because the test does not assume which
            // fetcher finished first.
            Dictionary<string, object> results = items.Take(2).ToDictionary(w => ((FetcherConfigBaseRec)w.ConfigRecord).FetcherName, w => w.ResultRecord);
            // A trailing newline adds no empty line in ReadAllLines, so "a\nb\n" gives two lines.
            Assert.Equal(new[] { "a", "b" }, results["fetchA"]);
            Assert.Equal(new[] { "c" }, results["fetchB"]);
        }

        [Fact]
        public void kickOffProcessingData_SkipsItemsWithoutRecordOrDataOrThatAProcessorFailsOnAndStillRunsTheEndGame()
        {
            // The file is never read, because this test queues its own items instead of running
            // the fetcher.
            AppConfig cfg = new AppConfig(TestFiles.Config("<Fetchers>"
                + $"<Fetcher name='procA' type='TextFile' file='unused'/>"
                + "</Fetchers><Processors><Processor name='counts' type='WordCount' fetchers='procA'/></Processors>"));
            FetcherConfigBaseRec rec = cfg.FetcherRecords[0];

            // The test expects the items with a null record or null data, and the string that is
            // not a string array, to be skipped without ending the run.
            QueueManager.EnqueueWorkItem(null, new[] { "no record" });
            QueueManager.EnqueueWorkItem(rec, null);
            QueueManager.EnqueueWorkItem(rec, "not lines");
            QueueManager.EnqueueWorkItem(rec, new[] { "one two", "three" });
            QueueManager.EnqueueWorkItem(rec, new[] { "four" });
            QueueManager.EnqueueEndOfWork();
            string output = TestFiles.Run(() => DataProcessManager.kickOffProcessingData(cfg));

            // Only the last two items count: "one two" and "three" give 2 lines and 3 words, and
            // "four" gives 1 line and 1 word, for 3 lines and 4 words in total.
            Assert.Contains("procA : 3 lines, 4 words", output);
        }

        [Fact]
        public void Pipeline_WithAFetcherNoProcessorIsTiedToATypeWithoutBinaryAndAFailingFetcher_StillRunsTheEndGame()
        {
            // loneA counts 1 line and 3 words. loneUntied reads the same file but has no
            // processor, loneMissing is dropped by AppConfig, and loneUnreadable's read throws,
            // yet the end game must still print.
            string text = TestFiles.Text("lone.txt", "some words here\n");
            AppConfig cfg = new AppConfig(TestFiles.Config("<Fetchers>"
                + $"<Fetcher name='loneA' type='TextFile' file='{text}'/>"
                + $"<Fetcher name='loneUntied' type='TextFile' file='{text}'/>"
                + $"<Fetcher name='loneMissing' type='NoSuchType' file='{text}'/>"
                + "<Fetcher name='loneUnreadable' type='TextFile' file='/nonexistent/lone.txt'/>"
                + "</Fetchers><Processors><Processor name='counts' type='WordCount' fetchers='loneA'/></Processors>"));

            string output = TestFiles.Run(() =>
            {
                FetcherManager.KickOffDataFetcher(cfg);
                DataProcessManager.kickOffProcessingData(cfg);
            });

            Assert.Contains("loneA : 1 lines, 3 words", output);
            Assert.DoesNotContain("loneUntied :", output);
        }
    }
}
