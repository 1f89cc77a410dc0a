// Stand-in for the publisher's PBEM server: challenges, matches, turn files and players' custom data, kept in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;

public class Pbem
{
	public const string dateFormat = "yyyy-MM-dd HH:mm:ss";
	public const int kickTime = 7 * 86400;

	class Seat
	{
		public int slot;
		public string name;
		public bool active = true;
	}

	class Challenge
	{
		public int challengeId, instanceId, playerMax, turn;
		public string name, mod, password, miscData, miscDataCRC, currentPlayer = "";
		public bool official, skirmish, gameOver;
		public DateTime date = DateTime.Now, changed = DateTime.Now;
		public Dictionary<int, string> reservations = new Dictionary<int, string>();
		public List<Seat> seats = new List<Seat>();
		public HashSet<string> viewed = new HashSet<string>();
		public byte[] file;

		public bool IsMatch { get { return instanceId != 0; } }
		public Seat Seat(string login) { return seats.FirstOrDefault(s => s.name == login); }
	}

	readonly List<Challenge> challenges = new List<Challenge>();
	readonly Dictionary<string, string> customData = new Dictionary<string, string>();
	int nextChallengeId = 1, nextInstanceId = 1;

	public List<object> List(string login, string filter)
	{
		lock (challenges)
		{
			IEnumerable<Challenge> list;
			if (filter == null)
				list = challenges.Where(c => c.IsMatch && c.Seat(login) != null && !(c.gameOver && c.viewed.Contains(login)));
			else if (filter == "my")
				list = challenges.Where(c => !c.IsMatch && c.Seat(login) != null);
			else if (filter == "open")
				list = challenges.Where(c => !c.IsMatch && c.Seat(login) == null);
			else
				list = challenges.Where(c => !c.IsMatch);
			return list.Select(c => (object)Describe(c, login)).ToList();
		}
	}

	Dictionary<string, object> Describe(Challenge c, string login)
	{
		int invited = c.reservations.Where(r => r.Value == login).Select(r => r.Key).DefaultIfEmpty(-1).First();
		bool claimable = c.IsMatch && !c.gameOver && c.currentPlayer != login && (DateTime.Now - c.changed).TotalSeconds > kickTime;
		return new Dictionary<string, object>
		{
			{ "challengeId", c.challengeId.ToString() }, { "instanceId", c.instanceId.ToString() }, { "name", c.name }, { "mod", c.mod },
			{ "official", Flag(c.official) }, { "skirmish", Flag(c.skirmish) }, { "password", Flag(c.password != "") }, { "invited", invited.ToString() },
			{ "turn", c.turn.ToString() }, { "currentPlayer", c.currentPlayer }, { "playerMax", c.playerMax.ToString() },
			{ "date", c.date.ToString(dateFormat) }, { "changed", c.changed.ToString(dateFormat) }, { "gameOver", Flag(c.gameOver) },
			{ "claimable", Flag(claimable) }, { "miscData", c.miscData }, { "miscDataCRC", c.miscDataCRC },
			{ "players", c.seats.OrderBy(s => s.slot).Select(s => new Dictionary<string, string> { { "id", s.slot.ToString() }, { "name", s.name }, { "team", "-1" }, { "active", Flag(s.active) } }).ToList() },
		};
	}

	static string Flag(bool value)
	{
		return value ? "1" : "0";
	}

	public int Call(string call, string login, NameValueCollection query, byte[] body)
	{
		lock (challenges)
		{
			if (call == "issue_challenge.php")
				return Issue(login, query);
			if (call == "set_custom_data.php")
			{
				if (query["login"] != login)
					return 7;
				lock (customData)
					customData[login + "/" + query["key"]] = query["value"];
				return 0;
			}
			int id = int.Parse(query["challengeId"] ?? query["instanceId"]);
			Challenge c = challenges.FirstOrDefault(x => query["challengeId"] != null ? x.challengeId == id && !x.IsMatch : x.instanceId == id);
			if (c == null)
				return 8;
			switch (call)
			{
			case "accept_challenge.php": return Accept(c, login, query);
			case "cancel_challenge.php": return Cancel(c, login);
			case "leave_challenge.php": return Leave(c, login);
			case "upload_match.php": return Upload(c, login, query, body);
			case "mark_viewed.php": return MarkViewed(c, login);
			case "kick_player.php": return Kick(c, login, query["player"]);
			}
			return 9;
		}
	}

