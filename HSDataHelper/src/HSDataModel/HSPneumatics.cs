/*
 * Holds four float pneumatic values, serialized as culture-invariant numbers under HSMethod's
 * Pneumatics element.
 */
namespace HSDataHelper.HSDataModel
{
    using System.Xml.Serialization;

    public class HSPneumatics
    {
        [XmlElement("Column")]
        public float Column { set; get; }

        [XmlElement("PneuDesorb")]
        public float PneuDesorb { set; get; }

        [XmlElement("Vial")]
        public float Vial { set; get; }

        [XmlElement("Injection")]
        public float Injection { set; get; }
    }
}
