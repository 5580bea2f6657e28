// Stand-in for Facebook's servers, behind the stand-in FB: in memory, the users a test made up
// (FB.vTestLogIn, FB.vTestAddFriend), their friendships, and the app requests they send each other.
// It answers the Graph API paths the game calls, in the shapes Facebook documents for them:
//   GET  /me, /{user-id}            {"id", "name"}
//   GET  /me/friends                {"data": [{"id", "name"}, ...]}
//   GET  /me/apprequests            {"data": [request, ...]}, the requests sent to the user
//   GET  /{request-id}              request
//   DELETE /{request-id}            {"success": true}, the request removed
// where a request is {"id", "from": {"id", "name"}, "to": {"id", "name"}, "message", "data",
// "created_time", "action_type", "object": {"id"}}, "data" and "object" only when the request had
// them. A "fields=a,b" query keeps only those fields (and "id"). A request sent to several friends
// is one request per friend, each with its own id "{request}_{friend-id}".
using System;
using System.Collections.Generic;
using System.Globalization;
using Facebook.MiniJSON;
using UnityEngine;

internal static class FacebookGraph
{
	private sealed class AppRequestRecord
	{
		public string m_strID;
		public string m_strFromID;
		public string m_strToID;
		public string m_strMessage;
		public string m_strData;
		public string m_strTitle;
		public OGActionType m_ActionType;
		public string m_strObjectID;
		public DateTime m_CreatedUtc;
	}

	private static readonly Dictionary<string, string> s_dictUserNames = new Dictionary<string, string>();
	private static readonly Dictionary<string, List<string>> s_dictFriends = new Dictionary<string, List<string>>();
	private static readonly List<AppRequestRecord> s_lstRequests = new List<AppRequestRecord>();
	private static long s_nNextRequest = 1000000001;

	internal static string strLoggedInUserID { get; private set; }

	#region Test accounts
	internal static void vLogIn(string strID, string strName)
	{
		if (string.IsNullOrEmpty(strID))
		{
			throw new ArgumentException("FB.vTestLogIn: a user id is needed.");
		}
		vRegister(strID, strName);
		strLoggedInUserID = strID;
		Debug.Log("FB (stand-in): " + strName + " (" + strID + ") is logged in to Facebook on this device.");
	}

	internal static void vLogOut()
	{
		strLoggedInUserID = null;
	}

	internal static void vAddFriend(string strFriendID, string strFriendName)
	{
		if (strLoggedInUserID == null)
		{
			throw new InvalidOperationException("FB.vTestAddFriend: log a user in first (FB.vTestLogIn).");
		}
		if (string.IsNullOrEmpty(strFriendID) || strFriendID == strLoggedInUserID)
		{
			throw new ArgumentException("FB.vTestAddFriend: a friend needs an id of their own.");
		}
		vRegister(strFriendID, strFriendName);
		vLink(strLoggedInUserID, strFriendID);
		vLink(strFriendID, strLoggedInUserID);
	}

	internal static void vReset()
	{
		strLoggedInUserID = null;
		s_dictUserNames.Clear();
		s_dictFriends.Clear();
		s_lstRequests.Clear();
		s_nNextRequest = 1000000001;
	}

	private static void vRegister(string strID, string strName)
	{
		s_dictUserNames[strID] = strName ?? string.Empty;
		if (!s_dictFriends.ContainsKey(strID))
		{
			s_dictFriends[strID] = new List<string>();
		}
	}

	private static void vLink(string strA, string strB)
	{
		if (!s_dictFriends[strA].Contains(strB))
		{
			s_dictFriends[strA].Add(strB);
		}
	}
	#endregion

	#region Answers
	internal static FBResult poError(string strMessage)
	{
		Dictionary<string, object> error = new Dictionary<string, object>
		{
			{ "message", strMessage },
			{ "type", "StandInException" },
			{ "code", 100L },
		};
		return new FBResult(Json.Serialize(new Dictionary<string, object> { { "error", error } }), strMessage);
	}

