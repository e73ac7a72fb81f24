/*
 * Defines a report document rooted at TMXReport that carries version, serial number, log and error
 * text as strings, and null strings are simply omitted.
 */
namespace HSDataHelper.HSDataModel
{
    using System.Xml.Serialization;

    [XmlRoot("TMXReport", IsNullable = false)]
    public class HSPostRunReport
    {
        [XmlElement("ICSVersion")]
        public string ICSVersion { set; get; }

        [XmlElement("FirmwareVersion")]
        public string FirmwareVersion { set; get; }

        [XmlElement("SerialNumber")]
        public string SerialNumber { set; get; }

        [XmlElement("Log")]
        public string Log { set; get; }

        [XmlElement("Error")]
        public string Error { set; get; }
    }
}
