// Stand-in for the Google Play licence verifier (no licence server here): every check answers NOT_LICENSED, whatever the input.
using System.Collections;
using UnityEngine;

public static class GooglePlayLicenseVerifier
{
    public enum LicenseStates { UNKNOWN, CHECKING, LICENSED, NOT_LICENSED, ERROR }

    public static LicenseStates LicenseState = LicenseStates.UNKNOWN;
    /// <summary>What the server sent back: its response code and the package name it was asked about.</summary>
    public static string m_ResponseCode_Received;
    public static string m_PackageName_Received;

    /// <summary>A coroutine: checks for one frame, then refuses with the NOT_LICENSED response code (1).</summary>
    public static IEnumerator CheckLicense()
    {
        LicenseState = LicenseStates.CHECKING;
        m_ResponseCode_Received = null;
        m_PackageName_Received = null;
        yield return null;
        m_ResponseCode_Received = "1";
        m_PackageName_Received = Application.identifier;
        LicenseState = LicenseStates.NOT_LICENSED;
    }
}
