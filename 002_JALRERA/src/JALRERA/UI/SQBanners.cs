/*
 * Promotion banner entry: BannerData is a reactive property whose valid values set the title and
 * start a texture load, and OnClickURL logs an analytics event, plays a sound and opens the
 * current url.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using JALRERA.Manager;
using JALRERA.Utility;

using IDictionary = System.Collections.IDictionary;

namespace JALRERA.UI
{
    /// <summary>
    /// アプリ紹介バナー
    /// </summary>
    public class SQBanners : ContentChildren<SQBanners>
    {
        [Serializable]
        public struct Data
        {
            public string title;
            public string image;
            public string url;

            /// <summary>
            /// Each entry is read with as, so a value that is not a string becomes null and is then
            /// rejected by IsValid.
            /// </summary>
            public Data(IDictionary data)
            {
                title = data["title"] as string;
                image = data["image"] as string;
                url = data["url"] as string;
            }
            
            public bool IsValid()
            {
                // All three fields must be non-null and non-empty.
                return !string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(image) && !string.IsNullOrEmpty(url);
            }
        }

        // 他社アプリイメージ
        public RawImage imgBanner;
        // 他社アプリタイトル
        public Text txtTitle;
        // 他社アプリデータ
        public ReactiveProperty<Data> BannerData = new ReactiveProperty<Data>();

        /// <summary>
        /// 初期化
        /// </summary>
        void Start()
        {
            // The property sends its current value on subscribe; the default Data has null fields
            // and fails IsValid, so nothing is shown until valid data is assigned. AddTo ties the
            // subscription to this component's lifetime.
            BannerData
            .Where(data => data.IsValid())
            .Subscribe(data => 
            {
                txtTitle.text = data.title;
                imgBanner.LoadingTextureFromServer(data.image);
            })
            .AddTo(this);
        }

        /// <summary>
        /// 選択されたらURLをオープンする
        /// </summary>
        public void OnClickURL()
        {
            JALRERA.Manager.AnalyticsManager.SelectContent("ボタン","JALRERA Banner: " + BannerData.Value.title);
            SoundManager.PlaySE("OK");
            Application.OpenURL(BannerData.Value.url);
        }        
        
    }
}
