// Stand-in for the game's HTTP server, which is not rebuilt here: a plain server on 127.0.0.1 that answers every
// request the game's scripts make (NetworkRequestUtils' urls), in their wire format: each form field name and value,
// and the reply, is Base64 DES text made with the game's own Des (src/Des.cs) and key; the reply is a JSON object.
// Accounts live in memory. It applies no game rules (prices, drops, odds, energy): a reply carries what the account
// holds, and the account keeps only what a request itself names (a user name, a turret slot, the last weapon, the
// pieces each hero wears, that the first game is played, the tutorial and shop-guide steps done, the enemies killed,
// the ending seen); its credit stays 0 (no duel economy), so a credit exchange is refused. The accounts that signed in
// are each other's duel rivals; their pieces go out as row ids of the game's own tables (Txt/Weapon.txt,
// Txt/Outfit.txt, ResLists/perfabsList.txt of the Resources folder).
// Port: the first argument, else GAME_SERVER_PORT, else 8080. Resources folder: the second argument, else
// GAME_SERVER_RESOURCES. Prints one line per request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;

static class GameServer
{
	// The key NetworkRequestUtils ciphers every field and reply with.
	const string Key = "DES_KEY0";
	const int MaxUserNameLength = 12;

	sealed class Account
	{
		public string Uuid = Guid.NewGuid().ToString("N");
		public string LoginKey = Guid.NewGuid().ToString("N");
		// Player-state keys as NetworkRequestUtils.SetPlayerInfoFromJson reads them.
		public Dictionary<string, string> State = new Dictionary<string, string>();
		public int ReviveCount;
		// The piece each hero wears, as the client set it: "girl 0" (hero, slot) -> piece name.
		public Dictionary<string, string> Equipped = new Dictionary<string, string>();
	}

	// A row of Weapon.txt or Outfit.txt: its id, its piece (the prefab that its equipIndex names) and slot
	// (0 weapon, 1 hat, 2 upper, 3 pants, as the duel list orders them), and whether it is the piece's first row
	// (rank 1, level 1).
	sealed class Row
	{
		public int Id;
		public string Piece;
		public int Slot;
		public bool First;
	}

	static readonly List<Account> s_accounts = new List<Account>();
	static readonly List<Row> s_rows = new List<Row>();
	static string s_address;

