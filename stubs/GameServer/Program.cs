// Stands in for the game's server: answers the paths the client calls (_SQ/Scripts/Api and
// JALRERA/Manager/Api.cs) with the JSON blocks its parsers read, keeps each user's data (Store.cs)
// and serves the master data from MasterData.json. Each request applies the plain effect it
// states; there is no balancing and no anti-cheat, and no store: receipts are never credited.
//
//   dotnet run --project stubs/GameServer -- [--port 5080] [--data <folder>]
//
// The port may also come from JALRERA_SERVER_PORT. Any Basic authorization header is accepted.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace GameServer
{
    /// <summary>The query and form fields of one request, merged, and the user its uid names.</summary>
    public class Req
    {
        public Dictionary<string, string> Fields = new Dictionary<string, string>();
        public User User;

        public bool Has(string key) { return Fields.ContainsKey(key); }

        public string Str(string key) { string v; return Fields.TryGetValue(key, out v) ? v : null; }

        public int Int(string key, int otherwise = 0)
        {
            int v;
            return int.TryParse(Str(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : otherwise;
        }

        public long Long(string key)
        {
            long v;
            return long.TryParse(Str(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
        }

        /// <summary>A field holding a JSON array (JsonHelper.ToJson on the client); empty when absent.</summary>
        public JsonArray Array(string key)
        {
            var text = Str(key);
            return string.IsNullOrEmpty(text) ? new JsonArray() : (JsonNode.Parse(text) as JsonArray ?? new JsonArray());
        }
    }

    /// <summary>A request refused: answered with the error envelope that ApiUtility reads.</summary>
    public class ApiError : Exception
    {
        public readonly string Code;
        public ApiError(string code, string comment) : base(comment) { Code = code; }
    }

    public static class Program
    {
        // Item ids (JALRERA.Games.ItemID = Items master ids).
        const int TicketRecovery = 1, TimeSmooth = 2, BoysMediator = 3, GachaMedal = 5, DiaItem = 6, MoneyItem = 7, MovieReward = 8, CabaretClubTicket = 9;
        // Constants the client pins in its own checks.
        const int MaxTickets = 3;            // SaveData.AddTicket / RecoveryTicket
        const int GachaDiaCost = 3;          // UtageGachaTalk: UseDiaCheck(3)
        const int GachaTicketCost = 10;      // SaveData.UseGachaTicketCheck: 10 medals
        const int SummonMaxLevel = 10;       // UserSummonDataRow.IsLevelMax
        const int PremiumCost = 10;          // CharaPremiumDetail.PremiumCost (dia)
        const int MaxAreaRelease = 4;        // UserAreaDataRow.MaxRelease
        // Values the client shows but does not pin: a day's beginner slot spins, the slot reward
        // ("100 spins"), the gacha reward ("medal x5"), the wait between reward movies.
        const int DailySlotCount = 100, SlotRewardCount = 100, GachaRewardMedals = 5, RewardWaitMinutes = 60;
        const int PresentDays = 30, HistoryPageSize = 20;

        static Store _store;
        static JsonObject _master;
        static string _baseUrl;
        static readonly Random _random = new Random();
        static readonly object _lock = new object();
        static readonly Dictionary<string, Func<Req, object>> _routes = new Dictionary<string, Func<Req, object>>(StringComparer.OrdinalIgnoreCase);

        public static void Main(string[] args)
        {
            int port = 5080;
            int envPort;
            if (int.TryParse(Environment.GetEnvironmentVariable("JALRERA_SERVER_PORT"), out envPort)) port = envPort;
            string data = Path.Combine(AppContext.BaseDirectory, "data");
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[++i]);
                else if (args[i] == "--data") data = Path.GetFullPath(args[++i]);
            }

            _master = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "MasterData.json"))).AsObject();
            _baseUrl = "http://127.0.0.1:" + port + "/";
            _store = new Store(data);
            MapRoutes();

            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            var app = builder.Build();
            app.Run(HandleAsync);
            Console.WriteLine("Game server stand-in on http://127.0.0.1:" + port + "  users: " + _store.FilePath + " (" + _store.Count + ")");
            app.Run();
        }

        static async Task HandleAsync(HttpContext ctx)
        {
            // Paths written with a leading "/" reach us as "//apis/...": collapse the slashes.
            var path = string.Join("/", (ctx.Request.Path.Value ?? string.Empty).Split('/', StringSplitOptions.RemoveEmptyEntries));
            var req = new Req();
            // Sale.cs's path ends in "?", so its query begins "??": strip the extra marks.
            foreach (var pair in (ctx.Request.QueryString.Value ?? string.Empty).TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var eq = pair.IndexOf('=');
                var key = Unescape(eq < 0 ? pair : pair.Substring(0, eq)).TrimStart('?');
                req.Fields[key] = eq < 0 ? string.Empty : Unescape(pair.Substring(eq + 1));
            }
            if (ctx.Request.HasFormContentType)
            {
                var form = await ctx.Request.ReadFormAsync();
                foreach (var field in form) req.Fields[field.Key] = field.Value.ToString();
            }

            Func<Req, object> route;
            object answer;
            int status = 200;
            lock (_lock)
            {
                if (!_routes.TryGetValue(path, out route))
                {
                    status = 404;
                    answer = Error("Api_Notfound", "No such path: " + path);
                }
                else
                {
                    try { answer = route(req); }
                    catch (ApiError e) { answer = Error(e.Code, e.Message); }
                    catch (Exception e)
                    {
                        // A field missing or of the wrong shape (an id that is not a number, JSON that does not parse).
                        answer = Error("Invalid_Parameter", e.Message);
                    }
                }
            }

            var json = answer as string ?? JsonSerializer.Serialize(answer, Store.Json);
            Console.WriteLine(ctx.Request.Method + " /" + path + " " + string.Join("&", req.Fields.Select(f => f.Key + "=" + f.Value))
                              + " -> " + (json.Length > 200 ? json.Substring(0, 200) + "..." : json));
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            await ctx.Response.WriteAsync(json);
        }

        static string Unescape(string s) { return Uri.UnescapeDataString(s.Replace('+', ' ')); }

        // ---- routes ----

        static void MapRoutes()
        {
            // Sign-up and sign-in (Authentication.cs).
            _routes["saveApis/issueUid"] = r =>
            {
                var user = _store.Create(r.Str("os") ?? "Other");
                // Debug builds register with debug=2 and start a new save with this wallet (SaveData.Init).
                if (r.Int("debug") == 2) { user.Money = 999999999; user.FreeDia = 999; }
                // Each reward movie's row, not yet watched, with the wait between two: the client turns
                // a reward without its row off (the menu's and the item list's reward video).
                for (var id = 1; id <= 3; id++) user.Rewards.Add(new RewardRow { RewardID = id, StartTime = "0", SettingType = 1, SettingTime = RewardWaitMinutes });
                _store.Save();
                return Answer(null, new JsonObject { ["UID"] = user.Uid });
            };
            _routes["apis/userCheck"] = WithUser(r => { if (r.Has("os")) r.User.Os = r.Str("os"); return Answer(r.User); });

            // Master data (MasterData.cs, Enquete.cs, Area.cs).
            _routes["apis/getMasterData"] = r =>
            {
                var answer = (JsonObject)_master.DeepClone();
                answer.Remove("Banners"); // the server's own: the home banners' rows and the sales events
                answer.Remove("SalesEvents");
                answer["Result"] = JsonSerializer.SerializeToNode(Success(), Store.Json);
                return answer.ToJsonString();
            };
            _routes["masterApis/getEnqueteData"] = r => Answer(null, new JsonObject { ["EnquetesRow"] = Table("Enquetes").DeepClone() });
            _routes["areaApis/getAreaMaster"] = r => Answer(null, new JsonObject { ["Area"] = Table("Area").DeepClone() });

            // Reading the save data (User.cs, UserPresent.cs, Enquete.cs, Reward.cs): every block each time.
            foreach (var path in new[] { "apis/getSaveData", "userApis/getBaseUserData", "userApis/getCharacterUserData",
                         "userApis/getPresentUserData", "userApis/getItemUserData", "userApis/getSummonUserData",
                         "userApis/getAreaUserData", "userApis/getRewardUserData", "userApis/getGameUserData",
                         "userApis/getEnqueteUserData" })
            {
                _routes[path] = WithUser(r => Answer(r.User));
            }

            _routes["saveApis/saveUserData"] = WithUser(SaveUserData);
            _routes["saveApis/settingAvatar"] = WithUser(SettingAvatar);
            _routes["apis/checkSlot"] = WithUser(CheckSlot);
            _routes["apis/loginBonusCheck"] = WithUser(LoginBonusCheck);
            _routes["saveApis/saveUserItemData"] = WithUser(r => r.Int("use_flg") == 2 ? UseItem(r) : BuyItem(r));
            _routes["saveApis/receiptPresents"] = WithUser(ReceivePresents);
            _routes["saveApis/buyPremiumStory"] = WithUser(BuyPremiumStory);
            _routes["saveApis/bulkGrantItems"] = WithUser(BulkGrantItems);
            _routes["saveApis/getGachaApi"] = WithUser(Gacha);
            _routes["saveApis/updateScenario"] = WithUser(UpdateScenario);
            _routes["saveApis/saveEnquete"] = WithUser(SaveEnquete);

            // Moving to another device (BackUp.cs, Line.cs). The backup code is the uid (BackupSystemPanel).
            _routes["saveApis/addBackup"] = WithUser(r =>
            {
                if (string.IsNullOrEmpty(DecodeBase64(r.Str("password")))) throw new ApiError("Password_Empty", "No password given");
                r.User.BackupPassword = r.Str("password");
                return Answer(r.User);
            });
            _routes["saveApis/restorationBackup"] = RestoreBackup;
            _routes["LineLogins/backup"] = WithUser(r =>
            {
                var lineId = Need(r.Str("line_uid"), "Line_Notfound");
                foreach (var other in _store.All.Where(u => u.LineId == lineId)) other.LineId = null;
                r.User.LineId = lineId;
                return Answer(r.User);
            });
            _routes["LineLogins/restoration"] = r =>
            {
                var user = _store.FindByLine(r.Str("line_uid") ?? string.Empty);
                if (user == null) throw new ApiError("Line_Notfound", "No data is linked to this LINE account");
                return Answer(null, new JsonObject { ["UID"] = user.Uid });
            };

            // Areas and dispatches (Area.cs).
            _routes["areaApis/buyArea"] = WithUser(BuyArea);
            _routes["areaApis/summonDispatch"] = WithUser(SummonDispatch);
            _routes["areaApis/summonDispatchComp"] = WithUser(r => { CompleteDispatch(r.User, SummonOf(r.User, r.Int("summon_id"), true), true); return Answer(r.User); });
            _routes["areaApis/summonDispatchAllComp"] = WithUser(r =>
            {
                foreach (var row in r.User.Summons.Where(s => s.AreaID > 0 && Seconds(s.EndDays) <= Now()).ToList()) CompleteDispatch(r.User, row, false);
                return Answer(r.User);
            });
            _routes["areaApis/useDispatchItem"] = WithUser(UseDispatchItem);

            // Lists (Dia.cs, Ranking.cs, Resource.cs, Sale.cs): the home banners are MasterData.json's "Banners"
            // (each image_path a path of this server, answered with an empty body), the sales events its "SalesEvents".
            _routes["apis/getDiaHistory"] = WithUser(DiaHistory);
            _routes["apis/getRanking"] = WithUser(Ranking);
            _routes["banners/getBannersApi"] = WithUser(r => Answer(null, new JsonObject { ["banners"] = Banners() }));
            foreach (var banner in Table("Banners")) _routes[(string)banner["image_path"]] = r => string.Empty;
            _routes["SalesEvents/getSalesBannerApi"] = WithUser(r => Answer(null, new JsonObject { ["banners"] = new JsonArray() }));
            _routes["SalesEvents/getSalesEventApi"] = WithUser(SalesEvent);

            // Reward movies (Reward.cs).
            _routes["rewardApis/checkPlayBack"] = WithUser(r => { RewardRowReady(r.User, r.Int("reward_type_id")); return Answer(r.User); });
            _routes["rewardApis/playbackPresent"] = WithUser(PlaybackPresent);

            // Purchases (Receipt.cs): there is no store behind this stand-in, so no receipt is genuine.
            foreach (var path in new[] { "diaBuyApis/iosCheckReceipt", "diaBuyApis/androidCheckReceipt", "diaBuyApis/addDiaIos", "diaBuyApis/addDiaAndroid" })
            {
                _routes[path] = WithUser(r => { throw new ApiError("Receipt_Invalid", "The receipt could not be verified"); });
            }
        }

        static Func<Req, object> WithUser(Func<Req, object> handler)
        {
            return r =>
            {
                r.User = _store.Find(r.Str("uid"));
                if (r.User == null) throw new ApiError("User_Notfound", "User not found");
                var answer = handler(r);
                _store.Save();
                return answer;
            };
        }

        // ---- answers ----

        static object Success() { return new Dictionary<string, object> { ["code"] = "success", ["comment"] = "OK", ["errorCode"] = string.Empty }; }

        static object Error(string code, string comment)
        {
            return new Dictionary<string, object> { ["Result"] = new Dictionary<string, object> { ["code"] = "error", ["comment"] = comment, ["errorCode"] = code } };
        }

        /// <summary>The success envelope, every save-data block of the user (when given), and the extra blocks.</summary>
        static object Answer(User u, JsonObject extra = null)
        {
            var answer = new Dictionary<string, object> { ["Result"] = Success() };
            if (u != null)
            {
                DropExpiredPresents(u);
                answer["SaveData"] = SaveDataBlock(u);
                answer["SaveCharaData"] = u.Charas;
                answer["SaveProfileData"] = u.Profiles;
                answer["SaveAvatarData"] = u.Avatars;
                answer["PresentBoxData"] = u.Presents;
                answer["SaveItemData"] = u.Items;
                answer["SaveSummonData"] = u.Summons;
                answer["SaveAreaData"] = u.Areas;
                answer["SaveRewardData"] = u.Rewards;
                answer["SaveGameData"] = u.Game;
                answer["UserEnquetes"] = u.Enquetes;
                answer["SaveSpItemData"] = u.SpItems;
            }
            if (extra != null) foreach (var pair in extra.ToList()) { extra.Remove(pair.Key); answer[pair.Key] = pair.Value; }
            return answer;
        }

        /// <summary>The "SaveData" block BaseData.JsonConvertAsObservable reads. Gacha tickets are the medals held.</summary>
        static object SaveDataBlock(User u)
        {
            return new Dictionary<string, object>
            {
                ["Name"] = u.Name, ["SelectCharaID"] = u.SelectCharaID, ["Dia"] = u.Dia, ["FreeDia"] = u.FreeDia,
                ["Money"] = u.Money, ["MoneyLevel"] = u.MoneyLevel, ["CharaTicket"] = u.CharaTicket,
                ["GachaTicket"] = u.ItemCount(GachaMedal), ["FirstBuyFlg"] = u.FirstBuyFlg ? 1 : 0
            };
        }

        // ---- master data ----

        static JsonArray Table(string name) { return _master[name] as JsonArray ?? new JsonArray(); }

        // The home banners, each image_path made a full URL of this server.
        static JsonArray Banners()
        {
            var banners = (JsonArray)Table("Banners").DeepClone();
            foreach (var banner in banners) banner["image_path"] = _baseUrl + (string)banner["image_path"];
            return banners;
        }

        static JsonNode Row(string table, int id, string key = "ID")
        {
            return Table(table).FirstOrDefault(row => row != null && (int)row[key] == id);
        }

        static JsonNode NeedRow(string table, int id, string error)
        {
            var row = Row(table, id);
            if (row == null) throw new ApiError(error, table + " " + id + " not found");
            return row;
        }

        static int I(JsonNode row, string key) { var v = row[key]; return v == null ? 0 : (int)v.AsValue().GetValue<double>(); }

        static string S(JsonNode row, string key) { var v = row[key]; return v == null ? string.Empty : v.ToString(); }

        // ---- the effects ----

        static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }

        static long Seconds(string unix) { long v; return long.TryParse(unix, out v) ? v : 0; }

        static string Today() { return DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture); }

        static string Need(string value, string error) { if (string.IsNullOrEmpty(value)) throw new ApiError(error, "Missing value"); return value; }

        static string DecodeBase64(string text)
        {
            try { return string.IsNullOrEmpty(text) ? string.Empty : System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(text)); }
            catch (FormatException) { return string.Empty; }
        }

        static void AddHistory(User u, string title, int toll, int free, int itemId = 0, int areaId = 0, int characterId = 0)
        {
            if (toll == 0 && free == 0) return;
            var now = DateTime.Now;
            u.DiaHistory.Add(new DiaHistoryRow
            {
                title = title, contents = title, days = now.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture),
                create_time = now.ToString("HH:mm", CultureInfo.InvariantCulture),
                item_id = itemId, area_id = areaId, character_id = characterId, toll = toll, free = free
            });
        }

        /// <summary>Takes paid dia first, then free dia, as SaveData.UseDia does.</summary>
        static void SpendDia(User u, int cost, string title, int itemId = 0, int areaId = 0, int characterId = 0)
        {
            if (cost <= 0) return;
            if (u.Dia + u.FreeDia < cost) throw new ApiError("Dia_NotEnough", "Not enough dia");
            var toll = Math.Min(u.Dia, cost);
            u.Dia -= toll;
            u.FreeDia -= cost - toll;
            AddHistory(u, title, -toll, -(cost - toll), itemId, areaId, characterId);
        }

        static void SpendMoney(User u, long cost)
        {
            if (u.Money < cost) throw new ApiError("Money_NotEnough", "Not enough money");
            u.Money -= cost;
        }

        static void SpendItem(User u, int itemId, int count)
        {
            if (itemId == CabaretClubTicket)
            {
                if (u.CharaTicket < count) throw new ApiError("Item_NotEnough", "Not enough tickets");
                u.CharaTicket -= count;
                return;
            }
            var row = u.Items.Find(r => r.ItemID == itemId);
            if (row == null || row.Count < count) throw new ApiError("Item_NotEnough", "Not enough of item " + itemId);
            row.Count -= count;
        }

        /// <summary>
        /// Gives count of an Items master entry: dia, money and tickets go to the base data (Items.GetItemCount
        /// reads tickets there), anything else to the item rows; an avatar also goes to its character.
        /// </summary>
        static void Grant(User u, int itemId, int count, string title)
        {
            var master = NeedRow("Items", itemId, "Item_Notfound");
            if (count <= 0) return;
            switch (itemId)
            {
                case DiaItem: u.FreeDia += count; AddHistory(u, title, 0, count, itemId); return;
                case MoneyItem: u.Money += count; return;
                case CabaretClubTicket: u.CharaTicket += count; return;
            }
            var row = u.Items.Find(r => r.ItemID == itemId);
            if (row == null) u.Items.Add(row = new ItemRow { ItemID = itemId, CategoryID = I(master, "ItemCategoryId") });
            row.Count += count;
            GiveAvatar(u, master, I(master, "CharacterId"));
        }

        static void GiveAvatar(User u, JsonNode item, int characterId)
        {
            var itemId = I(item, "ID");
            if (I(item, "ItemCategoryId") != 3 || characterId <= 0) return;
            if (!u.Avatars.Any(a => a.ItemID == itemId && a.CharacterID == characterId))
                u.Avatars.Add(new AvatarRow { ItemID = itemId, CharacterID = characterId });
        }

        static PresentRow AddPresent(User u, int itemId, int value)
        {
            var master = NeedRow("Items", itemId, "Item_Notfound");
            var present = new PresentRow
            {
                ID = u.NextPresentId++, ItemID = itemId, ItemCategory = I(master, "ItemCategoryId"), Value = value,
                EndTime = (Now() + PresentDays * 86400L).ToString(CultureInfo.InvariantCulture)
            };
            u.Presents.Add(present);
            return present;
        }

        static void DropExpiredPresents(User u)
        {
            u.Presents.RemoveAll(p => p.EndTime != null && Seconds(p.EndTime) < Now());
        }

        static CharaRow CharaOf(User u, int characterId)
        {
            NeedRow("Characters", characterId, "Character_Notfound");
            return u.Chara(characterId);
        }

        // saveApis/saveUserData: the client's own base data. Paid dia is only ever lowered here:
        // it is credited by the billing endpoints alone.
        static object SaveUserData(Req r)
        {
            var u = r.User;
            if (r.Int("character_id") > 0) CharaOf(u, r.Int("character_id"));
            if (r.Has("name")) u.Name = r.Str("name");
            if (r.Has("tutorial_flg")) u.TutorialCompleted = r.Int("tutorial_flg") == 1;
            if (r.Has("character_id")) u.SelectCharaID = r.Int("character_id");
            if (r.Has("dia_toll")) u.Dia = Math.Min(u.Dia, Math.Max(0, r.Int("dia_toll")));
            if (r.Has("dia_free")) u.FreeDia = Math.Max(0, r.Int("dia_free"));
            if (r.Has("money")) u.Money = Math.Max(0, r.Long("money"));
            if (r.Has("money_level")) u.MoneyLevel = r.Int("money_level");
            if (r.Has("chara_ticket")) u.CharaTicket = Math.Max(0, r.Int("chara_ticket"));
            if (r.Has("os_id")) u.OsId = r.Int("os_id");
            if (r.Has("app_ver_id")) u.AppVersion = r.Str("app_ver_id");
            return Answer(u);
        }

        // saveApis/settingAvatar: itemIds = [{"ItemID":n}], each a CharaAvatars row put on its slot (TypeID 1-3).
        static object SettingAvatar(Req r)
        {
            var chara = CharaOf(r.User, r.Int("characterId"));
            foreach (var entry in r.Array("itemIds"))
            {
                var avatar = NeedRow("CharaAvatars", (int)entry["ItemID"], "Avatar_Notfound");
                switch (I(avatar, "TypeID"))
                {
                    case 1: chara.AvatarParts1 = I(avatar, "ID"); break;
                    case 2: chara.AvatarParts2 = I(avatar, "ID"); break;
                    case 3: chara.AvatarParts3 = I(avatar, "ID"); break;
                    default: chara.AvatarParts4 = I(avatar, "ID"); break;
                }
            }
            return Answer(r.User);
        }

        // apis/checkSlot: the beginner slot's spins come back once a day.
        static object CheckSlot(Req r)
        {
            var game = r.User.Game;
            var last = DateTimeOffset.FromUnixTimeSeconds(Seconds(game.SlotTime)).LocalDateTime.Date;
            if (last != DateTime.Now.Date)
            {
                game.SlotCount = DailySlotCount;
                game.SlotTime = Now().ToString(CultureInfo.InvariantCulture);
            }
            return Answer(r.User);
        }

        // apis/loginBonusCheck: the first call of a day counts the streak (wrapping after the last
        // LoginBonus row), puts that day's bonus in the present box and refills the tickets.
        static object LoginBonusCheck(Req r)
        {
            var u = r.User;
            var today = Today();
            var bonus = 0;
            if (u.LastLoginDay != today)
            {
                var yesterday = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                u.LoginContinuous = u.LastLoginDay == yesterday ? u.LoginContinuous + 1 : 1;
                if (u.LoginContinuous > Table("LoginBonus").Count) u.LoginContinuous = 1;
                u.LastLoginDay = today;
                var row = Table("LoginBonus").FirstOrDefault(b => I(b, "ContinuousLogin") == u.LoginContinuous);
                // LoginBonusRow.GetItemID: master codes 1-6 are the item ids 1-6.
                if (row != null) AddPresent(u, I(row, "ItemID"), I(row, "Value"));
                u.CharaTicket = Math.Max(u.CharaTicket, MaxTickets);
                bonus = 1;
            }
            return Answer(u, new JsonObject { ["LoginData"] = new JsonObject { ["BonusFlg"] = bonus, ["UserContinuous"] = u.LoginContinuous } });
        }

        // saveApis/saveUserItemData, use_flg 1: buy value of item_id with buy_type (1 dia, 2 money, 3 free).
        // The Money item buys the MoneyItems pack of the user's money level.
        static object BuyItem(Req r)
        {
            var u = r.User;
            var itemId = r.Int("item_id");
            var count = Math.Max(1, r.Int("value", 1));
            var item = NeedRow("Items", itemId, "Item_Notfound");
            var grant = count;
            switch (r.Int("buy_type"))
            {
                case 1:
                    if (itemId == MoneyItem)
                    {
                        var pack = Table("MoneyItems").FirstOrDefault(m => I(m, "Level") == Math.Max(1, u.MoneyLevel));
                        if (pack == null) throw new ApiError("Item_NotForSale", "No money pack for this level");
                        SpendDia(u, I(pack, "Value") * count, S(item, "Name"), itemId);
                        grant = I(pack, "Money") * count;
                        break;
                    }
                    if (I(item, "Dia") <= 0) throw new ApiError("Item_NotForSale", "Not sold for dia");
                    SpendDia(u, I(item, "Dia") * count, S(item, "Name"), itemId);
                    break;
                case 2:
                    if (I(item, "Money") <= 0) throw new ApiError("Item_NotForSale", "Not sold for money");
                    SpendMoney(u, (long)I(item, "Money") * count);
                    break;
                case 3:
                    break;
                default:
                    throw new ApiError("Invalid_Parameter", "Unknown buy_type");
            }
            Grant(u, itemId, grant, S(item, "Name"));
            return Answer(u);
        }

        // saveApis/saveUserItemData, use_flg 2: use value of item_id. Ticket Recovery refills the
        // tickets; Boys Mediator with character_id changes the contracted character.
        static object UseItem(Req r)
        {
            var u = r.User;
            var itemId = r.Int("item_id");
            var count = Math.Max(0, r.Int("value", 1));
            NeedRow("Items", itemId, "Item_Notfound");
            if (itemId == BoysMediator && r.Int("character_id") > 0) CharaOf(u, r.Int("character_id"));
            SpendItem(u, itemId, count);
            if (itemId == TicketRecovery) u.CharaTicket = Math.Max(u.CharaTicket, MaxTickets);
            if (itemId == BoysMediator && r.Int("character_id") > 0) u.SelectCharaID = r.Int("character_id");
            return Answer(u);
        }

        // saveApis/receiptPresents: present_id (or, when absent or 0, every present) moves into the items.
        static object ReceivePresents(Req r)
        {
            var u = r.User;
            DropExpiredPresents(u);
            var id = r.Int("present_id");
            var taken = id > 0 ? u.Presents.Where(p => p.ID == id).ToList() : u.Presents.ToList();
            if (id > 0 && taken.Count == 0) throw new ApiError("Present_Notfound", "Present " + id + " not found");
            foreach (var present in taken)
            {
                Grant(u, present.ItemID, present.Value, "Present");
                u.Presents.Remove(present);
            }
            return Answer(u);
        }

        // saveApis/buyPremiumStory: premium_id is a special CharaStills row, bought for PremiumCost dia.
        static object BuyPremiumStory(Req r)
        {
            var u = r.User;
            var still = NeedRow("CharaStills", r.Int("premium_id"), "Premium_Notfound");
            if (!(bool)still["IsSpecial"]) throw new ApiError("Premium_Notfound", "Not a premium still");
            var chara = CharaOf(u, I(still, "CharaID"));
            if (chara.ReleasePremium.Contains(I(still, "ID"))) throw new ApiError("Premium_Released", "Already bought");
            SpendDia(u, PremiumCost, "Premium story", 0, 0, chara.CharacterID);
            chara.ReleasePremium.Add(I(still, "ID"));
            return Answer(u);
        }

        // saveApis/bulkGrantItems: a mini game's takings. TapGame (1) stamps the street time;
        // Slot (2) keeps the spins left that the client reports.
        static object BulkGrantItems(Req r)
        {
            var u = r.User;
            var items = r.Array("GetItems");
            foreach (var entry in items) NeedRow("Items", (int)entry["ItemId"], "Item_Notfound");
            u.FreeDia += Math.Max(0, r.Int("free_dia"));
            AddHistory(u, "Mini game", 0, Math.Max(0, r.Int("free_dia")));
            u.Money = Math.Max(0, u.Money + r.Long("money")); // a slot session's losses come back negative
            foreach (var entry in items) Grant(u, (int)entry["ItemId"], (int)entry["GetCount"], "Mini game");
            if (r.Int("game_type") == 2) u.Game.SlotCount = Math.Max(0, r.Int("slot_count"));
            else u.Game.StreetTime = Now().ToString(CultureInfo.InvariantCulture);
            return Answer(u);
        }

        // saveApis/getGachaApi: gacha_type 1 costs dia, 2 costs medals, 3 is free; one
        // SummonCharacters row below the top level is drawn at random and levelled up.
        static object Gacha(Req r)
        {
            var u = r.User;
            var open = Table("SummonCharacters").Where(s =>
            {
                var own = u.Summons.Find(x => x.SummonID == I(s, "ID"));
                return own == null || own.Level < SummonMaxLevel;
            }).ToList();
            if (open.Count == 0) throw new ApiError("NothingSummon", "Every summon is at its top level");
            switch (r.Int("gacha_type"))
            {
                case 1: SpendDia(u, GachaDiaCost, "Gacha"); break;
                case 2:
                    if (u.ItemCount(GachaMedal) < GachaTicketCost) throw new ApiError("Ticket_NotEnough", "Not enough medals");
                    SpendItem(u, GachaMedal, GachaTicketCost);
                    break;
                case 3: break;
                default: throw new ApiError("Invalid_Parameter", "Unknown gacha_type");
            }
            var drawn = open[_random.Next(open.Count)];
            var row = u.Summons.Find(x => x.SummonID == I(drawn, "ID"));
            if (row == null) u.Summons.Add(new SummonRow { SummonID = I(drawn, "ID"), Level = 1 });
            else row.Level++;
            return Answer(u, new JsonObject
            {
                ["SummonCharacters"] = new JsonObject { ["ID"] = I(drawn, "ID"), ["TypeID"] = I(drawn, "TypeID"), ["Rare"] = I(drawn, "Rare"), ["Name"] = S(drawn, "Name") }
            });
        }

        // saveApis/updateScenario: after a talk: a ticket spent, the level reached, love and points gained, money
        // spent on orders, and the presents given (UseItem [{ItemKey, UseCount}]); an avatar given
        // goes to that character.
        static object UpdateScenario(Req r)
        {
            var u = r.User;
            var chara = CharaOf(u, r.Int("character_id"));
            var used = r.Array("UseItem");
            foreach (var entry in used)
            {
                NeedRow("Items", (int)entry["ItemKey"], "Item_Notfound");
                if (u.ItemCount((int)entry["ItemKey"]) < (int)entry["UseCount"]) throw new ApiError("Item_NotEnough", "Not enough of item " + entry["ItemKey"]);
            }
            SpendMoney(u, Math.Max(0, r.Long("money")));
            foreach (var entry in used)
            {
                SpendItem(u, (int)entry["ItemKey"], (int)entry["UseCount"]);
                GiveAvatar(u, Row("Items", (int)entry["ItemKey"]), chara.CharacterID);
            }
            // the visit it closes took one of the tickets (the client only asks for one at the gate)
            u.CharaTicket = Math.Max(0, u.CharaTicket - 1);
            if (r.Int("scenario") > 0) chara.ScenarioLevel = r.Int("scenario");
            chara.Love += r.Int("love");
            chara.Point += r.Int("point");
            if (r.Int("point") > 0) u.PointLog.Add(new PointRow { CharacterID = chara.CharacterID, Point = r.Int("point"), Day = DateTime.Today.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture) });
            return Answer(u);
        }

        // saveApis/saveEnquete: an answer counts up to MaxCount times, each putting the reward in the present box.
        static object SaveEnquete(Req r)
        {
            var u = r.User;
            var master = NeedRow("Enquetes", r.Int("enquete_id"), "Enquete_Notfound");
            var row = u.Enquetes.Find(e => e.EnqueteID == I(master, "ID"));
            if (row == null) u.Enquetes.Add(row = new EnqueteRow { EnqueteID = I(master, "ID") });
            if (row.Count < I(master, "MaxCount"))
            {
                row.Count++;
                if (I(master, "ItemID") > 0) AddPresent(u, I(master, "ItemID"), I(master, "Value"));
            }
            row.DispFlg = r.Int("disp_flg") != 0;
            return Answer(u);
        }

        // saveApis/restorationBackup: backup_code is the uid that was backed up, with its password;
        // the device's own new uid (delete_uid) is dropped.
        static object RestoreBackup(Req r)
        {
            var user = _store.Find(r.Str("backup_code"));
            if (user == null || user.BackupPassword == null) throw new ApiError("Backup_Notfound", "No backup with this code");
            if (DecodeBase64(user.BackupPassword) != DecodeBase64(r.Str("password"))) throw new ApiError("Password_Mismatch", "Wrong password");
            var drop = r.Str("delete_uid");
            if (!string.IsNullOrEmpty(drop) && drop != user.Uid) _store.Remove(drop);
            if (r.Has("os")) user.Os = r.Str("os");
            _store.Save();
            return Answer(null, new JsonObject { ["UID"] = user.Uid });
        }

        // areaApis/buyArea: the first purchase releases the area for its Release money, later ones
        // extend it for its Extension dia, up to MaxAreaRelease.
        static object BuyArea(Req r)
        {
            var u = r.User;
            var area = NeedRow("Area", r.Int("area_id"), "Area_Notfound");
            var row = u.Areas.Find(a => a.AreaID == I(area, "ID"));
            if (row == null || row.ReleaseCount == 0)
            {
                SpendMoney(u, I(area, "Release"));
                if (row == null) u.Areas.Add(row = new AreaRow { AreaID = I(area, "ID") });
            }
            else
            {
                if (row.ReleaseCount >= MaxAreaRelease) throw new ApiError("Area_MaxExtension", "Already fully extended");
                SpendDia(u, I(area, "Extension"), "Area extension", 0, I(area, "ID"));
            }
            row.ReleaseCount++;
            return Answer(u);
        }

        static SummonRow SummonOf(User u, int summonId, bool dispatched)
        {
            var row = u.Summons.Find(s => s.SummonID == summonId);
            if (row == null) throw new ApiError("Summon_Notfound", "Summon " + summonId + " not owned");
            if (dispatched && row.AreaID <= 0) throw new ApiError("Dispatch_Notfound", "Summon " + summonId + " is not dispatched");
            return row;
        }

        // areaApis/summonDispatch: Dispatch = [{AreaId, SummonId}]; an area takes as many summons as it has releases.
        static object SummonDispatch(Req r)
        {
            var u = r.User;
            foreach (var entry in r.Array("Dispatch"))
            {
                var area = NeedRow("Area", (int)entry["AreaId"], "Area_Notfound");
                var owned = u.Areas.Find(a => a.AreaID == I(area, "ID"));
                var row = SummonOf(u, (int)entry["SummonId"], false);
                if (row.AreaID > 0) throw new ApiError("Dispatch_Busy", "Summon " + row.SummonID + " is already dispatched");
                if (owned == null || u.Summons.Count(s => s.AreaID == owned.AreaID) >= owned.ReleaseCount)
                    throw new ApiError("Area_Full", "Area " + I(area, "ID") + " has no free place");
                row.AreaID = owned.AreaID;
                row.StartDays = Now().ToString(CultureInfo.InvariantCulture);
                row.EndDays = (Now() + I(area, "Minute") * 60L).ToString(CultureInfo.InvariantCulture);
            }
            return Answer(u);
        }

        /// <summary>
        /// Pays the area's Money, plus Money × the summon's level rate when its type is the area's
        /// (as DispatchDetail shows it), and brings the summon back.
        /// </summary>
        static void CompleteDispatch(User u, SummonRow row, bool check)
        {
            if (check && Seconds(row.EndDays) > Now()) throw new ApiError("Dispatch_NotFinished", "The dispatch is not finished");
            var area = Row("Area", row.AreaID);
            if (area != null)
            {
                long reward = I(area, "Money");
                var summon = Row("SummonCharacters", row.SummonID);
                var type = summon == null ? null : Row("SummonTypes", I(summon, "TypeID"));
                var levels = Row("SummonCharaLevels", row.SummonID, "CharacterID");
                if (type != null && levels != null && S(type, "Name") == S(area, "Type") && row.Level >= 1 && row.Level <= SummonMaxLevel)
                    reward += (long)(I(area, "Money") * (double)levels["Level_" + row.Level]);
                u.Money += reward;
            }
            row.AreaID = 0;
            row.StartDays = null;
            row.EndDays = null;
        }

        // areaApis/useDispatchItem: Time Smooth ends a dispatch now, one item per hour (begun) left.
        static object UseDispatchItem(Req r)
        {
            var u = r.User;
            var row = SummonOf(u, r.Int("summon_id"), true);
            var left = Seconds(row.EndDays) - Now();
            if (left <= 0) throw new ApiError("Dispatch_Finished", "The dispatch is already finished");
            SpendItem(u, TimeSmooth, (int)Math.Ceiling(left / 3600.0));
            row.EndDays = Now().ToString(CultureInfo.InvariantCulture);
            return Answer(u);
        }

        // apis/getDiaHistory: the user's dia changes, newest first, page (from 1) of HistoryPageSize.
        static object DiaHistory(Req r)
        {
            var all = Enumerable.Reverse(r.User.DiaHistory).ToList();
            var page = Math.Max(1, r.Int("page", 1));
            return Answer(null, new JsonObject
            {
                ["diaHistories"] = JsonSerializer.SerializeToNode(all.Skip((page - 1) * HistoryPageSize).Take(HistoryPageSize).ToList(), Store.Json),
                ["pageCount"] = Math.Max(1, (all.Count + HistoryPageSize - 1) / HistoryPageSize)
            });
        }

        // apis/getRanking: the users with points spent on character_id in the period that type
        // ("daily", "weekly" from Monday, "monthly") and date_type (1 = the current one, 2 the one
        // before...) name; prev is the older period while points were spent before it, next the newer.
        static object Ranking(Req r)
        {
            var characterId = r.Int("character_id");
            var page = Math.Max(1, r.Int("date_type", 1));
            var today = DateTime.Today;
            DateTime from, to;
            switch (r.Str("type"))
            {
                case "weekly": from = today.AddDays(-(((int)today.DayOfWeek + 6) % 7) - 7 * (page - 1)); to = from.AddDays(7); break;
                case "monthly": from = new DateTime(today.Year, today.Month, 1).AddMonths(1 - page); to = from.AddMonths(1); break;
                default: from = today.AddDays(1 - page); to = from.AddDays(1); break;
            }
            Func<PointRow, DateTime> day = p => DateTime.ParseExact(p.Day, "yyyy/MM/dd", CultureInfo.InvariantCulture);
            var log = _store.All.SelectMany(u => u.PointLog.Where(p => p.CharacterID == characterId).Select(p => new { u, p })).ToList();
            var ranked = log.Where(x => day(x.p) >= from && day(x.p) < to).GroupBy(x => x.u)
                .Select(g => new { g.Key.Uid, g.Key.Name, Points = g.Sum(x => (long)x.p.Point) })
                .OrderByDescending(x => x.Points).ToList();
            var ranks = new JsonArray();
            for (int i = 0; i < ranked.Count && i < 100; i++)
                ranks.Add(new JsonObject { ["rank"] = i + 1, ["name"] = ranked[i].Name, ["money"] = ranked[i].Points });
            var mine = ranked.FindIndex(x => x.Uid == r.User.Uid);
            return Answer(null, new JsonObject
            {
                ["prev"] = log.Any(x => day(x.p) < from) ? page + 1 : 0, ["next"] = page - 1, ["ranks"] = ranks,
                ["user_rank"] = new JsonObject { ["rank"] = mine < 0 ? -1 : mine + 1, ["name"] = r.User.Name, ["money"] = mine < 0 ? 0 : ranked[mine].Points }
            });
        }

        // SalesEvents/getSalesEventApi: the event's row, with "graphs" (each character's points spent
        // by every user, most first) and "users" (the asking user's own points for each character).
        static object SalesEvent(Req r)
        {
            var answer = (JsonObject)NeedRow("SalesEvents", r.Int("event_id"), "Event_Notfound").DeepClone();
            var graphs = new JsonArray();
            foreach (var g in _store.All.SelectMany(u => u.PointLog).GroupBy(p => p.CharacterID)
                         .Select(g => new { Id = g.Key, Total = g.Sum(p => (long)p.Point) }).OrderByDescending(g => g.Total))
                graphs.Add(new JsonObject { ["character_id"] = g.Id, ["total"] = g.Total });
            var users = new JsonArray();
            foreach (var g in r.User.PointLog.GroupBy(p => p.CharacterID).OrderBy(g => g.Key))
                users.Add(new JsonObject { ["character_id"] = g.Key, ["value"] = g.Sum(p => (long)p.Point) });
            answer["graphs"] = graphs;
            answer["users"] = users;
            return Answer(null, answer);
        }

        /// <summary>A reward movie (reward_type_id 1 item, 2 gacha, 3 slot) may be claimed once every RewardWaitMinutes.</summary>
        static RewardRow RewardRowReady(User u, int rewardId)
        {
            if (rewardId < 1 || rewardId > 3) throw new ApiError("Invalid_Parameter", "Unknown reward_type_id");
            var row = u.Rewards.Find(x => x.RewardID == rewardId);
            if (row != null && Now() - Seconds(row.StartTime) < row.SettingTime * 60L) throw new ApiError("Reward_NotYet", "This reward was claimed recently");
            return row;
        }

        // rewardApis/playbackPresent: 1 puts a random shop item in the present box, 2 gives
        // GachaRewardMedals medals, 3 adds SlotRewardCount beginner spins; "RewardItem" tells which.
        static object PlaybackPresent(Req r)
        {
            var u = r.User;
            var rewardId = r.Int("reward_type_id");
            var row = RewardRowReady(u, rewardId);
            if (row == null) u.Rewards.Add(row = new RewardRow { RewardID = rewardId });
            row.StartTime = Now().ToString(CultureInfo.InvariantCulture);
            row.SettingType = 1;
            row.SettingTime = RewardWaitMinutes;
            JsonObject reward;
            switch (rewardId)
            {
                case 1:
                    var choices = Table("Items").Where(i => I(i, "ItemCategoryId") == 1 && i["ShopEnable"] != null && (bool)i["ShopEnable"]
                                                            && I(i, "ID") != MovieReward && I(i, "ID") != MoneyItem).ToList();
                    var present = AddPresent(u, I(choices[_random.Next(choices.Count)], "ID"), 1);
                    reward = new JsonObject { ["ID"] = present.ItemID, ["Value"] = present.Value, ["ItemCategory"] = present.ItemCategory };
                    break;
                case 2:
                    Grant(u, GachaMedal, GachaRewardMedals, "Reward movie");
                    reward = new JsonObject { ["ID"] = GachaMedal, ["Value"] = GachaRewardMedals, ["ItemCategory"] = 1 };
                    break;
                default:
                    u.Game.SlotCount += SlotRewardCount;
                    reward = new JsonObject { ["ID"] = 0, ["Value"] = SlotRewardCount, ["ItemCategory"] = 0 };
                    break;
            }
            return Answer(u, new JsonObject { ["RewardItem"] = reward });
        }
    }
}
