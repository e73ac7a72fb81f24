/*
 * Holds the instrument name, serial number and firmware version as plain strings, and null ones
 * are omitted when serialized.
 */
namespace HSDataHelper.HSDataModel
{
    using System.Xml.Serialization;

    public class HSInstrumentInfo
    {
        [XmlElement("Name")]
        public string Name { set; get; }

        [XmlElement("SerialNo")]
        public string SerialNo { set; get; }

        [XmlElement("FirmwareVersion")]
        public string FirmwareVersion { set; get; }
    }
}