	static void Main(string[] args)
	{
		string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "8080";
		s_address = "127.0.0.1:" + int.Parse(port);
		ReadRows(args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("GAME_SERVER_RESOURCES") ?? "Resources");
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://" + s_address + "/");
		listener.Start();
		Console.WriteLine("[GameServer] listening on " + s_address);
		while (true)
		{
			HttpListenerContext context = listener.GetContext();
			string body;
			using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
			Dictionary<string, string> fields = new Dictionary<string, string>();
			foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] kv = pair.Split('=');
				fields[Des.DecryptDES(WebUtility.UrlDecode(kv[0]), Key)] = Des.DecryptDES(WebUtility.UrlDecode(kv.Length > 1 ? kv[1] : ""), Key);
			}
			string path = context.Request.Url.AbsolutePath;
			string reply = JsonSerializer.Serialize(Answer(Path.GetFileNameWithoutExtension(path), fields));
			Console.WriteLine("[GameServer] " + path + " -> " + reply);
			byte[] bytes = Encoding.UTF8.GetBytes(Des.EncryptDES(reply, Key));
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}

	static void ReadRows(string resources)
	{
		Dictionary<string, string> prefabs = new Dictionary<string, string>();
		foreach (string line in File.ReadAllLines(Path.Combine(resources, "ResLists", "perfabsList.txt")))
		{
			string[] kv = line.Trim().Split('|');
			if (kv.Length == 2) prefabs[kv[1]] = kv[0];
		}
		foreach (string table in new[] { "Weapon", "Outfit" })
		{
			// A header line of column names, one of types, one of comment, then the rows.
			string[] lines = File.ReadAllLines(Path.Combine(resources, "Txt", table + ".txt"));
			List<string> columns = new List<string>(lines[0].Trim().Split('\t'));
			for (int i = 3; i < lines.Length; i++)
			{
				string[] c = lines[i].Trim().Split('\t');
				if (c.Length < columns.Count) continue;
				s_rows.Add(new Row { Id = int.Parse(c[columns.IndexOf("id")]), Piece = prefabs[c[columns.IndexOf("equipIndex")]],
					Slot = table == "Weapon" ? 0 : 1 + int.Parse(c[columns.IndexOf("category")]),
					First = c[columns.IndexOf("rank")] == "1" && c[columns.IndexOf("level")] == "1" });
			}
		}
	}

	// The row ids of the four pieces a hero wears, "weapon,hat,upper,pants". The stand-in keeps no levels: a piece
	// goes out as its first row. A slot the client never set goes out as the hero's basic piece, the first row of
	// that slot in the table.
	static string Equipment(Account account, string hero)
	{
		List<string> ids = new List<string>();
		for (int slot = 0; slot < 4; slot++)
		{
			string piece = Field(account.Equipped, hero + " " + slot, null);
			ids.Add(s_rows.Find(r => r.First && r.Slot == slot && (piece == null ? r.Piece.StartsWith(hero + "_") : r.Piece == piece)).Id.ToString());
		}
		return string.Join(",", ids);
	}

	static string Field(Dictionary<string, string> fields, string name, string otherwise = "")
	{
		string value;
		return fields.TryGetValue(name, out value) ? value : otherwise;
	}

	static Dictionary<string, object> Answer(string request, Dictionary<string, string> f)
	{
		Dictionary<string, object> reply = new Dictionary<string, object>();
		reply["serverTime"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
		if (request == "Account")
		{
			// The game server's address for Url_Main; the session key rides along until Login gives the account's.
			reply["server"] = "local";
			reply["ip"] = s_address;
			reply["loginKey"] = Guid.NewGuid().ToString("N");
			return reply;
		}
		if (request == "GetUpdateUrl")
		{
			reply["url"] = string.Empty;
			return reply;
		}

		// Every other request names the player by uuid; an unknown or empty one gets a new account.
		Account account = s_accounts.Find(a => a.Uuid == Field(f, "uuid"));
		if (account == null)
		{
			account = new Account();
			s_accounts.Add(account);
		}
		if (request == "Login")
		{
			account.LoginKey = Guid.NewGuid().ToString("N");
		}
		reply["uuid"] = account.Uuid;
		reply["loginKey"] = account.LoginKey;
		foreach (KeyValuePair<string, string> state in account.State)
		{
			reply[state.Key] = state.Value;
		}

		switch (request)
		{
			case "CreateUserName":
				string name = Field(f, "username");
				if (name.Length == 0 || name.Length > MaxUserNameLength)
				{
					reply.Remove("username");
					reply["result"] = "username invalid length";
				}
				else if (s_accounts.Exists(a => a != account && Field(a.State, "username") == name))
				{
					reply.Remove("username");
					reply["result"] = "username duplicate";
				}
				else
				{
					reply["username"] = account.State["username"] = name;
				}
				break;
			case "FirstGame":
				// The first game is played: from now on the account is past it.
				reply["firstToGame"] = account.State["firstToGame"] = "0";
				goto case "BattleStart";
			case "BattleStart":
				account.ReviveCount = 0;
				reply["battleTempKey"] = Guid.NewGuid().ToString("N");
				break;
			case "BattleEnd":
				reply["lastWeaponId"] = account.State["lastWeaponId"] = Field(f, "weaponId");
				// The kills of the battle add to the account's, which the leaderboards show.
				int kills = int.Parse(Field(account.State, "enemyKill", "0")) + int.Parse(Field(f, "enemyKillNum"));
				reply["enemyKill"] = account.State["enemyKill"] = kills.ToString();
				break;
			case "Tutorial":
				// Type 0 is the battle tutorial, 1 the shop guide; index names the steps done ("a|b|c"), kept as '1' at
				// each step's place, as PlayerInfo reads them back.
				string guide = Field(f, "type") == "0" ? "tutorial" : "shopGuide";
				StringBuilder steps = new StringBuilder(Field(account.State, guide));
				foreach (string step in Field(f, "index").Split('|', StringSplitOptions.RemoveEmptyEntries))
				{
					int at = int.Parse(step);
					while (steps.Length <= at) steps.Append('0');
					steps[at] = '1';
				}
				reply[guide] = account.State[guide] = steps.ToString();
				break;
			case "EndStatus":
				// The ending has been seen (whichever action the client goes on by).
				reply["endStatus"] = account.State["endStatus"] = "1";
				break;
			case "Revive":
				reply["reviveCount"] = ++account.ReviveCount;
				break;
			case "EquipFacility":
				// facilitiesPos: "slot type" pairs joined by '|'; type -1 leaves the slot empty.
				SortedDictionary<int, string> slots = new SortedDictionary<int, string>();
				foreach (string pair in Field(account.State, "facilitiesPos").Split('|', StringSplitOptions.RemoveEmptyEntries))
				{
					slots[int.Parse(pair.Split(' ')[0])] = pair.Split(' ')[1];
				}
				slots[int.Parse(Field(f, "posType"))] = Field(f, "facilityType");
				List<string> pairs = new List<string>();
				foreach (KeyValuePair<int, string> slot in slots) pairs.Add(slot.Key + " " + slot.Value);
				reply["facilitiesPos"] = account.State["facilitiesPos"] = string.Join("|", pairs);
				break;
			case "GetPlayerInfo":
				// Billing never pays here (the SDK stand-in reports every payment failed): no purchase is credited.
				reply["purchaseFlag"] = 0;
				break;
			case "GetLeaderboardAll":
			case "GetLeaderboardWeek":
				// The accounts in the order they came, a page from the asked offset.
				int offset = int.Parse(Field(f, "offset"));
				int end = Math.Min(s_accounts.Count, offset + int.Parse(Field(f, "length")));
				List<object> rows = new List<object>();
				for (int i = offset; i < end; i++)
				{
					Account a = s_accounts[i];
					rows.Add(new Dictionary<string, object> { { "uuid", a.Uuid }, { "email", string.Empty },
						{ "username", Field(a.State, "username") }, { "enemyKill", Field(a.State, "enemyKill", "0") }, { "lastWeaponId", Field(a.State, "lastWeaponId", "0") } });
				}
				reply["data"] = rows;
				reply["ranking"] = s_accounts.IndexOf(account) + 1;
				reply["offset"] = offset;
				reply["end"] = end >= s_accounts.Count;
				reply["kill"] = Field(account.State, "enemyKill", "0");
				break;
			case "GetLeaderboardBonusInfo":
				// Bonus tiers are game rules, not known here: the stand-in shows three plain tiers (a single rank, a
				// range, an open end), and pays none of them (Login sends no last-week bonus).
				reply["data"] = new List<object> { Tier(1, 1, 100, 10000), Tier(2, 10, 50, 5000), Tier(11, -1, 10, 1000) };
				break;
			case "SetWeaponStatus":
			case "SetArmorStatus":
				// targetStatus 3 is PlayerInfo.EquipmentStatus.Equipped: the hero now wears the piece in its slot.
				string named = Field(f, "weaponName", Field(f, "armorName"));
				Row piece = s_rows.Find(r => r.Piece == named);
				if (piece != null && Field(f, "targetStatus") == "3")
				{
					account.Equipped[named.Split('_')[0] + " " + piece.Slot] = named;
				}
				break;
			case "GetDuelPlayers":
				// The duel and credit economy is game rules: every count, price and time is 0. The rivals are the
				// other accounts, ranked as on the leaderboard, with what their heroes wear.
				List<object> rivals = new List<object>();
				foreach (Account a in s_accounts)
				{
					if (a == account) continue;
					rivals.Add(new Dictionary<string, object> { { "uuid", a.Uuid }, { "username", Field(a.State, "username") },
						{ "ranking", s_accounts.IndexOf(a) + 1 }, { "equipped_girl", Equipment(a, "girl") }, { "equipped_explode", Equipment(a, "explode") } });
				}
				reply["data"] = rivals;
				foreach (string key in new[] { "duelDailyCount", "duelPrice", "duelCount", "duelTime", "credit", "creditMax",
					"creditUpdateTime", "creditRestore", "creditWin", "creditLose", "gemCreditPrice",
					"gemCreditExchangeDailyCount", "gemCreditExchangeCount", "gemCreditExchangeTime" })
				{
					reply[key] = 0;
				}
				reply["myRanking"] = s_accounts.IndexOf(account) + 1;
				break;
			case "CreditExchange":
				// The account's credit, which the stand-in keeps at 0 (no duel economy), buys nothing.
				reply["result"] = "no enough credit.";
				break;
			case "DuelStart":
			case "DuelEnd":
				reply["tempKey"] = Guid.NewGuid().ToString("N");
				break;
			// Login, BuyEnergy, EquipSkill, UnequipSkill, SkillLevelUp, FacilityLevelUp, LevelUpWeapon,
			// LevelUpArmor, GetDailyBonus, ExchangeCurrency, GetAchievementReward,
			// WipeOut, Gacha, RefreshExtraAttribute, Cheat: the account as it stands.
		}
		return reply;
	}

	static Dictionary<string, object> Tier(int start, int end, int gems, int gold)
	{
		return new Dictionary<string, object> { { "rankingStart", start }, { "rankingEnd", end }, { "gemNumber", gems }, { "goldNumber", gold } };
	}
}
