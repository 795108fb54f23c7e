/// <summary>The plug-in GUI's drag observer: the game's, on the plug-in GUI's camera, with an instance of its own.</summary>
public class DragObserverPMGUI : DragObserver
{
	public static new DragObserverPMGUI Instance { get; private set; }

	protected override void SetInstance()
	{
		Instance = this;
	}
}
