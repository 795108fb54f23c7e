/*
 * Position tween for the PMGUI containers, computed with EquationsPMGUI and an EasePMGUI. MoveTo
 * eases inside [0, animationTime] and returns true. Beyond the end it sets moveFrom + change,
 * below zero it sets moveFrom, and in both cases it returns false.
 */
using UnityEngine;

namespace AnimationContainersPMGUI
{
	public class MoveAnimation : AnimationContainerPMGUI 
	{
		Vector3 change;
		Vector3 moveFrom;
		
		public MoveAnimation(Transform transform, Vector3 moveFrom, Vector3 moveTo, float animationTime, EasePMGUI ease):
		base(transform, animationTime, ease) 
		{
			this.change = moveTo - moveFrom;
			this.moveFrom = moveFrom;
		}
		
		public override bool MoveTo(float elapsedTime)
		{
			if (elapsedTime <= animationTime && elapsedTime >= 0)
			{
				transform.localPosition = EquationsPMGUI.ChangeVector(elapsedTime, moveFrom, change, animationTime, ease);
				return true;
			}
			
			if (elapsedTime > animationTime) 
			{
				transform.localPosition = moveFrom + change;
				return false;
			}
			
			transform.localPosition = moveFrom;
			
			return false;
		}
	}
}
