// Stand-in for TNet's TNObject and RFC attribute: messages to this player run the [RFC] here, to others are printed as sent.
using System;
using UnityEngine;

namespace TNet
{
    [AttributeUsage(AttributeTargets.Method)]
    public class RFC : Attribute { }

    public class TNObject : MonoBehaviour
    {
        public void Send(string rfcName, string targetPlayerName, params object[] args)
        {
            if (targetPlayerName == TNManager.playerName) TNManager.RunRFC(this, rfcName, args);
            else Debug.Log("TNet send " + rfcName + " to " + targetPlayerName + ": " + string.Join(", ", args));
        }
    }
}
