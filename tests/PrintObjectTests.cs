/*
 * Drives the print object through Module1's entry points, in the same way the host program does:
 * each test gets a fresh object from CreateInstanceDispatch, and Dispose releases it. The three
 * print calls must return, as a BSTR the test frees, the same text that a ReportGate gives for the
 * same XML. The other entries are checked to only trace or to answer E_NOTIMPL, and releasing the
 * object must end in FinalRelease.
 */
using System;
using System.Runtime.InteropServices;
using ReportWorkerHS;
using Xunit;

namespace HSPrintTests
{
    /// <summary>
    /// The COM print object of PrintReport_InterfaceHS, as the data system gets it from
    /// CreateInstanceDispatch.
    /// </summary>
    public unsafe class PrintObjectTests : IDisposable
    {
        /// <summary>
        /// The print interface pointer; a test that releases the object itself sets it to zero so
        /// Dispose does not release it again.
        /// </summary>
        private IntPtr print;

        public PrintObjectTests()
        {
            void* created;
            Assert.Equal(0, Module1.CreateInstanceDispatch(null, null, &created));
            print = new IntPtr(created);
        }

        public void Dispose()
        {
            if (print != IntPtr.Zero)
            {
                // ReleaseObject takes the object's start, which lies 8 bytes before the print
                // interface.
                Module1.ReleaseObject((ATL.CComObject*)((byte*)print - 8));
            }
        }

        private CPrintReport_InterfaceHS* PrintReport => (CPrintReport_InterfaceHS*)print;

        /// <summary>
        /// Copies the text up to its terminating null character, then frees the BSTR the print call
        /// handed back, so each report is freed once.
        /// </summary>
        private static string Received(char* report)
        {
            string text = new string(report);
            Marshal.FreeBSTR(new IntPtr(report));
            return text;
        }

        [Fact]
        public void PrintMethodReturnsTheFilledMethodReport()
        {
            string xml = Samples.Example("method.xml");
            IntPtr report = IntPtr.Zero;
            // Runs the call inside TraceOf so the trace lines can be checked, and carries the
            // written pointer out of the lambda as an IntPtr.
            string[] lines = Samples.TraceOf(() =>
            {
                char* written;
                fixed (char* text = xml)
                {
                    Assert.Equal(0, Module1.PrintMethod(PrintReport, text, null, default, &written));
                }
                report = new IntPtr(written);
            });

            // The expected text comes from a separate ReportGate fed the same XML, so this checks
            // the passing through rather than the report's content.
            Assert.Equal(((IReportGate)new ReportGate()).GetPrintableMethod(xml), Received((char*)report));
            Assert.EndsWith("Entering PrintMethod", lines[0]);
            Assert.EndsWith("Leaving PrintMethod", lines[1]);
        }

        [Fact]
        public void PrintConfigurationReturnsTheFilledConfigurationReport()
        {
            string xml = Samples.Example("config.xml");
            char* report = null;
            fixed (char* text = xml)
            {
                Assert.Equal(0, Module1.PrintConfiguration(PrintReport, text, &report));
            }

            Assert.Equal(((IReportGate)new ReportGate()).GetPrintableConfiguration(xml), Received(report));
        }

        [Fact]
        public void PrintPostRunReportReturnsTheFilledPostRunReport()
        {
            string xml = Samples.Example("postrun.xml");
            char* report = null;
            fixed (char* text = xml)
            {
                Assert.Equal(0, Module1.PrintPostRunReport(PrintReport, text, default, &report));
            }

            Assert.Equal(((IReportGate)new ReportGate()).GetPrintablePostRunReport(xml), Received(report));
        }

        [Fact]
        public void PrintMethodParametersAndPrintFunctionOnlyTrace()
        {
            string[] lines = Samples.TraceOf(() =>
            {
                char* report = null;
                // Both calls answer S_OK but write no report; report staying null shows that
                // neither wrote to it.
                Assert.Equal(0, Module1.PrintMethodParameters(PrintReport, null, default, &report));
                Assert.Equal(0, Module1.PrintFunction(PrintReport, null, null, default, &report));
                Assert.True(report == null);
            });

            // Four lines, an entering and a leaving line for each call in call order.
            Assert.Equal(4, lines.Length);
            Assert.EndsWith("Entering PrintMethodParameters", lines[0]);
            Assert.EndsWith("Leaving PrintFunction", lines[3]);
        }

        [Fact]
        public void InstrumentControlEntriesAreNotImplemented()
        {
            CPrintReport_InterfaceHS* t = PrintReport;
            // Calls every instrument control entry with null, zero or default arguments.
            int[] results =
            {
                Module1.Connect(t, null, 0), Module1.GetMethod(t, null), Module1.LoadMethod(t, null, 0, 0, null),
                Module1.LoadMethodParameters(t, null), Module1.GetAtMethodConditions(t, null),
                Module1.SetSpecialFunctions(t, null), Module1.Run(t, 0, 0f), Module1.Start(t), Module1.Stop(t, default),
                Module1.GetDescription(t, null, null, null), Module1.GetStatusDetail(t, null, null, null),
                Module1.GetStatus(t, null, null), Module1.GetErrors(t, null, null), Module1.ShowConfiguration(t, 0),
                Module1.GetReport(t, null), Module1.GetConfiguration(t, null), Module1.GetFunctions(t, null, null),
                Module1.GetImage(t, default, null, null), Module1.Reset(t), Module1.RequestLock(t, null, null, null),
                Module1.ReleaseLock(t)
            };

            // 0x80004001 is E_NOTIMPL.
            Assert.All(results, hr => Assert.Equal(unchecked((int)0x80004001), hr));
        }

        [Fact]
        public void ReleaseObjectEndsInFinalRelease()
        {
            // The pointer is copied for the lambda and print is cleared, so Dispose does not
            // release the object a second time.
            IntPtr released = print;
            string[] lines = Samples.TraceOf(() => Module1.ReleaseObject((ATL.CComObject*)((byte*)released - 8)));
            print = IntPtr.Zero;

            // The release writes a single trace line, FinalRelease's entering line.
            Assert.EndsWith("Entering FinalRelease", Assert.Single(lines));
        }
    }
}
