using System.Collections.Generic;

public partial class CPlayer
{
	/// <summary>string-switch tables Init builds on first use: active item effect and buff stat to case number</summary>
	static Dictionary<string, int> m_dicEffectCase, m_dicStatCase;
}
