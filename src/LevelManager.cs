/*
 * Runs the scripted moves between stages of a level: shared setup, the player's run, parallax that
 * follows the camera, player facing, and timed boss introductions. Per-level subclasses call these
 * from their ChangeStage methods. GeneralStartStageSetup has to run first, because it is the only
 * place that fills cam, startPointsAtStage and parallaxPlanes. A stage change then calls
 * GeneralStageChange, starts PlayerMovement and MoveParallaxPlanes with the same timing as its
 * camera tween, and ends in AfterMoveStage or an AfterMoveStageBoss coroutine. Either ending
 * notifies the StageManager on the start-point object.
 */
using System.Collections.Generic;
using Holoville.HOTween;
using System.Collections;
using UnityEngine;
using Spine.Unity;

public class LevelManager : MonoBehaviour 
{
    /// <summary>
    /// Set once by Awake to the first LevelManager that wakes; that object is kept across scene
    /// loads.
    /// </summary>
    public static LevelManager LM;

    /// <summary>
    /// Holds the stage markers: the child paths "&lt;level&gt;/Player&lt;n&gt;" and
    /// "&lt;level&gt;/Camera&lt;n&gt;" give the player and camera targets for stage n.
    /// </summary>
    protected Transform startPointsAtStage;

    protected SkeletonAnimation playerSkeleton;
    protected GameObject player;
    /// <summary>
    /// The current stage id plus one, set in GeneralStageChange; when leaving stage 2 it is 3, so
    /// the ChangeStage methods look up Player3 and Camera3.
    /// </summary>
    protected int newStageId;
    protected Speer speer;

    protected GameObject cam;

    [HideInInspector] 
    public ParallaxPlane[] parallaxPlanes;
    public Transform background;

    protected Transform pivotalPoints;

    protected GameObject levelBoss;
    /// <summary>
    /// Maps a level id to the name of its boss object; only "1.2" has an entry.
    /// </summary>
    private Dictionary<string, string> levelBosses = new Dictionary<string, string>() {
        {"1.2", "Boss"}
    };

    /// <summary>
    /// Subclasses call this by name through Invoke, so renaming it breaks those calls without a
    /// compile error.
    /// </summary>
    private void AfterMoveStage() {
        Utils.StartPointsAtStage().GetComponent<StageManager>().AfterMoveStage(false);
    }

    private void AfterMoveStageBoss() {
        Utils.StartPointsAtStage().GetComponent<StageManager>().AfterMoveStage(true);
    }

    /// <summary>
    /// Only the first instance becomes LM and runs AssignLevelBoss; any later instance removes this
    /// component.
    /// </summary>
    void Awake()
    {
        if(LM == null) 
        {
            DontDestroyOnLoad(gameObject);
            LM = this;
            AssignLevelBoss();
        } else if(LM != this) {
            Destroy (this);
        }
    }

    /// <summary>
    /// Leaves levelBoss unchanged for a level without an entry; GameObject.Find returns null if no
    /// active object has the name.
    /// </summary>
    private void AssignLevelBoss()
    {
        string currLevel = Utils.CurrentLevel();
        if (levelBosses.ContainsKey(currLevel))
        {
            levelBoss = GameObject.Find(levelBosses[currLevel]);
        }
    }

    /// <summary>
    /// Reads startPointsAtStage, so it must follow GeneralStartStageSetup. The player takes the
    /// rotation of the marker of the stage being left, and any running camera shake is stopped
    /// before the camera tween starts.
    /// </summary>
    protected void GeneralStageChange()
    {
        SetMovingObjects();
        player.transform.rotation = startPointsAtStage.Find(Utils.CurrentLevel() + "/Player" + GM.Instance.getStageId()).rotation;
        newStageId = GM.Instance.getStageId() + 1;

        speer.leftSideLooking = false;

        Camera.main.GetComponent<CameraScript>().ShakeIntensity = 0;
        Camera.main.GetComponent<CameraScript>().screenShakeOn = false;
    }

