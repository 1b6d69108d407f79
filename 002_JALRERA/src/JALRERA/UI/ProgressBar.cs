/*
 * Shows a progress value as a fill amount and a percentage label, next to a free detail text;
 * Start clears both labels and empties the fill, and the Progress setter updates them.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace JALRERA.UI
{
    /// <summary>
    /// プログレスバー
    /// </summary>
    public class ProgressBar : MonoBehaviour
    {
        // 詳細情報の説明文を保持するテキスト
        [SerializeField]
        TextMeshProUGUI _txtDetail = null;
    
        // 進捗の％を保持するテキスト
        [SerializeField]
        TextMeshProUGUI _txtProgress = null;

        // 画像のマテリアル
        [SerializeField]
        Image _imgMater = null;
    
        // 進捗％
        float _progress = 0f;
    
        /// <summary>
        /// 初期化
        /// </summary>
        protected void Start()
        {
            _txtDetail.text = _txtProgress.text = string.Empty;
            _imgMater.fillAmount = 0;
        }

        /// <summary>
        /// 詳細情報の説明文を設定
        /// </summary>
        public string TextDetail
        {
            set{ _txtDetail.text = value; }
            // Reads back whatever the detail label currently shows.
            get{ return _txtDetail.text;}
        }
    
        /// <summary>
        /// 進捗％を設定
        /// </summary>
        public float Progress
        {
            set
            {
                // 1を上限に限定
                _progress = 1.0f < value ? 1.0f : value;
    
                // Values of zero or below are stored but leave the fill and the label as they
                // were; 0.456 gives a fill of 0.456 and a label of about "45.6%", its exact form
                // set by the current culture.
                if(0 < _progress)
                {
                    _imgMater.fillAmount = _progress;
                    _txtProgress.text = _progress.ToString("P1");
                }
            }
        }
    }
}
