using UnityEngine;

/// <summary>
/// What a button on the same object does when it is pressed.
/// </summary>
public class ButtonCommand : MonoBehaviour
{
	protected virtual void Awake()
	{
		GetComponent<Button>().Pressed += HandlePressed;
	}

	protected virtual void HandlePressed(Button button)
	{
	}
}
