// Stand-in for the Chartboost plug-in's ChartboostAndroid (Android-only settings): keeps and logs
// the setting, which changes nothing here.
public static class ChartboostAndroid
{
	public static void setImpressionsUseActivities(bool useActivities)
	{
		Chartboost.vKeep("setImpressionsUseActivities " + useActivities);
	}
}
