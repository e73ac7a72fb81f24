using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Microsoft.Win32;
using Xunit;

// The registry value and the templates are shared by every test, so none run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HSPrintTests
{
    /// <summary>
    /// Points HTMLDirectory at the built templates in a Mono registry folder of the tests' own,
    /// and builds report XML from the README's examples.
    /// </summary>
    internal static class Samples
    {
        internal const string InstrumentsKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\VendorName\Instruments";

        static Samples()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "registry"));
            SetTemplateDirectory();
        }

        internal static void SetTemplateDirectory()
        {
            Registry.SetValue(InstrumentsKey, "HTMLDirectory", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates"));
        }

        /// <summary>
        /// The example file, with each (path, value) pair's element set to the value.
        /// </summary>
        internal static string Example(string name, params (string Path, string Value)[] changes)
        {
            XDocument document = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "examples", name));
            foreach (var change in changes)
            {
                document.Root.XPathSelectElement(change.Path).Value = change.Value;
            }
            return document.ToString();
        }

        /// <summary>
        /// The lines that the action writes to System.Diagnostics.Trace.
        /// </summary>
        internal static string[] TraceOf(Action action)
        {
            var written = new StringWriter();
            var listener = new TextWriterTraceListener(written);
            Trace.Listeners.Add(listener);
            try
            {
                action();
                Trace.Flush();
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
            return written.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// The field of a section in a printed report, or null when the report left it out.
        /// </summary>
        internal static XElement Field(string printed, string section, string field)
        {
            return XElement.Parse(printed).Elements()
                .Single(el => (string)el.Attribute("id") == section)
                .Elements("Field").SingleOrDefault(el => (string)el.Attribute("id") == field);
        }
    }
}
