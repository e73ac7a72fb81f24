/*
 * Feeds each example file through IReportGate and checks a sample of fields in the filled report,
 * then checks that PrintToTrace writes one trace line. Values come back as the gate prints them:
 * setting codes turn into labels such as Constant, Time and On, and units are kept in a units
 * attribute.
 */
using System.Linq;
using System.Xml.Linq;
using ReportWorkerHS;
using Xunit;

namespace HSPrintTests
{
    /// <summary>
    /// One test a job, through IReportGate as PrintReport_InterfaceHS calls it.
    /// </summary>
    public class ReportGateTests
    {
        private readonly IReportGate gate = new ReportGate();

        [Fact]
        public void MethodFillsTheMethodTemplate()
        {
            string printed = gate.GetPrintableMethod(Samples.Example("method.xml"));

            Assert.Equal("Constant", Samples.Field(printed, "Options", "HSMode").Value);
            Assert.Equal("1", Samples.Field(printed, "Options", "FirstVial").Value);
            Assert.Equal("12", Samples.Field(printed, "Options", "LastVial").Value);
            Assert.Equal("Time", Samples.Field(printed, "Options", "InjectionMode").Value);
            Assert.Equal("80", Samples.Field(printed, "Temperatures", "VialOven").Value);
            Assert.Equal("On", Samples.Field(printed, "Temperatures", "TrackOvenStatus").Value);
            Assert.Equal("20", Samples.Field(printed, "Times", "Thermostat").Value);
            Assert.Equal("min", (string)Samples.Field(printed, "Times", "Inject").Attribute("units"));
            Assert.Equal("150", Samples.Field(printed, "Pneumatics", "Column").Value);
            // The example's settings give kPa; PressureUnit 1 with high pressure inject gives psi
            // instead.
            Assert.Equal("kPa", (string)Samples.Field(printed, "Pneumatics", "Column").Attribute("units"));
            // The method report also carries configuration and instrument sections, such as
            // PriorityVials and Name.
            Assert.Equal("3", Samples.Field(printed, "PreferencesConfig", "PriorityVials").Value);
            Assert.Equal("HS40", Samples.Field(printed, "InstrInfo", "Name").Value);

            // The relay with an empty time takes no row and no number.
            var rows = XElement.Parse(printed).Elements().Single(el => (string)el.Attribute("id") == "EventRelays")
                .Element("Rows").Elements("Row").ToList();
            // Row ids and cells are compared in document order, so a reordered row or column
            // fails.
            Assert.Equal(new[] { "1", "2" }, rows.Select(row => (string)row.Attribute("id")));
            Assert.Equal(new[] { "2.5", "1", "Off" }, rows[1].Elements("Cell").Select(cell => cell.Value));
        }

        [Fact]
        public void ConfigurationFillsTheConfigurationTemplate()
        {
            string printed = gate.GetPrintableConfiguration(Samples.Example("config.xml"));

            // The configuration example prints PriorityVials as None, where the method example
            // prints 3.
            Assert.Equal("None", Samples.Field(printed, "PreferencesConfig", "PriorityVials").Value);
            Assert.Equal("Argon/Methane", Samples.Field(printed, "Config", "CarrierGas").Value);
            Assert.Equal("psi", Samples.Field(printed, "Config", "PressureUnit").Value);
            Assert.Equal("Yes", Samples.Field(printed, "AccessoriesConfig", "InternalStandardStatus").Value);
            Assert.Equal("Off", Samples.Field(printed, "PreferencesConfig", "StopOnVialErrorStatus").Value);
            Assert.Equal("SN0001", Samples.Field(printed, "InstrInfo", "SerialNo").Value);
        }

        [Fact]
        public void PostRunReportFillsThePostRunTemplateWithoutLogMarkers()
        {
            string printed = gate.GetPrintablePostRunReport(Samples.Example("postrun.xml"));

            Assert.Equal("3.0", Samples.Field(printed, "PostRun", "ICSVersion").Value);
            // The expected text keeps its leading and double spaces, so removing the markers must
            // not trim the log.
            Assert.Equal(" 10:00 Run started  10:30 Run ended", Samples.Field(printed, "InstrLog", "Log").Value);
            Assert.Equal("Vial 3 not found", Samples.Field(printed, "ErrorLog", "Error").Value);
        }

        [Fact]
        public void PrintToTraceWritesATraceLine()
        {
            string[] lines = Samples.TraceOf(() => gate.PrintToTrace("Entering PrintMethod"));

            // The line must start with TRACE and end with five colons and the message; nothing
            // between them is checked.
            Assert.Matches(@"^TRACE .+ ::::: Entering PrintMethod$", Assert.Single(lines));
        }
    }
}
