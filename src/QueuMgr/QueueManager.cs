/*
 * A static front over one shared blocking queue of QueueWorkItem entries. Fetchers add
 * PROCESS_WORK_ITEM entries carrying a fetch record and its raw data. The end of fetching is
 * marked by a PROCESS_END entry whose two fields are null. Dequeue blocks until an entry is
 * available.
 */
using System;

using log4net;

namespace FetchAndProcess.QueuMgr
{
    public enum QUEUE_WORK_ITEM_TYPE
    {
        PROCESS_WORK_ITEM,
        PROCESS_END
    };


    public class QueueManager
    {
        public static BlockReadQueue<QueueWorkItem> WorkItemsQueue = new BlockReadQueue<QueueWorkItem>();
        

        public static bool isWorkItemQueuPresent()
        {
            if (WorkItemsQueue == null) return false;
            return true;
        }

        public static bool EnqueueWorkItem(Object fetchRec, Object rawDataFromCrawler)
        {
            // Returns false and queues nothing only if the static queue field has been set to
            // null.
            if (WorkItemsQueue == null) return false;

            QueueWorkItem workItem = new QueueWorkItem(QUEUE_WORK_ITEM_TYPE.PROCESS_WORK_ITEM, fetchRec, rawDataFromCrawler);
            WorkItemsQueue.Enqueue(workItem);

            return true;
        }

        public static void EnqueueEndOfWork()
        {
            if (WorkItemsQueue == null) return;
            QueueWorkItem workItem = new QueueWorkItem(QUEUE_WORK_ITEM_TYPE.PROCESS_END, null, null);
            WorkItemsQueue.Enqueue(workItem);            
        }


        public static QueueWorkItem Dequeue()
        {
            return WorkItemsQueue.Dequeue();
        }

    }
}
