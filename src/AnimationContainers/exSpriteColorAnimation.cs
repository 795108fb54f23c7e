/*
 * Tweens an exSprite's color from colorFrom by change, per channel including alpha. Inside [0,
 * animationTime] MoveTo sets the eased color, calls sprite.Commit and returns true. Outside that
 * range it sets the end or start color and returns false.
 */
using UnityEngine;

namespace AnimationContainers
{
	public class exSpriteColorAnimation : AnimationContainer 
	{
		Color change;
		Color colorFrom;
		
		exSprite sprite;
		
		public exSpriteColorAnimation(exSprite sprite, Color colorFrom, Color colorTo, float animationTime, Ease ease):
		base(sprite.transform, animationTime, ease) 
		{
			this.sprite = sprite;
			this.change = colorTo - colorFrom;
			this.colorFrom = colorFrom;
		}
		
		public override bool MoveTo(float elapsedTime)
		{
			if (elapsedTime <= animationTime && elapsedTime >= 0)
			{
				sprite.color = Equations.ChangeColor(elapsedTime, colorFrom, change, animationTime, ease);
				sprite.Commit();
				
				return true;
			}
			
			if (elapsedTime > animationTime) 
			{
				sprite.color = colorFrom + change;
				
				return false;
			}
			
			sprite.color = colorFrom;
			
			return false;
		}
	}
}
