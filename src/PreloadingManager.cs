using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Persistent singleton counting how many times in a row the current scene has been loaded:
/// SceneReloadCounter is 0 on the first load of a scene and goes up by one on each reload of the
/// same scene (a revenge reload). Loading shows the level's objectives card only at 0; EndMenu's
/// restart sets it to -1 so the reload it starts counts as a first load again.
/// The count is taken when the new scene first asks for the instance (Loading does it in Awake,
/// before OnLevelWasLoaded is sent), or at OnLevelWasLoaded for scenes that never ask.
/// </summary>
public class PreloadingManager : MonoBehaviour
{
    private static PreloadingManager _instance;

    public int SceneReloadCounter;

    string lastSceneName;
    /// <summary>An object in the scene last counted; it is gone once another scene (or a reload) has replaced it.</summary>
    GameObject sceneMarker;

    public static PreloadingManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<PreloadingManager>();
                if (_instance == null)
                {
                    _instance = new GameObject("PreloadingManager").AddComponent<PreloadingManager>();
                }
            }
            _instance.CountSceneLoad();
            return _instance;
        }
    }

    void Awake()
    {
        if (_instance == null || _instance == this)
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void OnLevelWasLoaded()
    {
        if (_instance == this)
        {
            CountSceneLoad();
        }
    }

    void CountSceneLoad()
    {
        if (sceneMarker != null)
        {
            return;
        }
        string sceneName = SceneManager.GetActiveScene().name;
        SceneReloadCounter = sceneName == lastSceneName ? SceneReloadCounter + 1 : 0;
        lastSceneName = sceneName;
        sceneMarker = new GameObject("PreloadingManager scene");
    }
}
