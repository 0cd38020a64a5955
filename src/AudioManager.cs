/*
 * Keeps one persistent audio object that applies saved volume and screen-shake settings and asks
 * MusicManager to change tracks when a scene load calls for it. Awake registers the object with GM
 * under "Audio" and starts music outside the Menu scene. Duplicates destroy themselves and,
 * through the duplicated flag, skip the work in OnLevelWasLoaded. SetMusic changes tracks only
 * when forced, after a boss, or when ChangeMusicExceptions allows the scene change, and stops all
 * loops every time.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour
{
    private static AudioManager _instance;
    bool duplicated;
    
    public bool afterBossChangeMusic;
    public Dictionary<string, AudioClip[]> sounds = new Dictionary<string, AudioClip[]>();
    private double startT;
	private double changeT;
	private double t;

    private MusicManager musicManager;
    private string lastLoadedLevel;

    public static AudioManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = GameObject.FindObjectOfType<AudioManager>();
            DontDestroyOnLoad(_instance.gameObject);
            return _instance;
        }
    }

    void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(this);

            if(!GM.Instance.ContainsKeyMainObject("Audio")) {
				GM.Instance.InitializeMainObjects();
			}
			if(GM.Instance.getMainObject("Audio") == null) {
				GM.Instance.setMainObject("Audio", gameObject);
			}

            SetVolume();
            if (SceneManager.GetActiveScene().name != "Menu")
            {
                SetMusic(false);
            }
        }
        else if (this != _instance)
        {
            Destroy(gameObject);
            duplicated = true;
        }
    }

    void OnEnable()
    {

    }

    /// <summary>
    /// Returns false when the same scene reloads, and for Map to Menu, Menu to Map and Start to
    /// Menu, so the current music carries on across those loads.
    /// </summary>
    bool ChangeMusicExceptions() {
        if (lastLoadedLevel == Application.loadedLevelName ||
            (lastLoadedLevel == "Map" && Application.loadedLevelName == "Menu") ||
            (lastLoadedLevel == "Menu" && Application.loadedLevelName == "Map") ||
            (lastLoadedLevel == "Start" && Application.loadedLevelName == "Menu"))
        {
            return false;
        }
        else
            return true;
    }

    /// <summary>
    /// The later sfx and music calls overwrite the first pair, so a missing key gives 1 rather than
    /// 0. Screen shake defaults to 35.
    /// </summary>
    public void SetVolume()
    {
        GM.Instance.setSfxVolume(PlayerPrefs.GetFloat("sfxVolume"));
        GM.Instance.setMusicVolume(PlayerPrefs.GetFloat("musicVolume"));
        ControllerManager.Instance.SetScreenShakeIntensity(PlayerPrefs.GetFloat("screenshake", 35));
        GM.Instance.setSfxVolume(PlayerPrefs.GetFloat("sfxVolume", 1f));
        GM.Instance.setMusicVolume(PlayerPrefs.GetFloat("musicVolume", 1f));
    }

    /// <summary>
    /// lastLoadedLevel changes only when the music changes, so ChangeMusicExceptions compares
    /// against the scene where the current track started.
    /// </summary>
    public void SetMusic(bool forceMusicStart)
    {
        musicManager = MusicManager.Instance;

        if (forceMusicStart || ChangeMusicExceptions() || afterBossChangeMusic)
        {
            afterBossChangeMusic = false;
            musicManager.SetMusic();
            lastLoadedLevel = Application.loadedLevelName;
        }
        musicManager.StopAllLoops();
    }

    /// <summary>
    /// The duplicated flag keeps an instance that is being destroyed from resetting volume or
    /// music.
    /// </summary>
    void OnLevelWasLoaded()
    {
        if (duplicated == false)
        {
            SetVolume();
            SetMusic(false);
        }
    }

    void Update()
    {
       
    }
}
