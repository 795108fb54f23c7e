/// <summary>The plug-in GUI's drag observer: the game's, on the plug-in GUI's camera.</summary>
public class DragObserverPMGUI : DragObserver
{
}
