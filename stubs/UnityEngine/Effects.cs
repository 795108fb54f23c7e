// Stand-in for the Unity engine's effects and sound components (UnityEngine): particle systems' playing state
// and emission settings, lens flares, lights, wheel colliders' torques, physic materials, audio clips and
// sources (a source plays for its clip's length; nothing is heard), legacy animations and animators' parameters.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class ParticleSystem
    {
        public bool isPlaying { get; private set; }
        public float emissionRate { get; set; } = 10f;
        public Color startColor { get; set; } = Color.white;
        public float startSpeed { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class LensFlare : Behaviour
    {
        public float brightness { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
    }

    public enum LightType { Spot, Directional, Point }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = Color.white;
        public float range { get; set; } = 10f;
        public LightType type { get; set; } = LightType.Point;
    }

    /// <summary>
    /// Unity's WheelCollider derives from Collider directly, not from SphereCollider.
    /// </summary>
    public class WheelCollider : SphereCollider
    {
        public float motorTorque { get; set; }
        public float brakeTorque { get; set; }
        public float steerAngle { get; set; }
    }

    public class PhysicMaterial : Object
    {
        public float dynamicFriction { get; set; } = 0.6f;
        public float staticFriction { get; set; } = 0.6f;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        float m_End = -1f;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying { get { return m_End >= 0f && (loop || Time.time < m_End); } }
        public void Play() { m_End = Time.time + (clip != null ? clip.length : 0f); }
        public void Stop() { m_End = -1f; }
        /// <summary>
        /// Pause acts like Stop here. Unity's Pause keeps the position, so a later Play resumes.
        /// </summary>
        public void Pause() { m_End = -1f; }
        /// <summary>
        /// Unity plays a one-shot over the current clip and leaves clip unchanged. Here it replaces
        /// clip and restarts it.
        /// </summary>
        public void PlayOneShot(AudioClip oneShot) { clip = oneShot; Play(); }
    }
}
