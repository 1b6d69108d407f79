/*
 * Holds share text, URL, extra LINE text and an image, and shares them to Twitter or Facebook
 * through AndroidSocialGate share intents, or to LINE by opening a line.me message URL.
 * ShareTextureURL starts a download and stores the texture only when it finishes, so a share made
 * before then sends the previous texture. After starting a share, Share calls ShareCompletion at
 * once with true and the chosen type.
 */
using UnityEngine;
using UnityEngine.UI;
using JALRERA.Manager;
using JALRERA.Utility;

namespace JALRERA.UI
{
    public class ShareItems : MonoBehaviour
    {
        [SerializeField] Button btnTwitter;
        [SerializeField] Button btnFacebook;
        [SerializeField] Button btnLINE;

        // キャプチャ名
        public string TakeCaptureName = string.Empty;
        // 共有する文章(URLを含まない)
        private string shareText;
        // 共有するURL
        private string shareURL;
        // LINEに渡す追加テキスト
        private string appendTextLINE = string.Empty;
        // 共有する画像
        private Texture2D shareTexture;
        // 共有完了時に呼ばれるデリゲート
        public System.Action<bool, ShareType> ShareCompletion;

        private ShareType type;

        public string ShareText
        {
            get { return shareText; }
            set { shareText = value; }
        }

        public string ShareURL
        {
            get { return shareURL; }
            set { shareURL = value; }
        }

        public string AppendTextLINE
        {
            get { return appendTextLINE; }
            set { appendTextLINE = value; }
        }

        public Texture2D ShareTexture
        {
            get { return shareTexture; }
            set { shareTexture = value; }
        }

        public string ShareTextureURL
        {
            set
            {
                var client = new WWWClient(this, value);
                client.Timeout = 120f;
                client.OnDone = (WWW www) =>
                {
                    // shareTexture is replaced only here, when the request finishes.
                    shareTexture = www.texture;
                };
                client.Request();
            }
        }

        /// <summary>
        /// Twitterシェア
        /// </summary>
        public void OnClickShareTwitter()
        {
            Share(JALRERA.UI.ShareType.Twitter);
        }

        /// <summary>
        /// Facebookシェア
        /// </summary>
        public void OnClickShareFacebook()
        {
            Share(JALRERA.UI.ShareType.Facebook);
        }

        /// <summary>
        /// LINEシェア
        /// </summary>
        public void OnClickShareLine()
        {
            Share(JALRERA.UI.ShareType.LINE);
        }

        void Share(ShareType type)
        {
            SoundManager.PlaySE("OK");
            
            string title = AppData.APP_NAME_FULL;
            this.type = type;
            switch (type)
            {
                case ShareType.Twitter:
                    // Text and URL are joined with a newline, so "Hi" and "u" become "Hi\nu".
                    AndroidSocialGate.StartShareIntent(title, shareText + "\n" + shareURL, shareTexture, "twi");
                    break;
                case ShareType.Facebook:
                    AndroidSocialGate.StartShareIntent(title, shareText + "\n" + shareURL, shareTexture, "facebook.katana");
                    break;
                case ShareType.LINE:
                    // The text, the LINE extra text and the URL are joined with newlines and
                    // escaped as a whole into the query; an empty extra text leaves a blank line
                    // between the other two.
                    string line = "https://line.me/R/msg/text/?" + WWW.EscapeURL(shareText + "\n" + appendTextLINE + "\n" + shareURL);
                    Application.OpenURL(line);
                    break;
                default:
                    break;
            }
            // Runs as soon as the share has been started; the result of the share is not awaited.
            if (ShareCompletion != null)
            {
                ShareCompletion.Invoke(true, this.type);
            }
        }
    }
}
