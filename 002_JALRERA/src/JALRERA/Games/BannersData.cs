using System;
using System.Collections.Generic;

namespace JALRERA.Games
{
    /// <summary>
    /// The banners of the home screen or of a sales event (banners/getBannersApi,
    /// SalesEvents/getSalesBannerApi); the field name is the JSON key.
    /// </summary>
    [Serializable]
    public class BannersData
    {
        public List<BannerData> banners = new List<BannerData>();
    }
}
