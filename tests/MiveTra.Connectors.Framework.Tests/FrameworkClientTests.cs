using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using MiveTra.Base.Interfaces;
using MiveTra.Framework.Stubs;
using Xunit;
using C = MiveTra.Connectors.Framework.Contracts;

namespace MiveTra.Connectors.Framework.Tests
{
    public class FrameworkClientTests
    {
        private static C.UserInfo User(string lName, int lGroup, int lLevel)
        {
            return new C.UserInfo { Name = lName, UserGroup = new C.UserGroup { Id = lGroup, SecurityLevel = lLevel } };
        }

        #region F1 current user and privileges

        [Fact]
        public void AvModeHasTheFixedServiceUserAndGrantsEveryPrivilege()
        {
            // The third argument true selects the mode with the fixed service user; no proxy is
            // passed.
            using (var lClient = new UserManagerClient(new DefaultSettings(), new SameThread(), true))
            {
                Assert.Equal("hgservice", lClient.CurrentUser.Name);
                Assert.Equal(0, lClient.CurrentUser.UserGroup.Id);
                Assert.Equal(5, lClient.CurrentUser.UserGroup.SecurityLevel);
                // AllUsers holds exactly one user, the same object as CurrentUser.
                Assert.Same(lClient.CurrentUser, lClient.AllUsers.Single());
                Assert.True(lClient.HasPrivilege("Any.Namespace", "AnyPrivilege"));
            }
        }

        /// <summary>
        /// The framework's user management whose privilege calls break while <see cref="Failing"/> is set.
        /// </summary>
        private sealed class Faulting : C.IUserManagement
        {
            private readonly StandInUserManagement _Service;
            public bool Failing;
            public Faulting(StandInUserManagement lService) { _Service = lService; }
            public C.UserInfo CurrentUser() { return _Service.CurrentUser(); }
            public IEnumerable<C.UserInfo> AllUsers() { return _Service.AllUsers(); }
            /// <summary>
            /// CommunicationException stands for a broken WCF channel.
            /// </summary>
            public C.PrivilegeResult HasPrivilege(C.PrivilegeRequest lRequest) { if (Failing) throw new CommunicationException(); return _Service.HasPrivilege(lRequest); }
            public IEnumerable<C.PrivilegeResult> HasPrivileges(IEnumerable<C.PrivilegeRequest> lRequests) { return _Service.HasPrivileges(lRequests); }
            public void UpdateDynamicPrivileges(IEnumerable<C.DynamicNamespace> lNamespaces) { _Service.UpdateDynamicPrivileges(lNamespaces); }
            public void RemoveDynamicPrivileges(IEnumerable<string> lNamespaces) { _Service.RemoveDynamicPrivileges(lNamespaces); }
            public void RegisterCallback() { _Service.RegisterCallback(); }
            public void UnregisterCallback() { _Service.UnregisterCallback(); }
        }

