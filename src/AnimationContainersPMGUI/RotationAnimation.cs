/*
 * Rotation tween for the PMGUI containers. EquationsPMGUI eases the Euler angles from rotateFrom
 * by change, and Quaternion.Euler turns the result into localRotation. Outside [0, animationTime],
 * MoveTo sets the end or start angles and returns false.
 */
using UnityEngine;

namespace AnimationContainersPMGUI
{
	public class RotationAnimation : AnimationContainerPMGUI 
	{
		Vector3 change;
		Vector3 rotateFrom;
		
		
		public RotationAnimation(Transform transform, Vector3 rotateFrom, Vector3 rotateTo, float animationTime, EasePMGUI ease):
		base(transform, animationTime, ease) 
		{
			this.change = rotateTo - rotateFrom;
			this.rotateFrom = rotateFrom;
		}
		
		public override bool MoveTo(float elapsedTime)
		{
			if (elapsedTime <= animationTime && elapsedTime >= 0)
			{
				transform.localRotation = Quaternion.Euler(EquationsPMGUI.ChangeVector(elapsedTime, rotateFrom, change, animationTime, ease));
				return true;
			}
			
			if (elapsedTime > animationTime)
			{
				transform.localRotation = Quaternion.Euler(rotateFrom + change);
				return false;
			}
			
			transform.localRotation = Quaternion.Euler(rotateFrom);
			
			return false;
		}
	}
}
