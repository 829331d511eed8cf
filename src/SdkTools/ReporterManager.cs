/*
 * Wraps the analytics SDKs behind a lazily created singleton. InitReporter configures Reporter
 * with fixed keys and sends the activation event. TrackEvent forwards each event to Reporter and
 * to a Facebook method on the Android activity, and Category, set to the product name, tags every
 * Reporter event.
 */
using System;
using System.Collections.Generic;

namespace SdkTools
{
    public class ReporterManager
    {
        private const string reporterUrl = "http://stats.reporter.example";
        private const string appFlyerKey = "YOUR_APPSFLYER_DEV_KEY";
        private const string channel = "gp";
        private const string appId = "YOUR_APP_ID";
        private const string encodeKey = "YOUR_ENCODE_KEY";
        private const string decodeKey = "YOUR_DECODE_KEY";

        private static ReporterManager m_Instance;
        private readonly string trafficId = string.Empty;
        private readonly string buglyId = string.Empty;
        public readonly string Category = string.Empty;

        public ReporterManager()
        {
            Category = UnityEngine.Application.productName;
            trafficId = "1026";
            buglyId = "YOUR_BUGLY_APP_ID";
        }

     
        public static ReporterManager Instance
        {
            get
            {
                // Created on first access, so the product name is read at that moment.
                if (m_Instance == null)
                {
                    m_Instance = new ReporterManager();
                }

                return m_Instance;
            }
        }

   
        public void InitReporter()
        {
            Reporter.Init(reporterUrl,  appFlyerKey,  trafficId,
                channel,  buglyId,  appId,  encodeKey,  decodeKey,  string.Empty);

            Reporter.SetDebug(false);
            Reporter.SendRealActiveEvent();
        }

    
        public void TrackEvent(string eventId, string label = "", string value = "")
        {
            // Reporter gets the event first; the Facebook call and the log follow for every event.
            Reporter.SendEvent(Category, eventId, label, value, string.Empty, string.Empty);
            TrackFaceBookEvent(eventId, label, value);
            Log("track-->" + eventId);
        }

        /// <summary>
        /// Value wins: when it is set, the label is dropped and eventId plus value are sent. With
        /// neither set, only eventId is sent; with just a label, eventId, the label and an empty
        /// value are sent.
        /// </summary>
        private void TrackFaceBookEvent(string eventId, string label = "", string value = "")
        {
            if (!string.IsNullOrEmpty(value))
            {
                ToAndroidJavaClass.Instance.CallJavaFunction("TrackFaceBookEvent", eventId, value);
            }
            else if (string.IsNullOrEmpty(label) && string.IsNullOrEmpty(value))
            {
                ToAndroidJavaClass.Instance.CallJavaFunction("TrackFaceBookEvent", eventId);
            }
            else if (!string.IsNullOrEmpty(label))
            {
                ToAndroidJavaClass.Instance.CallJavaFunction("TrackFaceBookEvent", eventId, label, value);
            }
        }

        /// <summary>
        /// A non-empty value is sent as a one-entry dictionary keyed by eventId; otherwise a plain
        /// event is sent and the label is ignored.
        /// </summary>
        private void TrackThirdPartyEvent(string eventId, string label = "", string value = "")
        {
            if (!string.IsNullOrEmpty(value))
            {
                var data = new Dictionary<string,object>();
                data.Add(eventId, value);
                TalkingDataPlugin.TrackEventWithParameters(eventId, label, data);
            }
            else
            {
                TalkingDataPlugin.TrackEvent(eventId);
            }
        }

        private void Log(string msg)
        {
        }

    }
}
