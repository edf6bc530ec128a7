// Stand-in for the Facebook SDK for Unity (FB, FBResult, the delegates and Facebook.HttpMethod): signs in a stand-in user that the start program or a test sets, and answers the Graph queries the game makes with that user's data.
using System.Collections.Generic;
using System.Text.Json;
using Facebook;

namespace Facebook
{
	public enum HttpMethod { GET }
}

public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isUnityShown);
public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
	public string Text { get; private set; }
	public string Error { get; private set; }

	public FBResult(string text, string error = null)
	{
		Text = text;
		Error = error;
	}
}

public static class FB
{
	public static string standInId = "100";
	public static string standInFirstName = "Player";
	public static string standInLastName = "One";
	public static string standInAccessToken = "token-100";
	public static readonly List<(string id, string firstName, string lastName)> standInFriends = new List<(string, string, string)>();

	public static bool IsLoggedIn { get; private set; }
	public static string UserId { get { return IsLoggedIn ? standInId : ""; } }
	public static string AccessToken { get { return IsLoggedIn ? standInAccessToken : ""; } }

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
	{
		onInitComplete();
	}

	/// <summary>
	/// Always signs in and calls back at once. The Facebook SDK shows a login dialog and answers
	/// later, possibly cancelled.
	/// </summary>
	public static void Login(string scope, FacebookDelegate callback)
	{
		IsLoggedIn = true;
		callback(new FBResult(JsonSerializer.Serialize(new { is_logged_in = true, user_id = UserId, access_token = AccessToken })));
	}

	public static void Logout()
	{
		IsLoggedIn = false;
	}

	public static void API(string query, HttpMethod method, FacebookDelegate callback)
	{
		if (!IsLoggedIn)
		{
			callback(new FBResult("", "Not logged in"));
			return;
		}
		switch (query.Split('?')[0])
		{
			case "/me":
				callback(new FBResult(JsonSerializer.Serialize(new { id = standInId, name = standInFirstName + " " + standInLastName, first_name = standInFirstName, last_name = standInLastName })));
				break;
			case "/me/friends":
				List<object> data = new List<object>();
				foreach (var f in standInFriends)
					data.Add(new { id = f.id, first_name = f.firstName, last_name = f.lastName });
				callback(new FBResult(JsonSerializer.Serialize(new { data = data })));
				break;
			default:
				callback(new FBResult("", "Unsupported query: " + query));
				break;
		}
	}
}
