/*
 * Defines the data contract for plan guides grouped into sessions. It exposes a read-only
 * observable list of sessions, the current and previous session and plan guide, a multi-selection,
 * a filter string and a loading flag. Each plan-guide operation takes a session plus a sequence of
 * plan guides, and property changes are announced through INotifyPropertyChanged.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Interfaces
{
    interface IDataService : System.ComponentModel.INotifyPropertyChanged
    {
        bool ShowLoading { get; }

        string FilterString { get; set; }

        /// <summary>
        /// The read-only wrapper stops callers from adding or removing sessions through this
        /// property.
        /// </summary>
        ReadOnlyObservableCollection<PGSession> PGSessions {get;}

        PGSession CurrentSession { get; set;}

        PGSession PreviousSession { get; }

        PlanGuide CurrentPlanGuide { get; set; }

        ObservableCollection<PlanGuide> SelectedPlanGuides { get; }

        /// <summary>
        /// Selection is also exposed as a settable list of int positions, beside the
        /// SelectedPlanGuides objects.
        /// </summary>
        List<int> SelectedPlanGuidesIndex { get; set; }

        PlanGuide PreviousPlanGuide { get; }

        PGSession AddSession(PGSession aSession);

        PGSession DeleteSession(PGSession aSession);

        void EnablePlanGuide(PGSession aSession, IEnumerable<PlanGuide> aPlanGuideEnumerable);

        void DisablePlanGuide(PGSession aSession, IEnumerable<PlanGuide> aPlanGuideEnumerable);

        void ValidatePlanGuide(PGSession aSession, IEnumerable<PlanGuide> aPlanGuideEnumerable);

        void DeletePlanGuide(PGSession aSession, IEnumerable<PlanGuide> aPlanGuideEnumerable);

        void RefreshPlanGuide(PGSession aSession);

        void ExportPlanGuide(PGSession aSession, IEnumerable<PlanGuide> aPlanGuideEnumerable);

        PlanGuide GetPlanGuideScopeObjDDLScript(PGSession aSession, PlanGuide aPlanGuide);

        void ModifySession(PGSession aSession);

        bool CheckIsSameSessionExist(string aConnectProfile);
    }
}
