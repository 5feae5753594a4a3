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
        private readonly MsgCategory FCategory;

        #endregion

        public UserMessage(string aMessage, MsgCategory aCategory)
        {
            FMessage = aMessage;
            FCategory = aCategory;
        }

        public string Message
        {
            get { return FMessage; }
        }

        public MsgCategory Category
        {
            get { return FCategory; }
        }

        public override string ToString()
        {
            return FMessage;
        }
    }
}
