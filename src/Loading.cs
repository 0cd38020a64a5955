/*
 * Runs the loading screen between scenes. Awake parses the level objectives JSON, caches the
 * panel's children and picks a gamepad or touch prompt. It then plays the "out" half of the large
 * or the small objectives animation, depending on the scene just entered. LoadScene starts the
 * "in" half, which fades in, tears down the current level or map objects and calls
 * Application.LoadLevel. For levels, the "out" half nearly stops time and sets objectivePause, and
 * Update then waits for a key, pad button or touch before StartLevel restores time.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using System.Linq;
using tk2dRuntime.TileMap;
using TMPro;
using SimpleJSON;


public class Loading : MonoBehaviour
{
    public TextAsset levelObjectivesJSON;
    /// <summary>
    /// Keyed by the part of the scene name after the first underscore, so "Level_5" looks up "5".
    /// Each entry holds "name" and objective strings keyed by objective type.
    /// </summary>
    private JSONNode levelObjectivesData;


    private RectTransform loadPanel;
    private RectTransform text;
    private GameObject loadAnimationLarge;
    private GameObject loadAnimationLargeText;
    private GameObject loadTextAnimation;
    private GameObject loadTitle;
    private GameObject loadLevelName;
    private GameObject loadObjectives;
    private GameObject pressPrompt;

    private Animator pauseAnimator;

    public bool objectivePause;

    private SavedData savedData;
    private bool isPlus = false;
    private bool isHardcore = false;

    private void Awake()
    {
        this.levelObjectivesData = JSON.Parse(this.levelObjectivesJSON.text);

        this.loadPanel = transform.Find("LoadPanel").GetComponent<RectTransform>();
        this.pauseAnimator = loadPanel.GetComponent<Animator>();
        this.loadAnimationLarge = loadPanel.transform.Find("LoadingAnimation").gameObject;
        this.loadAnimationLargeText = loadPanel.transform.Find("LoadingText").gameObject;
        this.loadTextAnimation = loadPanel.transform.Find("LoadingTextAnimation").gameObject;
        this.loadTitle = loadPanel.transform.Find("LoadingTitle").gameObject;
        this.loadLevelName = loadPanel.transform.Find("LoadingLevelName").gameObject;
        this.loadObjectives = loadPanel.transform.Find("Objectives").gameObject;

        // The prompt is chosen once, here in Awake.
        if (ControllerManager.Instance.getPad())
        {
            this.pressPrompt = loadPanel.transform.Find("PressPromptGamePad").gameObject;
        }
        else
        {
            this.pressPrompt = loadPanel.transform.Find("PressPromptTouch").gameObject;
        }

        // slotFields.isPlus and mode decide which objective variants FillObjectives reads.
        this.savedData = (SavedData)Resources.Load("SavedData/NewSavedData");
        this.isPlus = savedData.slotFields.isPlus;
        if (savedData.slotFields.mode == "hardcore")
        {
            this.isHardcore = true;
        }

        string inSceneName = SceneManager.GetActiveScene().name;
        if (inSceneName == "Map" || inSceneName == "Story")
        {
            StartCoroutine(ActivateAnimationLarge(inSceneName, "out"));
        }
        else if (inSceneName == "Menu" && ControllerManager.Instance.isMenuLoadedSecondTime())
        {
            StartCoroutine(ActivateAnimationLarge(inSceneName, "out"));
        }
        else if (inSceneName.Split('_')[0] == "Level")
        {
            // The objectives screen shows only when SceneReloadCounter is 0; a nonzero count plays
            // just the teleport sound.
            if (PreloadingManager.Instance.SceneReloadCounter == 0)
            {
                StartCoroutine(ActivateAnimationSmall(inSceneName, "out"));
            }
            else
            {
                Utils.FSound("player teleport animation");
            }
        }
    }
    // Use this for initialization
    void Start()
    {
    }

    private void DisableLoadingItems()
    {
        loadPanel.gameObject.SetActive(false);
        this.text.gameObject.SetActive(false);
    }


    /// <summary>
    /// "in" covers the old scene and then loads sceneName; any other direction plays the loop and
    /// then fades out.
    /// </summary>
    IEnumerator ActivateAnimationLarge(string sceneName, string direction)
    {
        LargeAnimationStatus(true);

        if (direction == "in")
        {
            pauseAnimator.Play("LoadingScreenNormalFadeInAnimation");

            yield return new WaitForSeconds(0.5f);
            pauseAnimator.Play("LoadingScreenNormalLoopAnimation");
            yield return new WaitForSeconds(0.5f);

            GM.Instance.setPause(false);
            // Leaving a level destroys its objects with CameraScript disabled and the atlases
            // unloaded.
            if (SceneManager.GetActiveScene().name.Split('_')[0] == "Level")
            {
                DeleteSingletons(false);
            }

            Application.LoadLevel(sceneName);
        }
        else
        {
            pauseAnimator.Play("LoadingScreenNormalLoopAnimation");
            yield return new WaitForSeconds(0.5f);
            pauseAnimator.Play("LoadingScreenNormalFadeOutAnimation");
        }
    }

    /// <summary>
    /// Fills slots 2 and 3 from the JSON by objective type and slot 1 with the bronze text, then
    /// swaps slots 1 and 3.
    /// </summary>
    private void FillObjectives(string sceneName)
    {
        string objectiveText = null;

        // i serves both as the objective number passed to GetObjectiveType and as the child name
        // under Objectives.
        for (int i = 2; i <= 3; i++)
        {
            string objectiveType = Utils.GetObjectiveType(i.ToString(), this.isHardcore, this.isPlus);
            JSONNode levelJson = levelObjectivesData[sceneName.Split('_')[1]];
            JSONNode objectiveJson = levelJson[objectiveType];
            objectiveText = Utils.GetSilverGoldObjectiveLocal((string)objectiveJson);

            loadObjectives.transform.Find(i.ToString() + "/Text").GetComponent<Text>().text = objectiveText;
        }

        loadObjectives.transform.Find("1/Text").GetComponent<Text>().text = Utils.GetBronzeObjectiveLocal(sceneName.Split('_')[1]);
        string levelName = levelObjectivesData[sceneName.Split('_')[1]]["name"].Value;
        loadLevelName.GetComponent<TextMeshProUGUI>().text = levelName;

        ObjectivesOrderFix();
    }

    /// <summary>
    /// The texts of slots 1 and 3 are always swapped. The sprites are swapped only when the name of
    /// slot 3's texture lacks "bronze". FillObjectives does not reset sprites, so each call tests
    /// whatever sprite slot 3 holds at that moment.
    /// </summary>
    private void ObjectivesOrderFix()
    {
        string text1 = loadObjectives.transform.Find("1/Text").GetComponent<Text>().text;
        Sprite sprite1 = loadObjectives.transform.Find("1").GetComponent<Image>().sprite;
        string text3 = loadObjectives.transform.Find("3/Text").GetComponent<Text>().text;
        Sprite sprite3 = loadObjectives.transform.Find("3").GetComponent<Image>().sprite;
        string name = sprite3.texture.name;

        loadObjectives.transform.Find("3/Text").GetComponent<Text>().text = text1;
        loadObjectives.transform.Find("1/Text").GetComponent<Text>().text = text3;
        if (!name.Contains("bronze"))
        {
            loadObjectives.transform.Find("1").GetComponent<Image>().sprite = sprite3;
            loadObjectives.transform.Find("3").GetComponent<Image>().sprite = sprite1;
        }
    }

    /// <summary>
    /// Reads the text of RecordsPanel/Objectives/&lt;n&gt; under the root transform.
    /// </summary>
    private string MapObjective(int objectiveNumber)
    {
        Text objectiveText = transform.root.Find("RecordsPanel/Objectives/" + objectiveNumber).GetComponent<Text>();

        return objectiveText.text;
    }

    private void FadeInLoadTextAnimation()
    {
        loadTextAnimation.gameObject.SetActive(true);
        // Fades the text from alpha 0 to 1 over 0.5 s.
        Utils.TextMeshFade(loadTextAnimation.transform.Find("Text").gameObject, 0f, 1f, 0.5f);
    }

    IEnumerator ActivateAnimationSmall(string sceneName, string direction)
    {
        SmallAnimationStatus(true);
        FillObjectives(sceneName);
        if (direction == "in")
        {
            FadeInLoadTextAnimation();
            pauseAnimator.Play("LoadingScreenObjectivesFadeInAnimation");

            yield return new WaitForSeconds(0.5f);
            pauseAnimator.Play("LoadingScreenObjectivesLoopAnimation");
            yield return new WaitForSeconds(0.5f);

            // The test is on the scene being left. Reloading the same level passes
            // dontUnloadAtlases as true, so atlases stay loaded; another level unloads them.
            // CameraScript stays enabled on this path.
            if (SceneManager.GetActiveScene().name.Split('_')[0] == "Level")
            {
                if (SceneManager.GetActiveScene().name == sceneName)
                {
                    DeleteSingletons(true, true);
                }
                else
                {
                    DeleteSingletons(true, false);
                }

                Camera.main.GetComponent<CameraScript>().ActivateShaders(false);
            }
            else if (SceneManager.GetActiveScene().name == "Map")
            {
                // Leaving the map destroys its manager objects by name and unloads all sprite
                // collections.
                Destroy(GameObject.Find("MapManager"));
                Destroy(GameObject.Find("Main Menu"));
                Destroy(GameObject.Find("ShopManager"));
                Destroy(GameObject.Find("VideoManager"));
                UnloadAllCollections();
            }

            Application.LoadLevel(sceneName);
        }
        else
        {
            // A near-zero timeScale halts gameplay. WaitForSecondsRealtime counts unscaled time,
            // so the 0.3 s wait still passes.
            Time.timeScale = 0.001f;
            yield return new WaitForSecondsRealtime(0.3f);
            this.pressPrompt.SetActive(true);

            pauseAnimator.Play("LoadingScreenObjectivesEndLoadingAnimation");

            objectivePause = true;
            // Re-enabling the component restarts Update, which polls for input while
            // objectivePause is true.
            this.enabled = true;
        }
    }

    IEnumerator StartLevel()
    {
        objectivePause = false;
        // Disabling the component first stops Update from starting this coroutine again. The wait
        // uses real time because timeScale is still tiny.
        this.enabled = false;
        pauseAnimator.Play("LoadingScreenObjectivesFadeOutAnimation");

        this.pressPrompt.SetActive(false);

        yield return new WaitForSecondsRealtime(0.5f);
        Time.timeScale = 1f;
        Utils.FSound("player teleport animation");
    }

    void LargeAnimationStatus(bool isActivated)
    //Always changes the opposite status
    {
        this.loadAnimationLarge.SetActive(isActivated);
        this.loadAnimationLargeText.SetActive(isActivated);

        this.loadTitle.SetActive(!isActivated);
        this.loadLevelName.gameObject.SetActive(!isActivated);
        this.loadObjectives.gameObject.SetActive(!isActivated);

        this.loadPanel.gameObject.SetActive(isActivated);

    }

    void SmallAnimationStatus(bool isActivated)
    //Always changes the opposite status
    {
        this.loadAnimationLarge.SetActive(!isActivated);
        this.loadAnimationLargeText.SetActive(!isActivated);

        this.loadTitle.SetActive(isActivated);
        this.loadLevelName.gameObject.SetActive(isActivated);
        this.loadObjectives.gameObject.SetActive(isActivated);

        this.loadPanel.gameObject.SetActive(isActivated);
    }

    IEnumerator DeactivateAnimationLarge(float delay)
    {
        // The delay is in scaled time.
        yield return new WaitForSeconds(delay);
        loadPanel.gameObject.SetActive(false);
        loadAnimationLarge.SetActive(false);
        loadAnimationLargeText.SetActive(false);
    }

    /// <summary>
    /// Destroys every GameObject except the ones named here and the GameObject of the main
    /// camera.
    /// </summary>
    public void DeleteAllObjects()
    {
        foreach (GameObject go in FindObjectsOfType<GameObject>())
        {
            // The Camera.main null check keeps the comparison from dereferencing a missing main
            // camera.
            if (go.name != "~LeanTween" && go.name != "ControllerManager" && go.name != "Loading" && go.name != "EndMenu" && (Camera.main == null || go != Camera.main.gameObject))
            {
                Destroy(go);
            }
        }
    }

    void UnloadSpriteCollections()
    {
        // FindObjectsOfTypeAll also returns loaded assets that are not in the scene, so every
        // loaded tk2d collection has its textures unloaded.
        tk2dSpriteCollectionData[] allCollections = Resources.FindObjectsOfTypeAll(typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData[];


        Debug.Log(allCollections.Length);
        foreach (tk2dSpriteCollectionData collection in allCollections)
        {
            collection.UnloadTextures();
        }
    }

    void UnloadAllCollections()
    {
        tk2dSpriteCollectionData[] allCollections = Resources.FindObjectsOfTypeAll(typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData[];

        foreach (tk2dSpriteCollectionData collection in allCollections)
        {
            collection.UnloadTextures();
        }
    }

    void ProfileTexture()
    {
        Debug.Log("no profiler");
    }


    private void DestroyAllObjectsWithTag(string gameObjectTag)
    {
        GameObject[] gameObjectList = GameObject.FindGameObjectsWithTag(gameObjectTag);

        for (int i = 0; i < gameObjectList.Length; i++)
        {

            // DestroyImmediate removes each object at once rather than at the end of the frame, so
            // lookups later in the same frame no longer find it.
            DestroyImmediate(gameObjectList[i]);

        }
    }

    /// <summary>
    /// Destroys the tagged bullets and the objects of AM, PM, HUD and GM, plus the spawn point,
    /// background and player. The spawn manager's enemiesTransform is destroyed before the spawn
    /// point because it is reached through that object.
    /// </summary>
    private void DeleteSingletons(bool cameraScriptEnabled, bool dontUnloadAtlases = false)
    {
        Camera.main.GetComponent<CameraScript>().enabled = cameraScriptEnabled;

        DestroyAllObjectsWithTag("Bullet");
        if (AM.Instance.gameObject != null)
        {
            DestroyImmediate(AM.Instance.gameObject);
        }
        DestroyImmediate(PM.Instance.gameObject);
        DestroyImmediate(HUD.Instance.gameObject);
        DestroyImmediate(Utils.StartPointsAtStage().GetComponent<NewSpawnManager>().enemiesTransform);
        DestroyImmediate(Utils.StartPointsAtStage());
        DestroyImmediate(Utils.Background());
        DestroyImmediate(Utils.Player());
        DestroyImmediate(GM.Instance.gameObject);

        if (!dontUnloadAtlases)
        {
            UnloadAllCollections();
        }
    }

    public void LoadScene(string sceneName)
    {
        // Restores normal time first, because the "in" branches wait with scaled WaitForSeconds,
        // which would barely advance at a small timeScale.
        Time.timeScale = 1f;
        GM.Instance.setState("menu");
        S_Locals.instance.RemoveAllLocalizedTexts();

        // A name that matches neither branch starts no animation and loads nothing.
        if (sceneName == "Map" || sceneName == "Menu" || sceneName == "Story")
        {
            StartCoroutine(ActivateAnimationLarge(sceneName, "in"));
        }
        else if (sceneName.Split('_')[0] == "Level")
        {
            StartCoroutine(ActivateAnimationSmall(sceneName, "in"));
        }
    }

    void Update()
    {
        if (objectivePause)
        {
            // Any key, pad button or touch ends the objectives pause.
            if (Input.anyKeyDown || Utils.AnyKeyPad() || Input.touchCount > 0)
            {
                StartCoroutine(StartLevel());
            }
        }
    }

    /// <summary>
    /// Pairs a scene name with a collection name; both are set only through the constructor.
    /// </summary>
    class SpecifiedCollection
    {
        public string sceneName;
        public string collectionName;

        public SpecifiedCollection(string newSceneName, string newColectionName)
        {
            sceneName = newSceneName;
            collectionName = newColectionName;
        }


    }
}
