/*
 * Mirrors the gameplay jump meter on another screen. Init finds the JumpMeter object by name, and
 * ShowJumpMeter copies its current bar fill and shield icon. When a map jump cannot be activated,
 * a text flashes red.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class JumpMeterMap : MonoBehaviour
{
    private JumpMeter originalJumpMeter;
    public TextMeshProUGUI flashingRedText;
    bool startFlashing = true;

    [SerializeField]
    private Image JumpMeterFill1x;

    [SerializeField]
    private Image JumpMeterFill2x;

    public Image currentShield;

    // Use this for initialization
    void Awake()
    {
        EventManager.OnCantActivateMapJump += ActivateFlashingText;
    }

    void OnDestroy()
    {
        EventManager.OnCantActivateMapJump -= ActivateFlashingText;
    }

    void OnDisable()
    {
        // Deactivation stops a running coroutine before it resets startFlashing, so the flag is
        // reset here to let flashing start again.
        startFlashing = true;
    }


    public void Init()
    {
        if (GameObject.Find("JumpMeter") != null)
        {
            // Init must find an object named JumpMeter before ShowJumpMeter is called.
            originalJumpMeter = GameObject.Find("JumpMeter").GetComponent<JumpMeter>();
        }
    }

    public void ShowJumpMeter()
    {
        // Copies the fill of whichever bar JumpMeter tweened last; the 2x bar is shown empty here.
        JumpMeterFill1x.fillAmount = Mathf.Clamp01(originalJumpMeter.currentMeterImage.fillAmount);
        JumpMeterFill2x.fillAmount = 0;
        currentShield.sprite = originalJumpMeter.currentShieldIcon.sprite;
    }

    public void ActivateFlashingText(EventData data = null)
    {
        StartCoroutine(FlashingText());
    }


    /// <summary>
    /// Runs three red-then-white cycles of 0.2 s per step, 1.2 s in all; startFlashing blocks a
    /// second run meanwhile.
    /// </summary>
    IEnumerator FlashingText()
    {
        float fadeDuration = 0.2f;
        if (startFlashing)
        {
            startFlashing = false;
            for (float i = 0; i < 3; i++)
            {

                flashingRedText.CrossFadeColor(Color.red, fadeDuration, false, true);
                yield return new WaitForSeconds(fadeDuration);
                flashingRedText.CrossFadeColor(Color.white, fadeDuration, false, true);
           
                yield return new WaitForSeconds(fadeDuration);
            }
            startFlashing = true;
        }
    }
}
