/*
 * Re-raises the animation-ended event of the first child's BalckHoleEventsHandler as its own
 * Event_Animationended. The child's callback sets a flag and then calls SendEvent, which raises
 * the event only when that flag is set.
 */
using System;
using UnityEngine;

public class BlackHoleController : MonoBehaviour
{
	public EventHandler Event_Animationended; 
	
	public SpriteRenderer CircleRenderer;
	public SpriteRenderer ShadowRenderer;

	private bool _isBlackHole_AnimationEnded;

	// Use this for initialization
	void Start () 
	{
		// GetChild(0) throws if the object has no children, while a child without the component
		// just leaves the event unsubscribed.
		var eventsHandler = gameObject.transform.GetChild(0).GetComponent<BalckHoleEventsHandler>();
		if(eventsHandler != null)
		{
			eventsHandler.Event_AnimationEnded  += (s, e) =>
			{
                _isBlackHole_AnimationEnded = true;
                SendEvent();
			};
		}
	}

	private void SendEvent()
	{
		if(_isBlackHole_AnimationEnded )
			if (Event_Animationended != null)
			    Event_Animationended(this, new EventArgs());
	}
}
