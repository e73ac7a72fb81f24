/*
 * Checks how the printed method and configuration depend on the input's settings: which fields
 * each HSMode keeps, when the pressure unit, dry purge time and inject time appear, and how
 * HighPressure is derived. Each test edits one example file through Samples.Example and reads
 * fields back with Samples.Field, which gives null for a field the report left out. It also covers
 * the empty report for empty or null input, a missing template directory and malformed XML.
 */
using System.Linq;
using System.Xml.Linq;
using HSDataHelper.HSPrintHelper;
using Microsoft.Win32;
using ReportWorkerHS;
using Xunit;

namespace HSPrintTests
{
    /// <summary>
    /// The rules of HSPrintHelper that the three reports rest on, and their error paths.
    /// </summary>
    public class HSPrintHelperRuleTests
    {
        /// <summary>
        /// Every field id that HSMode can show or hide, in the order the expected lists of
        /// HSModeKeepsOnlyItsFields follow.
        /// </summary>
        private static readonly string[] ModeFields =
        {
            "InjectionMode", "InjectionNumber", "VialVentStatus", "OutletSplitStatus", "DryPurgeStatus",
            "InternalStandardStatus", "HighPressureInjectStatus", "TrapLo", "TrapHi", "Pressurize", "Decay",
            "Desorb", "TrapHold", "DryPurge", "NumberOfCycle", "Inject", "Withdraw", "InjectVolume",
            "TrapPressurize", "PneuDesorb", "Vial", "Injection"
        };

        private readonly IReportGate gate = new ReportGate();

        [Theory]
        [InlineData("0", "Constant", "InjectionMode VialVentStatus HighPressureInjectStatus Pressurize Inject Withdraw InjectVolume Injection")]
        [InlineData("2", "MHE", "InjectionMode InjectionNumber VialVentStatus HighPressureInjectStatus Pressurize Inject Withdraw InjectVolume Injection")]
        [InlineData("3", "Trap", "OutletSplitStatus DryPurgeStatus InternalStandardStatus TrapLo TrapHi Decay Desorb TrapHold NumberOfCycle TrapPressurize PneuDesorb Vial")]
        [InlineData("4", "Trap Clean", "TrapLo TrapHi Decay Desorb TrapHold NumberOfCycle TrapPressurize PneuDesorb Vial")]
        public void HSModeKeepsOnlyItsFields(string mode, string label, string kept)
        {
            // Only HSMode is changed and the rest stays as in the example, so the fields kept
            // follow from the mode alone; mode 4, for example, prints as Trap Clean and keeps nine
            // trap fields.
            string printed = gate.GetPrintableMethod(Samples.Example("method.xml", ("Options/HSMode", mode)));

            // Gathers field ids from the four sections holding mode-dependent fields only, so
            // Config and other sections cannot add matches.
            var present = XElement.Parse(printed).Elements()
                .Where(section => new[] { "Options", "Temperatures", "Times", "Pneumatics" }.Contains((string)section.Attribute("id")))
                .Elements("Field").Select(field => (string)field.Attribute("id"));
            // Filtering ModeFields keeps its order, so a field that is missing or printed in the
            // wrong mode fails the test, while ids outside ModeFields are ignored.
            Assert.Equal(kept.Split(' '), ModeFields.Where(present.Contains));
            Assert.Equal(label, Samples.Field(printed, "Options", "HSMode").Value);
        }

        [Theory]
        [InlineData("1", "psi", "psi")]
        [InlineData("0", null, "psi")]
        public void PressureUnitShowsOnlyWithHighPressureInjectAndSetsThePneumaticsUnits(string highPressure, string shown, string units)
        {
            // PressureUnit is 1 in both cases; with HighPressureInjectStatus 0 the Config field is
            // dropped (Field gives null), yet the Pneumatics units still read psi.
            string printed = gate.GetPrintableMethod(Samples.Example("method.xml",
                ("Options/HighPressureInjectStatus", highPressure), ("Config/PressureUnit", "1")));

            Assert.Equal(shown, Samples.Field(printed, "Config", "PressureUnit")?.Value);
            Assert.Equal(units, (string)Samples.Field(printed, "Pneumatics", "Column").Attribute("units"));
        }

