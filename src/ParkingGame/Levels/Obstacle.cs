using UnityEngine;

namespace ParkingGame.Levels
{
	/// <summary>An object of the level that reacts when something collides with it.</summary>
	public class Obstacle : MonoBehaviour
	{
		protected virtual void Awake()
		{
		}

		void OnCollisionEnter(Collision collision)
		{
			ReactToCollision(collision);
		}

		public virtual void ReactToCollision(Collision collision)
		{
		}
	}
}
