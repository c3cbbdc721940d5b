/*
 * Clips a sprite to an inner area through its own ClipArea material, whose bounds are in
 * normalized texture coordinates, and can widen the clip to the whole texture.
 */
using UnityEngine;

public class TileAreaClip : MonoBehaviour {
	
	private Material _mat;

	SpriteRenderer myRenderer = null;

	void Awake() {
		_mat = new Material(Shader.Find("Sprites/ClipArea"));

		myRenderer = GetComponent<SpriteRenderer>();
		myRenderer.material = _mat;

		float offset;

		float textureWidth = myRenderer.sprite.texture.width;
		float textureHeight = myRenderer.sprite.texture.height;

		// For X
		offset = (myRenderer.sprite.rect.width - MatchConsts.HALF_TILE_SIZE.x - 22f)/2/textureWidth;
		_mat.SetFloat("_MinX", myRenderer.sprite.textureRect.position.x/textureWidth + offset);
		_mat.SetFloat("_MaxX", (myRenderer.sprite.textureRect.position.x + myRenderer.sprite.textureRect.width)/textureWidth - offset);

		// For Y
		offset = (myRenderer.sprite.rect.height - MatchConsts.HALF_TILE_SIZE.y - 22f)/2/textureHeight;
		_mat.SetFloat("_MinY", myRenderer.sprite.textureRect.position.y/textureHeight + offset);
		_mat.SetFloat("_MaxY", (myRenderer.sprite.textureRect.position.y + myRenderer.sprite.textureRect.height)/textureHeight - offset);
	}

	void OnDestroy() {
		if (_mat != null) {
			Destroy(_mat);
		}
	}
	
	private void createTweenerForBorder(string borderName, float toValue) {
		LeanTween.value(gameObject, _mat.GetFloat(borderName), toValue, 0.2f).setOnUpdate((float val) => {
			   _mat.SetFloat(borderName, val);
			});
	}

	/// <summary>
	/// Each bound tweens from its current value to the texture edge over 0.2 seconds.
	/// </summary>
	public void ShowAll() {
		createTweenerForBorder("_MinX", 0);
		createTweenerForBorder("_MinY", 0);
		createTweenerForBorder("_MaxX", 1);
		createTweenerForBorder("_MaxY", 1);
	}
}
