// Stand-in for Prime31's GPGScore (Google Play Games plug-in): a leaderboard score. The game only
// names it in a listener's signature (List<GPGScore>) and reads nothing of it, and nothing here
// loads Play Games leaderboards, so it is empty.
public class GPGScore
{
}
