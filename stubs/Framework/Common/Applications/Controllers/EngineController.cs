// Stand-in for the suite framework's EngineController: the base of a module's engine controller. It
// runs command XML through the module's engines at once (ExecuteInEngine) or as queued work
// (ExecuteInDispatcher). Queued work runs only when the host calls RunQueuedWork, so "work still
// running" is a state that can be seen, with no threads and no timing.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using Torritix.Tuning.Common.Business;

namespace Torritix.Tuning.Common.Applications.Controllers
{
    /// <summary>
    /// Where an engine controller's engine messages come from.
    /// </summary>
    public enum TMessageLocation
    {
        TSQLTuningBaseCOMWrapper
    }

    /// <summary>
    /// What ProcessGetXML is asked for.
    /// </summary>
    public enum TGetXMLType
    {
        /// <summary>The command's own XML.</summary>
        Command
    }

    /// <summary>
    /// What happened to a queued work item when ProcessOnCompleteHandle is called.
    /// </summary>
    public enum TActionInDispatcher
    {
        Completed
    }

    /// <summary>
    /// Base of engine controllers.
    /// </summary>
    public abstract class EngineController : IDisposable
    {
        #region Nested types

        /// <summary>
        /// One queued command for one connection.
        /// </summary>
        private sealed class TWorkItem
        {
            public EngineController Owner;
            public object Command;
            public object Message;
        }

        #endregion

        #region Fields

        private static readonly object FQueueLock = new object();
        private static readonly List<TWorkItem> FQueue = new List<TWorkItem>();

        private readonly CompositionContainer FCompositionContainer;
        private bool FDisposed;

        #endregion

        #region Ctor

