// Stand-in for the instrument data system, which loads the COM print object on Windows. It creates
// the object, makes one print call with the XML of a file, writes the report to standard output,
// frees the report's BSTR and releases the object.
using System;
using System.IO;
using System.Runtime.InteropServices;

internal static class Program
{
	private unsafe static int Main(string[] args)
	{
		if (args.Length != 2 || Array.IndexOf(new[] { "method", "config", "postrun" }, args[0]) < 0)
		{
			Console.Error.WriteLine("usage: DataSystemHost method|config|postrun FILE");
			return 2;
		}
		string xml = File.ReadAllText(args[1]);
		void* print;
		int hr = Module1.CreateInstanceDispatch(null, null, &print);
		if (hr < 0)
		{
			Console.Error.WriteLine("CreateInstanceDispatch failed: 0x{0:X8}", hr);
			return 1;
		}
		CPrintReport_InterfaceHS* printReport = (CPrintReport_InterfaceHS*)print;
		char* report = null;
		fixed (char* text = xml)
		{
			switch (args[0])
			{
			case "method":
				hr = Module1.PrintMethod(printReport, text, null, default, &report);
				break;
			case "config":
				hr = Module1.PrintConfiguration(printReport, text, &report);
				break;
			default:
				hr = Module1.PrintPostRunReport(printReport, text, default, &report);
				break;
			}
		}
		Console.WriteLine(new string(report));
		Marshal.FreeBSTR(new IntPtr(report));
		// The object starts 8 bytes before the print interface.
		Module1.ReleaseObject((ATL.CComObject*)((byte*)print - 8));
		return hr;
	}
}
