// Stand-in for the WaveExploPostProcessing camera image effect (a shock-wave ripple drawn over the screen
// from a screen point): plain headless replacement. Get gives the camera's effect, adding it when
// missing; StartIt starts a wave that runs for its time and ends; nothing is drawn.
using UnityEngine;

public class WaveExploPostProcessing : MonoBehaviour
{
    private const float WAVE_TIME = 1f;

    private float _timeLeft;

    public Vector2 Center { get; private set; }
    public float Strength { get; private set; }

    public static WaveExploPostProcessing Get(Camera camera)
    {
        WaveExploPostProcessing effect = camera.GetComponent<WaveExploPostProcessing>();
        if (effect == null)
            effect = camera.gameObject.AddComponent<WaveExploPostProcessing>();
        return effect;
    }

    public void StartIt(Vector2 screenPos, float strength)
    {
        Center = screenPos;
        Strength = strength;
        _timeLeft = WAVE_TIME;
    }

    private void Update()
    {
        if (_timeLeft > 0f)
            _timeLeft -= Time.deltaTime;
    }
}
