// Stand-in for TalkingData's analytics plugin: each call prints one line; nothing goes over a network.
using System;
using System.Collections.Generic;
using System.Linq;

public static class TalkingDataPlugin
{
    public static void SessionStarted(string appKey, string channelId) => Console.WriteLine($"talkingdata: SessionStarted({appKey}, {channelId})");
    public static void SessionStoped() => Console.WriteLine("talkingdata: SessionStoped()");
    public static void TrackEvent(string eventId) => Console.WriteLine($"talkingdata: TrackEvent({eventId})");
    public static void TrackEventWithParameters(string eventId, string label, Dictionary<string, object> parameters)
    {
        Console.WriteLine($"talkingdata: TrackEventWithParameters({eventId}, {label}, {string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value))})");
    }
}
