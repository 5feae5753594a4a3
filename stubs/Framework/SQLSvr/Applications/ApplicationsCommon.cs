// Stand-in for the SQL Server suite's shared application types: the connection services and views
// the shell implements, the "send to" toolbar data models and the feature enumeration.
using System;
using System.Waf.Applications;
using System.Windows.Input;
using Torritix.Tuning.Common.Applications.DataModels;
using Torritix.Tuning.SQLSvr.Business.Common;

namespace Torritix.Tuning.SQLSvr.Applications.Common.Interfaces
{
    /// <summary>
    /// Connection profile texts (implemented by the shell).
    /// </summary>
    public interface IConnectionProcService
    {
        /// <summary>Returns the name shown for aConnectionProfile: "Server=SRV1;User=sa" → "SRV1 (sa)".</summary>
        string ReverseConnectionString(string aConnectionProfile);
    }
}

namespace Torritix.Tuning.SQLSvr.Applications.Common.Views
{
    /// <summary>
    /// The connection picker dialog (implemented by the shell). Its DataContext is the module's
    /// SelectConnectionViewModel (SelectedProfile, SelectedDatabase, DisplayProfile).
    /// </summary>
    public interface ISelectConnectionView : IView
    {
        /// <summary>Lets the person pick a server that connects and one of its databases (or none), refusing with a message a profile for which aIsSessionOpen(profile) is true; on OK sets the DataContext's SelectedProfile, SelectedDatabase and DisplayProfile and returns true, else false.</summary>
        bool ShowDialog(object aOwner, LabModules aLabModule, Func<string, bool> aIsSessionOpen);
    }

    /// <summary>
    /// The connection and database picker inside the migrate dialog (implemented by the shell). It
    /// shows and sets its DataContext's SelectedProfile and SelectedDatabase.
    /// </summary>
    public interface ISelectConnectionAndDBView : IView
    {
    }
}

namespace Torritix.Tuning.SQLSvr.Applications.Common.DataModels
{
    /// <summary>
    /// Base of the "send SQL to" items: the two commands they offer.
    /// </summary>
    public abstract class TSendToOptimizeDataModel : BaseUIDataModel
    {
        private readonly ICommand FSendToSQLRewriteCommand;
        private readonly ICommand FSendToPlanControlCommand;

        protected TSendToOptimizeDataModel(ICommand aSendToSQLRewriteCommand, ICommand aSendToPlanControlCommand)
        {
            FSendToSQLRewriteCommand = aSendToSQLRewriteCommand;
            FSendToPlanControlCommand = aSendToPlanControlCommand;
        }

        /// <summary>
        /// Sends the SQL to SQL Rewrite.
        /// </summary>
        public ICommand SendToSQLRewriteCommand
        {
            get { return FSendToSQLRewriteCommand; }
        }

        /// <summary>
        /// Sends the SQL to Plan Control.
        /// </summary>
        public ICommand SendToPlanControlCommand
        {
            get { return FSendToPlanControlCommand; }
        }
    }

    /// <summary>
    /// The "send SQL to" toolbar item of an SQL text editor.
    /// </summary>
    public class SendToOptimizeToolBarDataModel : TSendToOptimizeDataModel
    {
        public SendToOptimizeToolBarDataModel(ICommand aSendToSQLRewriteCommand, ICommand aSendToPlanControlCommand)
            : base(aSendToSQLRewriteCommand, aSendToPlanControlCommand)
        {
        }
    }

    /// <summary>
    /// The "send SQL to" shortcut menu of an SQL text editor.
    /// </summary>
    public class SendToOptimzePopupMenuDataModel : TSendToOptimizeDataModel
    {
        public SendToOptimzePopupMenuDataModel(ICommand aSendToSQLRewriteCommand, ICommand aSendToPlanControlCommand)
            : base(aSendToSQLRewriteCommand, aSendToPlanControlCommand)
        {
        }
    }
}

namespace Torritix.Tuning.SQLSvr.Applications.Common.Enumerations
{
    /// <summary>
    /// Features other modules ask for through the integration service.
    /// </summary>
    public enum QAITFeature
    {
        ManagePlanGuides
    }
}
