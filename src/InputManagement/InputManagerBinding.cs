/*
 * Maps game and menu events to InputManager profile states. Opening a menu in the game scene
 * selects Menu. Closing the last menu window with no popup, while playing or waiting for the
 * player, selects Gameplay. Finishing the load of the menu scene selects Menu. Bind is called from
 * InputManager.Initialize and needs MenuManager.Instance to exist at that point.
 */
using UnityEngine;
using ParkingGame.Gameplay;

namespace InputManagement
{
    public class InputManagerBinding
    {
        public static void Bind()
        {
            GameManager.InstanceInit += HandleGameManagerInstanceInit;
            UnitySceneManager.LoadSceneFinished += HandleLoadSceneFinished;
            MenuManager.Instance.MenuOpen += HandleMenuOpen;
            MenuManager.Instance.MenuClosed += HandleMenuClosed;
        }

        private static void HandleGameManagerInstanceInit()
        {
            // Subscribed only after the GameManager instance has initialised.
            GameManager.Instance.GameStateChanged += HandleGameStateChanged;
        }

        private static void HandleGameStateChanged(GameState gameState)
        {
        }

        private static void HandleMenuOpen(MenuWindow menuWindow)
        {
            if (UnitySceneManager.CurrentSceneEquals(UnitySceneManager.GameSceneName))
            {
                InputManager.SetProfileState(ProfileState.Menu);
            }
        }

        private static void HandleMenuClosed(MenuWindow menuWindow)
        {
            if (UnitySceneManager.CurrentSceneEquals(UnitySceneManager.GameSceneName)
                && MenuManager.Instance.WindowsInCycle == 0
                && MenuManager.Instance.CurrentPopupMenu == null)
            {
                // In any other game state the profile stays Menu after the menus close.
                if (GameManager.Instance.GameState == GameState.Playing
                    || GameManager.Instance.GameState == GameState.WaitingForPlayer)
                {
                    InputManager.SetProfileState(ProfileState.Gameplay);
                }
            }
        }

        private static void HandleLoadSceneFinished(string sceneName)
        {
            if (UnitySceneManager.CurrentSceneEquals(UnitySceneManager.MenuSceneName))
            {
                InputManager.SetProfileState(ProfileState.Menu);
            }
        }
    }
}
