/*
 * Shows a hint in a speech bubble on the loading screen and sizes the bubble's border to fit the
 * text. Hints come from a HintsDataManager created in Awake, filtered by the current game mode,
 * and the chosen index is stored in GameSettings.CurrentHint. The box reacts to the menu manager
 * opening the "Loading" menu, and it also offers an on-screen button that switches to another
 * random hint.
 */
using UnityEngine;
using Settings;

public class HintsBox : MonoBehaviour
{
    public TextDisplayMode displayMode;
    public exSpriteBorder border;
    public exSpriteFont hintFont;
    /// <summary>
    /// Added to the scaled text size, so even an empty hint keeps a 300 by 150 bubble.
    /// </summary>
    public Vector2 bubblePaddingSize = new Vector2(300, 150);//size in pixels

    /// <summary>
    /// Counts loading screens shown outside the loading scene; only the very first one shows the
    /// stored hint instead of a random one.
    /// </summary>
    private int loadingScreenCounter = 0;

    private HintsDataManager hintDataManager;

    private CorneredElement corneredElement;
    private CorneredElement CorneredElement
    {
        get
        {
            if (corneredElement == null)
            {
                corneredElement = GetComponent<CorneredElement>();
            }
            return corneredElement;
        }
    }



    private void Awake()
    {
        hintDataManager = new HintsDataManager();
        MenuManager.Instance.MenuOpened += HandleMenuManagerInstanceMenuOpen;
    }

    void OnGUI()
    {
        if (GUI.Button(new Rect(0, 0, 200, 200), "NEXT"))
        {
            ChangeHintToRandom();
        }
    }

    private void OnDestroy()
    {
        MenuManager.Instance.MenuOpened -= HandleMenuManagerInstanceMenuOpen;
    }

    private void HandleMenuManagerInstanceMenuOpen(MenuWindow menu)
    {
        if (menu.name == "Loading")
        {
            // The box is hidden while the current scene is the loading scene itself and shown
            // again in any other scene.
            if (UnitySceneManager.CurrentSceneName == UnitySceneManager.LoadingSceneName)
            {
                if (gameObject.activeInHierarchy)
                {
                    gameObject.SetActive(false);
                }
            }
            else
            {
                if (!gameObject.activeInHierarchy)
                {
                    gameObject.SetActive(true);
                }

                // On the first loading screen outside the main menu scene, the hint already stored
                // in GameSettings.CurrentHint is shown; every later loading screen, and any shown
                // from the menu scene, picks a new random hint.
                if (loadingScreenCounter > 0 || UnitySceneManager.CurrentSceneName == UnitySceneManager.MenuSceneName)//do not show run hint in main menu and not after first run
                {
                    ChangeHintToRandom();
                }
                else
                {
                    hintFont.text = TextUtils.ApplyDisplayMode(hintDataManager.GetHint(GameSettings.Instance.levelSettings.GameMode , GameSettings.Instance.CurrentHint).text, displayMode);
                    UpdateVisuals();
                }

                loadingScreenCounter++;
            }
        }
    }

    private void ChangeHintToRandom()
    {
        Hint hint = hintDataManager.GetRandomHint(GameSettings.Instance.levelSettings.GameMode);
        // The random index is saved so the same hint can be looked up again later through GetHint.
        GameSettings.Instance.CurrentHint = hint.index;
        hintFont.text = TextUtils.ApplyDisplayMode(hint.text, displayMode);
        UpdateVisuals();
    }

    private void UpdateVisuals()
    {
        hintFont.Commit();
        // The font's bounding rect is scaled by 10 before the padding is added: a text 20 wide and
        // 4 high gives a border of 20 × 10 + 300 = 500 by 4 × 10 + 150 = 190.
        border.width = hintFont.boundingRect.width * 10f + bubblePaddingSize.x;
        border.height = hintFont.boundingRect.height * 10f + bubblePaddingSize.y;
        border.Commit();
    }
}
