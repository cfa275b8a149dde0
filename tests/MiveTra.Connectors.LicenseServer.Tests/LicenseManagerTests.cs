/*
 * Checks that a LicenseManager with no usable license client answers every call with a refusal.
 * The same assertions run for three managers. The first has the LICENSE_SERVER environment
 * variable cleared. The second points it at a fresh empty temp folder. The third is built with the
 * boolean constructor argument. Afterwards the variable is restored and the folder removed.
 */
using System;
using System.IO;
using Xunit;

namespace MiveTra.Connectors.LicenseServer.Tests
{
    /// <summary>
    /// No authenticated LicenseClient.dll is on this machine: every request takes the refusing path.
    /// </summary>
    public class LicenseManagerTests
    {
        /// <summary>
        /// Each request is tried with the second argument false and then true. Both must echo the
        /// same Feature instance back, with Demo, count 0, result code 1 and the fixed error text.
        /// </summary>
        private static void AssertRefuses(ILicenseManager lManager)
        {
            var lParent = new Feature { Id = "MAKEST", Name = "MakeST" };
            var lFeature = new Feature { Id = "MAKEST.REPORT", Name = "Report", Parent = lParent, Level = Level.Required, Mode = TestMode.CountDays, TestCount = 30 };
            foreach (var lTest in new[] { false, true })
            {
                var lResult = lManager.Request(lFeature, lTest);
                Assert.Same(lFeature, lResult.Feature);
                Assert.Equal(License.Demo, lResult.License);
                Assert.Equal(0u, lResult.Count);
                Assert.Equal((short)1, lResult.ResultCode);
                Assert.Equal("Couldn't load or authenticate with the LicenseClient.dll", lResult.ErrorText);
            }
            Assert.False(lManager.Release(lFeature));
            Assert.False(lManager.Hide(lFeature));
            Assert.False(lManager.Display(lFeature));
            Assert.Equal(License.Demo, lManager.InsertCode(lFeature, "1234-5678"));
            // Only required not to throw; it returns nothing to check.
            lManager.SetTestEndDate(lFeature, 637000000000000000L);
            // Argument checks still run on the refusing path.
            Assert.Throws<ArgumentNullException>(() => lManager.Request(null));
            Assert.Throws<ArgumentNullException>(() => lManager.InsertCode(lFeature, null));
        }

        [Fact]
        public void EveryRequestIsRefusedWithoutAnAuthenticatedLicenseClient()
        {
            var lOld = Environment.GetEnvironmentVariable("LICENSE_SERVER");
            var lEmpty = Path.Combine(Path.GetTempPath(), "LicenseServer" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(lEmpty);
            try
            {
                // Setting the variable to null removes it for this process. The first pass
                // therefore covers the unset case, and the second a folder that exists but is
                // empty.
                foreach (var lPath in new[] { null, lEmpty })
                {
                    Environment.SetEnvironmentVariable("LICENSE_SERVER", lPath);
                    using (var lManager = new LicenseManager())
                    {
                        AssertRefuses(lManager);
                    }
                }
                using (var lManager = new LicenseManager(true))
                {
                    AssertRefuses(lManager);
                }
            }
            finally
            {
                // Restoring in finally keeps the variable change from leaking into later tests
                // even when an assertion fails.
                Environment.SetEnvironmentVariable("LICENSE_SERVER", lOld);
                Directory.Delete(lEmpty);
            }
        }
    }
}
