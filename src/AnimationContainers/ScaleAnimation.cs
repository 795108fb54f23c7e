/*
 * Tweens local scale from scaleFrom by change, which is scaleTo minus scaleFrom. Inside [0,
 * animationTime] MoveTo eases and returns true. Outside that range it sets the end scale, or the
 * start scale for negative time, and returns false, which ends MoveNext loops.
 */
using UnityEngine;

namespace AnimationContainers
{
	public class ScaleAnimation : AnimationContainer 
	{

		Vector3 change;	
		Vector3 scaleFrom;

		public ScaleAnimation(Transform transform, Vector3 scaleFrom, Vector3 scaleTo, float animationTime, Ease ease):
		base(transform, animationTime, ease) 
		{
			this.change = scaleTo - scaleFrom;
			this.scaleFrom = scaleFrom;
		}

		public override bool MoveTo(float elapsedTime)
		{
			if (elapsedTime <= animationTime && elapsedTime >= 0)
			{
				transform.localScale = Equations.ChangeVector(elapsedTime, scaleFrom, change, animationTime, ease);				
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
