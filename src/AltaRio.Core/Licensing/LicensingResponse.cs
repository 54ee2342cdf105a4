namespace AltaRio.Core.Licensing
{
    /// <summary>What the licence server answered (or why it could not answer).</summary>
    public enum LicensingResponse
    {
        None,
        Valid,
        Trialware,
        Activated,
        NoConnection,
        LicenceServerTimeout,
        SerialDisabled,
        TrialExpired,
        MaxMachinesActivated,
        IssueWithLicenseKey,
        NoSerial,
    }
}
