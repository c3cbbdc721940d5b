/*
 * The statistic of one level session for the game's statistic server. StartLevelSession begins a
 * new session, SetSessionData keeps a field of it (a repeated key keeps the last value) and
 * PostSessionToServer sends the fields as a form post. The answer raises OnStatisticSendOk or,
 * when the post fails, logs it and raises OnStatisticSendFail.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ServerStatistic
{
    private const string SERVER_URL = "http://www.game-stats.example/rf_f2p_stat/postsession.php";
    private const float POLL_TIME = 0.1f;

    private readonly Dictionary<string, string> _sessionData = new Dictionary<string, string>();
    private string _sessionId = "";

    public void StartLevelSession()
    {
        _sessionData.Clear();
        _sessionId = Guid.NewGuid().ToString("N");
    }

    public void SetSessionData(string key, string value)
    {
        _sessionData[key] = value;
    }

    public void PostSessionToServer()
    {
        WWWForm form = new WWWForm();
        form.AddField("session", _sessionId);
        foreach (KeyValuePair<string, string> field in _sessionData)
            form.AddField(field.Key, field.Value);

        WaitForAnswer(new WWW(SERVER_URL, form));
    }

    /// <summary>
    /// Looks again every POLL_TIME seconds (also while the game is paused) until the post is done.
    /// </summary>
    private void WaitForAnswer(WWW post)
    {
        if (!post.isDone)
        {
            LeanTween.delayedCall(POLL_TIME, () => WaitForAnswer(post)).setIgnoreTimeScale(true);
            return;
        }

        EventManager events = Singleton<GameManager>.Instance.EventManager;
        if (string.IsNullOrEmpty(post.error))
        {
            events.CallOnStatisticSendOk(new EventData("OnStatisticSendOk"));
        }
        else
        {
            Debug.LogWarning("ServerStatistic: the session was not sent: " + post.error);
            events.CallOnStatisticSendFail(new EventData("OnStatisticSendFail"));
        }
        post.Dispose();
    }
}
