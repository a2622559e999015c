/*
 * Lets a reused cell's data carry a settable Index.
 */
using UnityEngine;

public interface IReuseCellData {
	int Index
	{
		get; set;
	}
	
}
