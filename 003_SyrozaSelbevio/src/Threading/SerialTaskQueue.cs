/*
 * Runs queued actions one at a time on the thread pool. A background loop polls every 250 ms and
 * starts the next queued action only while no task is marked running. The flag is cleared only by
 * SignalTaskEnd, so each action, or whoever runs it, must call SignalTaskEnd when finished, or the
 * queue stops advancing. Dispose only ends the polling loop, and actions still queued are never
 * started.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Syroza.Selbevio.Threading
{
    public class SerialTaskQueue
    {
        bool disposed = false;
        private bool is_task_running;
        private ConcurrentQueue<Action> upcoming_tasks;

        public SerialTaskQueue()
        {
            is_task_running = false;
            upcoming_tasks = new ConcurrentQueue<Action>();
            // Polling thread for upcoming tasks
            Task.Factory.StartNew(() => {
                while (true)
                {
                    if (disposed)
                        return;

                    Action next_task = null;
                    // TryPeek only checks that something is waiting. The item is actually removed
                    // in RunNextTask.
                    if (upcoming_tasks.TryPeek(out next_task) && !is_task_running)
                    {
                        // Set before starting the action so the next poll does not start a second
                        // task alongside it.
                        is_task_running = true;
                        RunNextTask();
                    }

                    Thread.Sleep(250);
                }
            });
        }
        /// <summary>
        /// Counts only actions still waiting. A running action has already been dequeued.
        /// </summary>
        public int Count { get { return upcoming_tasks.Count; } }

        public void Dispose()
        {
            disposed = true;
        }

        public void SignalTaskEnd()
        {
            is_task_running = false;
        }

        public void AddTask(Action action)
        {
            upcoming_tasks.Enqueue(action);
        }

        private void RunNextTask()
        {
            Action next_upcoming_action = null;
            if (upcoming_tasks.TryDequeue(out next_upcoming_action))
            {
                Task.Factory.StartNew(()=>{
                    next_upcoming_action();
                    });
            }

        }
    }
}
