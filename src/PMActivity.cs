/// <summary>
/// Something the plug-in layer does, named by its type; subclasses add what it concerns.
/// </summary>
public class PMActivity
{
	protected PMActivityType activityType;
	protected string toStringValue;

	public PMActivity(PMActivityType activityType)
	{
		this.activityType = activityType;
	}

	public override string ToString()
	{
		return toStringValue ?? (toStringValue = activityType.ToString());
	}
}

public enum PMActivityType
{
	Initialization
}
