/*
 * Runs a callback once after a delay in seconds (on the next tick when the delay is 0), then
 * completes.
 */
public class ExecuteAction : ZAction
{
    private System.Action _action;
    private float _delay;
    private float _time;

    public ExecuteAction(System.Action action, float delay = 0f)
    {
        _action = action;
        _delay = delay;
        _time = 0f;
    }

    public override void Update(float dt)
    {
        _time += dt;
        if (_time >= _delay)
        {
            // Completed first, so a callback that throws is not run again on the next tick.
            SetComplete();
            if (_action != null)
            {
                _action();
            }
        }
    }
}
