/*
 * Forwards clicks on this collider to the assigned LichtShop's movie handler.
 */
using UnityEngine;

public class VideoCollider : MonoBehaviour
{

    public LichtShop lichtShop;

    void OnMouseDown()
    {
        lichtShop.OnTouchMovieCollider();
    }

}
