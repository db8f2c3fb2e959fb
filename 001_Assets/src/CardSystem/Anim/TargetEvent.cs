/*
 * A serializable UnityEvent with a GameObject argument, shown in the inspector.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class TargetEvent : UnityEvent<GameObject>
{
}