        [Fact]
        public void OnlineUserComesFromTheFrameworkAndOnlyAnsweredPrivilegesAreCached()
        {
            var lService = new StandInUserManagement(User("anna", 3, 4), User("bert", 1, 1));
            var lFaulting = new Faulting(lService);
            // Created with false, the proxy stays offline until Online is set to true.
            var lProxy = new FrameworkClientProxy<C.IUserManagement>(lFaulting, false);
            var lSettings = new DefaultSettings();
            // This settings key names the user reported while offline.
            lSettings.Values["UserManagement/StartupFrameworkUser"] = "operator";
            using (var lClient = new UserManagerClient(lSettings, new SameThread(), false, lProxy))
            {
                lService.Callback = lClient;
                // offline: the startup user from the settings (group and level keep their defaults)
                Assert.Equal("operator", lClient.CurrentUser.Name);
                Assert.Equal(2, lClient.CurrentUser.UserGroup.Id);
                Assert.Equal(2, lClient.CurrentUser.UserGroup.SecurityLevel);
                lService.SetPrivilege("App.Ns", "Edit", true);
                Assert.False(lClient.HasPrivilege("App.Ns", "Edit"));

                // connecting brings the framework's user and drops cached answers
                lProxy.Online = true;
                // Going online registers the client's callback with the service.
                Assert.True(lService.IsCallbackRegistered);
                Assert.Equal("anna", lClient.CurrentUser.Name);
                Assert.Equal(4, lClient.CurrentUser.UserGroup.SecurityLevel);
                Assert.Equal(new[] { "anna", "bert" }, lClient.AllUsers.Select(u => u.Name));
                // The namespace and privilege are written in other cases than the granted ones,
                // yet the answer is true, so the lookup ignores case.
                Assert.True(lClient.HasPrivilege("app.ns", "EDIT"));
                Assert.False(lClient.HasPrivilege("App.Ns", "Delete"));

                // answers are cached (case-insensitive) until the user changes
                lService.SetPrivilege("App.Ns", "Edit", false);
                int lQueries = lService.PrivilegeQueries;
                Assert.True(lClient.HasPrivilege("App.Ns", "Edit"));
                Assert.Equal(lQueries, lService.PrivilegeQueries);

                // a call that fails answers false and is not cached
                lFaulting.Failing = true;
                // View is not cached yet; the failing call yields false.
                Assert.False(lClient.HasPrivilege("App.Ns", "View"));
                lFaulting.Failing = false;
                lService.SetPrivilege("App.Ns", "View", true);
                // Asked again after the failure, the client queries the service and gets true, so
                // the false was not cached.
                Assert.True(lClient.HasPrivilege("App.Ns", "View"));

                using (var lChanged = new ManualResetEventSlim())
                {
                    lClient.UserChanged += (s, e) => lChanged.Set();
                    lService.RaiseUserChanged(User("bert", 1, 1));
                    // UserChanged may be raised on another thread, so the test waits up to 5 s for
                    // it.
                    Assert.True(lChanged.Wait(5000));
                }
                Assert.Equal("bert", lClient.CurrentUser.Name);
                Assert.False(lClient.HasPrivilege("App.Ns", "Edit"));
            }
        }

        #endregion

        #region F2 dynamic privileges

        private static DynamicPrivilege Privilege(string lId, int lLevel, int? lMinChange = null)
        {
            var lPrivilege = new DynamicPrivilege { Id = lId, SecurityLevel = lLevel, MinSecurityLevelChange = lMinChange };
            // The display name is stored under culture "en".
            lPrivilege.Names[CultureInfo.GetCultureInfo("en")] = lId;
            return lPrivilege;
        }

        private static DynamicNamespace Namespace(string lId, params BaseDynamicPrivilege[] lChildren)
        {
            var lNamespace = new DynamicNamespace { Id = lId, Children = lChildren };
            lNamespace.Names[CultureInfo.GetCultureInfo("en")] = lId;
            return lNamespace;
        }

        [Fact]
        public void DynamicPrivilegeTreeIsSentOnlyWhenWholeTreeIsValid()
        {
            var lService = new StandInUserManagement(User("anna", 3, 4));
            var lProxy = new FrameworkClientProxy<C.IUserManagement>(lService);
            using (var lClient = new DynamicPrivilegesClient(lProxy))
            {
                // The proxy was initialised once, when the client was created.
                Assert.Equal(1, lProxy.InitCount);
                // A valid tree: the child namespace id extends its parent's with a dot, levels lie
                // between 1 and 6, and Stop's minimum change level of 6 is not below its level of
                // 3.
                Assert.True(lClient.UpdateDynamicPrivileges(new[]
                    {
                        Namespace("plant", Namespace("plant.saw", Privilege("Start", 1), Privilege("Stop", 3, 6)), Privilege("View", 6, 6))
                    }));
                var lSent = lService.UpdatedDynamicPrivileges.Single().Single();
                Assert.Equal("plant", lSent.Id);
                // The name stored under culture "en" is read back under the key "EN".
                Assert.Equal("plant", lSent.Names["EN"]);
                var lSaw = (C.DynamicNamespace)lSent.Children.First();
                var lStop = (C.DynamicPrivilege)lSaw.Children.Last();
                Assert.Equal(3, lStop.SecurityLevel);
                Assert.Equal(6, lStop.MinSecurityLevelChange);

                // Each tree breaks one rule the valid tree keeps: level 0 or 7, a minimum change
                // level below the privilege's level or above 6, a child namespace id not starting
                // with "a.", an empty namespace, a duplicate privilege id, and an empty id.
                var lBadTrees = new[]
                    {
                        Namespace("a", Privilege("p", 0)),
                        Namespace("a", Privilege("p", 7)),
                        Namespace("a", Privilege("p", 4, 3)),
                        Namespace("a", Privilege("p", 4, 7)),
                        Namespace("a", Namespace("ab", Privilege("p", 1))),
                        Namespace("a", Namespace("a.b")),
                        Namespace("a", Privilege("p", 1), Privilege("p", 2)),
                        Namespace("a", Privilege("", 1)),
                    };
                foreach (var lBad in lBadTrees)
                {
                    Assert.Throws<ArgumentException>(() => lClient.UpdateDynamicPrivileges(new[] { lBad }));
                }
                // An empty list of namespaces is rejected as well.
                Assert.Throws<ArgumentException>(() => lClient.UpdateDynamicPrivileges(new DynamicNamespace[0]));
                // Still one call, so none of the rejected trees reached the service.
                Assert.Single(lService.UpdatedDynamicPrivileges);

                Assert.True(lClient.RemoveDynamicPrivileges(new[] { "plant" }));
                Assert.Equal(new[] { "plant" }, lService.RemovedDynamicPrivileges.Single());
                lProxy.Online = false;
                // Offline, removal answers false instead of throwing.
                Assert.False(lClient.RemoveDynamicPrivileges(new[] { "plant" }));
            }
        }

