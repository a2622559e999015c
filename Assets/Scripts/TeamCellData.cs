/// <summary>
/// Team cell data.
/// </summary>
public class TeamCellData : IReuseCellData
{
	/// <summary>
	/// The index of cells
	/// </summary>
	public int m_Index;

	/// <summary>
	/// The hero VO.
	/// </summary>
	public CHeroVO heroVO;

	public EventDelegate sEventClickMethod;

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
