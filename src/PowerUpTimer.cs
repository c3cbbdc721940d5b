/*
 * Shows a stack of countdown widgets, one for each power-up or double-resource timer that
 * EventManager reports. Start loads the widget prefab and creates the list that InstantiatePrefab
 * needs. Each widget gets a sprite from powerUpImages by type index and is placed one slot below
 * the last one in _timerList. When its count runs out, the widget calls EndTimer, which removes it
 * from the list and slides the widgets after it up one slot. On save requests, the time left on
 * double-resource widgets is written back to the player's timer data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PowerUpTimer : MonoBehaviour
{
    const float SHOW_HIDE_SPEED = 0.2f;
    
    /// <summary>
    /// Widgets in screen order from top to bottom, so a list index is also a slot in the stack.
    /// </summary>
    List<PowerUpTimerPrefabScipt> _timerList;
    
    int currentNumber;


    private GameObject _poweruptimerprefab;
    
    /// <summary>
    /// Indexed by widget type: 0 zoom, 1 wind, 2 morningstar, 3 double resource, 4 to 6 wood, stone
    /// and gold refill.
    /// </summary>
    public Sprite[] powerUpImages;
    void Start()
    {
		if(_poweruptimerprefab == null)
		{
			_poweruptimerprefab = Resources.Load("Prefabs/UI/match_3_main_menu/PowerUpTimerPrefab", typeof(GameObject)) as GameObject;
		}
        currentNumber = -1;
        _timerList= new List<PowerUpTimerPrefabScipt>();
    }



    void InstantiatePrefab(int _type, float seconds, bool x2Icon = false)
    {
		// The spawn position is replaced by GetNewPos below; SetParent with false keeps the values
		// as local ones under this transform.
		GameObject newPrefab = Instantiate(_poweruptimerprefab, new Vector3(120, 400, 0), Quaternion.identity);
		newPrefab.transform.SetParent(this.transform, false);
		GameObject image =  HelperFunctions.GetChildGameObject(newPrefab, "Image");
        image.GetComponent<Image>().sprite = powerUpImages[_type];
        PowerUpTimerPrefabScipt script = newPrefab.GetComponent<PowerUpTimerPrefabScipt>();
        // GetNewPos runs before Add, so it reads the widget that was last until now.
        script.transform.localPosition = GetNewPos();
        _timerList.Add(script);
        // The widget needs its controller to call EndTimer when it finishes.
        script.controller = this;
        script.ShowPopUp(seconds, _type, x2Icon);
    }

    /// <summary>
    /// The first widget starts at (-220, 375) and each later one 220 right and 120 below the last.
    /// For example, the second starts at (0, 255) and ShowPopUp then slides it to x -220, leaving
    /// slots 120 apart.
    /// </summary>
    Vector3 GetNewPos()
    {
        Vector3 newPos;
        if(_timerList.Count > 0)
        {
            newPos = _timerList[_timerList.Count - 1].transform.localPosition;
            newPos += new Vector3(220, -120, 0);
        }
        else
        {
            newPos = new Vector3(-220, 375, 0);
        }
        return newPos;
    }


    void OnZoomPowerupUseEvent(EventData e)
    {
        currentNumber++;
        InstantiatePrefab(0,15);
    }



    void OnWindPowerupUseEvent(EventData e)
    {
        currentNumber++;
        InstantiatePrefab(1,15);
    }
    
    void OnMorningstarCounterShowEvent(EventData e)
    {
        currentNumber++;
        InstantiatePrefab(2,15);
    }
    /// <summary>
    /// Events with an "end" key are ignored. The event that a widget's EndFrozenEffect raises has
    /// no such key, but that widget has already set timeLeft to 0, so the seconds check stops a new
    /// widget from being made.
    /// </summary>
    void OnDoubleResourceEvent(EventData e)
    {
		if (e.Data.ContainsKey("end"))
			return;
        float seconds = Singleton<GameManager>.Instance.Player.MatchBoardData.doubleResouceTimerData.timeLeft;
        if(seconds > 0)
        {
            currentNumber++;
            // A refill timer picks type 4, 5 or 6 by resource and shows the x2 mark; a refill
            // timer for any other resource makes no widget.
            if(Singleton<GameManager>.Instance.Player.MatchBoardData.doubleResouceTimerData.isPowerUpRefillTimer)
            {
                if(Singleton<GameManager>.Instance.Player.MatchBoardData.doubleResouceTimerData.resourceType == ResourceType.Wood)
                {
                    InstantiatePrefab(4, seconds, true);
                }
                else if(Singleton<GameManager>.Instance.Player.MatchBoardData.doubleResouceTimerData.resourceType == ResourceType.Stone)
                {
                      InstantiatePrefab(5, seconds, true);
                }
                else if(Singleton<GameManager>.Instance.Player.MatchBoardData.doubleResouceTimerData.resourceType == ResourceType.Gold)
                {
                     InstantiatePrefab(6, seconds, true);
                }

            }
            else
            {
                InstantiatePrefab(3,seconds);
            }
            }
    }


    void Update()
    {
    
    }


    /// <summary>
    /// Raises each widget from index to the end by one 120 slot over 0.5 s, matching the step used
    /// by GetNewPos.
    /// </summary>
    void MoveBottomObjects(int index)
    {
        for(int i = index; i < _timerList.Count; i++)
            {
               
                LeanTween.moveLocalY(_timerList[i].gameObject, _timerList[i].transform.localPosition.y + 120, 0.5f);
                
            }
    }
    

    void MoveUp()
    {
        foreach(PowerUpTimerPrefabScipt script in _timerList)
        {

            LeanTween.moveLocalY(script.gameObject, script.transform.localPosition.y + 120, 0.5f);
        }
    }
    
	/// <summary>
	/// Only a Morningstar use raises OnRemoveMatch3Cursor, passing the type name and show_original.
	/// </summary>
	private void OnPowerUpUsedEvent(EventData e)
	{
		GameData.PowerUpType type = (GameData.PowerUpType)e.Data["type"];
        if (type == GameData.PowerUpType.Morningstar)
        {
			EventData eventData = new EventData("OnRemoveMatch3Cursor");
			eventData.Data["cursor"] = type.ToString();
			eventData.Data["show_original"] = true;
            Singleton<GameManager>.Instance.EventManager.CallOnRemoveMatch3Cursor(eventData);
		}
	}


	void OnEnable()
    {
        EventManager.OnWindPowerupUseEvent += OnWindPowerupUseEvent;
        EventManager.OnZoomPowerupUseEvent += OnZoomPowerupUseEvent;
        EventManager.OnPowerUpUsedEvent += OnPowerUpUsedEvent;
        EventManager.OnMorningstarCounterShowEvent += OnMorningstarCounterShowEvent;
        EventManager.OnDoubleResourceEvent += OnDoubleResourceEvent;
		EventManager.OnNeedSaveLevelEvent += OnNeedSaveLevelEvent;
    }

    void OnDisable()
    {
		EventManager.OnWindPowerupUseEvent -= OnWindPowerupUseEvent;
        EventManager.OnZoomPowerupUseEvent -= OnZoomPowerupUseEvent;
        EventManager.OnPowerUpUsedEvent -= OnPowerUpUsedEvent;
        EventManager.OnMorningstarCounterShowEvent -= OnMorningstarCounterShowEvent;
        EventManager.OnDoubleResourceEvent -= OnDoubleResourceEvent;
		EventManager.OnNeedSaveLevelEvent -= OnNeedSaveLevelEvent;
	}



    /// <summary>
    /// Finds the widget by reference while counting its index. It returns right after Remove,
    /// because going on with the foreach after changing the list would throw. A widget that is not
    /// in the list changes nothing.
    /// </summary>
    public void EndTimer(PowerUpTimerPrefabScipt prefabScript)
    {
        int i = 0;
        foreach(PowerUpTimerPrefabScipt script in _timerList)
        {
            if(script == prefabScript)
            {
                if(_timerList.Count > 1)
                {
                    MoveBottomObjects(i);
                }
                _timerList.Remove(script);
                return;
            }
        i++;
        }    
    }


    /// <summary>
    /// Runs only when timer data exists with time left. Each widget of type 3 or more writes its
    /// currenttime back, so if there are several, the last one in the list wins.
    /// </summary>
    private void OnNeedSaveLevelEvent(EventData e)
    {
        if(Singleton<GameManager>.Instance.Player.MatchBoardData != null && Singleton<GameManager>.Instance.Player.MatchBoardData.doubleResouceTimerData != null &&
            Singleton<GameManager>.Instance.Player.MatchBoardData.doubleResouceTimerData.timeLeft > 0)
        {
            foreach(PowerUpTimerPrefabScipt script in _timerList)
            {
                if(script.type > 2)
                {
                    Singleton<GameManager>.Instance.Player.MatchBoardData.doubleResouceTimerData.timeLeft = script.currenttime;
                }
            }
        }
    }
}
