/*
 * Entry point for local notifications set by weekday, hour and minute. The string overload turns a
 * day spec into a DayOfWeek array through SetDays, then hands it to the array overload. That
 * overload forwards to the instance method on the singleton. Instance creates a GameObject holding
 * the component on first access.
 */
using UnityEngine;
using ValvitixExtension;

public class NotificationWithQuotes : MonoBehaviour
{
#region Static variables

	private static NotificationWithQuotes instance;

#endregion

#region Properties

	private static NotificationWithQuotes Instance
	{
		get
		{
			// The component is created lazily on first access, so callers never place it in a
			// scene themselves.
			if (instance == null)
			{
				GameObject go = new GameObject("NotificationWithQuotes");
				instance = go.AddComponent<NotificationWithQuotes>();
				PluginManager pluginManager = (PluginManager)FindObjectOfType(typeof(PluginManager));
				if (pluginManager != null)
				{
					// Under a PluginManager it shares that object's lifetime. Otherwise it is kept
					// alive across scene loads.
					go.transform.parent = pluginManager.transform;
				}
				else
				{
					DontDestroyOnLoad(go);
				}
			}
			return instance;
		}
	}

#endregion

#region Public methods

	public static void ClearNotifications()
	{
	}

	public static void SetLocalNotifWithDifferentText(string days, int hours, int minutes)
	{
		SetLocalNotifWithDifferentText(SetDays(days), hours, minutes);
	}

	public static void SetLocalNotifWithDifferentText(System.DayOfWeek[] days, int hours, int minutes)
	{
		Instance.setLocalNotifWithDifferentText(days, hours, minutes);
	}

#endregion

#region Private methods

	private void setLocalNotifWithDifferentText(System.DayOfWeek[] days, int hours, int minutes)
	{
	}

	/// <summary>
	/// The presets "mon-fri", "sat-sun" and "mon-sun" map directly to days. Anything else is split
	/// on ';' and read token by token. Example: if the split yields mon, wed and xyz, the result is
	/// [Monday, Wednesday]. Unknown tokens are dropped, and a repeated token gives a repeated day.
	/// </summary>
	private static System.DayOfWeek[] SetDays(string daysString)
	{
		System.DayOfWeek[] days;
		if (daysString == "mon-fri")
		{
			days = new System.DayOfWeek[5] { System.DayOfWeek.Monday, System.DayOfWeek.Tuesday, System.DayOfWeek.Wednesday, System.DayOfWeek.Thursday, System.DayOfWeek.Friday };
		}
		else if (daysString == "sat-sun")
		{
			days = new System.DayOfWeek[2] { System.DayOfWeek.Saturday, System.DayOfWeek.Sunday };
		}
		else if (daysString == "mon-sun")
		{
			days = new System.DayOfWeek[7] { System.DayOfWeek.Monday, System.DayOfWeek.Tuesday, System.DayOfWeek.Wednesday, System.DayOfWeek.Thursday, System.DayOfWeek.Friday, System.DayOfWeek.Saturday, System.DayOfWeek.Sunday };
		}
		else
		{
			string[] splittedDays = daysString.SplitWithoutEmpty(';');
			// The first pass sizes the array and the second fills it. The names counted here must
			// stay the same as those TryStringToDayOfWeek accepts, or the fill index would run
			// past the array.
			int daysLenght = 0;
			for (int i = 0; i != splittedDays.Length; i++)
			{
				if (splittedDays[i] == "mon" ||
					splittedDays[i] == "tue" ||
					splittedDays[i] == "wed" ||
					splittedDays[i] == "thu" ||
					splittedDays[i] == "fri" ||
					splittedDays[i] == "sat" ||
					splittedDays[i] == "sun")
				{
					++daysLenght;
				}
			}

			days = new System.DayOfWeek[daysLenght];
			int day = 0;
			for (int i = 0; i != splittedDays.Length; i++)
			{
				System.DayOfWeek dayOfWeek;
				if (TryStringToDayOfWeek(splittedDays[i], out dayOfWeek))
				{
					days[day] = dayOfWeek;
					++day;
				}
			}
		}

		return days;
	}

	private static bool TryStringToDayOfWeek(string day, out System.DayOfWeek dayOfWeek)
	{
		if (day == "mon")
		{
			dayOfWeek = System.DayOfWeek.Monday;
			return true;
		}
		else if (day == "tue")
		{
			dayOfWeek = System.DayOfWeek.Tuesday;
			return true;
		}
		else if (day == "wed")
		{
			dayOfWeek = System.DayOfWeek.Wednesday;
			return true;
		}
		else if (day == "thu")
		{
			dayOfWeek = System.DayOfWeek.Thursday;
			return true;
		}
		else if (day == "fri")
		{
			dayOfWeek = System.DayOfWeek.Friday;
			return true;
		}
		else if (day == "sat")
		{
			dayOfWeek = System.DayOfWeek.Saturday;
			return true;
		}
		else if (day == "sun")
		{
			dayOfWeek = System.DayOfWeek.Sunday;
			return true;
		}

		// Friday here is only a placeholder for the out parameter. Callers must check the returned
		// false.
		dayOfWeek = System.DayOfWeek.Friday;
		return false;
	}

#endregion
}
