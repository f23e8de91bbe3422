/*
 * Reads carrier details from the Android TelephonyManager for the shared carrier helper base. The
 * name and MCC/MNC come from the SIM on GSM phones and from the registered network on CDMA phones.
 * Other phone types log a warning and get no value from the radio. The network name and subscriber
 * id are read directly, whatever the radio type.
 */
using Android.Content;
using Android.Telephony;

using Hyena;

using Syroza.Selbevio.MobileCarrier;

namespace Selbevio.Android.MobileCarrier
{
	class AndroidMobileCarrierHelper : MobileCarrierHelperBase
	{
		const string TAG = "AndroidMobileCarrierHelper";
		
		TelephonyManager telephony_manager;
		
		public AndroidMobileCarrierHelper(Context context)
		{
			telephony_manager = context.GetSystemService (Context.TelephonyService) as TelephonyManager;
		}
		
		public override string CarrierName
		{
			get {
				string name = null;
				if (telephony_manager.PhoneType == PhoneType.Gsm)
				{
					name = telephony_manager.SimOperatorName;
				}
				else if(telephony_manager.PhoneType == PhoneType.Cdma)
				{
					name = telephony_manager.NetworkOperatorName;
				}
				else
				{
					Log.Warning(TAG, "Device does not have GSM or CDMA radio, cannot get CarrierName");
				}
				
				// When the device reports no name but the MCC/MNC matches Telus, the mapped
				// Telus name is used instead.
				if (string.IsNullOrEmpty(name) && IsTelusMccMnc)
				{
					name = (string)MobileCarrierType.Telus.ToMappedValue();
				}
				return name;
			}
			
		}
		/// <summary>
		/// Unlike CarrierName there is no fallback here, so a device without a GSM or CDMA radio
		/// returns null.
		/// </summary>
		public override string CarrierMccMnc
		{
			get {
				string mccmnc = null;
				if (telephony_manager.PhoneType == PhoneType.Gsm)
				{
					mccmnc = telephony_manager.SimOperator;
				}
				else if(telephony_manager.PhoneType == PhoneType.Cdma)
				{
					mccmnc = telephony_manager.NetworkOperator;
				}
				else
				{
					Log.Warning(TAG, "Device does not have GSM or CDMA radio, cannot get CarrierNetworkName");
				}
				return mccmnc;
			}
		}
		public override string CarrierNetworkName
		{
			get {
				return telephony_manager.NetworkOperatorName;
			}
		}
		public override string DeviceImsi
		{
			get {
				// SubscriberId is the IMSI of the SIM, which is what the DeviceImsi name expects.
				return telephony_manager.SubscriberId;
			}
		}
	}
}
