/*
 * Enums for subscription providers, plan types, trial kinds and access levels. Trial and access
 * values carry StringValue tags that give their string forms.
 */
namespace Syroza.Selbevio.Data
{
    /// <summary>
    /// The values are stored numbers: Selbevio is 0 and Syrafen is 3, so keep both numbers when
    /// adding values.
    /// </summary>
    public enum SubscriptionProvider
    {
        Selbevio,
        Syrafen = 3
    }

    /// <summary>
    /// Implicit values run from None at 0 to UltimateHardware at 8, so inserting a member shifts
    /// the number of every later member.
    /// </summary>
    public enum SubscriptionType
    {
        None,
        Web,
        Unlimited,
        FamilyPlan,
        Select,
        Trial,
        UltimatePromotion,
        PlusYearly,
        UltimateHardware
    }

    public enum EligibleTrialType
    {
        [Syroza.Selbevio.Util.StringValueAttribute("GENERIC_MOBILE_CARRIER_TRIAL")]
        CarrierTrial,
        [Syroza.Selbevio.Util.StringValueAttribute("NEGATIVE_OPTION_30_DAY_TRIAL")]
        NegativeOption30DayTrial,
        [Syroza.Selbevio.Util.StringValueAttribute("MOBILE_48_HOUR_TRIAL")]
        Mobile48HourTrial,
        [Syroza.Selbevio.Util.StringValueAttribute("NEGATIVE_OPTION_SELECT_TRIAL")]
        SelectNegativeOptionTrial,
        /// <summary>
        /// Unlike the four trial kinds above it, None has no StringValue tag.
        /// </summary>
        None // Special
    }

    public enum EligibleTrialSubType
    {
        [Syroza.Selbevio.Util.StringValueAttribute("ANDROID_30_DAY")]
        Android30DayTrial,
        [Syroza.Selbevio.Util.StringValueAttribute("48_HOUR_PREVIEW_30_DAY_NEGATIVE_OPTION")]
        StandardMobileNegativeOption,
        [Syroza.Selbevio.Util.StringValueAttribute("30_DAY_NEGATIVE_OPTION")]
        StandardWebNegativeOption,
        /// <summary>
        /// Unlike the three subtypes above it, None has no StringValue tag.
        /// </summary>
        None // Special
    }

    public enum SubscriptionAccessType
    {
        [Syroza.Selbevio.Util.StringValueAttribute("freeRadio")]
        FreeRadio,
        [Syroza.Selbevio.Util.StringValueAttribute("freeLimited")]
        FreeLimited,
        [Syroza.Selbevio.Util.StringValueAttribute("adSupported")]
        AdSupported,
        [Syroza.Selbevio.Util.StringValueAttribute("trial")]
        Trial,
        [Syroza.Selbevio.Util.StringValueAttribute("subscription")]
        Subscription,
        [Syroza.Selbevio.Util.StringValueAttribute("comp")]
        Comp,
        /// <summary>
        /// None is the only access value without a StringValue tag.
        /// </summary>
        None
    }
}
