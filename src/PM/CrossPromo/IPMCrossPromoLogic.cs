/// <summary>
/// Chooses which promoted app to show.
/// </summary>
public interface IPMCrossPromoLogic
{
	void AddApplication(PMCrossPromoApplication app);

	PMCrossPromoApplication GetNextApp();

	/// <summary>
	/// lastApp is optional and defaults to null.
	/// </summary>
	PMCrossPromoApplication GetNextAppWithBanner(PMCrossPromoApplication lastApp = null);

	PMCrossPromoApplication GetNextAppWithScreenAd();

	PMCrossPromoApplication GetNextAppWithVideoAd();

	PMCrossPromoApplication GetNextAppWithInterstitialVideoAd();

	void CrossPromoWasClicked(PMCrossPromoApplication app);

	bool CanShowApp(PMCrossPromoApplication app);
}
