using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class fps : MonoBehaviour
{
    float updateInterval = 0.5F;
    private float accum = 0; // FPS accumulated over the interval
    float frames = 0; // Frames drawn over the interval
    private float timeleft; // Left time for current interval


    TextMeshProUGUI txt;
    void Start()
    {
        timeleft = updateInterval;
        txt = gameObject.GetComponent<TextMeshProUGUI>();
    }

    void Update()
    {
        timeleft -= Time.deltaTime;
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0)
        {
            txt.text = (accum / frames).ToString();

            timeleft = updateInterval;
            accum = 0;
            frames = 0;
        }
    }
}
