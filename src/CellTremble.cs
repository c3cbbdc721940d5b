/*
 * Produces a random shake offset for a cell. StartTremble sets the strength and duration, and each
 * Update counts the duration down to zero. Every 0.02 seconds of accumulated time, Update rerolls
 * Offset within plus or minus the strength, and IsDone reports when the time is used up.
 */
using UnityEngine;

public class CellTremble {
    private float _shakeStrength;
    private float _shakeTime;
    private float _shakeInTimer;

    public Vector2 Offset = new Vector2();

    public void StartTremble(float strength, float time) {
        _shakeStrength = strength;
        _shakeTime = time;
        _shakeInTimer = 0;
    }

    public bool IsDone() {
        return _shakeTime <= 0;
    }

    public void SetStrength(float newStrength) {
        _shakeStrength = newStrength;
        Update(0.0f);
    }

    public void Update(float dt) {
        _shakeTime -= dt;
        if (_shakeTime < 0.0f) {
            _shakeTime = 0.0f;
        }

        _shakeInTimer += dt;
        if (_shakeInTimer >= 0.02f) {
            Offset.x = Random.Range(-_shakeStrength, _shakeStrength);
            Offset.y = Random.Range(-_shakeStrength, _shakeStrength);
            _shakeInTimer = 0;
        }
    }
}
