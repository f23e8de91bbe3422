/*
 * Runs the bus monitor loop on its own background thread. Send queues messages under a lock and
 * wakes the thread. On each pass the thread drains the queue into CommitMessageToBus and then
 * calls BusMonitorLoopIteration. OnStartBusMonitor creates the events and blocks until the thread
 * has run BusMonitorStarted; OnStopBusMonitor sets the stop event and joins the thread. After the
 * loop exits, one more drain and iteration deliver messages that were queued late.
 */
using System;
using System.Threading;
using System.Collections.Generic;

using Syroza.Selbevio.Ipc.Messages;

namespace Syroza.Selbevio.Ipc
{
    public class BackgroundThreadMessageBus : MessageBus
    {
        private const string TAG = "BackgroundThreadMessageBus";
        
        private Thread thread;
        /// <summary>
        /// Set by the worker thread right after BusMonitorStarted, so OnStartBusMonitor can return
        /// only once the thread is live; disposed as soon as that wait ends.
        /// </summary>
        private ManualResetEvent start_signal;
        private ManualResetEvent stop_signal;
        /// <summary>
        /// Auto-reset, so each Set wakes at most one pass and then clears itself.
        /// </summary>
        private AutoResetEvent iterate_signal;
        /// <summary>
        /// Set by the worker after any pass that iterate_signal woke; OnSignalBusMonitor blocks on
        /// it.
        /// </summary>
        private AutoResetEvent iterate_done_signal;
        
        /// <summary>
        /// The stop event comes first. When both events are signaled, WaitAny reports the lowest
        /// index, so a stop request wins over a pending iterate request.
        /// </summary>
        private EventWaitHandle [] wait_handles;
        
        /// <summary>
        /// Shared between callers of Send and the worker thread; every access goes through lock on
        /// the queue itself.
        /// </summary>
        private Queue <Message> outgoing_message_queue = new Queue <Message> ();
        
        public BackgroundThreadMessageBus (StreamMessageFactory messageFactory, string busName, string sender) : base (messageFactory, busName, sender)
        {
        }
        
        protected override void DisposeResources () 
        {
            // The thread is not joined here; stopping it is OnStopBusMonitor's job.
            thread = null;
            wait_handles = null;
            
            // Messages still queued are dropped rather than sent.
            lock (outgoing_message_queue) {
                outgoing_message_queue.Clear ();
            }
            
            if (start_signal != null) { start_signal.Dispose (); start_signal = null; }
            if (stop_signal != null) { stop_signal.Dispose (); stop_signal = null; }
            if (iterate_signal != null) { iterate_signal.Dispose (); iterate_signal = null; }
            if (iterate_done_signal != null) { iterate_done_signal.Dispose (); iterate_done_signal = null; }
        }
        
        protected override void OnStartBusMonitor ()
        {
            // The stop and iterate events must exist before the thread starts, because
            // BusMonitorThread reads wait_handles on its first pass.
            wait_handles = new EventWaitHandle [] { 
                stop_signal = new ManualResetEvent (false), 
                iterate_signal = new AutoResetEvent (false) 
            };
            
            start_signal = new ManualResetEvent (false);
            iterate_done_signal = new AutoResetEvent (false);
            
            thread = new Thread (BusMonitorThread) {
                Name = String.Format ("MessageBus Thread ({0},{1})", BusName, Sender),
                IsBackground = true
            };
            
            thread.Start ();
            
            // Blocks the caller until BusMonitorThread has called BusMonitorStarted and set this
            // event.
            start_signal.WaitOne ();
            start_signal.Dispose ();
            start_signal = null;
        }
        
        protected override void OnStopBusMonitor ()
        {
            // The worker wakes, leaves the loop, runs the post-loop flush, and exits; Join waits
            // for all of that before BusMonitorStopped is reported.
            stop_signal.Set ();
            thread.Join ();
            BusMonitorStopped ();
        }
        
        protected override void OnSignalBusMonitor ()
        {
            // The null check makes the call do nothing once DisposeResources has cleared the
            // events or before the monitor has started.
            if (iterate_signal != null) {
                iterate_signal.Set ();
                // The caller waits until the worker has finished a full pass that this signal
                // woke, including the commit and BusMonitorLoopIteration.
                iterate_done_signal.WaitOne ();
            }
        }
        
        public override void Send (params Message [] messages)
        {
            lock (outgoing_message_queue) {
                // Messages are queued in argument order and committed in that order.
                foreach (Message message in messages) {
                    outgoing_message_queue.Enqueue (message);
                }
            }      
  
            // When the bus is not running, messages stay queued and are committed on the first
            // pass after the monitor starts.
            if (IsRunning && iterate_signal != null) {
                iterate_signal.Set();
            }
        }
        
        private void BusMonitorThread ()
        {
            BusMonitorStarted ();
            start_signal.Set ();
        
            try {
                BusMonitorPreIterationLoop ();
                
                bool running = true;
                while (running) {
                    bool iterated = false;
                    
                    if (wait_handles != null) {
                        // Returns the index of the signaled event, or WaitHandle.WaitTimeout after
                        // BusMonitorSleepTime. A timeout falls outside the index range, so neither
                        // flag changes and the pass still drains the queue and iterates with
                        // false.
                        int index = WaitHandle.WaitAny (wait_handles, BusMonitorSleepTime);
                        
                        if (index >= 0 && index < wait_handles.Length) {
                            if (wait_handles [index] == stop_signal) {
                                running = false;
                            } else if (wait_handles [index] == iterate_signal) {
                                iterated = true;
                            }
                        }
                    }
                    
                    // Taking a snapshot keeps the lock short, so Send is never blocked while
                    // CommitMessageToBus runs.
                    List <Message> outgoing_messages = GetOutgoingMessageSnapshot ();
                    if (outgoing_messages != null) {
                        CommitMessageToBus (outgoing_messages);
                    }
                    
                    BusMonitorLoopIteration (iterated);
                    
                    // Only passes woken by iterate_signal release a waiter in OnSignalBusMonitor;
                    // timeout passes do not.
                    if (iterated) {
                        iterate_done_signal.Set ();
                    }
                }
                
                BusMonitorPostIterationLoop ();

                // Catches messages that were sent after the last loop pass, for example during
                // BusMonitorPostIterationLoop.
                List <Message> outgoing_final_messages = GetOutgoingMessageSnapshot ();
                if (outgoing_final_messages != null) {
                    CommitMessageToBus (outgoing_final_messages);
                }
                
                BusMonitorLoopIteration (false);
            } catch (Exception e) {
                BusMonitorException(e);
            }
        }
        
        private List <Message> GetOutgoingMessageSnapshot ()
        {
            // Returns null when the queue is empty, so callers skip CommitMessageToBus entirely.
            List <Message> outgoing_messages = null;

            lock (outgoing_message_queue) {
                if (outgoing_message_queue.Count > 0) {
                    // Copying and clearing under the same lock ensures no message is delivered
                    // twice or lost between the two steps.
                    outgoing_messages = new List <Message> (outgoing_message_queue);
                    outgoing_message_queue.Clear ();
                }
            }
            
            return outgoing_messages;
        }
    }
}
