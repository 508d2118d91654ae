using System;
using System.Collections;
using System.Threading;

namespace ToolBox
{
    sealed class WorkItemRunner
    {
        #region Ctor and state

        int m_pendingItems;

        public WorkItemRunner() { }

        #endregion Ctor and state

        #region Public methods

        public void RunWorkItemsToCompletion(IEnumerable waitCallbacks)
        {
            lock (this)
            {
                foreach (WaitCallback wcb in waitCallbacks)
                {
                    if (ThreadPool.QueueUserWorkItem(RunWorkItem, wcb)) m_pendingItems++;
                    else throw new Exception();
                }
                // Wait releases the lock so workers can decrement; the lock is held while queuing,
                // so no worker can pulse before this wait starts.
                if (0 < m_pendingItems) Monitor.Wait(this);
            }
        }

        #endregion Public methods

        /// <summary>
        /// This method runs one work item on the thread pool.
        /// </summary>
        void RunWorkItem(Object state)
        {
            WaitCallback wcb = (WaitCallback)state;

            // An exception thrown here skips the decrement, so the caller keeps waiting.
            wcb(null);
            lock (this)
            {
                m_pendingItems--;
                // Only the last finishing item wakes the waiting caller.
                if (0 == m_pendingItems) Monitor.Pulse(this);
            }
        }
    }
}
