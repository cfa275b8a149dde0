using System;
using MiveTra.Connectors.LicenseServer;

namespace Examples
{
    /// <summary>
    /// MiveTra.Connectors.LicenseServer: requests one feature licence as a program does. Without an authenticated
    /// LicenseClient.dll (%LICENSE_SERVER%) the manager refuses: a Demo licence with the error text.
    /// </summary>
    public static class LicenseExample
    {
        public static void Run(string[] args)
        {
            var lFeature = new Feature { Id = "MAKEST.REPORT", Name = "Report", Parent = new Feature { Id = "MAKEST", Name = "MakeST" }, Level = Level.Required, Mode = TestMode.CountDays, TestCount = 30 };
            using (ILicenseManager lManager = new LicenseManager())
            {
                RequestResult lResult = lManager.Request(lFeature);
                Console.WriteLine("Request {0}: License={1} Count={2} ResultCode={3} Error={4}", lResult.Feature.Id, lResult.License, lResult.Count, lResult.ResultCode, lResult.ErrorText);
                Console.WriteLine("Release {0}: {1}", lFeature.Id, lManager.Release(lFeature));
            }
        }
    }
}
