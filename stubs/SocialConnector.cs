// A stand-in for the phone's share sheet (the SocialConnector plug-in): prints what it is handed.
public static class SocialConnector
{
	public static void Share(string text, string url, string imagePath)
	{
		System.Console.WriteLine($"share: {text} {url} {imagePath}");
	}
}
