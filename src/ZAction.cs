/*
 * One timed step of the board (a chip falling, a cell being taken, a delay...), run by a
 * ZActionWorker. The worker calls Start once when the action is added, Update each tick until the
 * action calls SetComplete (from inside or from outside), then End once. Actions queued with
 * AddAction follow this one: they are added to the same worker when it completes.
 */
using System.Collections.Generic;

public class ZAction
{
    private bool _started;
    private bool _complete;
    private bool _ended;
    private List<ZAction> _next;

    public virtual void Start()
    {
    }

    public virtual void Update(float dt)
    {
    }

    public virtual void End()
    {
    }

    /// <summary>
    /// Cuts the action short; it then ends as if it had run to its end.
    /// </summary>
    public virtual void Break()
    {
        SetComplete();
    }

    public void SetComplete()
    {
        _complete = true;
    }

    public bool IsComplete()
    {
        return _complete;
    }

    /// <summary>
    /// Queues next to start when this action completes, and returns it, so calls chain:
    /// a.AddAction(b).AddAction(c) runs a, then b, then c. Several actions queued on one action
    /// start together.
    /// </summary>
    public ZAction AddAction(ZAction next)
    {
        if (_next == null)
        {
            _next = new List<ZAction>();
        }
        _next.Add(next);
        return next;
    }

    /// <summary>
    /// The power-up this action is, or None for a board action.
    /// </summary>
    public GameData.PowerUpType GetPowerUpType()
    {
        PowerUpsBase powerUp = this as PowerUpsBase;
        return powerUp != null ? powerUp.GetPowerUpType() : GameData.PowerUpType.None;
    }

    internal bool Started
    {
        get { return _started; }
    }

    internal void Begin()
    {
        if (_started)
        {
            return;
        }
        _started = true;
        Start();
    }

    /// <summary>
    /// Runs End once (only for a started action) and hands back the actions queued after this one.
    /// </summary>
    internal List<ZAction> Finish()
    {
        if (_started && !_ended)
        {
            _ended = true;
            End();
        }
        List<ZAction> next = _next;
        _next = null;
        return next;
    }
}
