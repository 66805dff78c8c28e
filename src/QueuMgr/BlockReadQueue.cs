using System.Collections.Generic;

using System.Collections.Concurrent;
using System.Collections;
using System.Threading;
using log4net;

namespace FetchAndProcess.QueuMgr
{
    /// <summary>
    /// Queue whose Dequeue blocks until an item is available; Enqueue never blocks.
    /// </summary>
    public class BlockReadQueue<T>
    {

        private EventWaitHandle _wh;
        private Queue<T> _itemsQueue = null;
        public BlockReadQueue()
        {
            _wh = new AutoResetEvent(false);
            _itemsQueue = new Queue<T>(); 
        }

        public void Enqueue(T item)
        {
            lock (_itemsQueue)
            {
                _itemsQueue.Enqueue(item);
            }
            // Set after releasing the lock; the auto-reset event wakes one waiting reader, which
            // then rechecks Count under the lock and passes the wake-up on while items remain.
            _wh.Set();
        }

        public T Dequeue()
        {

            while (true)
            {

                lock (_itemsQueue)
                {
                    if (_itemsQueue.Count > 0)
                    {
                        T outData = _itemsQueue.Dequeue();
                        // Two Sets may have fallen into one wake-up, so an item left behind wakes
                        // the next reader.
                        if (_itemsQueue.Count > 0)
                        {
                            _wh.Set();
                        }
                        return outData;
                    }
                }
                // Loops after waking because another reader may have taken the item first.
                _wh.WaitOne();
            }
        }


        public long Count
        {
            get
            {
                lock (_itemsQueue)
                {
                    return _itemsQueue.Count;
                }
            }
        }

    }
}
