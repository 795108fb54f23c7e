// Stand-in for the third-party car-physics kit: a plain model in which the drivetrain's torque through the
// gear pushes the car along its heading, the brakes and rolling resistance slow it, and the steering turns it
// by the bicycle model. The engine speed follows the wheels, and forward gears shift automatically at the
// engine's limits. Each wheel finds the ground below it. No suspension, no grip limits, no skidding.
using UnityEngine;

public enum SurfaceType { Asphalt, Grass, Sand, Offroad }

public class Wheel
{
    public Vector3 localPosition;
    public RaycastHit hitDown;
    public float forwardGrip = 1f, sidewaysGrip = 1f, maxBrakeTorque;
}

[System.Serializable]
public class Axle
{
    public float forwardGripFactor = 1f, sidewaysGripFactor = 1f, brakeFrictionTorque = 1500f;
    public float suspensionRate = 20000f, bumpRate = 2000f, reboundRate = 2000f;
}

public class Axles : MonoBehaviour
{
    public Axle frontAxle = new Axle(), rearAxle = new Axle();
    public float wheelBase = 2.6f, track = 1.6f;
    public Wheel[] allWheels;

    void Awake()
    {
        allWheels = new Wheel[4];
        for (int i = 0; i < 4; i++)
            allWheels[i] = new Wheel { localPosition = new Vector3((i % 2 == 0 ? -0.5f : 0.5f) * track, 0f, (i < 2 ? 0.5f : -0.5f) * wheelBase) };
        Axle[] axles = { frontAxle, frontAxle, rearAxle, rearAxle };
        for (int i = 0; i < 4; i++) { allWheels[i].forwardGrip = axles[i].forwardGripFactor; allWheels[i].sidewaysGrip = axles[i].sidewaysGripFactor; allWheels[i].maxBrakeTorque = axles[i].brakeFrictionTorque; }
    }

    void FixedUpdate()
    {
        foreach (Wheel wheel in allWheels)
        {
            RaycastHit hit;
            Vector3 origin = transform.TransformPoint(wheel.localPosition) + Vector3.up * 0.5f;
            Physics.Raycast(new Ray(origin, Vector3.down), out hit, 2f, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Collide);
            wheel.hitDown = hit;
        }
    }
}

public class CarDynamics : MonoBehaviour
{
    /// <summary>Copies the axles' grip into their wheels.</summary>
    public void SetWheelsParams()
    {
        Axles axles = GetComponent<Axles>();
        for (int i = 0; i < axles.allWheels.Length; i++)
        {
            Axle axle = i < 2 ? axles.frontAxle : axles.rearAxle;
            axles.allWheels[i].forwardGrip = axle.forwardGripFactor;
            axles.allWheels[i].sidewaysGrip = axle.sidewaysGripFactor;
        }
    }

    /// <summary>Copies the axles' brake torque into their wheels.</summary>
    public void SetBrakes()
    {
        Axles axles = GetComponent<Axles>();
        for (int i = 0; i < axles.allWheels.Length; i++)
            axles.allWheels[i].maxBrakeTorque = (i < 2 ? axles.frontAxle : axles.rearAxle).brakeFrictionTorque;
    }
}

public class Drivetrain : MonoBehaviour
{
    public float maxPower = 150f, maxTorque = 300f, maxPowerRPM = 5500f, minRPM = 800f, maxRPM = 6500f;
    public float shiftTime = 0.3f, finalDriveRatio = 3.5f, wheelRadius = 0.35f;
    /// <summary>Gear 0 is reverse, 1 neutral, 2 and up the forward gears.</summary>
    public float[] gearRatios = { -3.5f, 0f, 3.5f, 2.2f, 1.5f, 1.1f, 0.9f };
    public int gear = 2;
    public float rpm;
    public bool blockWheels;

    public float Ratio { get { return gearRatios[gear] * finalDriveRatio; } }

    public void Shift(int newGear)
    {
        gear = Mathf.Clamp(newGear, 0, gearRatios.Length - 1);
    }
}

public class CarController : MonoBehaviour
{
    public float throttleInput, brakeInput, steerInput;
    public float steerTime = 0.2f, steerReleaseTime = 0.1f, veloSteerTime = 0.1f, veloSteerReleaseTime = 0.1f;
    public float maxSteerAngle = 35f, rollingResistance = 0.3f;
    public float steering;

    void FixedUpdate()
    {
        Rigidbody body = GetComponent<Rigidbody>();
        Drivetrain drivetrain = GetComponent<Drivetrain>();
        Axles axles = GetComponent<Axles>();
        if (body == null || drivetrain == null || body.isKinematic) return;
        float dt = Time.fixedDeltaTime, mass = Mathf.Max(body.mass, 1f);
        float time = Mathf.Abs(steerInput) > Mathf.Abs(steering) ? steerTime : steerReleaseTime;
        steering = Mathf.MoveTowards(steering, steerInput, time > 0f ? dt / time : 1f);

        float speed = Vector3.Dot(body.velocity, transform.forward);
        float ratio = drivetrain.Ratio;
        drivetrain.rpm = Mathf.Clamp(Mathf.Abs(speed / drivetrain.wheelRadius * ratio) * 60f / (2f * Mathf.PI), drivetrain.minRPM, drivetrain.maxRPM);
        float torque = drivetrain.rpm >= drivetrain.maxRPM ? 0f : Mathf.Clamp01(throttleInput) * drivetrain.maxTorque;
        float accel = torque * ratio / drivetrain.wheelRadius / mass;
        float brakeTorque = 0f;
        if (axles != null && axles.allWheels != null) foreach (Wheel w in axles.allWheels) brakeTorque += w.maxBrakeTorque;
        float decel = Mathf.Clamp01(brakeInput) * brakeTorque / drivetrain.wheelRadius / mass + rollingResistance;
        speed += accel * dt;
        speed = Mathf.MoveTowards(speed, 0f, decel * dt);
        if (drivetrain.blockWheels) speed = 0f;

        if (drivetrain.gear >= 2)
        {
            if (drivetrain.rpm > drivetrain.maxPowerRPM && drivetrain.gear < drivetrain.gearRatios.Length - 1) drivetrain.Shift(drivetrain.gear + 1);
            else if (drivetrain.rpm < drivetrain.maxPowerRPM * 0.35f && drivetrain.gear > 2) drivetrain.Shift(drivetrain.gear - 1);
        }
        float wheelBase = axles != null ? axles.wheelBase : 2.6f;
        float yawRate = speed / wheelBase * Mathf.Tan(steering * maxSteerAngle * Mathf.Deg2Rad) * Mathf.Rad2Deg;
        transform.Rotate(0f, yawRate * dt, 0f, Space.World);
        body.velocity = transform.forward * speed;
    }
}

public class SoundController : MonoBehaviour
{
    public float engineThrottlePitchFactor = 1f;
}
