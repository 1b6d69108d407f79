namespace JALRERA.Manager
{
    /// <summary>
    /// Progress of an asset bundle download, shown by Dialog.SetDownlodingAssets.
    /// </summary>
    public class DownloadingAssets
    {
        /// <summary>
        /// Bundles finished so far.
        /// </summary>
        public int Downloaded;

        /// <summary>
        /// Bundles to download.
        /// </summary>
        public int Total;

        /// <summary>
        /// Bundles that failed.
        /// </summary>
        public int Errors;

        /// <summary>
        /// Downloaded over Total, from 0 to 1; 0 while Total is 0.
        /// </summary>
        public float Progress
        {
            get { return Total > 0 ? (float)Downloaded / Total : 0f; }
        }
    }
}
