using System;
using UnityEngine;
using JALRERA.Manager;

namespace JALRERA.UI
{
    /// <summary>
    /// Web page panel ("prefabs/WebViewPanel"). There is no web view in this build: the page opens
    /// through Application.OpenURL and the panel closes at once.
    /// </summary>
    public class WebViewPanel : ContentChildren<WebViewPanel>
    {
        /// <summary>
        /// Opens url, then closes and calls onClose.
        /// </summary>
        /// <param name="url">表示するページ</param>
        /// <param name="isShowToolbar">web view display option (no web view here: unused)</param>
        /// <param name="isZoom">web view display option (unused)</param>
        /// <param name="isShowCloseButton">web view display option (unused)</param>
        /// <param name="onClose">閉じた時</param>
        public void ShowWeb(string url, bool isShowToolbar, bool isZoom, bool isShowCloseButton, Action onClose)
        {
            UIManager.ShowWebView(this);

            Application.OpenURL(url);

            UIManager.DismissWebView(this);

            if (onClose != null)
                onClose();
        }
    }
}
