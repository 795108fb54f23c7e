using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The player's controls by name: each channel reads, when it is read, the value of the enabled control that
/// now bears its name ("Throttle", "Brakes", "Steer"); a control may register more than once and may be renamed
/// after it registers.
/// </summary>
public class PlayerInput : MonoBehaviour
{
	static PlayerInput instance;

	readonly List<InputControll> controls = new List<InputControll>();

	public static PlayerInput Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<PlayerInput>();
				if (instance == null)
				{
					instance = new GameObject("PlayerInput").AddComponent<PlayerInput>();
				}
			}
			return instance;
		}
	}

	public void RegisterControll(InputControll controll)
	{
		if (!controls.Contains(controll))
		{
			controls.Add(controll);
		}
	}

	/// <summary>The value of the live control with this name that is furthest from rest; 0 when none.</summary>
	public float GetValue(string controlName)
	{
		return controls.Where(c => c != null && c.isActiveAndEnabled && c.name == controlName)
			.Select(c => c.Value).OrderByDescending(Mathf.Abs).FirstOrDefault();
	}

	public float Throttle
	{
		get { return GetValue("Throttle"); }
	}

	public float Brakes
	{
		get { return GetValue("Brakes"); }
	}

	public float Steer
	{
		get { return GetValue("Steer"); }
	}
}
