using System;
using System.Collections;
using System.Threading;

namespace ToolBox
{
    sealed class WorkItemRunner
    {
        #region Ctor and state

        int m_pendingItems;
        Exception m_failure;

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
            // A work item's exception is raised here, on the caller's thread, once all have ended.
            if (null != m_failure) throw m_failure;
        }

        #endregion Public methods

        /// <summary>
        /// This method runs one work item on the thread pool.
        /// </summary>
        void RunWorkItem(Object state)
        {
            WaitCallback wcb = (WaitCallback)state;

            try
            {
                wcb(null);
            }
            catch (Exception exception)
            {
                m_failure = exception;
            }
            lock (this)
            {
                m_pendingItems--;
                // Only the last finishing item wakes the waiting caller.
                if (0 == m_pendingItems) Monitor.Pulse(this);
            }
        }
    }
}
