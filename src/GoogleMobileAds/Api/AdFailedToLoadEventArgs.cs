namespace GoogleMobileAds.Api
{
    using System;

    /// <summary>
    /// Event args passed when an ad fails to load.
    /// </summary>
    public class AdFailedToLoadEventArgs : EventArgs
    {
        /// <summary>
        /// Returns a string explaining the specific occurrence that resulted
        /// in this failed ad request.
        /// </summary>
        /// <value>The message.</value>
        public string Message { get; set; }
    }
}
