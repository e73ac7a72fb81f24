/*
 * Passes each XML string to a new HSPrintHelper and returns its printable XML, and writes
 * timestamped trace lines; no state is kept, so calls need no order.
 */
using System;
using HSDataHelper.HSPrintHelper;

namespace ReportWorkerHS
{
    public class ReportGate : IReportGate
    {
        /// <summary>
        /// Explicit implementation: callable only through an IReportGate reference.
        /// </summary>
        string IReportGate.GetPrintableMethod(string method)
        {
            HSPrintHelper pr = new HSPrintHelper();
            string printable = pr.GetPrintXmlFromMethodXml(method);
            return printable;
        }

        string IReportGate.GetPrintableConfiguration(string config)
        {
            HSPrintHelper pr = new HSPrintHelper();
            string printable = pr.GetPrintXmlFromConfigXml(config);
            return printable;
        }

        string IReportGate.GetPrintablePostRunReport(string postrunreport)
        {
            HSPrintHelper pr = new HSPrintHelper();
            string printable = pr.GetPostRunPrintXmlFromReportXml(postrunreport);
            return printable;
        }

        void IReportGate.PrintToTrace(string message)
        {
            // DateTime.Now formats local time with the current culture, so "done" becomes "TRACE
            // <local time> ::::: done".
            string output = string.Format("TRACE {0} ::::: {1}", DateTime.Now, message);
            System.Diagnostics.Trace.WriteLine(output);
        }
    }
}
