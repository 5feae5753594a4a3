/*
 * Bindable row that describes one plan-guide attribute: a column name and value, plus an optional
 * message, status, message list and detail command, with flags for how the row is shown. Every
 * setter assigns and raises PropertyChanged only when the new value differs. Strings and enums
 * compare by value, the command and collection by reference. No logic ties the fields together, so
 * whoever fills the row sets the flags to match its content.
 */
using System;
using System.Collections.ObjectModel;
using System.Waf.Applications;
using Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.DataModels
{
    public class PlanGuideInfoDataModel : DataModel
    {
        private string FColumnName;
        private string FValue;
        private System.Windows.Input.ICommand FShowDetailCommand;
        private bool FIsMessageStyle;

        /// <summary>
        /// Starts as an empty collection so bindings never see null. Replacing it raises
        /// MessageList, while items added to it notify through the collection itself.
        /// </summary>
        private ObservableCollection<PlanGuideMessage> FMessageList = new ObservableCollection<PlanGuideMessage>();

        private String FMessage;
        private TPlanGuideStatus FStatus;
        private Boolean FIsShowDetailIcon;

        public string ColumnName
        {
            get { return FColumnName; }
            set
            {
                if (FColumnName != value)
                {
                    FColumnName = value;
                    RaisePropertyChanged(() => ColumnName);
                }
            }
        }

        public string Value
        {
            get { return FValue; }
            set
            {
                if (FValue != value)
                {
                    FValue = value;
                    RaisePropertyChanged(() => Value);
                }
            }
        }

        public string Message
        {
            get { return FMessage; }
            set
            {
                if (FMessage != value)
                {
                    FMessage = value;
                    RaisePropertyChanged(() => Message);
                }
            }
        }

        public Boolean IsShowDetailIcon
        {
            get { return FIsShowDetailIcon; }
            set
            {
                if (FIsShowDetailIcon != value)
                {
                    FIsShowDetailIcon = value;
                    RaisePropertyChanged(() => IsShowDetailIcon);
                }
            }
        }

        /// <summary>
        /// Compared by reference, so assigning a different command object raises a change even if
        /// it behaves the same.
        /// </summary>
        public System.Windows.Input.ICommand ShowDetailCommand
        {
            get { return FShowDetailCommand; }
            set
            {
                if (FShowDetailCommand != value)
                {
                    FShowDetailCommand = value;
                    RaisePropertyChanged(() => ShowDetailCommand);
                }
            }
        }

        public bool IsMessageStyle
        {
            get { return FIsMessageStyle; }
            set
            {
                if (FIsMessageStyle != value)
                {
                    FIsMessageStyle = value;
                    RaisePropertyChanged(() => IsMessageStyle);
                }
            }
        }

        public ObservableCollection<PlanGuideMessage> MessageList
        {
            get
            {
                return FMessageList;
            }
            set
            {
                if (FMessageList != value)
                {
                    FMessageList = value;
                    RaisePropertyChanged(() => MessageList);
                }
            }
        }

        /// <summary>
        /// Compared as an enum value, so setting the same status again raises nothing.
        /// </summary>
        public  TPlanGuideStatus Status
        {
            get { return FStatus; }
            set
            {
                if (FStatus != value)
                {
                    FStatus = value;
                    RaisePropertyChanged(() => Status);
                }
            }
        }
    }
}
