/*
 * Sends named game events, with optional parameters, to both the Facebook app events API and Unity
 * Analytics custom events. LogEvent is the single path: LogDialogOpen only adds a prefix to the
 * name, and an event without parameters goes to Unity with a placeholder dictionary. When
 * DebugEventLog is on, DebugPrint formats the event into a shared builder, and calls to it exist
 * only in builds that define LANSALIX_DEVELOPMENT.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Facebook.Unity;

namespace LansaLix.Analytics
{
    public class Analytics
    {
        public bool DebugEventLog { get; set; }

        /// <summary>
        /// Reused for each debug line and cleared at the start of DebugPrint.
        /// </summary>
        private StringBuilder _debugStringBuilder = new StringBuilder(512);

        public void StartSession()
        {
        }

        public void EndSession()
        {
        }

        // The dummy data prevents Unity Analytics from crashing when passed null
        private readonly Dictionary<string, object> _dummyEventData = new Dictionary<string, object>() { { "dummy", 1} };


        public void LogEvent(string eventName)
        {
            if (DebugEventLog)
            {
                DebugPrint(eventName, null);  
            }

            // Facebook gets no parameters here, while Unity gets the placeholder dictionary.
            FB.LogAppEvent(eventName);
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, _dummyEventData);
        }

        public void LogEvent(string eventName, Dictionary<string, object> parameters)
        {
            if (DebugEventLog)
            {
                DebugPrint(eventName, parameters);
            }

            // Passes null for the value-to-sum argument, so only the name and the parameters are
            // sent.
            FB.LogAppEvent(eventName, null, parameters);
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, parameters);
        }


        public void LogDialogOpen(string dialogName)
        {
            // For example, a dialog named Shop is logged as UI_Open_Shop.
            LogEvent("UI_Open_" + dialogName);
        }

        public void SetUserId(string userId)
        {
        }

        /// <summary>
        /// Because of Conditional, calls to this method and the evaluation of their arguments are
        /// removed from builds without LANSALIX_DEVELOPMENT.
        /// </summary>
        [Conditional("LANSALIX_DEVELOPMENT")]
        private void DebugPrint(string eventName, Dictionary<string, object> parameters)
        {
            // Removing the whole length empties the builder while keeping its buffer for the next
            // event.
            _debugStringBuilder.Remove(0, _debugStringBuilder.Length);
            _debugStringBuilder.Append("[Analytics] - ");
            _debugStringBuilder.Append(eventName);

            if (parameters != null)
            {
                _debugStringBuilder.Append(" - ");

                foreach (KeyValuePair<string, object> parameter in parameters)
                {
                    _debugStringBuilder.Append(parameter.Key);
                    _debugStringBuilder.Append(" : ");
                    _debugStringBuilder.Append(parameter.Value.ToString());
                    _debugStringBuilder.Append(" ");
                }
            }
        }
    }
}
