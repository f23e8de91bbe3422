using System;
using System.Threading;

namespace Hyena
{
	/// <summary>
	/// One formatted log line. MessageSubject is the message alone; FormattedMessage adds the
	/// exception, when there is one.
	/// </summary>
	public class LogEntry
	{
		public LogEntry (LogPriority priority, string tag, string message, Exception exception, Thread thread)
		{
			Priority = priority;
			Tag = tag;
			MessageSubject = message;
			FormattedMessage = exception == null ? message : String.Format ("{0}\n{1}", message, exception);
			FormattedThreadName = String.IsNullOrEmpty (thread.Name)
				? String.Format ("Thread {0}", thread.ManagedThreadId)
				: thread.Name;
		}

		public LogPriority Priority { get; private set; }
		public string Tag { get; private set; }
		public string MessageSubject { get; private set; }
		public string FormattedMessage { get; private set; }
		public string FormattedThreadName { get; private set; }
	}
}
