/*
 * Fills an Image with the player's meter value, from 0 to 1, for one power-up type, animating each
 * change over 0.8 s. A repaint that finds the meter at exactly MAX_TIME, or an add event for this
 * type, sets the player's counter for the type to 1 and raises OnPowerUpChangedEvent. Handlers are
 * added in Awake and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerupsMetter : MonoBehaviour
{
    private const float CHANGE_SPEED = 0.05f;
    private const float MAX_TIME = 1f;

    [SerializeField]
    private GameData.PowerUpType _powerupType;

    [SerializeField]
    private Image _image;
   
    float _count = 0;
    float _currentCount = 0;

    void Awake()
    {
		EventManager.OnRepaintPowerUpsMeter += OnRepaintPowerUpsMeter;
		EventManager.OnAddPowerUpFromMeterEvent += OnAddPowerUpFromMeterEvent;
	}

	private void OnDestroy()
	{
		EventManager.OnRepaintPowerUpsMeter -= OnRepaintPowerUpsMeter;
		EventManager.OnAddPowerUpFromMeterEvent -= OnAddPowerUpFromMeterEvent;
    }

    void OnRepaintPowerUpsMeter(EventData e)
	{
        SetPoints(Singleton<GameManager>.Instance.Player.PowerUpMeter[_powerupType]);
        // An exact float comparison, so a meter just below or above 1 grants nothing.
        if (Singleton<GameManager>.Instance.Player.PowerUpMeter[_powerupType] == MAX_TIME)
        {
            AddPowerup(_powerupType);
        }
    }
    private void OnAddPowerUpFromMeterEvent(EventData e)
    {
        // Every meter gets this event; only the one whose type matches plays the chime and grants
        // the power-up.
        if ((GameData.PowerUpType)e.Data["type"] != _powerupType) return;
		MusicManager.playSound("rewarding chime 28");
		
        GameData.PowerUpType type = (GameData.PowerUpType)e.Data["type"];
        AddPowerup(type);
    }

    private void AddPowerup(GameData.PowerUpType type) { 
        // The counter is set to 1, not increased, so a second grant still leaves 1.
        Singleton<GameManager>.Instance.Player.PowerUpCounter[type] = 1;
        // Notify changed.
        EventData eventData = new EventData("OnPowerUpChangedEvent");
        Singleton<GameManager>.Instance.EventManager.CallOnPowerUpChangedEvent(eventData);
    }

    void Start()
    {
        // With no power-up unlocked, the bar is shown empty and _currentCount stays 0.
        if (!MatchHelperTools.IsAnyPowerupUnlocked())
        {
            _image.fillAmount = 0;
            return;
        }


        ResetScores();
    }

	void ResetScores()
	{
        _count = 0;
        SetPointsForce(Singleton<GameManager>.Instance.Player.PowerUpMeter[_powerupType]);
    }


	void SetPointsForce(float points)
	{
		_currentCount = points;
		_image.fillAmount = Mathf.Clamp01(points);
	}
	public void SetPoints(float count)
	{
        _count = count;

		GameObject go = this.gameObject;
        float duration = 0.8f;
		// The tween starts at _currentCount, which SetPointsForce updates each frame, so a new
		// call continues from the value on screen.
		LeanTween.value(go, _currentCount, _count, duration).setOnUpdate((float val) =>
		{
			SetPointsForce(val);
		});
    }
}