    protected void SetMovingObjects()
    {
        player = Utils.Player();
        playerSkeleton = player.GetComponent<SkeletonAnimation>();
        speer = Utils.Speer().GetComponent<Speer>();
    }

    /// <summary>
    /// Each non-null plane moves to the camera target scaled per axis, with y measured from the
    /// level's Camera1 marker. Example: target (2000, 450), Camera1 y 300, percentages 0.3 and 0.5
    /// give x 600 and y 75. Pass the same delay and time as the camera tween so the planes keep
    /// pace with it.
    /// </summary>
    protected void MoveParallaxPlanes(float changeTime, float delay, Vector3 desiredPosition) 
    {
        float cameraStandardPosY = startPointsAtStage.Find(Utils.CurrentLevel() + "/Camera1").position.y;
        foreach (ParallaxPlane parallaxPlane in parallaxPlanes)
        {
            if (parallaxPlane.plane != null)
            {
                LeanTween.moveX(parallaxPlane.plane, desiredPosition.x * parallaxPlane.percentageX, changeTime).setDelay(delay).setEase(LeanTweenType.easeInOutSine);
                LeanTween.moveY(parallaxPlane.plane, (desiredPosition.y - cameraStandardPosY) * parallaxPlane.percentageY, changeTime).setDelay(delay).setEase(LeanTweenType.easeInOutSine);
            }
        }
    }

    /// <summary>
    /// Puts the planes where MoveParallaxPlanes would leave them for startStage, without a tween; z
    /// becomes 0 because the z scale factor is 0.
    /// </summary>
    protected void ParallaxPlanesStartPosition(int startStage) 
    {
        float cameraStandardPosY = startPointsAtStage.Find(Utils.CurrentLevel() + "/Camera1").position.y;
        foreach (ParallaxPlane parallaxPlane in parallaxPlanes)
        {
            
            if (parallaxPlane.plane != null)
            {
                parallaxPlane.plane.transform.position = Vector3.Scale(startPointsAtStage.Find(Utils.CurrentLevel() + "/Camera" + startStage).position - new Vector3(0, cameraStandardPosY, 0), 
                                                                       new Vector3(parallaxPlane.percentageX, parallaxPlane.percentageY, 0f));
            }
        }
    }

    /// <summary>
    /// After additionalDelay there are three phases: 0.7 s to startPoint + 100, then time − 1.4 s
    /// running to endPoint − 50, then 0.7 s easing onto endPoint. With time 8 the running phase
    /// lasts 6.6 s and the whole move 8 s, so time is expected to be above 1.4.
    /// </summary>
    protected IEnumerator PlayerMovement(int newStageId, float additionalDelay, float time, float startPoint, float endPoint)
    {
        playerSkeleton.timeScale = 1f;
        yield return new WaitForSeconds(additionalDelay);

        float distance = 100f;

        playerSkeleton.state.SetAnimation(0, "before running", false);
        LeanTween.moveX(player, startPoint + distance, 0.7f).setEase(LeanTweenType.linear);

        yield return new WaitForSeconds(0.7f);

        playerSkeleton.state.SetAnimation(0, "running", true);
        LeanTween.moveX(player, endPoint - distance * 0.5f, time - 1.4f);

        yield return new WaitForSeconds(time - 1.4f);

        playerSkeleton.state.SetAnimation(0, "after running", false);
        LeanTween.moveX(player, endPoint, 0.7f).setEase(LeanTweenType.easeOutSine);
    }

    /// <summary>
    /// Caches what later calls read: the root as background, the main camera, player, speer,
    /// markers, and the parallax planes from the root's BackgroundManager.
    /// </summary>
    protected void GeneralStartStageSetup()
    {
        background = this.transform.root;
        BackgroundManager backgroundManager = background.GetComponent<BackgroundManager>();

        cam = Camera.main.gameObject;
        SetMovingObjects();
        startPointsAtStage = Utils.StartPointsAtStage().transform;
        speer = Utils.Speer().GetComponent<Speer>();
        parallaxPlanes = backgroundManager.parallaxPlanes;
    }

