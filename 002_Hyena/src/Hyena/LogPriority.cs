using System.Diagnostics;
using Util;
#if ANDROID
using Android.Util;
#endif

namespace Hyena
{
	public enum LogPriority: int
	{
		Verbose = 0,
		Debug = 1,
		Info = 2,
		Warning = 3,
		Error = 4,
		Assert = 5,
		Wtf = 6,
		Critical = Wtf
	}
}
