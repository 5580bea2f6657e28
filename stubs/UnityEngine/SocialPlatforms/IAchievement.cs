// Stand-in for Unity's UnityEngine.SocialPlatforms.IAchievement and IAchievementDescription. The
// game only names IAchievementDescription (in a handler's signature) and reads none of it.
namespace UnityEngine.SocialPlatforms
{
	public interface IAchievement
	{
		string id { get; set; }
		double percentCompleted { get; set; }
		bool completed { get; }
	}

	public interface IAchievementDescription
	{
	}
}
