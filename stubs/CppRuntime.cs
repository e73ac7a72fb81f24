// Stand-in for the C++ runtime's part of the C++/CLI build: its managed start-up types, the gcroot
// handles, and the members of Module1 that the runtime and ATL supply. Under the CLR nothing needs
// the native module start-up, so its stages, ATL's registrar and aggregation do nothing here.
using System;
using System.Runtime.InteropServices;

namespace CrtImplementationDetails
{
	internal static class Progress
	{
		internal enum State
		{
			None
		}
	}

	internal class ModuleLoadException : Exception
	{
		internal ModuleLoadException(string message)
			: base(message)
		{
		}

		internal ModuleLoadException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	internal class ModuleLoadExceptionHandlerException : ModuleLoadException
	{
		internal ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException)
			: base(message, innerException)
		{
			NestedException = nestedException;
		}

		// The exception thrown while cleaning up after innerException.
		internal Exception NestedException { get; }
	}

	internal sealed class ModuleUninitializer
	{
		internal static readonly ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

		// Runs the handler when the domain unloads or the process exits.
		internal void AddHandler(EventHandler handler)
		{
			AppDomain.CurrentDomain.DomainUnload += handler;
			AppDomain.CurrentDomain.ProcessExit += handler;
		}
	}

	internal struct LanguageSupport
	{
	}

	internal class ThisModule
	{
	}
}

internal enum __enative_startup_state
{
	__uninitialized
}

// gcroot<ReportWorkerHS.IReportGate>: the GCHandle of the gate, as a pointer.
internal unsafe struct GateHandle
{
	internal void* handle;
}

// gcroot<String>: the GCHandle of a message, as a pointer.
internal unsafe struct MessageHandle
{
	internal void* handle;
}

internal partial class Module1
{
	// Load references, taken by InitializeLanguageSupport and dropped by DomainUnload and Cleanup.
	internal static int loadReferenceCount;

	// Whether the process-level and the per-domain start-up ran.
	internal static bool processInitialized;

	internal static bool domainInitialized;

	// Whether the module is initialized, and whether the native C runtime was started.
	internal static bool moduleInitialized;

	internal static bool nativeStarted;

	// The process exit list: its capacity in entries, and its encoded end and begin.
	internal static uint __exit_list_size_m;

	internal unsafe static delegate*<void>* __onexitend_m;

	internal unsafe static delegate*<void>* __onexitbegin_m;

	// No DllMain reason is recorded under the CLR.
	internal static uint __native_dllmain_reason = uint.MaxValue;

	internal static __enative_startup_state __native_startup_state;

	// The ATL module whose registry script UpdateRegistry runs.
	internal unsafe static void* atlModule;

	// Throws the failure HRESULT, as AtlThrow does.
	internal static void AtlThrow(int hr)
	{
		throw new COMException(null, hr);
	}

	// Clears the registrar's replacements; the stand-in registrar holds none.
	internal unsafe static int ClearExpansionVector(ATL.CExpansionVector* replacements)
	{
		return 0;
	}

	// Runs the module's registry script: there is no COM registry here, so it answers E_NOTIMPL.
	internal unsafe static int UpdateRegistryFromResource(void* module, uint resourceId, int register, int replacements)
	{
		return -2147467263;
	}

	// Creation inside an outer object: the print object is not aggregatable (CLASS_E_NOAGGREGATION).
	internal unsafe static int CreateAggregatedPrintObject(void* outer, _GUID* riid, void** ppv)
	{
		*ppv = null;
		return -2147221232;
	}

	// The exit handler that RegisterExitHandler registers: no native globals to destroy.
	internal static void ExitHandler()
	{
	}

	// Whether native process-level or per-domain start-up is wanted: under the CLR it is not.
	internal static bool NeedsProcessInitialization()
	{
		return false;
	}

	internal static bool NeedsDomainInitialization()
	{
		return false;
	}

	// The start-up stages of InitializeDefaultDomain and InitializeLanguageSupport, and the final
	// teardown.
	internal static void RunDefaultDomainInitialization()
	{
	}

	internal unsafe static void RunInitializationStages(CrtImplementationDetails.LanguageSupport* languageSupport)
	{
	}

	internal static void RunFinalTeardown()
	{
	}

	// The exit callbacks, for the domain and for the process.
	internal static void _app_exit_callback()
	{
	}

	internal static void _exit_callback()
	{
	}

	// Keeps the lock object in a new GCHandle whose pointer GetLockHandle reads; SetLockObject
	// clears the old pointer first.
	internal unsafe static void AllocateLockHandle(object value)
	{
		lockHandlePointer = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
	}

	// The lock object, or null when there is none.
	internal static object GetLockObject()
	{
		object handle = GetLockHandle();
		return handle == null ? null : ((GCHandle)handle).Target;
	}

	// Frees the lock object's handle.
	internal unsafe static void FreeLockHandle()
	{
		object handle = GetLockHandle();
		if (handle != null)
		{
			((GCHandle)handle).Free();
			lockHandlePointer = null;
		}
	}

	// Adds func to the process exit list.
	internal unsafe static int _atexit_m(delegate*<void> func)
	{
		fixed (uint* size = &__exit_list_size_m)
		fixed (delegate*<void>** end = &__onexitend_m)
		fixed (delegate*<void>** begin = &__onexitbegin_m)
		{
			return _atexit_helper(func, size, end, begin);
		}
	}
}
