using UnityEngine;

/// <summary>
/// Persistent singleton on the GameObject "ControllerManager" (Loading spares it by that name):
/// the input mode in use (pad, or touch and mouse), whether the menu has already been through its
/// start screen, the screen-shake setting and the touch aiming sensitivity.
/// </summary>
public class ControllerManager : MonoBehaviour
{
    private static ControllerManager _instance;

    /// <summary>Set on builds made for recording the trailer: death then waits for the trailer video.</summary>
    public bool trailerBuild;

    bool pad;
    bool menuLoaded;
    float screenShakeIntensity = 1f;
    float sensitivityTouch;

    public static ControllerManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<ControllerManager>();
                if (_instance == null)
                {
                    _instance = new GameObject("ControllerManager").AddComponent<ControllerManager>();
                }
            }
            return _instance;
        }
    }

    void Awake()
    {
        if (_instance == null || _instance == this)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
            // The settings store the last input mode as "GAMEPAD" or "MOUSE".
            pad = PlayerPrefs.GetString("controller") == "GAMEPAD";
            sensitivityTouch = PlayerPrefs.GetFloat("mobileSensitivityY");
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public bool getPad() { return pad; }
    public void setPad(bool isPad) { pad = isPad; }

    /// <summary>True once the menu has gone past its start screen; coming back to the menu then skips it.</summary>
    public bool isMenuLoadedSecondTime() { return menuLoaded; }
    public void menuWasLoaded() { menuLoaded = true; }

    public bool getTrailerBuild() { return trailerBuild; }

    /// <summary>The "screenshake" setting in percent (0..100); camera shakes are scaled by it.</summary>
    public void SetScreenShakeIntensity(float percent) { screenShakeIntensity = percent / 100f; }
    public float GetScreenShakeIntensity() { return screenShakeIntensity; }

    public float GetSensitivityTouch() { return sensitivityTouch; }
    public void SetSensitivityTouch(float sensitivity) { sensitivityTouch = sensitivity; }
}
