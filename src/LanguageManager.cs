using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

public static class LanguageManager {

	static Dictionary<string, string> texts = new Dictionary<string, string>();

	// The texts ship as Languages/<Language>.json beside the game's assembly.
	public static void LoadLanguageFile (Language language) {
		string path = Path.GetDirectoryName(typeof(LanguageManager).Assembly.Location) + "/Languages/" + language.ToString() + ".json";
		texts = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path));
	}

	// A missing key is shown as the key itself.
	public static string GetText (string key) {
		string text;
		if (texts.TryGetValue(key, out text)) {
			return text;
		}
		return key;
	}
}
