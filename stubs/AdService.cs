// A stand-in for the ad service: prints each banner and interstitial call.
public static class AdService
{
	public static void ShowBanner() => System.Console.WriteLine("ad: banner shown");
	public static void HideBanner() => System.Console.WriteLine("ad: banner hidden");
	public static void RequestInterstitial() => System.Console.WriteLine("ad: interstitial requested");
	public static void ShowInterstitial() => System.Console.WriteLine("ad: interstitial shown");
}
