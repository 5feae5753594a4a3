// Stand-in for the suite framework's engine wrapper base: what an engine controller sends command XML
// through.
using System.Collections.Generic;

namespace Torritix.Tuning.Common.Business
{
    /// <summary>
    /// An engine: takes a command XML, answers with reply messages.
    /// </summary>
    public abstract class TSQLTuningBaseCOMWrapper
    {
        /// <summary>
        /// Runs aCommandXML in the engine and returns its reply messages, in order.
        /// </summary>
        public abstract List<string> Execute(string aCommandXML);
    }
}
