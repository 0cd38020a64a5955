// Stand-in for the Easy Movie Texture plug-in's MediaPlayerCtrl: no video is decoded; a loaded file "plays" for a fixed
// length of engine time and then stands at its end.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public enum MEDIAPLAYER_STATE { NOT_READY, READY, PLAYING, PAUSED, STOPPED, END, ERROR }

    public const float VideoLength = 5f; // seconds of engine time every video lasts here
    public string m_strFileName = "";
    MEDIAPLAYER_STATE state = MEDIAPLAYER_STATE.NOT_READY;
    float position;

    public void Load(string fileName)
    {
        m_strFileName = fileName;
        position = 0f;
        state = MEDIAPLAYER_STATE.READY;
    }

    public void Play()
    {
        if (state != MEDIAPLAYER_STATE.NOT_READY) state = MEDIAPLAYER_STATE.PLAYING;
    }

    public void Stop()
    {
        if (state != MEDIAPLAYER_STATE.NOT_READY) state = MEDIAPLAYER_STATE.STOPPED;
        position = 0f;
    }

    public MEDIAPLAYER_STATE GetCurrentState() => state;

    void Update()
    {
        if (state != MEDIAPLAYER_STATE.PLAYING) return;
        position += Time.deltaTime;
        if (position >= VideoLength) state = MEDIAPLAYER_STATE.END;
    }
}