        #endregion

        #region F3 machine state and lamps

        [Fact]
        public void MachineStateAndLampsFollowTheFramework()
        {
            var lService = new StandInMachineState { State = C.MachineDeviceState.Warning };
            lService.AddLamp(new byte[] { 1, 2, 3 }, C.MachineDeviceState.Alarm);
            lService.SetContent("lamp.png", new byte[] { 9, 8, 7 });
            var lProxy = new FrameworkClientProxy<C.IMachineState>(lService, false);
            using (var lClient = new MachineStateClient("localhost", null, lProxy))
            {
                lService.Callback = lClient;
                Assert.Equal(C.MachineDeviceState.Off, lClient.MachineState);
                // The proxy records the host name the client searched with.
                Assert.Equal("localhost", lProxy.LastSearchOptions.HostName);

                int lStateEvents = 0, lLampEvents = 0;
                lClient.MachineStateChanged += (s, e) => lStateEvents++;
                lClient.LampStatesChanged += (s, e) => lLampEvents++;
                lProxy.Online = true;
                Assert.Equal(C.MachineDeviceState.Warning, lClient.MachineState);
                var lLamp = lClient.LampStates.Single();
                Assert.Equal(new byte[] { 1, 2, 3 }, Convert.FromBase64String(lLamp.Image));
                Assert.Equal(C.MachineDeviceState.Alarm, lLamp.State);

                lService.RaiseMachineStateChanged(C.MachineDeviceState.Error);
                Assert.Equal(C.MachineDeviceState.Error, lClient.MachineState);
                lService.Lamps.Clear();
                lService.RaiseLampStatesChanged();
                Assert.Empty(lClient.LampStates);
                // Two of each: one from going online and one from the raised event.
                Assert.Equal(2, lStateEvents);
                Assert.Equal(2, lLampEvents);

                using (var lStream = lClient.LoadContentFromServer("lamp.png"))
                {
                    Assert.Equal(new byte[] { 9, 8, 7 }, ((MemoryStream)lStream).ToArray());
                }
                // Unknown content yields null rather than an exception.
                Assert.Null(lClient.LoadContentFromServer("unknown.png"));

                lProxy.Online = false;
                // Going offline resets the state to Off.
                Assert.Equal(C.MachineDeviceState.Off, lClient.MachineState);
            }
        }

        #endregion

        #region F4 views

