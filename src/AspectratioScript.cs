/*
 * Moves the object once at start to a position chosen from the screen's width-to-height ratio,
 * using world or local coordinates as configured.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Script for setting a specific position to object based on the aspectratio of the screen
/// </summary>
public class AspectratioScript : MonoBehaviour
{
    [SerializeField]
    private bool _worldCoordinates = true;

    public Vector2 NormalPos;
    public Vector2 AndroidPos;
    public Vector2 IpadPos;

    private void Start()
    {
        // For example, 16:9 gives 1.78, so neither branch runs and the scene position stays; 16:10
        // gives 1.6, so AndroidPos is used; 4:3 gives 1.33, so both branches run.
        float currentAspect = Screen.width / (float)Screen.height;
        if (currentAspect < 1.61f)
        {
            if (_worldCoordinates)
            {
                transform.position = AndroidPos;
            }
            else
            {
                transform.localPosition = AndroidPos;
            }
        }

        // This check comes after the first one, so on ratios below 1.5 IpadPos overwrites
        // AndroidPos.
        if (currentAspect < 1.5f)
        {
            if (_worldCoordinates)
            {
                transform.position = IpadPos;
            }
            else
            {
                transform.localPosition = IpadPos;
            }
        }
    }
}
