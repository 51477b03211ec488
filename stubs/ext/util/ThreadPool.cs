// Stands in for the framework's thread pool (ext.util.ThreadPool): each job runs on a real pool
// thread. IsWork() is true from the queueing of a job until every job has ended; a job that failed
// has its exception thrown again by the IsWork() call that sees the pool idle.
using System;
using System.Threading;

namespace ext.util {
public static class ThreadPool {
    static int working_;
    static Exception error_;

    public static void QueueThread(WaitCallback job, object state) {
        Interlocked.Increment(ref working_);
        System.Threading.ThreadPool.QueueUserWorkItem(s => {
            try {
                job(s);
            } catch (Exception e) {
                error_ = e;
            } finally {
                Interlocked.Decrement(ref working_);
            }
        }, state);
    }

    public static bool IsWork() {
        if (Volatile.Read(ref working_) > 0) return true;
        Exception e = Interlocked.Exchange(ref error_, null);
        if (e != null) throw new Exception("thread pool job failed", e);
        return false;
    }
}
}
