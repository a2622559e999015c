/// <summary>game server reply separators: rows (UNIT) and their columns (FIELD)</summary>
public class ServerConst
{
	public const char UNIT = '\u0001';
	public const char FIELD = '\u0002';
}
