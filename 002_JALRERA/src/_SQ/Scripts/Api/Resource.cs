/*
 * Fetches banner metadata for a sale event or a character, and downloads banner images as
 * textures. Both metadata calls send the uid and the current language, pass the response through
 * CheckApiResultSuccessObservable, and parse it into BannersData with JsonUtility. Event banners
 * are requested with a GET carrying query parameters; character banners are requested with a POST
 * form.
 */
using System;
using PrimeFramework.Utilities.Extends;
using JALRERA.Games;
using JALRERA.Manager;
using JALRERA.Utility;
using UniRx;
using UnityEngine;
using Database = JALRERA.Manager.Database;
using _SQ.Scripts.Api.Http;
using _SQ.Scripts.Api.Utility;

namespace _SQ.Scripts.Api
{
    public class Resource
    {
        private IAuthenticationToken _authenticationToken;

        public Resource(IAuthenticationToken authenticationToken) { _authenticationToken = authenticationToken; }

        private const string SaleBanners = "SalesEvents/getSalesBannerApi";

        private const string CharacterBanners = "banners/getBannersApi";

        // バナー画像取得
        public IObservable<BannersData> SaleEventBannersAsObservable(int eventId)
        {
            var param = ApiParam.SetUid(_authenticationToken);
            param.Add("event_id", eventId);
            param.Add("lang", AppData.APP_SETTING_LANG);

            return Method.GetMethodConnectionNonHudAsObservable(Method.GetApiURL(SaleBanners, param))
                .CheckApiResultSuccessObservable()
                .Select(JsonUtility.FromJson<BannersData>);
        }

        // バナー画像取得
        public IObservable<BannersData> CharacterBannersAsObservable(int characterId, int castLevel)
        {
            var param = ApiParam.SetUid(_authenticationToken);

            var form = new WWWForm();
            form.AddUid(_authenticationToken);
            // Unlike the event request, the character request also carries the cast level and the
            // app bundle version.
            form.AddField("character_id", characterId);
            form.AddField("cast_level", castLevel);
            form.AddField("app_ver", AppData.APP_BUNDLE_VERSION);
            form.AddField("lang", AppData.APP_SETTING_LANG);

            return Method.PostMethodConnectionNonHudAsObservable(Method.GetApiURL(CharacterBanners), form)
                .CheckApiResultSuccessObservable()
                .Select(JsonUtility.FromJson<BannersData>);
        }

        // バナー画像読み込み
        public IObservable<Texture2D> BannerLoadingAsObservable(string imgPath)
        {
            // The image download goes straight through ObservableWWW with the BasicAuthorize
            // headers instead of the request helpers, so no result check applies, and the emitted
            // value is the WWW's texture.
            return ObservableWWW.GetWWW(imgPath, headers: BasicAuthorize.Headers)
                .Select(www =>
                {
                    return www.texture;
                });
        }
    }
}
