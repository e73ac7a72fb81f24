namespace ReportWorkerHS
{
    /// <summary>
    /// Interface that turns method, configuration and post-run report XML into printable XML
    /// </summary>
    public interface IReportGate
    {
        /// <summary>
        /// Method to get a printable XML of a method based on its XML format
        /// </summary>
        /// <param name="method">An XML string of the method in question</param>
        string GetPrintableMethod(string method);

        /// <summary>
        /// Method to get a printable XML of a configuration based on its XML format
        /// </summary>
        /// <param name="config">An XML string of the configuration in question</param>
        string GetPrintableConfiguration(string config);

        ///<summary>
        ///Method to get a printable XML of a postrun report based on its XML format
        /// </summary>
        /// <param name="postrunreport">An XML string of the postrun report in question</param>
        string GetPrintablePostRunReport(string postrunreport);

        /// <summary>
        /// Writes a time-stamped message to the trace
        /// </summary>
        /// <param name="message">The message to write</param>
        void PrintToTrace(string message);
    }
}
