/*
 * One piece of asynchronous work: Commit runs the body with this atom on a thread-pool thread and
 * returns at once, and the body marks the atom with Succeed or Fail.
 */
using System;
using System.Threading;

namespace Tools.AsyncTransaction
{
    public class AsyncTransactionAtom
    {
        private readonly Action<AsyncTransactionAtom> mBody;

        public AsyncTransactionAtom(Action<AsyncTransactionAtom> body)
        {
            mBody = body;
        }

        public bool IsSuccessful { get; private set; }

        public void Commit()
        {
            ThreadPool.QueueUserWorkItem(_ => mBody(this));
        }

        public void Succeed()
        {
            IsSuccessful = true;
        }

        public void Fail()
        {
            IsSuccessful = false;
        }
    }
}
