/*
 * Holds ten integer option settings for a method, serialized under HSMethod's Options element, and
 * each is written even when zero.
 */
namespace HSDataHelper.HSDataModel
{
    using System.Xml.Serialization;

    public class HSOptions
    {
        /// <summary>
        /// Raw codes are kept as ints with no range check, so any integer round-trips unchanged.
        /// </summary>
        [XmlElement("InjectionMode")]
        public int InjectionMode { set; get; }

        [XmlElement("HSMode")]
        public int HSMode { set; get; }

        [XmlElement("VialVentStatus")]
        public int VialVentStatus { set; get; }

        [XmlElement("OutletSplitStatus")]
        public int OutletSplitStatus { set; get; }

        [XmlElement("DryPurgeStatus")]
        public int DryPurgeStatus { set; get; }

        [XmlElement("InternalStandardStatus")]
        public int InternalStandardStatus { set; get; }

        [XmlElement("ShakerStatus")]
        public int ShakerStatus { set; get; }

        [XmlElement("InjectionNumber")]
        public int InjectionNumber { set; get; }

        [XmlElement("HighPressureInjectStatus")]
        public int HighPressureInjectStatus { set; get; }

        /// <summary>
        /// An element with this name also exists in HSSetup as a string; the two are separate
        /// fields.
        /// </summary>
        [XmlElement("EconomyModeStatus")]
        public int EconomyModeStatus { set; get; }
    }
}
