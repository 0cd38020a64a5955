/*
 * Draws a laser from startPoint toward directionPoint. Every frame LaserUpdate raycasts along that
 * line, moves the laserHit transform to the first hit or to 3000 units out, and sets the
 * LineRenderer's two ends to match. Start picks sorting layers from the level stage and the parent
 * objects, then copies them to the particle renderers. Enabling plays the laser sounds and shows
 * the line after 0.05 s, and a hit on the Speer's laser shield is reported once.
 */
using UnityEngine;

public class EyeRay : MonoBehaviour
{
    private LineRenderer lineRenderer;

    public Transform laserHit;
    public Transform directionPoint;
    public Transform startPoint;

    CameraScript screen;
    bool laserEnabled;
    private bool screenshakeEnabled;

    public string source;

    /// <summary>
    /// Set on the first shield hit and not cleared in this class, so LaserShieldHit fires once per
    /// component.
    /// </summary>
    private bool shieldHit;

    private void Awake()
    {
        lineRenderer = GetComponent<LineRenderer>();
    }

    /// <summary>
    /// Later checks override earlier ones. Stage settings come first, then a LaserTurret parent
    /// (one order below the turret's mesh), a LichtWall parent on its one stage, and a Balloon
    /// grandparent (ten above its mesh). The ray expects a parent object.
    /// </summary>
    void Start () {
        lineRenderer.sortingLayerName = "Foreground";
        lineRenderer.sortingOrder = 999;
        screen = Camera.main.GetComponent<CameraScript>();
        screenshakeEnabled = true;
        if (Utils.CurrentLevelStage() == "3.2_5")
        {
            lineRenderer.sortingLayerName = "Boss";
            lineRenderer.sortingOrder = -1;
        }
        else if (Utils.CurrentLevelStage() == "5.2_5" || Utils.CurrentLevelStage() == "5.2_6")
        {
            screenshakeEnabled = false;
            lineRenderer.sortingLayerName = "Boss";
            lineRenderer.sortingOrder = -11;
        }
        else if (Utils.CurrentLevelStage() == "6.3_5")
        {
            lineRenderer.sortingLayerName = "Boss";
            lineRenderer.sortingOrder = 1;
        }
        else if (Utils.CurrentLevelStage() == "6.3_6")
        {
            lineRenderer.sortingLayerName = "Boss";
            lineRenderer.sortingOrder = 11;
        }
        if (transform.parent.GetComponent<LaserTurret>() != null)
        {
            string turret_layer_name = transform.parent.GetComponent<MeshRenderer>().sortingLayerName;
            int turret_layer = transform.parent.GetComponent<MeshRenderer>().sortingOrder;
            lineRenderer.sortingLayerName = turret_layer_name;
            lineRenderer.sortingOrder = turret_layer - 1;
        }
        if (transform.parent.GetComponent<LichtWall>() != null && Utils.CurrentLevelStage() == "5.2_1")
        {            
            lineRenderer.sortingLayerName = "Cutscene";
        }

        if (transform.parent.parent != null && transform.parent.parent.GetComponent<Balloon>() != null)
        {
            lineRenderer.sortingLayerName = transform.parent.parent.GetComponent<MeshRenderer>().sortingLayerName;
            lineRenderer.sortingOrder = transform.parent.parent.GetComponent<MeshRenderer>().sortingOrder + 10;
        }

        // Runs last so the particles copy the final layer and order.
        SetParticlesSorting();
    }

    /// <summary>
    /// Particles draw above the beam: with a beam order of -1, the start and end particles get 2
    /// and the sub-emitter 1.
    /// </summary>
    private void SetParticlesSorting()
    {
        Renderer startRenderer = startPoint.transform.Find("LaserStartParticles").GetComponent<ParticleSystem>().GetComponent<Renderer>();
        Renderer endRenderer = laserHit.transform.Find("LaserEndParticles").GetComponent<ParticleSystem>().GetComponent<Renderer>();
        Renderer subStartRenderer = startPoint.transform.Find("LaserStartParticles/LaserStartParticlesSubEmitter").GetComponent<ParticleSystem>().GetComponent<Renderer>();
        startRenderer.sortingLayerName = lineRenderer.sortingLayerName;
        subStartRenderer.sortingLayerName = lineRenderer.sortingLayerName;
        endRenderer.sortingLayerName = lineRenderer.sortingLayerName;
        startRenderer.sortingOrder = lineRenderer.sortingOrder + 3;
        subStartRenderer.sortingOrder = lineRenderer.sortingOrder + 2;
        endRenderer.sortingOrder = lineRenderer.sortingOrder + 3;
        
    }

    /// <summary>
    /// The line stays hidden for 0.05 s after enabling, until LaserEnabled shows it.
    /// </summary>
    void OnEnable()
    {
        Utils.FSound("laser start");
        Utils.FSoundLoopStart("laser loop");
        lineRenderer.enabled = false;
        Invoke("LaserEnabled", 0.05f);
    }

    void OnDisable()
    {        
        Utils.FSoundLoopStop("laser loop");
        Utils.FSound("laser end");
        // The extra hit collider that a shield hit turns on is switched off again with the beam.
        if (laserHit.transform.Find("HitCollider/AdditionalHitCollider") != null)
        {
            laserHit.transform.Find("HitCollider/AdditionalHitCollider").GetComponent<BoxCollider2D>().enabled = false;
        }
    }

    void LaserEnabled()
    {
        laserEnabled = true;
        lineRenderer.enabled = true;
    }

    /// <summary>
    /// A null collider from a missed cast does not match a present shield collider. On the first
    /// match it moves the end particles to the hit point and enables the extra collider where one
    /// exists.
    /// </summary>
    void CheckShield(Collider2D hitCollider)
    {
        if (!shieldHit && hitCollider == Utils.Speer().GetComponent<Speer>().laserShield.GetComponent<Collider2D>())
        {
            shieldHit = true;
            Utils.Speer().GetComponent<Speer>().LaserShieldHit();
            laserHit.transform.Find("LaserEndParticles").position = laserHit.position;
            if (laserHit.transform.Find("HitCollider/AdditionalHitCollider") != null)
            {
                laserHit.transform.Find("HitCollider/AdditionalHitCollider").GetComponent<BoxCollider2D>().enabled = true;
            }
        }
    }

    void LaserUpdate()
    {
        Vector3 dir = directionPoint.position - startPoint.position;
        float len = dir.magnitude;
        // Dividing by len normalises the direction, so the cast length stays 3000 whatever the
        // distance to directionPoint.
        Vector3 normDir = dir / len;
        // if screenshake is enabled, screen will shake only when game plays (not when showoff)
        if (screenshakeEnabled)
        {
            if (GM.Instance.getState() == GM.States.play)
            {
                screen.DoShake(7, 0.3f);
            }
        }

        // Cast with a fixed layer mask. The shield check runs even before laserEnabled; only the
        // positions wait for it.
        RaycastHit2D hit = Physics2D.Raycast(startPoint.position, normDir, 3000, 17);

        // If nothing is hit, the collider is null and the beam ends at its full 3000 units.
        CheckShield(hit.collider);
        
        // setting ray lengh to get target!!
        if (laserEnabled)
        {
            laserHit.position = hit.collider != null ? (Vector3)hit.point : startPoint.position + normDir * 3000;
            lineRenderer.SetPosition(0, startPoint.position);
            lineRenderer.SetPosition(1, laserHit.position);
        }
    }

    void Update () {
        LaserUpdate();
    }
}