    /// <summary>
    /// Waits 0.767 s, the delay some stage changes give their camera tween, before the ice floe
    /// tweens are cleared.
    /// </summary>
    protected IEnumerator ClearIceFloeTweens(float changeStageTime)
    {
        yield return new WaitForSeconds(0.767f);
        background.GetComponent<BackgroundManager2>().ClearIceFloeTweens(changeStageTime);
    }

    protected void StarsToBackground()
    {
        background.GetComponent<BackgroundManager2>().ChangeStarsSoritingLayer("Background");
    }

    /// <summary>
    /// Any option other than "back" gives the front setup. Back turns the player 180° about y, uses
    /// the "&lt;gender&gt; Back" skin, sets the speer's sorting order to −11 and uses the back draw
    /// order. Front reverses all four, with sorting order 11.
    /// </summary>
    protected void SetPlayerRotation(string option)
    {
        if (option == "back")
        {
            player.transform.localRotation = Quaternion.Euler(0f, -180f, 0f);
            playerSkeleton.skeleton.SetSkin(PM.Instance.getPlayerGender() + " Back");
            Utils.Speer().GetComponent<Renderer>().sortingOrder = -11;
            playerSkeleton.skeleton.drawOrder = player.GetComponent<Player>().drawOrderBackSlot;
        }
        else
        {
            player.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
            playerSkeleton.skeleton.SetSkin(PM.Instance.getPlayerGender());
            Utils.Speer().GetComponent<Renderer>().sortingOrder = 11;
            playerSkeleton.skeleton.drawOrder = player.GetComponent<Player>().drawOrderFrontSlot;
        }
    }

    /// <summary>
    /// Same as the overload above, plus a z rotation kept in both branches.
    /// </summary>
    protected void SetPlayerRotation(string option, float zRotation)
    {
        if (option == "back")
        {
            player.transform.localRotation = Quaternion.Euler(0f, -180f, zRotation);
            playerSkeleton.skeleton.SetSkin(PM.Instance.getPlayerGender() + " Back");
            Utils.Speer().GetComponent<Renderer>().sortingOrder = -11;
            playerSkeleton.skeleton.drawOrder = player.GetComponent<Player>().drawOrderBackSlot;
        }
        else
        {
            player.transform.localRotation = Quaternion.Euler(0f, 0f, zRotation);
            playerSkeleton.skeleton.SetSkin(PM.Instance.getPlayerGender());
            Utils.Speer().GetComponent<Renderer>().sortingOrder = 11;
            playerSkeleton.skeleton.drawOrder = player.GetComponent<Player>().drawOrderFrontSlot;
        }
    }

    /// <summary>
    /// Times are counted from the end of startDelay. At 0 s power-ups are disabled, player and
    /// speer move to the Cutscene layer with the speer on top, and the black screen fades in. At 3
    /// s the boss's PinguinVikingKing component is enabled. At 14 s, when the fade-out delayed by
    /// 13 s has finished, the player goes to "idle 2" and play resumes.
    /// </summary>
    protected IEnumerator AfterMoveStageBoss1(float startDelay)
    {
        yield return new WaitForSeconds(startDelay);
        AfterMoveStageBoss();
        PM.Instance.DisableAllPowerups();

        player.GetComponent<Renderer>().sortingLayerName = "Cutscene";
        player.GetComponent<Renderer>().sortingOrder = 10;
        speer.GetComponent<Renderer>().sortingLayerName = "Cutscene";
        speer.GetComponent<Renderer>().sortingOrder = 11;
        playerSkeleton.state.SetAnimation(0, "idle 1", false);

        // BlackScreen must be a direct child of the cached camera; otherwise Find returns null and
        // reading gameObject throws.
        GameObject blackScreen = cam.transform.Find("BlackScreen").gameObject;
        blackScreen.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 0f);
        blackScreen.SetActive(true);

