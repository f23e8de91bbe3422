/*
 * Builds diagnostic logs from a header, networking details, the caller's text, player state and
 * the local log. It saves them through a BSON serializer under a "log" key in internal storage and
 * uploads them when the service is reachable, removing the saved file once an upload succeeds.
 * LogSubmitter is a static front that forwards to the LogSubmitterBase implementation held by
 * ImplementationContainer and throttles WTF logs. Subclasses supply the header, networking and log
 * sections and the app name, and call Initialize so the interface process resends files left from
 * earlier runs. UnhandledException turns an unhandled exception into a crash log.
 */
using System;
using System.Text;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using System.IO;
using Hyena.Json;
using Hyena.Json.Bson;

using Syroza.Selbevio.Net;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Player;

namespace Syroza.Selbevio.Util
{
    public class LogSubmitter : ImplementationContainer<LogSubmitterBase>
    {
        /// <summary>
        /// Minimum gap between WTF submissions; last_submitted_wtf starts at MinValue, so the first
        /// call always passes.
        /// </summary>
        private static readonly TimeSpan WTF_SUBMIT_THRESHOLD = TimeSpan.FromMinutes(5);
        private static DateTime last_submitted_wtf = DateTime.MinValue;

        /// <summary>
        /// Used to submit log. Also stores log locally.
        /// </summary>
        /// <param name="message">Error message</param>
        /// <param name="reason">Reason (optional)</param>
        /// <param name="callback">Callback after log submission is complete (optional)</param>
        public static void SubmitAppLog(string message, string reason = null, Action<bool> callback = null)
        {
            AssertImplementation();
            Implementation.SubmitAppLog(message, reason, callback);
        }

        public static void SendStoredCrashLogFiles()
        {
            AssertImplementation();
            Implementation.SendStoredCrashLogFiles();
        }

        public static void SubmitWtfLog(string message, string reason = null, Action<bool> callback = null)
        {
            // Calls within five minutes of the last one are dropped and their callback never runs.
            // The time is recorded only after SubmitAppLog returns, so a throwing submit does not
            // start the window.
            if (DateTime.Now - last_submitted_wtf < WTF_SUBMIT_THRESHOLD)
                return;

            SubmitAppLog(message, reason, callback);
            last_submitted_wtf = DateTime.Now;
        }
    }

    public abstract class LogSubmitterBase
    {
        /// <summary>
        /// Holds one saved log per file, named by SubmitLog; a file is removed only after its
        /// upload succeeds.
        /// </summary>
        FileStorage file_store = FileStorage.GetStorage(FileStorageType.Internal, "logs");
        readonly string log_json_key  = "log";

        private const String TAG = "LogSubmitterBase";

        protected LogSubmitterBase()
        {
        }

        protected abstract void AppendHeader(StringBuilder sb);
        protected abstract void AppendNetworking(StringBuilder sb);
        protected abstract void AppendLog(StringBuilder sb);

        protected abstract String AppName { get; }

