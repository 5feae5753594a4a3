/*
 * Keeps the tab strip of plan-guide sessions, the data service's session list and the tab header
 * view model in step. NewSession asks SelectConntionController for a profile and a database,
 * builds a PGSession, adds it through the data service and opens a tab tagged with the connection
 * profile. That tag is the key used to find the session again when a tab is selected, deleted or
 * removed. Initialize must run before any events arrive, Run hands the header view to the main
 * service, and Shutdown detaches the same listeners. Database changes made in the header are
 * written back to the current session, and a null selected tab clears the current session.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Waf.Applications;
using Torritix.Tuning.Common.Applications.Interfaces;
using Torritix.Tuning.SQLSvr.Applications.Common.Interfaces;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Services;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Interfaces;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.ViewModels;
using Torritix.Tuning.SQLSvr.Business.Common;
using Torritix.Tuning.Common.Applications.Tab;
using Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide;
using System.Collections.Specialized;
using Torritix.Tuning.Common.Foundation.Utils;
using Torritix.Tuning.SQLSvr.Applications.Common;
using Torritix.Tuning.Common.Business.StatusBar;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Controllers
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    class TabHeaderController : Controller
    {
        private readonly CompositionContainer FContainer;
        private readonly Lazy<TabHeaderViewModel> FTabHeaderViewModel;
        private readonly Lazy<ManagePlanGuideMainService> FPGService;
        private readonly Lazy<TabHeaderService> FTabService;
        private readonly Lazy<IShowMessageService> FMsgSvr;
        private readonly Lazy<IDataService> FDataSvr;
        /// <summary>
        /// The same command instance goes to the tab service as its new-tab command and to the
        /// header view model, so both start the same NewSession flow.
        /// </summary>
        private readonly DelegateCommand FNewSessionCommand;
        private readonly DelegateCommand FLoadDatabaseListCommand;

        [ImportingConstructor]
        public TabHeaderController(CompositionContainer aContainer, Lazy<TabHeaderViewModel> aTabHeaderViewModel, Lazy<ManagePlanGuideMainService> aPGSvr, Lazy<TabHeaderService> aTabSvr)
        {
            FContainer = aContainer;
            FTabHeaderViewModel = aTabHeaderViewModel;
            FPGService = aPGSvr;
            FTabService = aTabSvr;

            FMsgSvr = aContainer.GetExport<IShowMessageService>();
            FDataSvr = aContainer.GetExport<IDataService>();
            FNewSessionCommand = new DelegateCommand(NewSession);
            FLoadDatabaseListCommand = new DelegateCommand(LoadDatabaseList);
            FTabService.Value.NewTabCommand = FNewSessionCommand;
            FTabService.Value.ISynchronizationService = aContainer.GetExport<Torritix.Tuning.Common.Applications.Services.ISynchronizationService>();

            FTabService.Value.SelectedTabItemDelay = 200;
        }

        public void Initialize()
        {
            // Weak listeners keep the view model and tab service from holding this controller
            // alive; Shutdown removes the same three.
            AddWeakEventListener(FTabHeaderViewModel.Value, FTabHeaderViewModel_PropChanged);
            AddWeakEventListener(FTabService.Value.TabItems, FTabService_CollectionChanged);
            AddWeakEventListener(FTabService.Value, FTabService_PropertyChanged);

            // TabDeleting is a plain event, unlike the weak listeners, so Shutdown must
            // unsubscribe it with -=.
            FTabService.Value.TabDeleting += TabService_TabDeleting;
            FTabHeaderViewModel.Value.LoadDatabaseListCommand = FLoadDatabaseListCommand;

            FTabHeaderViewModel.Value.NewSessionCommand = FNewSessionCommand;

        }

        /// <summary>
        /// Finds the session whose ConnectionProfile equals the tab tag. First throws if no session
        /// matches. The deletion is then cancelled when the main service does not allow
        /// CloseApplication for that session.
        /// </summary>
        private void TabService_TabDeleting(object sender, TabDeletingEventArgs e)
        {
            var session = (from s in FDataSvr.Value.PGSessions
                           where s.ConnectionProfile.Equals(e.TabTag)
                           select s).First();

            var localSessionIDs = new System.Collections.Generic.List<string>();
            localSessionIDs.Add(session.ID);
            // Only this tab's session ID is checked, so activity in other sessions does not block
            // closing this tab.
            if (!FContainer.GetExportedValue<ManagePlanGuideMainService>().IsActionAllowed(ManagePlanGuideCommand.CloseApplication, localSessionIDs))
            {
                e.Cancel = true;
            }
            // e.Cancel is read after the check, so the warning shows whenever the deletion is
            // cancelled at this point, including a cancel set before this handler ran.
            if (e.Cancel)
            {
                var shell = FContainer.GetExportedValue<IShellService>();
                var msg = FContainer.GetExport<IShowMessageService>();
                msg.Value.ShowWarning(shell.ShellView, rcString.CheckConcurrentError_Head, rcString.ConcurrentCloseApplication);
            }
        }

        public void Run()
        {
            // Must follow Initialize; it only passes the header view to the main service and shows
            // nothing itself.
            FPGService.Value.TabView = FTabHeaderViewModel.Value.View;
        }

        public void Shutdown()
        {
            RemoveWeakEventListener(FTabHeaderViewModel.Value, FTabHeaderViewModel_PropChanged);
            RemoveWeakEventListener(FTabService.Value.TabItems, FTabService_CollectionChanged);
            RemoveWeakEventListener(FTabService.Value, FTabService_PropertyChanged);

            FTabService.Value.TabDeleting -= TabService_TabDeleting;
            // Only the header view model export is released here; the other Lazy services stay
            // with the container.
            FContainer.ReleaseExport(FTabHeaderViewModel);
        }

        #region helper method

        public void ChangeDatabase(string aDatabase)
        {
            FTabHeaderViewModel.Value.SelectedDatabase = aDatabase;
        }

        /// <summary>
        /// A confirmed dialog with a blank or whitespace profile opens no session. The controller
        /// export is released in every case.
        /// </summary>
        public void NewSession()
        {
            var selectConnectionController = FContainer.GetExport<SelectConntionController>();
            try
            {
                if (selectConnectionController.Value.Run() && !String.IsNullOrWhiteSpace(selectConnectionController.Value.SelectedProfile))
                {
                    NewSession(selectConnectionController.Value.SelectedProfile, selectConnectionController.Value.SelectedDatabase);
                }
            }
            finally
            {
                FContainer.ReleaseExport(selectConnectionController);		    
            }
		}


        /// <summary>
        /// Loads lazily: the server is queried only while DatabaseList is null, and TabItemSelected
        /// resets it to null so the next request lists the newly selected session's server. For
        /// example, a server that returns a and b gives the list "", a, b.
        /// </summary>
        private void LoadDatabaseList()
        {
            if (FTabHeaderViewModel.Value.DatabaseList == null)
            {
                var dl = new System.Collections.Generic.List<String>();
                // The leading empty entry lets the user choose no database;
                // FTabHeaderViewModel_PropChanged maps a blank choice to the session's
                // DefaultDatabase.
                dl.Add(String.Empty);

                // Needs a non-null CurrentSession, because its ConnectionProfile opens the
                // connection that lists the databases.
                using (var tDBAccess = new TDBAccessHelper(FDataSvr.Value.CurrentSession.ConnectionProfile))
                {
                    dl.AddRange(tDBAccess.GetDatabases());
                }

                FTabHeaderViewModel.Value.DatabaseList = dl;
            }
        }

        public void NewSession(String aConnectionProfile, String aDatabase)
        {
            var session = new PGSession();
            session.ConnectionProfile = aConnectionProfile;
            session.Database = aDatabase;
            // DefaultDatabase is the database the profile connects to by itself. A blank aDatabase
            // falls back to it, so Database is set whenever that connection reports one.
            using (var tDBAccess = new TDBAccessHelper(session.ConnectionProfile))
            {
                session.DefaultDatabase = tDBAccess.CurrentDatabase;
            }
            if (String.IsNullOrWhiteSpace(session.Database))
            {
                session.Database = session.DefaultDatabase;
            }

            // When AddSession returns null, no tab is created and the method ends without any
            // message.
            var addedSession = FDataSvr.Value.AddSession(session);
            if (addedSession != null)
            {
                // DisplayDatabase keeps the raw choice, so a blank selection still shows blank in
                // the header while Database holds the default.
                addedSession.DisplayDatabase = aDatabase;
                var connSvr = FContainer.GetExport<IConnectionProcService>();
                var connName = connSvr.Value.ReverseConnectionString(aConnectionProfile);
                addedSession.SessionName = connName;
                // The connection profile is the tab tag. Every later lookup uses First on that
                // profile, so two sessions sharing a profile would both resolve to the first one.
                var item = FTabService.Value.AddTabItem(addedSession.SessionName, TabItemSelected, TabItemUnSelected, addedSession.ConnectionProfile);
                FTabService.Value.SelectedTabItem = item;
            }
        }

        /// <summary>
        /// Leaving a tab pauses all status-bar progress and clears messages; TabItemSelected then
        /// resumes only the newly selected session's progress key.
        /// </summary>
        private void TabItemUnSelected()
        {
            FPGService.Value.StatusBarNotificationService.SuspendAllAndClearMessage();
        }

        /// <summary>
        /// CurrentSession is switched before the header is touched. When setting SelectedDatabase
        /// raises a change, FTabHeaderViewModel_PropChanged then writes to the new session and not
        /// the old one.
        /// </summary>
        private void TabItemSelected(Boolean aIsFirstTime, Object aTag)
        {
            var session = (from s in FDataSvr.Value.PGSessions
                           where s.ConnectionProfile.Equals(aTag)
                           select s).First();

            var progkey = ProgressKey.Parse(session.ID);
            FPGService.Value.StatusBarNotificationService.ResumeProgress(progkey);

            FDataSvr.Value.CurrentSession = session;

            var currentDatabase = FDataSvr.Value.CurrentSession.DisplayDatabase;

            // Clearing DatabaseList makes the next LoadDatabaseList call query this session's
            // server instead of reusing the previous tab's list.
            FTabHeaderViewModel.Value.DatabaseList = null;
            FTabHeaderViewModel.Value.SelectedDatabase = currentDatabase;
            FTabHeaderViewModel.Value.DatabaseVisible = true;
        }
        #endregion

        /// <summary>
        /// Copies the header's selection into DisplayDatabase, then sends ModifySession a new
        /// PGSession carrying only the ID, SessionName and effective database. A blank selection
        /// maps to DefaultDatabase. For example, a blank selection with DefaultDatabase D and
        /// current Database D sends nothing.
        /// </summary>
        private void FTabHeaderViewModel_PropChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("SelectedDatabase"))
            {
                if (FDataSvr.Value.CurrentSession != null)
                {
                    FDataSvr.Value.CurrentSession.DisplayDatabase = FTabHeaderViewModel.Value.SelectedDatabase;

                    var session = new PGSession();
                    session.ID = FDataSvr.Value.CurrentSession.ID;
                    session.SessionName = FDataSvr.Value.CurrentSession.SessionName;
                    if (String.IsNullOrWhiteSpace(FTabHeaderViewModel.Value.SelectedDatabase))
                    {
                        session.Database = FDataSvr.Value.CurrentSession.DefaultDatabase;
                    }
                    else
                    {
                        session.Database = FTabHeaderViewModel.Value.SelectedDatabase;
                    }

                    // ModifySession is called only when the effective database actually changes,
                    // so reselecting the same database does no work.
                    if (FDataSvr.Value.CurrentSession.Database != session.Database)
                    {
                        FDataSvr.Value.ModifySession(session);
                    }
                }
            }
        }
        /// <summary>
        /// Removing a tab deletes the session keyed by that tab's tag. Only the first removed item
        /// is handled, and items without a tag are ignored.
        /// </summary>
        private void FTabService_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems.HasElement())
            {
                var tabItem = e.OldItems[0] as ITabItem;
                if (tabItem != null && tabItem.Tag != null)
                {
                    // DeleteSession receives a PGSession that holds only ConnectionProfile, the
                    // same key the tabs carry.
                    var aSession = new PGSession();
                    aSession.ConnectionProfile = tabItem.Tag.ToString();
                    FDataSvr.Value.DeleteSession(aSession);
                }
            }
        }

        private void FTabService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property name comes from an expression rather than a literal, so it follows a
            // rename of SelectedTabItem.
            if (e.PropertyName == CommonUtils.GetPropertyName(() => FTabService.Value.SelectedTabItem))
            {
                if (FTabService.Value.SelectedTabItem != null)
                {
                    FTabHeaderViewModel.Value.DatabaseVisible = true;
                    return;
                }
                // With no selected tab, for example after the last tab closes, the current session
                // is cleared and the database selector is hidden.
                FDataSvr.Value.CurrentSession = null;
                FTabHeaderViewModel.Value.DatabaseVisible = false;
            }
        }
    }
}
