using System;

using Android.Runtime;
using Java.IO;

namespace com.selbevio.android.api.services
{
	[Register("com.selbevio.android.api.services.ISelbevioService", "", "ISelbevioServiceInvoker")]
	public partial interface ISelbevioService : global::Android.OS.IInterface, global::Android.Runtime.IJavaObject, global::System.IDisposable
	{
		// Metadata.xml XPath method reference: path="/api/package[@name='com.selbevio.android.api.services']/interface[@name='ISelbevioService']/method[@name='getPlaybackToken' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register("getPlaybackToken", "(Ljava/lang/String;Ljava/lang/String;)Ljava/lang/String;", "GetGetPlaybackToken_Ljava_lang_String_Ljava_lang_String_Handler:com.selbevio.android.api.services.ISelbevioServiceInvoker, Selbevio.Android")]
		string GetPlaybackToken(string appKey, string appSecret);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.selbevio.android.api.services']/interface[@name='ISelbevioService']/method[@name='getUserSubscriptionType' and count(parameter)=0]"
		[Register("getUserSubscriptionType", "()I", "GetGetUserSubscriptionTypeHandler:com.selbevio.android.api.services.ISelbevioServiceInvoker, Selbevio.Android")]
		int GetUserSubscriptionType();

		// Metadata.xml XPath method reference: path="/api/package[@name='com.selbevio.android.api.services']/interface[@name='ISelbevioService']/method[@name='getUsername' and count(parameter)=0]"
		[Register("getUsername", "()Ljava/lang/String;", "GetGetUsernameHandler:com.selbevio.android.api.services.ISelbevioServiceInvoker, Selbevio.Android")]
		string GetUsername();

	}
}
