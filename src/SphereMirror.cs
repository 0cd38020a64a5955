using UnityEngine;

public class SphereMirror : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// Negating U mirrors the texture so it reads correctly from inside.
		Vector2[] uvs = GetComponent<MeshFilter> ().mesh.uv;
		for (int i = 0; i < uvs.Length; i++) {
			uvs [i] = new Vector2 (1.0f - uvs [i].x, uvs [i].y);

		}
		GetComponent<MeshFilter> ().mesh.uv = uvs;
	}
	// Update is called once per frame
	void Update () {
		
	}
}
