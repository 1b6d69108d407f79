/*
 * Groups one client object per server API area behind a single object. The constructor builds
 * every client from the same authentication token, so all calls made through one Api act for the
 * same player; using another token means building a new Api.
 */
using _SQ.Scripts.Api;
using UnityEngine;
using Check = _SQ.Scripts.Api.Check;
using Receipt = _SQ.Scripts.Api.Receipt;
using User = _SQ.Scripts.Api.User;
using Resource = _SQ.Scripts.Api.Resource;
using Item = _SQ.Scripts.Api.Item;
using Enquete = _SQ.Scripts.Api.Enquete;
using Area = _SQ.Scripts.Api.Area;
using Gacha = _SQ.Scripts.Api.Gacha;
using BackUp = _SQ.Scripts.Api.BackUp;
using Dia = _SQ.Scripts.Api.Dia;
using MasterData = _SQ.Scripts.Api.MasterData;
using Ranking = _SQ.Scripts.Api.Ranking;
using Reward = _SQ.Scripts.Api.Reward;
using Sale = _SQ.Scripts.Api.Sale;
using Scenario = _SQ.Scripts.Api.Scenario;
using UserPresent = _SQ.Scripts.Api.UserPresent;

namespace JALRERA.Manager
{
	public class Api
	{
		public Api(IAuthenticationToken token)
		{
			Token = token;
			Receipt = new Receipt(token);
			Check = new Check(token);
			MasterData = new MasterData(token);
			User = new User(token);
			Ranking = new Ranking(token);
			Resource = new Resource(token);
			Dia = new Dia(token);
			Sale = new Sale(token);
			Item = new Item(token);
			Area = new Area(token);
			Gacha = new Gacha(token);
			// DevilDispatch is a second, separate Area instance built from the same token, not the
			// object held by Area.
			DevilDispatch = new Area(token);
			Scenario = new Scenario(token);
			BackUp = new BackUp(token);
			Reward = new Reward(token);
			UserPresent = new UserPresent(token);
			Enquete = new Enquete(token);
			Line = new Line(token);
		}


		/// <summary>
		/// Every property is set only in the constructor; the private setters keep the client set
		/// fixed for the life of the Api.
		/// </summary>
		public Receipt Receipt { get; private set; }
		public Check Check { get; private set; }
		public MasterData MasterData { get; private set; }
		public User User { get; private set; }
		public Ranking Ranking { get; private set; }
		public Resource Resource { get; private set; }
		public Dia Dia { get; private set; }
		public Sale Sale { get; private set; }
		public Item Item { get; private set; }
		public Area Area { get; private set; }
		public Gacha Gacha { get; private set; }
		public Area DevilDispatch { get; private set; }
		public Scenario Scenario { get; private set; }
		public BackUp BackUp { get; private set; }
		public Reward Reward { get; private set; }
		public UserPresent UserPresent { get; private set; }
		public Enquete Enquete { get; private set; }
		public Line Line { get; private set; }
		/// <summary>
		/// Kept so callers can reach the same token the clients were built with.
		/// </summary>
		public IAuthenticationToken Token { get; private set; }
	}
}
