/*
 * Holds one level's number with two experience figures, all fixed at construction and read-only
 * afterwards.
 */
using UnityEngine;

public class CLevelVO
{
	public CLevelVO( int nLvl, int nExpr, int nAccExpr )
	{
		this.m_nLvl = nLvl;
		this.m_nExpr = nExpr;
		this.m_nAccExpr = nAccExpr;
	}

	private int m_nLvl;
	private int m_nExpr;
	private int m_nAccExpr;


	public int Level
	{
		get
		{
			return m_nLvl;
		}
	}

	public int Experience
	{
		get
		{
			return m_nExpr;
		}
	}

	/// <summary>
	/// Returns the nAccExpr constructor argument unchanged.
	/// </summary>
	public int TotalExperience
	{
		get
		{
			return m_nAccExpr;
		}
	}
};
