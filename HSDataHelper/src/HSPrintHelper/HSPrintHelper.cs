/*
 * Turns instrument XML strings (a method, a configuration report or a post-run report) into
 * filled-in print documents. Each public entry point deserializes its input with XmlSerializer. It
 * then loads a print template XML from a folder whose path is read from the registry, and a fixed
 * sequence of Populate methods writes values into the template's Field elements, removing fields
 * that do not apply to the current mode. Instance fields carry the resource manager, the mode
 * numbers and the pressure unit between those steps, so each entry point sets them before the
 * populate calls that read them. Any exception along the way yields an empty string rather than a
 * partial document.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Reflection;
using Microsoft.Win32;
using System.Globalization;
using System.Threading;
using System.Resources;
using System.Xml.Serialization;
using HSDataHelper.HSDataModel;
namespace HSDataHelper.HSPrintHelper
{
    /// <summary>
    /// Keeps per-call state in plain instance fields, so concurrent calls on one instance would
    /// overwrite each other's mode, unit and resource settings.
    /// </summary>
    public class HSPrintHelper
    {
        /// <summary>
        /// Looks up localized strings such as unit labels and the "NONE" text. Each public entry
        /// point creates it before any populate step runs, so the private helpers depend on an
        /// entry point having run first.
        /// </summary>
        private ResourceManager resMgr;
        /// <summary>
        /// Copied from the configuration in PopulateConfig and read by GetColumnUnits: 0 selects
        /// the "kPa" resource, any other value selects "psi".
        /// </summary>
        private int PressureUnits;
        /// <summary>
        /// Set only by GetPrintXmlFromMethodXml from the method options. The Options, Temperature,
        /// Times and Pneumatics populate steps test it to decide which fields stay in the printout.
        /// </summary>
        private int HS_Mode;
        /// <summary>
        /// Set alongside HS_Mode. PopulateTimes keeps the Inject field only when it is 0, and
        /// GetTimeUnits picks its unit label from it.
        /// </summary>
        private int InjectMode;
        /// <summary>
        /// Builds the method printout. It returns an empty string when the method or its Options
        /// cannot be obtained, when the template folder is not registered, or when any step throws.
        /// </summary>
        public String GetPrintXmlFromMethodXml(String methodXml)
        {
            String printXml = string.Empty;
            // Get localized resouces
            resMgr = new ResourceManager("HSDataHelper.Properties.Resources", Assembly.GetExecutingAssembly());

            // Convert the string data to object
            try
            {
                // An empty input returns null here and malformed XML returns a default HSMethod,
                // so both cases reach the Options check below.
                HSMethod hsMethod = this.GetExternalMethodFromXml(methodXml);
                if (hsMethod != null && hsMethod.Options != null)
                {
                    // These must be stored before the populate calls, which read them from the
                    // fields instead of taking them as parameters.
                    HS_Mode = hsMethod.Options.HSMode;
                    InjectMode = hsMethod.Options.InjectionMode;
                    // Null means the registry value is missing; nothing is populated and the empty
                    // string is returned.
                    String printTemplateFile = this.GetFolderLocation();
                    if (printTemplateFile != null)
                    {
                        //Load the xml xsl template from shared folder
                        printTemplateFile = Path.Combine(printTemplateFile, "HS_METHOD_PRINT.xml");
                        // PopulateConfig must run before PopulatePneumatics because it sets
                        // PressureUnits for the pneumatic unit attributes. Every top-level element
                        // of the template needs an id attribute, because each section lookup reads
                        // Attribute("id").Value without a null check and would otherwise throw
                        // into the catch.
                        XElement elePrintXml = XElement.Load(printTemplateFile);

                        // populate the accessories
                        PopulateAccessories(elePrintXml, hsMethod.Accesories);

                        // populate the Configuration
                        PopulateConfig(elePrintXml, hsMethod.Config, hsMethod.Options);

                        // populate the Preferences
                        PopulatePreferences(elePrintXml, hsMethod.Setup);

                        // populate the RunvialProperties
                        PopulateRunVial(elePrintXml, hsMethod.RunVial);

                        // populate the Options
                        PopulateOptions(elePrintXml, hsMethod.Options);

                        // populate the Temperature
                        PopulateTemperature(elePrintXml, hsMethod.Temperatures);

                        // populate the Times
                        PopulateTimes(elePrintXml, hsMethod.Times, hsMethod.Options);

                        // populate the Pneumatics
                        PopulatePneumatics(elePrintXml, hsMethod.Pneumatics, hsMethod.Options);

                        // populate the Instrument Info
                        PopulateInstrInfo(elePrintXml, hsMethod.InstrInfo);

                        // populate the Relay Event Table
                        PopulateRelayEventTable(elePrintXml, hsMethod.Times.EventRelays);


                        // populate the Xml
                        printXml = elePrintXml.ToString();

                    }
                }
            }
            catch(Exception)
            {
            }

            // return the data
            return printXml;
        }
        /// <summary>
        /// Builds the post-run printout from its own template. Only PopulatePostrun fills it, so no
        /// mode or pressure state is involved, and any failure yields an empty string.
        /// </summary>
        public String GetPostRunPrintXmlFromReportXml(String postRunXml)
        {
            String printXml = string.Empty;
            // Get localized resouces
            resMgr = new ResourceManager("HSDataHelper.Properties.Resources", Assembly.GetExecutingAssembly());

            // Convert the string data to object
            try
            {
                // A null or empty input gives a null report, and the populate step can then throw
                // when it reads a member of it, ending in the empty result. Malformed XML gives a
                // default report instead.
                HSPostRunReport postrunReport = this.GetExternalPostrunReportFromXml(postRunXml);
                {
                    String printTemplateFile = this.GetFolderLocation();
                    if (printTemplateFile != null)
                    {
                        //Load the xml xsl template from shared folder
                        printTemplateFile = Path.Combine(printTemplateFile, "HS_POSTRUN_PRINT.xml");
                        XElement elePrintXml = XElement.Load(printTemplateFile);

                        // populate the postRun
                        PopulatePostrun(elePrintXml, postrunReport);
                        
                        // populate the Xml
                        printXml = elePrintXml.ToString();

                    }
                }
            }
            catch (Exception)
            {
            }

            // return the data
            return printXml;
        }
        /// <summary>
        /// Builds the configuration printout with the same accessories, config, preferences and
        /// instrument-info steps as the method printout. It passes null options, which makes
        /// PopulateConfig always keep the pressure unit.
        /// </summary>
        public String GetPrintXmlFromConfigXml(String configXml)
        {
            String printXml = string.Empty;
            // Get localized resouces
            resMgr = new ResourceManager("HSDataHelper.Properties.Resources", Assembly.GetExecutingAssembly());

            // Convert the string data to object
            try
            {
                // The same null-versus-default behaviour as the other deserializers applies to
                // this report.
                HSConfigurationReport hsConfigReport = this.GetExternalConfigFromXml(configXml);
                {
                    String printTemplateFile = this.GetFolderLocation();
                    if (printTemplateFile != null)
                    {
                        //Load the xml xsl template from shared folder
                        printTemplateFile = Path.Combine(printTemplateFile, "HS_CONFIG_PRINT.xml");
                        // No Options, Times or Pneumatics steps run on this path, so HS_Mode and
                        // InjectMode are not read here.
                        XElement elePrintXml = XElement.Load(printTemplateFile);

                        // populate the accessories
                        PopulateAccessories(elePrintXml, hsConfigReport.Accesories);

                        // populate the Configuration
                        PopulateConfig(elePrintXml, hsConfigReport.Config, null);

                        // populate the Preferences
                        PopulatePreferences(elePrintXml, hsConfigReport.Setup);

                        // populate the Instrument Info
                        PopulateInstrInfo(elePrintXml, hsConfigReport.InstrInfo);

                        // populate the Xml
                        printXml = elePrintXml.ToString();

                    }
                }
            }
            catch (Exception)
            {
            }

            // return the data
            return printXml;
        }
        // This method accepts the xml data as a string
        // and build the Object
        public HSConfigurationReport GetExternalConfigFromXml(String xmlData)
        {
            // A null or empty input skips deserialization and returns null. Input that fails to
            // deserialize is replaced by a default-constructed report, so callers cannot tell bad
            // XML from a report holding default values.
            HSConfigurationReport result = null;
            // check for null
            try
            {
                if (!String.IsNullOrEmpty(xmlData))
                {
                    //Deserialize it
                    XmlSerializer ser = new XmlSerializer(typeof(HSConfigurationReport));
                    StringReader sr = new StringReader(xmlData);
                    result = ser.Deserialize(sr) as HSConfigurationReport;
                }
            }
            catch (Exception)
            {
                result = null;
                //Return default values
                result = new HSConfigurationReport();
            }

            // return
            return result;
        }

        //Get the External PostrunReport
        public HSPostRunReport GetExternalPostrunReportFromXml(String xmlData)
        {
            // Same contract as the configuration parser: null for empty input, and a new
            // HSPostRunReport when deserialization throws.
            HSPostRunReport result = null;
            // check for null
            try
            {
                if (!String.IsNullOrEmpty(xmlData))
                {
                    //Deserialize it
                    XmlSerializer ser = new XmlSerializer(typeof(HSPostRunReport));
                    StringReader sr = new StringReader(xmlData);
                    result = ser.Deserialize(sr) as HSPostRunReport;
                }
            }
            catch (Exception)
            {
                result = null;
                //Return default values
                result = new HSPostRunReport();
            }

            // return
            return result;
        }

        //Get the External Method
        public HSMethod GetExternalMethodFromXml(String xmlData)
        {
            // Same contract: null for empty input, and a new HSMethod when the XML cannot be
            // deserialized. GetPrintXmlFromMethodXml then checks whether Options is non-null
            // before it continues.
            HSMethod result = null;
            // check for null
            try
            {
                if (!String.IsNullOrEmpty(xmlData))
                {
                    //Deserialize it
                    XmlSerializer ser = new XmlSerializer(typeof(HSMethod));
                    StringReader sr = new StringReader(xmlData);
                    result = ser.Deserialize(sr) as HSMethod;
                }
            }
            catch (Exception)
            {
                result = null;
                //Return default values
                result = new HSMethod();

            }

            // return
            return result;
        }

        // Populate Method Print xml
        void PopulateRunVial(XElement src, HSRunVial Runtubes)
        {
            //find the record source within the output xml
            XElement ds = src.Elements().
                FirstOrDefault(el => el.Attribute("id").Value == "Options");

            // The vial range is written into the template section whose id is "Options", not into
            // a section of its own. Each Field is matched by its id attribute and silently skipped
            // when absent.
            if (ds != null)
            {
                XElement fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "FirstVial");
                if (fld1 != null)
                {
                    // FirstVial and LastVial are written as they are, with no conversion or
                    // culture formatting.
                    fld1.SetValue(Runtubes.FirstVial);
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "LastVial");
                if (fld1 != null)
                {
                    fld1.SetValue(Runtubes.LastVial);
                }
            }

        }
        /// <summary>
        /// Writes the option flags into the "Options" section. Fields that belong to one mode are
        /// deleted for other modes with Remove, so they vanish from the printout rather than print
        /// blank. For example, with HS_Mode 4 the InjectionMode, InjectionNumber, VialVentStatus,
        /// OutletSplitStatus, DryPurgeStatus, InternalStandardStatus and HighPressureInjectStatus
        /// fields are all removed, while ShakerStatus and EconomyModeStatus stay.
        /// </summary>
        void PopulateOptions(XElement src, HSOptions Options)
        {
            //find the record source within the output xml
            XElement ds = src.Elements().
                FirstOrDefault(el => el.Attribute("id").Value == "Options");

            if (ds != null)
            {

                XElement fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "HSMode");
                if (fld1 != null)
                {
                    // HSMode itself is always printed through Support.ConvertMode, whatever its
                    // value.
                    fld1.SetValue(Support.ConvertMode(Options.HSMode));
                }


                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "InjectionMode");
                if (fld1 != null)
                {
                    // The test uses the HS_Mode field, stored earlier from these same Options,
                    // rather than Options.HSMode.
                    if(HS_Mode<3)
                        fld1.SetValue(Support.ConvertInjMode(Options.InjectionMode));
                    else
                        fld1.Remove();
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "InjectionNumber");
                if (fld1 != null)
                {
                    // Only mode 2 keeps the injection count; every other mode removes it.
                    if(HS_Mode==2)
                        fld1.SetValue(Options.InjectionNumber);
                    else
                        fld1.Remove();
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "VialVentStatus");
                if (fld1 != null)
                {
                    if(HS_Mode<3)
                        fld1.SetValue(Support.ConvertOnOff(Options.VialVentStatus));
                    else
                        fld1.Remove();
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "OutletSplitStatus");
                if (fld1 != null)
                {
                    // Modes 3 and 5 keep this field. Mode 4 removes it even though it is above 2.
                    if(HS_Mode==3||HS_Mode==5)
                        fld1.SetValue(Support.ConvertOnOff(Options.OutletSplitStatus));
                    else
                        fld1.Remove();
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "DryPurgeStatus");
                if (fld1 != null)
                {
                   if(HS_Mode==3||HS_Mode==5)
                        fld1.SetValue(Support.ConvertOnOff(Options.DryPurgeStatus));
                    else
                        fld1.Remove();
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "ShakerStatus");
                if (fld1 != null)
                {
                    // ShakerStatus and EconomyModeStatus print in every mode.
                    fld1.SetValue(Support.ConvertOnOff(Options.ShakerStatus));
                }


                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "InternalStandardStatus");
                if (fld1 != null)
                {
                    if(HS_Mode==3||HS_Mode==5)
                        fld1.SetValue(Support.ConvertOnOff(Options.InternalStandardStatus));
                    else
                        fld1.Remove();

                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "HighPressureInjectStatus");
                if (fld1 != null)
                {
                    if(HS_Mode<3)
                        fld1.SetValue(Support.ConvertOnOff(Options.HighPressureInjectStatus));
                    else
                        fld1.Remove();
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "EconomyModeStatus");
                if (fld1 != null)
                {
                    fld1.SetValue(Support.ConvertOnOff(Options.EconomyModeStatus));
                }
              }

        }
        void PopulateTemperature(XElement src, HSTemperatures Temperatures)
        {
            //find the record source within the output xml
            XElement ds = src.Elements().
                FirstOrDefault(el => el.Attribute("id").Value == "Temperatures");

            // Needle, VialOven, TransferLine and TrackOvenStatus are always written. The two trap
            // temperatures are written only when HS_Mode is above 2.
            if (ds != null)
            {
                XElement fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "Needle");
                if (fld1 != null)
                {
                    fld1.SetValue(Temperatures.Needle);
                }


                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "VialOven");
                if (fld1 != null)
                {
                    fld1.SetValue(Temperatures.VialOven);
                }
                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "TransferLine");
                if (fld1 != null)
                {
                    fld1.SetValue(Temperatures.TransferLine);
                }
                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "TrackOvenStatus");
                if (fld1 != null)
                {
                    fld1.SetValue(Support.ConvertOnOff(Temperatures.TrackOvenStatus));
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "TrapHi");
                if (fld1 != null)
                {
                    // For example, HS_Mode 1 removes both TrapHi and TrapLo, while HS_Mode 3
                    // writes both.
                    if(HS_Mode>2)
                        fld1.SetValue(Temperatures.TrapHi);
                    else
                        fld1.Remove();
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "TrapLo");
                if (fld1 != null)
                {
                    if(HS_Mode>2)
                        fld1.SetValue(Temperatures.TrapLo);
                    else
                        fld1.Remove();
                }
            }

        }
        /// <summary>
        /// Writes the timing values into the "Times" section, formatted with the thread's current
        /// culture so decimal separators follow regional settings. Each field is kept either for
        /// HS_Mode below 3 or for HS_Mode above 2. DryPurge also needs Options.DryPurgeStatus equal
        /// to 1, and Inject also needs InjectMode 0.
        /// </summary>
        void PopulateTimes(XElement src, HSTimes Times, HSOptions Options)
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            //find the record source within the output xml
            XElement ds = src.Elements().
                FirstOrDefault(el => el.Attribute("id").Value == "Times");

            if (ds != null)
            {
                XElement fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "GCCycle");
                if (fld1 != null)
                {
                    // GCCycle and Thermostat are written in every mode.
                    fld1.SetValue(Times.GCCycle.ToString(culture));
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "Pressurize");
                if (fld1 != null)
                {
                    fld1.SetValue(Times.Pressurize.ToString(culture));
                    if (HS_Mode < 3)
                        fld1.SetValue(Times.Pressurize.ToString(culture));
                    else
                        fld1.Remove();

                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "Thermostat");
                if (fld1 != null)
                {
                    fld1.SetValue(Times.Thermostat.ToString(culture));
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "Decay");
                if (fld1 != null)
                {
                    // Decay, Desorb, TrapHold, NumberOfCycle and TrapPressurize are kept only for
                    // modes above 2.
                    if (HS_Mode > 2)
                        fld1.SetValue(Times.Decay.ToString(culture));
                    else
                        fld1.Remove();

                }


                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "Desorb");
                if (fld1 != null)
                {
                    if (HS_Mode > 2)
                        fld1.SetValue(Times.Desorb.ToString(culture));
                    else
                        fld1.Remove();
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "TrapHold");
                if (fld1 != null)
                {
                    if (HS_Mode > 2)
                        fld1.SetValue(Times.TrapHold.ToString(culture));
                    else
                        fld1.Remove();
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "DryPurge");
                if (fld1 != null)
                {
                    // For example, HS_Mode 3 with DryPurgeStatus 0 removes DryPurge even though
                    // the mode alone would allow it.
                    if (HS_Mode > 2 && Options.DryPurgeStatus == 1)
                        fld1.SetValue(Times.DryPurge.ToString(culture));
                    else
                        fld1.Remove();
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "NumberOfCycle");
                if (fld1 != null)
                {
                    if (HS_Mode > 2)
                        fld1.SetValue(Times.NumberOfCycle.ToString(culture));
                    else
                        fld1.Remove();


                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "Inject");
                if (fld1 != null)
                {
                    if (HS_Mode < 3)
                    {
 
                        // Any non-zero InjectMode removes Inject, even in modes below 3.
                        if (InjectMode == 0)
                        {
                            fld1.SetValue(Times.Inject.ToString(culture));
                            // This branch runs only when InjectMode is 0, so GetTimeUnits always
                            // returns the "min" resource here.
                            fld1.SetAttributeValue("units",GetTimeUnits());
                        }
                        else {
                            fld1.Remove();
                        }
                    }
                    else
                        fld1.Remove();
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "Withdraw");
                if (fld1 != null)
                {
                    // Withdraw and InjectVolume, like Inject, are kept only for modes below 3.
                    if (HS_Mode < 3)
                        fld1.SetValue(Times.Withdraw.ToString(culture));
                    else
                        fld1.Remove();
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "InjectVolume");
                if (fld1 != null)
                {
                    if (HS_Mode < 3)
                        fld1.SetValue(Times.InjectVolume.ToString(culture));
                    else
                        fld1.Remove();
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "TrapPressurize");
                if (fld1 != null)
                {
                    if (HS_Mode > 2)
                        fld1.SetValue(Times.TrapPressurize.ToString(culture));
                    else
                        fld1.Remove();

                }

            }

        }
        /// <summary>
        /// Writes pressures into the "Pneumatics" section with current-culture formatting. Each
        /// gets a units attribute from GetColumnUnits, which depends on PressureUnits having been
        /// set by PopulateConfig earlier in the same call.
        /// </summary>
        void PopulatePneumatics(XElement src, HSPneumatics Pneumatics, HSOptions Options)
        {
            //find the record source within the output xml
            XElement ds = src.Elements().
                FirstOrDefault(el => el.Attribute("id").Value == "Pneumatics");

            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;

            if (ds != null)
            {
                XElement fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "Column");
                if (fld1 != null)
                {
                    fld1.SetValue(Pneumatics.Column.ToString(culture));
                    // Column pressure is printed in every mode.
                    fld1.SetAttributeValue("units", GetColumnUnits());
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "PneuDesorb");
                if (fld1 != null)
                {
                    if (HS_Mode > 2)
                    {
                        fld1.SetValue(Pneumatics.PneuDesorb.ToString(culture));
                        fld1.SetAttributeValue("units", GetColumnUnits());
                    }
                    else
                        fld1.Remove();
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "Vial");
                if (fld1 != null)
                {
                    // Vial pressure, like PneuDesorb, is kept only above mode 2.
                    if (HS_Mode > 2)
                    {
                        fld1.SetValue(Pneumatics.Vial.ToString(culture));
                        fld1.SetAttributeValue("units", GetColumnUnits());
                    }
                    else
                        fld1.Remove();
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "Injection");
                if (fld1 != null)
                {
                    // Injection pressure needs both a mode below 3 and HighPressureInjectStatus
                    // equal to 1. For example, HS_Mode 1 with status 0 removes it.
                    if (HS_Mode < 3 && Options.HighPressureInjectStatus == 1)
                    {
                        fld1.SetValue(Pneumatics.Injection.ToString(culture));
                        fld1.SetAttributeValue("units", GetColumnUnits());
                    }
                    else
                        fld1.Remove();
                }
            }

        }
        void PopulateInstrInfo(XElement src, HSInstrumentInfo InstrInfo)
        {
            //find the record source within the output xml
            XElement ds = src.Elements().
                FirstOrDefault(el => el.Attribute("id").Value == "InstrInfo");

            // Name, serial number and firmware version are copied as they are, without conversion.
            if (ds != null)
            {

                XElement fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "Name");
                if (fld1 != null)
                {
                    fld1.SetValue(InstrInfo.Name);
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "SerialNo");
                if (fld1 != null)
                {
                    fld1.SetValue(InstrInfo.SerialNo);
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "FirmwareVersion");
                if (fld1 != null)
                {
                    fld1.SetValue(InstrInfo.FirmwareVersion);
                }
            }

        }
        /// <summary>
        /// Fills three sections of the post-run template: "PostRun" with the version and serial
        /// fields, "InstrLog" with the log passed through FormatLog, and "ErrorLog" with the error
        /// text. Each section is looked up on its own, so a template lacking one still gets the
        /// others filled.
        /// </summary>
        void PopulatePostrun(XElement src, HSPostRunReport InstrInfo)
        {
            //find the record source within the output xml
            XElement ds = src.Elements().
                FirstOrDefault(el => el.Attribute("id").Value == "PostRun");

            if (ds != null)
            {
                XElement fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "ICSVersion");
                if (fld1 != null)
                {
                    fld1.SetValue(InstrInfo.ICSVersion);
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "SerialNumber");
                if (fld1 != null)
                {
                    fld1.SetValue(InstrInfo.SerialNumber);
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "FirmwareVersion");
                if (fld1 != null)
                {
                    fld1.SetValue(InstrInfo.FirmwareVersion);
                }
            }

            ds = src.Elements().
                FirstOrDefault(el => el.Attribute("id").Value == "InstrLog");

            if (ds != null)
            {

                XElement fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "Log");
                if (fld1 != null)
                {
                    // FormatLog strips every "LOG" marker before the text is stored.
                    String log = FormatLog(InstrInfo.Log);
                    fld1.SetValue(log);

                }

            }

            ds = src.Elements().
                FirstOrDefault(el => el.Attribute("id").Value == "ErrorLog");

            if (ds != null)
            {

                XElement fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "Error");
                if (fld1 != null)
                {
                    fld1.SetValue(InstrInfo.Error);

                }

            }
        }
        /// <summary>
        /// Splits on the literal "LOG" and joins the pieces back with nothing between them, so
        /// every occurrence is removed. For example, "LOG12LOG34" splits into "", "12" and "34" and
        /// becomes "1234". The match is case-sensitive, so "log" stays, and a null Log throws.
        /// </summary>
        String FormatLog(String Log)
        {
            String[] sep = { "LOG" };
            String[] arr = Log.Split(sep, StringSplitOptions.None);

            StringBuilder strFormatLog = new StringBuilder();
            for (int i = 0; i < arr.Length; i++)
            {
                strFormatLog.Append(arr[i]);
            }
            return strFormatLog.ToString();
        }
        /// <summary>
        /// Writes carrier gas, column flow rate and pressure unit into the "Config" section.
        /// Options is null when this is called for a configuration report.
        /// </summary>
        void PopulateConfig(XElement src, HSConfiguration Configuration, HSOptions Options)
        {
            //find the record source within the output xml
            XElement ds = src.Elements().
                FirstOrDefault(el => el.Attribute("id").Value == "Config");

            if (ds != null)
            {
                // GetColumnUnits reads PressureUnits later in PopulatePneumatics, so PopulateConfig
                // must run before PopulatePneumatics. It is set whether or not the unit is shown.
                PressureUnits = Configuration.PressureUnit;

                XElement fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "CarrierGas");
                if (fld1 != null)
                {
                    fld1.SetValue(Support.ConvertCarrierGas(Configuration.CarrierGas));
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "ColumnFlowRate");
                if (fld1 != null)
                {
                    fld1.SetValue(Configuration.ColumnFlowRate);
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "PressureUnit");
                if (fld1 != null)
                {
                    // With null options (the configuration printout) the unit is always shown. For
                    // a method it is removed only when HighPressureInjectStatus is 0, so a status
                    // of 1 or any other non-zero value keeps it.
                    if (Options == null || Options.HighPressureInjectStatus != 0)
                    {
                        fld1.SetValue(Support.ConvertkPaPsi(Configuration.PressureUnit));
                    }
                    else {
                        fld1.Remove();
                    }
                       
                }

              }

        }
        /// <summary>
        /// Prints each accessory flag as a localized yes/no through Support.ConvertYesNo.
        /// </summary>
        void PopulateAccessories(XElement src, HSAccesories Accesories)
        {
            //find the record source within the output xml
            XElement ds = src.Elements().
                FirstOrDefault(el => el.Attribute("id").Value == "AccessoriesConfig");

            if (ds != null)
            {

                XElement fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "InternalStandardStatus");
                if (fld1 != null)
                {
                    fld1.SetValue(Support.ConvertYesNo(Accesories.InternalStdStatus));
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "PPCStatus");
                if (fld1 != null)
                {
                    fld1.SetValue(Support.ConvertYesNo(Accesories.PPCStatus));
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "TrapStatus");
                if (fld1 != null)
                {
                    fld1.SetValue(Support.ConvertYesNo(Accesories.TrapStatus));
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "ShakerStatus");
                if (fld1 != null)
                {
                    fld1.SetValue(Support.ConvertYesNo(Accesories.ShakerStatus));
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "EventRelays_BCDStatus");
                if (fld1 != null)
                {
                    fld1.SetValue(Support.ConvertYesNo(Accesories.EventRelays_BCDStatus));
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "VialPressSensorStatus");
                if (fld1 != null)
                {
                    fld1.SetValue(Support.ConvertYesNo(Accesories.VialPressSensorStatus));
                }
                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "HighPressure");
                if (fld1 != null)
                {
                    // HighPressure is derived rather than stored: it prints yes only when
                    // PPCStatus is 1 and TrapStatus is 0. PPC 1 with trap 1, or PPC 0 with any
                    // trap value, prints no.
                    if (Accesories.PPCStatus == 1 && Accesories.TrapStatus == 0)
                        fld1.SetValue(Support.ConvertYesNo(1));
                    else
                        fld1.SetValue(Support.ConvertYesNo(0));
                }
            }

        }
        void PopulatePreferences(XElement src, HSSetup Preferences)
        {
            //find the record source within the output xml
            XElement ds = src.Elements().
                FirstOrDefault(el => el.Attribute("id").Value == "PreferencesConfig");

            if (ds != null)
            {

                XElement fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "Alarm");
                if (fld1 != null)
                {
                    // Preference flags go through Support.ConvertOnOff, whereas the accessory
                    // flags use ConvertYesNo.
                    fld1.SetValue(Support.ConvertOnOff(Preferences.Alarm));
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "EconomyModeStatus");
                if (fld1 != null)
                {
                    fld1.SetValue(Support.ConvertOnOff(Preferences.EconomyModeStatus));
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "StopOnVialErrorStatus");
                if (fld1 != null)
                {
                    fld1.SetValue(Support.ConvertOnOff(Preferences.StopOnVialErrorStatus));
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "PriorityVials");
                if (fld1 != null)
                {
                    // PriorityVials is a numeric string: "0" prints the localized "NONE" resource
                    // and "12" prints as given. A non-numeric, empty or null value makes int.Parse
                    // throw, which ends the whole printout with an empty result through the
                    // caller's catch.
                    if (int.Parse(Preferences.PriorityVials) == 0)
                        fld1.SetValue(resMgr.GetString("NONE", System.Threading.Thread.CurrentThread.CurrentUICulture));
                    else
                        fld1.SetValue(Preferences.PriorityVials);
                }

                fld1 = ds.Elements("Field").
                   FirstOrDefault(el2 => el2.Attribute("id") != null && el2.Attribute("id").Value == "VentTime");
                if (fld1 != null)
                {
                    // VentTime is written as stored, without conversion.
                    fld1.SetValue(Preferences.VentTime);
                }

            }

        }
        /// <summary>
        /// Appends one Row per relay event under the section's Rows element, with the Time, the
        /// Relay and the on/off Status as three Cell children.
        /// </summary>
        void PopulateRelayEventTable(XElement src, List<EventRelay> events)
        {
            //find the record source within the output xml
            XElement ds = src.Elements().
                FirstOrDefault(el => el.Attribute("id").Value == "EventRelays");

            if (ds != null)
            {
                CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
                XElement XMLDataElement = ds.Element("Rows");

                // Row ids count only the rows actually added, starting at 1. For example, events
                // with times "", "0.5" and "1.0" produce rows with ids 1 and 2.
                int index = 0;
                foreach (EventRelay rTable in events)
                {
                    // Entries whose Time is the empty string are skipped and do not use up an
                    // index.
                    if(rTable.Time!=string.Empty)
                    {
                        XElement XMLEventTime = new XElement("Row", new XAttribute("id", ++index)
                                       , new XElement("Cell", rTable.Time)
                                        , new XElement("Cell", rTable.Relay)
                                         , new XElement("Cell", Support.ConvertOnOff(rTable.Status))
                            );
                        // The template section must contain a Rows element; without one this Add
                        // throws as soon as any event is added.
                        XMLDataElement.Add(XMLEventTime);
                    }
                }

            }

        }
        /// <summary>
        /// Returns the localized pressure unit label for the current UI culture, based on
        /// PressureUnits as last set by PopulateConfig.
        /// </summary>
        String GetColumnUnits()
        {
            String units = String.Empty;
            if (PressureUnits == 0)
                units = resMgr.GetString("kPa", Thread.CurrentThread.CurrentUICulture);
            else
                units = resMgr.GetString("psi", Thread.CurrentThread.CurrentUICulture);

            return units;
        }
        /// <summary>
        /// Returns the localized "min" label when InjectMode is 0 and the "mL" label otherwise.
        /// </summary>
        String GetTimeUnits()
        {
            String units = String.Empty;
            if (InjectMode == 0)
                units = resMgr.GetString("min", Thread.CurrentThread.CurrentUICulture);
            else
                units = resMgr.GetString("mL", Thread.CurrentThread.CurrentUICulture);

            return units;
        }
        /// <summary>
        /// Reads the template folder from the machine-wide registry value "HTMLDirectory". It
        /// returns null when the key or value is missing or the value is not a string, and callers
        /// then produce no printout.
        /// </summary>
        private String GetFolderLocation()
        {
            String path = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\VendorName\Instruments\", "HTMLDirectory",null) as String ;
            return path;
        }

        /// <summary>
        /// Parses a float with the invariant culture, so "1.5" gives 1.5 whatever the thread
        /// culture. Null or empty input throws ArgumentNullException, and any other unparsable text
        /// such as "abc" returns 0.
        /// </summary>
        private float SafeParse(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                throw new ArgumentNullException("input");
            }

            float value;
            if (float.TryParse(input, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }

            return 0;
        }


    }
}
