using System.Linq;

namespace InputManagement
{
	/// <summary>Which controls a device's profile maps: the menus' or the driving's.</summary>
	public enum ProfileState
	{
		Gameplay,
		Menu
	}

	/// <summary>Which devices steer the game.</summary>
	public enum InputMode
	{
		Everything,
		TouchOnly
	}

	/// <summary>A device that controls the game.</summary>
	public interface IInputDevice
	{
		void SetProfileState(ProfileState profileState);
	}

	/// <summary>
	/// A device the input plug-in reports; a profile state switches it to the profile that the settings name
	/// for its kind and that state, or else to the profile named as the state.
	/// </summary>
	public class PluginInputDevice : IInputDevice
	{
		readonly InControl.InputDevice device;
		readonly InputManagerSettings settings;

		public PluginInputDevice(InControl.InputDevice device, InputManagerSettings settings)
		{
			this.device = device;
			this.settings = settings;
		}

		public InControl.InputDevice Device
		{
			get { return device; }
		}

		public void SetProfileState(ProfileState profileState)
		{
			AlternativeProfileConfiguration alternative = settings == null ? null : settings.inControlSettings.alternativeDeviceProfiles
				.Where(profiles => profiles.deviceName == device.Name)
				.SelectMany(profiles => profiles.deviceProfilesConfiguration)
				.FirstOrDefault(configuration => configuration.profileState == profileState);
			device.ProfileName = alternative != null ? alternative.profileName : profileState.ToString();
		}
	}
}
