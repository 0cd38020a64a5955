/*
 * Base for image effects. Subclasses set the shader, and the material is built from it the first
 * time it is read. Enabling turns the component off when image effects or the shader are
 * unsupported. Disabling destroys the material.
 */
using UnityEngine;

namespace Aubergine
{
    [AddComponentMenu("")]
    public abstract class PostProcessBase : MonoBehaviour
    {
        protected Shader shader;

        Material m_Material;
        protected Material material
        {
            get
            {
                if (m_Material == null)
                {
                    m_Material = new Material(shader);
                    // HideAndDontSave keeps the material out of the hierarchy and out of scene
                    // saves, so OnDisable has to destroy it explicitly.
                    m_Material.hideFlags = HideFlags.HideAndDontSave;
                }
                return m_Material;
            }
        }

        protected void OnEnable()
        {
            if (!SystemInfo.supportsImageEffects)
            {
                enabled = false;
                return;
            }

            if (!shader || !shader.isSupported)
            {
                enabled = false;
                return;
            }
        }

        protected void OnDisable()
        {
            if (m_Material)
            {
                // After this, m_Material tests as null under Unity's overloaded check, so the
                // getter builds a new material on the next read.
                DestroyImmediate(m_Material);
            }
        }
    }
}
