// Stand-in for the SimpleJson library's JsonObject (a JSON object as a string-keyed dictionary).
using System.Collections.Generic;

namespace SimpleJson
{
	/// <summary>A missing key throws KeyNotFoundException on read; ToString gives the object as JSON text.</summary>
	public class JsonObject : Dictionary<string, object>
	{
		public override string ToString()
		{
			return SimpleJson.SerializeObject(this);
		}
	}
}
