using System;
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;
using UnityEngine.Events;

/// <summary>
/// Class handling console input.
/// </summary>
public class ConsoleInputHandler : MonoBehaviour
{
    /// <summary>
    /// The ConsoleEvent : public UnityEvent(Of String).
    /// </summary>
    [Serializable]
    public class ConsoleEvent : UnityEvent<String>
    {}

    /// <summary>
    /// This uses a concrete subclass because Unity's serializer cannot show a generic
    /// UnityEvent&lt;String&gt; field in the Inspector.
    /// </summary>
    public ConsoleEvent OnConsoleEvent;
}
