/*
 * Maps a stored Parse class to read-only properties; each getter reads the field named in its
 * attribute through GetProperty, and nothing here writes or saves.
 */
using Parse;

[ParseClassName("NorlariaContentItem")]
public class NorlariaContentItem : ParseObject
{
	private static readonly char[] tab = new char[] {'\t'};

	[ParseFieldName("description")]
	public string Description
	{
		get { return GetProperty<string>();}
	}

	[ParseFieldName("title")]
	public string Title
	{
		get { return GetProperty<string>();}
	}

	[ParseFieldName("imageName")]
	public string ImageName
	{
		get { return GetProperty<string>();}
	}

	[ParseFieldName("image")]
	public ParseFile Image
	{
		get { return GetProperty<ParseFile>();}
	}
}
