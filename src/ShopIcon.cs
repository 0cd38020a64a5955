/*
 * Clicking this map button opens the LichtShop if it is inactive and closes it otherwise. Each
 * direction reshapes the button's collider, switches the other map icons and the back prompt, sets
 * the shopkeeper's voice attachment, and fades the banner header to new localized text. Two
 * coroutines, started by callers, fade a new-powers banner and its exclamation marker in or out.
 * Start looks up its references by scene names and paths, so those objects must exist before the
 * first click.
 */
using System.Collections;
using UnityEngine;
using Spine.Unity;
using TMPro;
using System;

public class ShopIcon : MonoBehaviour
{
    SkeletonAnimation godSkeleton;
    LichtShop shopManager;
    MapManager mapManager;
    Animator shopNewPowers;
    Animator shopHeader;

    BoxCollider2D closeCollider;
    BoxCollider2D openCollider;
    BoxCollider2D mainCollider;

    void Start ()
    {
        godSkeleton = this.transform.Find("LichtGodHandel").GetComponent<SkeletonAnimation>();
        shopManager = GameObject.Find("ShopManager").GetComponent<LichtShop>();
        mapManager = GameObject.Find("MapManager").GetComponent<MapManager>();
        shopNewPowers = GameObject.Find("ShopBanner/ShopNewPower").GetComponent<Animator>();
        shopHeader = GameObject.Find("ShopBanner/ShopHeader").GetComponent<Animator>();
        mainCollider = this.GetComponent<BoxCollider2D>();
        closeCollider = this.transform.Find("CloseCollider").GetComponent<BoxCollider2D>();
        openCollider = this.transform.Find("OpenCollider").GetComponent<BoxCollider2D>();
        // The new-powers banner starts hidden until NewPowersBannerOn activates it.
        shopNewPowers.gameObject.SetActive(false);
        godSkeleton.state.SetAnimation(0, "idle map 2", true);
    }

    /// <summary>
    /// CloseCollider and OpenCollider act as shape presets: their offset and size are copied onto
    /// the main collider.
    /// </summary>
    void ChangeColliderSize(BoxCollider2D newSizeCollider) 
    {
        mainCollider.offset = newSizeCollider.offset;
        mainCollider.size = newSizeCollider.size;
        StartCoroutine(ColliderDelay());
    }

    // Needed for change collider correctly 
    IEnumerator ColliderDelay()
    {
        // A disabled collider gets no mouse events, so clicks during this half second are ignored.
        mainCollider.enabled = false;
        yield return new WaitForSeconds(0.5f);
        mainCollider.enabled = true;
    }

    public void OnMouseEnter()
    {
        Utils.FSound("shop highlight");

        // Track 1 layers the highlight over the looping idle animation on track 0.
        godSkeleton.state.SetAnimation(1, "highlight", false);

        // Only fills an empty slot, so hovering while the shop is open keeps the voice_exit
        // attachment.
        if (godSkeleton.skeleton.FindSlot("voice_enter").attachment == null)
        {
            godSkeleton.skeleton.SetAttachment("voice_enter", "voice_enter");
        }
    }

    public void OnMouseExit()
    {
        godSkeleton.state.SetAnimation(1, "after highlight", false);
    }

    public void OpenShopIcon()
    {
        Utils.FSound("shop open");
        ChangeColliderSize(closeCollider);
        Utils.DeactivatePromptBack(mapManager.mainMenu.transform);
        shopManager.OpenShop();
        // These calls use the MapManager on the root, not the one cached in Start.
        transform.root.GetComponent<MapManager>().ShopTweenIconAlpha(0);
        transform.root.GetComponent<MapManager>().DisableIconColliders();
        godSkeleton.skeleton.SetAttachment("voice_enter", "voice_exit");

        // Turn off record board
        if (mapManager.recordsOpen)
        {
            mapManager.DeactivateRecords(false);
        }

        // Turn off option board
        if (mapManager.optionsOpen)
        {
            mapManager.DeactivateOptions();
        }
        // With closeShop false the header ends on the map text, since the open shop's button leads
        // back to the map.
        StartCoroutine(ChangeHeader(0, false));
    }

    IEnumerator ChangeHeader(float delay, bool closeShop)
    {
        // Both strings are read at once, before the delay.
        var lichtShopLocal = S_Locals.instance.GetCurrentLanguageString("txt_lichtShop").ToLower();
        var mapLocal = S_Locals.instance.GetCurrentLanguageString("btn_map").ToLower();

        yield return new WaitForSeconds(delay);
        shopHeader.Play("ShopHeaderFadeOut");
        // The text changes only after the fade-out has run for 0.15 seconds.
        yield return new WaitForSeconds(0.15f);
        shopHeader.GetComponent<TextMeshPro>().text = mapLocal;
        // Change text if header starts closing
        if (closeShop)
        {
            // On closing the shop name overwrites the map text set just before.
            shopHeader.GetComponent<TextMeshPro>().text = lichtShopLocal;
        }

        shopHeader.Play("ShopHeaderFadeIn");
    }

    public void CloseShopIcon()
    {
        Utils.FSound("shop close");
        ChangeColliderSize(openCollider);
        Utils.ActivatePromptBack(mapManager.mainMenu.transform);
        shopManager.CloseShop();
        transform.root.GetComponent<MapManager>().ShopTweenIconAlpha(1);
        transform.root.GetComponent<MapManager>().EnableIconColliders();
        godSkeleton.skeleton.SetAttachment("voice_enter", "voice_enter");
        // Activate option board
        mapManager.ActivateOptions();
        StartCoroutine(ChangeHeader(0, true));
    }

    /// <summary>
    /// Must be run with StartCoroutine; it waits the delay, then activates the banner, re-enables
    /// its Animator and fades it in, with the exclamation marker 0.2 seconds later if asked.
    /// </summary>
    public IEnumerator NewPowersBannerOn(float delay, bool withExclamationMarkOn)
    {
        yield return new WaitForSeconds(delay);
        shopNewPowers.gameObject.SetActive(true);
        shopNewPowers.GetComponent<Animator>().enabled = true;
        shopNewPowers.Play("ShopNewPowerFadeIn");
        if (withExclamationMarkOn)
        {
            yield return new WaitForSeconds(.2f);
            transform.Find("NewPowersExclamation").GetComponent<ExclamationMarkLevel>().SwitchNewPowersOn();
        }
    }

    public IEnumerator NewPowersBannerOff(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Does nothing if the banner was never activated; after fading out the banner object stays
        // active.
        if (shopNewPowers.gameObject.activeSelf)
        {
            shopNewPowers.Play("ShopNewPowerFadeOut");
            yield return new WaitForSeconds(.2f);
            transform.Find("NewPowersExclamation").GetComponent<ExclamationMarkLevel>().SwitchNewPowersOff();
        }
    }

    public void OnMouseDown()
    {
        // isActive on the shop picks whether this click opens or closes it.
        if (!shopManager.isActive)
        {
            OpenShopIcon();
        } else {
            CloseShopIcon();
        }
    }
}
