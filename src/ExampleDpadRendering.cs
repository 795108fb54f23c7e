/*
 * Each frame mirrors a DynamicDpad's touch state onto two optional objects: while touched, the pad
 * and knob move to their world positions and are shown; otherwise both are hidden.
 */
using UnityEngine;

public class ExampleDpadRendering : MonoBehaviour
{
	public DynamicDpad dynamicDpad;
	
	public GameObject dpad;
	
	public GameObject dpadKnob;

	void Update ()
	{
		if (this.dynamicDpad != null) 
		{
			if (dynamicDpad.HasTouch) 
			{		
			
				if (this.dpad != null) 
				{
					// The object's current z is passed so its depth stays unchanged.
					this.dpad.transform.position = this.dynamicDpad.GetWorld(this.dpad.transform.position.z);
				
					// SetActive is called only when the state actually differs.
					if (this.dpad.gameObject.activeInHierarchy != this.dynamicDpad.HasTouch) 
					{
						this.dpad.SetActive(this.dynamicDpad.HasTouch);
					}
				}
				
				if (this.dpadKnob != null) 
				{
					this.dpadKnob.transform.position = this.dynamicDpad.GetKnobWorld(this.dpadKnob.transform.position.z);
				
					if (this.dpadKnob.gameObject.activeInHierarchy != this.dynamicDpad.HasTouch) 
					{
						this.dpadKnob.SetActive(this.dynamicDpad.HasTouch);
					}
				}
			} else {
				if (this.dpad != null) 
				{	
					// HasTouch is false in this branch, so this only deactivates.
					if (this.dpad.gameObject.activeInHierarchy != this.dynamicDpad.HasTouch) 
					{
						this.dpad.SetActive(this.dynamicDpad.HasTouch);
					}
				}	
				
				if (this.dpadKnob != null) 
				{	
					if (this.dpadKnob.gameObject.activeInHierarchy != this.dynamicDpad.HasTouch) 
					{
						this.dpadKnob.SetActive(this.dynamicDpad.HasTouch);
					}
				}	
			}
		}
	}
}
