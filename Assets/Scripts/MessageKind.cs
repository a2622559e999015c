/// <summary>the kinds DisplayMessage(int nDv) shows; OverAndBack (1) = the party is dead, the game is over</summary>
public static class MessageKind
{
	public const int OverAndBack = 1;
}
