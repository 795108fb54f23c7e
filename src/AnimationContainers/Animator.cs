/*
 * Static coroutines that tween a transform's local position, scale or rotation, or a sprite or
 * mesh color, to a target over a set time, one step per frame. Each one reads Time.time or
 * Time.realtimeSinceStartup and computes the value for the elapsed time with a plain Lerp or with
 * Equations and an Ease. It then yields, and after the loop it snaps to the exact target.
 * Overloads without a start value read it from the transform when the coroutine first runs.
 * PingPongAnimation repeats any AnimationDelegate method back and forth through a caller's
 * StartCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using ParkingGame;
using UnityEngine;

namespace AnimationContainers
{
	public static class Animator
	{
		/// <summary>
		/// Elapsed starts at 0 because Time.time does not change within a frame. For example, with
		/// waitTime 0.5 from (0,0,0) to (10,0,0), a frame at elapsed 0.25 sets (5,0,0).
		/// Vector3.Lerp clamps t to [0,1].
		/// </summary>
		public static IEnumerator MoveTo(Transform transform, Vector3 position, float waitTime)
		{
			float startTime = Time.time;
			float elapsedTime = Time.time - startTime;
			Vector3 startPosition = transform.localPosition;
			
			// Elapsed is measured before the yield but tested after it, so each frame applies the
			// time read on the previous frame. The do-while body always runs at least once.
			do
			{
				transform.localPosition = Vector3.Lerp(startPosition, position, elapsedTime / waitTime);
				elapsedTime = Time.time - startTime;
				yield return 0;
			}
			while (elapsedTime < waitTime);
			
			// The last pose inside the loop used a fraction below 1, so this assignment is what
			// lands exactly on the target.
			transform.localPosition = position;
		
			yield break;
		}
	
		/// <summary>
		/// Starts from the given position instead of the current one, so the transform jumps to
		/// startPosition on the first frame.
		/// </summary>
		public static IEnumerator MoveTo(Transform transform, Vector3 startPosition, Vector3 position, float waitTime)
		{
			float startTime = Time.time;
			float elapsedTime = Time.time - startTime;
		
			do
			{
				transform.localPosition = Vector3.Lerp(startPosition, position, elapsedTime / waitTime);
				elapsedTime = Time.time - startTime;
				yield return 0;
			}
			while (elapsedTime < waitTime);
			
			transform.localPosition = position;
		
			yield break;
		}

		/// <summary>
		/// Equations.ChangeVector takes the start and the total change, not the endpoint. So change
		/// is target minus start, for example (10,0,0) for a move from the origin to (10,0,0).
		/// </summary>
		public static IEnumerator MoveTo(Transform transform, Vector3 position, float waitTime, Ease ease)
		{
			float startTime = Time.time;
			float elapsedTime = Time.time - startTime;
			Vector3 startPosition = transform.localPosition;

			Vector3 change = position - startPosition;

			do
			{
				transform.localPosition = Equations.ChangeVector(elapsedTime,startPosition, change, waitTime, ease);

				elapsedTime = Time.time - startTime;
				yield return 0;
			}
			while (elapsedTime < waitTime);
		
			transform.localPosition = position;
			
			yield break;
		}

		/// <summary>
		/// Eased move from a given start, with change computed once from the two arguments.
		/// </summary>
		public static IEnumerator MoveTo(Transform transform, Vector3 startPosition, Vector3 position, float waitTime, Ease ease)
		{
			float startTime = Time.time;
			float elapsedTime = Time.time - startTime;
			
			Vector3 change = position - startPosition;
			
			do
			{
				transform.localPosition = Equations.ChangeVector(elapsedTime,startPosition, change, waitTime, ease);
				
				elapsedTime = Time.time - startTime;
				yield return 0;
			}
			while (elapsedTime < waitTime);
			
			transform.localPosition = position;

			yield break;
		}

		/// <summary>
		/// Runs on Time.realtimeSinceStartup, which keeps advancing while timeScale is 0, so this
		/// tween still plays during a pause. Elapsed is set to 0 directly.
		/// </summary>
		public static IEnumerator MoveToRealTime(Transform transform,  Vector3 destinationPosition, float animationTime)
		{
			float elapsedTime = 0;
			float startTime = Time.realtimeSinceStartup;
			Vector3 startPosition = transform.localPosition;
			
			do
			{
				transform.localPosition = Vector3.Lerp(startPosition, destinationPosition, elapsedTime / animationTime);
				elapsedTime = Time.realtimeSinceStartup - startTime;
				yield return 0;
			}
			while (elapsedTime < animationTime);
			
			transform.localPosition = destinationPosition;
			
			yield break;
			
		}

		/// <summary>
		/// Eased real-time move from the local position the transform has when the coroutine first
		/// runs.
		/// </summary>
		public static IEnumerator MoveToRealTime(Transform transform,  Vector3 destinationPosition, float animationTime, Ease ease)
		{
			float elapsedTime = 0;
			float startTime = Time.realtimeSinceStartup;
			Vector3 startPosition = transform.localPosition;

			Vector3 change = destinationPosition - startPosition;
			
			do
			{
				transform.localPosition = Equations.ChangeVector(elapsedTime, startPosition, change, animationTime, ease);

				elapsedTime = Time.realtimeSinceStartup - startTime;
				yield return 0;
			}
			while (elapsedTime < animationTime);

			transform.localPosition = destinationPosition;
			
			yield break;
			
		}

		/// <summary>
		/// Eased real-time move between two given positions, whatever the transform's position is
		/// at the start.
		/// </summary>
		public static IEnumerator MoveRealTime(Transform transform, Vector3 moveFrom, Vector3 moveTo, float animationTime, Ease ease)
		{
			float elapsedTime = 0;
			float startTime = Time.realtimeSinceStartup;

			Vector3 change = moveTo - moveFrom; 
			
			do
			{
				transform.localPosition = Equations.ChangeVector(elapsedTime, moveFrom, change, animationTime, ease);
				
				elapsedTime = Time.realtimeSinceStartup - startTime;
				yield return 0;
			}
			while (elapsedTime < animationTime);
			
			transform.localPosition = moveTo;
		}

		/// <summary>
		/// Scale counterpart of the first MoveTo, with the same timing and final snap but writing
		/// localScale.
		/// </summary>
		public static IEnumerator ScaleTo(Transform transform, Vector3 scale, float animationTime) 
		{
			float startTime = Time.time;
			float elapsedTime = Time.time - startTime;
			Vector3 startScale = transform.localScale;
			
			do
			{
				transform.localScale = Vector3.Lerp(startScale, scale, elapsedTime / animationTime);
				elapsedTime = Time.time - startTime;
				yield return 0;
			}
			while (elapsedTime < animationTime);
			
			transform.localScale = scale;
			
			yield break;
		}

		/// <summary>
		/// Starts from the given scale, not the current one, so the first frame sets startScale.
		/// </summary>
		public static IEnumerator ScaleTo(Transform transform, Vector3 startScale, Vector3 scale, float animationTime) 
		{
			float startTime = Time.time;
			float elapsedTime = Time.time - startTime;

			do
			{
				transform.localScale = Vector3.Lerp(startScale, scale, elapsedTime / animationTime);
				elapsedTime = Time.time - startTime;
				yield return 0;
			}
			while (elapsedTime < animationTime);
			
			transform.localScale = scale;
			
			yield break;
		}

		/// <summary>
		/// Eased scale from the current localScale, with change equal to target minus start.
		/// </summary>
		public static IEnumerator ScaleTo(Transform transform, Vector3 scale, float animationTime, Ease ease)
		{
			float startTime = Time.time;
			float elapsedTime = Time.time - startTime;
			Vector3 startScale = transform.localScale;

			Vector3 change = scale - startScale;
			
			do
			{
				transform.localScale = Equations.ChangeVector(elapsedTime, startScale, change, animationTime, ease);
				
				elapsedTime = Time.time - startTime;
				yield return 0;
			}
			while (elapsedTime < animationTime);
			
			transform.localScale = scale;
			
			yield break;
		}

		/// <summary>
		/// Same loop as MoveToRealTime, applied to localScale on unscaled time.
		/// </summary>
		public static IEnumerator ScaleToRealTime(Transform transform, Vector3 scale, float animationTime) 
		{
			float startTime = Time.realtimeSinceStartup;
			float elapsedTime = 0.0f;
			Vector3 startScale = transform.localScale;
			
			do
			{
				transform.localScale = Vector3.Lerp(startScale, scale, elapsedTime / animationTime);
				elapsedTime = Time.realtimeSinceStartup - startTime;
				yield return 0;
			}
			while (elapsedTime < animationTime);
			
			transform.localScale = scale;
			
			yield break;
		}

		/// <summary>
		/// Eased scale on unscaled time from the current localScale.
		/// </summary>
		public static IEnumerator ScaleToRealTime(Transform transform, Vector3 scale, float animationTime, Ease ease)
		{
			float startTime = Time.realtimeSinceStartup;;
			float elapsedTime = 0.0f;
			Vector3 startScale = transform.localScale; 
			
			Vector3 change = scale - startScale;
			
			do
			{
				transform.localScale = Equations.ChangeVector(elapsedTime, startScale, change, animationTime, ease);
				
				elapsedTime =  Time.realtimeSinceStartup - startTime;
				yield return 0;
			}
			while (elapsedTime < animationTime);
			
			transform.localScale = scale;
			
			yield break;
		}

		/// <summary>
		/// Eased real-time scale between two given values.
		/// </summary>
		public static IEnumerator ScaleRealTime(Transform transform, Vector3 scaleFrom, Vector3 scaleTo, float animationTime, Ease ease)
		{
			float startTime = Time.realtimeSinceStartup;
			float elapsedTime = 0.0f;
			
			Vector3 change = scaleTo - scaleFrom;
			
			do
			{
				transform.localScale = Equations.ChangeVector(elapsedTime, scaleFrom, change, animationTime, ease);
				
				elapsedTime =  Time.realtimeSinceStartup - startTime;
				yield return 0;
			}
			while (elapsedTime < animationTime);
			
			transform.localScale = scaleTo;
			
			yield break;
		}

		/// <summary>
		/// Uses Quaternion.Lerp from the current rotation to the Euler target, then sets the target
		/// exactly.
		/// </summary>
		public static IEnumerator RotateTo(Transform transform, Vector3 rotation, float animationTime)
		{
			float startTime = Time.time;
			float elapsedTime = Time.time - startTime;
			Quaternion targetRotation = Quaternion.Euler(rotation);
			Quaternion startRotation = transform.localRotation;
			
			do
			{
				transform.localRotation = Quaternion.Lerp(startRotation, targetRotation, elapsedTime / animationTime);
				elapsedTime = Time.time - startTime;
				yield return 0;
			}
			while (elapsedTime < animationTime);
			
			transform.localRotation = targetRotation;
			
			yield break;
		}

		/// <summary>
		/// The start rotation is applied before the first yield, so it shows at once.
		/// </summary>
		public static IEnumerator RotateTo(Transform transform, Vector3 startRotation, Vector3 rotation, float animationTime)
		{
			float startTime = Time.time;
			float elapsedTime = Time.time - startTime;
			Quaternion targetRotation = Quaternion.Euler(rotation);
			Quaternion startRotationQuaternion = Quaternion.Euler(startRotation);
			transform.localRotation = startRotationQuaternion;
			
			do
			{
				transform.localRotation = Quaternion.Lerp(startRotationQuaternion, targetRotation, elapsedTime / animationTime);
				elapsedTime = Time.time - startTime;
				yield return 0;
			}
			while (elapsedTime < animationTime);
			
			transform.localRotation = targetRotation;
			
			yield break;
		}
		
		/// <summary>
		/// Eases the Euler angle numbers, not the rotation itself. Change is component-wise target
		/// minus start, where the start is read from eulerAngles in the 0 to 360 range, and a
		/// quaternion is rebuilt each frame.
		/// </summary>
		public static IEnumerator RotateTo(Transform transform, Vector3 rotation, float animationTime, Ease ease)
		{
			float startTime = Time.time;
			float elapsedTime = Time.time - startTime;
			Vector3 startRotation = transform.localRotation.eulerAngles;

			Vector3 change = rotation - startRotation;
			
			do
			{
				transform.localRotation = Quaternion.Euler(Equations.ChangeVector(elapsedTime, startRotation, change, animationTime, ease));
				
				elapsedTime = Time.time - startTime;
				yield return 0;
			}
			while (elapsedTime < animationTime);
			
			transform.localRotation =  Quaternion.Euler(rotation);
			
			yield break;
		}

		/// <summary>
		/// Eased Euler rotation from a given start, which is applied immediately before the loop.
		/// </summary>
		public static IEnumerator RotateTo(Transform transform, Vector3 startRotation, Vector3 rotation, float animationTime, Ease ease)
		{
			float startTime = Time.time;
			float elapsedTime = Time.time - startTime;
			
			Vector3 change = rotation - startRotation;
			
			transform.localRotation = Quaternion.Euler(startRotation);
			
			do
			{
				transform.localRotation = Quaternion.Euler(Equations.ChangeVector(elapsedTime, startRotation, change, animationTime, ease));
				
				elapsedTime = Time.time - startTime;
				yield return 0;
			}
			while (elapsedTime < animationTime);
			
			transform.localRotation = Quaternion.Euler(rotation);
			
			yield break;
		}

		/// <summary>
		/// Eased Euler rotation between two given angles on unscaled time.
		/// </summary>
		public static IEnumerator RotateRealTime(Transform transform, Vector3 rotateFrom, Vector3 rotateTo, float animationTime, Ease ease)
		{
			float startTime = Time.realtimeSinceStartup;
			float elapsedTime = Time.realtimeSinceStartup - startTime;

			Vector3 change = rotateTo - rotateFrom; 
			
			transform.localRotation = Quaternion.Euler(rotateFrom);
			
			do
			{
				transform.localRotation = Quaternion.Euler(Equations.ChangeVector(elapsedTime, rotateFrom, change, animationTime, ease));

				elapsedTime = Time.realtimeSinceStartup - startTime;
				yield return 0;
			}
			while (elapsedTime < animationTime);
			
			transform.localRotation = Quaternion.Euler(rotateTo);
			
			yield break;
		}
		
		/// <summary>
		/// Each frame lerps from the sprite's present color, not a fixed start, so each step covers
		/// a fraction of the remaining distance. The final assignment sets the exact target.
		/// </summary>
		public static IEnumerator LerpExSpriteToColor(exSprite sprite, Color  color, float animationTime)
		{
			float startTime = Time.realtimeSinceStartup;
			float elapsedTime = 0.0f; 
			
			do
			{
				sprite.color = Color.Lerp(sprite.color, color, elapsedTime / animationTime);
				elapsedTime = Time.realtimeSinceStartup - startTime;
				yield return 0;
			}
			while (elapsedTime < animationTime);
			
			sprite.color = color;
			
			yield break;
		}

		/// <summary>
		/// Same loop as LerpExSpriteToColor: it moves the exSprite's current color toward color on
		/// real time.
		/// </summary>
		public static IEnumerator LerpMeshColorRealTime(exSprite sprite, Color color, float animationTime)
		{
			float startTime = Time.realtimeSinceStartup;
			float elapsedTime = 0.0f; 
			
			do
			{
				sprite.color = Color.Lerp(sprite.color, color, elapsedTime / animationTime);
				elapsedTime = Time.realtimeSinceStartup - startTime;
				yield return 0;
			}
			while (elapsedTime < animationTime);
			
			sprite.color = color;
			
			yield break;
		}

		/// <summary>
		/// Lerps between two fixed colors, so the path does not depend on the sprite's color at the
		/// start.
		/// </summary>
		public static IEnumerator LerpExSpriteColorRealTime(exSprite sprite, Color colorFrom, Color colorTo, float animationTime)
		{
			float startTime = Time.realtimeSinceStartup;
			float elapsedTime = 0.0f; 
			
			do
			{
				sprite.color = Color.Lerp(colorFrom, colorTo, elapsedTime / animationTime);
				elapsedTime = Time.realtimeSinceStartup - startTime;
				yield return 0;
			}
			while (elapsedTime < animationTime);
			
			sprite.color = colorTo;
			
			yield break;
		}

		/// <summary>
		/// Color subtraction works per channel, alpha included, so change can hold negative
		/// channels. For example, white to black gives (-1,-1,-1,0).
		/// </summary>
		public static IEnumerator LerpExSpriteColorRealTime(exSprite sprite, Color colorFrom, Color colorTo, float animationTime, Ease ease)
		{
			float startTime = Time.realtimeSinceStartup;
			float elapsedTime = 0.0f; 
			
			Color change = colorTo - colorFrom; 
			
			do
			{
				sprite.color = Equations.ChangeColor(elapsedTime, colorFrom, change, animationTime, ease);

				elapsedTime = Time.realtimeSinceStartup - startTime;
				yield return 0;
			}
			while (elapsedTime < animationTime);
			
			sprite.color = colorTo;

			yield break;
		}

		/// <summary>
		/// Computes one color per frame and writes it through ParkingGame.Util.SetMeshColors,
		/// finishing with colorTo.
		/// </summary>
		public static IEnumerator LerpMeshColorRealTime(Mesh mesh, Color colorFrom, Color colorTo, float animationTime)
		{
			float startTime = Time.realtimeSinceStartup;
			float elapsedTime = 0.0f; 
			
			do
			{
				Color color = Color.Lerp(colorFrom, colorTo, elapsedTime / animationTime);
				ParkingGame.Util.SetMeshColors(mesh, color);
				elapsedTime = Time.realtimeSinceStartup - startTime;
				yield return 0;
			}
			while (elapsedTime < animationTime);

			ParkingGame.Util.SetMeshColors(mesh, colorTo);

			yield break;
		}

		/// <summary>
		/// The MoveTo, ScaleTo and RotateTo overloads that take a transform, a start value, a
		/// target and a time all match this signature.
		/// </summary>
		public delegate IEnumerator AnimationDelegate(Transform transform, Vector3 valueFrom, Vector3 valueTo, float time);

		/// <summary>
		/// The first leg goes from targetValue2 to targetValue1, and each later leg reverses. Each
		/// leg is started on caller and yielded, so the next leg begins only after it ends. The
		/// loop has no exit, so it runs until the coroutine is stopped.
		/// </summary>
		public static IEnumerator PingPongAnimation(AnimationDelegate animation, Transform transform, Vector3 targetValue1, Vector3 targetValue2, float time, MonoBehaviour caller)
		{
			Vector3 valueTo = targetValue1;
			Vector3 valueFrom = targetValue2;

			while(true)
			{
				yield return caller.StartCoroutine(animation(transform, valueFrom, valueTo, time));

				// Picks the next direction from the target the last leg was heading to.
				if(valueTo == targetValue1)
				{
					valueTo = targetValue2;
					valueFrom = targetValue1;
				}
				else
				{
					valueTo = targetValue1;
					valueFrom = targetValue2;
				}
			}
		}
	}
}
