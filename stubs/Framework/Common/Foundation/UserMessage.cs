// Stand-in for the suite framework's UserMessage: a message a dialog's input check returns to the person.
namespace Torritix.Tuning.Common.Foundation
{
    /// <summary>
    /// A message for the person, with its category.
    /// </summary>
    public class UserMessage
    {
        /// <summary>
        /// What a message is about.
        /// </summary>
        public enum MsgCategory
        {
            File
        }

        #region Fields

        private readonly string FMessage;

        #endregion

        public UserMessage(string aMessage, MsgCategory aCategory)
        {
            FMessage = aMessage;
        }

        public string Message
        {
            get { return FMessage; }
        }
    }
}
