using UnityEngine;

/// <summary>
/// Cell of a UIReuseGrid: draws the IReuseCellData the grid gives it.
/// </summary>
public abstract class UIReuseScrollViewCell : MonoBehaviour
{
	/// <summary>
	/// Updates the data.
	/// </summary>
	/// <param name="CellData">Cell GetData.</param>
	public abstract void UpdateData(IReuseCellData CellData);
}
