// Stand-in for a person's mouse and keyboard on the WPF views: each gesture reaches the module only
// through the views it was handed (the main view's MainService, the tab header, the home view's
// toolbar, grid and detail rows, the description view) and through the integration service.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Waf.Applications;
using System.Windows.Input;
using Torritix.Tuning.Common.Applications.DataModels;
using Torritix.Tuning.Common.Applications.Tab;
using Torritix.Tuning.Common.Business.Integration;
using Torritix.Tuning.SQLSvr.Applications.Common.DataModels;
using Torritix.Tuning.SQLSvr.Applications.Common.Enumerations;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.DataModels;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Interfaces;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.ViewModels;
using Torritix.Tuning.SQLSvr.Business.Common;
using Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide;

namespace TextShell
{
    public partial class TTextShell
    {
        #region Constants

        /// <summary>
        /// The gestures, as "help" lists them.
        /// </summary>
        private static readonly string[] CGestures =
        {
            "new                          New Session button (description view, else tab header)",
            "db NAME|-                    pick a database in the tab header list (- = the empty entry)",
            "tab N / close N              select / close session tab N (1 = first)",
            "list                         tabs, database, grid, filter text, status bar",
            "select I [J...]              select grid rows (0 = first; the first is current); prints the detail rows",
            "click BUTTON                 toolbar button: btnEnable btnDisable btnValidate btnDrop btnRefresh",
            "                             btnMigrate btnImport btnExport btnFilter",
            "detail COLUMN                detail icon of a detail row (Scope Batch, Scope Object Name)",
            "send rewrite|plancontrol     Send To SQL Rewrite / Plan Control",
            "open PROFILE DATABASE [NAME...]  another module opens plan guides here (DATABASE - = default)",
            "feature                      another module asks for the Manage Plan Guides feature",
            "engine TEXT                  another module sends OpenInManagePlanGuide with TEXT",
            "wait                         let the queued engine work run",
            "quit                         close the application",
            "A line ending with ' &' leaves the queued engine work waiting."
        };

        #endregion

        #region Views The Person Sees

        /// <summary>
        /// The module's main view model (the view in the shell's content area).
        /// </summary>
        private ManagePlanGuideMainViewModel MainViewModel
        {
            get
            {
                IView lView = FContentView as IView;
                return lView == null ? null : lView.DataContext as ManagePlanGuideMainViewModel;
            }
        }

        /// <summary>
        /// The module's main service, bound by the main view.
        /// </summary>
        private IManagePlanGuideMainService MainService
        {
            get
            {
                ManagePlanGuideMainViewModel lViewModel = MainViewModel;
                return lViewModel == null ? null : lViewModel.MainService;
            }
        }

        /// <summary>
        /// The view model of the module's content view, when it is of type T.
        /// </summary>
        private T ContentViewModel<T>() where T : class
        {
            IManagePlanGuideMainService lService = MainService;
            IView lView = lService == null ? null : lService.ContentView as IView;
            return lView == null ? null : lView.DataContext as T;
        }

        /// <summary>
        /// The tab header's view model, when the tab header is shown.
        /// </summary>
        private TabHeaderViewModel TabHeaderViewModel
        {
            get
            {
                IManagePlanGuideMainService lService = MainService;
                IView lView = lService == null ? null : lService.TabView as IView;
                return lView == null ? null : lView.DataContext as TabHeaderViewModel;
            }
        }

        #endregion

        #region Gestures

        /// <summary>
        /// Performs one gesture; returns true for quit.
        /// </summary>
        private bool Perform(string aLine)
        {
            int lSpace = aLine.IndexOf(' ');
            string lVerb = (lSpace < 0 ? aLine : aLine.Substring(0, lSpace)).ToLowerInvariant();
            string lRest = lSpace < 0 ? string.Empty : aLine.Substring(lSpace + 1).Trim();
            switch (lVerb)
            {
                case "new":
                    GestureNew();
                    break;
                case "db":
                    GestureDatabase(lRest);
                    break;
                case "tab":
                    GestureTab(lRest, false);
                    break;
                case "close":
                    GestureTab(lRest, true);
                    break;
                case "list":
                    GestureList();
                    break;
                case "select":
                    GestureSelect(lRest);
                    break;
                case "click":
                    GestureClick(lRest);
                    break;
                case "detail":
                    GestureDetail(lRest);
                    break;
                case "send":
                    GestureSend(lRest);
                    break;
                case "open":
                    GestureOpen(lRest);
                    break;
                case "feature":
                    Integrate(QAITFeature.ManagePlanGuides, null);
                    break;
                case "engine":
                    Integrate(WorkflowControllerCommandType.OpenInManagePlanGuide, lRest);
                    break;
                case "wait":
                    break;
                case "quit":
                    return true;
                case "help":
                    foreach (string lLine in CGestures)
                    {
                        WriteLine("  " + lLine);
                    }
                    break;
                default:
                    WriteLine("unknown gesture: " + aLine + " (help lists them)");
                    break;
            }
            return false;
        }

