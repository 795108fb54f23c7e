using UnityEngine;

namespace PortCustoms
{
	/// <summary>The forklift button: each press lifts the crate, or lowers it once lifted.</summary>
	public class StartForkliftCommand : ButtonCommand
	{
		public ForkliftController forklift;

		protected override void HandlePressed(Button button)
		{
			base.HandlePressed(button);
			if (!forklift.isAnimating)
			{
				forklift.StartForklift();
			}
		}
	}
}
