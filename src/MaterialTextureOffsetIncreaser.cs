/*
 * Scrolls a mesh's texture: each frame adds increaseAmount times frame time to textureOffset and
 * applies it to the named shader texture.
 */
using UnityEngine;

public class MaterialTextureOffsetIncreaser : MonoBehaviour {

	Material material;
	public string shaderTextureName = "_MainTex";
	public Vector2 increaseAmount = new Vector2(1,0);
	public Vector2 textureOffset = new Vector2(0,0);

	void Awake () {
		material = GetComponent<MeshRenderer>().material;
	}

	void Update () {
		textureOffset += increaseAmount * Time.deltaTime;
		material.SetTextureOffset(shaderTextureName, textureOffset);
	}
}
