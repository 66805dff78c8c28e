/*
 * Runs queued fetch results through plugin processors loaded from DLLs, then runs a summary step
 * once the queue's end marker arrives. kickOffProcessingData stores the config and runs the
 * dispatch loop on the calling thread. The loop hands each dequeued item to a thread-pool worker
 * and tracks workers with a shared CountdownEvent. Each worker finds the processor records for the
 * item's fetcher, loads every listed DLL, and calls processrawData on each class implementing the
 * processing interface. On the end marker, the loop waits for the countdown and then calls
 * reportSummary on summary classes for every configured fetcher.
 */
using FetchAndProcess.Config;
using FetchAndProcess.QueuMgr;
using log4net;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using FetchAndProcess.Models;
namespace FetchAndProcess.FetcherAndProcessor
{
    public class DataProcessManager
    {
        /// <summary>
        /// The private constructor blocks instantiation, since every member is static and state is
        /// shared process-wide.
        /// </summary>
        private DataProcessManager() { }
        /// <summary>
        /// Plugin classes are matched by the interface's full name through
        /// Type.GetInterface(string), so the interface's namespace must match this string exactly.
        /// </summary>
        const string interfaceStr = "FetchAndProcess.Models.ProcessInterface";
        const string reportSummaryInterfaceStr = "FetchAndProcess.Models.ReportSummaryIntf";
        /// <summary>
        /// Workers read this without locking, so it must be assigned before any item is dispatched.
        /// </summary>
        static AppConfig _appConfig { get; set; }
        static readonly ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Shared by the dispatch loop, which adds counts, and by the workers, which signal; it
        /// stays null until the first item is dispatched.
        /// </summary>
        static CountdownEvent _countdown = null;

        /// <summary>
        /// Kicks off threads to process the data
        /// </summary>
        /// <param name="appCfg">App Config</param>
        public static void kickOffProcessingData(AppConfig appCfg)
        {
            _countdown = null;
            _appConfig = appCfg;
            // This call blocks the caller until the end marker has been handled.
            ProcessQueuedRequests();

        }

        /// <summary>
        /// Process the Queued Up Requests , 
        /// 1. Dequeue work items; on the end marker wait for all running threads and run the end game
        /// 2. otherwise spawn a thread to ProcessQueuedWorkItemThreadFunction for the dequeued item
        /// </summary>
        private static void ProcessQueuedRequests()
        {
            log.DebugFormat("Starting Processing Thread");
            _countdown = null;
            while (true)
            {
                // A null result is ignored, and the loop asks the queue again.
                QueueWorkItem w = QueueManager.Dequeue();
                if (w != null)
                {
                    if (w.cmdType == QUEUE_WORK_ITEM_TYPE.PROCESS_END)
                    {
                        log.InfoFormat(" Completed  Processing All Work Items .. Waiting For Threads to finish ..");

                        // The event is null when the end marker comes before any item, so there is
                        // nothing to wait for.
                        if (_countdown != null)
                            _countdown.Wait();
                        log.InfoFormat("  .. Processing Threads Done Their Job, Let us Kick off End Game ");
                        // Summaries run only after Wait returns, so they never overlap a worker
                        // still calling processrawData.
                        ProcessEndOfTheGame();
                        return;
                    }
                    if (_countdown == null)
                    {
                        // The starting count of 1 stands for the item being dispatched now.
                        _countdown = new CountdownEvent(1);
                    }
                    else
                    {
                        // A CountdownEvent that has reached zero rejects AddCount, so once every
                        // earlier item has signalled, a new event is created for the next batch
                        // instead of adding to the spent one. TryAddCount checks and adds in one
                        // step, so a worker signalling the last count in between cannot make it throw.
                        // Each queued item adds exactly one count, and its worker signals
                        // exactly once, so Wait returns only after every item dispatched so
                        // far has finished.
                        if (!_countdown.TryAddCount())
                        {
                            _countdown = new CountdownEvent(1);
                        }
                    }
                    // The item itself is the callback state, which the worker casts back from
                    // object.
                    ThreadPool.QueueUserWorkItem(new WaitCallback(ProcessQueuedWorkItemThreadFunction), w);
                }

            }
        }

