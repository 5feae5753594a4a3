/*
 * Backs the tab header view with the tab service, the database picker state and two commands. The
 * constructor stores the injected tab service through its property. The database list, selected
 * database, visibility flag and both commands start unset and are filled in by whoever holds the
 * view model. Each setter raises PropertyChanged only when the new value differs, and most name
 * the property through the constants below.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Waf.Applications;
using System.Windows.Input;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Interfaces;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Views;
using JetBrains.Annotations;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    internal class TabHeaderViewModel : ViewModel<ITabHeaderView>
    {
        #region Const Values

        /// <summary>
        /// Each constant must match its property name exactly, because the string overload of
        /// RaisePropertyChanged is not checked by the compiler.
        /// </summary>
        private const string C_Prop_TabService = "TabService";
        /// <summary>
        /// This constant is public, unlike the others, so code outside the class can match this
        /// name when listening to PropertyChanged.
        /// </summary>
        public const string C_Prop_SelectedDatabase = "SelectedDatabase";
        private const string C_Prop_DatabaseList = "DatabaseList";
        private const string C_Prop_DatabaseVisible = "DatabaseVisible";
        private const string C_Prop_NewSessionCommand = "NewSessionCommand";

        #endregion // Const Values

        #region Fields

        ITabHeaderService FTabService;
        private string FSelectedDatabase;
        /// <summary>
        /// A plain List raises no notifications of its own, so the view only sees a new database
        /// list when a different list instance is assigned.
        /// </summary>
        private List<string> FDatabaseList;
        private bool FDatabaseVisible;
        ICommand FNewSessionCommand;       

        #endregion // Fields

        #region Constructor

        [ImportingConstructor]
        public TabHeaderViewModel([NotNull] ITabHeaderView aTabHeaderView, ITabHeaderService aTabSvr)
            : base(aTabHeaderView)
        {
            TabService = aTabSvr;
        }

        #endregion // Constructor

        #region Properties

        public ITabHeaderService TabService
        {
            get { return FTabService; }
            set
            {
                if (FTabService != value)
                {
                    FTabService = value;
                    RaisePropertyChanged(C_Prop_TabService);
                }
            }
        }
        public string SelectedDatabase
        {
            get { return FSelectedDatabase; }
            set
            {
                if (FSelectedDatabase != value)
                {
                    FSelectedDatabase = value;
                    RaisePropertyChanged(C_Prop_SelectedDatabase);
                }
            }
        }
        public List<string> DatabaseList
        {
            get { return FDatabaseList; }
            set
            {
                // This is a reference comparison: assigning the same list after adding items to it
                // raises no notification.
                if (FDatabaseList != value)
                {
                    FDatabaseList = value;
                    RaisePropertyChanged(C_Prop_DatabaseList);
                }
            }
        }
        public bool DatabaseVisible
        {
            get { return FDatabaseVisible; }
            set
            {
                if (FDatabaseVisible != value)
                {
                    FDatabaseVisible = value;
                    RaisePropertyChanged(C_Prop_DatabaseVisible);
                }
            }
        }

        /// <summary>
        /// Gets or sets the new session command.
        /// </summary>
        /// <value>The new session command.</value>
        public ICommand NewSessionCommand
        {
            get { return FNewSessionCommand; }
            set
            {
                if (FNewSessionCommand != value)
                {
                    FNewSessionCommand = value;
                    RaisePropertyChanged(C_Prop_NewSessionCommand);
                }
            }
        }

        private ICommand FLoadDatabaseListCommand;
        /// <summary>
        /// Gets or sets the command that loads the database list.
        /// </summary>
        /// <value>The load database list command.</value>
        public ICommand LoadDatabaseListCommand
        {
            get { return FLoadDatabaseListCommand; }
            set
            {
                if (FLoadDatabaseListCommand != value)
                {
                    FLoadDatabaseListCommand = value;
                    // Unlike the other setters here, this uses the expression overload, so the
                    // name comes from the property itself instead of a constant.
                    RaisePropertyChanged(() => LoadDatabaseListCommand);
                }
            }
        }

        #endregion // Properties
    }
}
