using System;
using System.Runtime.InteropServices;

// The print object's native block. The print interface starts 8 bytes in, and the gcroot of the
// gate sits at byte 44, where FinalRelease reads it from the object's start and the print entry
// points at byte 36 from the interface. The block ends after that slot's pointer.
[StructLayout(LayoutKind.Sequential, Size = 52)]
internal struct CPrintReport_InterfaceHS
{
}

internal partial class Module1
{
	// Creates the print object with no outer object: sets up its gate handle, gives it a new
	// ReportGate as its FinalConstruct would, and hands back its print interface.
	internal unsafe static int CreatePrintObject(void* pv, _GUID* riid, void** ppv)
	{
		byte* instance = (byte*)Marshal.AllocHGlobal(sizeof(CPrintReport_InterfaceHS)).ToPointer();
		for (int index = 0; index < sizeof(CPrintReport_InterfaceHS); index++)
		{
			instance[index] = 0;
		}
		GateHandle* gate = InitGateHandle((GateHandle*)(instance + 44));
		AssignGate(gate, new ReportWorkerHS.ReportGate());
		*ppv = instance + 8;
		return 0;
	}

	// Releases the print object from its start: FinalRelease, then its gate handle and its memory.
	internal unsafe static void DeletePrintObject(CPrintReport_InterfaceHS* t)
	{
		FinalRelease(t);
		FreeGateHandle((GateHandle*)((byte*)t + 44));
		Marshal.FreeHGlobal(new IntPtr(t));
	}
}