        /// <summary>
        /// aQueueCount dispatcher queues with aEnginesPerQueue[i] engines each; the array must
        /// have aQueueCount entries. The stand-in runs all queued work in one queue, in order.
        /// </summary>
        protected EngineController(CompositionContainer aContainer, TMessageLocation aMessageLocation, int aQueueCount, int[] aEnginesPerQueue)
        {
            if (aEnginesPerQueue == null || aEnginesPerQueue.Length != aQueueCount)
            {
                throw new ArgumentException("One entry per dispatcher queue is needed.", "aEnginesPerQueue");
            }
            FCompositionContainer = aContainer;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The container the controller takes its engine wrappers from.
        /// </summary>
        protected CompositionContainer CompositionContainer
        {
            get { return FCompositionContainer; }
        }

        /// <summary>
        /// True while queued work waits for RunQueuedWork.
        /// </summary>
        public static bool HasQueuedWork
        {
            get
            {
                lock (FQueueLock)
                {
                    return FQueue.Count > 0;
                }
            }
        }

        #endregion

        #region Queue

        /// <summary>
        /// Runs every queued work item, oldest first, also those queued while it runs; returns how
        /// many ran. A work item that throws stops the run (the rest stay queued).
        /// </summary>
        public static int RunQueuedWork()
        {
            int lCount = 0;
            TWorkItem lItem;
            while ((lItem = Dequeue()) != null)
            {
                lCount++;
                lItem.Owner.RunWorkItem(lItem);
            }
            return lCount;
        }

        private static TWorkItem Dequeue()
        {
            lock (FQueueLock)
            {
                if (FQueue.Count == 0)
                {
                    return null;
                }
                TWorkItem lItem = FQueue[0];
                FQueue.RemoveAt(0);
                return lItem;
            }
        }

        /// <summary>
        /// Queues one work item per connection (command and message i for connection i, the last
        /// ones for further connections). When it runs: ProcessGetXML, the engine,
        /// ProcessEngineRequest for each reply, ProcessOnCompleteHandle.
        /// </summary>
        protected void ExecuteInDispatcher(string[] aConnections, object[] aCommands, object[] aMessages, bool aUsePreProcessing)
        {
            if (FDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
            if (aConnections == null || aConnections.Length == 0 || aCommands == null || aCommands.Length == 0)
            {
                throw new ArgumentException("Queued work needs a connection and a command.");
            }

            lock (FQueueLock)
            {
                for (int i = 0; i < aConnections.Length; i++)
                {
                    TWorkItem lItem = new TWorkItem();
                    lItem.Owner = this;
                    lItem.Command = aCommands[Math.Min(i, aCommands.Length - 1)];
                    lItem.Message = aMessages == null || aMessages.Length == 0 ? null : aMessages[Math.Min(i, aMessages.Length - 1)];
                    FQueue.Add(lItem);
                }
            }
        }

        private void RunWorkItem(TWorkItem aItem)
        {
            object lCommand = aItem.Command;
            object lMessage = aItem.Message;
            List<string> lReplies = ExecuteInEngine(lCommand, lMessage, ProcessGetXML(lCommand, lMessage, TGetXMLType.Command));
            foreach (string lReply in lReplies)
            {
                ProcessEngineRequest(lCommand, lMessage, lReply);
            }

            string lLastReply = lReplies.Count > 0 ? lReplies[lReplies.Count - 1] : string.Empty;
            ProcessOnCompleteHandle(ref lCommand, ref lMessage, lLastReply, TActionInDispatcher.Completed);
        }

        #endregion

        #region Engine

        /// <summary>
        /// Runs aXML through the engine ProcessGetEngineQueue picks from ProcessCreateActualCOM()
        /// and returns its reply messages.
        /// </summary>
        protected List<string> ExecuteInEngine(object aCommand, object aMessage, string aXML)
        {
            if (FDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
            TSQLTuningBaseCOMWrapper[] lEngines = ProcessCreateActualCOM();
            if (lEngines == null || lEngines.Length == 0)
            {
                throw new InvalidOperationException("The engine controller created no engine.");
            }
            int lIndex = ProcessGetEngineQueue(aCommand, lEngines);
            if (lIndex < 0 || lIndex >= lEngines.Length)
            {
                throw new InvalidOperationException("No engine at index " + lIndex + ".");
            }
            List<string> lReplies = lEngines[lIndex].Execute(aXML) ?? new List<string>();
            ProcessUsageStatisticsCollection(aCommand, aMessage);
            return lReplies;
        }

        #endregion

        #region Members the module implements

        /// <summary>Creates the engines commands run through.</summary>
        public abstract TSQLTuningBaseCOMWrapper[] ProcessCreateActualCOM();

        /// <summary>Handles a synchronous request from the UI.</summary>
        public abstract object ProcessUIRequest(object aCommand, object aMessage);

        /// <summary>Handles a request from the UI by queuing work (ExecuteInDispatcher).</summary>
        public abstract object ProcessUIRequest_Dispatcher(object aCommand, object aMessage);

        /// <summary>Called after each command ran in an engine.</summary>
        public abstract void ProcessUsageStatisticsCollection(object aCommand, object aMessage);

        /// <summary>Called with each reply of queued work; returns the answer for the engine.</summary>
        public abstract string ProcessEngineRequest(object aCommand, object aMessageSend, string aMessageReturn);

        /// <summary>Returns the XML queued work sends to the engine.</summary>
        public abstract string ProcessGetXML(object aCommand, object aMessage, TGetXMLType aGetXMLType);

        /// <summary>Asks to abort queued work.</summary>
        public abstract void ProcessAbortRequest(object aCommand, object aMessage, object aDispatcherList);

        /// <summary>Asks to pause queued work.</summary>
        public abstract void ProcessPauseRequest(object aCommand, object aMessage, object aDispatcherList);

        /// <summary>Handles aborted queued work.</summary>
        public abstract void ProcessAbortHandle(object aDispatcherList);

        /// <summary>The dispatcher queue a command goes to.</summary>
        public abstract int ProcessGetDispatcherQueue(object aCommand, object aContext);

        /// <summary>The index, in aEngineList, of the engine a command runs in.</summary>
        public abstract int ProcessGetEngineQueue(object aCommand, TSQLTuningBaseCOMWrapper[] aEngineList);

        /// <summary>The pre-processing step of queued work; both null: none.</summary>
        public abstract void ProcessGetPreProcInfo(object aCommand, object aMessage, out object aPreCommand, out object aPreMessage);

        /// <summary>Called with the replies of the pre-processing step.</summary>
        public abstract void ProcessHandlePrePrcess(object aCommand, object aMessage, object aMsgRtn);

        /// <summary>Called when queued work finished, with its last reply.</summary>
        public abstract void ProcessOnCompleteHandle(ref object aCommand, ref object aMessage, string aXMLReturn, TActionInDispatcher DispatcherAction);

        /// <summary>Called with progress of queued work.</summary>
        public abstract void ProcessOnProgressHandle(object aCommand, object aMessage, string aXMLReturn, TActionInDispatcher DispatcherAction);

        #endregion

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Drops this controller's queued work; the controller takes no work afterwards.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            FDisposed = true;
            lock (FQueueLock)
            {
                FQueue.RemoveAll(i => i.Owner == this);
            }
        }

        #endregion
    }
}
