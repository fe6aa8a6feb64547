// Stand-in for the Firebase Unity SDK (Firebase, Firebase.Analytics, Firebase.Messaging). Not the
// SDK; written for this project's scripts. Dependencies are always available; analytics calls are
// recorded (FirebaseAnalytics.Events / UserProperties); messaging events are raised only by a test or
// the host through the stand-in-only FirebaseMessaging.RaiseTokenReceived / RaiseMessageReceived.
// Records and subscribers are cleared on Engine.Reset.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableDisabled, UnavailableInvalid, UnavilableMissing, UnavailablePermission, UnavailableUpdaterequired, UnavailableUpdating, UnavailableOther }

    public sealed class FirebaseApp
    {
        public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        public Parameter(string parameterName, string parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, long parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, double parameterValue) { Name = parameterName; Value = parameterValue; }
        // Stand-in only.
        public string Name { get; }
        public object Value { get; }
        public override string ToString() => Name + "=" + Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture);
    }

    public static class FirebaseAnalytics
    {
        public const string EventSelectContent = "select_content";

        public class Event
        {
            public string name;
            public Dictionary<string, object> parameters;
            public override string ToString() => name + "(" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)) + ")";
        }

        // Stand-in only: the events logged, in order, and the user properties set.
        public static readonly List<Event> Events = new List<Event>();
        public static readonly Dictionary<string, string> UserProperties = new Dictionary<string, string>();
        static FirebaseAnalytics() { Engine.OnReset += () => { Events.Clear(); UserProperties.Clear(); }; }

        public static void LogEvent(string name) => LogEvent(name, new Parameter[0]);
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            var d = new Dictionary<string, object>();
            foreach (Parameter p in parameters ?? new Parameter[0]) d[p.Name] = p.Value;
            Events.Add(new Event { name = name, parameters = d });
        }

        public static void SetUserProperty(string name, string property) => UserProperties[name] = property;
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessage
    {
        public string From { get; set; }
        public string MessageId { get; set; }
        public IDictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
    }

    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public TokenReceivedEventArgs(string token) { Token = token; }
        public string Token { get; }
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(FirebaseMessage msg) { Message = msg; }
        public FirebaseMessage Message { get; }
    }

    public static class FirebaseMessaging
    {
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
        static FirebaseMessaging() { Engine.OnReset += () => { TokenReceived = null; MessageReceived = null; }; }

        // Stand-in only: raise the events as the SDK would (synchronously, on the caller's thread).
        public static void RaiseTokenReceived(string token) => TokenReceived?.Invoke(null, new TokenReceivedEventArgs(token));
        public static void RaiseMessageReceived(FirebaseMessage message) => MessageReceived?.Invoke(null, new MessageReceivedEventArgs(message));
    }
}
