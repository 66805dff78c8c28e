/*
 * Runs every configured fetcher on the thread pool and then marks the end of fetching in the
 * shared work-item queue. KickOffDataFetcher stores the config and a countdown sized to the number
 * of fetcher records, then queues a coordinator that queues one GoFetchData per record. The
 * coordinator waits on the countdown and then enqueues the end marker. Each GoFetchData loads the
 * DLL configured for its fetcher type, creates the first class implementing the fetcher interface,
 * crawls, and queues the record with its raw data, signalling the countdown once at every return.
 * Both static fields are shared by all of these threads, so KickOffDataFetcher must set them
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Configuration;

using System.Reflection;

using log4net;
using log4net.Appender;
using log4net.Layout;


using FetchAndProcess.Models;
using FetchAndProcess.QueuMgr;
using FetchAndProcess.Config;

namespace FetchAndProcess.FetcherAndProcessor
{
    public class FetcherManager
    {

        /// <summary>
        /// GetInterface matches by this full name string, so only classes implementing an interface
        /// with exactly this namespace and name are picked up.
        /// </summary>
        private const String interfaceStr = "FetchAndProcess.Models.FetcherInterface";

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Starts at the record count and is signalled once per GoFetchData, so with 3 records Wait
        /// returns after the third signal.
        /// </summary>
        private static CountdownEvent _countdown = null;
        private static AppConfig _appConfig = null;

        /// <summary>
        /// Private so that the class is used only through its static members.
        /// </summary>
        private FetcherManager()
        {
            
        }

        public static void KickOffDataFetcher( AppConfig appCfg )
        {
            _countdown = new CountdownEvent(appCfg.FetcherRecords.Count);
            _appConfig = appCfg;
            // Returns at once; waiting for the fetchers happens on a pool thread, not on the
            // caller's.
            ThreadPool.QueueUserWorkItem(RunDatafetcherThread);
        }

        private static void RunDatafetcherThread( Object args )
        {
            foreach(var fetchRecord in _appConfig.FetcherRecords)
            {
                var status = ThreadPool.QueueUserWorkItem(GoFetchData, fetchRecord);
                if(!status)
                {
                    log.FatalFormat("Failed to Queue Fetcher to Thread.. {0}", fetchRecord.FetcherName);
                }else{
                    log.DebugFormat("Queued to Fetcher Thread.. :  {0}", fetchRecord.FetcherName);
                }
            }
            // Blocks this pool thread until every fetcher has signalled, so the end marker is
            // queued behind all work items.
            _countdown.Wait();
            QueueManager.EnqueueEndOfWork();
        }


        private static void GoFetchData( object fetchRecordObject)
        {
            FetcherConfigBaseRec fetchRecord = (FetcherConfigBaseRec)fetchRecordObject;
            log.DebugFormat(" Fetching Data for  fetch Record :" + fetchRecord.FetcherName);
            // Proceed execution only if work item retrieval queue still there.
            if(QueueManager.isWorkItemQueuPresent())
            {

                // compute the result
                object rawDataFromCrawler = null;
                Assembly assemblyRef = null;

                // Get the processor Dynamic Library record
                FetcherAndProcessorBin fetchDllRec = _appConfig.appgeneralConfig.GetFetcherBin(fetchRecord.FetcherType);

                if (fetchDllRec == null)
                {
                    // No binary is configured for this fetcher type: nothing is queued, but the
                    // signal still counts this record as done.
                    _countdown.Signal();
                    return;
                }
                try
                {
                    assemblyRef = Assembly.LoadFrom(fetchDllRec.Dll);
                }
                catch (Exception e)
                {
                    log.FatalFormat("Unable to Load DLL : {0} : {1}", fetchDllRec.Dll, e.Message);
                    _countdown.Signal();
                    return;
                }

                if (assemblyRef == null) { _countdown.Signal(); return; }

                Type[] types = assemblyRef.GetTypes();

                for (int i = 0; i < types.Length; i++)
                {
                    Type type = types[i];

                    // looking for only implememnted Fetcher Interface
                    if (type == null || !type.IsClass || (type.GetInterface(interfaceStr) == null))
                    {
                        continue;
                    }
                    // Created through the type's parameterless constructor.
                    FetcherInterface fetcherObj = Activator.CreateInstance(type) as FetcherInterface;

                    log.DebugFormat("Fetcher : Dynamically Invoking compute() on {0} ", type.FullName);
                    try
                    {
                        rawDataFromCrawler = fetcherObj.crawlForData(fetchRecord);
                    }
                    catch (Exception e)
                    {
                        // A failed crawl queues no work item, and still signals once.
                        log.FatalFormat("Fetcher {0} failed : {1}", fetchRecord.FetcherName, e.Message);
                        _countdown.Signal();
                        return;
                    }
                    // Only the first matching class in GetTypes order is used; if none matches,
                    // the raw data stays null and is still queued.
                    break;
                }

                /* Store this Raw Data along with Fetcher Configuration Record in workItemQueue */
                QueueManager.EnqueueWorkItem(fetchRecord, rawDataFromCrawler);
                // Signalled after enqueueing so the item is in the queue before the count can
                // reach zero and the end marker follows it.
                _countdown.Signal();
            }
            else
            {
                // No queue to put a result in: signal so the countdown still reaches zero.
                _countdown.Signal();
            }
        }
    }
}
