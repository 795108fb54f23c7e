/*
 * Tweens a transform's local position from moveFrom by change, where change is moveTo minus
 * moveFrom. MoveTo eases inside [0, animationTime] and returns true. Past the end it sets moveFrom
 * + change, before zero it sets moveFrom, and in both cases it returns false.
 */
using UnityEngine;

namespace AnimationContainers
{
	public class MoveAnimation : AnimationContainer 
	{
		Vector3 change;
		Vector3 moveFrom;

		public MoveAnimation(Transform transform, Vector3 moveFrom, Vector3 moveTo, float animationTime, Ease ease):
		base(transform, animationTime, ease) 
		{
			this.change = moveTo - moveFrom;
			this.moveFrom = moveFrom;
		}

		public override bool MoveTo(float elapsedTime)
		{
			if (elapsedTime <= animationTime && elapsedTime >= 0)
			{
				transform.localPosition = Equations.ChangeVector(elapsedTime, moveFrom, change, animationTime, ease);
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
