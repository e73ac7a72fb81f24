/*
 * Defines three method sections: the vial range, the temperature set, and the timing set, which
 * also owns the list of event relays. They are plain XmlSerializer types with no validation, so
 * values round-trip unchanged.
 */
namespace HSDataHelper.HSDataModel
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    public class HSRunVial
    {
        /// <summary>
        /// Nothing requires FirstVial to be at most LastVial, so a range such as 10 to 3 is stored
        /// as given.
        /// </summary>
        [XmlElement("FirstVial")]
        public int FirstVial { set; get; }

        [XmlElement("LastVial")]
        public int LastVial { set; get; }
    }

    public class HSTemperatures
    {
        [XmlElement("Needle")]
        public int Needle { set; get; }

        [XmlElement("VialOven")]
        public int VialOven { set; get; }

        [XmlElement("TransferLine")]
        public int TransferLine { set; get; }

        [XmlElement("TrapLo")]
        public int TrapLo { set; get; }

        [XmlElement("TrapHi")]
        public int TrapHi { set; get; }

        /// <summary>
        /// This is the only string in the temperature set, so a null value drops its element from
        /// the output.
        /// </summary>
        [XmlElement("TrackOvenStatus")]
        public string TrackOvenStatus { set; get; }
    }

    public class HSTimes
    {
        public HSTimes()
        {
            // Starting with an empty list makes a new HSTimes write an empty EventRelays element
            // rather than none, and lets callers add relays without a null check.
            this.EventRelays = new List<EventRelay>();
        }

        [XmlElement("GCCycle")]
        public float GCCycle { set; get; }

        [XmlElement("Desorb")]
        public float Desorb { set; get; }

        [XmlElement("DryPurge")]
        public float DryPurge { set; get; }

        [XmlElement("TrapHold")]
        public float TrapHold { set; get; }

        [XmlElement("InjectVolume")]
        public float InjectVolume { set; get; }

        [XmlElement("Pressurize")]
        public float Pressurize { set; get; }

        [XmlElement("Thermostat")]
        public float Thermostat { set; get; }

        [XmlElement("Withdraw")]
        public float Withdraw { set; get; }

        [XmlElement("Decay")]
        public float Decay { set; get; }

        [XmlElement("Inject")]
        public float Inject { set; get; }

        [XmlElement("NumberOfCycle")]
        public int NumberOfCycle { set; get; }

        [XmlElement("TrapPressurize")]
        public float TrapPressurize { set; get; }

        /// <summary>
        /// The list is written as an EventRelays wrapper with one EventRelay child per entry, so
        /// two entries give two children.
        /// </summary>
        [XmlArray("EventRelays"), XmlArrayItem("EventRelay")]
        public List<EventRelay> EventRelays { set; get; }
    }
}
