/*
 * Shows checkpoint messages through an exSpriteFont and hides them on game restart and level load.
 * The timed SetMessage overloads show the font, set colors and text, and start a coroutine that
 * hides it after the given time. They first cancel any earlier timer. The untimed overloads change
 * colors and text but never show the font, so they show nothing while it is hidden.
 */
using UnityEngine;
using System.Collections;

public class CheckPointCounter : MonoBehaviour
{
	public exSpriteFont font;
	/// <summary>
	/// This is assigned in Start, so it is null until the first instance's Start runs.
	/// </summary>
	public static CheckPointCounter instance;


	void Start()
	{
		instance = this;
		if(font==null)
		{
			font = GetComponent<exSpriteFont>();
		}
		// GameManager events are subscribed only if GameManager exists when Start runs.
		if(ParkingGame.Gameplay.GameManager.Instance != null)
		{
			ParkingGame.Gameplay.GameManager.Instance.GameRestart += HandleGameRestart;
			ParkingGame.Gameplay.GameManager.Instance.LevelLoaded += HandleLevelLoaded;
		}
	}

	void OnDestroy()
	{
		if(ParkingGame.Gameplay.GameManager.Instance!=null)
		{
			ParkingGame.Gameplay.GameManager.Instance.GameRestart -= HandleGameRestart;
			ParkingGame.Gameplay.GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
		}
	}

	public void HandleGameRestart ()
	{
		Restart();
	}

	public void HandleLevelLoaded()
	{
		Restart();
	}
	
	public void Restart()
	{
		SetFontActive(false);
	}
	
	public void SetFontActive(bool enabled)
	{
		font.enabled = enabled;
	}
	
	public bool GetFontActive()
	{
		return font.enabled;
	}
	
	public void SetColors(Color top,Color bottom)
	{
		font.topColor = top;
		font.botColor = bottom;
	}
	
	public void SetColor(Color targetColor)
	{
		SetColors(targetColor, targetColor);
	}
	
	
	
	public void SetText(string Text)
	{
		font.text = Text;
	}
	
	public string GetText()
	{
		return font.text;
	}
	
	public void SetMessage(Color top,Color bottom,string text)
	{
		SetColors(top,bottom);	
		SetText(text);
	}
	
	/// <summary>
	/// Each call starts its own timer and stops the earlier one, so the newest message stays for its time.
	/// </summary>
	public void SetMessage(Color top,Color bottom,string text,float time)
	{
		StopAllCoroutines();
		if(!GetFontActive())
		{
			SetFontActive(true);
		}
		SetColors(top,bottom);	
		SetText(text);
		StartCoroutine(WaitForDeactivation(time));
	}
	
	/// <summary>
	/// This does not show the font.
	/// </summary>
	public void SetMessage(Color targetColor,string text)
	{
		SetColor(targetColor);
		SetText(text);
	}
	
	public void SetMessage(Color targetColor,string text,float time)
	{
		// This follows the same show, set and time sequence as the two-color timed overload.
		StopAllCoroutines();
		if(!GetFontActive())
		{
			SetFontActive(true);
		}
		SetColor(targetColor);
		SetText(text);
		StartCoroutine(WaitForDeactivation(time));
	}
	
	
	
	/// <summary>
	/// WaitForSeconds uses scaled time, so the font stays visible while Time.timeScale is 0.
	/// </summary>
	private IEnumerator WaitForDeactivation(float time)
	{
		yield return new WaitForSeconds(time);
		SetFontActive(false);
	}
	
}
