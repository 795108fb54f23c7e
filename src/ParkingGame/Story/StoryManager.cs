using System;
using UnityEngine;

namespace ParkingGame.Story
{
	/// <summary>A story level's dialogs: it tells when one starts and when it has finished.</summary>
	public class StoryManager : MonoBehaviour
	{
		public static StoryManager Instance { get; private set; }

		public event Action DialogStarted;
		public event Action DialogFinished;

		void Awake()
		{
			Instance = this;
		}

		public void OnDialogStarted()
		{
			if (DialogStarted != null)
			{
				DialogStarted();
			}
		}

		public void OnDialogFinished()
		{
			if (DialogFinished != null)
			{
				DialogFinished();
			}
		}
	}
}
