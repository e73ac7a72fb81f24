/*
 * Describes a full method document rooted at HSMethod, composed of vial range, temperatures,
 * times, options, pneumatics, configuration, instrument info, setup, accessories, date-time and
 * control status. The constructor fills every section, so a fresh instance serializes complete.
 * When XML is read, any section missing from it keeps these defaults.
 */
namespace HSDataHelper.HSDataModel
{
    using System;
    using System.Xml.Serialization;
   
    [XmlRoot("HSMethod", IsNullable = false)]
    public class HSMethod
    {
        public HSMethod()
        {
            this.RunVial = new HSRunVial();
            this.Options = new HSOptions();
            this.Temperatures = new HSTemperatures();
            this.Times = new HSTimes();
            this.Pneumatics = new HSPneumatics();
            this.Config = new HSConfiguration();
            this.InstrInfo = new HSInstrumentInfo();
            this.Accesories = new HSAccesories();
            this.Setup = new HSSetup();
            this.Controlstatus = new HSControlStatus();
            // Because DateTime is a property of type HSDateTime, code inside this class must write
            // System.DateTime to reach the framework type.
            this.DateTime = new HSDateTime();
        }

        [XmlElement("RunVial")]
        public HSRunVial RunVial { set; get; }

        [XmlElement("Temperatures")]
        public HSTemperatures Temperatures { set; get; }

        [XmlElement("Times")]
        public HSTimes Times { set; get; }

        [XmlElement("Options")]
        public HSOptions Options { set; get; }

        [XmlElement("Pneumatics")]
        public HSPneumatics Pneumatics { set; get; }

        [XmlElement("Config")]
        public HSConfiguration Config { set; get; }

        [XmlElement("InstrInfo")]
        public HSInstrumentInfo InstrInfo { set; get; }

        [XmlElement("Setup")]
        public HSSetup Setup { set; get; }

        [XmlElement("Accessories")]
        public HSAccesories Accesories { set; get; }

        [XmlElement("DateTime")]
        public HSDateTime DateTime { set; get; }

        /// <summary>
        /// The property is Controlstatus but the element is ControlStatus; renaming the property is
        /// harmless, but changing the string breaks existing XML.
        /// </summary>
        [XmlElement("ControlStatus")]
        public HSControlStatus Controlstatus { set; get; }
    }
}
