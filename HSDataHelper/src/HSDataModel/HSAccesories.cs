/*
 * Carries six integer accessory statuses; HSMethod and HSConfigurationReport each hold one under
 * an element named Accessories.
 */
namespace HSDataHelper.HSDataModel
{
    using System.Xml.Serialization;

    public class HSAccesories
    {
        [XmlElement("TrapStatus")]
        public int TrapStatus { set; get; }

        [XmlElement("PPCStatus")]
        public int PPCStatus { set; get; }

        [XmlElement("ShakerStatus")]
        public int ShakerStatus { set; get; }

        [XmlElement("InternalStdStatus")]
        public int InternalStdStatus { set; get; }

        /// <summary>
        /// The element name keeps its underscore, so any XML that is read must match it exactly.
        /// </summary>
        [XmlElement("EventRelays_BCDStatus")]
        public int EventRelays_BCDStatus { set; get; }

        [XmlElement("VialPressSensorStatus")]
        public int VialPressSensorStatus { set; get; }
    }
}
