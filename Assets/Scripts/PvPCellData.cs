/// <summary>
/// Arena hero cell data.
/// </summary>
public class PvPCellData : IReuseCellData
{
	/// <summary>
	/// The index of cells
	/// </summary>
	public int m_Index;

	/// <summary>
	/// The hero VO.
	/// </summary>
	public CHeroVO heroVO;

	public EventDelegate onClickHero;

	/// <summary>
	/// Gets or sets the index.
	/// </summary>
	/// <value>The index.</value>
	public int Index
	{
		get
		{
			return m_Index;
		}
		set
		{
			m_Index = value;
		}
	}
}
