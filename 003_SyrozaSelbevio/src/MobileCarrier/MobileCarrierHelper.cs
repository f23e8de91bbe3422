using System;
using Hyena;

namespace Syroza.Selbevio.MobileCarrier
{
	/// <summary>
	/// Network codes combined with country code 302 in IsTelusMccMnc.
	/// </summary>
	public static class MobileCarrierMncs
	{
		public static readonly string[] TelusList = new string[] { "220" }; 
	}

	/// <summary>
	/// This class will determine the device's mobile carrier on which the app is running.
	/// </summary>
	public class MobileCarrierHelper : ImplementationContainer<MobileCarrierHelperBase>
	{
		/// <summary>
		/// Gets the name of the mobile carrier.
		/// </summary>
		/// <value>The name of the mobile carrier.</value>
		public new static string CarrierName { get { return Implementation == null ? String.Empty : Implementation.CarrierName; } }

		/// <summary>
		/// Gets the mobile carrier type.
		/// </summary>
		/// <value>The type of the mobile carrier.</value>
		public static MobileCarrierType MobileCarrierType { get { return (MobileCarrierType)(Implementation == null ? 0 : (int)Implementation.MobileCarrierType); } }
	}

	/// <summary>
	/// Base class representing the mobile carrier on which the app is running on.
	/// </summary>
	public abstract class MobileCarrierHelperBase
	{
		/// <summary>
		/// Cached result; None means not yet matched, so the lookup runs again on every read until
		/// something matches.
		/// </summary>
		MobileCarrierType mobile_carrier_type = MobileCarrierType.None;

		/// <summary>
		/// Gets the carrier name of this device.
		/// </summary>
		/// <value>The name of the carrier.</value>
		public abstract string CarrierName { get; }

		/// <summary>
		/// Gets the carrier network name of this device.
		/// </summary>
		/// <value>The name of the carrier network.</value>
		public abstract string CarrierNetworkName { get; }

		/// <summary>
		/// Gets the name of the mobile network code and mobile country code concatenated together.
		/// </summary>
		/// <value>The name of the mobile network code and mobile country code.</value>
		public abstract string CarrierMccMnc { get; }

		/// <summary>
		/// Gets the device imsi (International mobile subscriber identity).
		/// </summary>
		/// <value>The device imsi.</value>
		public abstract string DeviceImsi { get; }

		/// <summary>
		/// Gets the CarrierType for this device
		/// </summary>
		/// <value>The type of the mobile carrier.</value>
		public MobileCarrierType MobileCarrierType
		{
			get
			{
				// An empty carrier name clears the cache and always gives None.
				if (String.IsNullOrEmpty(CarrierName))
				{
					mobile_carrier_type = MobileCarrierType.None;
					return mobile_carrier_type;
				}

				if (mobile_carrier_type == MobileCarrierType.None)
				{
					
					var carrierTypeValues = Enum.GetValues(typeof(MobileCarrierType));
					// The first enum value whose mapped name matches wins, so declaration order
					// decides ties.
					foreach (MobileCarrierType mobileCarrierType in carrierTypeValues)
					{
                        if (mobileCarrierType != MobileCarrierType.None
						    && CompareCurrentCarrierNameTo (((string)mobileCarrierType.ToMappedValue ()))) 
						{
							mobile_carrier_type = mobileCarrierType;
							break;
						}

						// Reached only when the value did not match, so the cache stays None until
						// a match breaks out of the loop.
						mobile_carrier_type = MobileCarrierType.None;
					}

				}

				return mobile_carrier_type;
			}
		}

		private bool CompareCurrentCarrierNameTo(string carrierName)
		{
			// Both names are upper-cased here, so the match does not depend on the case the
			// implementation reports.
			if (CarrierName.ToUpper().Contains(carrierName.ToUpper()))
				return true;
			else if (carrierName.ToUpper() == ((string)MobileCarrierType.Telus.ToMappedValue()) && IsTelusMccMnc)
			{
				// Weird workaround for Bug#85722
				// If Koodo somehow had the same MccMnc as Telus,
				// we would mistakenly think it's Telus because it has "Telus" in its carrier network name.
				// Therefore, if we see its name, we will avoid triggering the Telus flow.
				if((CarrierName+CarrierNetworkName).ToUpper().Contains(((string)MobileCarrierType.Koodo.ToMappedValue())))
					return false;

				return true;
			}

			return false;
		}

		/// <summary>
		/// Matches when CarrierMccMnc is "302" followed by a listed code, for example "302" + "220"
		/// gives "302220".
		/// </summary>
		protected bool IsTelusMccMnc
		{
			get
			{
				foreach (string mnc in MobileCarrierMncs.TelusList)
				{
					if(("302" + mnc) == CarrierMccMnc)
						return true;
				}

				return false;
			}
		}
	}
}
