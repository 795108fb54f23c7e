using UnityEngine;

public class OpenGameModeMenuOrSkipToLevelsMenu : ButtonCommand {
    public string levelsMenuName = "Levels";
    public string gameModeMenuName = "GameMode";

    protected override void HandlePressed(Button button) {
        base.HandlePressed(button);

        // Check if any game mode IAP items are purchased
        if (IAP.StoreManager.Instance.ItemOrDependenciesPurchaseCheck(IAP.IAPItemID.iap_level_Baby) ||
            IAP.StoreManager.Instance.ItemOrDependenciesPurchaseCheck(IAP.IAPItemID.iap_level_Kids) ||
            IAP.StoreManager.Instance.ItemOrDependenciesPurchaseCheck(IAP.IAPItemID.iap_level_Fun)) {
            // Open the game mode selection menu
            MenuManager.Instance.OpenMenu(gameModeMenuName, true);
        } else {
            // Set default game difficulty and go directly to levels
            Settings.GameSettings.Instance.levelSettings.GameDifficulty = GameDifficulty.Normal;
            // Without a mode purchase the difficulty is forced to Normal, overriding any earlier
            // value.
            MenuManager.Instance.OpenMenu(levelsMenuName, true);
        }

        // Raised on both branches, after whichever menu has opened.
        HanHuaLevelPanel();
    }
    public  void HanHuaLevelPanel()
{
        // With no subscribers the event is null, and invoking it would throw.
        if (Minotia_HanHua.HanHuaEvent == null) return;

        Minotia_HanHua.HanHuaEvent.Invoke();

}
}
