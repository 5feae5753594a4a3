// Stand-in for the suite framework's engine command types: the message phases an engine reply
// carries and the command data a module hands to its engine controller.
using Torritix.Tuning.Common.Business.StatusBar;

namespace Torritix.Tuning.Common.Business
{
    /// <summary>
    /// The phase of an engine reply. The second names are the same phases under the names some
    /// callers use.
    /// </summary>
    public enum TMessageType
    {
        Start = 0,
        Result = 1,
        Normal = 2,
        Error = 3,

        Prompt = Start,
        mtStart = Start,
        Return = Result,
        mtResult = Result,
        EngineNotify = Normal,
        mtFinish = Normal
    }

    /// <summary>
    /// A command sent to an engine, with its data, its progress channel and the data handed back
    /// to a synchronous caller.
    /// </summary>
    public interface IWPFCommandData<TCommand>
    {
        TCommand Command { get; set; }

        object SendBackData { get; set; }

        IProgressNotification CommandProgress { get; set; }
    }
}

namespace Torritix.Tuning.Common.Business.StatusBar
{
    /// <summary>
    /// One progress entry on the status bar.
    /// </summary>
    public interface IProgressNotification
    {
        void SendStartProgress(string aMessage);

        void SendCompletedProgress(string aMessage);
    }
}
