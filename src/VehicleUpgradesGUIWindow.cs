/*
 * Declares a window type deriving from OnGUIWindow that adds no members of its own.
 */
using UnityEngine;

public class VehicleUpgradesGUIWindow : OnGUIWindow
{
    #region Methods

    #endregion Methods
}
