using System;
using System.Collections.Generic;
using ParkingGame.TrafficCommon;
using Performance;
using UnityEngine;

namespace ParkingGame.Traffic_v2.Pool
{
	/// <summary>
	/// One kind of traffic car: its prefab and how many copies the pool holds for each performance class
	/// (defaultVehiclePool where no class says).
	/// </summary>
	[Serializable]
	public class TrafficVehiclePoolData
	{
		[Serializable]
		public class PoolSize
		{
			public DevicePerformanceClass devicePerformance;
			public int vehiclePoolSize;
		}

		public TrafficVehicleType vehicleType;
		public GameObject vehiclePrefab;
		public int defaultVehiclePool = 5;
		public List<PoolSize> vehiclePool = new List<PoolSize>();
	}
}
