using UnityEngine;
using System.Collections;
using ParkingGame.Gameplay;

/// <summary>
/// Handles pausing of the game, when opening the pause manager
/// </summary>
public class PauseManager : MonoBehaviour
{	
	/// <summary>
	/// The pause state before the pause menu was opened
	/// </summary>
	public bool pauseStateBeforeMenuOpen;
	
	/// <summary>
	/// Is set to true if the application is currently being paused
	/// </summary>
	private bool applicationBeingPaused = false;
	
	public string menuName = "PauseMenu";
	
	/// <summary>
	/// Adds the callbacks for pausing
	/// </summary>
	private void Start()
	{
		MenuManager.Instance.MenuOpen += HandleMenuManagerInstanceMenuOpen;
		MenuManager.Instance.MenuClose += HandleMenuManagerInstanceMenuClose;
		
		GameManager.Instance.LevelLoaded += HandleLevelLoaded;
	}
	
	/// <summary>
	/// Called when application is either paused or resumed
	/// </summary>
	/// <param name='pause'>
	/// If <c>true</c> the application is being paused, otherwise it has been resumed
	/// </param>
	private IEnumerator OnApplicationPause(bool pause)
	{
        // Only opens the pause menu on suspend if play is running or a resume countdown is in
        // progress, and never over the end-game screens.
        if (GameManager.Instance != null && (!GameManager.Instance.IsPaused || MessageManager.Instance.CountDownRunning) &&
            GameManager.Instance.GameState != GameState.EndGameScreen &&
            GameManager.Instance.GameState != GameState.EndGameAnimation &&
            pause)
		{
			MessageManager.Instance.StopCountDown();
            // Flags the following menu-open callback to pause without the animated transition.
            applicationBeingPaused = true;
            MenuManager.Instance.OpenMenu(menuName, false);
		}

        if (AudioManager.Instance.Pause)
        {
            if (pause)
            {
                // Muting the listener covers audio while the app is suspended, since the game's
                // own pause may not take effect before suspension.
                AudioListener.volume = 0f;
            }
            else
            {
                // On resume the pause is reapplied a few frames later, and only if audio is still
                // paused by then.
                yield return this.StartCoroutine(ParkingGame.Util.WaitForFrames(3));

                if (AudioManager.Instance.Pause)
                {
                    AudioManager.Instance.PauseImmediate();
                }
            }
        }
		
		yield return 0;
		yield break;
	}
	
	/// <summary>
	/// Unity's OnDestroy method. Releases callback references
	/// </summary>
	private void OnDestroy()
	{
		MenuManager.Instance.MenuOpen -= HandleMenuManagerInstanceMenuOpen;
		MenuManager.Instance.MenuClose -= HandleMenuManagerInstanceMenuClose;
		
		if(GameManager.Instance != null)
		{
			GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
		}
	}
	
	/// <summary>
	/// Handles level loaded
	/// </summary>
	private void HandleLevelLoaded ()
	{
		pauseStateBeforeMenuOpen = false;
	}
	
	/// <summary>
	/// Handles pausing when menu is open
	/// </summary>
	protected virtual void HandleMenuManagerInstanceMenuOpen (MenuWindow menu)
	{
		// Ignores other menus and reopening while a prior pause state is already recorded.
		if (!this.pauseStateBeforeMenuOpen && menu.name == menuName)
		{
		    if (MenuManager.Instance.WindowsInCycle==0 && GameManager.Instance.GameState!=GameState.EndGameScreen)
		    {
		        // A running countdown counts as unpaused, so closing the menu will restart the
		        // countdown rather than stay paused.
		        this.pauseStateBeforeMenuOpen = GameManager.Instance.IsPaused && !MessageManager.Instance.CountDownRunning;
		        MessageManager.Instance.StopCountDown();

                if(applicationBeingPaused)
                {
                    GameManager.Instance.PauseLevelImmediate();
                    this.applicationBeingPaused = false;
                }
                else
                {
                    GameManager.Instance.PauseLevel(true);
                }
		    }
		}
	}
	
	/// <summary>
	/// Handles pausing when menu closed
	/// </summary>
	protected virtual void HandleMenuManagerInstanceMenuClose (MenuWindow menu)
	{
		// Only handles the pause menu closing as the last window, while the level is still paused.
		if (GameManager.Instance != null && GameManager.Instance.GameState != GameState.EndGameScreen && MenuManager.Instance.WindowsInCycle==0 && GameManager.Instance.IsPaused && menu.name == menuName)
		{
		    if (!this.pauseStateBeforeMenuOpen )
            {
                if(GameManager.Instance.GameState == GameState.Playing)
                {
                    // The same handler serves finish and cancel and unsubscribes itself, so the
                    // level is resumed once per countdown.
                    MessageManager.Instance.CountdownFinished += HandleCountdownOver;
                    MessageManager.Instance.CountdownCanceled += HandleCountdownOver;
                    MessageManager.Instance.PlayCountDown();
                }
                else
                {
                    GameManager.Instance.PauseLevel(false);
                }
	        }
            
	        // Reset so the next open records a fresh state.
	        this.pauseStateBeforeMenuOpen = false;
		}
	}
	
    private void HandleCountdownOver()
    {
        MessageManager.Instance.CountdownFinished -= HandleCountdownOver;
        MessageManager.Instance.CountdownCanceled -= HandleCountdownOver;
        
        GameManager.Instance.PauseLevel(false);
    }
}
