/*
 * Starts a Flurry analytics session and, when enabled, runs a one-shot Android piracy check as a
 * coroutine. The check first compares the running package identifier with the configured one, then
 * asks GooglePlayLicenseVerifier for a license state. A failure on either step logs a
 * "PiracyTestFailed" event through SubmitNoodleEventWithParameters, then shows a popup that quits
 * the app. The two public submit methods forward events to Flurry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Noodle
{
	public class NoodleAnalytics : NoodleSingleton<NoodleAnalytics> 
	{
		[Header("Core Stuff")]
		public bool m_DebugMode = false;
		public bool m_AndroidPiracyCheck = false;
		public string m_AndroidAppID;

		[Header("Flurry IDs")]
		public string m_iOSIdentifier;
		public string m_tvOSIdentifier;
		public string m_GoogleIdentifier;

		protected override void Awake()
		{
			base.Awake ();
			if (!IsValidSingleton) 
				return;
		}

		// Use this for initialization
		void Start () 
		{
			if (m_DebugMode)
				Debug.Log ("NoodleAnalytics~ Initializing...");

			// The session is started with m_GoogleIdentifier on every platform, and the debug flag
			// is passed through to Flurry.
			Prime31.FlurryAnalytics.startSession (m_GoogleIdentifier, m_DebugMode);
			// StartCoroutine by string needs the method name to stay "DoAndroidPiracyCheck".
			if (m_AndroidPiracyCheck)
				StartCoroutine ("DoAndroidPiracyCheck");
		}
	
		// Update is called once per frame
		void Update () {
		
		}

		IEnumerator DoAndroidPiracyCheck()
		{
			// Check package name vs store one
			if (!Application.identifier.Equals (m_AndroidAppID)) 
			{
				Dictionary<string, string> piracyDetails = new Dictionary<string, string> ();
				piracyDetails.Add ("PirateAppID", Application.identifier);
				// The two-second wait comes before the event is logged and the popup shown, so a
				// mismatch surfaces two seconds after Start.
				yield return new WaitForSeconds (2f);
				SubmitNoodleEventWithParameters ("PiracyTestFailed", piracyDetails);
				FailLicenseCheck ();
			}
			// Check Google Play license as well
			else 
			{
				if (m_DebugMode)
					Debug.Log ("[NoodleAnalytics] Checking Google Play License...");
				
				// The coroutine pauses on whatever CheckLicense returns and reads the static
				// LicenseState only after that has finished.
				yield return GooglePlayLicenseVerifier.CheckLicense ();
				
				if (m_DebugMode)
					Debug.Log ("[NoodleAnalytics] Google Play License State: " + GooglePlayLicenseVerifier.LicenseState.ToString());
				
				// Only NOT_LICENSED fails the check; every other state counts as a pass.
				if(GooglePlayLicenseVerifier.LicenseState == GooglePlayLicenseVerifier.LicenseStates.NOT_LICENSED)
				{
					yield return new WaitForSeconds (2f);
					Dictionary<string, string> piracyDetails = new Dictionary<string, string> ();
					// Null response fields are replaced with empty strings so the event always
					// carries both keys with a value.
					piracyDetails.Add ("LicenseResponse", GooglePlayLicenseVerifier.m_ResponseCode_Received ?? string.Empty);
					piracyDetails.Add ("PackageName", GooglePlayLicenseVerifier.m_PackageName_Received ?? string.Empty);
					SubmitNoodleEventWithParameters ("PiracyTestFailed", piracyDetails);
					FailLicenseCheck ();
				}
				else
				{
					if (m_DebugMode)
						Debug.Log ("NoodleAnalytics~ Android piracy check passed.");
				}
			}
			
			yield return false;
		}

		void FailLicenseCheck()
		{
			MNPopup p = new MNPopup ("ERROR", "Error P1R8");
			// The Close button and any dismissal both quit, so the popup cannot be cleared without
			// leaving the app.
			p.AddAction ("CLOSE", delegate { LicenseQuitApp(); });
			p.AddDismissListener (delegate { LicenseQuitApp(); });
			p.Show ();

			// Quits after 20 seconds even if the popup is never answered; the string must match
			// the LicenseQuitApp method name.
			Invoke ("LicenseQuitApp", 20f);
		}

		void LicenseQuitApp()
		{
			if (m_DebugMode)
				Debug.Log ("[NoodleAnalytics] LicenseQuitApp");
			
			Application.Quit ();
		}

		public void SubmitNoodleEvent(string eventIdentifier)
		{
			Prime31.FlurryAnalytics.logEvent (eventIdentifier, false);
			if (m_DebugMode)
				Debug.Log ("NoodleAnalytics~ Logging event, eventIdentifier: " + eventIdentifier);
		}

		public void SubmitNoodleEventWithParameters(string eventIdentifier, Dictionary<string, string> parameters)
		{
			Prime31.FlurryAnalytics.logEvent (eventIdentifier, parameters, false);
			if (m_DebugMode)
				Debug.Log ("NoodleAnalytics~ Logging event, eventIdentifier: " + eventIdentifier);
		}
	}
}
