// Stand-in for the game's HTTP server, which is not rebuilt here: a plain server on 127.0.0.1 that answers every
// request the game's scripts make (NetworkRequestUtils' urls), in their wire format: each form field name and value,
// and the reply, is Base64 DES text made with the game's own Des (src/Des.cs) and key; the reply is a JSON object.
// Accounts live in memory. It applies no game rules (prices, drops, odds, energy): a reply carries what the account
// holds, and the account keeps only what a request itself names (a user name, a turret slot, the last weapon).
// Port: the first argument, else GAME_SERVER_PORT, else 8080. Prints one line per request.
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
	}

	static readonly List<Account> s_accounts = new List<Account>();
	static string s_address;

	static void Main(string[] args)
	{
		string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "8080";
		s_address = "127.0.0.1:" + int.Parse(port);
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
			case "BattleStart":
				account.ReviveCount = 0;
				reply["battleTempKey"] = Guid.NewGuid().ToString("N");
				break;
			case "BattleEnd":
				reply["lastWeaponId"] = account.State["lastWeaponId"] = Field(f, "weaponId");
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
						{ "username", Field(a.State, "username") }, { "enemyKill", 0 }, { "lastWeaponId", Field(a.State, "lastWeaponId", "0") } });
				}
				reply["data"] = rows;
				reply["ranking"] = s_accounts.IndexOf(account) + 1;
				reply["offset"] = offset;
				reply["end"] = end >= s_accounts.Count;
				reply["kill"] = 0;
				break;
			case "GetLeaderboardBonusInfo":
				// Bonus tiers are game rules: none here.
				reply["data"] = new List<object>();
				break;
			case "GetDuelPlayers":
				// The duel and credit economy is game rules: every count, price and time is 0, and no rival is listed
				// (their equipment is not known here).
				foreach (string key in new[] { "duelDailyCount", "duelPrice", "duelCount", "duelTime", "credit", "creditMax",
					"creditUpdateTime", "creditRestore", "creditWin", "creditLose", "gemCreditPrice",
					"gemCreditExchangeDailyCount", "gemCreditExchangeCount", "gemCreditExchangeTime" })
				{
					reply[key] = 0;
				}
				reply["myRanking"] = s_accounts.IndexOf(account) + 1;
				reply["data"] = new List<object>();
				break;
			case "CreditExchange":
				reply["result"] = "ok";
				foreach (string key in new[] { "credit", "creditUpdateTime", "gemCreditExchangeCount", "gemCreditExchangeTime" })
				{
					reply[key] = 0;
				}
				break;
			case "DuelStart":
			case "DuelEnd":
				reply["tempKey"] = Guid.NewGuid().ToString("N");
				break;
			// Login, Tutorial, BuyEnergy, EquipSkill, UnequipSkill, SkillLevelUp, FacilityLevelUp, SetWeaponStatus,
			// SetArmorStatus, LevelUpWeapon, LevelUpArmor, GetDailyBonus, ExchangeCurrency, GetAchievementReward,
			// WipeOut, Gacha, RefreshExtraAttribute, Cheat: the account as it stands.
		}
		return reply;
	}
}
