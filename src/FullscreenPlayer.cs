using UnityEngine;
using InControl;

/// <summary>
/// Attract mode of trailer builds (ControllerManager.getTrailerBuild()): after idleTime seconds
/// without input the trailer plays fullscreen through the media player, until it ends or any input
/// stops it.
/// trailerStarted stays true until that input is let go, so the press that ends the trailer does
/// nothing else (the death screen's restart waits for it).
/// </summary>
public class FullscreenPlayer : MonoBehaviour
{
    private static FullscreenPlayer _instance;

    public static FullscreenPlayer Instance
    {
        get
        {
            if (_instance == null)
                _instance = GameObject.FindObjectOfType<FullscreenPlayer>();
            return _instance;
        }
    }

    public bool trailerStarted;
    public float idleTime = 60f;
    public string trailerFileName = "trailer.mp4";
    public MediaPlayerCtrl mediaPlayer;

    float idleTimer;
    bool playing;

    void Update()
    {
        if (!ControllerManager.Instance.getTrailerBuild())
        {
            return;
        }

        // Held keys, touches and the pad's confirm button count until they are let go.
        bool input = Input.anyKey || Input.touchCount > 0 || Utils.AnyKeyPad() || InputManager.ActiveDevice.Action1.IsPressed;
        if (trailerStarted)
        {
            if (playing && (input || mediaPlayer.GetCurrentState() == MediaPlayerCtrl.MEDIAPLAYER_STATE.END))
            {
                mediaPlayer.Stop();
                mediaPlayer.gameObject.SetActive(false);
                playing = false;
            }
            else if (!playing && !input)
            {
                trailerStarted = false;
                idleTimer = 0f;
            }
            return;
        }

        // Real time, so a paused game still counts as idle.
        idleTimer = input ? 0f : idleTimer + Time.unscaledDeltaTime;
        if (idleTimer >= idleTime)
        {
            trailerStarted = true;
            playing = true;
            mediaPlayer.gameObject.SetActive(true);
            mediaPlayer.Load(trailerFileName);
            mediaPlayer.Play();
        }
    }
}
