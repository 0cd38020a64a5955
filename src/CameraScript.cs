using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

/// <summary>
/// The level camera (Camera.main): stage zoom, screen shakes, the death close-up and the image
/// effects switched by the game (pause noise, miss and power flashes, LichtRein and LichtPunkte
/// looks). Children used: "OffScreenColliders" (scaled with the zoom), "LichtgodFace" (Spine face
/// shown on misses) and "Ripple" (particles played where an explosion went off).
/// </summary>
public class CameraScript : MonoBehaviour
{
    /// <summary>
    /// Camera size of each level stage ("level_stage") as a multiple of GM's camera size; stages
    /// not listed use 1. These are the sizes the level managers zoom to when they move into the
    /// stage, so a level started at a later stage opens with the same framing.
    /// </summary>
    public Dictionary<string, float> cameraSizeMultipliers = new Dictionary<string, float>() {
        {"1.2_5", 1.222f},
        {"2.2_5", 1.5f},
        {"3.1_3", 1.38f},
        {"3.2_5", 1.277f},
        {"4.1_4", 1.38f},
        {"4.2_2", 1.38f}, {"4.2_5", 1.277f}, {"4.2_6", 1.277f},
        {"5.1_3", 1.67f}, {"5.1_4", 1.38f}, {"5.1_5", 1.38f},
        {"5.2_2", 1.38f}, {"5.2_4", 1.33f}, {"5.2_5", 1.5f},
        {"6.1_2", 1.38f}, {"6.1_5", 1.38f},
        {"6.2_2", 1.38f}, {"6.2_3", 1.38f}, {"6.2_5", 1.38f},
        {"6.3_2", 1.67f}, {"6.3_4", 1.222f}, {"6.3_6", 1.5f}
    };

    // Shake strength in world units, lowered by the decay every 60th of a second; the level
    // managers and the death set both to stop a shake at once.
    public float ShakeIntensity;
    public bool screenShakeOn;

    float shakeDecay;
    // Offset added by the shake this frame, taken off again before the next frame's movement.
    Vector3 shakeOffset;

    Camera cam;
    Coroutine missShaderRoutine;

    // The level camera outlives a level's reload, as the level's other objects do: the
    // backgrounds keep the suns and moons that hang under it.
    static CameraScript first;

    void Awake()
    {
        if (first != null && first != this)
        {
            Destroy(gameObject);
            return;
        }
        first = this;
        DontDestroyOnLoad(gameObject);
        cam = GetComponent<Camera>();
    }

    void OnLevelWasLoaded()
    {
        if (!UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.StartsWith("Level_"))
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        cam.orthographicSize = GM.Instance.getCameraSize() * GetCameraSizeMultiplier(Utils.CurrentLevelStage());
        OffColliderDistance();
    }

    public float GetCameraSizeMultiplier(string levelStage)
    {
        return cameraSizeMultipliers.ContainsKey(levelStage) ? cameraSizeMultipliers[levelStage] : 1f;
    }

    /// <summary>
    /// Zooms to size times GM's camera size over time seconds, starting after delay.
    /// </summary>
    public void ChangeCameraSize(float size, float time, float delay)
    {
        LeanTween.value(gameObject, SetCameraSize, cam.orthographicSize, GM.Instance.getCameraSize() * size, time)
            .setDelay(delay).setEase(LeanTweenType.easeInOutSine);
    }

    void SetCameraSize(float size)
    {
        cam.orthographicSize = size;
    }

    /// <summary>
    /// The off-screen colliders were laid out for GM's camera size; they are scaled with the
    /// current zoom so they stay just outside the view.
    /// </summary>
    public void OffColliderDistance()
    {
        float scale = cam.orthographicSize / GM.Instance.getCameraSize();
        transform.Find("OffScreenColliders").localScale = new Vector3(scale, scale, 1f);
    }

    // ---- Shakes ----

    /// <summary>
    /// Shakes the camera around where it is: intensity is the largest offset in world units,
    /// decay what it loses every 60th of a second (15 and 0.3 shake for 50 frames). Scaled by the
    /// player's screen shake setting.
    /// </summary>
    public void DoShake(float intensity, float decay)
    {
        ShakeIntensity = intensity;
        shakeDecay = decay;
        screenShakeOn = true;
    }

    /// <summary>
    /// As DoShake, centred on position (the point the camera was moved to); Vector3.zero shakes
    /// around where the camera is.
    /// </summary>
    public void DoBossShake(float intensity, float decay, Vector3 position)
    {
        if (position != Vector3.zero)
        {
            RemoveShakeOffset();
            transform.position = position;
        }
        DoShake(intensity, decay);
    }

    void RemoveShakeOffset()
    {
        transform.position -= shakeOffset;
        shakeOffset = Vector3.zero;
    }

    void Update()
    {
        // Taken off before tweens move the camera this frame, so the shake never shifts its path.
        RemoveShakeOffset();
    }

