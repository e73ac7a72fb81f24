/*
 * Holds one event relay entry as three strings, Time, Status and Relay, which XmlSerializer reads
 * and writes as elements of the same names.
 */
namespace HSDataHelper
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    public class EventRelay
    {
        private string _Status;
        private string _Time;
        private string _Relay;

        /// <summary>
        /// With IsNullable set, a null value is written as an element marked xsi:nil rather than
        /// being left out.
        /// </summary>
        [XmlElement("Time", IsNullable = true)]
        public string Time
        {
            get { return this._Time; }
            set { this._Time = value; }
        }

        [XmlElement("Status", IsNullable = true)]
        public string Status
        {
            get { return this._Status; }
            set { this._Status = value; }
        }

        [XmlElement("Relay", IsNullable = true)]
        public string Relay
        {
            get { return this._Relay; }
            set { this._Relay = value; }
        }
    }
}
