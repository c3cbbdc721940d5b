/*
 * Does nothing for the given number of seconds, then completes; used to delay the actions queued
 * after it.
 */
public class WaitAction : ZAction
{
    private float _time;
    private float _duration;

    public WaitAction(float seconds)
    {
        _time = 0f;
        _duration = seconds;
    }

    public override void Update(float dt)
    {
        _time += dt;
        if (_time >= _duration)
        {
            SetComplete();
        }
    }
}