    void LateUpdate()
    {
        if (!screenShakeOn)
        {
            return;
        }
        if (ShakeIntensity > 0f)
        {
            float strength = ShakeIntensity * ControllerManager.Instance.GetScreenShakeIntensity();
            shakeOffset = new Vector3(Random.Range(-strength, strength), Random.Range(-strength, strength), 0f);
            transform.position += shakeOffset;
            ShakeIntensity -= shakeDecay * Time.deltaTime * 60f;
        }
        else
        {
            ShakeIntensity = 0f;
            screenShakeOn = false;
        }
    }

    /// <summary>
    /// Death close-up: the camera glides to the player's death camera point (keeping its depth).
    /// </summary>
    public void DeathCameraMove(Vector3 position)
    {
        ShakeIntensity = 0f;
        screenShakeOn = false;
        RemoveShakeOffset();
        LeanTween.move(gameObject, new Vector3(position.x, position.y, transform.position.z), 0.5f).setEase(LeanTweenType.easeOutSine);
    }

    // ---- Image effects ----

    void SetEffect<T>(bool on) where T : Behaviour
    {
        T effect = GetComponent<T>();
        if (effect != null)
        {
            effect.enabled = on;
        }
    }

    /// <summary>
    /// The pause look: noise over the frozen game while the pause menu is open.
    /// </summary>
    public void ActivateShaders(bool on)
    {
        SetEffect<CameraFilterPack_Color_Noise>(on);
    }

    /// <summary>
    /// A miss: negative colours and a shaking light wave for duration seconds.
    /// </summary>
    public void MissShader(float duration)
    {
        if (missShaderRoutine != null)
        {
            StopCoroutine(missShaderRoutine);
        }
        missShaderRoutine = StartCoroutine(MissShaderRoutine(duration));
    }

    IEnumerator MissShaderRoutine(float duration)
    {
        SetEffect<Aubergine.PP_LightWave>(true);
        SetEffect<Aubergine.PP_Negative>(true);
        LeanTween.value(gameObject, LightWaveRed, 6, 6 + Random.Range(1, 5), duration).setEase(LeanTweenType.easeShake);
        LeanTween.value(gameObject, LightWaveGreen, 6, 6 + Random.Range(1, 5), duration).setEase(LeanTweenType.easeShake);
        LeanTween.value(gameObject, LightWaveBlue, 6, 6 + Random.Range(1, 5), duration).setEase(LeanTweenType.easeShake);
        yield return new WaitForSeconds(duration);
        DisableMissShader();
    }

    public void DisableMissShader()
    {
        if (missShaderRoutine != null)
        {
            StopCoroutine(missShaderRoutine);
            missShaderRoutine = null;
        }
        SetEffect<Aubergine.PP_LightWave>(false);
        SetEffect<Aubergine.PP_Negative>(false);
    }

    void LightWaveRed(float amount)
    {
        GetComponent<Aubergine.PP_LightWave>().red = amount;
    }

    void LightWaveGreen(float amount)
    {
        GetComponent<Aubergine.PP_LightWave>().green = amount;
    }

    void LightWaveBlue(float amount)
    {
        GetComponent<Aubergine.PP_LightWave>().blue = amount;
    }

    /// <summary>
    /// Negative colours while the LichtRein sweeps the screen.
    /// </summary>
    public void LichtReinShader(bool on)
    {
        SetEffect<Aubergine.PP_Negative>(on);
    }

    /// <summary>
    /// A steady light wave for as long as LichtPunkte lasts.
    /// </summary>
    public void LichtPunkteShader()
    {
        SetEffect<Aubergine.PP_LightWave>(true);
    }

    public void DeactivateLichtPunkteShader()
    {
        SetEffect<Aubergine.PP_LightWave>(false);
    }

    /// <summary>
    /// A power explosion kill: a negative flash of a tenth of a second.
    /// </summary>
    public void PowerKillShader()
    {
        StartCoroutine(PowerKillFlash());
    }

    IEnumerator PowerKillFlash()
    {
        SetEffect<Aubergine.PP_Negative>(true);
        yield return new WaitForSeconds(0.1f);
        SetEffect<Aubergine.PP_Negative>(false);
    }

    /// <summary>
    /// The Lichtgod frowns at the player: one face per miss so far (1 to 3).
    /// </summary>
    public void LichtgodFace(int misses)
    {
        GameObject face = transform.Find("LichtgodFace").gameObject;
        face.SetActive(true);
        face.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "face " + misses, false);
    }

    /// <summary>
    /// The shock wave of an explosion, played at its position.
    /// </summary>
    public void RippleEffect(Vector3 position)
    {
        Transform ripple = transform.Find("Ripple");
        ripple.position = new Vector3(position.x, position.y, ripple.position.z);
        ripple.GetComponent<ParticleSystem>().Play();
    }
}
