// Stand-in for the SimpleJson library's JsonArray (a JSON array as a list).
using System.Collections.Generic;

namespace SimpleJson
{
	/// <summary>ToString gives the array as JSON text.</summary>
	public class JsonArray : List<object>
	{
		public override string ToString()
		{
			return SimpleJson.SerializeObject(this);
		}
	}
}
