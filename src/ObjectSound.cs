/*
 * Plays the assigned Sound through AudioManager's instance when Play is called.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public class ObjectSound : MonoBehaviour
{
    public Sound sound;

    public virtual void Play()
    {
        AudioManager.Instance
                    .Play(sound);
    }
}
