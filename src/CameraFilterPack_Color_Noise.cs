/*
 * Declares the settings for a noise camera filter: a shader, a noise amount limited to 0–1, and
 * private material state.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu ("Camera Filter Pack/Colors/Noise")]
public class CameraFilterPack_Color_Noise : MonoBehaviour {
	public Shader SCShader;
	private Vector4 ScreenResolution;
	private Material SCMaterial;
	public static float ChangeNoise;
	
	[Range(0f,1f)]
	public float Noise = 0.235f;
	private float TimeX = 1.0f;
}
