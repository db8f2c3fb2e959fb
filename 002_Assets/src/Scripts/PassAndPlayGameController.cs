/*
 * Save-game controller that exposes an inspector-assignable UnityEvent, PostEndTurnEvents.
 */
using UnityEngine;
using UnityEngine.Events;

public class PassAndPlayGameController : SaveGameController {

    public UnityEvent PostEndTurnEvents;
}
