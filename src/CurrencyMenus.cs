/// <summary>
/// The shop menus' shared choice: the vehicle the player looks at.
/// </summary>
public static class CurrencyMenus
{
	public static VehicleType vehicleType;
}