        private void GestureNew()
        {
            TabHeaderViewModel lTabHeader = TabHeaderViewModel;
            DescViewModel lDesc = ContentViewModel<DescViewModel>();
            // The description view's [New Session] button while it is shown, else the tab header's.
            ICommand lCommand = lDesc != null ? lDesc.NewSessionCommand
                              : lTabHeader != null ? lTabHeader.NewSessionCommand : null;
            Execute(lDesc != null ? "new (description view)" : "new (tab header)", lCommand, null);
        }

        private void GestureDatabase(string aName)
        {
            TabHeaderViewModel lTabHeader = TabHeaderViewModel;
            if (lTabHeader == null || !lTabHeader.DatabaseVisible)
            {
                WriteLine("db: no database list shown");
                return;
            }
            // Opening the drop-down loads the list.
            if (lTabHeader.LoadDatabaseListCommand != null && lTabHeader.LoadDatabaseListCommand.CanExecute(null))
            {
                lTabHeader.LoadDatabaseListCommand.Execute(null);
            }
            string lWanted = aName == "-" ? string.Empty : aName;
            List<string> lList = lTabHeader.DatabaseList ?? new List<string>();
            string lEntry = lList.FirstOrDefault(d => string.Equals(d ?? string.Empty, lWanted, StringComparison.OrdinalIgnoreCase));
            if (lEntry == null)
            {
                WriteLine("db: no " + aName + " in the list (" + string.Join(", ", lList.Select(d => string.IsNullOrEmpty(d) ? "-" : d)) + ")");
                return;
            }
            lTabHeader.SelectedDatabase = lEntry;
        }

        private void GestureTab(string aNumber, bool aClose)
        {
            TabHeaderViewModel lTabHeader = TabHeaderViewModel;
            ITabHeaderService lTabs = lTabHeader == null ? null : lTabHeader.TabService;
            int lNumber;
            if (lTabs == null || !int.TryParse(aNumber, NumberStyles.Integer, CultureInfo.InvariantCulture, out lNumber)
                || lNumber < 1 || lNumber > lTabs.TabItems.Count)
            {
                WriteLine((aClose ? "close" : "tab") + ": no session tab " + aNumber + " (tabs: " + SessionTabsLine() + ")");
                return;
            }
            ITabItem lItem = lTabs.TabItems[lNumber - 1];
            if (aClose)
            {
                Execute("close " + lNumber, lTabs.DeleteCommand, lItem);
            }
            else
            {
                lTabs.SelectedTabItem = lItem;
            }
        }

        private void GestureList()
        {
            WriteLine("module tabs: " + ModuleTabs.Line);
            TabHeaderViewModel lTabHeader = TabHeaderViewModel;
            if (lTabHeader != null)
            {
                WriteLine("session tabs: " + SessionTabsLine());
                if (lTabHeader.DatabaseVisible)
                {
                    WriteLine("database: " + (string.IsNullOrEmpty(lTabHeader.SelectedDatabase) ? "(default)" : lTabHeader.SelectedDatabase));
                }
            }
            IManagePlanGuideMainService lService = MainService;
            WriteLine("content: " + TitleOf(lService == null ? FContentView : lService.ContentView));
            HomeViewModel lHome = ContentViewModel<HomeViewModel>();
            if (lHome != null)
            {
                IDataService lData = lHome.DataService;
                PGSession lSession = lData.CurrentSession;
                IList<PlanGuide> lRows = lSession == null || lSession.PlanGuides == null ? new List<PlanGuide>() : (IList<PlanGuide>)lSession.PlanGuides;
                List<int> lSelected = lData.SelectedPlanGuidesIndex ?? new List<int>();
                WriteLine("grid: " + lRows.Count + " rows" + (lData.ShowLoading ? " (loading...)" : string.Empty));
                List<string[]> lTable = new List<string[]>();
                lTable.Add(new[] { string.Empty, "#", "Name", "Scope", "Enabled", "Valid", "Status", "Message" });
                for (int i = 0; i < lRows.Count; i++)
                {
                    PlanGuide lGuide = lRows[i];
                    lTable.Add(new[]
                    {
                        lSelected.Contains(i) ? "*" : string.Empty, i.ToString(CultureInfo.InvariantCulture), lGuide.Name,
                        lGuide.ScopeType.ToString(), lGuide.Enable.ToString(), lGuide.IsValid.ToString(), lGuide.Status.ToString(),
                        ManagePlanGuideUtil.TransForm(lGuide.Message)
                    });
                }
                WriteTable(lTable);
                WriteFilterState(lHome);
            }
            WriteLine("status: " + StatusLine);
        }

