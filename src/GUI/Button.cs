using System;
using UnityEngine;

/// <summary>
/// A touch button: a finger lifted on its ObserverCollider presses it.
/// </summary>
[RequireComponent(typeof(ObserverCollider))]
public class Button : MonoBehaviour
{
	public event Action<Button> Pressed;

	protected virtual void Awake()
	{
		GetComponent<ObserverCollider>().TouchUp += touch => OnButtonDown();
	}

	protected virtual void OnButtonDown()
	{
		if (Pressed != null)
		{
			Pressed(this);
		}
	}
}