	int Issue(string login, NameValueCollection query)
	{
		string miscData = query["miscData"] ?? "";
		if (Crc(miscData) != query["miscDataCRC"])
			return 10;
		Challenge c = new Challenge
		{
			challengeId = nextChallengeId++, name = query["name"], mod = query["mod"] ?? "", password = query["password"] ?? "",
			official = query["official"] == "1", skirmish = query["skirmish"] == "1", playerMax = int.Parse(query["playerMax"]),
			miscData = miscData, miscDataCRC = query["miscDataCRC"],
		};
		foreach (string reservation in (query["reservations"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
		{
			string[] split = reservation.Split(':');
			c.reservations[int.Parse(split[0])] = split[1];
		}
		if (string.IsNullOrEmpty(c.name) || c.playerMax < 2)
			return 11;
		c.seats.Add(new Seat { slot = int.Parse(query["slot"]), name = login });
		challenges.Add(c);
		return 0;
	}

	int Accept(Challenge c, string login, NameValueCollection query)
	{
		int slot = int.Parse(query["slot"]);
		if (c.Seat(login) != null || c.seats.Count >= c.playerMax)
			return 12;
		if (c.password != "" && query["password"] != c.password)
			return 13;
		if (query["miscDataCRC"] != c.miscDataCRC)
			return 10;
		if (c.seats.Any(s => s.slot == slot) || c.reservations.ContainsKey(slot) && c.reservations[slot] != login)
			return 14;
		c.seats.Add(new Seat { slot = slot, name = login });
		c.changed = DateTime.Now;
		if (c.seats.Count == c.playerMax)
		{
			c.instanceId = nextInstanceId++;
			c.currentPlayer = c.seats.OrderBy(s => s.slot).First().name;
		}
		return 0;
	}

	int Cancel(Challenge c, string login)
	{
		if (c.seats[0].name != login)
			return 7;
		challenges.Remove(c);
		return 0;
	}

	int Leave(Challenge c, string login)
	{
		Seat seat = c.Seat(login);
		if (seat == null || seat == c.seats[0])
			return 7;
		c.seats.Remove(seat);
		c.changed = DateTime.Now;
		return 0;
	}

	int Upload(Challenge c, string login, NameValueCollection query, byte[] body)
	{
		Seat seat = c.Seat(login);
		bool resigned = query["resigned"] == "1";
		if (seat == null || body == null || c.gameOver || c.currentPlayer != login && !resigned)
			return 7;
		string next = query["nextPlayer"];
		if (c.Seat(next) == null)
			return 15;
		if (resigned)
			seat.active = false;
		c.file = body;
		c.turn = int.Parse(query["turn"]);
		c.currentPlayer = next;
		c.gameOver = query["gameOver"] == "1" || c.seats.Count(s => s.active) < 2;
		c.changed = DateTime.Now;
		c.viewed.Clear();
		return 0;
	}

	int MarkViewed(Challenge c, string login)
	{
		if (c.Seat(login) == null)
			return 7;
		c.viewed.Add(login);
		return 0;
	}

	int Kick(Challenge c, string login, string player)
	{
		if (c.Seat(login) == null || player != c.currentPlayer || login == player || (DateTime.Now - c.changed).TotalSeconds <= kickTime)
			return 7;
		c.Seat(player).active = false;
		List<Seat> order = c.seats.OrderBy(s => s.slot).ToList();
		int at = order.IndexOf(c.Seat(player));
		c.currentPlayer = Enumerable.Range(1, order.Count).Select(i => order[(at + i) % order.Count]).First(s => s.active).name;
		c.gameOver = c.seats.Count(s => s.active) < 2;
		c.changed = DateTime.Now;
		return 0;
	}

	public byte[] Download(string login, int instanceId)
	{
		lock (challenges)
		{
			Challenge c = challenges.FirstOrDefault(x => x.IsMatch && x.instanceId == instanceId);
			return c == null || c.Seat(login) == null ? null : c.file;
		}
	}

	public string GetCustomData(string login, string key)
	{
		lock (customData)
			return customData.ContainsKey(login + "/" + key) ? customData[login + "/" + key] : "";
	}

	static string Crc(string text)
	{
		uint crc = 0xffffffff;
		foreach (byte b in Encoding.UTF8.GetBytes(text))
		{
			crc ^= b;
			for (int k = 0; k < 8; k++)
				crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xedb88320 : crc >> 1;
		}
		return (~crc).ToString();
	}
}