        /// <summary>
        /// The filter panel and its text.
        /// </summary>
        private void WriteFilterState(HomeViewModel aHome)
        {
            THomeView lView = aHome.View as THomeView;
            bool lShown = lView != null && lView.ActualShowFilterPanel;
            WriteLine("filter panel: " + (lShown ? "shown" : "hidden") + ", filter text: \"" + (aHome.DataService.FilterString ?? string.Empty) + "\"");
        }

        private void GestureSelect(string aRest)
        {
            HomeViewModel lHome = ContentViewModel<HomeViewModel>();
            if (lHome == null)
            {
                WriteLine("select: no plan guide list shown");
                return;
            }
            IDataService lData = lHome.DataService;
            IList<PlanGuide> lRows = lData.CurrentSession == null || lData.CurrentSession.PlanGuides == null
                ? new List<PlanGuide>() : (IList<PlanGuide>)lData.CurrentSession.PlanGuides;
            List<int> lIndexes = new List<int>();
            foreach (string lPart in aRest.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int lIndex;
                if (!int.TryParse(lPart, NumberStyles.Integer, CultureInfo.InvariantCulture, out lIndex) || lIndex < 0 || lIndex >= lRows.Count)
                {
                    WriteLine("select: no row " + lPart + " (the grid has " + lRows.Count + " rows, 0 = first)");
                    return;
                }
                if (!lIndexes.Contains(lIndex))
                {
                    lIndexes.Add(lIndex);
                }
            }
            // As the WPF grid: the selected rows, then the focused (first) row.
            lData.SelectedPlanGuidesIndex = lIndexes;
            lData.CurrentPlanGuide = lIndexes.Count > 0 ? lRows[lIndexes[0]] : null;
            WriteDetail(lHome);
        }

        /// <summary>
        /// The query text editor and the detail rows of the current plan guide.
        /// </summary>
        private void WriteDetail(HomeViewModel aHome)
        {
            PlanGuide lGuide = aHome.DataService.CurrentPlanGuide;
            WriteLine(aHome.QueryTextCaption + ": " + (lGuide == null ? string.Empty : ManagePlanGuideUtil.TransForm(lGuide.QueryText)));
            WriteLine(aHome.PlanGuideDetailCaption + ":");
            if (aHome.PlanGuideInfoList == null)
            {
                return;
            }
            foreach (PlanGuideInfoDataModel lRow in aHome.PlanGuideInfoList)
            {
                WriteLine("  " + lRow.ColumnName + ": " + lRow.Value + (lRow.IsShowDetailIcon ? "  [detail]" : string.Empty));
                if (lRow.ColumnName == "Message" && lRow.MessageList != null)
                {
                    foreach (PlanGuideMessage lMessage in lRow.MessageList)
                    {
                        WriteLine("    - " + lMessage.Status + ": " + ManagePlanGuideUtil.TransForm(lMessage.Message));
                    }
                }
            }
        }

