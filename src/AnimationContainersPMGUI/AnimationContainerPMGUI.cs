/*
 * Same clock-driven base as AnimationContainer, but it carries an EasePMGUI. Start stamps the
 * time, MoveNext hands the elapsed time to the subclass's MoveTo, and Reset restamps the time and
 * poses the target at time 0.
 */
using UnityEngine;

namespace AnimationContainersPMGUI
{
	public abstract class AnimationContainerPMGUI
	{
		protected float startTime;
		protected float animationTime;
		protected EasePMGUI ease;
		
		protected Transform transform;
		
		public TimeMode timeMode;
		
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
		/// Returns false once MoveTo reports the time as out of range, for example 2.5 seconds
		/// after Start for a 2-second animation.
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
		
		protected AnimationContainerPMGUI(Transform transform, float animationTime, EasePMGUI ease)
		{
			this.transform = transform;
			this.animationTime = animationTime;
			this.ease = ease;
		}
	}
}
