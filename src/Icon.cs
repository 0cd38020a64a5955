/*
 * Drives one level icon on the map. Hovering attaches the "selected" slot and plays a sound. A
 * click passes the object's name to the MapManager on the root transform, unless the shop is
 * active or the icon is focused. TweenIconAlpha fades the icon in or out when positionNumber
 * crosses the band of visible positions, comparing it with positionNumberLast from the previous
 * call. The float overload is the per-frame callback that writes the alpha.
 */
using UnityEngine;

using Spine.Unity;

public class Icon : MonoBehaviour
{
    SkeletonAnimation iconSkeleton;
    public bool isFocused;
    MapManager mapManager;
    LichtShop shopManager;
    public int positionNumber;
    public int positionNumberLast;

    // Use this for initialization
    void Start()
    {

        this.iconSkeleton = GetComponent<SkeletonAnimation>();
        this.mapManager = transform.root.GetComponent<MapManager>();
        // Expects an object named "ShopManager" that carries a LichtShop component in the scene.
        this.shopManager = GameObject.Find("ShopManager").GetComponent<LichtShop>();
    }

    public void TweenIconAlpha()
    {
        // Positions from -2 to 2 are visible.
        int numberOfShownIcons = 2;

        // Moving from 3 to 2 fades in, and moving from 2 to 3 fades out. Moving from 2 to 1 starts
        // no tween, because the last position was already inside the band.
        if (Mathf.Abs(positionNumber) <= numberOfShownIcons && Mathf.Abs(positionNumberLast) >= numberOfShownIcons + 1)
        {
            // The tween starts from the current alpha, so a fade that was interrupted continues
            // from where it stopped.
            LeanTween.value(gameObject, TweenIconAlpha, iconSkeleton.skeleton.a, 1, 0.35f).setEase(LeanTweenType.easeOutSine);
        }
        else if (Mathf.Abs(positionNumber) >= numberOfShownIcons + 1 && Mathf.Abs(positionNumberLast) <= numberOfShownIcons)
        {
            LeanTween.value(gameObject, TweenIconAlpha, iconSkeleton.skeleton.a, 0f, 0.35f).setEase(LeanTweenType.easeOutSine);
        }

        // Updated after the checks, so the next call compares against this one.
        positionNumberLast = positionNumber;
    }

    public void StartTweenIconAlpha(float to, float time)
    {
        LeanTween.value(gameObject, TweenIconAlpha, iconSkeleton.skeleton.a, to, time).setEase(LeanTweenType.linear);
    }

    void TweenIconAlpha(float amount)
    {
        this.iconSkeleton.skeleton.a = amount;
    }

// Update is called once per frame
void Update()
    {

    }

    public void OnMouseEnter()
    {
        // Focused icons get no highlight and no sound.
        if (!isFocused)
        {
            this.iconSkeleton.skeleton.SetAttachment("selected", "selected");
            Utils.FSound("level highlight");
        }
    }

    public void OnMouseExit()
    {
        this.iconSkeleton.skeleton.SetAttachment("selected", null);
    }

    public void OnMouseDown()
    {
        // Clicks are ignored while the shop is open.
        if (!this.shopManager.isActive)
        {
            if (!isFocused)
            {
                Utils.FSound("level select");
                this.mapManager.PressedLevel(this.gameObject.name);
                this.iconSkeleton.skeleton.SetAttachment("selected", null);
            }
        }
    }
}
