namespace Selbevio.Android.Player
{
	/// <summary>
	/// Success is zero and every failure is negative, so callers can test the sign.
	/// </summary>
	enum AudioStatusCode
	{
		//success code, >=0
		Success = 0,
		//general error, <0
		Error = -1,
		//method call parameter error, <0
		ErrorBadValue = -2,
		//API/state called in unexpected contexts
		ErrorInvalidOperation = -3,
		//unknown error case - blanket catch all
		Unknown = -4
	}
}
