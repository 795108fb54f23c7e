/*
 * Tweens the top and bottom colors of an exSpriteFont together. Each color is eased from its own
 * start by its own change, using the same time and ease. MoveTo returns true inside [0,
 * animationTime]. After the end it sets both end colors, before zero both start colors, and in
 * both cases it returns false.
 */
using UnityEngine;

namespace AnimationContainers
{
	public class exFontColorAnimation : AnimationContainer 
	{
		Color changeTop;
		Color changeBot;
		
		Color colorFromTop;
		Color colorFromBot;
		
		exSpriteFont spriteFont;


		/// <summary>
		/// The base receives the font's transform, while MoveTo here writes only colors.
		/// </summary>
		public exFontColorAnimation(exSpriteFont spriteFont, Color colorFromTop, Color colorFromBot, Color colorToTop, Color colorToBot, float animationTime, Ease ease):
		base(spriteFont.transform, animationTime, ease) 
		{
			this.spriteFont = spriteFont;
			this.changeTop = colorToTop - colorFromTop;
			this.changeBot = colorToBot - colorFromBot;
			
			this.colorFromTop = colorFromTop;
			this.colorFromBot = colorFromBot;
		}

		public override bool MoveTo(float elapsedTime)
		{
			if (elapsedTime <= animationTime && elapsedTime >= 0)
			{
				spriteFont.topColor = Equations.ChangeColor(elapsedTime, colorFromTop, changeTop, animationTime, ease);
				spriteFont.botColor = Equations.ChangeColor(elapsedTime, colorFromBot, changeBot, animationTime, ease);
				
				return true;
			}
			
			if (elapsedTime > animationTime) 
			{
				spriteFont.topColor = colorFromTop + changeTop;
				spriteFont.botColor = colorFromBot + changeBot;
				
				return false;
			}
			
			spriteFont.topColor = colorFromTop;
			spriteFont.botColor = colorFromBot;

			return false;
		}
	}
}
