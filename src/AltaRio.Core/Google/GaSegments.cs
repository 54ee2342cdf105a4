namespace AltaRio.Core.Google
{
    /// <summary>The Google Analytics segment chosen in the Analytics panel; None is all visits.</summary>
    public enum GaSegments
    {
        None,
        Paid,
        Organic,
        Direct,
        Referral,
        Mobile,
        Desktop,
        Tablet,
        Male,
        Female,
        AllNames,
        OrganicPaidConvertingHeavy,
        MobileOrganic,
        Goal4ConversionAvg
    }
}
