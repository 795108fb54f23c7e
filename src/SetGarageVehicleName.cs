/*
 * Keeps a Label showing the display name of the garage's current vehicle type. Awake resolves the
 * label, Start subscribes to the garage config's change event and shows the initial type, and
 * OnDestroy unsubscribes. Each name comes from the static alias table, which SetCarRealName also
 * reads, or else from the enum member name.
 */
using System.Collections.Generic;
using UnityEngine;
using Garage;
using Settings;

public class SetGarageVehicleName : MonoBehaviour
{

    public Label label;

    /// <summary>
    /// Any VehicleType member not listed here is shown by its enum name instead.
    /// </summary>
    public static Dictionary<VehicleType, string> aliases = new Dictionary<VehicleType, string>
        {
            { VehicleType.Car0, "公共载重汽车" },
            { VehicleType.Car1, "小型货车" },
            { VehicleType.Car2, "货运卡车" },
            { VehicleType.Car3, "摇篮升降机" },
            { VehicleType.Car4, "铲车" },
            { VehicleType.Car5, "维修车" },
            { VehicleType.Car6, "货车" },
            { VehicleType.Car7, "小型车" },
            { VehicleType.Car8, "小型叉车" },
            { VehicleType.Car9, "双卡车" },

            { VehicleType.ChevroletSilverado, "保卫者" },
            { VehicleType.SORcn12Bus, "巴士" },
            { VehicleType.ScaniaTruck, "幽灵卡车" },
            { VehicleType.FlatbedTwoTruck, "拖车" },
            { VehicleType.KenworthW900, "汽车运输" },
            { VehicleType.Car15, "MB520" },
            { VehicleType.Car16, "送货车" }

        };



    // Use this for initialization
    void Awake()
    {
        if (label == null)
        {
            label = GetComponent<Label>();
        }

    }
    // Start is called before the first frame update
    private void Start()
    {
        GarageConfigDataManager.Instance.Config.CurrentGarageVehicleTypeChanged += HandleCurrentGarageVehicleTypeChanged;
        // IsDefined on the name string is false when CurrentVehicleType holds a number that is not
        // a named member, because ToString then yields digits; the level settings type is shown
        // instead.
        if (System.Enum.IsDefined(typeof(VehicleType), GarageConfigDataManager.Instance.Config.CurrentVehicleType.ToString()))
        {
            HandleCurrentGarageVehicleTypeChanged(GarageConfigDataManager.Instance.Config.CurrentVehicleType);
        }
        else
        {
            HandleCurrentGarageVehicleTypeChanged(GameSettings.Instance.levelSettings.VehicleType) ;
        }

        
    }

    private void HandleCurrentGarageVehicleTypeChanged(VehicleType vehicleType)
    {

        string aliasesString;

        if (aliases.TryGetValue(vehicleType, out aliasesString))
        {
            label.Text = aliasesString;
        }
        else
        {
            label.Text = vehicleType.ToString();
        }
    }

    private void OnDestroy()
    {
        // Removes the handler so the config singleton stops calling into this destroyed component.
        GarageConfigDataManager.Instance.Config.CurrentGarageVehicleTypeChanged -= HandleCurrentGarageVehicleTypeChanged;
    }


}