	private static FBResult poOk(object response)
	{
		return new FBResult(Json.Serialize(response));
	}
	#endregion

	#region Graph API
	internal static FBResult poGraph(string strQuery, HttpMethod method, Dictionary<string, string> dictFormData)
	{
		if (strLoggedInUserID == null)
		{
			return poError("An access token is required: nobody is logged in to Facebook.");
		}
		string strPath = strQuery ?? string.Empty;
		string strParams = string.Empty;
		int nQuestion = strPath.IndexOf('?');
		if (nQuestion >= 0)
		{
			strParams = strPath.Substring(nQuestion + 1);
			strPath = strPath.Substring(0, nQuestion);
		}
		List<string> lstFields = lstReadFields(strParams, dictFormData);
		List<string> lstSegments = new List<string>(strPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
		// A versioned path ("/v2.0/me") reads like the plain one.
		if (lstSegments.Count > 0 && lstSegments[0].Length > 1 && lstSegments[0][0] == 'v' && char.IsDigit(lstSegments[0][1]))
		{
			lstSegments.RemoveAt(0);
		}
		if (lstSegments.Count == 0 || lstSegments.Count > 2)
		{
			return poError("Unsupported path '" + strQuery + "'.");
		}

		string strNode = lstSegments[0] == "me" ? strLoggedInUserID : Uri.UnescapeDataString(lstSegments[0]);
		if (lstSegments.Count == 2)
		{
			return poEdge(strNode, lstSegments[1], method, lstFields, strQuery);
		}

		AppRequestRecord request = s_lstRequests.Find(r => r.m_strID == strNode);
		if (request != null)
		{
			if (request.m_strToID != strLoggedInUserID && request.m_strFromID != strLoggedInUserID)
			{
				return poError("The request '" + strNode + "' is neither to nor from the logged-in user.");
			}
			if (method == HttpMethod.DELETE)
			{
				s_lstRequests.Remove(request);
				Debug.Log("FB (stand-in): request " + strNode + " deleted.");
				return poOk(new Dictionary<string, object> { { "success", true } });
			}
			if (method == HttpMethod.GET)
			{
				return poOk(dictRequest(request, lstFields));
			}
			return poError("Unsupported " + method + " on the request '" + strNode + "'.");
		}

		if (s_dictUserNames.ContainsKey(strNode))
		{
			if (method != HttpMethod.GET)
			{
				return poError("Unsupported " + method + " on the user '" + strNode + "'.");
			}
			return poOk(dictFilter(dictUser(strNode), lstFields));
		}

		return poError("The object '" + strNode + "' does not exist.");
	}

	private static FBResult poEdge(string strNode, string strEdge, HttpMethod method, List<string> lstFields, string strQuery)
	{
		if (strNode != strLoggedInUserID)
		{
			return poError("Only the logged-in user's edges can be read ('" + strQuery + "').");
		}
		if (method != HttpMethod.GET)
		{
			return poError("Unsupported " + method + " on '" + strQuery + "'.");
		}
		List<object> lstData = new List<object>();
		if (strEdge == "friends")
		{
			foreach (string strFriend in s_dictFriends[strNode])
			{
				lstData.Add(dictFilter(dictUser(strFriend), lstFields));
			}
		}
		else if (strEdge == "apprequests")
		{
			foreach (AppRequestRecord request in s_lstRequests)
			{
				if (request.m_strToID == strNode)
				{
					lstData.Add(dictRequest(request, lstFields));
				}
			}
		}
		else
		{
			return poError("Unsupported edge '" + strEdge + "'.");
		}
		return poOk(new Dictionary<string, object> { { "data", lstData } });
	}

	private static List<string> lstReadFields(string strParams, Dictionary<string, string> dictFormData)
	{
		string strFields = null;
		foreach (string strPair in strParams.Split('&'))
		{
			int nEquals = strPair.IndexOf('=');
			if (nEquals > 0 && Uri.UnescapeDataString(strPair.Substring(0, nEquals)) == "fields")
			{
				strFields = Uri.UnescapeDataString(strPair.Substring(nEquals + 1).Replace('+', ' '));
			}
		}
		if (strFields == null && dictFormData != null)
		{
			dictFormData.TryGetValue("fields", out strFields);
		}
		if (string.IsNullOrEmpty(strFields))
		{
			return null;
		}
		List<string> lstFields = new List<string>();
		foreach (string strField in strFields.Split(','))
		{
			string strName = strField.Trim();
			int nBrace = strName.IndexOfAny(new[] { '{', '.' });
			if (nBrace >= 0)
			{
				strName = strName.Substring(0, nBrace);
			}
			if (strName.Length > 0)
			{
				lstFields.Add(strName);
			}
		}
		return lstFields;
	}

	private static Dictionary<string, object> dictFilter(Dictionary<string, object> dict, List<string> lstFields)
	{
		if (lstFields == null)
		{
			return dict;
		}
		Dictionary<string, object> result = new Dictionary<string, object>();
		foreach (KeyValuePair<string, object> pair in dict)
		{
			if (pair.Key == "id" || lstFields.Contains(pair.Key))
			{
				result.Add(pair.Key, pair.Value);
			}
		}
		return result;
	}

	private static Dictionary<string, object> dictUser(string strID)
	{
		return new Dictionary<string, object> { { "id", strID }, { "name", s_dictUserNames[strID] } };
	}

	private static Dictionary<string, object> dictRequest(AppRequestRecord request, List<string> lstFields)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>
		{
			{ "id", request.m_strID },
			{ "from", dictUser(request.m_strFromID) },
			{ "to", dictUser(request.m_strToID) },
			{ "message", request.m_strMessage ?? string.Empty },
		};
		if (!string.IsNullOrEmpty(request.m_strData))
		{
			dict.Add("data", request.m_strData);
		}
		dict.Add("created_time", request.m_CreatedUtc.ToString("yyyy-MM-dd'T'HH:mm:ss'+0000'", CultureInfo.InvariantCulture));
		dict.Add("action_type", request.m_ActionType.ToString().ToLowerInvariant());
		if (!string.IsNullOrEmpty(request.m_strObjectID))
		{
			dict.Add("object", new Dictionary<string, object> { { "id", request.m_strObjectID } });
		}
		return dictFilter(dict, lstFields);
	}
	#endregion

