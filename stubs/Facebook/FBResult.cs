// Stand-in for the Facebook SDK's FBResult: what a call answers: Text (the response, JSON) and
// Error (null on success, else what went wrong).
public class FBResult
{
	public string Text { get; private set; }
	public string Error { get; private set; }

	internal FBResult(string text, string error = null)
	{
		Text = text;
		Error = error;
	}

	public override string ToString()
	{
		return Error == null ? Text : "Error: " + Error + " " + Text;
	}
}
