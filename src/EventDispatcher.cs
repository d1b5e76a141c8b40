using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Calls the listeners added for an event name, in the order they were added.
/// </summary>
public class EventDispatcher : MonoBehaviour {

	private Dictionary<string, List<Action>> listeners = new Dictionary<string, List<Action>>();

	public void addEventListener(string eventName, Action handler) {
		if(!listeners.ContainsKey(eventName)) {
			listeners.Add(eventName, new List<Action>());
		}
		listeners[eventName].Add(handler);
	}

	public void dispatch(string eventName) {
		if(!listeners.ContainsKey(eventName)) {
			return;
		}
		foreach(Action handler in listeners[eventName].ToArray()) {
			handler();
		}
	}
}