        private void GestureClick(string aButton)
        {
            HomeViewModel lHome = ContentViewModel<HomeViewModel>();
            if (lHome == null || lHome.Commands == null)
            {
                WriteLine("click: no toolbar shown");
                return;
            }
            List<BarButtonDataModel> lButtons = lHome.Commands.OfType<BarButtonDataModel>().ToList();
            BarButtonDataModel lButton = lButtons.FirstOrDefault(b => string.Equals(b.Name, aButton, StringComparison.OrdinalIgnoreCase))
                                      ?? lButtons.FirstOrDefault(b => string.Equals(b.DisplayName, aButton, StringComparison.OrdinalIgnoreCase));
            if (lButton == null)
            {
                WriteLine("click: no button " + aButton + " (" + string.Join(" ", lButtons.Select(b => b.Name)) + ")");
                return;
            }
            Execute("click " + lButton.Name, lButton.CommandAction, null);
        }

        private void GestureDetail(string aColumn)
        {
            HomeViewModel lHome = ContentViewModel<HomeViewModel>();
            PlanGuideInfoDataModel lRow = lHome == null || lHome.PlanGuideInfoList == null ? null
                : lHome.PlanGuideInfoList.FirstOrDefault(r => string.Equals(r.ColumnName, aColumn, StringComparison.OrdinalIgnoreCase));
            if (lRow == null)
            {
                WriteLine("detail: no detail row " + aColumn);
                return;
            }
            if (!lRow.IsShowDetailIcon)
            {
                WriteLine("detail: the row " + lRow.ColumnName + " has no detail icon");
                return;
            }
            Execute("detail " + lRow.ColumnName, lRow.ShowDetailCommand, lRow);
        }

        private void GestureSend(string aTarget)
        {
            HomeViewModel lHome = ContentViewModel<HomeViewModel>();
            TSendToOptimizeDataModel lSendTo = lHome == null || lHome.SendToOptimizeDataModel == null ? null
                : lHome.SendToOptimizeDataModel.OfType<TSendToOptimizeDataModel>().FirstOrDefault();
            if (lSendTo == null)
            {
                WriteLine("send: no Send To button shown");
                return;
            }
            string lTarget = aTarget.ToLowerInvariant();
            if (lTarget != "rewrite" && lTarget != "plancontrol")
            {
                WriteLine("send: rewrite or plancontrol");
                return;
            }
            Execute("send " + lTarget, lTarget == "rewrite" ? lSendTo.SendToSQLRewriteCommand : lSendTo.SendToPlanControlCommand, null);
        }

        private void GestureOpen(string aRest)
        {
            string[] lParts = aRest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (lParts.Length < 2)
            {
                WriteLine("open: PROFILE DATABASE [NAME...]");
                return;
            }
            WFSOpenPGInMgrPGs lData = new WFSOpenPGInMgrPGs();
            lData.ConnectionProfile = lParts[0];
            lData.SetDatabase = lParts[1] == "-" ? string.Empty : lParts[1];
            lData.PlanGuideList = lParts.Skip(2).ToList();
            Integrate(WorkflowControllerCommandType.OpenPlanGuidesInManagementModule, lData);
        }

        /// <summary>
        /// Hands a command to the modules as another module of the suite would.
        /// </summary>
        private void Integrate(object aCommand, object aData)
        {
            int lCount = IntegrationService.Instance.Integrate(aCommand, aData);
            WriteLine("integration: " + aCommand + " taken by " + lCount + " module(s)");
        }

        /// <summary>
        /// Runs a command as a click would: says "disabled" when it cannot execute.
        /// </summary>
        private void Execute(string aWhat, ICommand aCommand, object aParameter)
        {
            if (aCommand == null)
            {
                WriteLine(aWhat + ": not shown");
                return;
            }
            if (!aCommand.CanExecute(aParameter))
            {
                WriteLine(aWhat + ": disabled");
                return;
            }
            aCommand.Execute(aParameter);
        }

        /// <summary>
        /// Writes rows as aligned columns.
        /// </summary>
        private void WriteTable(List<string[]> aTable)
        {
            int lColumns = aTable[0].Length;
            int[] lWidths = new int[lColumns];
            foreach (string[] lRow in aTable)
            {
                for (int i = 0; i < lColumns; i++)
                {
                    lWidths[i] = Math.Max(lWidths[i], (lRow[i] ?? string.Empty).Length);
                }
            }
            foreach (string[] lRow in aTable)
            {
                string lLine = string.Join("  ", lRow.Select((c, i) => i == lColumns - 1 ? c ?? string.Empty : (c ?? string.Empty).PadRight(lWidths[i])));
                WriteLine("  " + lLine.TrimEnd());
            }
        }

        #endregion
    }
}
