using System;
using System.Text.Json;

namespace LuaFramework {
	/// <summary>
	/// Version-check reply, e.g. {"url":"http://..."}: where the new package is.
	/// </summary>
	[Serializable]
	public class NewVersionJsonParse {
		public string url;

		public static NewVersionJsonParse CreateFromJSON(string jsonString) {
			return JsonSerializer.Deserialize<NewVersionJsonParse>(jsonString, new JsonSerializerOptions { IncludeFields = true });
		}
	}
}
