/*
 * Connects power-up UI events to the board. A selected or clicked power-up becomes the board's
 * ActivePowerUp and switches its mouse state, and instant power-ups run at once through
 * PowerUpWorker. A second click or a UI click returns the active one. OnInit subscribes to the two
 * EventManager events, and OnUnInit unsubscribes them; a shared click timer keeps a UI click
 * arriving right after a power-up click from returning it.
 */
using System.Collections.Generic;
using UnityEngine;

public class PowerUpStrategy : IBoardStrategy
{
  private MatchBoard _board;

  /// <summary>
  /// Seconds since the last power-up click. OnSetValue returns a power-up only once this exceeds
  /// 0.1.
  /// </summary>
  private float _clickedPowerupTimer;

  public PowerUpStrategy()
  {

  }

  public void OnUnInit()
  {
    EventManager.OnPowerUpClickedEvent -= OnPowerUpClickedEvent;
    EventManager.OnPowerUpSelectedEvent -= OnPowerUpSelectedEvent;
  }

  public void OnInit(MatchBoard board)
  {
    _board = board;
    _clickedPowerupTimer = 0;
    EventManager.OnPowerUpClickedEvent += OnPowerUpClickedEvent;
    EventManager.OnPowerUpSelectedEvent += OnPowerUpSelectedEvent;
  }

  private void OnPowerUpSelectedEvent(EventData e)
  {
    //zoom back in
    if (_board.Zoommer.ZoomedOut && !_board.Zoommer.PowerUpZoom)
    {
      _board.Zoommer.ZoomIn(false);
    }
    GameData.PowerUpType powerType = (GameData.PowerUpType)e.Data["type"];
    _board.ActivePowerUp = powerType;
    _board.IsPowerupDragging = false;
    _board.MouseState = new BoardMousePowerUpState(_board);
  }

  private void OnPowerUpClickedEvent(EventData e)
  {
    //zoom back in
    if (_board.Zoommer.ZoomedOut && !_board.Zoommer.PowerUpZoom)
    {
      _board.Zoommer.ZoomIn(false);
    }
    //return powerup into app
    if (_board.ActivePowerUp != GameData.PowerUpType.None && !_board.activePowerUps.Contains(GameData.PowerUpType.Morningstar)  )
    {
      // Clicking while any power-up is active returns it, unless a Morningstar is among the
      // running power-ups.
      ReturnPowerUp();
      return;
    }

    _clickedPowerupTimer = 0;
    GameData.PowerUpType powerType = (GameData.PowerUpType)e.Data["type"];
    PowerUpData data = GameManager.Instance.GameData.XMLPowerUpData[powerType];
    // Reaching this point with an active power-up means a Morningstar is running. Clicks on
    // cursor-attached power-ups are then ignored, as are clicks on the already active type.
    if (_board.ActivePowerUp == GameData.PowerUpType.Morningstar && data.AttachIconToCursor || _board.ActivePowerUp == powerType)
    {
      return;
    }

    //attachments powerup to mouse
    if (data.AttachIconToCursor)
    {
      PowerUpsBase.AttachPowerUpCursor(data.Type, false);
      _board.ActivePowerUp = data.Type;
      _board.IsPowerupDragging = true;
      _board.MouseState = new BoardMousePowerUpState(_board);
    }
    //if power up can be used without 'drop', use it
    if (data.RunWithoutClick)
    {
      // A Wind, Zoom or Morningstar already running blocks starting another of the same type.
      if (_board.activePowerUps.Contains(GameData.PowerUpType.Wind) && powerType == GameData.PowerUpType.Wind
      || (_board.activePowerUps.Contains(GameData.PowerUpType.Zoom) && powerType == GameData.PowerUpType.Zoom)
      || (_board.activePowerUps.Contains(GameData.PowerUpType.Morningstar) && powerType == GameData.PowerUpType.Morningstar)          
        ) //prevent cheating
        return;
      // Instant power-ups are created at BoardPos.Zero. Counter and meter are consumed only when
      // CanRunBonus passes.
      PowerUpsBase p = PowerUpsBase.Create(data.Type, BoardPos.Zero, _board);
      if (p != null && p.CanRunBonus())
      {
        Use(data.Type);
        _board.PowerUpWorker.AddParalelAction(p);
      }
    }
  }

  public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
  {

  }

  private void ReturnPowerUp()
  {
    GameData.PowerUpType powerupType = _board.ActivePowerUp;
    if (powerupType != GameData.PowerUpType.None)
    {
      //RETURN POWER UP TO APP
      // for morningstars only
      bool isUsed = false;
      // Only the first Morningstar in the worker is checked. If it was already used, the return is
      // abandoned and nothing changes; otherwise it is broken before the cursor is released.
      if (powerupType == GameData.PowerUpType.Morningstar)
      {
        foreach (var powerup in _board.PowerUpWorker.GetAAction())
        {
          if (powerup.GetPowerUpType() == GameData.PowerUpType.Morningstar)
          {
            var ms = (MorningStar)powerup;
            isUsed = ms.IsUsed;
            if (isUsed) break;
            else
            {
              ms.Break();
              break;
            }
          }
        }
        if (isUsed) return;
      }
      PowerUpsBase.DetachPowerUpCursor(powerupType);
      _board.ActivePowerUp = GameData.PowerUpType.None;
      _board.MouseState.OnDestroy();
      _board.MouseState = new BoardMouseMatchingState(_board);
      // The drop event reports the returned type with waitformouseup set.
      bool waitForMouseUp = true;
      var eventData = new EventData("OnPowerUpDropedOnFieldEvent");
      eventData.Data["type"] = (int)powerupType;
      eventData.Data["waitformouseup"] = waitForMouseUp;
      GameManager.Instance.EventManager.CallOnPowerUpDropedOnFieldEvent(eventData);
    }
  }

  private bool IsFieldContainsBombs(MatchBoard board)
  {

    Vector4 activeRect = board.ActiveRect;
    // Scans only the interior of the active rect: the +1 start and the strict < bound exclude both
    // edges.
    for (int y = (int)activeRect.y + 1; y < activeRect.w; ++y)
    {
      for (int x = (int)activeRect.x + 1; x < activeRect.z; ++x)
      {
        Cell cell = board.GetCell(x, y);
        if (cell != null)
        {
          if (cell.ChipType == 7) // explode bomb type
          {
            return true;
          }
          else
          {
            continue;
          }
        }
      }
    }

    return false;
  }

  private void Use(GameData.PowerUpType powerType)
  {
    // Using a power-up empties both its counter and its meter, and each change is followed by its
    // repaint event.
    GameManager.Instance.Player.PowerUpCounter[powerType] = 0;
    var eventData = new EventData("OnPowerUpChangedEvent");
    GameManager.Instance.EventManager.CallOnPowerUpChangedEvent(eventData);
    GameManager.Instance.Player.PowerUpMeter[powerType] = 0;
    GameManager.Instance.EventManager.CallOnRepaintPowerUpsMeter(null);
  }

  public void Update(MatchBoard board, float dt)
  {
    // Accumulates Time.deltaTime, not the dt argument.
    _clickedPowerupTimer += Time.deltaTime;
  }

  public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
  {
    if (type == BoardValueType.BVT_OnUIClicked || type == BoardValueType.BVT_ReturnPowerUp)
    {
      // UI clicks and explicit return requests share the same 0.1 s guard.
      if (_clickedPowerupTimer > 0.1f)
        ReturnPowerUp();
    }

  }

  public void OnLevelComplete(MatchBoard board)
  {

  }
}
