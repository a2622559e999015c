// Stand-in for UnityEngine.WWWForm: the game only takes its headers (a Hashtable) to add its own.
using System.Collections;

namespace UnityEngine
{
	public class WWWForm
	{
		/// <summary>A new table holding the form's content type, as Unity gives.</summary>
		public Hashtable headers
		{
			get { return new Hashtable { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}
	}
}
