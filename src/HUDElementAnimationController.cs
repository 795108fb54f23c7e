/*
 * Slides a HUD element in and out in response to story dialogs and the end of a game, driving one
 * GameObjectAnimation. Story events are wired once in Awake and end-of-game events are wired in
 * OnEnable and removed in OnDisable, so only an enabled element reacts to the end of a game. When
 * a dialog starts the element jumps to its last frame, and when the dialog or mission description
 * closes it plays back in reverse. When the end-game animation starts it plays forward, and when
 * the game finishes it can be snapped back to its rewound state. OnDestroy removes every
 * subscription.
 */
using UnityEngine;
using ParkingGame.Story;
using ParkingGame.Gameplay;

public class HUDElementAnimationController : MonoBehaviour
{
    public GameObjectAnimation gameObjectAnimation;
    public GUIMember[] guiMembers;

    public bool placeOnScreenAtEndGame = true;

    void Awake()
    {
        // The closing signal is chosen once here: if a mission description object exists, its
        // close event stands in for the story's DialogFinished, so the reverse animation waits
        // until the description is dismissed.
        if (StoryManager.Instance != null)
        {
            StoryManager.Instance.DialogStarted += HandleDialogStarted;
            if (StoryMissionDecription.Instance != null)
            {
                StoryMissionDecription.Instance.MissionDescriptionClosed += HandleDialogFinished;
            }
            else
            {
                StoryManager.Instance.DialogFinished += HandleDialogFinished;
            }
        }
    }

    void Start()
    {
        // A reference assigned in the inspector takes priority; otherwise the animation must sit
        // on this same object.
        if (gameObjectAnimation == null)
        {
            gameObjectAnimation = GetComponent<GameObjectAnimation>();
        }

        // Rewinding first gives the element a known starting frame before any dialog or end-game
        // event moves it.
        gameObjectAnimation.Rewind();

        // Empty slots in the inspector array are skipped rather than initialized.
        for (int i = 0; i < guiMembers.Length; i++)
        {
            if (guiMembers[i] != null)
            {
                guiMembers[i].Initialize();
            }
        }
    }

    private void HandleDialogFinished()
    {
        if (gameObject.activeInHierarchy)
        {
            gameObjectAnimation.PlayReverse();
        }
    }

    private void HandleDialogStarted()
    {
        if (gameObject.activeInHierarchy)
        {
            gameObjectAnimation.SetLastFrame();
        }
    }

    /// <summary>
    /// Unsubscribes from both dialog-closing events, because Awake may have attached
    /// HandleDialogFinished to either one.
    /// </summary>
    void OnDestroy()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.EndGameAnimationStarted -= HandleAnimationStarted;
        }

        if (GameManager.Instance != null)
        {
            GameManager.Instance.GameFinished -= HandleGameFinished;
        }

        if (StoryManager.Instance != null)
        {
            StoryManager.Instance.DialogStarted -= HandleDialogStarted;
            StoryManager.Instance.DialogFinished -= HandleDialogFinished;
        }

        if (StoryMissionDecription.Instance != null)
        {
            StoryMissionDecription.Instance.MissionDescriptionClosed -= HandleDialogFinished;
        }
    }

    /// <summary>
    /// Subscribed here rather than in Awake so that a disabled element stops receiving end-game
    /// events until it is enabled again.
    /// </summary>
    void OnEnable()
    {
        GameManager.Instance.EndGameAnimationStarted += HandleAnimationStarted;
        GameManager.Instance.GameFinished += HandleGameFinished;
    }

    void OnDisable()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.EndGameAnimationStarted -= HandleAnimationStarted;
        }

        if (GameManager.Instance != null)
        {
            GameManager.Instance.GameFinished -= HandleGameFinished;
        }
    }

    void HandleAnimationStarted()
    {
        if (gameObjectAnimation != null)
        {
            gameObjectAnimation.Play();
        }
    }

    void HandleGameFinished()
    {
        // With placeOnScreenAtEndGame off, the element keeps whatever frame the end-game animation
        // left it on.
        if (gameObjectAnimation != null && placeOnScreenAtEndGame)
        {
            gameObjectAnimation.Stop();
            gameObjectAnimation.Rewind();
        }
    }
}
