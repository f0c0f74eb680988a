/*
 * Holds a list of cosplay ids and a change event. NotifyChangeEvent raises that event with the
 * given id, does nothing when no handler is subscribed, and never touches the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class PlayerCosplay {

	public List<int> CosplayList = new List<int>();

	public PlayerCosplay() {
	}

	public event DelegateChangeCosplay ChangeEvent;
	public void NotifyChangeEvent(int inId) {
		if(ChangeEvent != null) {
			ChangeEvent.Invoke(inId);
		}
	}
	public delegate void DelegateChangeCosplay(int characterId);
}
