// Part of the stand-in for Microsoft.Xna.Framework.GamerServices: the IAsyncResult handed out
// by the Begin... calls, which all finish before they return.
using System;
using System.Threading;

namespace Microsoft.Xna.Framework.GamerServices
{
    internal class CompletedAsyncResult : IAsyncResult
    {
        readonly object m_AsyncState;
        readonly object m_Value;
        ManualResetEvent m_WaitHandle;

        public CompletedAsyncResult(object asyncState, object value)
        {
            m_AsyncState = asyncState;
            m_Value = value;
        }

        /// <summary>
        /// What the call produced, read by the matching End... call.
        /// </summary>
        public object Value
        {
            get { return m_Value; }
        }

        public object AsyncState
        {
            get { return m_AsyncState; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get
            {
                if (m_WaitHandle == null)
                    m_WaitHandle = new ManualResetEvent(true);
                return m_WaitHandle;
            }
        }

        public bool CompletedSynchronously
        {
            get { return true; }
        }

        public bool IsCompleted
        {
            get { return true; }
        }
    }
}
