using System;

namespace MiveTra.Connectors.LicenseServer
{
    /// <summary>
    /// Requests, releases and displays licensed features at the licence server.
    /// </summary>
    public interface ILicenseManager : IDisposable
    {
        /// <summary>
        /// Requests the licence of a feature.
        /// </summary>
        /// <param name="feature">The feature.</param>
        /// <param name="test">true to request a test licence.</param>
        RequestResult Request(Feature feature, bool test = false);

        /// <summary>
        /// Releases a requested feature; true means success.
        /// </summary>
        bool Release(Feature feature);

        /// <summary>
        /// Hides a feature; true means success.
        /// </summary>
        bool Hide(Feature feature);

        /// <summary>
        /// Displays a feature; true means success.
        /// </summary>
        bool Display(Feature feature);

        /// <summary>
        /// Inserts a licence code for a feature and returns the resulting licence.
        /// </summary>
        License InsertCode(Feature feature, string serial);

        /// <summary>
        /// Sets the encrypted end date of a test licence.
        /// </summary>
        void SetTestEndDate(Feature feature, long cryptDate);

        /// <summary>
        /// Occurs when the licence server announces a changed licence.
        /// </summary>
        event EventHandler LicenseChanged;
    }
}
