/*
 * Holds the settings for a camera intro animation. For each of pitch, yaw, distance and target
 * offset there is an enable flag, a speed and a start value. A settings class for the editor tool
 * keeps the last selected animation and view, the visibility switches for its panels, and one
 * embedded set of animation values.
 */
using System;
using UnityEngine;
using ParkingGame;

namespace ParkingGame.IntroCameraAnimation
{
public class IntroCameraAnimData
{

    /// <summary>
    /// Every animation starts off disabled with zero speed and start values. The target offset is
    /// an identity transform at the origin with unit scale, and the name is a placeholder.
    /// </summary>
    public IntroCameraAnimData()
    {
        targetOffsetStart = new TransformValue( Vector3.zero, Quaternion.identity, Vector3.one );
        distanceAnimEnable = false;
        distanceSpeed = 0;
        distanceStart = 0;
        name = "anim test";
        pitchAngleStart = 0;
        pitchAnimEnable = false;
        pitchSpeed = 0;
        targetOffsetAnimEnable = false;
        targetOffsetSpeed = 0;
        yawAngleStart = 0;
        yawAnimEnable = false;
        yawSpeed = 0;
    }

    public string name { get; set; }
    public bool pitchAnimEnable { get; set; }
    public float pitchSpeed { get; set; }
    public float pitchAngleStart { get; set; }

    public bool yawAnimEnable { get; set; }
    public float yawSpeed { get; set; }
    public float yawAngleStart { get; set; }

    public bool distanceAnimEnable { get; set; }
    public float distanceSpeed { get; set; }
    public float distanceStart { get; set; }

    public bool targetOffsetAnimEnable { get; set; }
    public TransformValue targetOffsetStart { get; set; }
    public float targetOffsetSpeed { get; set; }


}


[Serializable]
public class IntroCameraAnimManagerSettings : ToolSettings
{
    /// <summary>
    /// As a static field it is not serialized with the settings, so every instance shares this
    /// asset file name.
    /// </summary>
    public static readonly string settingsAsset = "IntroCameraAnimManagerSettings.asset";

    public int lastSelectedAnim;
    public string lastSelectedAnimView;

    /// <summary>
    /// The panel switches default to visible, except showMisc, which defaults to false.
    /// </summary>
    [Serializable]
    public class IntroAnimElementSwitches
    {
        public bool showMisc;
        public bool mainPanel = true;
        public bool showSave = true;
        public bool showLoad = true;
        public bool showSettings = true;
    }
    public IntroAnimElementSwitches animSwitches;

    /// <summary>
    /// It is created inline, so each new settings object starts with default animation values
    /// instead of null.
    /// </summary>
    public IntroCameraAnimData introAnimationValues = new IntroCameraAnimData();

	/// <summary>
	/// Starting with an empty string instead of null lets callers compare or display the view name
	/// without a null check.
	/// </summary>
	public IntroCameraAnimManagerSettings(){
		lastSelectedAnimView = string.Empty;
	}
}
} // ParkingGame.IntroCameraAnimation
