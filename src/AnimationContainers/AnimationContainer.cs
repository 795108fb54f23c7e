/*
 * Base for timed tweens: Start stamps the clock, and each MoveNext passes the time since then to a
 * subclass's MoveTo. MoveTo poses the target and returns false once the time is past the end.
 */
using UnityEngine;


namespace AnimationContainers
{
	public abstract class AnimationContainer
	{
		protected float startTime;
		protected float animationTime;
		protected Ease ease;

		protected Transform transform;

		public TimeMode timeMode;

		/// <summary>
		/// GameTime reads Time.time, which stops while timeScale is 0. Every other mode reads
		/// unscaled real time.
		/// </summary>
		protected float CurrentTime
		{
			get
			{
				switch (timeMode) 
				{
					case TimeMode.GameTime:
						return Time.time;

					case TimeMode.RealTime:
						return Time.realtimeSinceStartup;

					default:
						return Time.realtimeSinceStartup;
				}
			}
		}

		public abstract bool MoveTo(float elapsedTime);

		/// <summary>
		/// Call Start or Reset first. Otherwise startTime is 0 and the elapsed time is the whole
		/// clock value.
		/// </summary>
		public virtual bool MoveNext()
		{
			return MoveTo(CurrentTime - startTime);
		}

		public virtual void Start()
		{
			startTime = CurrentTime;
		}

		public virtual void Reset()
		{
			startTime = CurrentTime;
			MoveTo(0);
		}

		protected AnimationContainer(Transform transform, float animationTime, Ease ease)
		{
			this.transform = transform;
			this.animationTime = animationTime;
			this.ease = ease;
		}
	}
}
