using System;
using UnityEngine;

/// <summary>
/// Base of the episode scenery managers (BackgroundManager1..6), which sit on the background root
/// and declare their own Awake, Start and Update. It holds the parallax planes the level manager
/// moves with the camera.
/// </summary>
public class BackgroundManager : MonoBehaviour
{
    public ParallaxPlane[] parallaxPlanes;
}

/// <summary>
/// A background plane and the fractions of the camera's movement it follows on each axis: 0 stays
/// put, 1 moves with the camera.
/// </summary>
[Serializable]
public class ParallaxPlane
{
    public GameObject plane;
    public float percentageX;
    public float percentageY;
}
