/*
 * Speeds up board movement as a wind power-up lasting 15 seconds. Start adds Wind to the game
 * board's activePowerUps, queues WindUp to multiply BoardMoveAdditionalSpeed by 1.4 after 0.5
 * seconds, and raises a wind-use event. Update completes the power-up after 15 seconds, and End
 * resets the speed and removes the entry.
 */
using UnityEngine;

public class Wind : PowerUpsBase
{
    float _time;
    float _endTime;

    ZActionWorker _worker;

    public Wind()
    {
        _time = 0;
        _endTime = 15;
        _worker = new ZActionWorker();
    }

    public override void Start()
    {
        base.Start();

        // The board is reached through the MatchManager on the object of the first
        // MatchCameraZoomer found; End removes the entry by the same path.
        Object.FindObjectOfType<MatchCameraZoomer>().gameObject.GetComponent<MatchManager>().GetGameBoard().activePowerUps.Add(GameData.PowerUpType.Wind);

        _worker.AddAction(new ExecuteAction(() =>
        {
            WindUp();

        }, 0.5f));

        var eData = new EventData("OnWindPowerupUseEvent");
        eData.Data["UsePowerUpEffect"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnWindPowerupUseEvent(eData);
    }

    public override void End()
    {
        base.End();

        // WindEnd sets the speed to 1 rather than dividing by 1.4, so it ends at 1 even if WindUp
        // never ran.
        WindEnd();

        Object.FindObjectOfType<MatchCameraZoomer>().gameObject.GetComponent<MatchManager>().GetGameBoard().activePowerUps.Remove(GameData.PowerUpType.Wind);

        var eData = new EventData("OnPowerUpUsedEvent");
        eData.Data["type"] = (int)_type;
        Singleton<GameManager>.Instance.EventManager.CallOnPowerUpUsedEvent(eData);
    }

    public override void Update(float dt)
    {
        _time += dt;

        if (_time > _endTime)
        {
            SetComplete();
            return;
        }

        // Before the time limit, the worker runs the delayed WindUp action.
        _worker.UpdateActions(dt);
    }

    public override bool CanRunBonus()
    {
        return true;
    }

    void WindUp()
    {
        Singleton<GameManager>.Instance.Player.MatchBoardData.BoardMoveAdditionalSpeed *= 1.4f;
    }

    void WindEnd()
    {
        Singleton<GameManager>.Instance.Player.MatchBoardData.BoardMoveAdditionalSpeed = 1;
    }
}
