/*
 * An obstacle that reacts to a collision by playing one of two named clips. The clip is chosen by
 * which way the hit came relative to the obstacle's right axis.
 */
using UnityEngine;

namespace ParkingGame.Levels
{
    public class AnimatedObstacle : Obstacle
    {
        private Animation animation;
        public string animationForward = "fallForward";
        public string animationBackward = "fallBackward";

        protected override void Awake()
        {
            base.Awake();
            // The component is fetched once here and reused for every later collision.
            animation = GetComponent<Animation>();
        }

        public override void ReactToCollision(Collision collision)
        {
            // Vector3.Angle returns 0 to 180 degrees. A relative velocity along transform.right
            // gives 0, which plays the forward clip, while exactly 90 or more plays the backward
            // clip.
            float angle = Vector3.Angle(transform.right, collision.relativeVelocity);

            if (angle < 90)
            {
                animation.Play(animationForward);
            }
            else
            {
                animation.Play(animationBackward);
            }
        }
    }
}
