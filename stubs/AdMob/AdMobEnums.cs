// Stand-in for the AdMob plug-in's AdMobBanner (banner size) and AdMobLocation (where on screen),
// with the values the game uses.
public enum AdMobBanner
{
	SmartBanner,
	iPadBanner
}

public enum AdMobLocation
{
	BottomCenter
}
