/*
 * Defines the instrument configuration block and a root named HSConfig that bundles configuration,
 * instrument info, setup and accessories for XmlSerializer.
 */
namespace HSDataHelper.HSDataModel
{
    using System.Xml.Serialization;

    public class HSConfiguration
    {
        [XmlElement("CarrierGas")]
        public int CarrierGas { set; get; }

        [XmlElement("PressureUnit")]
        public int PressureUnit { set; get; }

        /// <summary>
        /// Floats go through XmlSerializer's culture-invariant conversion, so a decimal point is
        /// expected whatever the machine locale is.
        /// </summary>
        [XmlElement("ColumnFlowRate")]
        public float ColumnFlowRate { set; get; }

        [XmlElement("HeatRate")]
        public int HeatRate { set; get; }

        [XmlElement("MaxTrapTemp")]
        public int MaxTrapTemp { set; get; }
    }

    [XmlRoot("HSConfig", IsNullable=false)]
    public class HSConfigurationReport
    {
        /// <summary>
        /// Each child is created up front, so a new report serializes every section instead of
        /// omitting the null ones.
        /// </summary>
        public HSConfigurationReport()
        {
            this.Config = new HSConfiguration();
            this.InstrInfo = new HSInstrumentInfo();
            this.Accesories = new HSAccesories();
            this.Setup = new HSSetup();
        }

        [XmlElement("Config")]
        public HSConfiguration Config { set; get; }

        [XmlElement("InstrInfo")]
        public HSInstrumentInfo InstrInfo { set; get; }

        [XmlElement("Setup")]
        public HSSetup Setup { set; get; }

        /// <summary>
        /// The XML name is Accessories while the property is spelled Accesories; only the attribute
        /// string shapes the document.
        /// </summary>
        [XmlElement("Accessories")]
        public HSAccesories Accesories { set; get; }
    }
}
