using System;

/// <summary>
/// A hook run when the level selection opens; whoever needs to react sets it.
/// </summary>
public static class Minotia_HanHua
{
	public static Action HanHuaEvent;
}
