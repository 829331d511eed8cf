// Stand-in for the Reporter analytics SDK: each call prints one line; nothing goes over a network.
using System;

public static class Reporter
{
    public static void Init(string url, string appsFlyerKey, string trafficId, string channel, string buglyId, string appId, string encodeKey, string decodeKey, string extra)
    {
        Console.WriteLine($"reporter: Init({string.Join(", ", url, appsFlyerKey, trafficId, channel, buglyId, appId, encodeKey, decodeKey, extra)})");
    }
    public static void SetDebug(bool debug) => Console.WriteLine($"reporter: SetDebug({debug})");
    public static void SendRealActiveEvent() => Console.WriteLine("reporter: SendRealActiveEvent()");
    public static void SendEvent(string category, string action, string label, string value, string extra1, string extra2)
    {
        Console.WriteLine($"reporter: SendEvent({string.Join(", ", category, action, label, value, extra1, extra2)})");
    }
}
