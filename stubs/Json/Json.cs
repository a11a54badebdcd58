//Stand-in for the Json parser that the game's scripts call (Json.Deserialize), handing on to System.Text.Json.
using System.Collections.Generic;
using System.Text.Json;

public static class Json
{
	//objects become Dictionary<string, object>, arrays List<object>, whole numbers long, other numbers double; text that is not JSON gives null
	public static object Deserialize(string json)
	{
		try
		{
			using (JsonDocument document = JsonDocument.Parse(json))
				return Convert(document.RootElement);
		}
		catch
		{
			return null;
		}
	}

	static object Convert(JsonElement element)
	{
		switch (element.ValueKind)
		{
			case JsonValueKind.Object:
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				foreach (JsonProperty property in element.EnumerateObject())
					dictionary[property.Name] = Convert(property.Value);
				return dictionary;
			case JsonValueKind.Array:
				List<object> list = new List<object>();
				foreach (JsonElement item in element.EnumerateArray())
					list.Add(Convert(item));
				return list;
			case JsonValueKind.Number:
				long whole;
				return element.TryGetInt64(out whole) ? whole : (object)element.GetDouble();
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
		}
	}
}
