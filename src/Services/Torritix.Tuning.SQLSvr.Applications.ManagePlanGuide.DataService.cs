/*
 * Holds the open plan-guide sessions, the current session and plan guide, and the selected guides
 * for one shared MEF part, and turns requests into engine commands. Most request methods put a
 * copy of the session in a one-item collection, optionally take a busy key through AddConcurrent,
 * and pass a ManagePlanGuideCommandStructure to the engine service; GetXMLHandle serializes that
 * data. Replies come back through EngineRequestHandle, are moved onto the synchronization thread
 * and applied in DoEngineRequestHandle by message type (Start, Result, Normal). That handler
 * releases the busy key when a command finishes, on Result for disconnect and on Normal for the
 * others that take one. Status-bar texts for the total and selected counts are rebuilt from the
 * same state.
 */
using Torritix.Tuning.Common.Applications.Interfaces;
using Torritix.Tuning.Common.Applications.Services;
using Torritix.Tuning.Common.Business;
using Torritix.Tuning.Common.Business.StatusBar;
using Torritix.Tuning.Common.Foundation.Utils;
using Torritix.Tuning.SQLSvr.Applications.Common;
using Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Interfaces;
using Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Waf.Applications;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Services
{
    /// <summary>
    /// Exported as IDataService with a Shared creation policy, so every importer of IDataService
    /// from the same container gets this one instance and sees the same sessions and selection.
    /// </summary>
    [Export(typeof(IDataService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    class DataService : DataModel, IDataService
    {
        #region Private Member
        /// <summary>
        /// Read-only view handed out by PGSessions. Sessions are added to the underlying
        /// FPGSessions only when a ConnectToDatabase reply is read, and removed only when a
        /// DisconnectFromDatabase reply is read, both in DoEngineRequestHandle.
        /// </summary>
        private readonly ReadOnlyObservableCollection<PGSession> FReadOnlyPGSessions;
        private readonly ObservableCollection<PGSession> FPGSessions;
        /// <summary>
        /// One collection instance reused across reads of SelectedPlanGuides, which clears and
        /// refills it from FSelectedPlanGuidesIndex on each get, so anything holding the reference
        /// keeps seeing the current selection.
        /// </summary>
        private readonly ObservableCollection<PlanGuide> FSelectedPlanGuides = new ObservableCollection<PlanGuide>();

        private PlanGuide FCurrentPlanGuide;
        private PGSession FCurrentPGSession;
        private PGSession FPreviousSession;
        private PlanGuide FPreviousPlanGuide;

        private bool FShowLoading;

        private readonly CompositionContainer FContainer;
        private readonly IEngineControllerService FEngineService;
        private readonly Lazy<ISynchronizationService> FSynchronizationService;
        private IManagePlanGuideMainService FMainService;
        /// <summary>
        /// The newest ListPlanGuide command. It is kept so that the next RefreshPlanGuide can mark
        /// it out of date before sending its own.
        /// </summary>
        private ManagePlanGuideCommandStructure FListPlanGuideCommand = null;
        private IDataInformationNotification FStatusBarDataInfo;
        /// <summary>
        /// Positions into the current session's PlanGuides. Null until SelectedPlanGuidesIndex is
        /// first assigned; the caller's list instance is stored, not a copy of it.
        /// </summary>
        private List<int> FSelectedPlanGuidesIndex;
        private string FFilterString;
        #endregion

        #region Interface Member
        /// <summary>
        /// Called by MEF with the injected parts. The status-bar data channel is requested once
        /// here and reused for every count update, so aMainService must already expose its
        /// StatusBarNotificationService. The synchronization service stays lazy and is resolved on
        /// the first engine reply.
        /// </summary>
        [ImportingConstructor]
        public DataService(CompositionContainer aContainer, IEngineControllerService aEngineService, Lazy<ISynchronizationService> aSynchronizationService, IManagePlanGuideMainService aMainService)
        {
            FContainer = aContainer;
            FEngineService = aEngineService;
            FSynchronizationService = aSynchronizationService;
            FMainService = aMainService;

            FPGSessions = new ObservableCollection<PGSession>();
            // The wrapper reflects later changes to FPGSessions, so PGSessions stays current
            // without being rebuilt.
            FReadOnlyPGSessions = new ReadOnlyObservableCollection<PGSession>(FPGSessions);

            FStatusBarDataInfo = FMainService.StatusBarNotificationService.RequestCurrentDataInformation();
        }

        public ReadOnlyObservableCollection<PGSession> PGSessions
        {
            get { return FReadOnlyPGSessions; }
        }

        public PGSession CurrentSession
        {
            get { return FCurrentPGSession; }
            set
            {
                // Reference comparison, so assigning the same session again neither moves it into
                // PreviousSession nor clears its guides.
                if (FCurrentPGSession != value)
                {
                    // The outgoing session becomes PreviousSession, whose setter empties that
                    // session's PlanGuides. Only the current session keeps a loaded list.
                    PreviousSession = FCurrentPGSession;
                    FCurrentPGSession = value;
                    RaisePropertyChanged(() => CurrentSession);
                }
            }
        }

        /// <summary>
        /// Only the CurrentSession setter assigns this, so it always holds the session that was
        /// current just before the latest change.
        /// </summary>
        public PGSession PreviousSession
        {
            get { return FPreviousSession; }
            private set
            {
                if (FPreviousSession != value)
                {
                    FPreviousSession = value;
                    if (FPreviousSession != null)
                    {
                        FPreviousSession.PlanGuides.Clear();
                    }
                    RaisePropertyChanged(() => PreviousSession);
                }
            }
        }

        /// <summary>
        /// The outgoing guide is kept as PreviousPlanGuide. The comparison is by reference, so
        /// assigning the same guide again changes nothing and raises no event.
        /// </summary>
        public PlanGuide CurrentPlanGuide
        {
            get { return FCurrentPlanGuide; }
            set
            {
                if (FCurrentPlanGuide != value)
                {
                    PreviousPlanGuide = FCurrentPlanGuide;
                    FCurrentPlanGuide = value;
                    RaisePropertyChanged(() => CurrentPlanGuide);
                }
            }
        }

        public PlanGuide PreviousPlanGuide
        {
            get { return FPreviousPlanGuide; }
            private set
            {
                // Reads through the property getter, which returns the same field, so this is the
                // usual change check.
                if (PreviousPlanGuide != value)
                {
                    FPreviousPlanGuide = value;
                    RaisePropertyChanged(() => PreviousPlanGuide);
                }
            }
        }

        public ObservableCollection<PlanGuide> SelectedPlanGuides
        {
            get
            {
                // Without an index list the contents built last time are returned unchanged.
                if (FSelectedPlanGuidesIndex != null)
                {
                    // The loop works on a snapshot of the indexes, because
                    // FSelectedPlanGuidesIndex is the caller's own list and may be changed by
                    // them.
                    List<int> tempSelectedPlanGuidesIndex = new List<int>(FSelectedPlanGuidesIndex);
                    FSelectedPlanGuides.Clear();
                    // Walks the indexes from last to first, so indexes [2, 5, 7] yield the guides
                    // at 7, 5, then 2. Each index is used directly as a position in the current
                    // session's PlanGuides, so the indexes must belong to that list and
                    // CurrentSession must be set.
                    for (int i = tempSelectedPlanGuidesIndex.Count - 1; i >= 0; i--)
                    {
                        FSelectedPlanGuides.Add(FCurrentPGSession.PlanGuides[tempSelectedPlanGuidesIndex[i]]);
                    }
                }
                return FSelectedPlanGuides;
            }
            private set
            {
                // Any value other than the held collection, such as the null assigned after a
                // delete, clears the index list instead of being stored; the collection instance
                // itself is kept.
                if (FSelectedPlanGuides != value)
                {
                    FSelectedPlanGuidesIndex.Clear();
                    RaisePropertyChanged(() => SelectedPlanGuides);
                }
            }
        }

        public List<int> SelectedPlanGuidesIndex
        {
            get { return FSelectedPlanGuidesIndex; }
            set
            {
                // Reference comparison: passing the same list instance again after changing its
                // contents raises nothing and leaves the status-bar text as it was.
                if (FSelectedPlanGuidesIndex != value)
                {
                    FSelectedPlanGuidesIndex = value;
                    RaisePropertyChanged<List<int>>(() => SelectedPlanGuidesIndex);
                    // Called directly with null arguments, only to refresh the selected-count text
                    // on the status bar.
                    SelectedPlanGuidesCollectionChanged(null, null);
                }
            }
        }
        #endregion

        #region private function
        /// <summary>
        /// Builds the selected-count text from SelectedPlanGuidesIndex. When HasElement reports no
        /// items, an empty string is sent, so the status bar shows no selection text.
        /// </summary>
        private void SelectedPlanGuidesCollectionChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            /*report summary changed*/
            string tempString = string.Empty;
            if (CollectionUtils.HasElement(SelectedPlanGuidesIndex))
            {
                // For example, three selected indexes format StatusBar_NumberOfSelectedPlanGuide
                // with 3.
                tempString = string.Format(rcString.StatusBar_NumberOfSelectedPlanGuide, SelectedPlanGuidesIndex.Count);
            }
            FStatusBarDataInfo.SendSelectedDataInformation(tempString);
        }

        /// <summary>
        /// Add a session.
        /// </summary>
        /// <param name="aSession"></param>
        /// <returns></returns>
        public PGSession AddSession(PGSession aSession)
        {
            // The command data is a one-item collection holding aSession.Clone(); GetXMLHandle
            // serializes that collection and the reply handler later reads it back as
            // tempSessions[0].
            ObservableCollection<PGSession> tempSessions = new ObservableCollection<PGSession>();

            PGSession tempSession = aSession.Clone();

            tempSessions.Add(tempSession);

            // No AddConcurrent call is made for connecting, and the ConnectToDatabase reply branch
            // calls no RemoveConcurrent, so no busy key is involved here.
            ManagePlanGuideCommandStructure tempCommandStructure = new ManagePlanGuideCommandStructure()
            {
                Command = ManagePlanGuideCommand.ConnectToDatabase,
                CommandData = tempSessions,
                IsDispatcher = false,
                GetXML = GetXMLHandle,
                EngineRequest = EngineRequestHandle
            };

            // Replies are handled in EngineRequestHandle; the result below is read straight after
            // this call returns.
            FEngineService.ExecuteCommand(tempCommandStructure);
            
            // Set by the ConnectToDatabase reply handler. If no readable result arrived, this is
            // null, which tells the caller that the session was refused.
            PGSession tempPGSession = tempCommandStructure.SendBackData as PGSession;

            if (tempPGSession != null)
            {
                // The returned session is the one parsed from the reply, the same object that was
                // added to PGSessions and made current, so the caller's DefaultDatabase is copied
                // onto it here.
                tempPGSession.DefaultDatabase = aSession.DefaultDatabase;
            }

            return tempPGSession;
        }

        /// <summary>
        /// Delete a session.
        /// </summary>
        /// <param name="aSession"></param>
        /// <returns></returns>
        public PGSession DeleteSession(PGSession aSession)
        {
            // Sends nothing and returns null when aSession is null or HasElement reports no open
            // sessions.
            if (aSession != null && CollectionUtils.HasElement(PGSessions))
            {
                ObservableCollection<PGSession> tempSessions = new ObservableCollection<PGSession>();
                // Matches by ConnectionProfile. First throws InvalidOperationException when no
                // open session has that profile, so the passed session's profile must be one that
                // is open.
                PGSession tempSession = PGSessions.First(session => session.ConnectionProfile.Equals(aSession.ConnectionProfile));
                tempSessions.Add(tempSession.Clone());

                // The busy key is taken for the session being closed, whose key the Result reply
                // releases.
                AddConcurrent(ManagePlanGuideCommand.DisconnectFromDatabase, tempSession);

                // The DisconnectFromDatabase reply removes the session read from it out of
                // FPGSessions and releases the busy key taken above.
                ManagePlanGuideCommandStructure tempCommandStructure = new ManagePlanGuideCommandStructure()
                {
                    Command = ManagePlanGuideCommand.DisconnectFromDatabase,
                    CommandData = tempSessions,
                    IsDispatcher = false,
                    GetXML = GetXMLHandle,
                    EngineRequest = EngineRequestHandle
                };

                FEngineService.ExecuteCommand(tempCommandStructure);

                return tempCommandStructure.SendBackData as PGSession;
            }

            return null;
        }

        /// <summary>
        /// Enable a plan guide list.
        /// </summary>
        /// <param name="aSession"></param>
        /// <param name="aPlanGuideEnumerable"></param>
        public void EnablePlanGuide(PGSession aSession, IEnumerable<PlanGuide> aPlanGuideEnumerable)
        {
            // Sends a cloned session whose PlanGuides list holds new guides built from only the ID
            // and Name of each chosen guide plus an Enable flag, so the other data on the source
            // guides is not put into the command.
            ObservableCollection<PGSession> tempSessions = new ObservableCollection<PGSession>();
            PGSession tempSession = aSession.Clone();

            tempSession.PlanGuides.Clear();

            foreach (PlanGuide source in aPlanGuideEnumerable)
            {
                PlanGuide tempPlanGuide = new PlanGuide();
                tempPlanGuide.ID = source.ID;
                tempPlanGuide.Name = source.Name;
                tempPlanGuide.Enable = TPGBoolStatus.False;
                tempSession.PlanGuides.Add(tempPlanGuide);
            }

            tempSessions.Add(tempSession);

            // GetKeysToCheck is given CurrentSession here and the sent clone when the Normal reply
            // releases the key, so the keys match when aSession is the current session.
            AddConcurrent(ManagePlanGuideCommand.EnablePlanGuides, CurrentSession);

            ManagePlanGuideCommandStructure tempCommandStructure = new ManagePlanGuideCommandStructure()
            {
                Command = ManagePlanGuideCommand.EnablePlanGuides,
                CommandData = tempSessions,
                IsDispatcher = true,
                GetXML = GetXMLHandle,
                CommandProgress = FMainService.StatusBarNotificationService.RequestMarqueeProgress(ProgressKey.Parse(aSession.ID)),
                EngineRequest = EngineRequestHandle
            };

            // ExecuteCommand is checked for null; when it is null the command is not sent.
            if (FEngineService.ExecuteCommand != null)
            {
                FEngineService.ExecuteCommand(tempCommandStructure);
            }
        }

        /// <summary>
        /// Disable a plan guide list.
        /// </summary>
        /// <param name="aSession"></param>
        /// <param name="aPlanGuideEnumerable"></param>
        public void DisablePlanGuide(PGSession aSession, IEnumerable<PlanGuide> aPlanGuideEnumerable)
        {
            // Built the same way as EnablePlanGuide: a cloned session with fresh guides carrying
            // only ID, Name and an Enable flag.
            ObservableCollection<PGSession> tempSessions = new ObservableCollection<PGSession>();
            PGSession tempSession = aSession.Clone();

            tempSession.PlanGuides.Clear();

            foreach (PlanGuide source in aPlanGuideEnumerable)
            {
                PlanGuide tempPlanGuide = new PlanGuide();
                tempPlanGuide.ID = source.ID;
                tempPlanGuide.Name = source.Name;
                tempPlanGuide.Enable = TPGBoolStatus.True;
                tempSession.PlanGuides.Add(tempPlanGuide);
            }

            tempSessions.Add(tempSession);

            // As with enabling, the key comes from CurrentSession and is released with the sent
            // clone, so aSession is expected to be the current session.
            AddConcurrent(ManagePlanGuideCommand.DisablePlanGuides, CurrentSession);

            ManagePlanGuideCommandStructure tempCommandStructure = new ManagePlanGuideCommandStructure()
            {
                Command = ManagePlanGuideCommand.DisablePlanGuides,
                CommandData = tempSessions,
                IsDispatcher = true,
                GetXML = GetXMLHandle,
                CommandProgress = FMainService.StatusBarNotificationService.RequestMarqueeProgress(ProgressKey.Parse(aSession.ID)),
                EngineRequest = EngineRequestHandle
            };

            if (FEngineService.ExecuteCommand != null)
            {
                FEngineService.ExecuteCommand(tempCommandStructure);
            }
        }
       
        /// <summary>
        /// Validate a plan guide list.
        /// </summary>
        /// <param name="aSession"></param>
        /// <param name="aPlanGuideEnumerable"></param>
        public void ValidatePlanGuide(PGSession aSession, IEnumerable<PlanGuide> aPlanGuideEnumerable)
        {
            // Same command shape as enable and disable, under CheckPlanGuideValidity, which shares
            // their reply branch.
            ObservableCollection<PGSession> tempSessions = new ObservableCollection<PGSession>();
            PGSession tempSession = aSession.Clone();

            tempSession.PlanGuides.Clear();

            foreach (PlanGuide source in aPlanGuideEnumerable)
            {
                PlanGuide tempPlanGuide = new PlanGuide();
                tempPlanGuide.ID = source.ID;
                tempPlanGuide.Name = source.Name;
                // Only ID and Name are copied; no Enable flag is set for a validity check.
                tempSession.PlanGuides.Add(tempPlanGuide);
            }

            tempSessions.Add(tempSession);

            AddConcurrent(ManagePlanGuideCommand.CheckPlanGuideValidity, CurrentSession);

            ManagePlanGuideCommandStructure tempCommandStructure = new ManagePlanGuideCommandStructure()
            {
                Command = ManagePlanGuideCommand.CheckPlanGuideValidity,
                CommandData = tempSessions,
                IsDispatcher = true,
                GetXML = GetXMLHandle,
                CommandProgress = FMainService.StatusBarNotificationService.RequestMarqueeProgress(ProgressKey.Parse(aSession.ID)),
                EngineRequest = EngineRequestHandle
            };

            if (FEngineService.ExecuteCommand != null)
            {
                FEngineService.ExecuteCommand(tempCommandStructure);
            }
        }

        /// <summary>
        /// Delete a plan guide list.
        /// </summary>
        /// <param name="aSession"></param>
        /// <param name="aPlanGuideEnumerable"></param>
        public void DeletePlanGuide(PGSession aSession, IEnumerable<PlanGuide> aPlanGuideEnumerable)
        {
            ObservableCollection<PGSession> tempSessions = new ObservableCollection<PGSession>();
            PGSession tempSession = aSession.Clone();

            tempSession.PlanGuides.Clear();

            foreach (PlanGuide source in aPlanGuideEnumerable)
            {
                // Unlike enable, disable and validate, each chosen guide goes into the command as
                // a full Clone.
                PlanGuide tempPlanGuide = source.Clone();
                tempSession.PlanGuides.Add(tempPlanGuide); 
            }

            tempSessions.Add(tempSession);

            // The key is taken for CurrentSession; the Normal reply releases it for the sent clone
            // after EndDelete closes the deletion.
            AddConcurrent(ManagePlanGuideCommand.DeletePlanGuides, CurrentSession);

            ManagePlanGuideCommandStructure tempCommandStructure = new ManagePlanGuideCommandStructure()
            {
                Command = ManagePlanGuideCommand.DeletePlanGuides,
                CommandData = tempSessions,
                IsDispatcher = true,
                GetXML = GetXMLHandle,
                CommandProgress = FMainService.StatusBarNotificationService.RequestMarqueeProgress(ProgressKey.Parse(aSession.ID)),
                EngineRequest = EngineRequestHandle
            };

            if (FEngineService.ExecuteCommand != null)
            {
                FEngineService.ExecuteCommand(tempCommandStructure);
            }
        }

        /// <summary>
        /// Refresh all plan guides list.
        /// </summary>
        /// <param name="aSession"></param>
        public void RefreshPlanGuide(PGSession aSession)
        {
            // Sends the session with an empty PlanGuides list; the reply's Start message clears
            // the current session's list, and each Result message adds or merges guides into the
            // stored session.
            ObservableCollection<PGSession> tempSessions = new ObservableCollection<PGSession>();
            PGSession tempSession = aSession.Clone();

            tempSession.PlanGuides.Clear();

            tempSessions.Add(tempSession);

            // A list run that is still in progress is marked out of date, so DoEngineRequestHandle
            // drops its further replies and only releases its busy key. Only the newest run fills
            // the list.
            if (FListPlanGuideCommand != null)
            {
                FListPlanGuideCommand.IsOutOfDate = true;
            }

            // The key is taken for the sent clone, the same object the reply handler later passes
            // to RemoveConcurrent as tempSessions[0].
            AddConcurrent(ManagePlanGuideCommand.ListPlanGuide, tempSession);

            FListPlanGuideCommand = new ManagePlanGuideCommandStructure()
            {
                Command = ManagePlanGuideCommand.ListPlanGuide,
                CommandData = tempSessions,
                IsDispatcher = true,
                GetXML = GetXMLHandle,
                EngineRequest = EngineRequestHandle
            };

            // Adding Identifier to the session ID gives each list run its own progress key, so a
            // new refresh never reuses the progress entry of a superseded one.
            FListPlanGuideCommand.CommandProgress = FMainService.StatusBarNotificationService.RequestMarqueeProgress(ProgressKey.Parse(aSession.ID + FListPlanGuideCommand.Identifier));//listPlanguide need identifier in case of already executed.

            if (FEngineService.ExecuteCommand != null)
            {
                FEngineService.ExecuteCommand(FListPlanGuideCommand);
            }

        }

        /// <summary>
        /// The engine calls this for each reply batch. CheckAccess decides whether the caller is
        /// already on the synchronization service's thread; if not, Invoke runs the handler there,
        /// so every session and collection change in DoEngineRequestHandle happens on that thread.
        /// </summary>
        void EngineRequestHandle(IWPFCommandData<ManagePlanGuideCommand> aCommandData, string[] aReturnMessage, TMessageType aType)
        {
            if (FSynchronizationService.Value.CheckAccess())
            {
                DoEngineRequestHandle(aCommandData, aReturnMessage, aType);
            }
            else
            {
                FSynchronizationService.Value.Invoke(new Action(() => { DoEngineRequestHandle(aCommandData, aReturnMessage, aType); }));
            }
        }

        /// <summary>
        /// Applies one reply batch. Start, Result and Normal messages are handled per command in
        /// the switch below; commands that take a busy key release it on Normal, and
        /// DisconnectFromDatabase releases it on Result.
        /// </summary>
        void DoEngineRequestHandle(IWPFCommandData<ManagePlanGuideCommand> aCommandData, string[] aReturnMessage, TMessageType aType)
        {
            ManagePlanGuideCommandStructure tempCommandStruct = aCommandData as ManagePlanGuideCommandStructure;

            // CommandData is the one-item collection built by the request method, so
            // tempSessions[0] is the session copy that was sent, not the stored session.
            ObservableCollection<PGSession> tempSessions = tempCommandStruct.CommandData as ObservableCollection<PGSession>;

            #region Deal with failure
            // Only RefreshPlanGuide sets IsOutOfDate. Replies for such a superseded list run
            // release its busy key and apply none of their data.
            if (tempCommandStruct.IsOutOfDate)
            {
                RemoveConcurrent(aCommandData.Command, tempSessions[0]);
                return;
            }

            string tempErrorMessage = string.Empty;
            // HasError checks the whole batch; on error no message is applied and the error text
            // is shown in the else branch below.
            if (ManagePlanGuideUtil.HasError(aCommandData.Command, aReturnMessage, out tempErrorMessage) == false)
            {
            #endregion
                // Each message string is handled in turn. A continue in the cases below skips to
                // the next message, not merely out of the switch.
                for (int i = 0; i < aReturnMessage.Length; i++)
                {
                    #region Deal with each return data
                    ObservableCollection<PGSession> tempRetSessions = null;

                    switch (aCommandData.Command)
                    {
                        case ManagePlanGuideCommand.ConnectToDatabase:
                            {
                                #region Commit To Database
                                if (aType == TMessageType.Result)
                                {
                                    // Each Result branch checks tempRetSessions for null after
                                    // reading, and uses only the first parsed session.
                                    ManagePlanGuideXML.Read(aReturnMessage[i], out tempRetSessions);

                                    if (tempRetSessions == null)
                                    {
                                        continue;
                                    }

                                    FPGSessions.Add(tempRetSessions[0]);
                                    // The new session becomes current, which moves the old current
                                    // session into PreviousSession and clears its guides.
                                    CurrentSession = tempRetSessions[0];
                                    aCommandData.SendBackData = tempRetSessions[0];
                                }
                                #endregion
                            }
                            break;
                        case ManagePlanGuideCommand.DeletePlanGuides:
                            {

                                #region Delete  PlanGuides command
                                // Start marks the stored list with BeginDelete; the matching
                                // EndDelete comes with the Normal message. A missing stored
                                // session skips this.
                                if (aType == TMessageType.Start)
                                {
                                    aCommandData.CommandProgress.SendStartProgress(ProgressConstants.GetOperationMessage_Working(aCommandData.Command));

                                    PGSession tempCurrentSession = null;
                                    tempCurrentSession = FPGSessions.SingleOrDefault(tempSessions[0]);

                                    if (tempCurrentSession == null)
                                    {
                                        continue;
                                    }

                                    tempCurrentSession.PlanGuides.BeginDelete();
                                }
                                else if (aType == TMessageType.Result)
                                {
                                    #region Confirm delete plan guides
                                    ManagePlanGuideXML.Read(aReturnMessage[i], out tempRetSessions);

                                    // As in the other Result branches, an unreadable message is
                                    // skipped.
                                    if (tempRetSessions == null)
                                    {
                                        continue;
                                    }

                                    // The reply's session, not the sent copy, is used to find the
                                    // stored session whose guides are removed.
                                    PGSession tempPGSession = FPGSessions.SingleOrDefault(tempRetSessions[0]);
                                    if (tempPGSession == null)
                                    {
                                        continue;
                                    }

                                    ManagePlanGuideUtil.RemovePlanGuides(tempPGSession, tempRetSessions[0]);
                                    #endregion
                                }
                                else if (aType == TMessageType.Normal)
                                {
                                    // Normal completes the delete: the busy key is released first,
                                    // then the deletion is closed, the selection reset, progress
                                    // completed and the total count refreshed.
                                    RemoveConcurrent(aCommandData.Command, tempSessions[0]);
                                    PGSession tempCurrentSession = null;
                                    tempCurrentSession = FPGSessions.SingleOrDefault(tempSessions[0]);

                                    if (tempCurrentSession != null)
                                    {
                                        tempCurrentSession.PlanGuides.EndDelete();
                                        // Null differs from the held collection, so the private
                                        // setter clears the selection indexes and raises a change;
                                        // the collection itself is kept.
                                        SelectedPlanGuides = null;
                                        aCommandData.CommandProgress.SendCompletedProgress(ProgressConstants.GetOperationMessage_Completed(aCommandData.Command, tempCurrentSession));
                                    }

                                    UpdateTotalCountAtStatusBar();
                                }
                                #endregion
                            }
                            break;
                        case ManagePlanGuideCommand.DisconnectFromDatabase:
                            {
                                // Disconnect acts only on Result messages: the session read from
                                // the reply is removed from FPGSessions and its busy key released.
                                if (aType == TMessageType.Result)
                                {
                                    ManagePlanGuideXML.Read(aReturnMessage[i], out tempRetSessions);

                                    if (tempRetSessions == null)
                                    {
                                        continue;
                                    }

                                    FPGSessions.Remove(tempRetSessions[0]);
                                    RemoveConcurrent(aCommandData.Command, tempRetSessions[0]);
                                }
                            }
                            break;
                        case ManagePlanGuideCommand.ListPlanGuide:
                            {
                                #region List PlanGuides from Database
                                if (aType == TMessageType.Start)
                                {
                                    // CurrentSession must be set here. Raising ShowLoading blanks
                                    // the total count until the Normal message clears it.
                                    CurrentSession.PlanGuides.Clear();
                                    ShowLoading = true;
                                    CurrentPlanGuide = null;
                                    // Reset after CurrentPlanGuide, because that assignment would
                                    // otherwise move the old guide into PreviousPlanGuide.
                                    PreviousPlanGuide = null;
                                    aCommandData.CommandProgress.SendStartProgress(ProgressConstants.GetOperationMessage_Working(aCommandData.Command));

                                    UpdateTotalCountAtStatusBar();
                                }
                                else if (aType == TMessageType.Result)
                                {
                                    #region Result datas
                                    ManagePlanGuideXML.Read(aReturnMessage[i], out tempRetSessions);

                                    if (tempRetSessions == null)
                                    {
                                        continue;
                                    }

                                    PGSession tempCurrentSession = null;
                                    // Each Result message is added or merged into the stored
                                    // session together with its message list, so one run can fill
                                    // the list over several messages.
                                    tempCurrentSession = FPGSessions.SingleOrDefault(tempRetSessions[0]);

                                    ManagePlanGuideUtil.AddOrMergePlanGuides(tempCurrentSession, tempRetSessions[0]);

                                    ManagePlanGuideUtil.AddPlanGuidesMessageList(tempCurrentSession, tempRetSessions[0]);
                                    #endregion
                                }
                                else if (aType == TMessageType.Normal)
                                {
                                    #region Complete
                                    // Normal ends the run. The key is released with the sent copy,
                                    // which is the same object AddConcurrent received in
                                    // RefreshPlanGuide.
                                    RemoveConcurrent(aCommandData.Command, tempSessions[0]);

                                    PGSession tempCurrentSession = null;

                                    tempCurrentSession = FPGSessions.SingleOrDefault(tempSessions[0]);
                                    if (tempCurrentSession != null)
                                    {
                                        aCommandData.CommandProgress.SendCompletedProgress(ProgressConstants.GetOperationMessage_Completed(aCommandData.Command, tempCurrentSession));
                                    }

                                    // Cleared before the count update, since
                                    // UpdateTotalCountAtStatusBar shows nothing while loading.
                                    ShowLoading = false;

                                    UpdateTotalCountAtStatusBar();

                                    /*Due to userControl bind only.Every data binding with the same PlanGuideCollection but not different PlanGuide,so to update
                                     * data binding with PlanGuideCollection,so re-assign PlanGuides collection to itself*/
                                    ReassignPlanGuides();
                                    #endregion
                                }
                                #endregion
                            }
                            break;
                        case ManagePlanGuideCommand.MergeSession:
                            {
                                #region Get session's message/status
                                if (aType == TMessageType.Result)
                                {
                                    ManagePlanGuideXML.Read(aReturnMessage[i], out tempRetSessions);

                                    if (tempRetSessions == null)
                                    {
                                        continue;
                                    }

                                    PGSession tempCurrentSession = null;
                                    tempCurrentSession = FPGSessions.SingleOrDefault(tempRetSessions[0]);

                                    // Merge is called without a null check, so the session in each
                                    // MergeSession reply must be found in FPGSessions.
                                    tempCurrentSession.Merge(tempRetSessions[0]);
                                }
                                else if (aType == TMessageType.Normal)
                                {
                                    // ModifySession took this key for CurrentSession; it is
                                    // released here with the sent clone.
                                    RemoveConcurrent(aCommandData.Command, tempSessions[0]);
                                }
                                #endregion
                            }
                            break;
                        case ManagePlanGuideCommand.GetSessionScript:
                            {
                                #region GetPlanGuide DDL
                                if (aType == TMessageType.Result)
                                {
                                    ManagePlanGuideXML.Read(aReturnMessage[i], out tempRetSessions);

                                    // A reply without a PlanGuides list is skipped; otherwise its
                                    // first guide becomes SendBackData, which
                                    // GetPlanGuideScopeObjDDLScript returns to its caller.
                                    if (tempRetSessions == null || tempRetSessions[0].PlanGuides == null)
                                    {
                                        continue;
                                    }

                                    aCommandData.SendBackData = tempRetSessions[0].PlanGuides[0];
                                }
                                #endregion
                            }
                            break;
                        case ManagePlanGuideCommand.EnablePlanGuides:
                        case ManagePlanGuideCommand.DisablePlanGuides:
                        case ManagePlanGuideCommand.CheckPlanGuideValidity:
                        // These four commands share one flow: Start begins progress, each Result
                        // adds or merges guides and their messages into the stored session, and
                        // Normal releases the key and completes progress.
                        case ManagePlanGuideCommand.ExportPlanGuide:
                            {
                                #region Check, Enable, Disable PlanGuide
                                if (aType == TMessageType.Start)
                                {
                                    aCommandData.CommandProgress.SendStartProgress(ProgressConstants.GetOperationMessage_Working(aCommandData.Command));
                                }
                                else if (aType == TMessageType.Result)
                                {
                                    ManagePlanGuideXML.Read(aReturnMessage[i], out tempRetSessions);

                                    if (tempRetSessions == null)
                                    {
                                        continue;
                                    }

                                    PGSession tempCurrentSession = null;
                                    tempCurrentSession = FPGSessions.SingleOrDefault(tempRetSessions[0]);

                                    if (tempCurrentSession != null)
                                    {
                                        ManagePlanGuideUtil.AddOrMergePlanGuides(tempCurrentSession, tempRetSessions[0]);
                                        ManagePlanGuideUtil.AddPlanGuidesMessageList(tempCurrentSession, tempRetSessions[0]);
                                    }
                                }
                                else if (aType == TMessageType.Normal)
                                {
                                    RemoveConcurrent(aCommandData.Command, tempSessions[0]);

                                    PGSession tempCurrentSession = null;

                                    tempCurrentSession = FPGSessions.SingleOrDefault(tempSessions[0]);
                                    if (tempCurrentSession != null)
                                    {
                                        // Completed progress is sent only when a stored session is
                                        // found for the sent copy; the key is released either way.
                                        aCommandData.CommandProgress.SendCompletedProgress(ProgressConstants.GetOperationMessage_Completed(aCommandData.Command, tempCurrentSession));
                                    }
                                }
                                #endregion
                            }
                            break;
                        default:
                            break;
                    }
                    #endregion
                }
            }
            else
            {
                // The shell and message services are looked up in the container only on this error
                // path; the HasError text is shown with the shell view as owner.
                IShellService ShellService = FContainer.GetExportedValue<IShellService>();
                IShowMessageService ShowMessageService = FContainer.GetExportedValue<IShowMessageService>();
                ShowMessageService.ShowError(ShellService.ShellView, tempErrorMessage);
            }
        }

        /// <summary>
        /// Sends the total-count text, or an empty string when no session is current or a list run
        /// is loading.
        /// </summary>
        private void UpdateTotalCountAtStatusBar()
        {
            string tempTotalString = string.Empty;
            if (CurrentSession != null && ShowLoading == false)
            {
                // For example, a current session with 12 guides formats
                // StatusBar_NumberOfTotalPlanGuide with 12.
                tempTotalString = string.Format(rcString.StatusBar_NumberOfTotalPlanGuide, CurrentSession.PlanGuides.Count);
            }

            FStatusBarDataInfo.SendTotalDataInformation(tempTotalString);
        }

        /// <summary>
        /// Requires CurrentSession to be set. Assigning null first makes the second assignment a
        /// change from null back to the same list instance.
        /// </summary>
        private void ReassignPlanGuides()
        {
            CommonObservableCollection<PlanGuide> tempPGList = CurrentSession.PlanGuides;
            CurrentSession.PlanGuides = null;
            CurrentSession.PlanGuides = tempPGList;
        }

        /// <summary>
        /// Export plan guide list.
        /// </summary>
        /// <param name="aSession"></param>
        /// <param name="aPlanGuideEnumerable"></param>
        public void ExportPlanGuide(PGSession aSession, IEnumerable<PlanGuide> aPlanGuideEnumerable)
        {
            ObservableCollection<PGSession> tempSessions = new ObservableCollection<PGSession>();
            PGSession tempSession = aSession;

            tempSession.PlanGuides.Clear();

            // Each chosen guide goes into the command as a full Clone, as in DeletePlanGuide.
            foreach (PlanGuide source in aPlanGuideEnumerable)
            {
                PlanGuide tempPlanGuide = source.Clone();
                tempSession.PlanGuides.Add(tempPlanGuide);
            }

            tempSessions.Add(tempSession);

            // The key is taken for CurrentSession and released by the Normal reply with the sent
            // session.
            AddConcurrent(ManagePlanGuideCommand.ExportPlanGuide, CurrentSession);

            ManagePlanGuideCommandStructure tempCommandStructure = new ManagePlanGuideCommandStructure()
            {
                Command = ManagePlanGuideCommand.ExportPlanGuide,
                CommandData = tempSessions,
                IsDispatcher = true,
                GetXML = GetXMLHandle,
                CommandProgress = FMainService.StatusBarNotificationService.RequestMarqueeProgress(ProgressKey.Parse(aSession.ID)),
                EngineRequest = EngineRequestHandle
            };

            if (FEngineService.ExecuteCommand != null)
            {
                FEngineService.ExecuteCommand(tempCommandStructure);
            }
        }

        /// <summary>
        /// Get plan guide object define ddl script.
        /// </summary>
        /// <param name="aSession"></param>
        /// <param name="aPlanGuide"></param>
        /// <returns></returns>
        public PlanGuide GetPlanGuideScopeObjDDLScript(PGSession aSession, PlanGuide aPlanGuide)
        {
            // Sends one cloned guide in a cloned session and returns the first guide of a
            // GetSessionScript reply handled before ExecuteCommand returns, or null otherwise,
            // including when ExecuteCommand is null.
            ObservableCollection<PGSession> tempSessions = new ObservableCollection<PGSession>();
            PGSession tempSession = aSession.Clone();

            tempSession.PlanGuides.Clear();

            PlanGuide tempPlanGuide = aPlanGuide.Clone();
            tempSession.PlanGuides.Add(tempPlanGuide);

            tempSessions.Add(tempSession);

            // No busy key is taken for script requests, and their reply branch releases none.
            ManagePlanGuideCommandStructure tempCommandStructure = new ManagePlanGuideCommandStructure()
            {
                Command = ManagePlanGuideCommand.GetSessionScript,
                CommandData = tempSessions,
                IsDispatcher = false,
                GetXML = GetXMLHandle,
                EngineRequest = EngineRequestHandle
            };

            if (FEngineService.ExecuteCommand != null)
            {
                FEngineService.ExecuteCommand(tempCommandStructure);
            }

            return tempCommandStructure.SendBackData as PlanGuide;
        }

        /// <summary>
        /// Merge a modified session.
        /// </summary>
        /// <param name="aSession"></param>
        public void ModifySession(PGSession aSession)
        {
            // Sends a clone of the modified session; each Result reply is merged into the stored
            // session with the same identity.
            ObservableCollection<PGSession> tempSessions = new ObservableCollection<PGSession>();

            PGSession tempSession = aSession.Clone();

            tempSessions.Add(tempSession);

            // The key is taken for CurrentSession and released by the Normal reply with the sent
            // clone, so aSession is expected to be the current session.
            AddConcurrent(ManagePlanGuideCommand.MergeSession, CurrentSession);

            ManagePlanGuideCommandStructure tempCommandStructure = new ManagePlanGuideCommandStructure()
            {
                Command = ManagePlanGuideCommand.MergeSession,
                CommandData = tempSessions,
                IsDispatcher = false,
                GetXML = GetXMLHandle,
                EngineRequest = EngineRequestHandle
            };

            FEngineService.ExecuteCommand(tempCommandStructure);
        }

        /// <summary>
        /// Get data xml command handle.
        /// </summary>
        /// <param name="aCommand"></param>
        /// <param name="aCommandData"></param>
        /// <returns></returns>
        private string GetXMLHandle(ManagePlanGuideCommand aCommand, object aCommandData)
        {
            // Called through the GetXML delegate set on every command built here. Session
            // collections are written by ManagePlanGuideXML, and the result is wrapped with the
            // command by AttachtoXMLCommand.
            string tempDataString = string.Empty;
            if (aCommandData is ObservableCollection<PGSession>)
            {
                tempDataString = ManagePlanGuideXML.Write(aCommandData as ObservableCollection<PGSession>);
            }
            else
            {
                // Any other data is sent as its ToString text. aCommandData must not be null,
                // because the is test fails for null and ToString is then called on it.
                tempDataString = aCommandData.ToString();
            }
            return ManagePlanGuideUtil.AttachtoXMLCommand(aCommand, tempDataString);
        }

        /// <summary>
        /// Check if connect profile already exist.
        /// </summary>
        /// <param name="aConnectProfile"></param>
        /// <returns></returns>
        public bool CheckIsSameSessionExist(string aConnectProfile)
        {
            // Uses string == on profiles, an ordinal, case-sensitive comparison. The loop keeps
            // going after a match, and no open sessions gives false.
            bool tempExisted = false;

            if (FPGSessions.Count > 0)
            {
                foreach (PGSession session in FPGSessions)
                {
                    if (session.ConnectionProfile == aConnectProfile)
                    {
                        tempExisted = true;
                    }
                }
            }

            return tempExisted;
        }

        /// <summary>
        /// Keys come from GetKeysToCheck for the command and session, and are registered with the
        /// processing state mapped from the command. The concrete ManagePlanGuideMainService is
        /// resolved from the container on each call.
        /// </summary>
        private void AddConcurrent(ManagePlanGuideCommand aCommand, PGSession aSession)
        {
            List<string> tempKeys = ManagePlanGuideUtil.GetKeysToCheck(aCommand, aSession);
            FContainer.GetExportedValue<ManagePlanGuideMainService>().ConcurrentAdd(tempKeys, ManagePlanGuideUtil.PGCommandToProcessing(aCommand));
        }

        /// <summary>
        /// Rebuilds the keys the same way as AddConcurrent, so only the same command with a session
        /// giving the same keys releases what was taken.
        /// </summary>
        private void RemoveConcurrent(ManagePlanGuideCommand aCommand, PGSession aSession)
        {
            List<string> tempKeys = ManagePlanGuideUtil.GetKeysToCheck(aCommand, aSession);
            FContainer.GetExportedValue<ManagePlanGuideMainService>().ConcurrentRemove(tempKeys, ManagePlanGuideUtil.PGCommandToProcessing(aCommand));
        }

        /// <summary>
        /// Show 'Please wait...' or not.
        /// </summary>
        public bool ShowLoading
        {
            get { return FShowLoading; }
            // Set true on a list Start and false on its Normal; while true,
            // UpdateTotalCountAtStatusBar sends an empty total.
            private set
            {
                if (FShowLoading != value)
                {
                    FShowLoading = value;
                    RaisePropertyChanged(() => ShowLoading);
                }
            }
        }
        #endregion

        #region IDataService Members
        public string FilterString
        {
            get
            {
                return FFilterString;
            }
            set
            {
                // The value is only stored and announced through a property change; nothing else
                // in this class reads it.
                if (FFilterString != value)
                {
                    FFilterString = value;
                    RaisePropertyChanged(() => FilterString);
                }
            }
        }
        #endregion
    }
}
