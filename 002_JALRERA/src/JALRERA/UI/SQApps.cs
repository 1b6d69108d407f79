/*
 * SQAppData and SQAppDataPlatform are serializable shapes for per-platform app lists. SQApps is
 * one list entry: assigning appData shows its title, loads its icon from a server and hides the
 * icon until loading ends, and OnClickURL opens its url.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PrimeFramework.Semantic;
using UniRx;
using UniRx.Triggers;
using JALRERA.Manager;
using LitJson;
using JALRERA.Utility;

namespace JALRERA.UI
{
    [Serializable]
    public class SQAppData
    {
        public string title;
        public string url;
        public string icon;
    }

    [Serializable]
    public class SQAppDataPlatform
    {
        public List<SQAppData> iOS;
        public List<SQAppData> Android;
    }

    public class SQApps : ContentChildren<SQApps>
    {
        public Image imgAppIcon;
        public Text txtAppTitle;
        private IDictionary _appData = null;

        public IDictionary appData {
            set
            {
                _appData = value;
                // The "title", "icon" and "url" entries are read with as, so any value that is not
                // a string becomes null.
                txtAppTitle.text = _appData["title"] as string;
                // The icon stays hidden until the load callback turns it back on.
                imgAppIcon.enabled = false;
                imgAppIcon.LoadingSpriteFromServer(_appData["icon"] as string, () => 
                {
                    imgAppIcon.enabled = true;
                });
            }
        }

        public void OnClickURL()
        {
            SoundManager.PlaySE("OK");
            // Reads the stored dictionary, so appData must be set before the entry can be clicked.
            Application.OpenURL(_appData["url"] as string);
        }
        
    }
}
