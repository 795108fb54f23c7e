/*
 * Waits two frames after Start, then calls ApplicationInitialization.InitInstance.
 */
using UnityEngine;
using System.Collections;
using ParkingGame;

public class LoadSceneAfterInit : MonoBehaviour {

	IEnumerator Start()
	{
		yield return StartCoroutine(Util.WaitForFrames(2));
		ApplicationInitialization.InitInstance();
	}
}
