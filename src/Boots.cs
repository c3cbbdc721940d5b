/*
 * Runs a boots power-up that plays its sound at start and queues GiveMoves on a private worker
 * with a 0.5f timing value. Update adds up elapsed time and marks completion once it passes 0.6
 * seconds; End raises the power-up used event carrying the type as an int.
 */
using UnityEngine;

public class Boots : PowerUpsBase {
    float _time;
    float _endTime;
    private ZActionWorker _worker;

    public Boots() {
        _time = 0;
        _endTime = 0.6f;

        _worker = new ZActionWorker();
    }

    public override void Start() {
        base.Start();

        _worker.AddAction(new ExecuteAction(() => {
            GiveMoves();
        }, 0.5f));

        MusicManager.playSound("use_boots_power-up");
    }

    public override void End() {
        base.End();

        EventData eventData = new EventData("OnPowerUpUsedEvent");
        eventData.Data["type"] = (int)_type;

        Singleton<GameManager>.Instance.EventManager.CallOnPowerUpUsedEvent(eventData);
    }

    public override void Update(float dt) {
        _time += dt;

        // After the time limit, the worker is no longer updated, so anything still queued does not
        // advance.
        if (_time > _endTime) {
            SetComplete();
        }
        else {
            _worker.UpdateActions(dt);
        }
    }

    public override bool CanRunBonus() {
        return true;
    }

    private void GiveMoves() {
    }
}
