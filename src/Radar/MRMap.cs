/// <summary>
/// The map view: a radar of its own, over the whole level.
/// </summary>
public class MRMap : MRRadar
{
	public new static MRMap Instance { get; private set; }

	protected override void Awake()
	{
		Instance = this;
	}
}
