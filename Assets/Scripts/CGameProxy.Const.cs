public partial class CGameProxy
{
	/// <summary>server reply separators, as ServerConst</summary>
	public const char DAT_ROW_TOKEN = ServerConst.UNIT;
	public const char DAT_COL_TOKEN = ServerConst.FIELD;

	/// <summary>what DisplayMessage(int) shows: 1 = the player's death</summary>
	public enum MESSAGE_KIND { DEATH = 1 }
}