        [Fact]
        public void DryPurgeTimeShowsInATrapModeWithDryPurgeOn()
        {
            // Both settings are needed: mode 3 is a trap mode and DryPurgeStatus 1 turns dry purge
            // on, and the example's dry purge time then prints as 5.
            string printed = gate.GetPrintableMethod(Samples.Example("method.xml",
                ("Options/HSMode", "3"), ("Options/DryPurgeStatus", "1")));

            Assert.Equal("5", Samples.Field(printed, "Times", "DryPurge").Value);
        }

        [Fact]
        public void InjectTimeShowsOnlyInTimeMode()
        {
            // InjectionMode 1 prints as Volume, and the Times section then holds no Inject field.
            string printed = gate.GetPrintableMethod(Samples.Example("method.xml", ("Options/InjectionMode", "1")));

            Assert.Equal("Volume", Samples.Field(printed, "Options", "InjectionMode").Value);
            Assert.Null(Samples.Field(printed, "Times", "Inject"));
        }

        [Theory]
        [InlineData("1", "0", "Yes")]
        [InlineData("1", "1", "No")]
        [InlineData("0", "0", "No")]
        public void HighPressureNeedsPPCWithoutTrap(string ppc, string trap, string shown)
        {
            // HighPressure reads Yes only with PPCStatus 1 and TrapStatus 0; the other two cases
            // are PPC with a trap and no PPC.
            string printed = gate.GetPrintableConfiguration(Samples.Example("config.xml",
                ("Accessories/PPCStatus", ppc), ("Accessories/TrapStatus", trap)));

            Assert.Equal(shown, Samples.Field(printed, "AccessoriesConfig", "HighPressure").Value);
        }

        [Fact]
        public void EmptyInputGivesAnEmptyReport()
        {
            // Empty and null input give an empty string, not an exception, for each of the three
            // reports.
            Assert.Equal(string.Empty, gate.GetPrintableMethod(string.Empty));
            Assert.Equal(string.Empty, gate.GetPrintableConfiguration(null));
            Assert.Equal(string.Empty, gate.GetPrintablePostRunReport(string.Empty));
        }

        [Fact]
        public void NoTemplateDirectoryGivesAnEmptyReport()
        {
            // Samples is used first, so that the tests' registry folder is the one opened.
            string method = Samples.Example("method.xml");
            // Opened writable so HTMLDirectory can be deleted; without that value the method
            // report comes back empty.
            using (RegistryKey instruments = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\VendorName\Instruments", true))
            {
                instruments.DeleteValue("HTMLDirectory");
            }
            try
            {
                Assert.Equal(string.Empty, gate.GetPrintableMethod(method));
            }
            finally
            {
                // Restores HTMLDirectory even when the assertion fails, since every later test
                // reads the same registry value.
                Samples.SetTemplateDirectory();
            }
        }

        [Fact]
        public void MalformedXmlGivesDefaultsAndAnEmptyReport()
        {
            var helper = new HSPrintHelper();

            // The helper reads unclosed XML without throwing and falls back to defaults: HSMode 0,
            // and null for PriorityVials and Log.
            Assert.Equal(0, helper.GetExternalMethodFromXml("<HSMethod><Options>").Options.HSMode);
            Assert.Null(helper.GetExternalConfigFromXml("<HSConfig>").Setup.PriorityVials);
            Assert.Null(helper.GetExternalPostrunReportFromXml("<TMXReport>").Log);
            Assert.Equal(string.Empty, gate.GetPrintableMethod("<HSMethod><Options>"));
        }
    }
}
