using System.Collections.Concurrent;

#if IOS
#elif ANDROID
using Android.Util;
#endif

using Util;

namespace Hyena
{
	public delegate void LogHandler (LogEntry entry);
}
