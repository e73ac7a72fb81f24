/*
 * Holds setup values in which the status flags and wake-up time are strings while the durations
 * and wake-up day are ints.
 */
namespace HSDataHelper.HSDataModel
{
    using System.Xml.Serialization;

    public class HSSetup
    {
        [XmlElement("StopOnVialErrorStatus")]
        public string StopOnVialErrorStatus { set; get; }

        [XmlElement("Alarm")]
        public string Alarm { set; get; }

        [XmlElement("PriorityVials")]
        public string PriorityVials { set; get; }

        /// <summary>
        /// This is kept as text, unlike the int element of the same name in HSOptions, so no
        /// numeric parsing happens on read.
        /// </summary>
        [XmlElement("EconomyModeStatus")]
        public string EconomyModeStatus { set; get; }

        [XmlElement("ActiveDuration")]
        public int ActiveDuration { set; get; }

        [XmlElement("IdleTime")]
        public int IdleTime { set; get; }

        [XmlElement("WakeUpDay")]
        public int WakeUpDay { set; get; }

        [XmlElement("VentTime")]
        public int VentTime { set; get; }

        [XmlElement("WakeUpTime")]
        public string WakeUpTime { set; get; }
    }
}
