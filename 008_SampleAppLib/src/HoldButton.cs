/*
 * Fires whenHeld once a pointer has stayed down longer than holdDelay seconds. Both release and
 * firing reset the timer, so a continued hold does not fire again until the pointer is pressed
 * anew.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class HoldButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

	private bool held = false;
	private float heldTime = 0f;
	public float holdDelay = 2f;
	public UnityEvent whenHeld;

	public void OnPointerDown( PointerEventData eventData ) 
	{
		held = true;
	}
	
	public void OnPointerUp( PointerEventData eventData ) 
	{
		held = false;
	}
	
	void Update () {

		if( held ) heldTime += Time.deltaTime;
		else heldTime = 0;

		if( heldTime > holdDelay ) {
			whenHeld.Invoke();
			held = false;
			heldTime = 0;
		}
	}
}