        /// <summary>
        /// Runs every processor configured for the fetcher of the queued item on its raw data
        /// </summary>
        /// <param name="args">The queued work item</param>
        private static void ProcessQueuedWorkItemThreadFunction(object args)
        {
            QueueWorkItem q = args as QueueWorkItem;

            // Each early return below still signals once, so the count reaches zero and the
            // end-marker Wait cannot hang on a skipped item.
            FetcherConfigBaseRec fetchRecord = q.ConfigRecord as FetcherConfigBaseRec;
            if (fetchRecord == null)
            {
                log.WarnFormat("Config Record Missing for QueueItem {0}", q.uniqueID.ToString());
                if (_countdown != null)
                {
                    _countdown.Signal();
                }
                return;
            }

            var raw = q.ResultRecord;
            if (raw == null)
            {
                log.WarnFormat("Raw Carwled Data  Record Missing for QueueItem {0}", q.uniqueID.ToString());
                if (_countdown != null)
                {
                    _countdown.Signal();
                }
                return;
            }

            log.DebugFormat(" Processing Jobs for : {0}", fetchRecord.FetcherName);
            // Processors are looked up by fetcher name, so the item's config record decides which
            // DLLs run.
            List<ProcessorRecord> procList = _appConfig.getProcesserListAssociatedWithFetcher(fetchRecord.FetcherName);
            if (procList == null)
            {
                log.WarnFormat(" Processers Missing for Fetcher : {0}", fetchRecord.FetcherName);
                if (_countdown != null)
                {
                    _countdown.Signal();
                }
                return;
            }

            // Every class in a DLL that implements the interface runs. A DLL holding two such
            // classes processes the same raw data twice, once per class.
            foreach (var procRec in procList)
            {
                Type[] AssemblyTypes = null;
                Assembly assemblyRef = null;
                var dll = procRec.AssemblyDllName;
                try
                {
                    assemblyRef = Assembly.LoadFrom(dll);
                }
                catch (Exception ex)
                {
                    log.FatalFormat("Unable to Load DLL : {0} : {1}", dll, ex.Message);
                    // A load failure skips only this processor record; the remaining records still
                    // run.
                    continue;
                }
                if (assemblyRef == null)
                {
                    continue;
                }
                // Types are scanned again for every item, because nothing here keeps the loaded
                // types between items.
                AssemblyTypes = assemblyRef.GetTypes();
                for (int index = 0; index < AssemblyTypes.Length; ++index)
                {
                    if (AssemblyTypes[index] != null && AssemblyTypes[index].IsClass && AssemblyTypes[index].GetInterface(interfaceStr) != null)
                    {
                        // A fresh instance is created for each item and each class, so an
                        // instance's fields do not carry over from one item to the next.
                        ProcessInterface processorObj = System.Activator.CreateInstance(AssemblyTypes[index]) as ProcessInterface;
                        log.DebugFormat("Processor : Dynamically Invoking compute() on {0} Class of {1}", AssemblyTypes[index].FullName, q.uniqueID.ToString());
                        try
                        {
                            processorObj.processrawData(fetchRecord.FetcherName, raw, procRec.processorConfig);
                        }
                        catch (Exception ex)
                        {
                            // A failing processor skips only this item, which is still signalled below.
                            log.FatalFormat("Processor {0} failed on work Item ID {1} : {2}", AssemblyTypes[index].FullName, q.uniqueID.ToString(), ex.Message);
                            // This continue moves on to the next type in the same DLL, and the
                            // item is still signalled after the loops end.
                            continue;
                        }
                        log.DebugFormat("Processor : Processed data from {0} @ work Item ID  {1} ", fetchRecord.FetcherName, q.uniqueID.ToString());
                    }
                }
            }
            // This is the single signal for an item that reached the processing loops, sent
            // whether its processors succeeded or failed.
            if (_countdown != null)
            {
                _countdown.Signal();
            }
        }


        private static void ProcessEndOfTheGame()
        {
            log.DebugFormat(" Processing End Game  Now for every configured active processor ...");
            // Every configured fetcher is walked, including fetchers that queued no items. A DLL
            // listed under two fetchers has its summary classes called twice.
            foreach(var fetchRecord in _appConfig.FetcherRecords)
            {
                List<ProcessorRecord> procList = _appConfig.getProcesserListAssociatedWithFetcher(fetchRecord.FetcherName);
                if (procList == null)
                {
                    log.WarnFormat(" Processers Missing for Fetcher : {0}", fetchRecord.FetcherName);
                    continue ;
                }
                log.DebugFormat(" Processing End game for Processors associated with Fetcher : {0}", fetchRecord.FetcherName);
                foreach (var procRec in procList)
                {

                    Type[] AssemblyTypes = null;
                    Assembly assemblyRef = null;

                    var dll = procRec.AssemblyDllName;

                    try
                    {
                        assemblyRef = Assembly.LoadFrom(dll);
                    }
                    catch (Exception ex)
                    {
                        // The end game logs load failures at debug level, unlike the worker, and
                        // skips to the next processor record.
                        log.DebugFormat("End Game :  Unable to Load DLL : {0} : {1}", dll, ex.Message);
                        continue;
                    }
                    if (assemblyRef == null)
                    {
                        continue;
                    }
                    AssemblyTypes = assemblyRef.GetTypes();
                    for (int index = 0; index < AssemblyTypes.Length; ++index)
                    {
                        // Only classes implementing the summary interface are called here; a DLL
                        // may hold both processing and summary classes.
                        if (AssemblyTypes[index] != null && AssemblyTypes[index].IsClass && AssemblyTypes[index].GetInterface(reportSummaryInterfaceStr) != null)
                        {
                            ReportSummaryIntf summaryObj = System.Activator.CreateInstance(AssemblyTypes[index]) as ReportSummaryIntf;
                            log.DebugFormat("End game ......Dynamically Invoking compute() on {0} ", AssemblyTypes[index].FullName);
                            // No exception handling wraps this call, so a throwing summary ends
                            // the remaining summaries and propagates out of kickOffProcessingData.
                            summaryObj.reportSummary();
                        }
                    }
                }

            }
        }
    }
}
