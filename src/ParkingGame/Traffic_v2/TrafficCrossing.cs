using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
	/// <summary>
	/// A crossroad with lights, indexed by CrossroadSide. The Right and Left sides and the Top and Bottom sides
	/// take turns: each pair is green, yellow and then red with all the others for TrafficManager's light times,
	/// while the other pair is red. Cars waiting at a side are told when it turns green; the crossroad knows the
	/// cars on its lanes.
	/// </summary>
	public class TrafficCrossing : MonoBehaviour
	{
		public enum LightState
		{
			Red,
			Yellow,
			Green
		}

		public bool allwaysGreen;
		public PavementConnectionType pavementConnectionType;
		/// <summary>Seconds the crossroad's light cycle is ahead of the others'.</summary>
		public float cycleOffset;
		public LightState[] lightsStates = new LightState[4];

		readonly List<KeyValuePair<TrafficCarBehaviour, CrossroadSide>> waiting = new List<KeyValuePair<TrafficCarBehaviour, CrossroadSide>>();
		readonly HashSet<TrafficCarBehaviour> cars = new HashSet<TrafficCarBehaviour>();

		public bool AllwaysGreen
		{
			get { return allwaysGreen; }
			set { allwaysGreen = value; }
		}

		/// <summary>The cars on the crossroad's lanes.</summary>
		public int CarsOnCrossing
		{
			get { return cars.Count(c => c != null); }
		}

		void Awake()
		{
			UpdateLights();
		}

		void Update()
		{
			UpdateLights();
			foreach (var wait in waiting.Where(w => lightsStates[(int)w.Value] == LightState.Green || allwaysGreen).ToList())
			{
				waiting.Remove(wait);
				if (wait.Key != null)
				{
					wait.Key.WaitingOnCrossroad = false;
					wait.Key.NotifyIsGreenLight();
				}
			}
		}

		void UpdateLights()
		{
			TrafficManager manager = TrafficManager.Instance;
			float green = manager != null ? manager.greenLightTime : 10f, yellow = manager != null ? manager.yellowLightTime : 4f;
			float phase = green + yellow + (manager != null ? manager.allRedLightTime : 2f);
			float t = Mathf.Repeat(Time.time + cycleOffset, 2f * phase);
			int greenAxis = t < phase ? 0 : 1;
			float inPhase = t % phase;
			LightState state = inPhase < green ? LightState.Green : inPhase < green + yellow ? LightState.Yellow : LightState.Red;
			for (int side = 0; side < 4; side++)
			{
				lightsStates[side] = allwaysGreen ? LightState.Green : side % 2 == greenAxis ? state : LightState.Red;
			}
		}

		public void WaitForGreen(TrafficCarBehaviour car, CrossroadSide side)
		{
			if (!waiting.Any(w => w.Key == car))
			{
				waiting.Add(new KeyValuePair<TrafficCarBehaviour, CrossroadSide>(car, side));
			}
		}

		public void Enter(TrafficCarBehaviour car)
		{
			cars.Add(car);
		}

		public void Leave(TrafficCarBehaviour car)
		{
			cars.Remove(car);
			waiting.RemoveAll(w => w.Key == car);
		}
	}
}
