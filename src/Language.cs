/// <summary>
/// Declaration order sets the values: English is 0, German is 1.
/// </summary>
public enum Language {
	English,
	German
}
