/*
 * Image effect that passes each rendered camera frame through a material built from the assigned
 * shader.
 */
using UnityEngine;

namespace Aubergine
{
    [ExecuteInEditMode]
	[AddComponentMenu("Aubergine/Image Effects/Negative")]
	public sealed class PP_Negative : PostProcessBase
	{
		public Shader negativeShader;

		void Awake ()
		{
			// Set in Awake so the shader is in place before the base OnEnable check and before the
			// material is first built.
			shader = negativeShader;
		}

        void OnRenderImage (RenderTexture source, RenderTexture destination)
		{
			Graphics.Blit (source, destination, material);
		}
    }
}
