// Stand-in for the camera image effects the game switches (Unity Standard Assets MotionBlur, Camera Filter Pack's
// TV_Artefact, Aubergine's LightWave): components that keep their settings; no image is processed.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class MotionBlur : MonoBehaviour { }
}

namespace Aubergine
{
    public sealed class PP_LightWave : MonoBehaviour
    {
        public float red, green, blue;
    }
}

public class CameraFilterPack_TV_Artefact : MonoBehaviour
{
    public float Colorisation = 1f, Parasite = 1f;
}
