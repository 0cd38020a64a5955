/*
 * Marks a shop power icon's Spine skeleton while the pointer is over it and passes hovers and
 * clicks, keyed by the GameObject's name, to the LichtShop on the hierarchy root.
 */
using UnityEngine;
using Spine.Unity;

public class PowerIcon : MonoBehaviour
{
    SkeletonAnimation iconSkeleton;
    public bool isFocused;
    LichtShop lichtShop;

    void Start()
    {
        this.iconSkeleton = this.GetComponent<SkeletonAnimation>();
        // The LichtShop must sit on the root object of this icon's hierarchy.
        lichtShop = transform.root.GetComponent<LichtShop>();
    }

    void Update()
    {

    }

    public void OnMouseEnter()
    {
        Utils.FSound("power highlight");

        // The selection attachment shown here is cleared again by passing null on exit.
        this.iconSkeleton.skeleton.SetAttachment("selected", "Selected");

        // update description of the power
        if (ControllerManager.Instance.getPad())
        {
            lichtShop.DescriptionPreview(this.gameObject.name);
        }
    }

    public void OnMouseExit()
    {
        this.iconSkeleton.skeleton.SetAttachment("selected", null);
    }

    public void OnMouseDown()
    {
        Utils.FSound("power select");

        iconSkeleton.state.SetAnimation(0, "pressed", false);

        // purchase
        lichtShop.PressedPower(this.gameObject.name);
    }
}
