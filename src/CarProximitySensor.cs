/*
 * Marker component carrying a camera position relative to the car.
 */
using ParkingGame.Cameras;
using UnityEngine;

public class CarProximitySensor : MonoBehaviour
{
	public RelativeCameraPosition relativePosition;
}