        [Fact]
        public void ViewsAreRegisteredAndTheFrameworkNavigates()
        {
            var lService = new StandInViewManager("MakeST") { StartupViewId = "Report" };
            var lProxy = new FrameworkClientProxy<C.IViewManager>(lService, false);
            var lStart = new ExternalView { Id = "Start" };
            var lReport = new ExternalView { Id = "Report", Tag = "report-tag" };
            var lViews = new[] { lStart, lReport, new ExternalView { Id = "Db", IsDeactivated = true } };
            // Collects fatal exit messages instead of ending the process.
            var lErrors = new FatalExits();
            using (var lManager = new ViewManager(lErrors, new SameThread(), "MakeST", lViews, lStart, lProxy))
            {
                lService.Callback = lManager;
                var lChanges = new System.Collections.Generic.List<string>();
                lManager.CurrentViewChanged += (s, e) => lChanges.Add(e.View.Id);
                lProxy.Online = true;

                Assert.Equal("MakeST", lService.Registration.ParentId);
                // All three views are registered under the parent, including the deactivated one.
                Assert.Equal(3, lService.ViewsByParent("MakeST").Count());
                Assert.Equal(new[] { "Db" }, lService.DeactivatedViews());
                // the framework's startup view wins over the local one
                Assert.Same(lReport, lManager.CurrentView);
                Assert.Equal(new[] { "Report" }, lChanges);
                // The current view is reported back to the framework as Active.
                Assert.Equal(C.ViewState.Active, lService.CurrentView().State);

                // navigation in the framework, refused once by the application
                CurrentViewChangedEventHandlerCancel(lManager);
                lService.NavigateTo(new C.ViewNavigateItem { Id = "Start" });
                Assert.Same(lReport, lManager.CurrentView);
                lService.NavigateTo(new C.ViewNavigateItem { Id = "Start" });
                Assert.Same(lStart, lManager.CurrentView);
                Assert.Equal("Start", lService.CurrentView().Id);

                // The tag selects Report, and the framework is told about the change.
                lManager.SetCurrentViewByTag("report-tag");
                Assert.Equal("Report", lService.CurrentView().Id);
                // Assigning a view that is not in the manager's list throws.
                Assert.Throws<InvalidOperationException>(() => lManager.CurrentView = new ExternalView { Id = "Other" });

                lManager.Add(new ExternalView { Id = "Help" });
                // An added view is reported as Running; a removed one as NotRunning.
                Assert.Equal(C.ViewState.Running, lService.ViewState("Help").State);
                Assert.True(lManager.Remove(lStart));
                Assert.Equal(C.ViewState.NotRunning, lService.ViewState("Start").State);
                Assert.Empty(lErrors.Messages);
            }
            // an orderly close reports every view as not running and unregisters
            Assert.Null(lService.Registration);
            Assert.All(lService.AllViews(), v => Assert.Equal(C.ViewState.NotRunning, v.State));
        }

        private static void CurrentViewChangedEventHandlerCancel(ViewManager lManager)
        {
            // Declared as null first so that the lambda can refer to itself when it unsubscribes
            // after its first call.
            EventHandler<CurrentViewChangedEventArgs> lOnce = null;
            lOnce = (s, e) => { e.Canceled = true; lManager.CurrentViewChanged -= lOnce; };
            lManager.CurrentViewChanged += lOnce;
        }

        [Fact]
        public void UnknownParentEndsTheApplication()
        {
            var lService = new StandInViewManager("Other");
            var lProxy = new FrameworkClientProxy<C.IViewManager>(lService);
            var lErrors = new FatalExits();
            var lStart = new ExternalView { Id = "Start" };
            using (new ViewManager(lErrors, new SameThread(), "MakeST", new[] { lStart }, lStart, lProxy))
            {
                // An unknown parent is reported through the error handler instead of a thrown
                // exception, and no views are registered.
                Assert.Equal("MakeST is not a known module for the framework", lErrors.Messages.Single());
                Assert.Empty(lService.AllViews());
            }
        }

        #endregion

        #region F5 starter notices

        [Fact]
        public void StarterNoticeReachesTheStarterOnlyWhenOnline()
        {
            var lService = new StandInStart();
            var lProxy = new FrameworkClientProxy<C.IStart>(lService);
            Assert.True(StarterProcessClient.SendWcfRequest(lProxy, p => p.ProcessStarted(new C.ProcessRequest { ProcessId = 42 })));
            Assert.Equal(new[] { 42 }, lService.Started);
            // Starter requests search only on the local machine.
            Assert.True(lProxy.LastSearchOptions.OnlyLocal);

            lProxy.Online = false;
            // Offline, the request is not delivered and the result is false.
            Assert.False(StarterProcessClient.SendWcfRequest(lProxy, p => p.ProcessTerminated(new C.ProcessRequest { ProcessId = 42 })));
            Assert.Empty(lService.Terminated);
        }

        #endregion
    }
}
