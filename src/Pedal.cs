/*
 * Turns touches on the ObserverCollider into a pedal value. Touch down sets the target to 1, and
 * Update eases an animation value toward that target in real time while squashing the sprite's
 * height. Touch up, end of move and cancel all snap the value, the animation and the scale back to
 * rest.
 */
using UnityEngine;

public class Pedal : InputControll 
{
	private exSprite model;
	private ObserverCollider collider;
	
	private float targetValue;
	private Vector2 targetScale;
	private Vector2 startScale;
	private float animationValue;
	
	private float lastTime;
	
	private float animationScale = 0.7f;
	private float increaseSpeed = 2;
	
	private void Start () 
	{
		this.model = GetComponentInChildren<exSprite>();
		this.collider = GetComponent<ObserverCollider>();
		this.collider.TouchDown += HandleColliderTouchDown;
		this.collider.TouchUp += HandleColliderTouchUp;
		this.collider.EndMove += HandleColliderTouchUp;
		this.collider.TouchCancel += HandleColliderTouchUp;
		
		this.startScale = this.model.scale;
		this.lastTime = Time.realtimeSinceStartup;
	}
	
	public void HandleColliderTouchUp (ObserverTouch touch)
	{
		this.targetValue = 0f;
		this.animationValue = 0f;
		this.Value = 0f;
		
		this.model.scale = this.startScale;	//skip animation
	}
	
	public void HandleColliderTouchDown (ObserverTouch touch)
	{
		this.targetScale = this.startScale;
		this.targetValue = 1f;
	}
	
	void Update()
	{
		if (Mathf.Abs(this.animationValue - this.targetValue) > 0.02f)
		{
			// The Lerp factor is the real seconds since the last frame times increaseSpeed, so at
			// 2 a 0.1 s frame covers 20% of the remaining gap; updates stop once within 0.02 of
			// the target.
			this.animationValue = Mathf.Lerp(this.animationValue, this.targetValue, (Time.realtimeSinceStartup - this.lastTime) * this.increaseSpeed);
			// The height factor goes from 1 at value 0 to animationScale at value 1; at 0.5 it is
			// 0.5*0.3+0.7 = 0.85.
			this.targetScale.y = this.startScale.y * ((1 - this.animationValue) * (1 - this.animationScale) + this.animationScale);
			this.model.scale = this.targetScale;
		}
		
		if (this.Value != this.animationValue)
		{
			this.Value = this.targetValue;
		}
		
		this.lastTime = Time.realtimeSinceStartup;
	}
}
