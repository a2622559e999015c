using System.Collections.Generic;

public partial class CPlayer
{
	/// <summary>string-switch tables Init builds on first use: active item effect (lt) and buff stat (lu) to case number</summary>
	static Dictionary<string, int> lt, lu;
}
