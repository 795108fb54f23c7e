using System;
using UnityEngine;

/// <summary>
/// A bar of elements showing a value from 0 to 1: the first Value × elements are shown. A finger on its
/// ObserverCollider sets the value from where it touches along the collider's width.
/// </summary>
[RequireComponent(typeof(ObserverCollider))]
public class ElementsBar : MonoBehaviour
{
	public GameObject[] elements;

	float value;

	public event Action<float> ValueChange;

	public float Value
	{
		get { return value; }
		set
		{
			this.value = Mathf.Clamp01(value);
			int shown = Mathf.RoundToInt(this.value * elements.Length);
			for (int i = 0; i < elements.Length; i++)
			{
				elements[i].SetActive(i < shown);
			}
			if (ValueChange != null)
			{
				ValueChange(this.value);
			}
		}
	}

	void Awake()
	{
		ObserverCollider observer = GetComponent<ObserverCollider>();
		observer.TouchDown += SetFromTouch;
		observer.Moving += SetFromTouch;
	}

	void SetFromTouch(ObserverTouch touch)
	{
		Bounds area = GetComponent<Collider>().bounds;
		Value = Mathf.InverseLerp(area.min.x, area.max.x, touch.worldPosition.x);
	}
}
