/*
 * Plays pooled particle effects where the assigned vehicle collides with obstacles. It subscribes
 * to the vehicle's VehicleCollision event in Awake and unsubscribes in OnDestroy. Each hit is
 * first checked against recently logged hits; if it passes, one frame later the next particle
 * system in round-robin order is placed one unit above the first contact point and played.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VehicleEffectsManager : MonoBehaviour
{
    #region Fields

    public ParticleSystem[] collisionEffect;

    private int currentFree;

    public Vehicle vehicle;

    private float minDistance = 0.4f;

    private float minTime = 0.2f;

    private List<CollisionLog> collisions = new List<CollisionLog>();
    #endregion Fields

    #region Monobehaviours

    private void Awake()
    {
        if (vehicle != null)
        {
            vehicle.VehicleCollision += HandleVehicleCollision;
        }
    }

    private void OnDestroy()
    {
        if (vehicle != null)
        {
            vehicle.VehicleCollision -= HandleVehicleCollision;
        }
    }

    #endregion Monobehaviours

    #region Methods

    private void HandleVehicleCollision(Collision collision)
    {
        if (IsCollisionValid(collision))
        {
            // The hit is logged now, so a second hit in the same frame is rejected; the effect
            // plays on the next frame.
            collisions.Add(new CollisionLog(){time = Time.time, position = collision.contacts[0].point});
            StartCoroutine(WaitAndPlay(collision));
        }
    }

    /// <summary>
    /// Stops all effects.
    /// </summary>
    public void StopAllEffects()
    {
        if (collisionEffect.Length > 0)
        {
            for (int i = 0; i < collisionEffect.Length; i++)
            {
                collisionEffect[i].Stop();
            }
        }
    }

    /// <summary>
    /// Wait and play a new effect.
    /// </summary>
    private IEnumerator WaitAndPlay(Collision collision)
    {
        yield return null;

        PlayCollision(collision);
    }

    private void PlayCollision(Collision collision)
    {
        if (collisionEffect.Length > 0)
        {
            ParticleSystem effect = collisionEffect[currentFree];
            
            // Cycles through the pool: with three systems, hits use indices 0, 1, 2, 0 and so on.
            currentFree = (currentFree + 1) % collisionEffect.Length;
            effect.transform.position = collision.contacts[0].point + Vector3.up;
            
            effect.Play();
        }
    }

    /// <summary>
    /// Walks the log backwards so that RemoveAt does not skip entries. Logs at least 0.2 s old are
    /// dropped, and a hit closer than 0.4 units to a younger log is rejected; for example, a hit
    /// 0.3 units from one logged 0.1 s ago is rejected, while one 0.5 units away is accepted.
    /// </summary>
    private bool IsCollisionValid(Collision collision)
    {
        for (int i = collisions.Count - 1; i >= 0; i--)
        {
            if (Time.time - collisions[i].time < minTime)
            {
                if (Vector3.Distance(collisions[i].position, collision.contacts[0].point) < minDistance)
                {
                    return false;
                }
            }
            else
            {
                collisions.RemoveAt(i);
            }
        }
        return true;
    }
    #endregion Methods

    #region Types

    private class CollisionLog
    {
        public float time;
        public Vector3 position;
    }

    #endregion Types
}
