using UnityEngine;

/// <summary>The base of the GUI components that set themselves up in an Awake their subclasses extend.</summary>
public class StoringMonoBehaviour : MonoBehaviour
{
	protected virtual void Awake()
	{
	}
}
