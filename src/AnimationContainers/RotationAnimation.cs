/*
 * Tweens local rotation by easing Euler angles from rotateFrom by change and rebuilding a
 * quaternion. With animationTime 2, MoveTo(1) sets the eased angle and returns true. MoveTo(3)
 * sets rotateFrom + change and MoveTo(-1) sets rotateFrom, and both return false.
 */
using UnityEngine;

namespace AnimationContainers
{
	public class RotationAnimation : AnimationContainer 
	{
		Vector3 change;
		Vector3 rotateFrom;
		

		public RotationAnimation(Transform transform, Vector3 rotateFrom, Vector3 rotateTo, float animationTime, Ease ease):
		base(transform, animationTime, ease) 
		{
			this.change = rotateTo - rotateFrom;
			this.rotateFrom = rotateFrom;
		}

		public override bool MoveTo(float elapsedTime)
		{
			if (elapsedTime <= animationTime && elapsedTime >= 0)
			{
				transform.localRotation = Quaternion.Euler(Equations.ChangeVector(elapsedTime, rotateFrom, change, animationTime, ease));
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