	#region App requests
	internal static FBResult poAppRequest(string strMessage, OGActionType actionType, string strObjectID, string[] aTo, string strData, string strTitle)
	{
		if (strLoggedInUserID == null)
		{
			return poError("An access token is required: nobody is logged in to Facebook.");
		}
		if (aTo == null || aTo.Length == 0)
		{
			return poError("No recipients: the request dialog's friend selector can't be shown here.");
		}
		foreach (string strTo in aTo)
		{
			if (!s_dictFriends[strLoggedInUserID].Contains(strTo))
			{
				return poError("'" + strTo + "' is not a friend of the logged-in user: nothing was sent.");
			}
		}
		string strRequest = (s_nNextRequest++).ToString(CultureInfo.InvariantCulture);
		List<object> lstTo = new List<object>();
		foreach (string strTo in aTo)
		{
			s_lstRequests.Add(new AppRequestRecord
			{
				m_strID = strRequest + "_" + strTo,
				m_strFromID = strLoggedInUserID,
				m_strToID = strTo,
				m_strMessage = strMessage,
				m_strData = strData,
				m_strTitle = strTitle,
				m_ActionType = actionType,
				m_strObjectID = strObjectID,
				m_CreatedUtc = DateTime.UtcNow,
			});
			lstTo.Add(strTo);
		}
		Debug.Log("FB.AppRequest (stand-in): request " + strRequest + " (" + actionType + ", data '" + strData + "') from " + strLoggedInUserID + " to " + string.Join(", ", aTo) + ".");
		return poOk(new Dictionary<string, object> { { "request", strRequest }, { "to", lstTo } });
	}
	#endregion
}
