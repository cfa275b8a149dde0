using System;
using MiveTra.Base;
using MiveTra.Base.Settings;
using MiveTra.Base.UI;
using MiveTra.Connectors.Framework;

namespace Examples
{
    /// <summary>MiveTra.Connectors.Framework: the user manager in AV mode (no machine framework), its user and a privilege check.</summary>
    public static class FrameworkExample
    {
        public static void Run(string[] args)
        {
            // as the program's App does it when started with the AV argument
            using (var lSettings = new SettingsManager(new ErrorHandler(null)))
            using (var lUserManager = new UserManagerClient(lSettings, new DispatcherWrapper(), true))
            {
                var lUser = lUserManager.CurrentUser;
                Console.WriteLine("CurrentUser={0} Group={1} SecurityLevel={2}", lUser.Name, lUser.UserGroup.Id, lUser.UserGroup.SecurityLevel);
                Console.WriteLine("HasPrivilege(RenraTo.MakeST, EditDatabase)={0}", lUserManager.HasPrivilege("RenraTo.MakeST", "EditDatabase"));
            }
        }
    }
}
