/*
 * Shows a vehicle's display name on a Label once at start, reading the shared alias table in
 * SetGarageVehicleName and falling back to the enum member name.
 */
using UnityEngine;

public class SetCarRealName : MonoBehaviour
{
    public VehicleType vehicle;
    public Label label;
    // Start is called before the first frame update
    void Start()
    {
        if (label == null)
        {
            label = GetComponent<Label>();
        }


        if (label != null)
        {

            string aliasesString;

            SetGarageVehicleName.aliases.TryGetValue(vehicle, out aliasesString);

            if (aliasesString != null)
            {
                label.Text = aliasesString;
                // Only the alias case also writes the first child's TextMesh; this expects child 0
                // to carry a TextMesh.
                label.transform.GetChild(0).GetComponent<TextMesh>().text = aliasesString;
            }
            else
            {
                label.Text = vehicle.ToString();
            }
        }



    }

}
