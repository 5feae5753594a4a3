using System;
using System.Collections.Generic;
using Torritix.Tuning.Common.Business;
using Torritix.Tuning.Common.Business.StatusBar;

namespace Torritix.Tuning.SQLSvr.Domain.ManagePlanGuide
{
    /// <summary>
    /// Receives the engine's reply messages for a command, all of one phase.
    /// </summary>
    public delegate void EngineRequestHandler(IWPFCommandData<ManagePlanGuideCommand> aCommandData, string[] aReturnMessage, TMessageType aType);

    /// <summary>
    /// A command for the engine controller: what to run, its data, how to turn it into XML and
    /// whom to hand the replies to.
    /// </summary>
    public class ManagePlanGuideCommandStructure : IWPFCommandData<ManagePlanGuideCommand>
    {
        #region Private Member
        private readonly string FIdentifier = Guid.NewGuid().ToString();
        #endregion

        #region IWPFCommandData Members
        public ManagePlanGuideCommand Command { get; set; }

        /// <summary>
        /// Usually an ObservableCollection of PGSession, the sessions the command works on.
        /// </summary>
        public object CommandData { get; set; }

        /// <summary>
        /// What the reply handler hands back to a synchronous caller.
        /// </summary>
        public object SendBackData { get; set; }

        public IProgressNotification CommandProgress { get; set; }
        #endregion

        #region Properties
        /// <summary>
        /// True: queued and run later (the replies arrive afterwards); false: run at once.
        /// </summary>
        public bool IsDispatcher { get; set; }

        /// <summary>
        /// Builds the command XML from the command and its data when the command runs.
        /// </summary>
        public Func<ManagePlanGuideCommand, object, string> GetXML { get; set; }

        public EngineRequestHandler EngineRequest { get; set; }

        /// <summary>
        /// Set when a newer command replaces this one; its replies are then dropped.
        /// </summary>
        public bool IsOutOfDate { get; set; }

        /// <summary>
        /// Unique per instance (a new Guid's text).
        /// </summary>
        public string Identifier
        {
            get { return FIdentifier; }
        }

        /// <summary>
        /// The connections the dispatcher queues the command for; null means one empty entry.
        /// </summary>
        public List<string> Connections { get; set; }
        #endregion
    }
}
