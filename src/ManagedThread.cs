using System.Collections.Generic;
using System.Threading;

namespace rogue
{
    public delegate void ThreadTaskDelegate();

    public delegate void TaskFinishedDelegate();

    /// <summary>
    /// A worker thread that runs queued ThreadTasks one after another. The number given to the
    /// constructor is the console hardware thread the worker ran on; the desktop lets the
    /// operating system choose.
    /// </summary>
    public class ManagedThread
    {
        readonly Queue<ThreadTask> tasks = new Queue<ThreadTask>();
        readonly Thread thread;
        bool killed;

        public ManagedThread(int hardwareThread)
        {
            thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Start();
        }

        public void AddTask(ThreadTask task)
        {
            lock (tasks)
            {
                tasks.Enqueue(task);
                Monitor.Pulse(tasks);
            }
        }

        /// <summary>
        /// Drops the queued tasks and ends the worker; a task already running finishes first.
        /// </summary>
        public void KillImmediately()
        {
            lock (tasks)
            {
                killed = true;
                tasks.Clear();
                Monitor.Pulse(tasks);
            }
        }

        void Run()
        {
            while (true)
            {
                ThreadTask task;
                lock (tasks)
                {
                    while (tasks.Count == 0 && !killed)
                        Monitor.Wait(tasks);
                    if (killed)
                        return;
                    task = tasks.Dequeue();
                }

                task.Task();
                if (task.TaskFinished != null)
                    task.TaskFinished();
            }
        }
    }
}
