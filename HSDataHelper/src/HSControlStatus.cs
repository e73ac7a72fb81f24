/*
 * Groups eight integer control values, one per method section, which HSMethod serializes under its
 * ControlStatus element.
 */
namespace HSDataHelper
{
    using System.Xml.Serialization;

    public class HSControlStatus
    {
        /// <summary>
        /// Ints are always written, even when zero, and an element that is empty or not a whole
        /// number makes deserialization fail.
        /// </summary>
        [XmlElement("VialsCtrl")]
        public int VialsCtrl { set; get; }

        [XmlElement("TemperaturesCtrl")]
        public int TemperaturesCtrl { set; get; }

        [XmlElement("TimesCtrl")]
        public int TimesCtrl { set; get; }

        [XmlElement("OptionsCtrl")]
        public int OptionsCtrl { set; get; }

        [XmlElement("PneumaticsCtrl")]
        public int PneumaticsCtrl { set; get; }

        [XmlElement("AccessoriesCtrl")]
        public int AccessoriesCtrl { set; get; }

        [XmlElement("ConfigCtrl")]
        public int ConfigCtrl { set; get; }

        [XmlElement("SetupCtrl")]
        public int SetupCtrl { set; get; }
    }
}
