// Stand-in for the suite framework's reader of an engine reply's message type.
using System;
using System.Xml.Linq;
using Torritix.Tuning.Common.Business;

namespace Torritix.Tuning.Common.Applications.Utils
{
    /// <summary>
    /// Reads the phase of an engine reply &lt;Message Type="Start|Result|Normal|Error"&gt;.
    /// </summary>
    public sealed class TXMLMessageType
    {
        private static readonly TXMLMessageType FIntance = new TXMLMessageType();

        private TXMLMessageType()
        {
        }

        /// <summary>
        /// The one instance.
        /// </summary>
        public static TXMLMessageType Intance
        {
            get { return FIntance; }
        }

        /// <summary>
        /// The Type attribute of the reply's root element, as a TMessageType.
        /// </summary>
        public TMessageType getMessageType(string aXML)
        {
            XElement lRoot = XElement.Parse(aXML);
            XAttribute lType = lRoot.Attribute("Type");
            if (lType == null)
            {
                throw new FormatException("The engine reply has no Type attribute: " + aXML);
            }
            return (TMessageType)Enum.Parse(typeof(TMessageType), lType.Value, true);
        }
    }
}
