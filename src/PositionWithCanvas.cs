using UnityEngine;

/// <summary>
/// Keeps a world object (a shop power icon) on top of a canvas element (its pointer in the shop
/// layout). The object keeps its own depth. The shop assigns canvasTransform and then enables the
/// component.
/// </summary>
public class PositionWithCanvas : MonoBehaviour
{
    public Transform canvasTransform;

    void LateUpdate()
    {
        if (canvasTransform != null)
        {
            transform.position = new Vector3(canvasTransform.position.x, canvasTransform.position.y, transform.position.z);
        }
    }
}
