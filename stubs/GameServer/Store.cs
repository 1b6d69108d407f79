// Stands in for the game's server: the records it keeps for each user, and the JSON file in its
// data folder that they are saved to. Field names are the JSON keys the client's row classes read
// (JALRERA.Games.User*DataRow, UserPresentBoxRow, BaseData via Program.SaveDataBlock).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
    public class CharaRow
    {
        public int CharacterID;
        public int ScenarioLevel = 1;
        public int Love;
        public int Point;
        public int AvatarParts1;
        public int AvatarParts2;
        public int AvatarParts3;
        public int AvatarParts4;
        public List<int> ReleasePremium = new List<int>();
    }

    public class ProfileRow { public int CharaProfileID; }

    public class AvatarRow { public int ItemID; public int CharacterID; }

    public class PresentRow
    {
        public int ID;
        public int ItemID;
        public int ItemCategory;
        public int Value;
        public string EndTime;
    }

    public class ItemRow { public int ItemID; public int Count; public int CategoryID; }

    public class SummonRow
    {
        public int SummonID;
        public int Level;
        public int AreaID;
        public string StartDays;
        public string EndDays;
    }

    public class AreaRow { public int AreaID; public int ReleaseCount; }

    public class RewardRow
    {
        public int RewardID;
        public string StartTime;
        public int SettingType;
        public int SettingTime;
    }

    public class GameRow
    {
        public string StreetTime = "0";
        public string SlotTime = "0";
        public int SlotCount;
    }

    public class EnqueteRow { public int EnqueteID; public int Count; public bool DispFlg; }

    public class SpItemRow { public int DiaID; }

    /// <summary>One line of getDiaHistory (JALRERA.Games.DiaHistoryData.HistoryData).</summary>
    public class DiaHistoryRow
    {
        public string title;
        public string days;
        public string create_time;
        public string contents;
        public int item_id;
        public int area_id;
        public int character_id;
        public int toll;
        public int free;
    }

    /// <summary>Points spent on a character on a day (the customer ranking's periods).</summary>
    public class PointRow { public int CharacterID; public int Point; public string Day; }

    public class User
    {
        public string Uid;
        public string Os;
        public string Name = string.Empty;
        public int SelectCharaID;
        public int Dia;
        public int FreeDia;
        public long Money;
        public int MoneyLevel = 1;
        public int CharaTicket;
        public bool FirstBuyFlg;
        public bool TutorialCompleted;
        public int OsId;
        public string AppVersion = string.Empty;
        public string BackupPassword;
        public string LineId;
        public string LastLoginDay;
        public int LoginContinuous;
        public int NextPresentId = 1;

        public List<CharaRow> Charas = new List<CharaRow>();
        public List<ProfileRow> Profiles = new List<ProfileRow>();
        public List<AvatarRow> Avatars = new List<AvatarRow>();
        public List<PresentRow> Presents = new List<PresentRow>();
        public List<ItemRow> Items = new List<ItemRow>();
        public List<SummonRow> Summons = new List<SummonRow>();
        public List<AreaRow> Areas = new List<AreaRow>();
        public List<RewardRow> Rewards = new List<RewardRow>();
        public GameRow Game = new GameRow();
        public List<EnqueteRow> Enquetes = new List<EnqueteRow>();
        public List<SpItemRow> SpItems = new List<SpItemRow>();
        public List<DiaHistoryRow> DiaHistory = new List<DiaHistoryRow>();
        public List<PointRow> PointLog = new List<PointRow>();

        public int ItemCount(int itemId)
        {
            var row = Items.Find(r => r.ItemID == itemId);
            return row == null ? 0 : row.Count;
        }

        public CharaRow Chara(int characterId)
        {
            var row = Charas.Find(r => r.CharacterID == characterId);
            if (row == null)
            {
                row = new CharaRow { CharacterID = characterId };
                Charas.Add(row);
            }
            return row;
        }
    }

    /// <summary>All users, in memory, written to users.json in the data folder after each change.</summary>
    public class Store
    {
        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions { IncludeFields = true };

        private readonly string _path;
        private readonly Dictionary<string, User> _users;

        public Store(string folder)
        {
            Directory.CreateDirectory(folder);
            _path = Path.Combine(folder, "users.json");
            _users = File.Exists(_path)
                ? JsonSerializer.Deserialize<Dictionary<string, User>>(File.ReadAllText(_path), Json)
                : new Dictionary<string, User>();
        }

        public string FilePath { get { return _path; } }

        public int Count { get { return _users.Count; } }

        public IEnumerable<User> All { get { return _users.Values; } }

        public User Find(string uid)
        {
            User user;
            return uid != null && _users.TryGetValue(uid, out user) ? user : null;
        }

        public User Create(string os)
        {
            var user = new User { Uid = Guid.NewGuid().ToString("N"), Os = os };
            _users.Add(user.Uid, user);
            return user;
        }

        public void Remove(string uid)
        {
            _users.Remove(uid);
        }

        public User FindByLine(string lineId)
        {
            return _users.Values.FirstOrDefault(u => u.LineId == lineId);
        }

        public void Save()
        {
            var temp = _path + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(_users, Json));
            File.Move(temp, _path, true);
        }
    }
}
