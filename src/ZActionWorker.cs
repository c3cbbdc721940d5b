/*
 * Runs ZActions: those added with AddParalelAction run side by side, those added with AddAction one
 * after another. An action starts as soon as it is added (a queued one when its turn comes), is
 * updated by UpdateActions until it completes, then ends and passes on the actions queued after
 * it. Actions may add others while they run; those are updated from the next call on.
 */
using System.Collections.Generic;

public class ZActionWorker
{
    private readonly List<ZAction> _actions = new List<ZAction>();
    private readonly List<ZAction> _queue = new List<ZAction>();

    public ZAction AddParalelAction(ZAction action)
    {
        _actions.Add(action);
        action.Begin();
        return action;
    }

    public void AddAction(ZAction action)
    {
        _queue.Add(action);
        if (_queue.Count == 1)
        {
            action.Begin();
        }
    }

    /// <summary>
    /// The actions running or waiting: the parallel ones, then the queue.
    /// </summary>
    public List<ZAction> GetAAction()
    {
        List<ZAction> all = new List<ZAction>(_actions);
        all.AddRange(_queue);
        return all;
    }

    public void UpdateActions(float dt)
    {
        if (_actions.Count > 0)
        {
            List<ZAction> running = new List<ZAction>(_actions);
            foreach (ZAction action in running)
            {
                if (!_actions.Contains(action))
                {
                    continue;
                }
                if (!action.IsComplete())
                {
                    action.Update(dt);
                }
                if (action.IsComplete() && _actions.Remove(action))
                {
                    StartNext(action.Finish());
                }
            }
        }

        if (_queue.Count > 0)
        {
            ZAction head = _queue[0];
            if (!head.IsComplete())
            {
                head.Update(dt);
            }
            if (head.IsComplete() && _queue.Count > 0 && _queue[0] == head)
            {
                _queue.RemoveAt(0);
                StartNext(head.Finish());
                if (_queue.Count > 0)
                {
                    _queue[0].Begin();
                }
            }
        }
    }

    /// <summary>
    /// Drops every action. Those already started are ended first, so what their Start raised (such
    /// as FallCellAction.FallCount) is lowered again.
    /// </summary>
    public void ResetActions()
    {
        List<ZAction> all = GetAAction();
        _actions.Clear();
        _queue.Clear();
        foreach (ZAction action in all)
        {
            action.Finish();
        }
        _actions.Clear();
        _queue.Clear();
    }

    private void StartNext(List<ZAction> next)
    {
        if (next == null)
        {
            return;
        }
        foreach (ZAction action in next)
        {
            AddParalelAction(action);
        }
    }
}
