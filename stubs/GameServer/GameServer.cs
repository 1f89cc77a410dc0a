// Stand-in for the publisher's and the studio's web servers (news, credits lists, user content, games exchange, PBEM) and the TCP lobby, on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

public class GameServer
{
	public const string exchangePath = "games_exchange/order_of_battle_pacific/";
	public const string pbemPath = "/order_of_battle_pacific/";
	public const string contentPath = "order_of_battle/";
	public const string dataPath = "data/";

	static GameServer running;

	HttpListener listener;
	Lobby lobby;
	public readonly string data;
	public readonly int lobbyPort;
	readonly ContentServer content;
	readonly Pbem pbem = new Pbem();

	public readonly Dictionary<string, string> accounts = new Dictionary<string, string>();
	readonly Dictionary<string, string> sessions = new Dictionary<string, string>();

	GameServer(int httpPort, int lobbyPort, string data)
	{
		this.data = data;
		this.lobbyPort = lobbyPort;
		content = new ContentServer(Path.Combine(data, "content"));
		listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + httpPort + "/");
		listener.Start();
		lobby = new Lobby(lobbyPort);
		new Thread(Serve) { IsBackground = true }.Start();
	}

	public static int Main(string[] args)
	{
		Start(args.Length > 0 ? int.Parse(args[0]) : 8080, args.Length > 1 ? int.Parse(args[1]) : 10000);
		Console.WriteLine("Serving on 127.0.0.1; press Enter to stop.");
		Console.ReadLine();
		Stop();
		return 0;
	}

	public static void Start(int httpPort, int lobbyPort)
	{
		Stop();
		running = new GameServer(httpPort, lobbyPort, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerData"));
	}

	public static void Stop()
	{
		if (running == null)
			return;
		running.listener.Close();
		running.lobby.Stop();
		running = null;
	}

	void Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = listener.GetContext();
			}
			catch (Exception)
			{
				return;
			}
			ThreadPool.QueueUserWorkItem(_ => Answer(context));
		}
	}

	void Answer(HttpListenerContext context)
	{
		HttpListenerResponse response = context.Response;
		try
		{
			string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath.TrimStart('/'));
			NameValueCollection query = context.Request.QueryString;
			byte[] body = null;
			if (context.Request.HasEntityBody)
			{
				MemoryStream stream = new MemoryStream();
				context.Request.InputStream.CopyTo(stream);
				body = stream.ToArray();
			}
			Cookie cookie = context.Request.Cookies["session"];
			string login = null;
			lock (sessions)
				if (cookie != null && sessions.ContainsKey(cookie.Value))
					login = sessions[cookie.Value];

			byte[] answer;
			if (path.StartsWith(exchangePath))
				answer = Exchange(path.Substring(exchangePath.Length), query, response);
			else if (path.StartsWith("PBEM2") && path.Contains(pbemPath))
				answer = PbemCall(path.Substring(path.IndexOf(pbemPath) + pbemPath.Length), query, body, login, response);
			else if (path.StartsWith(contentPath))
				answer = content.Get(path.Substring(contentPath.Length).Replace("beta/", ""));
			else if (path.StartsWith(dataPath) && path.IndexOf('/', dataPath.Length) > 0)
				answer = DataFile(path.Substring(path.IndexOf('/', dataPath.Length) + 1));
			else
				answer = null;

			if (answer == null)
				response.StatusCode = 404;
			else
				response.OutputStream.Write(answer, 0, answer.Length);
		}
		catch (Exception e)
		{
			Console.WriteLine("GameServer: " + e);
			response.StatusCode = 500;
		}
		response.Close();
	}

	// The studio's data folder: news, the developer/tester/publisher/contributor lists
	byte[] DataFile(string file)
	{
		string folder = Path.Combine(data, "studio");
		if (file == "news/recent.txt")
		{
			int[] news = Directory.GetDirectories(Path.Combine(folder, "news")).Select(d => int.Parse(Path.GetFileName(d))).ToArray();
			return news.Length == 0 ? null : Text(news.Max().ToString());
		}
		string full = Path.GetFullPath(Path.Combine(folder, file));
		return full.StartsWith(folder) && File.Exists(full) ? File.ReadAllBytes(full) : null;
	}

	// The games exchange: serial check, registration, login and the server list
	byte[] Exchange(string call, NameValueCollection query, HttpListenerResponse response)
	{
		switch (call)
		{
		case "serial_information.php":
			return Text(string.IsNullOrEmpty(query["serial_num"]) ? "1" : "2");
		case "register.php":
		case "register_steam.php":
			return Json(Register(query["login"], query["password"]), new Dictionary<string, string> { { "login", query["login"] } });
		case "auth.php":
			return Text(Login(query["login"], query["password"], response) ? "0" : "3");
		case "auth_steam.php":
			return Text("1");
		case "servers.php":
			return Text("0\n2\n127.0.0.1;" + lobbyPort + "\n127.0.0.1;" + lobbyPort);
		}
		return null;
	}

	byte[] PbemCall(string call, NameValueCollection query, byte[] body, string login, HttpListenerResponse response)
	{
		if (call == "auth.php")
		{
			if (!Login(query["login"], query["password"], response))
				return Json(3);
			return Json(0, new Dictionary<string, string> { { "version", "2.0.0" }, { "status", "Running" }, { "kickTime", Pbem.kickTime.ToString() }, { "time", DateTime.Now.ToString(Pbem.dateFormat) } });
		}
		if (call == "auth_steam.php")
			return Json(1);
		if (call == "get_custom_data.php")
			return Text(pbem.GetCustomData(query["login"], query["key"]));
		if (login == null)
			return Json(1);
		if (call == "download_match.php")
			return pbem.Download(login, int.Parse(query["instanceId"]));
		if (call == "list_matches.php" || call == "list_challenges.php")
			return Json(0, pbem.List(login, call == "list_matches.php" ? null : query["filter"]).ToArray());
		return Json(pbem.Call(call, login, query, body));
	}

	int Register(string login, string password)
	{
		if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty(password))
			return 4;
		lock (accounts)
		{
			if (accounts.ContainsKey(login))
				return 6;
			accounts[login] = password;
		}
		return 0;
	}

	bool Login(string login, string password, HttpListenerResponse response)
	{
		lock (accounts)
			if (login == null || !accounts.ContainsKey(login) || accounts[login] != password)
				return false;
		string token = Guid.NewGuid().ToString("N");
		lock (sessions)
			sessions[token] = login;
		response.AppendCookie(new Cookie("session", token, "/"));
		return true;
	}

	static byte[] Text(string text)
	{
		return Encoding.UTF8.GetBytes(text + "\n");
	}

	static byte[] Json(int errorCode, params object[] items)
	{
		return Json(errorCode, new Dictionary<string, string>(), items);
	}

	static byte[] Json(int errorCode, Dictionary<string, string> head, params object[] items)
	{
		head["ErrorCode"] = errorCode.ToString();
		List<object> list = new List<object> { head };
		list.AddRange(items);
		return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(list));
	}
}
