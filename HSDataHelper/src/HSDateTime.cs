/*
 * Holds the date and instrument time as unparsed strings under HSMethod's DateTime element.
 */
namespace HSDataHelper
{
    using System.Xml.Serialization;

    public class HSDateTime
    {
        [XmlElement("Date")]
        public string Date { set; get; }

        [XmlElement("InstrTime")]
        public string InstrTime { set; get; }

    }
}
