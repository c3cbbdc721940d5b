/*
 * Replays a board effect every 7 seconds. Init creates the effect under this object, hidden, and
 * each cycle shows it at 0.6 scale and hides it again 3.5 seconds later.
 */
using UnityEngine;

public class LastLevelTilesParticleSpawner : MonoBehaviour {
    // ====================================== CONST ======================================
    const float TIME_TO_REPEAT_EFFECT = 7.0f;
    // ====================================== PRIVATE VARS ======================================
    float _timer;
    GameObject _effect;
	// ====================================== PUBLIC METHODS ======================================
    public void Init(MatchBoard board) {
        _effect = MatchAnimFabrik.InstantiateBoardEffect(board, "LastLevelTileEffect", this.gameObject);
        _effect.SetActive(false);
    }
    // ====================================== UNITY FUNCTIONS ======================================

	void Start() {
        // Starting at the full interval makes the first Update show the effect at once, so Init
        // must have run before then.
        _timer = TIME_TO_REPEAT_EFFECT;
    }

	void Update() {
        _timer += Time.deltaTime;
        if (_timer >= TIME_TO_REPEAT_EFFECT) {
            _timer = 0.0f;
            _effect.SetActive(true);
            _effect.transform.localScale = new Vector3(0.6f, 0.6f, 1.0f);
            Invoke("DisableEffect", 3.5f);
        }
    }
	// ====================================== UTILITES ======================================
    void DisableEffect() {
        // Guards against the effect having been destroyed before the delayed call runs.
        if (_effect != null) {
            _effect.SetActive(false);
        }
    }
}
