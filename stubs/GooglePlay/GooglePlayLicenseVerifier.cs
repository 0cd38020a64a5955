// Stand-in for the Google Play licence verifier (no licence server here): every check answers NOT_LICENSED, whatever the input.
using System.Collections;

public static class GooglePlayLicenseVerifier
{
    public enum LicenseStates { UNKNOWN, CHECKING, LICENSED, NOT_LICENSED, ERROR }

    public static LicenseStates LicenseState = LicenseStates.UNKNOWN;
    /// <summary>What the server sent back: nothing, as no server answers.</summary>
    public static string m_ResponseCode_Received;
    public static string m_PackageName_Received;

    /// <summary>A coroutine: checks for one frame, then refuses.</summary>
    public static IEnumerator CheckLicense()
    {
        LicenseState = LicenseStates.CHECKING;
        m_ResponseCode_Received = null;
        m_PackageName_Received = null;
        yield return null;
        LicenseState = LicenseStates.NOT_LICENSED;
    }
}
