/*
 * Fills a vehicle info panel's sprite-font labels from records set in the inspector. LoadCarInfo
 * stores the requested type, picks the record matching both vehicle type and difficulty, and
 * ApplyInfo writes its values as text, appending unit suffixes to speed, weight and length.
 */
using System.Linq;
using UnityEngine;

public class InfoPanel : MonoBehaviour {

    #region Variables

    [System.Serializable]
    public class InputFields
	{
		public exSpriteFont speed;
        public exSpriteFont steering;
        public exSpriteFont axles;
		public exSpriteFont weight;
        public exSpriteFont lenght;
	}

    [System.Serializable]
    public class VehicleInfo
    {
        public GameDifficulty gameMode;
        public VehicleType carType;
        public float speed;
        public string steering;
        public float length;
        public float weight;
        public float axles;   
    }

    // A class that holds quick presets for units to display
	[System.Serializable]
	public class Units
	{
        public string speed = "mph";
		public string weight = "tn";
        public string length = "m";
 	}

    public InputFields inputFields;
    public Units units;
    public VehicleType  previewCarType;
    public VehicleInfo[] vehicleInfos;

    #endregion

    #region API


    public  void LoadCarInfo(VehicleType type, GameDifficulty mode)
    {
        previewCarType = type;
       
      // Only the first match is used when duplicates exist; FirstOrDefault yields null when none
      // match, so the labels keep their previous text while previewCarType is still updated.
      VehicleInfo found = vehicleInfos.FirstOrDefault(x => x.carType == type && x.gameMode == mode);
        if (found != null)
            ApplyInfo(found);
        else
            Debug.Log("INFO NOT FOUND");
    }

    #endregion

    #region Internal

    void ApplyInfo(VehicleInfo info)
    {
        // Numbers are joined to units with no space, so speed 60 shows "60mph"; axles get no unit
        // and steering is shown as-is.
        inputFields.speed.text = info.speed.ToString() + units.speed;
        inputFields.steering.text = info.steering;
        inputFields.axles.text = info.axles.ToString();
        inputFields.weight.text = info.weight.ToString() + units.weight;
        inputFields.lenght.text = info.length.ToString() + units.length;
    }

    #endregion
}
