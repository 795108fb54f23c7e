/*
 * Draws a two-button modal popup with Unity's immediate-mode GUI, sized and skinned for big or
 * small screens. Initialize must run first, because it computes the rectangles and loads the skin
 * that OnGUI uses. ShowPMPopup stores the texts, turns drawing on and raises
 * DisableAllTouchesEvent. Clicking either button turns drawing off, raises EnableAllTouchesEvent,
 * then raises ClickButtonEvent with that button's text.
 */
using UnityEngine;

public class PMPopup : MonoBehaviour 
{
	/// <summary>
	/// OnGUI draws only while this is true; a button click clears it.
	/// </summary>
	private bool usePMPopup;
	private bool bigPopup;
	private GUISkin popupSkin;
	private Rect box;
	private Rect label;
	private Rect icon;
	private Rect[] buttonRects;
    private PopupParams popupParams;

    private struct PopupParams
    {
        public string title;
        public string message;
        public string[] buttons;
    }

    #region ____________________API____________________

    public event AdAction DisableAllTouchesEvent;

    public event AdAction EnableAllTouchesEvent;

    public event AdActionString ClickButtonEvent;
    
    private void OnDisableAllTouches()
    {
        if (DisableAllTouchesEvent != null) 
        {
            DisableAllTouchesEvent ();
        }
    }

    private void OnEnableAllTouches()
    {
        if (EnableAllTouchesEvent != null) 
        {
            EnableAllTouchesEvent ();
        }
    }

    private void OnClickButton(string button)
    {
        if (ClickButtonEvent != null) 
        {
            ClickButtonEvent (button);
        }
    }

    /// <summary>
    /// Screen size is read only here, so the layout does not follow later changes in resolution.
    /// </summary>
    public virtual void Initialize(Transform parent)
	{
		if (parent != null) 
		{
			transform.parent = parent;
		}
		PrepareParameters();
	}

	/// <summary>
	/// buttons needs at least two entries, because OnGUI always draws indexes 0 and 1.
	/// </summary>
	public virtual void ShowPMPopup(string title, string message, string[] buttons)
	{
		StartPMPopup (title, message, buttons);
	}
	#endregion

	protected void StartPMPopup(string title, string message, string[] buttons)
	{
        popupParams.title = title;
        popupParams.message = message;
        popupParams.buttons = buttons;
        usePMPopup = true;
        OnDisableAllTouches ();
	}

	protected void PrepareParameters()
	{
        if(PM.Utils.PMLogger.DEBUG)
		    PM.Utils.PMLogger.Log("ACHTUNG PreparePMPopupParameters");

		// Both sides must exceed 1000 pixels: 1920x1080 gets the 600x300 retina popup, while
		// 1280x720 gets the 300x150 one.
		if(Screen.width > 1000 && Screen.height > 1000)
		{
            bigPopup = true;
        }
		else
		{
            bigPopup = false;
		}

		float width;
		float height;
		if(bigPopup)
		{
			width = 600f;
			height = 300f;
			popupSkin = Resources.Load("PluginManager/NativeIOS7Skin/NativeIOS7Skin_retina") as GUISkin;
		}
		else
		{
			width = 300f;
			height = 150f;
			popupSkin = Resources.Load("PluginManager/NativeIOS7Skin/NativeIOS7Skin") as GUISkin;
		}
		PreparePopupRects(width, height);
	}
	
	private void PreparePopupRects(float width, float height)
	{
        if(PM.Utils.PMLogger.DEBUG)
		    PM.Utils.PMLogger.Log("ACHTUNG PreparePopupRects");

		float centerX = Screen.width/2;
		float centerY = Screen.height/2;

		box = new Rect(centerX - width/2, centerY - height/2, width, height);
		float space = width * 0.01f;
		buttonRects = new Rect[2];
		// For a 300x150 popup, space is 3, so each button is 145.5 wide and 45 high with its top
		// 102 below the box top; the second starts 1.5 right of center.
		buttonRects[0] = new Rect(box.x + space, box.y + height*0.7f - space, width*0.5f-1.5f*space, height*0.3f);
		buttonRects[1] = new Rect(centerX + space/2, box.y + height*0.7f - space, width*0.5f-1.5f*space, height*0.3f);
		// Same case: the label starts 30 below the box top and is 102 - 30 - 6 = 66 high.
		float labelHeight = buttonRects[0].y - box.y - height*0.2f - 2*space;
		label = new Rect(box.x + space, box.y + height*0.2f, width - space, labelHeight);
	}

	void OnGUI ()
	{
		if(usePMPopup)
		{
			GUI.skin = popupSkin;
			GUI.Box(box, popupParams.title);
			GUI.Label(label , popupParams.message);

			if (GUI.Button(buttonRects[0], popupParams.buttons[0])) 
			{
                OnEnableAllTouches ();
				usePMPopup = false;
                OnClickButton(popupParams.buttons[0]);
			}
			if (GUI.Button(buttonRects[1], popupParams.buttons[1])) 
			{
                OnEnableAllTouches ();
				usePMPopup = false;
                OnClickButton(popupParams.buttons[1]);
			}
			// Clears the skin so later GUI code in the frame draws with the default skin.
			GUI.skin = null;
		}
	}
}
