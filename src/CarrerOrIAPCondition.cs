/*
 * Button condition that passes when the item or its dependencies are bought or the career for
 * gameMode is finished, and otherwise opens menuPopupName and fails.
 */
using System.Collections.Generic;
using IAP;
using ParkingGame.Gameplay.GameCenter;
using ParkingGame.Scoring;

public class CarrerOrIAPCondition : ButtonCondition
{
	public IAPItemID itemID;

	public GameMode gameMode;

	public string menuPopupName;

	private List<LevelScoreData> CurrentModeScoreData;

	public override bool IsFullfiled()
	{
		if (StoreManager.Instance.ItemOrDependenciesPurchaseCheck(this.itemID) || this.isCarrerCompleted())
		{
			return true;
		}
		MenuManager.Instance.OpenMenu(this.menuPopupName, true);
		return false;
	}

	/// <summary>
	/// Uses Normal difficulty and Car0 scores; the career counts as finished when no level is still
	/// Unlocked, so an empty list also counts.
	/// </summary>
	private bool isCarrerCompleted()
	{
		this.CurrentModeScoreData = LevelScoreDataManager.Instance.LoadModeScores(this.gameMode, GameDifficulty.Normal, VehicleType.Car0);
		bool result = true;
		for (int i = 0; i < this.CurrentModeScoreData.Count; i++)
		{
			if (this.CurrentModeScoreData[i].LevelState == GameLevelState.Unlocked)
			{
				result = false;
			}
		}
		return result;
	}
}
