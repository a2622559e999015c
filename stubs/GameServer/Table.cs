// Stand-in for the game server / Mobblo portal: one plain data file (data/NAME.tsv) held in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// A tab-separated file: the first line names the columns, every other line is a row.
/// Lines starting with '#' and empty lines are skipped.
/// </summary>
public class Table
{
	public string Name;
	public string[] Cols;
	public List<string[]> Rows = new List<string[]>();

	public static Table Load(string sPath)
	{
		Table tbl = new Table { Name = Path.GetFileNameWithoutExtension(sPath) };
		foreach (string sLine in File.ReadAllLines(sPath))
		{
			if (sLine.Length == 0 || sLine[0] == '#')
				continue;
			string[] arr = sLine.Split('\t');
			if (tbl.Cols == null)
				tbl.Cols = arr;
			else
				tbl.Rows.Add(arr.Length < tbl.Cols.Length ? arr.Concat(Enumerable.Repeat("", tbl.Cols.Length - arr.Length)).ToArray() : arr);
		}
		return tbl;
	}

	public int Col(string sCol)
	{
		int n = Array.IndexOf(Cols, sCol);
		if (n < 0)
			throw new KeyNotFoundException(Name + " has no column " + sCol);
		return n;
	}

	public string Get(string[] row, string sCol) { return row[Col(sCol)]; }

	public int Int(string[] row, string sCol) { return int.Parse(row[Col(sCol)]); }

	public void Set(string[] row, string sCol, object val) { row[Col(sCol)] = Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture); }

	/// <summary>Rows whose columns equal the given values, e.g. Where("Acnt", 1, "Team", 0).</summary>
	public List<string[]> Where(params object[] arrKv)
	{
		return Rows.Where(row => Match(row, arrKv)).ToList();
	}

	public string[] Find(params object[] arrKv)
	{
		return Rows.FirstOrDefault(row => Match(row, arrKv));
	}

	/// <summary>One more than the highest number in the column (1 for none): the number of a new row.</summary>
	public int Next(string sCol)
	{
		return Rows.Select(row => int.Parse(row[Col(sCol)])).DefaultIfEmpty(0).Max() + 1;
	}

	public string[] Add(params object[] arrVals)
	{
		string[] row = arrVals.Select(v => Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
		Rows.Add(row);
		return row;
	}

	bool Match(string[] row, object[] arrKv)
	{
		for (int i = 0; i < arrKv.Length; i += 2)
		{
			if (row[Col((string)arrKv[i])] != Convert.ToString(arrKv[i + 1], System.Globalization.CultureInfo.InvariantCulture))
				return false;
		}
		return true;
	}
}
