/*
 * Stopping-distance test rig: motor torque on wheel colliders 0 and 1 holds speed near velo, and
 * once startbreak is set the motor is cut, all four wheels brake and distance sums the path
 * covered since braking began.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarTest : MonoBehaviour
{
    public List<WheelCollider> wheelColliders;
    public Rigidbody body;

    public bool  startbreak;

    public float velo = 15f; 
    public float currentVelo = 15f; 
    public float motor = 400f; 
    public float brake = 4000f; 

    public float distance = 0;

    Vector3 lastPos;

    public void Update()
    {
        currentVelo = body.velocity.magnitude;

        var m = (currentVelo >= velo || startbreak) ? 0 : motor;
        wheelColliders[1].motorTorque = m;

        wheelColliders[0].motorTorque = m;

        var b = (!startbreak) ? 0 : brake;
        wheelColliders[3].brakeTorque = b;
        wheelColliders[2].brakeTorque = b;
        wheelColliders[1].brakeTorque = b;
        wheelColliders[0].brakeTorque = b;

        if (startbreak)
        {
            distance += Vector3.Distance(lastPos, transform.position);
        }
        else
        {
            // Clearing startbreak resets the measurement to zero.
            distance = 0;
        }
        
        lastPos = transform.position;
    }
}
