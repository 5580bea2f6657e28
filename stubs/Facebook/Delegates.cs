// Stand-in for the Facebook SDK's callback delegates: FacebookDelegate (the answer to a login, Graph
// call or request), InitDelegate (FB.Init done) and HideUnityDelegate (the SDK asking the game to
// hide or show itself around Facebook's own screens, which are never shown here).
public delegate void FacebookDelegate(FBResult result);

public delegate void InitDelegate();

public delegate void HideUnityDelegate(bool isUnityShown);
