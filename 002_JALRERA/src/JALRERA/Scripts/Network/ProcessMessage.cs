/*
 * Holds progress text, a completion percentage and an integer key. DebugLog formats them as "key:
 * message ~ percent", so key 3, "Loading", 0.5 gives "3: Loading ~ 0.5", logs the line and returns
 * it.
 */
using UnityEngine;

namespace JALRERA.Scripts.Network
{
    public struct ProcessMessage
    {
        public string Message;
        public float ProcessPercent;
        public int MessageKey;

        public ProcessMessage(string message, float processPercent = 0f, int messageKey = 0)
        {
            Message = message;
            MessageKey = messageKey;
            ProcessPercent = processPercent;
        }

        public string DebugLog()
        {
            var log = string.Format("{0}: {1} ~ {2}", MessageKey, Message, ProcessPercent);
            Debug.Log(log);
            return log;
        }
    }
}
