// Stand-in for the game's account API (the form commands that CloudNet posts), with accounts kept in memory or in a file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace GameServer
{
    public class Account
    {
        public string id, nickname = "", username, password, email = "", phone = "", country = "unknow";
        public int friendsLimit = 5, exp, gold = 100, crystal = 20, charge, good, morale, win, lose, escape;
        public string createAt, updateAt, memberAt = "2000-01-01 00:00:00";
        [JsonIgnore] public List<string> friends = new List<string>();
        [JsonIgnore] public DateTime checkedIn;
        [JsonIgnore] public int streak;
    }

    public static class Api
    {
        const string Format = "yyyy-MM-dd HH:mm:ss";
        const int RenameCost = 50, GoldPerCrystal = 10, MemberDays = 30, MemberCrystal = 10;
        static readonly int[] dayGold = { 10, 20, 30, 40, 50, 60, 100 };
        static readonly string[] commands = "bind_account update_country rename escape win lose like friends friend_add friend_remove verify_iap charge morale pre_check_in check_in".Split(' ');
        static List<Account> accounts = new List<Account>();
        static HashSet<string> receipts = new HashSet<string>();
        static string file;
        // Every field of the accounts, those the answers leave out included.
        static readonly JsonSerializerSettings all = new JsonSerializerSettings { ContractResolver = new AllFields() };

        class AllFields : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo m, MemberSerialization s)
            {
                var p = base.CreateProperty(m, s);
                p.Ignored = false;
                return p;
            }
        }

        // Keeps the accounts in FILE: read now, written by Save.
        public static void Keep(string path)
        {
            file = path;
            if (!File.Exists(file)) return;
            var kept = JsonConvert.DeserializeAnonymousType(File.ReadAllText(file), new { accounts, receipts }, all);
            accounts = kept.accounts;
            receipts = kept.receipts;
        }

        public static void Save()
        {
            if (file != null) File.WriteAllText(file, JsonConvert.SerializeObject(new { accounts, receipts }, all));
        }

        static string Text(DateTime d) { return d.ToString(Format, CultureInfo.InvariantCulture); }
        static DateTime Date(string s) { return DateTime.ParseExact(s, Format, CultureInfo.InvariantCulture); }
        static string Json(object o) { return JsonConvert.SerializeObject(o); }

        public static string Run(Dictionary<string, string> f)
        {
            Func<string, string> v = k => f.TryGetValue(k, out var x) ? x : "";
            string cmd = v("cmd");
            if (cmd == "login") return Login(v("account"), v("password"));
            if (cmd == "leaderboard") return Json(accounts.OrderByDescending(a => a.win).ThenByDescending(a => a.exp).Take(20).Select(Public));
            if (!commands.Contains(cmd)) throw new Refused(400, "Unknown command");
            var u = Find(v("id"));
            switch (cmd)
            {
                case "bind_account":
                    if (v("password").Length == 0) throw new Refused(400, "Password needed");
                    if (v("email").Length > 0 && accounts.Any(a => a != u && a.email == v("email"))) throw new Refused(409, "Email already bound");
                    if (v("phone").Length > 0 && accounts.Any(a => a != u && a.phone == v("phone"))) throw new Refused(409, "Phone already bound");
                    u.email = v("email");
                    u.phone = v("phone");
                    u.password = v("password");
                    break;
                case "update_country":
                    if (v("name").Length > 0) u.nickname = v("name");
                    if (v("country").Length > 0) u.country = v("country");
                    break;
                case "rename":
                    if (v("name").Length == 0) throw new Refused(400, "Name needed");
                    Pay(u, RenameCost);
                    u.nickname = v("name");
                    break;
                case "escape":
                    u.escape++;
                    break;
                case "win":
                case "lose":
                    bool won = cmd == "win";
                    int exp = won ? 3 : 1, gold = won ? 10 + 2 * Level(u.exp) : 5;
                    if (won) u.win++; else u.lose++;
                    u.exp += exp;
                    u.gold += gold;
                    Touch(u);
                    return Json(new { exp = exp.ToString(), gold = gold.ToString() });
                case "like":
                    var liked = Find(v("targetId"));
                    liked.good++;
                    Touch(liked);
                    return Json(Public(liked));
                case "friends":
                    return Friends(u);
                case "friend_add":
                    var friend = Find(v("friendId"));
                    if (friend == u) throw new Refused(400, "Cannot add yourself");
                    if (!u.friends.Contains(friend.id))
                    {
                        if (u.friends.Count >= u.friendsLimit || friend.friends.Count >= friend.friendsLimit) throw new Refused(403, "Friend limit reached");
                        u.friends.Add(friend.id);
                        friend.friends.Add(u.id);
                    }
                    return Friends(u);
                case "friend_remove":
                    var gone = Find(v("friendId"));
                    u.friends.Remove(gone.id);
                    gone.friends.Remove(u.id);
                    return Friends(u);
                case "verify_iap":
                    Verify(u, v("product"), v("data"));
                    break;
                case "charge":
                    int num = Number(v("num"));
                    if (num <= 0) throw new Refused(400, "Bad number");
                    if (u.crystal < num) throw new Refused(403, "Not enough crystals");
                    u.crystal -= num;
                    u.gold += num * GoldPerCrystal;
                    Touch(u);
                    return Json(new { user = u, gold = num * GoldPerCrystal });
                case "morale":
                    var target = Find(v("targetId"));
                    int change = Number(v("num"));
                    Pay(u, Math.Abs(change));
                    target.morale += change;
                    Touch(target);
                    return target.morale.ToString();
                case "pre_check_in":
                    return Json(new { checkInLevel = CheckInLevel(u) });
                case "check_in":
                    int day = CheckInLevel(u);
                    if (day == 0) throw new Refused(403, "Already checked in today");
                    u.gold += dayGold[day - 1];
                    if (IsMember(u)) u.crystal += MemberCrystal;
                    u.streak = day;
                    u.checkedIn = DateTime.Now;
                    break;
            }
            Touch(u);
            return Json(u);
        }

        static string Login(string account, string password)
        {
            // Only a login that names no account makes a new one.
            var u = account.Length == 0 ? null : accounts.Find(a => a.username == account || a.email == account || a.phone == account) ?? throw new Refused(404, "Unknown account");
            if (u != null && u.password != password) throw new Refused(403, "Wrong password");
            if (u == null)
            {
                string id = (10001 + accounts.Count).ToString(), now = Text(DateTime.Now);
                u = new Account { id = id, username = "player" + id, password = Guid.NewGuid().ToString("N").Substring(0, 8), createAt = now, updateAt = now };
                accounts.Add(u);
            }
            string date = Text(DateTime.Now);
            var config = new { date, userRewards = dayGold.Select(g => new { gold = g }), memberRewards = new { crystal = MemberCrystal } };
            return Json(new { user = u, friends = u.friends.Select(i => Public(Find(i))), date, checkInLevel = CheckInLevel(u), config });
        }

        static Account Find(string id)
        {
            return accounts.Find(a => a.id == id) ?? throw new Refused(404, "Unknown account");
        }

        static JObject Public(Account a)
        {
            var o = JObject.FromObject(a);
            o.Remove("password");
            return o;
        }

        static string Friends(Account u)
        {
            return Json(u.friends.Select(i => Public(Find(i))));
        }

        static int Number(string s)
        {
            return int.TryParse(s, out int n) ? n : throw new Refused(400, "Bad number");
        }

        static void Pay(Account u, int gold)
        {
            if (u.gold < gold) throw new Refused(403, "Not enough gold");
            u.gold -= gold;
        }

        static void Touch(Account u)
        {
            string now = Text(DateTime.Now);
            u.updateAt = now == u.createAt ? Text(Date(now).AddSeconds(1)) : now;
        }

        static int Level(int exp)
        {
            return Math.Min((int)(Math.Sqrt(2 * exp + 0.25) - 0.5) + 1, 30);
        }

        static bool IsMember(Account u)
        {
            return (int)(Date(u.memberAt) - DateTime.Now).TotalDays >= 0;
        }

        static int CheckInLevel(Account u)
        {
            DateTime today = DateTime.Today;
            if (u.checkedIn.Date == today) return 0;
            return u.checkedIn.Date == today.AddDays(-1) ? u.streak % 7 + 1 : 1;
        }

        static void Verify(Account u, string product, string data)
        {
            string kind = product.Substring(product.LastIndexOf('.') + 1);
            int crystals = Array.IndexOf(new[] { "gold", "gold2", "gold3", "gold4", "gold5", "gold6" }, kind);
            if (kind != "ship1" && crystals < 0) throw new Refused(400, "Unknown product");
            JObject receipt = null;
            try { receipt = JObject.Parse(data); } catch (JsonException) { }
            if (receipt == null || (string)receipt["productId"] != product) throw new Refused(403, "Receipt is not for this product");
            if (!receipts.Add((string)receipt["transactionId"] ?? data)) throw new Refused(403, "Receipt already used");
            if (kind == "ship1")
            {
                DateTime from = Date(u.memberAt) > DateTime.Now ? Date(u.memberAt) : DateTime.Now;
                u.memberAt = Text(from.AddDays(MemberDays));
                return;
            }
            int got = new[] { 60, 300, 980, 1980, 3280, 6480 }[crystals];
            u.crystal += got;
            u.charge += got;
        }
    }
}
