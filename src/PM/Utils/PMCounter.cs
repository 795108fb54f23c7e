using System;
using UnityEngine;

namespace PM.Utils
{
	/// <summary>
	/// An on-screen read-out: while shown, its text is drawn in OnGUI in a box at one of six screen positions,
	/// counterWidthRatio of the screen wide and displayLinesCount lines high. The box follows screen size changes.
	/// </summary>
	public abstract class PMCounter : MonoBehaviour
	{
		public enum DisplayPositionEnum
		{
			TopLeft,
			TopCenter,
			TopRight,
			BottomLeft,
			BottomCenter,
			BottomRight
		}

		const float LineHeightRatio = 0.03f;

		public bool show;
		protected string displayString = string.Empty;
		protected int displayLinesCount = 1;
		protected DisplayPositionEnum displayPosition = DisplayPositionEnum.TopLeft;
		protected float counterWidthRatio = 0.2f;
		protected Rect counterRect;
		int screenWidth, screenHeight;

		public bool IsInitialized { get; private set; }

		protected virtual void Initialize()
		{
			IsInitialized = true;
		}

		protected virtual void Update()
		{
			if (show && IsScreenSizeChanged())
			{
				RecalculateScreen();
			}
		}

		void OnGUI()
		{
			if (show)
			{
				GUI.Box(counterRect, displayString);
			}
		}

		public abstract void Reset();

		protected abstract void UpdateParameters();

		public void Show()
		{
			show = true;
		}

		public void Hide()
		{
			show = false;
		}

		public bool IsScreenSizeChanged()
		{
			return screenWidth != Screen.width || screenHeight != Screen.height;
		}

		public void RecalculateScreen()
		{
			RecalculateCounterPosition();
		}

		public void RecalculateCounterPosition()
		{
			screenWidth = Screen.width;
			screenHeight = Screen.height;
			float width = screenWidth * counterWidthRatio;
			float height = screenHeight * LineHeightRatio * displayLinesCount;
			int column = (int)displayPosition % 3;
			float x = column == 0 ? 0f : column == 1 ? (screenWidth - width) / 2f : screenWidth - width;
			float y = displayPosition < DisplayPositionEnum.BottomLeft ? 0f : screenHeight - height;
			counterRect = new Rect(x, y, width, height);
		}

		/// <summary>
		/// Takes the position named by the remote parameter, if it names one.
		/// </summary>
		public DisplayPositionEnum GetDisplayPosition(string remoteKey)
		{
			DisplayPositionEnum position;
			if (Enum.TryParse(PluginManager.GetRemoteParameter(remoteKey), true, out position))
			{
				displayPosition = position;
			}
			return displayPosition;
		}
	}
}
