/*
 * Each traffic car gets a fixed array of records, allocated once the buffer length is known. The
 * array is filled through SetRecordValue only while the car is initialised, and read back through
 * SetObjectState during a rewind. StartRewind makes the body kinematic so physics does not move
 * the replayed poses. StopRewind restores physics, gives back the velocity of the last replayed
 * record and reinitialises the car.
 */
using UnityEngine;

namespace ParkingGame.Traffic_v2.GameStateRecording
{
	public class TrafficCarRecord : IFrameRecord
	{
		public float FrameTime { get; set; }
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 velocity;
		public bool crashed;
	}

	public class TrafficCarState : IObjectState
	{
		public TrafficCarRecord[] records;

		public TrafficCarState(int size)
		{
			records = new TrafficCarRecord[size];
			for (int i = 0; i < size; i++)
			{
				records[i] = new TrafficCarRecord();
			}
		}
	}

	/// <summary>
	/// Records a traffic car's place, heading, speed and whether it has crashed, and replays them in a rewind,
	/// the car held still meanwhile.
	/// </summary>
	public class NewTrafficCarStateRecorder : IntervalFrameRecorder<TrafficCarRecord>
	{
		TrafficCarBehaviour car;
		TrafficCarState state;
		TrafficCarRecord last;

		public override IObjectState ObjectState
		{
			get { return state; }
		}

		public override TrafficCarRecord[] Records
		{
			get { return state.records; }
		}

		protected override void Awake()
		{
			InitVariables();
			// InitVariables always runs, so car is set even when recording is off. Only the base
			// setup depends on RecordingEnabled.
			if (GameStateRecorder.Instance.RecordingEnabled)
			{
				base.Awake();
			}
		}

		public override void InitObject(float bufferLengthSeconds)
		{
			base.InitObject(bufferLengthSeconds);
			// A 10 s buffer at a 0.1 interval gives 100 records. CeilToInt rounds a partial slot
			// up, so 10 / 0.3 = 33.3 gives 34.
			state = new TrafficCarState(Mathf.CeilToInt(BufferLengthSeconds / recordInterval));
		}

		/// <summary>Forgets the records, as the car goes back to the pool or starts again.</summary>
		public void RestartClear()
		{
			// A null state means InitObject never ran, so there is nothing to clear. Otherwise the
			// records are reallocated empty.
			if (state != null)
			{
				InitObject(BufferLengthSeconds);
			}
		}

		public void InitVariables()
		{
			car = GetComponent<TrafficCarBehaviour>();
		}

		public override void RecordFrame(float time)
		{
			if (car.Initialized)
			{
				base.RecordFrame(time);
			}
		}

		protected override void SetRecordValue(float time, ref TrafficCarRecord record)
		{
			record.FrameTime = time;
			record.position = car.transform.position;
			record.rotation = car.transform.rotation;
			record.velocity = car.CarRigidbody.velocity;
			record.crashed = car.Crashed;
		}

		public override void StartRewind(float time)
		{
			car.CarRigidbody.isKinematic = true;
		}

		protected override void SetObjectState(TrafficCarRecord record, TrafficCarRecord recordNext, float interpolationProgress)
		{
			// The last replayed record is kept so StopRewind can restore its velocity.
			last = record;
			// With no later record the pose is taken exactly. Otherwise a progress of 0.5 puts the
			// car midway between the two records.
			car.transform.position = recordNext != null ? Vector3.Lerp(record.position, recordNext.position, interpolationProgress) : record.position;
			car.transform.rotation = recordNext != null ? Quaternion.Slerp(record.rotation, recordNext.rotation, interpolationProgress) : record.rotation;
			car.Crashed = record.crashed;
		}

		public override void StopRewind(float time)
		{
			car.CarRigidbody.isKinematic = false;
			// If no record was replayed, the car restarts at rest.
			car.CarRigidbody.velocity = last != null ? last.velocity : Vector3.zero;
			car.InitAfterTimeRewind();
		}
	}
}
