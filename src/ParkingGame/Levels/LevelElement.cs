using System.Collections.Generic;
using UnityEngine;

namespace ParkingGame.Levels
{
	/// <summary>
	/// A level object whose settings come from the level's data, found by the object's name.
	/// </summary>
	public class LevelElement : MonoBehaviour
	{
		public Dictionary<object, object> elementParameters;

		/// <summary>
		/// Hands the element its parameters from the level data.
		/// </summary>
		public void LoadParameters(Dictionary<object, object> parameters)
		{
			elementParameters = parameters;
			ElementParametersLoaded();
		}

		protected virtual void ElementParametersLoaded()
		{
		}

		protected virtual void ElementParametersSaving()
		{
		}

		/// <summary>
		/// Puts the element back as it was when the level began; called when the level restarts.
		/// </summary>
		public virtual void ResetObjectState()
		{
		}
	}
}
