/*
 * Scale tween for the PMGUI containers using EquationsPMGUI. For animationTime 1, MoveTo(0.5)
 * writes the eased scale and returns true. MoveTo(1.2) writes scaleFrom + change and MoveTo(-0.1)
 * writes scaleFrom, and each returns false.
 */
using UnityEngine;

namespace AnimationContainersPMGUI
{
	public class ScaleAnimation : AnimationContainerPMGUI 
	{

		Vector3 change;	
		Vector3 scaleFrom;

		public ScaleAnimation(Transform transform, Vector3 scaleFrom, Vector3 scaleTo, float animationTime, EasePMGUI ease):
		base(transform, animationTime, ease) 
		{
			this.change = scaleTo - scaleFrom;
			this.scaleFrom = scaleFrom;
		}
		
		public override bool MoveTo(float elapsedTime)
		{
			if (elapsedTime <= animationTime && elapsedTime >= 0)
			{
				transform.localScale = EquationsPMGUI.ChangeVector(elapsedTime, scaleFrom, change, animationTime, ease);				
				return true;
			}
			
			if (elapsedTime > animationTime) 
			{
				transform.localScale = scaleFrom + change;
				return false;
			}
			
			transform.localScale = scaleFrom;
			
			return false;
		}
	}
}
