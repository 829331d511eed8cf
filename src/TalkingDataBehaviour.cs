using UnityEngine;

/// <summary>
/// Attach this script to any GameObject in first scene of you app, it init talking data
/// when app started.
/// </summary>
public class TalkingDataBehaviour : MonoBehaviour
{
    private const string appKey = "YOUR_TALKINGDATA_APP_KEY";

    /// <summary>
    /// Runs in Awake so the session opens before any Start in the first scene.
    /// </summary>
    private void Awake()
    {
        TalkingDataPlugin.SessionStarted(appKey, "GP");
    }

    void OnApplicationQuit()
    {
        TalkingDataPlugin.SessionStoped();
    }
}
