/*
 * Sweeps the "_MKGlowTex" offset on a material once Delay seconds have passed after a Shine call,
 * using a LeanTween value tween.
 */
using UnityEngine;

public class MatchBoardTilesShining : MonoBehaviour {
	public Material Material;
	public float Delay;
	private float _startOffset = 0.5f;
	private float _speed = 0.45f;
	private float _endOffset = -0.5f;

	private float _timer;

	void Start() {
		// A negative timer means idle; it returns to -1 after each sweep, so every sweep needs
		// another Shine call.
		_timer = -1.0f;
	}

	void Update() {
		if(_timer >= 0.0f) {
			_timer += Time.deltaTime;
			if(_timer >= Delay) {
				_timer = -1.0f;
				MakeBlick();
			}
		}
	}

	public void Shine() {
		_timer = 0.0f;
	}

	private void MakeBlick() {
		if( Material != null ) {
			LeanTween.value(gameObject
							, _startOffset
							, _endOffset
							, _speed).setOnUpdate((float val) => {
								Material.SetTextureOffset("_MKGlowTex", new Vector2(val, 0.0f));
							});
		}
	}
}
