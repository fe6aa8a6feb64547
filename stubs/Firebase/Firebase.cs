// Stand-in for the Firebase Unity SDK (Firebase, Firebase.Analytics, Firebase.Messaging). Not the
// SDK; written for this project's scripts. Dependencies are always available; analytics calls are
// recorded (FirebaseAnalytics.Events / UserProperties); messaging events are raised only by a test or
// the host through the stand-in-only FirebaseMessaging.RaiseTokenReceived / RaiseMessageReceived.
// Records and subscribers are cleared on Engine.Reset.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available }

    public sealed class FirebaseApp
    {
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
    }

    public static class FirebaseAnalytics
    {
        public const string EventSelectContent = "select_content";

        public class Event
        {
            public string name;
            public Dictionary<string, object> parameters;
        }

        // Stand-in only: the events logged, in order, and the user properties set.
        public static readonly List<Event> Events = new List<Event>();
        public static readonly Dictionary<string, string> UserProperties = new Dictionary<string, string>();
        static FirebaseAnalytics() { Engine.OnReset += () => { Events.Clear(); UserProperties.Clear(); }; }

        public static void LogEvent(string name, Parameter[] parameters)
        {
            var d = new Dictionary<string, object>();
            foreach (Parameter p in parameters) d[p.Name] = p.Value;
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
