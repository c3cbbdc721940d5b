/*
 * A single countdown widget. ShowPopUp sets its type, seconds and x2 mark and slides it to x -220.
 * Update takes one second off currenttime for each full second that passes while the player's
 * TimeStop is off, and refreshes the mm:ss text. At zero it calls SetComplete once, which asks the
 * controller to unstack it, resets the player's double-resource data for type 3 and above, then
 * slides, fades and destroys the object.
 */
using TMPro;
using System;
using UnityEngine;
using UnityEngine.UI;


public class PowerUpTimerPrefabScipt : MonoBehaviour
{

    const float SHOW_HIDE_SPEED = 0.2f;


    public TextMeshProUGUI CounterText;

    private GameObject _poweruptimerprefab;
    private GameObject poweruptimerprefab;
    private GameObject _Icon;
    bool pause = false;
    public float currenttime;
    float timer = 0;
    public int type;
    [SerializeField]
    GameObject x2;

    public PowerUpTimer controller;
    bool completed;
    
    void Start()
    {
        completed = false;
        timer = 0;
    }

    void SetComplete()
    {
        // EndTimer goes first so the widgets below start moving up while this one leaves.
        controller.EndTimer(this);
        // Type 3 also unfreezes the timer and raises the end-frozen event; types 4 to 6 clear the
        // refill flag.
        if(type == 3)
        {
            Singleton<GameManager>.Instance.Player.MatchBoardData.doubleResouceTimerData.timeLeft = 0;
            Singleton<GameManager>.Instance.Player.MatchBoardData.doubleResouceTimerData.timeFreezed = false;
            EndFrozenEffect();
        }
        else if(type>3)
        {
            Singleton<GameManager>.Instance.Player.MatchBoardData.doubleResouceTimerData.isPowerUpRefillTimer = false;
            Singleton<GameManager>.Instance.Player.MatchBoardData.doubleResouceTimerData.timeLeft = 0;
        }
        LeanTween.moveLocalX(gameObject, 120, 0.3f).setDestroyOnComplete(true);
        Helpers.FadeOutCanvasGroup(gameObject, gameObject.GetComponent<CanvasGroup>(), SHOW_HIDE_SPEED, false);
    }
    void EndFrozenEffect()
    {
        EventData e = new EventData("OnDoubleResourceEvent");
        e.Data["endforzeneffect"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnDoubleResourceEvent(e);
    }
    public void ShowPopUp( float setTimer, int _type, bool showX2Icon)
    {
        type = _type;
        
        x2.SetActive(showX2Icon);
        currenttime = setTimer;
        LeanTween.moveLocalX(gameObject, -220, SHOW_HIDE_SPEED);
        UpdateCount(Mathf.FloorToInt(currenttime));
    }


    void UpdateCount(int count)
    {
        if (CounterText != null)
        {
			// For example, a count of 75 shows "01:15". Hours are dropped, so 3675 also shows
			// "01:15", and zero or less shows an empty text.
			TimeSpan t = new TimeSpan(0, 0, count);

			CounterText.text = (count <= 0) ? "" : String.Format("{0:00}:{1:00}", t.Minutes, t.Seconds);
        }
    }

    void Update()
    {
        if(!Singleton<GameManager>.Instance.Player.TimeStop)
        {
            timer += Time.deltaTime;
            if(timer > 1)
            {
                currenttime-=1;
                // Subtracting 1 instead of zeroing keeps the leftover fraction, so the count does
                // not drift over time.
                timer -=1;
                UpdateCount(Mathf.FloorToInt(currenttime));
                
            }
            // completed stops SetComplete from running again in later frames while the object is
            // still sliding out.
            if(currenttime <= 0 && !completed)
            {
                SetComplete();
                completed = true;
            }
        }
    }
}
