using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

/// <summary>
/// Sits on the player root. Keeps the spears in flight and the kill colliders (children of
/// "KillColliders", named "&lt;number&gt;_&lt;side&gt;"), and resolves once per frame what their
/// triggers buffered: first each live spear's hits, then the kill colliders' lethal contacts, so a
/// spear that kills an enemy in the same frame it reaches the player wins.
/// </summary>
public class Player : MonoBehaviour
{
    public List<GameObject> bullets = new List<GameObject>();

    // Skeleton draw orders for facing right (setup order) and facing left (the same slots
    // reversed, as the body is seen from behind).
    public ExposedList<Slot> drawOrderFrontSlot;
    public ExposedList<Slot> drawOrderBackSlot;

    List<DeathCollider> killColliders = new List<DeathCollider>();

    void Start()
    {
        // A reloaded level (revenge) starts the player on the stage he died on.
        Transform point = Utils.StartPointsAtStage().transform.Find(Utils.CurrentLevel() + "/Player" + GM.Instance.getStageId());
        if (point != null)
        {
            transform.position = point.position;
            transform.rotation = point.rotation;
        }

        Skeleton skeleton = GetComponent<SkeletonAnimation>().skeleton;
        drawOrderFrontSlot = new ExposedList<Slot>(skeleton.drawOrder);
        List<Slot> reversed = new List<Slot>(skeleton.drawOrder);
        reversed.Reverse();
        drawOrderBackSlot = new ExposedList<Slot>(reversed);

        foreach (Transform child in transform.Find("KillColliders"))
        {
            if (child.GetComponent<DeathCollider>() != null)
            {
                killColliders.Add(child.GetComponent<DeathCollider>());
            }
        }
    }

    /// <summary>
    /// Switches the colliders that let enemies and projectiles kill the player, e.g. off while a
    /// shield or the LichtRein is up and after death.
    /// </summary>
    public void ActivateKillColliders(bool active)
    {
        foreach (DeathCollider killCollider in killColliders)
        {
            killCollider.GetComponent<Collider2D>().enabled = active;
        }
    }

    void Update()
    {
        bullets.RemoveAll(bullet => bullet == null);

        // Indexed, so spears added while hits are resolved are handled too.
        for (int i = 0; i < bullets.Count; i++)
        {
            if (bullets[i] != null && bullets[i].GetComponent<BulletCollision>() != null)
            {
                bullets[i].GetComponent<BulletCollision>().ExecuteHitCollision();
            }
        }

        foreach (DeathCollider killCollider in killColliders)
        {
            killCollider.ExecuteDeathCollision();
        }
    }
}
