/*
 * Connects a plan guide engine to the tuning framework's engine controller and moves command
 * messages between the UI and that engine. TManagePlanGuideEng is a container part whose only job
 * is to point its COM wrapper base at the engine library. ManagePlanGuideEngineController creates
 * that part on request, runs listed commands synchronously through ExecuteInEngine, and sends
 * every command it is handed in ProcessUIRequest_Dispatcher to the dispatcher. Each XML message
 * the engine returns, by either route, has its type parsed and is passed back through the command
 * structure's EngineRequest. Dispose hands the engine export back to the container before the base
 * class disposes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;

using Torritix.Tuning.Common.Applications;
using Torritix.Tuning.Common.Applications.Controllers;
using Torritix.Tuning.Common.Applications.Utils;
using Torritix.Tuning.Common.Business;
using Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide;
using Torritix.Tuning.SQLSvr.Business.Common;

namespace Torritix.Tuning.SQLSvr.Applications.ManagePlanGuide.Controllers
{
    /// <summary>
    /// NonShared means each request to the container builds a separate engine wrapper instead of
    /// reusing one.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    class TManagePlanGuideEng : TWpfSQLTuningBaseCOMWrapper
    {
        [ImportingConstructor]
        public TManagePlanGuideEng(CompositionContainer aContainer)
            : base(aContainer)
        {
            // The base wrapper loads the engine from this path, which is relative to the current
            // directory.
            FPathedEngine = ".\\" + "QTPGLib" + ".dll";
        }
    }

    /// <summary>
    /// Also NonShared, so each owner that asks the container for this controller gets its own
    /// instance and, through ProcessCreateActualCOM, its own engine.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    class ManagePlanGuideEngineController : EngineController
    {
        /// <summary>
        /// The engine.
        /// </summary>
        private Lazy<TManagePlanGuideEng> FManagePGEng = null;

        /// <summary>
        /// The base receives the message location plus fixed numeric settings; the constructor does
        /// no other setup.
        /// </summary>
        [ImportingConstructor]
        public ManagePlanGuideEngineController(CompositionContainer aContainer)
            : base(aContainer, TMessageLocation.TSQLTuningBaseCOMWrapper, 3, new int[] { 1, 1, 1 })
        {
            // Nothing
        }

        #region UI Request
        /// <summary>
        /// The engine export is released before base disposal so the container can dispose the
        /// wrapper it built.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (FManagePGEng != null)
            {
                CompositionContainer.ReleaseExport(FManagePGEng);
            }
            // Clearing the field means a second Dispose call skips the release step.
            FManagePGEng = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// The Lazy is stored so that Dispose can later hand the same export back to the container;
        /// reading Value here is what actually builds the wrapper.
        /// </summary>
        public override TSQLTuningBaseCOMWrapper[] ProcessCreateActualCOM()
        {
            FManagePGEng = CompositionContainer.GetExport<TManagePlanGuideEng>();
            return new TSQLTuningBaseCOMWrapper[] { FManagePGEng.Value };
        }

        /// <summary>
        /// Only ManagePlanGuideCommandStructure commands and the OpenInManagePlanGuide workflow
        /// command do work here; any other object returns null.
        /// </summary>
        public override object ProcessUIRequest(object aCommand, object aMessage)
        {
            object ReturnUIData = null;
            if (aCommand is ManagePlanGuideCommandStructure)
            {
                ManagePlanGuideCommandStructure YourCommandStructure = aCommand as ManagePlanGuideCommandStructure;
                List<string> MsgRtn = null;
                int i = 0;
                TMessageType TypeMsgRtn;

                // The create and replace commands and the data service's synchronous commands are
                // handled here; any other command falls through and returns null.
                switch (YourCommandStructure.Command)
                {
                    // These eight commands share one path: the engine runs synchronously and all
                    // of its replies are handled before this method returns.
                    case ManagePlanGuideCommand.ReplacePlanGuideNoIntrusive:
                    case ManagePlanGuideCommand.CreatePlanGuideSQL:
                    case ManagePlanGuideCommand.ReplacePlanGuide:
                    case ManagePlanGuideCommand.CreatePlanGuide:
                    case ManagePlanGuideCommand.ConnectToDatabase:
                    case ManagePlanGuideCommand.DisconnectFromDatabase:
                    case ManagePlanGuideCommand.MergeSession:
                    case ManagePlanGuideCommand.GetSessionScript:
                        // The XML sent to the engine is built from the command and its data, the
                        // same way ProcessGetXML builds it.
                        MsgRtn = ExecuteInEngine(
                           YourCommandStructure,
                            YourCommandStructure.CommandData,
                            YourCommandStructure.GetXML(YourCommandStructure.Command, YourCommandStructure.CommandData)
                            );

                        // Replies are passed back one at a time in engine order, each in a
                        // one-element array with its own parsed type; two returned messages lead
                        // to two EngineRequest calls.
                        for (i = 0; i < MsgRtn.Count; i++)
                        {
                            TypeMsgRtn = TXMLMessageType.Intance.getMessageType(MsgRtn[i]);
                            YourCommandStructure.EngineRequest(YourCommandStructure, new string[] { MsgRtn[i] }, TypeMsgRtn);
                        }

                        // The UI gets whatever the command structure holds in SendBackData once
                        // all replies have gone through EngineRequest.
                        ReturnUIData = YourCommandStructure.SendBackData;
                        break;
                }
            }
            else if (aCommand is WorkflowControllerCommandType)
            {
                WorkflowControllerCommandType WorkflowCommand = (WorkflowControllerCommandType)aCommand;
                switch (WorkflowCommand)
                {
                    case WorkflowControllerCommandType.OpenInManagePlanGuide:
                        // aMessage is cast straight to string and used as the XML, so callers must
                        // pass a string; the engine's replies are ignored and the method returns
                        // null.
                        ExecuteInEngine(WorkflowCommand, aMessage, (string)aMessage);
                        break;
                }
            }

            return ReturnUIData;
        }


        /// <summary>
        /// Each command structure, whatever its Command value, is queued on the dispatcher, and the
        /// method returns null, so results come back later through ProcessEngineRequest.
        /// </summary>
        public override object ProcessUIRequest_Dispatcher(object aCommand, object aMessage)
        {
            if (aCommand is ManagePlanGuideCommandStructure)
            {
                ManagePlanGuideCommandStructure YourCommandStructure = aCommand as ManagePlanGuideCommandStructure;

                switch (YourCommandStructure.Command)
                {
                    default:
                        // With null Connections a one-element array is passed, so the dispatcher
                        // always receives at least one connection entry; the command and message
                        // each go in one-element arrays.
                        ExecuteInDispatcher(
                            YourCommandStructure.Connections != null ? YourCommandStructure.Connections.ToArray() : new string[] { string.Empty },
                            new object[] { aCommand },
                            new object[] { aMessage },
                            true
                        );
                        break;
                }
            }

            return null;
        }

        /// <summary>
        /// Eight commands each map to one private handler; other commands, and any object that is
        /// not a command structure, do nothing.
        /// </summary>
        public override void ProcessUsageStatisticsCollection(object aCommand, object aMessage)
        {
            if (aCommand is ManagePlanGuideCommandStructure)
            {
                ManagePlanGuideCommandStructure YourCommandStructure = aCommand as ManagePlanGuideCommandStructure;

                switch (YourCommandStructure.Command)
                {
                    case ManagePlanGuideCommand.MigratePlanGuide:
                        UsageStatistics_ManagePlanGuide_MigratePlanGuide();
                        break;

                    case ManagePlanGuideCommand.ImportPlanGuide:
                        UsageStatistics_ManagePlanGuide_ImportPlanGuide();
                        break;
                    case ManagePlanGuideCommand.ExportPlanGuide:
                        UsageStatistics_ManagePlanGuide_ExportPlanGuide();
                        break;
                    case ManagePlanGuideCommand.ListPlanGuide:
                        UsageStatistics_ManagePlanGuide_ListPlanGuide();
                        break;
                    case ManagePlanGuideCommand.ValidatePlanGuide:
                        UsageStatistics_ManagePlanGuide_ValidatePlanGuide();
                        break;
                    case ManagePlanGuideCommand.DisablePlanGuide:
                        UsageStatistics_ManagePlanGuide_DisablePlanGuide();
                        break;
                    case ManagePlanGuideCommand.EnablePlanGuide:
                        UsageStatistics_ManagePlanGuide_EnablePlanGuide();
                        break;
                    case ManagePlanGuideCommand.DeletePlanGuide:
                        UsageStatistics_ManagePlanGuide_DeletePlanGuide();
                        break;
                }
            }
        }

        private void UsageStatistics_ManagePlanGuide_MigratePlanGuide()
        {
        }

        private void UsageStatistics_ManagePlanGuide_ImportPlanGuide()
        {
        }

        private void UsageStatistics_ManagePlanGuide_ExportPlanGuide()
        {
        }

        private void UsageStatistics_ManagePlanGuide_ListPlanGuide()
        {

        }

        private void UsageStatistics_ManagePlanGuide_ValidatePlanGuide()
        {
        }

        private void UsageStatistics_ManagePlanGuide_DisablePlanGuide()
        {
        }

        private void UsageStatistics_ManagePlanGuide_EnablePlanGuide()
        {
        }

        private void UsageStatistics_ManagePlanGuide_DeletePlanGuide()
        {
        }
        #endregion

        #region Process Engine Request.
        /// <summary>
        /// Replies that arrive through the engine callback are handled like the synchronous ones:
        /// the type is parsed, then the single message is passed to EngineRequest. The return value
        /// is an empty string in every case.
        /// </summary>
        public override string ProcessEngineRequest(object aCommand, object aMessageSend, string aMessageReturn)
        {
            if (aCommand is ManagePlanGuideCommandStructure)
            {
                ManagePlanGuideCommandStructure YourCommandStructure = aCommand as ManagePlanGuideCommandStructure;
                TMessageType TypeMsgRtn = TXMLMessageType.Intance.getMessageType(aMessageReturn);
                YourCommandStructure.EngineRequest(YourCommandStructure, new string[] { aMessageReturn }, TypeMsgRtn);
            }

            return "";
        }


        /// <summary>
        /// The XML depends only on the command and its CommandData; aMessage and aGetXMLType are
        /// not used, and an object that is not a command structure yields an empty string.
        /// </summary>
        public override string ProcessGetXML(object aCommand, object aMessage, TGetXMLType aGetXMLType)
        {
            if (aCommand is ManagePlanGuideCommandStructure)
            {
                ManagePlanGuideCommandStructure YourCommandStructure = aCommand as ManagePlanGuideCommandStructure;
                return YourCommandStructure.GetXML(YourCommandStructure.Command, YourCommandStructure.CommandData);
            }

            return string.Empty;
        }
        #endregion

        #region Process Dispatcher Request
        /// <summary>
        /// Process abort request
        /// </summary>
        /// <param name="aCommand">Your defined command</param>
        /// <param name="aMessage">The message</param>
        /// <param name="aDispatcherList">List COM object execution.</param>
        public override void ProcessAbortRequest(object aCommand, object aMessage, object aDispatcherList)
        {
        }

        /// <summary>
        /// Process pause request
        /// </summary>
        /// <param name="aCommand">Your defined command</param>
        /// <param name="aMessage">The message</param>
        /// <param name="aDispatcherList">List COM object execution.</param>
        public override void ProcessPauseRequest(object aCommand, object aMessage, object aDispatcherList)
        {
        }

        /// <summary>
        /// Process abort then deque/close the engine
        /// </summary>
        /// <param name="aDispatcherList">List COM object execution.</param>
        public override void ProcessAbortHandle(object aDispatcherList)
        {
        }

        /// <summary>
        /// get work item queue number. If 0 controller will acquire engine for an engine call.
        /// </summary>
        /// <param name="aCommand">Your defined command</param>
        /// <param name="aContext">Dispatcher context</param>
        /// <returns>number of queue.</returns>
        public override int ProcessGetDispatcherQueue(object aCommand, object aContext)
        {
            // Every command gets queue 0, whatever its type or the context.
            return 0;
        }

        public override int ProcessGetEngineQueue(object aCommand,
                            TSQLTuningBaseCOMWrapper[] aEngineList)
        {
            // Every command gets engine queue 0, whatever engines are in the list.
            return 0;
        }
        #endregion

        #region Pre Processing
        /// <summary>
        /// Get the information of preprocessing command and message request.
        /// </summary>
        /// <param name="aCommand">Your defined command</param>
        /// <param name="aMessage">The message</param>
        /// <param name="aPreCommand">pre-processing command. If null, the controller will reather it's is normal command.</param>
        /// <param name="aPreMessage">pre-processing message. If null, the controller will reather it's is normal message.</param>
        public override void ProcessGetPreProcInfo(object aCommand, object aMessage,
                        out object aPreCommand, out object aPreMessage)
        {
            // Both outputs are set to null for every command, so no command gets a pre-processing
            // step.
            aPreCommand = null; aPreMessage = null;
            return;
        }

        /// <summary>
        /// get the information for dispatcher can proceed
        /// </summary>
        /// <param name="aCommand">Your defined command</param>
        /// <param name="aMessage">The message</param>
        /// <param name="aMsgRtn">List message return.</param>
        public override void ProcessHandlePrePrcess(object aCommand, object aMessage, object aMsgRtn)
        {
        }

        #endregion

        public override void ProcessOnCompleteHandle(ref object aCommand, ref object aMessage,
                               string aXMLReturn,
                               TActionInDispatcher DispatcherAction)
        {
            // Nulling both ref arguments clears the caller's references to the finished command
            // and its message.
            aCommand = null; aMessage = null;
        }
        public override void ProcessOnProgressHandle(object aCommand, object aMessage,
                               string aXMLReturn,
                               TActionInDispatcher DispatcherAction)
        {
            // Nothing
        }
    }
}
