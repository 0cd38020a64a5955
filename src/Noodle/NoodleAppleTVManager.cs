/*
 * Reads the InControl active input device every frame and exposes it through a static field,
 * logging device changes when debug mode is on. DebugInput is a diagnostic that prints every
 * pressed standard action, d-pad direction, numbered button and analog control of the active
 * device on each call.
 */
using UnityEngine;
using InControl;

namespace Noodle
{
	public class NoodleAppleTVManager : NoodleSingleton<NoodleAppleTVManager>
	{
		[Header("Debug Stuff")]
		public bool m_DebugMode;

		[Header("Sire Remote Settings")]
		public bool m_AllowHomeToExit = false;
		public bool m_AllowRotation = false;
		public bool m_TouchesEnabled = false;

		/// <summary>
		/// Static, so it can be read without a reference to the manager; it stays null until the
		/// first Update and is then overwritten every frame.
		/// </summary>
		public static InputDevice m_CurrentInputDevice;
		/// <summary>
		/// Holds the last device name that was logged; because it starts empty, the first named
		/// device seen in debug mode is always logged once.
		/// </summary>
		string m_CurrentDeviceName = string.Empty;

		// Use this for initialization
		void Awake () 
		{
			base.Awake ();
			if (!IsValidSingleton)
				return;
		}

		void Start () 
		{
		}
	
		// Update is called once per frame
		void Update () 
		{
			// The refresh runs whether or not debug mode is on; only the change logging below
			// depends on it.
			m_CurrentInputDevice = InputManager.ActiveDevice;
			if (m_DebugMode) 
			{
				// Names are compared rather than device references, so a switch between two
				// devices with the same name is not logged; a null device is skipped and the
				// previous name is kept.
				if ((m_CurrentInputDevice != null) && (m_CurrentInputDevice.Name != m_CurrentDeviceName)) 
				{
					m_CurrentDeviceName = m_CurrentInputDevice.Name;
					Debug.Log ("NOODLE~~ Device change to: " + m_CurrentDeviceName);
				}
			}
		}

		///////////////
		/// CONTROL ///
		///////////////

		public void AppleTVAllowExit(bool allowExit)
		{
		}

		//////////////
		/// DEBUG ///
		//////////////

		public void DebugInput()
		{
			// Reads InputManager.ActiveDevice directly rather than the static copy, so it reflects
			// the device at the moment of the call, even before Update has run.
			InputDevice device = InputManager.ActiveDevice;

			// Each control is checked independently, so several pressed controls produce several
			// lines, and a held control is logged again on every call.
			if (device.Action1.IsPressed)
				Debug.Log ("Action1 pressed.");
			if (device.Action2.IsPressed)
				Debug.Log ("Action2 pressed.");
			if (device.Action3.IsPressed)
				Debug.Log ("Action3 pressed.");
			if (device.Action4.IsPressed)
				Debug.Log ("Action4 pressed.");
			
			if (device.DPadLeft.IsPressed)
				Debug.Log ("DpadLeft pressed.");
			if (device.DPadRight.IsPressed)
				Debug.Log ("DPadRight pressed.");
			if (device.DPadUp.IsPressed)
				Debug.Log ("DPadUp pressed.");
			if (device.DPadDown.IsPressed)
				Debug.Log ("DPadDown pressed.");

			// Buttons 0 to 19 are read by InputControlType through GetControl, unlike the named
			// Action and DPad properties above.
			if (device.GetControl (InputControlType.Button0).IsPressed)
				Debug.Log ("Button0 pressed.");
			if (device.GetControl (InputControlType.Button1).IsPressed)
				Debug.Log ("Button1 pressed.");
			if (device.GetControl (InputControlType.Button2).IsPressed)
				Debug.Log ("Button2 pressed.");
			if (device.GetControl (InputControlType.Button3).IsPressed)
				Debug.Log ("Button3 pressed.");
			if (device.GetControl (InputControlType.Button4).IsPressed)
				Debug.Log ("Button4 pressed.");
			if (device.GetControl (InputControlType.Button5).IsPressed)
				Debug.Log ("Button5 pressed.");
			if (device.GetControl (InputControlType.Button6).IsPressed)
				Debug.Log ("Button6 pressed.");
			if (device.GetControl (InputControlType.Button7).IsPressed)
				Debug.Log ("Button7 pressed.");
			if (device.GetControl (InputControlType.Button8).IsPressed)
				Debug.Log ("Button8 pressed.");
			if (device.GetControl (InputControlType.Button9).IsPressed)
				Debug.Log ("Button9 pressed.");
			if (device.GetControl (InputControlType.Button10).IsPressed)
				Debug.Log ("Button10 pressed.");
			if (device.GetControl (InputControlType.Button11).IsPressed)
				Debug.Log ("Button11 pressed.");
			if (device.GetControl (InputControlType.Button12).IsPressed)
				Debug.Log ("Button12 pressed.");
			if (device.GetControl (InputControlType.Button13).IsPressed)
				Debug.Log ("Button13 pressed.");
			if (device.GetControl (InputControlType.Button14).IsPressed)
				Debug.Log ("Button14 pressed.");
			if (device.GetControl (InputControlType.Button15).IsPressed)
				Debug.Log ("Button15 pressed.");
			if (device.GetControl (InputControlType.Button16).IsPressed)
				Debug.Log ("Button16 pressed.");
			if (device.GetControl (InputControlType.Button17).IsPressed)
				Debug.Log ("Button17 pressed.");
			if (device.GetControl (InputControlType.Button18).IsPressed)
				Debug.Log ("Button18 pressed.");
			if (device.GetControl (InputControlType.Button19).IsPressed)
				Debug.Log ("Button19 pressed.");

			// The analog lines also print the control's current Value, which is read a second time
			// through GetControl.
			if (device.GetControl (InputControlType.Analog0).IsPressed)
				Debug.Log ("Analog0 pressed: " + device.GetControl (InputControlType.Analog0).Value);
			if (device.GetControl (InputControlType.Analog1).IsPressed)
				Debug.Log ("Analog1 pressed: " + device.GetControl (InputControlType.Analog1).Value);

		}
	}
}
