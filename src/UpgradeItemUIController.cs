/*
 * Drives one upgrade button in the village panel. Init stores the upgrade type and its data, and
 * RefreshItem copies the saved progress value into _state. A state of 0 means not bought, and 1 or
 * 99 show the check mark. Clicking raises OnShowUpgradePopUpEvent with this item as initiator, and
 * the hint effect depends on _state and the player's gold, wood and stone.
 */
using Zenvarex;
using UnityEngine;
using UnityEngine.UI;
using static GameData;

public class UpgradeItemUIController : MonoBehaviour
{
    [SerializeField]
    private Image _icon;
    [SerializeField]
    private Image _checkMark;
    [SerializeField]
    private ParticleSystem _particle;
    [SerializeField]
    private ParticleSystem _hintParticle;

    private GameData.UpgradeName _upgradeType;

    /// <summary>
    /// Time until which further clicks are ignored, so one tap cannot open the popup twice during
    /// its show animation.
    /// </summary>
    private float _animulClickTimer;

    public GameData.UpgradeName Type
    {
        get
        {
            return _upgradeType;
        }
    }
	/// <summary>
	/// This item's world position expressed in the local space of the transform found at the
	/// /UICanvas path.
	/// </summary>
	public Vector3 InverseTransformPoint
	{
		get
		{
			return this.transform.root.Find("/UICanvas").InverseTransformPoint(this.transform.position);
		}
	}

	private int _state;
	private UpgradeItem _upgrade;

	public void Init(GameData.UpgradeName type)
    {
        _upgradeType = type;
        _upgrade = Singleton<GameManager>.Instance.GameData.UpgradesData.GetUpgrade(type);
        RefreshItem();
    }

    public void OnClick()
    {
        if (Time.time < _animulClickTimer)
        {
            return;
        }
        _animulClickTimer = Time.time + UIConsts.SHOW_TWEEN_TIME;
        EventData eData;
        // On level 2, before the level is saved, only the Stove opens a popup, until its progress
        // reaches 99; clicking the Stove also closes tutorial 8.
        if (Singleton<GameManager>.Instance.Player.CurrentLevelNumber == 2 && !Singleton<GameManager>.Instance.Player.IsLevelSaved)
        {
            if (_upgradeType == GameData.UpgradeName.Stove)
            {
                EventData data = new EventData("OnTutorialCloseNeededEvent");
                data.Data["id"] = TutorialConsts.TUTORIAL_8;
                Singleton<GameManager>.Instance.EventManager.CallOnTutorialCloseNeededEvent(data);
            }
            else if(Singleton<GameManager>.Instance.Settings.GetUpgradeProgress(GameData.UpgradeName.Stove.ToString()) != 99)
            {
                return;
            }
        }

        eData = new EventData("OnShowUpgradePopUpEvent");
        eData.Data.Add("upgrade", _upgradeType);
        eData.Data.Add("initiator", this);
        Singleton<GameManager>.Instance.EventManager.CallOnShowUpgradePopUpEvent(eData);
    }



    public void RefreshItem()
    {
        if (_upgradeType != GameData.UpgradeName.None)
        {
            _icon.sprite = Singleton<GameManager>.Instance.GameData.UpgradesData.GetUpgrade(_upgradeType).Icon;
            // Progress -1 and 0 hide the check mark, and 1 and 99 show it; any other value only
            // logs and leaves the mark as it was.
            int upgradeState = Singleton<GameManager>.Instance.Settings.GetUpgradeProgress(_upgradeType.ToString());
            _state = upgradeState;
            switch (upgradeState)
            {
                case -1:
                    _checkMark.enabled = false;
                    break;
                case 0:
                    _checkMark.enabled = false;
                    break;
                case 1:
                    _checkMark.enabled = true;
                    break;
                case 99:
                    _checkMark.enabled = true;
                    break;
                default:
                    Debug.Log("unknown state");
                    break;
            }
        }
        else
        {
            Debug.LogWarning("!!!UpgradeName=None!!!");
        }
    }

    /// <summary>
    /// The hint plays only for an unbought item (state 0) that the player can afford; disableForce
    /// turns it off regardless.
    /// </summary>
    public void RefresHintParticle(bool disableForce = false)
    {
        if (_state == 0 && !disableForce)
        {
            if (IsAvailableToPurchase())
            {
                PlayHintParticles(true);
            }
            else
            {
                PlayHintParticles(false);
            }
        }
        else
        {
            PlayHintParticles(false);
        }
    }

    public void PlayParticles()
    {
        if (_particle != null)
        {
            _particle.gameObject.SetActive(true);
            _particle.Play();
        }
    }

    public void PlayHintParticles(bool state)
    {
        // Acts only when the playing state differs from the request, so repeated calls don't
        // restart the effect; turning it off deactivates the particle object.
        if (_hintParticle != null && _hintParticle.isPlaying != state)
        {
            _hintParticle.gameObject.SetActive(state);
            if (state)
            {
                _hintParticle.Play();
            }
        }
    }

    /// <summary>
    /// Price holds gold, wood and stone at indices 0, 1 and 2; any state other than 0 counts as not
    /// purchasable.
    /// </summary>
    public bool IsAvailableToPurchase()
    {
        bool available = false;
        if (_state == 0)
        {
            available = Singleton<GameManager>.Instance.Player.Resources[ResourceType.Gold] >= _upgrade.Price[0] &&
                Singleton<GameManager>.Instance.Player.Resources[ResourceType.Wood] >= _upgrade.Price[1] &&
                Singleton<GameManager>.Instance.Player.Resources[ResourceType.Stone] >= _upgrade.Price[2];
        }
        return available;
    }
}