        AudioManager.Instance.GetComponent<MusicManager>().BossTransition();

        HOTween.To(blackScreen.GetComponent<tk2dSprite>(), 1f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f)));
        HOTween.To(blackScreen.GetComponent<tk2dSprite>(), 1f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)).Delay(13f));
        StartCoroutine(Utils.StartPointsAtStage().GetComponent<StageManager>().InstantiateBossName(1f));

        yield return new WaitForSeconds(3f);
        if (levelBoss == null) { AssignLevelBoss(); }
        levelBoss.GetComponent<PinguinVikingKing>().enabled = true;

        yield return new WaitForSeconds(10f);

        yield return new WaitForSeconds(1f);
        playerSkeleton.state.SetAnimation(0, "idle 2", false);
        GM.Instance.setState("play");
    }

    /// <summary>
    /// The high sky darkens over 1 s. At 5 s the SeaSerpent component is enabled, at 6 s the camera
    /// shakes, and at 10 s the sky is restored and play resumes.
    /// </summary>
    protected IEnumerator AfterMoveStageBoss2(float startDelay)
    {
        yield return new WaitForSeconds(startDelay);
        AfterMoveStageBoss();
        PM.Instance.DisableAllPowerups();
        playerSkeleton.state.SetAnimation(0, "idle 1", false);
        AudioManager.Instance.GetComponent<MusicManager>().BossTransition();
        GameObject highSky = background.transform.Find("High sky").gameObject;

        HOTween.To(highSky.GetComponent<tk2dSprite>(), 1f, new TweenParms().Prop("color", new Color(0f, 0f, 0f, 1f)));
        StartCoroutine(Utils.StartPointsAtStage().GetComponent<StageManager>().InstantiateBossName(1f));

        yield return new WaitForSeconds(5f);
        GameObject.Find("SeaSerpent").GetComponent<SeaSerpent>().enabled = true;

        yield return new WaitForSeconds(1f);
        Camera.main.GetComponent<CameraScript>().DoBossShake(15, 0.08f, Vector3.zero);

        yield return new WaitForSeconds(4f);
        HOTween.To(highSky.GetComponent<tk2dSprite>(), 1f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f)));

        GM.Instance.setState("play");
        playerSkeleton.state.SetAnimation(0, "idle 2", false);
    }

    /// <summary>
    /// Sets the state to "moveStage" and darkens the high sky. The boss name appears at 4 s, and at
    /// 10.5 s the sky and suns are restored and AncientEye is enabled.
    /// </summary>
    protected IEnumerator AfterMoveStageBoss3(float startDelay)
    {
        yield return new WaitForSeconds(startDelay);
        AfterMoveStageBoss();

        GM.Instance.setState("moveStage");
        PM.Instance.DisableAllPowerups();

        AudioManager.Instance.GetComponent<MusicManager>().BossTransition();

        GameObject highSky = background.transform.Find("High sky").gameObject;
        HOTween.To(highSky.GetComponent<tk2dSprite>(), 1f, new TweenParms().Prop("color", new Color(0f, 0f, 0f, 1f)));

        Utils.Background().GetComponent<BackgroundManager3>().TweenSunsAlpha(1f, 0f, 1f);

        yield return new WaitForSeconds(4f);
        StartCoroutine(Utils.StartPointsAtStage().GetComponent<StageManager>().InstantiateBossName(1f));

        yield return new WaitForSeconds(6.5f);
        HOTween.To(highSky.GetComponent<tk2dSprite>(), 1f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f)));
        Utils.Background().GetComponent<BackgroundManager3>().TweenSunsAlpha(1f, 1f, 1f);
        
        GameObject.Find("AncientEye").GetComponent<AncientEye>().enabled = true;
    }

    /// <summary>
    /// The black screen and "Sky" fade together. The boss name appears at 1 s, the black screen
    /// clears and Golem is enabled at 7.5 s, and the sky is restored at 17.5 s.
    /// </summary>
    protected IEnumerator AfterMoveStageBoss4(float startDelay)
    {
        yield return new WaitForSeconds(startDelay);
        AfterMoveStageBoss();
        PM.Instance.DisableAllPowerups();

        GameObject blackScreen = cam.transform.Find("BlackScreen").gameObject;
        blackScreen.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 0f);
        blackScreen.SetActive(true);

        AudioManager.Instance.GetComponent<MusicManager>().BossTransition();

        GameObject sky = background.transform.Find("Sky").gameObject;

        HOTween.To(blackScreen.GetComponent<tk2dSprite>(), 1f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f)));
        HOTween.To(sky.GetComponent<tk2dSprite>(), 1f, new TweenParms().Prop("color", new Color(0f, 0f, 0f, 1f)));
        
        yield return new WaitForSeconds(1f);
        StartCoroutine(Utils.StartPointsAtStage().GetComponent<StageManager>().InstantiateBossName(1f));

        yield return new WaitForSeconds(6.5f);
        HOTween.To(blackScreen.GetComponent<tk2dSprite>(), 1f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)));

        GameObject.Find("Golem").GetComponent<Golem>().enabled = true;

        yield return new WaitForSeconds(10f);
        HOTween.To(sky.GetComponent<tk2dSprite>(), 1f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f)));
    }

    /// <summary>
    /// Uses only the black screen: fade in, boss name at 1 s, fade out at 7.5 s. No boss component
    /// is enabled here.
    /// </summary>
    protected IEnumerator AfterMoveStageBoss5(float startDelay)
    {
        yield return new WaitForSeconds(startDelay);
        AfterMoveStageBoss();
        PM.Instance.DisableAllPowerups();

        AudioManager.Instance.GetComponent<MusicManager>().BossTransition();

        GameObject blackScreen = cam.transform.Find("BlackScreen").gameObject;
        blackScreen.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 0f);
        blackScreen.SetActive(true);

        HOTween.To(blackScreen.GetComponent<tk2dSprite>(), 1f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f)));
        
        yield return new WaitForSeconds(1f);
        StartCoroutine(Utils.StartPointsAtStage().GetComponent<StageManager>().InstantiateBossName(1f));

        yield return new WaitForSeconds(6.5f);
        HOTween.To(blackScreen.GetComponent<tk2dSprite>(), 1f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)));
    }

    /// <summary>
    /// Unlike Boss5, the music transition starts only after the 1 s fade-in. HeadShowoff is then
    /// started as a coroutine on this component.
    /// </summary>
    protected IEnumerator AfterMoveStageBoss6(float startDelay)
    {
        yield return new WaitForSeconds(startDelay);
        AfterMoveStageBoss();
        PM.Instance.DisableAllPowerups();

        GameObject blackScreen = cam.transform.Find("BlackScreen").gameObject;
        blackScreen.GetComponent<Renderer>().material.color = new Color(1f, 1f, 1f, 0f);
        blackScreen.SetActive(true);

        HOTween.To(blackScreen.GetComponent<tk2dSprite>(), 1f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f)));

        yield return new WaitForSeconds(1f);
        AudioManager.Instance.GetComponent<MusicManager>().BossTransition();
        StartCoroutine(Utils.StartPointsAtStage().GetComponent<StageManager>().InstantiateBossName(1f));

        yield return new WaitForSeconds(6.5f);
        HOTween.To(blackScreen.GetComponent<tk2dSprite>(), 1f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)));

        StartCoroutine(GameObject.Find("LichtBoss").GetComponent<LichtBoss>().HeadShowoff(0f));
    }
}
