/*
 * The singleton is created on first access and holds one GarageConfig. Setting CurrentVehicleType
 * always raises CurrentGarageVehicleTypeChanged with the new value, even when the value is
 * unchanged.
 */
using System;

namespace Garage
{
	/// <summary>
	/// The garage's settings: the vehicle chosen in it.
	/// </summary>
	public class GarageConfigDataManager
	{
		static GarageConfigDataManager instance;

		public static GarageConfigDataManager Instance
		{
			get { return instance ?? (instance = new GarageConfigDataManager()); }
		}

		public readonly GarageConfig Config = new GarageConfig();
	}

	public class GarageConfig
	{
		VehicleType currentVehicleType;

		public event Action<VehicleType> CurrentGarageVehicleTypeChanged;

		public VehicleType CurrentVehicleType
		{
			get { return currentVehicleType; }
			set
			{
				currentVehicleType = value;
				if (CurrentGarageVehicleTypeChanged != null)
				{
					CurrentGarageVehicleTypeChanged(value);
				}
			}
		}
	}
}
