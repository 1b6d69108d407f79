using System;

namespace JALRERA.Games
{
    /// <summary>
    /// One banner; the field names are the JSON keys. A struct, so a property that holds none has
    /// the default value, which IsEmpty reports.
    /// </summary>
    [Serializable]
    public struct BannerData
    {
        public int id;
        /// <summary>1 = url is a web page to open.</summary>
        public int link_type;
        /// <summary>1 = an offer whose url names the screen ("premium", "tutorial", "SalesEvent").</summary>
        public int category_id;
        /// <summary>The chapter of a premium still's banner.</summary>
        public int chara_level;
        public string url;
        public string image_path;

        public bool IsEmpty()
        {
            return id == 0;
        }
    }
}
