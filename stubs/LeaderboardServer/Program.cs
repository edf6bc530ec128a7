// Stand-in for the game's leaderboard/score server: hub domain list, login and per-chapter ~leaderboard, scores in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;

namespace LeaderboardServer
{
	public static class Program
	{
		static string _base;
		static readonly string _token = Guid.NewGuid().ToString("N");
		// chapter -> entrant -> best score
		static readonly Dictionary<string, Dictionary<string, int>> _scores = new Dictionary<string, Dictionary<string, int>>();

		public static void Main(string[] args)
		{
			int port = int.Parse(args[0], CultureInfo.InvariantCulture);
			_base = "http://127.0.0.1:" + port;
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(_base + "/");
			listener.Start();
			Console.WriteLine("Leaderboard stand-in listening on " + _base);
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				int status = 404;
				string body = "";
				try
				{
					status = Handle(context.Request, out body);
				}
				catch (Exception e)
				{
					status = 400;
					body = e.Message;
				}
				Console.WriteLine(context.Request.HttpMethod + " " + context.Request.RawUrl + " -> " + status + " " + body);
				byte[] bytes = Encoding.UTF8.GetBytes(body);
				context.Response.StatusCode = status;
				context.Response.ContentType = "application/json";
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
		}

		static int Handle(HttpListenerRequest request, out string body)
		{
			body = "";
			string[] path = request.Url.AbsolutePath.Trim('/').Split('/');
			Dictionary<string, string> query = ParseQuery(request.Url.Query);

			// /titles/<title>/domains: the game reads element [3]["auth"]
			if (path.Length == 3 && path[0] == "titles" && path[2] == "domains")
			{
				body = "[{},{},{},{\"auth\":\"" + _base + "/auth\"}]";
				return 200;
			}

			// /auth/login/<title>?provider=facebook-token&code=<token>
			if (path.Length == 3 && path[0] == "auth" && path[1] == "login")
			{
				body = JsonSerializer.Serialize(new { token = _token, config = new { gateway = _base + "/gw" } });
				return 200;
			}

			// /gw/<title>/prod/<chapter>/~leaderboard?_method=...
			if (path.Length == 5 && path[0] == "gw" && path[2] == "prod" && path[4] == "~leaderboard")
			{
				if (request.Headers["Authorization"] != "Bearer " + _token)
				{
					return 401;
				}
				string chapter = path[3];
				if (!_scores.TryGetValue(chapter, out Dictionary<string, int> board))
				{
					board = new Dictionary<string, int>();
					_scores[chapter] = board;
				}
				query.TryGetValue("_method", out string method);
				switch (method)
				{
					case "post":
						string entrant = query["entrant"];
						int score = (int)float.Parse(query["score"], NumberStyles.Float, CultureInfo.InvariantCulture);
						if (!board.TryGetValue(entrant, out int best) || score > best)
						{
							board[entrant] = score;
						}
						body = JsonSerializer.Serialize(new { entrant = new { id = entrant }, score = board[entrant] });
						return 200;
					case "page":
						body = JsonSerializer.Serialize(Ranked(board));
						return 200;
					case "select":
						HashSet<string> wanted = new HashSet<string>(query["entrants"].Split(','));
						body = JsonSerializer.Serialize(Ranked(board).Where(e => wanted.Contains(e.entrant.id)));
						return 200;
				}
			}
			return 404;
		}

		record Entrant(string id);
		record Entry(Entrant entrant, int score, int position);

		static List<Entry> Ranked(Dictionary<string, int> board)
		{
			return board.OrderByDescending(p => p.Value).ThenBy(p => p.Key, StringComparer.Ordinal)
				.Select((p, i) => new Entry(new Entrant(p.Key), p.Value, i + 1)).ToList();
		}

		// Values are unescaped without turning '+' into a space: the game sends scores like 1.234568E+07 unescaped.
		static Dictionary<string, string> ParseQuery(string query)
		{
			Dictionary<string, string> result = new Dictionary<string, string>();
			foreach (string pair in query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				string key = eq < 0 ? pair : pair.Substring(0, eq);
				result[Uri.UnescapeDataString(key)] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1));
			}
			return result;
		}
	}
}
