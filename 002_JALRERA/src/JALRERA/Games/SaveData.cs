/*
 * Holds the whole local save: login and reward timestamps, the BaseData wallet and the per-feature
 * user lists, all created in the constructor so that none starts as null. Timestamps are stored as
 * DateTime.ToString text and read back with ToDate, with DateTime.MinValue text meaning never.
 * Init resets a chosen subset of the fields, and Reset wraps Init to keep the name. The
 * constructor registers one validator with the base record's SaveValidations, and binary Saving
 * and Loading throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using LitJson;
using PrimeFramework.Utilities;
using PrimeFramework.Semantic;
using JALRERA.Manager;
using JALRERA.Utility;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace JALRERA.Games
{
	[Serializable]
	public sealed class SaveData : ActiveRecord<SaveData>
	{
		public long LastLoginTimeStamp;
		public string LastLogin;
		public int CurrentLoginDay;
		public int SerialLoginDays;
		public string LastDailyBonus;
		public string LastShareReward;
		public string LastMovieReward;
		public string LastSpecialReward;
		public string LastMovieIntersTime;

		public BaseData BaseData;
		public UserCharaData UserCharaData;
		public UserCharaProfData UserCharaProfData;
		public UserAvatarData UserAvatarData;
		public UserPresentBoxData UserPresentBoxData;
		public UserItemData UserItemData;
		public UserSummonData UserSummonData;
		public UserAreaData UserAreaData;
		public UserRewardData UserRewardData;
		public UserRewardItemData UserRewardItemData;
		public UserGameData UserGameData;
		public UserEnqueteData UserEnqueteData;
		public UserLoginData UserLoginData;
		public UserSpiritItemData UserSpiritItemData;
		public Dictionary<int, int> ReleaseWorkExtensions;

		public Dictionary<string, int> SlotDailyRotateCount;
		public Dictionary<string, bool> SlotDailyLimitOvered;
        
		public SaveData()
		{
			BaseData = new BaseData();
			UserCharaData = new UserCharaData();
			UserCharaProfData = new UserCharaProfData();
			UserAvatarData = new UserAvatarData();
			UserPresentBoxData = new UserPresentBoxData();
			UserItemData = new UserItemData();
			UserSummonData = new UserSummonData();
			UserAreaData = new UserAreaData();
			UserRewardData = new UserRewardData();
			UserRewardItemData = new UserRewardItemData();
			UserGameData = new UserGameData();
			UserEnqueteData = new UserEnqueteData();
			UserLoginData = new UserLoginData();
			UserSpiritItemData = new UserSpiritItemData();
			ReleaseWorkExtensions = new Dictionary<int, int>();
			SlotDailyRotateCount = new Dictionary<string, int>();
			SlotDailyLimitOvered = new Dictionary<string, bool>();

			// The validator keyed "Hp" passes only when there are at least 4 summon rows and at
			// least one entry in each slot dictionary. Both dictionaries are empty right after
			// construction, so the check fails until Init seeds today's keys.
			_validation = new Validation<SaveData>
			{
				new Validator<SaveData>
				{
					Key = "Hp",
					Validation = model =>
					4 <= model.UserSummonData.Count &&
					0 < model.SlotDailyRotateCount.Count &&
					0 < model.SlotDailyLimitOvered.Count
				}
			};

			SaveValidations.Add(_validation);
		}

		private readonly Validation<SaveData> _validation;

		public void UpdateVersion()
		{
			BaseData.AppVersion = AppData.APP_BUNDLE_VERSION;
		}

		public void Init()
		{
			UpdateVersion();
			BaseData.Name = string.Empty;
			// Debug builds start with 999999999 money and 999 free dia; other builds start at
			// zero.
			BaseData.Money = AppSettings.IsDebugBuild ? 999999999 : 0;
			BaseData.DiaToll = 0;
			BaseData.DiaFree = AppSettings.IsDebugBuild ? 999 : 0;
			BaseData.CharacterId = 0;

			LastLoginTimeStamp = DateTimes.UnixTimeNow;
			LastLogin = DateTime.MinValue.ToString();
			CurrentLoginDay = 0;
			SerialLoginDays = 0;
			LastDailyBonus = DateTime.MinValue.ToString();
			LastShareReward = DateTime.MinValue.ToString();
			LastMovieReward = DateTime.MinValue.ToString();
			// Unlike the other reward times, this one starts at now, so the special reward first
			// opens three hours after Init.
			LastSpecialReward = DateTime.Now.ToString();
			LastMovieIntersTime = DateTime.MinValue.ToString();
			BaseData.CharacterTicket = 0;

			BaseData.MoneyLevel = 1;
			BaseData.FirstBuyFlg = false;

			// Only these three lists and the two slot dictionaries are replaced; the other user
			// lists, such as avatars and items, keep their contents.
			ReleaseWorkExtensions = new Dictionary<int, int>();
			UserSummonData = new UserSummonData();
			UserCharaData = new UserCharaData();

			// Seeding today's key makes both dictionaries non-empty, which the validator requires.
			SlotDailyRotateCount = new Dictionary<string, int>{{DateTimes.TodayShortString, 0}};
			SlotDailyLimitOvered = new Dictionary<string, bool>{{DateTimes.TodayShortString, false}};
		}

		public bool IsRegister()
		{
			// Returns false only when both Name and AppVersion are empty; either one being set
			// counts as registered.
			return !(string.IsNullOrEmpty(BaseData.Name) && string.IsNullOrEmpty(BaseData.AppVersion));
		}

		public void Login()
		{
			LastLogin = DateTime.Now.ToString();
			LastLoginTimeStamp = DateTimes.UnixTimeNow;
		}

		public void Reset(bool isNameHold = true)
		{
			// The name is captured before Init clears it, and ChangeName then restores it unless
			// it was empty. With isNameHold false the name stays empty.
			string name = BaseData.Name;
			Init();
			if (isNameHold) ChangeName(name);
		}

		public bool ChangeName(string newName)
		{
			if (!string.IsNullOrEmpty(newName) && !BaseData.Name.Equals(newName))
			{
				BaseData.Name = newName;
				return true;
			}

			return false;
		}

		public int GetDia()
		{
			return BaseData.DiaToll + BaseData.DiaFree;
		}

		public void AddDia(int AddDia)
		{
			// Granted dia goes to the free pool, while ChargeDia adds to the paid (toll) pool.
			BaseData.DiaFree += AddDia;
		}

		//Charge
		public void ChargeDia(int dia)
		{
			BaseData.DiaToll += dia;
		}

		public void UseDia(int useDia)
		{
			// Spending more than the total zeroes both pools instead of failing.
			if (BaseData.DiaFree + BaseData.DiaToll - useDia < 0)
			{
				BaseData.DiaFree = 0;
				BaseData.DiaToll = 0;
			}
			else
			{
				// Paid dia is spent first and any shortfall comes out of free dia. For example,
				// toll 5, free 10 and use 8 give toll -3, so free becomes 7 and toll becomes 0.
				BaseData.DiaToll -= useDia;
				if (BaseData.DiaToll < 0)
				{
					BaseData.DiaFree += BaseData.DiaToll;
					BaseData.DiaToll = 0;
				}
			}
        }

		public bool UseDiaCheck(int useDia)
		{
			if (this.GetDia() - useDia >= 0)
			{
				return true;
			}

			return false;
		}

		public bool UseMoneyCheck(int useMoney)
		{
			if (BaseData.Money - useMoney >= 0)
			{
				return true;
			}

			return false;
		}

		public bool UseGachaTicketCheck()
		{
			// Needs at least 10 gacha tickets and deducts nothing.
			if (BaseData.GachaTicket - 10 >= 0)
			{
				return true;
			}

			return false;
		}

		public void AddMoney(int money)
		{
			BaseData.Money += money;
		}

		public void MoneyPayment(int payMoney)
		{
			// Clamps at zero: paying 500 from 300 leaves 0.
			if (BaseData.Money - payMoney < 0)
			{
				BaseData.Money = 0;
			}
			else
			{
				BaseData.Money -= payMoney;
			}
		}

		public void ProvideLoginBonus(Action<int> onReward)
		{
			// Both sides are cut down to dates, so the time of day is ignored and the span is a
			// whole number of days. The previous login is read before LastLogin is overwritten.
			var now = DateTime.Now.ToShortDateString();
			var last = LastLogin.ToDate().ToShortDateString();

			LastLogin = DateTime.Now.ToString();
			LastLoginTimeStamp = DateTimes.UnixTimeNow;
			TimeSpan timeSpan = DateTime.Parse(now) - DateTime.Parse(last);

			if (1 <= timeSpan.TotalDays)
			{
				// A gap of two or more days restarts the streak at day 1.
				if (1 < timeSpan.TotalDays)
				{
					CurrentLoginDay = 1;
					SerialLoginDays = 1;
				}
				else
				{
					CurrentLoginDay++;
					SerialLoginDays++;
					// A gap of exactly one day continues the streak. CurrentLoginDay cycles from 1
					// to 7, so day 8 becomes 1, while SerialLoginDays keeps counting.
					if (7 < CurrentLoginDay) CurrentLoginDay = 1;
				}

				if (onReward != null) onReward(CurrentLoginDay);
				Debug.Log("Success[" + timeSpan.TotalDays + "] Current:" + CurrentLoginDay + " Serial:" + SerialLoginDays);
			}
			else
			{
				// On the same day the callback receives -1 and the counters stay unchanged.
				if (onReward != null) onReward(-1);
				Debug.Log("Failed[" + timeSpan.TotalDays + "] Current:" + CurrentLoginDay + " Serial:" + SerialLoginDays);
			}
		}

		public bool CanShareReward()
		{
			// Allowed once per calendar day, or when no share reward has ever been given.
			return LastShareReward == DateTime.MinValue.ToString() || LastShareReward.ToDate().Date != DateTime.Now.Date;
		}

		public void ProvideShareReward(Action onReward)
		{
			if (!CanShareReward()) return;
			LastShareReward = DateTime.Now.ToString();
			if (onReward != null) onReward();
		}

		public bool CanMovieReward()
		{
			// Opens 12 hours after the last movie reward; EscapeMovieReward restarts this wait
			// without giving a reward.
			return 12 <= (DateTime.Now - LastMovieReward.ToDate()).TotalHours;
		}

		public void ProvideMovieReward(Action onReward)
		{
			if (!CanMovieReward()) return;
			LastMovieReward = DateTime.Now.ToString();
			if (onReward != null) onReward();
		}

		public void EscapeMovieReward()
		{
			LastMovieReward = DateTime.Now.ToString();
		}

		public bool CanSpecialReward()
		{
			return 3 <= (DateTime.Now - LastSpecialReward.ToDate()).TotalHours;
		}

		public void ProvideSpecialReward(Action onReward)
		{
			if (!CanSpecialReward()) return;
			LastSpecialReward = DateTime.Now.ToString();
			if (onReward != null) onReward();
		}

		public bool CanMovieInterstital()
		{
			if (LastMovieIntersTime.ToDate() == DateTime.MinValue) return true;
			Debug.Log(DateTime.Now.ToShortDateString() + " - " + LastMovieIntersTime.ToDate().ToShortDateString() + " = " + (DateTime.Now - LastMovieIntersTime.ToDate()).Days);
			// Days is the whole-day part, so this needs at least 3 full days, and it then resets
			// the stored time to the MinValue text the first check looks for. After
			// DontDisplayToDayMovieInterstital stores now plus 12 hours, this is about three and a
			// half days after that call.
			if (2 < (DateTime.Now - LastMovieIntersTime.ToDate()).Days)
			{
				LastMovieIntersTime = default(DateTime).ToString();
				return true;
			}
			return false;
		}

		public void DontDisplayToDayMovieInterstital()
		{
			LastMovieIntersTime = DateTime.Now.AddHours(12).ToString();
		}

		//Begin Tiket Process
		public void AddTicket(int value)
		{
			// Character tickets cap at 3: 2 plus 5 gives 3.
			if (BaseData.CharacterTicket + value > 3) BaseData.CharacterTicket = 3;
			else BaseData.CharacterTicket += value;
		}

		public bool UseTicket()
		{
			if (BaseData.CharacterTicket > 0)
			{
				BaseData.CharacterTicket--;
				return true;
			}
			return false;
		}

		public void RecoveryTicket()
		{
			BaseData.CharacterTicket = 3;
			// Refilling tickets also clears the interstitial time, so CanMovieInterstital returns
			// true on its first check.
			LastMovieIntersTime = DateTime.MinValue.ToString();
		}

		//End Ticket Process

		/// <summary>
		/// Character Process
		/// </summary>
		public bool IsOverCharaScenarioLevel(int level)
		{
			// True when any character save row has a scenario level strictly above level.
			return 0 <= Characters.SaveData().FindIndex(row => row.ScenarioLevel > level);
		}

		public void MoneyLevelUp()
		{
			// Keeps the level between 1 and 10: a level of 0 or below first becomes 1 and is then
			// raised to 2, and a level of 10 stays 10.
			if (BaseData.MoneyLevel <= 0)
			{
				BaseData.MoneyLevel = 1;
			}

			if (BaseData.MoneyLevel < 10)
			{
				BaseData.MoneyLevel = BaseData.MoneyLevel + 1;
			}
			else if (BaseData.MoneyLevel >= 10)
			{
				BaseData.MoneyLevel = 10;
			}
		}

		/// <summary>
		/// Conflict
		/// </summary>
			public long ConflictCompare
			{
			// Conflict ordering uses the last login time in ticks; the setter throws
			// NotSupportedException.
			get { return LastLogin.ToDate().Ticks; }
			set { throw new NotSupportedException(); }
		}

		[IgnoreDataMember]
			public byte ConflictPriority { get; set; }

		protected override void Saving(Action<System.IO.BinaryWriter> action)
		{
			throw new System.NotSupportedException();
		}

		protected override void Loading(Action<System.IO.BinaryReader> action)
		{
			throw new System.NotSupportedException();
		}
	}
}