        /// <summary>
        /// Read only when sending crash logs, where it sets the upload's synchronous flag.
        /// </summary>
        protected virtual bool CanSubmitSynchronously
        {
            get { 
                return true;
            }
        }
        protected void Initialize()
        {
            // Only the interface process sends the stored logs: at its start, and again whenever
            // the service becomes reachable.
            if (Session.IsInBackgroundProcess)
                return;
            Session.ConnectionStatusChanged += OnConnectionStatusChanged;
            // Runs the handler once now, so the current status is acted on without waiting for a
            // change event.
            OnConnectionStatusChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// While online, sends stored logs at once if storage is ready, or waits for storage to
        /// become ready. Going offline drops that wait, so no send starts while offline.
        /// </summary>
        private void OnConnectionStatusChanged(object sender, EventArgs e)
        {
            if (Session.IsSelbevioServiceAccessible)
            {
                // Ensure that file storage is available before we attempt to send saved logs
                if (file_store.IsAvailable)
                {
                    SendStoredCrashLogFiles();
                }
                else
                {
                    file_store.StateChanged += OnFileStoreStateChanged;
                }
            }
            else
            {
                file_store.StateChanged -= OnFileStoreStateChanged;
            }
        }

        private void OnFileStoreStateChanged(object sender, EventArgs e)
        {
            // One-shot: unsubscribes after the first send.
            if (file_store.IsAvailable)
            {
                SendStoredCrashLogFiles();
                file_store.StateChanged -= OnFileStoreStateChanged;
            }
        }

        /// <summary>
        /// Logs a message from the app.
        /// </summary>
        public virtual void SubmitAppLog(string message, string reason, Action<bool> callback, string fileName = null, bool dumpToDisk = true)
        {
            var log = CreateLog(sb =>
            {
                sb.AppendLine("Message: " + message);
                if (!String.IsNullOrEmpty(reason))
                    sb.AppendLine("Reason:  " + reason);
                sb.AppendLine();
            });
            
            // App logs are uploaded asynchronously; with dumpToDisk true a copy stays on disk
            // until the upload succeeds.
            SubmitLog(log, false, dumpToDisk, fileName, callback);
        }

        /// <summary>
        /// Logs the given exception message and stack as a crash
        /// </summary>
        protected virtual void SubmitCrashLog(string message, string stack)
        {
            var log = CreateLog(sb => 
            {
                sb.AppendLine("Exception: " + message);
                sb.AppendLine(stack);
                sb.AppendLine();
            });

            // Crash logs are always written to disk first, so they can be resent on a later start
            // if the upload does not complete.
            SubmitLog(log, CanSubmitSynchronously, true);
        }

        /// <summary>
        /// Prepares log message and invokes delagate "action"
        /// </summary>
        /// <param name="action"></param>
        /// <returns>Header + (result of delegate) + contents from local log file </returns>
        protected string CreateLog(System.Action<StringBuilder> action)
        {
            var sb = new StringBuilder();
            AppendHeader(sb);
            AppendNetworking(sb);
            // If the caller's action throws, the blank line is still added, but the exception
            // leaves CreateLog and no log is returned.
            try
            {
                action(sb);
            }
            finally
            {
                sb.AppendLine();
            }
            AppendPlayerState(sb);
            AppendLog(sb);
            return sb.ToString();
        }

        protected virtual void SubmitLog(string log, bool synchronous, bool dumpToDisk, string fileName= null, Action<bool> callback = null)
        {
            // The default name is the local time to the second plus the process name, so two logs
            // from one process within the same second share a file name.
            if (fileName == null)
                fileName = String.Format("{0}-{1}", DateTime.Now.ToString("yyyMMddHHmmss"), ApplicationProcess.Current.ProcessName);

            bool save_succeeded = false;
            // SaveLog reports true once a stream was obtained; errors while writing inside the
            // stream callback are only logged.
            if(dumpToDisk)
                save_succeeded = SaveLog(log, fileName);
            
            // When offline, nothing is uploaded and the callback gets only the save result; the
            // saved file waits for SendStoredCrashLogFiles.
            if (Session.IsSelbevioServiceAccessible)
            {
                SelbevioServices.WebService.SubmitAppLog(log, AppName, synchronous, result => 
                {
                    if (result.Success)
                    {
                        Hyena.Log.Info(TAG, "Log submission succeeded : " + fileName);
                        if (file_store.IsAvailable)
                            file_store.Remove(fileName);
                    }
                    else
                    {
                        Hyena.Log.Error(TAG,result.Exception, "Log submission failed : " + fileName);
                    }

                    // The callback reports true if either the save or the upload succeeded.
                    if (callback != null)
                        callback(save_succeeded || result.Success);
                });
            }
            else if (callback != null)
                callback (save_succeeded);
        }

        protected bool SaveLog(string log, string fileName)
        {
            try
            {
                file_store.GetReadWriteStream(fileName, (k, stream) =>
                    {
                        try
                        {
                            using (var bw = new BinaryWriter(stream))
                            {
                                // Written as a single "log" entry, the key SendStoredCrashLogFiles
                                // looks for when reading the file back.
                                new SelbevioBsonSerializer().Serialize(new Object[,] { { log_json_key, log } }, bw);
                            }
                        }
                        catch (Exception e)
                        {
                            Hyena.Log.Error(TAG, e, "Error saving crash log to disk.");
                        }
                    });
            }
            catch (Exception e)
            {
                Hyena.Log.Error(TAG, e, "Error getting file stream.");
                return false;
            }
            return true;
        }

        public void SendStoredCrashLogFiles()
        {
            // Each file is resubmitted under its own name, so a successful upload deletes it, and
            // dumpToDisk false keeps it from being written again. Files without a "log" key are
            // skipped and kept, and a failure on one file is logged without stopping the loop.
            foreach (var file in file_store)
            {
                try
                {
                    file_store.GetReadOnlyStream(file, (k, stream) =>
                        {
                            try
                            {
                                using (var br = new BinaryReader(stream))
                                {
                                    var json = new BsonObject<BsonSerializer>(br);

                                    if (json != null && json.ContainsKey(log_json_key))
                                    {
                                        var log = json[log_json_key].ToString();
                                        SubmitLog(log, false, false, file);
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                Hyena.Log.Error(TAG, e, "Error submitting stored log.");
                            }
                        });
                }
                catch (Exception e)
                {
                    Hyena.Log.Error(TAG, e, "Error getting file stream.");
                }
            }
        }

        /// <summary>
        /// Turns any exception from the getter into its message, so building a log never fails on a
        /// property that throws.
        /// </summary>
        static protected String SafeProperty(Func<String> x)
        {
            try
            {
                return x();
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        static protected String SafeProperty(Func<Object> x)
        {
            // The inner lambda returns a string, so this resolves to the Func<String> overload
            // rather than calling itself; null becomes "null".
            return SafeProperty(() =>
                {
                    var o = x();
                    return o == null ? "null" : o.ToString();
                });
        }

        public virtual void UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // An exception object that is not an Exception is reported as "null exception" with an
            // empty stack.
            Exception exception = e.ExceptionObject as Exception;
            if(exception != null){
                SubmitCrashLog(exception.Message, exception.StackTrace);
            }else{
                SubmitCrashLog("null exception", String.Empty);
            }
        }

        void AppendPlayerState(StringBuilder sb)
        {
            // Three cases. With no background process, both FG and BG lines are written and the BG
            // play state is shown. In the interface process of a split setup, only FG lines and
            // the FG play state are written. In the background process, only BG lines and the BG
            // play state are written.
            var backendKnown = !Session.HasBackgroundProcess;
            var backendRunning = !Session.IsInBackgroundProcess;

            sb.AppendLine("Player State:");
            if (backendKnown || backendRunning)
            {
                sb.AppendLine("FG Status      : " + SafeProperty(() => SelbevioPlayerFrontend.CurrentStatus));
                sb.AppendLine("FG Master      : " + SafeProperty(() => SelbevioPlayerFrontend.MasterStatus));
                sb.AppendLine("FG is Local    : " + SafeProperty(() => SelbevioPlayerFrontend.IsPlayingLocally));
                sb.AppendLine("FG Playback Key: " + SafeProperty(() => SelbevioPlayerFrontend.CurrentPlaybackKey));
            }
            if (backendKnown || !backendRunning)
            {
                sb.AppendLine("BG Status      : " + SafeProperty(() => ImplementationContainer<SelbevioPlayerBackend>.Implementation.CurrentStatus));
                sb.AppendLine("BG Master      : " + SafeProperty(() => ImplementationContainer<SelbevioPlayerBackend>.Implementation.MasterStatus));
                sb.AppendLine("BG Playback Key: " + SafeProperty(() => ImplementationContainer<SelbevioPlayerBackend>.Implementation.CurrentPlaybackKey));
            }
            sb.AppendLine();

            if (backendRunning && !backendKnown)
            {
                sb.AppendLine("FG Play State:");
                sb.AppendLine(SafeProperty(() => SelbevioPlayerFrontend.CurrentState));
            }
            else
            {
                sb.AppendLine("BG Play State:");
                sb.AppendLine(SafeProperty(() => ImplementationContainer<SelbevioPlayerBackend>.Implementation.CurrentState));
            }
            sb.AppendLine();
        }
    }

}
