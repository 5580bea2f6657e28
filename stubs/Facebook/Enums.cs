// Stand-in for the Facebook SDK's HttpMethod (the HTTP method of a Graph API call) and OGActionType
// (what an app request asks or gives: send an object, ask for one, or take a turn).
public enum HttpMethod
{
	GET,
	POST,
	DELETE
}

public enum OGActionType
{
	Send,
	AskFor,
	Turn
}
