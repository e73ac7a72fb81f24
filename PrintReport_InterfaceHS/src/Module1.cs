/*
 * Implements the native side of a COM report-printing component: GUID and path helpers,
 * fixed-layout ATL structures handled through raw pointer offsets, the component's interface
 * methods, and module startup and shutdown. Most instrument methods return one fixed negative
 * HRESULT. The print methods instead pass the incoming XML to an IReportGate object reached
 * through a GCHandle stored inside the component, and hand back its text as a BSTR. Startup and
 * unload share a load reference count and a lock object with its own reference count; that lock
 * guards additions to exit lists kept as encoded begin and end pointers. Every layout assumes
 * 4-byte pointers, so offsets such as +4 and +8 must match the native structure definitions.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
	/// <summary>
	/// Set to 1 by DomainUnload through Interlocked.Exchange. Only the call that finds it still 0
	/// does the unload work, so repeated unload notifications have no further effect.
	/// ResetUninitializedFlag sets it back to 0.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static int uninitializedFlag;

	/// <summary>
	/// This field and the other Progress.State fields (nativeState, perProcessState,
	/// perAppDomainState) each have a matching Reset method that sets them back to None.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State vtablesState;

	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static bool isDefaultDomain;

	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State nativeState;

	/// <summary>
	/// DomainUnload does nothing while this is 0, so the unload path is skipped until it has been
	/// set. ResetInitializedFlag sets it back to 0.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static int initializedFlag;

	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State perProcessState;

	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static CrtImplementationDetails.Progress.State perAppDomainState;

	/// <summary>
	/// Capacity of the app-domain exit list counted in 4-byte entries, not bytes.
	/// _initatexit_app_domain sets it to 32 for a 128-byte block.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;

	/// <summary>
	/// Begin and end of the app-domain exit list, stored only in EncodePointer form. They are equal
	/// when the list is empty, and each must go through DecodePointer before it is dereferenced or
	/// compared as an address.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitbegin_app_domain;

	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// Raw GCHandle value for the shared lock object. Null means no lock exists, and GetLockHandle
	/// then returns null.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static unsafe void* lockHandlePointer;

	/// <summary>
	/// Counts InitializeLock calls not yet matched by TerminateLock. AddLockReference resets it to
	/// 0 when it creates a new lock object, and ReleaseLockReference frees the handle when it drops
	/// back to 0.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static int lockReferenceCount;

	/// <summary>
	/// EncodePointer and DecodePointer guard the exit-list pointers. Every read in _atexit_helper
	/// decodes them first, and every write stores them encoded again.
	/// </summary>
	[DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SuppressUnmanagedCodeSecurity]
	[SecurityCritical]
	public unsafe static extern void* DecodePointer(void* Ptr);

	[DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* EncodePointer(void* Ptr);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int RegisterComModuleServer(ATL.CAtlComModule* module, int registerTypeLib, _GUID* clsid);

	[DllImport("ole32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int CoCreateInstance(_GUID* rclsid, IUnknown* outer, uint context, _GUID* riid, void** instance);

	[DllImport("ole32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int StringFromGUID2(_GUID* guid, char* buffer, int bufferLength);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int wcscat_s(char* destination, uint destinationSize, char* source);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int wcscpy_s(char* destination, uint destinationSize, char* source);

	[DllImport("OLEAUT32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int LoadTypeLib(char* fileName, ITypeLib** typeLib);

	[DllImport("OLEAUT32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern char* SysAllocString(char* text);

	[DllImport("OLEAUT32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void SysFreeString(char* bstr);

	[DllImport("OLEAUT32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern uint SysStringLen(char* bstr);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int UnregisterComModuleServer(ATL.CAtlComModule* module, int unregisterTypeLib, _GUID* clsid);

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void LeaveCriticalSection(_RTL_CRITICAL_SECTION* section);

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void EnterCriticalSection(_RTL_CRITICAL_SECTION* section);

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* DecodeSystemPointer(void* pointer);

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int SetThreadLocale(uint locale);

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern uint GetThreadLocale();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int InitializeCriticalSectionEx(_RTL_CRITICAL_SECTION* section, uint spinCount, uint flags);

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* EncodeSystemPointer(void* pointer);

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DeleteCriticalSection(_RTL_CRITICAL_SECTION* section);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int _wcsnicmp(char* first, char* second, uint count);

	/// <summary>
	/// Bound through a decorated C++ export name rather than a plain C name. DeleteArray below is
	/// bound the same way.
	/// </summary>
	[DllImport("msvcrt.dll", EntryPoint = "??3@YAXPAX@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void delete(void* memory);

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern uint GetModuleFileNameW(HINSTANCE__* module, char* fileName, uint size);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* NewArrayNoThrow(uint size, std.nothrow_t* tag);

	[DllImport("msvcrt.dll", EntryPoint = "??_V@YAXPAX@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void DeleteArray(void* memory);

	/// <summary>
	/// _recalloc grows a block and zero-fills the added part. AddToSimpleMap uses it to extend the
	/// key and value pointer arrays by one slot each.
	/// </summary>
	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* _recalloc(void* memory, uint count, uint size);

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern HINSTANCE__* LoadLibraryExW(char* fileName, void* file, uint flags);

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern HRSRC__* FindResourceW(HINSTANCE__* module, char* name, char* type);

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* LoadResource(HINSTANCE__* module, HRSRC__* resource);

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern uint SizeofResource(HINSTANCE__* module, HRSRC__* resource);

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int MultiByteToWideChar(uint codePage, uint flags, sbyte* source, int sourceLength, char* destination, int destinationLength);

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern uint GetLastError();

	[DllImport("ole32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* CoTaskMemAlloc(uint size);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern char* wcsstr(char* text, char* search);

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void RaiseException(uint code, uint flags, uint argumentCount, uint* arguments);

	[DllImport("ole32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* CoTaskMemRealloc(void* memory, uint size);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int memcpy_s(void* destination, uint destinationSize, void* source, uint count);

	[DllImport("ADVAPI32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int RegDeleteValueW(HKEY__* key, char* valueName);

	[DllImport("ADVAPI32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int RegCreateKeyExW(HKEY__* key, char* subKey, uint reserved, char* className, uint options, uint access, _SECURITY_ATTRIBUTES* security, HKEY__** result, uint* disposition);

	[DllImport("OLEAUT32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int VarUI4FromStr(char* text, uint locale, uint flags, uint* result);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void free(void* memory);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* malloc(uint size);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void __CxxUnregisterExceptionObject(void* state, int result);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int __CxxQueryExceptionSize();

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int __CxxDetectRethrow(void* exceptionPointers);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int __CxxRegisterExceptionObject(void* exceptionPointers, void* storage);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int __CxxExceptionFilter(void* exception, void* type, int flags, void* copy);

	[DllImport("ADVAPI32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int RegSetValueExW(HKEY__* key, char* valueName, uint reserved, uint type, byte* data, uint dataSize);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void _CxxThrowException(void* exceptionObject, _s__ThrowInfo* throwInfo);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int wcsncpy_s(char* destination, uint destinationSize, char* source, uint count);

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int lstrcmpiW(char* first, char* second);

	[DllImport("ADVAPI32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int RegOpenKeyExW(HKEY__* key, char* subKey, uint options, uint access, HKEY__** result);

	[DllImport("ADVAPI32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int RegEnumKeyExW(HKEY__* key, uint index, char* name, uint* nameLength, uint* reserved, char* className, uint* classLength, _FILETIME* lastWriteTime);

	[DllImport("ADVAPI32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int RegQueryInfoKeyW(HKEY__* key, char* className, uint* classLength, uint* reserved, uint* subKeyCount, uint* maxSubKeyLength, uint* maxClassLength, uint* valueCount, uint* maxValueNameLength, uint* maxValueLength, uint* securityDescriptorLength, _FILETIME* lastWriteTime);

	[DllImport("ADVAPI32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int RegCloseKey(HKEY__* key);

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern HINSTANCE__* GetModuleHandleW(char* moduleName);

	[DllImport("ADVAPI32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int RegDeleteKeyW(HKEY__* key, char* subKey);

	[DllImport("USER32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern char* CharNextW(char* current);

	[DllImport("ole32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void CoTaskMemFree(void* memory);

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int FreeLibrary(HINSTANCE__* module);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void delete(void* memory, std.nothrow_t* tag);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* @new(uint size, std.nothrow_t* tag);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void TermComModule(ATL.CAtlComModule* module);

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* LocalFree(void* memory);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void* _getFiberPtrId();

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _amsg_exit(int errorNumber);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void __security_init_cookie();

	[DllImport("KERNEL32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void Sleep(uint milliseconds);

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _cexit();

	[DllImport("msvcrt.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* exceptionPointers);

	[DllImport("msvcrt.dll", EntryPoint = "?terminate@@YAXXZ", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void terminate();

	/// <summary>
	/// Compares all 16 bytes one at a time. It returns 0 at the first differing byte, and 1 only
	/// when every byte matches.
	/// </summary>
	internal unsafe static int IsEqualGUID(_GUID* rguid1, _GUID* rguid2)
	{
		byte* left = (byte*)rguid1;
		byte* right = (byte*)rguid2;
		for (int index = 0; index < 16; index++)
		{
			if (left[index] != right[index])
			{
				return 0;
			}
		}
		return 1;
	}

	/// <summary>
	/// Walks the string with CharNextW. It remembers the last '.' (46) and forgets it at each '\'
	/// (92), so a dot inside a directory name never counts. It returns the last dot after the final
	/// backslash, or else the pointer to the terminator. For "dir\x.tar.gz" it returns ".gz"; for
	/// "a.b\c" it returns the empty end. A null input yields null.
	/// </summary>
	internal unsafe static char* FindExtension(char* psz)
	{
		if (psz == null)
		{
			return null;
		}
		char* extension = null;
		ushort current = *(ushort*)psz;
		while (current != 0)
		{
			if (current == 46)
			{
				extension = psz;
			}
			else if (current == 92)
			{
				extension = null;
			}
			psz = CharNextW(psz);
			current = *(ushort*)psz;
		}
		char* result;
		if (extension == null)
		{
			result = psz;
		}
		else
		{
			result = extension;
		}
		return result;
	}

	/// <summary>
	/// Passes the BSTR held in the wrapper's first word to SysFreeString; the stored pointer itself
	/// is left as it is.
	/// </summary>
	internal unsafe static void FreeBstr(ATL.CComBSTR* t)
	{
		SysFreeString(*(char**)t);
	}

	/// <summary>
	/// Returns the number of characters up to and including the last '\' (92), '/' (47) or ':'
	/// (58). A path with none of these gives 0, and so does a null pointer. For "C:\dir\file.dll",
	/// directoryEnd ends just past the second backslash, 14 bytes in, so the result is 7
	/// ("C:\dir\").
	/// </summary>
	internal unsafe static uint GetDirectoryLength(char* lpszPathName)
	{
		if (lpszPathName == null)
		{
			return 0u;
		}
		char* directoryEnd = lpszPathName;
		char* current = lpszPathName;
		if (*(ushort*)lpszPathName != 0)
		{
			do
			{
				char* next = CharNextW(current);
				ushort character = *(ushort*)current;
				if (character == 92 || character == 47 || character == 58)
				{
					directoryEnd = next;
				}
				current = next;
			}
			while (*(ushort*)current != 0);
		}
		// The shift by 1 turns the byte distance into a count of 2-byte characters.
		return (uint)((int)((byte*)directoryEnd - (byte*)lpszPathName) >> 1);
	}

	/// <summary>
	/// Gives the same result as IsEqualGUID, but compares the 16 bytes as four 32-bit words at
	/// offsets 0, 4, 8 and 12.
	/// </summary>
	internal unsafe static int InlineIsEqualGUID(_GUID* rguid1, _GUID* rguid2)
	{
		int result;
		if (*(int*)rguid1 == *(int*)rguid2 && *(int*)((byte*)rguid1 + 4) == *(int*)((byte*)rguid2 + 4) && *(int*)((byte*)rguid1 + 8) == *(int*)((byte*)rguid2 + 8) && *(int*)((byte*)rguid1 + 12) == *(int*)((byte*)rguid2 + 12))
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	/// <summary>
	/// Lock layout: the critical section pointer is at offset 0, and a one-byte "held" flag is at
	/// offset 4. The flag is cleared first and set only after EnterCriticalSection returns, so
	/// ReleaseCritSecLock leaves the section only if it was actually entered.
	/// </summary>
	internal unsafe static ATL.CComCritSecLock* InitCritSecLock(ATL.CComCritSecLock* t, ATL.CComCriticalSection* cs, [MarshalAs(UnmanagedType.U1)] bool bInitialLock)
	{
		*(ATL.CComCriticalSection**)t = cs;
		*((byte*)t + 4) = 0;
		if (bInitialLock)
		{
			EnterCriticalSection((_RTL_CRITICAL_SECTION*)cs);
			*((byte*)t + 4) = 1;
		}
		return t;
	}

	/// <summary>
	/// Leaves the section only while the held flag is set, then clears the flag, so a second call
	/// does nothing.
	/// </summary>
	internal unsafe static void ReleaseCritSecLock(ATL.CComCritSecLock* t)
	{
		if (*((byte*)t + 4) != 0)
		{
			LeaveCriticalSection(*(_RTL_CRITICAL_SECTION**)t);
			*((byte*)t + 4) = 0;
		}
	}

	/// <summary>
	/// InitializeCriticalSectionEx signals failure by returning 0. The thread's last error is then
	/// turned into an HRESULT; for example, error 8 becomes 0x80070008, which is -2147024888 as an
	/// int. Success returns 0.
	/// </summary>
	internal unsafe static int InitCriticalSection(ATL.CComCriticalSection* t)
	{
		int result = 0;
		if (InitializeCriticalSectionEx((_RTL_CRITICAL_SECTION*)t, 0u, 0u) == 0)
		{
			uint lastError = GetLastError();
			uint hresult;
			// Codes that are zero or negative as an int pass through unchanged. Positive codes
			// keep their low 16 bits and are ORed with 0x80070000.
			if ((int)lastError <= 0)
			{
				hresult = lastError;
			}
			else
			{
				hresult = (lastError & 65535u | 2147942400u);
			}
			result = (int)hresult;
		}
		return result;
	}

	internal unsafe static void TermCriticalSection(ATL.CComCriticalSection* t)
	{
	}

	/// <summary>
	/// Zeroes the three 32-bit fields of the vector at offsets 0, 4 and 8, leaving it empty with no
	/// storage.
	/// </summary>
	internal unsafe static ATL.CExpansionVector* InitExpansionVector(ATL.CExpansionVector* t)
	{
		*(int*)t = 0;
		*(int*)((byte*)t + 4) = 0;
		*(int*)((byte*)t + 8) = 0;
		return t;
	}

	/// <summary>
	/// Always returns the same negative HRESULT and never writes ppvObject, so no interface can be
	/// obtained from this object.
	/// </summary>
	internal unsafe static int RegObjectQueryInterface(ATL.CRegObject* t, _GUID* riid, void** ppvObject)
	{
		return -2147467263;
	}

	/// <summary>
	/// AddRef returns 1 and Release returns 0 without counting anything, so these calls never
	/// decide when the object is freed.
	/// </summary>
	internal unsafe static uint RegObjectAddRef(ATL.CRegObject* t)
	{
		return 1u;
	}

	internal unsafe static uint RegObjectRelease(ATL.CRegObject* t)
	{
		return 0u;
	}

	internal unsafe static void DestroySimpleMap(ATL.CSimpleMap* t)
	{
		ClearSimpleMap(t);
	}

	/// <summary>
	/// Frees the key array (offset 0) and the value array (offset 4), sets each pointer to null,
	/// and sets the count at offset 8 to 0. The strings the arrays point to are not freed here.
	/// Calling it again on an empty map is harmless because both pointers are already null.
	/// </summary>
	internal unsafe static void ClearSimpleMap(ATL.CSimpleMap* t)
	{
		void* keys = *(void**)t;
		if (keys != null)
		{
			free(keys);
			*(void**)t = null;
		}
		void* values = *(void**)((byte*)t + 4);
		if (values != null)
		{
			free(values);
			*(void**)((byte*)t + 4) = null;
		}
		*(int*)((byte*)t + 8) = 0;
	}

	/// <summary>
	/// The replacement table is the expansion vector that starts at offset 4 of the CRegObject.
	/// </summary>
	internal unsafe static int ClearReplacements(ATL.CRegObject* t)
	{
		return ClearExpansionVector((ATL.CExpansionVector*)((byte*)t + 4));
	}

	/// <summary>
	/// Copies a string while doubling each single quote (39), and always ends the output with a
	/// terminator when destSizeInChars is nonzero. Trace with destSizeInChars 5 and input "a'b":
	/// 'a' brings count to 1; the quote is copied, count goes to 2, which is under 4, so a second
	/// quote is written; count becomes 3; 'b' brings it to 4, and the loop stops. The output is
	/// "a''b".
	/// </summary>
	internal unsafe static void CopyEscapingQuotes(char* lpDest, uint destSizeInChars, char* lp)
	{
		if (destSizeInChars != 0u)
		{
			uint count = 0u;
			// One slot is kept for the terminator, so at most destSizeInChars - 1 characters are
			// written, counting each doubled quote. A size of 1 writes only the terminator.
			if (0u < destSizeInChars - 1u)
			{
				do
				{
					ushort character = *(ushort*)lp;
					if (character == 0)
					{
						break;
					}
					*(ushort*)lpDest = character;
					lpDest = (char*)((byte*)lpDest + 2);
					if (*(ushort*)lp == 39)
					{
						count += 1u;
						// The extra quote counts toward the limit even when there is no room left
						// to write it. In that case the copy ends with a single quote.
						if (count < destSizeInChars - 1u)
						{
							*(short*)lpDest = 39;
							lpDest = (char*)((byte*)lpDest + 2);
						}
					}
					lp = (char*)((byte*)lp + 2);
					count += 1u;
				}
				while (count < destSizeInChars - 1u);
			}
			*(short*)lpDest = 0;
		}
	}

	/// <summary>
	/// Measures src up to its terminator and copies that many characters plus the terminator with
	/// memcpy_s. It returns true only when memcpy_s reports 0, which includes the case where the
	/// string fits in maxSize characters.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool CopyStringSafe(char* dest, uint maxSize, char* src)
	{
		int length;
		if (src == null)
		{
			length = 0;
		}
		else
		{
			char* end = src;
			if (*(short*)src != 0)
			{
				do
				{
					end = (char*)((byte*)end + 2);
				}
				while (*(short*)end != 0);
			}
			length = (int)((byte*)end - (byte*)src >> 1);
		}
		// maxSize << 1 is the destination capacity in bytes, and length * 2 + 2 includes the
		// terminator. "abc" copies 8 bytes, so maxSize must be at least 4.
		return 0 == memcpy_s(dest, maxSize << 1, src, (uint)(length * 2 + 2));
	}

	/// <summary>
	/// Releases the array with DeleteArray, then zeroes the first word so the buffer no longer
	/// refers to the freed block.
	/// </summary>
	internal unsafe static void FreeArrayBuffer(ATL.ArrayBuffer* t)
	{
		DeleteArray(*(void**)t);
		*(int*)t = 0;
	}

	/// <summary>
	/// Has no effect. AddToSimpleMap calls it only when storing a key or value slot did not
	/// complete.
	/// </summary>
	internal unsafe static void PlacementDelete(void* memory, char** place)
	{
	}

	/// <summary>
	/// Appends one key/value pair. Each pointer array grows by one 4-byte slot, the new pointers go
	/// at index count, and then the count at offset 8 rises. It returns 1 on success and 0 when
	/// either growth fails. Only the pointers are stored; the caller keeps ownership of the strings
	/// themselves.
	/// </summary>
	internal unsafe static int AddToSimpleMap(ATL.CSimpleMap* t, char** key, char** val)
	{
		ATL.CSimpleMap* sizeField = (ATL.CSimpleMap*)((byte*)t + 8);
		// Asks for count + 1 slots of 4 bytes each; with a count of 3, that is 16 bytes.
		char** newKeys = (char**)_recalloc(*(void**)t, (uint)(*(int*)sizeField + 1), 4u);
		if (newKeys == null)
		{
			return 0;
		}
		*(char***)t = newKeys;
		ATL.CSimpleMap* valuesField = (ATL.CSimpleMap*)((byte*)t + 4);
		char** newValues = (char**)_recalloc(*(void**)valuesField, (uint)(*(int*)sizeField + 1), 4u);
		// If this second growth fails, the key array has already been replaced but the count is
		// unchanged, so the map stays at its old size.
		if (newValues == null)
		{
			return 0;
		}
		*(char***)valuesField = newValues;
		// Both slots for the new pair sit at byte offset count * 4 in their arrays; for a count of
		// 3 that is offset 12.
		int count = *(int*)sizeField;
		int offset = count * 4;
		ATL.CSimpleMap.Slot* keySlot = (ATL.CSimpleMap.Slot*)(*(byte**)t + offset);
		bool keyStored = false;
		try
		{
			if (keySlot != null)
			{
				*(char**)keySlot = *key;
			}
			keyStored = true;
		}
		finally
		{
			if (!keyStored)
			{
				PlacementDelete((void*)keySlot, (char**)(*(byte**)t + count * 4));
			}
		}
		ATL.CSimpleMap.Slot* valueSlot = (ATL.CSimpleMap.Slot*)(*(byte**)valuesField + offset);
		bool valueStored = false;
		try
		{
			if (valueSlot != null)
			{
				*(char**)valueSlot = *val;
			}
			valueStored = true;
		}
		finally
		{
			if (!valueStored)
			{
				PlacementDelete((void*)valueSlot, (char**)(*(byte**)((byte*)t + 4) + count * 4));
			}
		}
		*(int*)sizeField = *(int*)sizeField + 1;
		// The count rises only after both slots hold their pointers.
		return 1;
	}

	/// <summary>
	/// Frees whatever pointer is in the first word. Only DestroyTextBuffer checks whether that
	/// pointer is the inline storage, so callers should free through it.
	/// </summary>
	internal unsafe static void FreeTextBuffer(ATL.TextBuffer* t)
	{
		free(*(void**)t);
	}

	/// <summary>
	/// Inline storage starts at t + 4. The heap is freed only when the first word points somewhere
	/// else, so a small buffer is never passed to free.
	/// </summary>
	internal unsafe static void DestroyTextBuffer(ATL.TextBuffer* t)
	{
		if (*(byte**)t != (byte*)t + 4)
		{
			FreeTextBuffer(t);
		}
	}

	/// <summary>
	/// Stores the malloc result in the first word. A null result is passed to AtlThrow before the
	/// store is reached.
	/// </summary>
	internal unsafe static void AllocateTextBufferOnHeap(ATL.TextBuffer* t, uint nBytes)
	{
		char* buffer = (char*)malloc(nBytes);
		if (buffer == null)
		{
			AtlThrow(-2147024882);
		}
		*(char**)t = buffer;
	}

	internal unsafe static char* AllocateTextBuffer(ATL.TextBuffer* t, uint nElements)
	{
		// The element count is doubled with an overflow check. For example, 600 characters become
		// 1200 bytes and go to the heap, while 300 characters become 600 bytes and stay inline.
		uint byteCount = MultiplyChecked(nElements, 2u);
		// Up to 1024 bytes (512 characters) use the inline storage. Larger sizes go to the heap,
		// and a failed allocation is reported through AtlThrow with E_OUTOFMEMORY.
		if (byteCount > 1024u)
		{
			AllocateTextBufferOnHeap(t, byteCount);
		}
		else
		{
			*(byte**)t = (byte*)t + 4;
		}
		return *(char**)t;
	}

	/// <summary>
	/// Applies the same mapping as Win32ErrorToHResult to GetLastError, so a thread with no error
	/// gives 0.
	/// </summary>
	internal static int LastErrorAsHResult()
	{
		uint lastError = GetLastError();
		uint hresult;
		if ((int)lastError <= 0)
		{
			hresult = lastError;
		}
		else
		{
			hresult = (lastError & 65535u | 2147942400u);
		}
		return (int)hresult;
	}

	/// <summary>
	/// Multiplies in 64 bits and returns null instead of calling CoTaskMemAlloc when the product
	/// exceeds uint.MaxValue. For example, 65536 × 65536 = 2^32 returns null.
	/// </summary>
	internal unsafe static void* AllocateTaskMemArray(uint nCount, uint nSize)
	{
		ulong total = (ulong)nCount * (ulong)nSize;
		uint size;
		if (total <= uint.MaxValue)
		{
			size = (uint)total;
		}
		else
		{
			return null;
		}
		return CoTaskMemAlloc(size);
	}

	/// <summary>
	/// Capacity is at least 100 characters; any smaller request becomes 1000, so nInitial 50
	/// allocates 2000 bytes. Fields: the used length at offset 0, the capacity at offset 4, and the
	/// buffer at offset 8. A failed allocation leaves null at offset 8 and no terminator written.
	/// </summary>
	internal unsafe static ATL.CRegParser.CParseBuffer* InitParseBuffer(ATL.CRegParser.CParseBuffer* t, int nInitial)
	{
		int capacity;
		if (nInitial >= 100)
		{
			capacity = nInitial;
		}
		else
		{
			capacity = 1000;
		}
		nInitial = capacity;
		*(int*)t = 0;
		*(int*)((byte*)t + 4) = nInitial;
		void* buffer = AllocateTaskMemArray((uint)nInitial, 2u);
		*(void**)((byte*)t + 8) = buffer;
		if (buffer != null)
		{
			*(short*)buffer = 0;
		}
		return t;
	}

	/// <summary>
	/// Releases the buffer at offset 8 with CoTaskMemFree, which pairs with the CoTaskMemAlloc in
	/// AllocateTaskMemArray.
	/// </summary>
	internal unsafe static void FreeParseBuffer(ATL.CRegParser.CParseBuffer* t)
	{
		CoTaskMemFree(*(void**)((byte*)t + 8));
	}

	/// <summary>
	/// Returns the address of the value slot at nIndex, where values live at offset 4 and the count
	/// at offset 8. An index below 0, or at or beyond the count, raises a structured exception with
	/// a fixed code; null is returned only if that call comes back.
	/// </summary>
	internal unsafe static char** GetSimpleMapValueAt(ATL.CSimpleMap* t, int nIndex)
	{
		char** result;
		if (nIndex >= 0 && nIndex < *(int*)((byte*)t + 8))
		{
			result = (char**)(*(byte**)((byte*)t + 4) + nIndex * 4);
		}
		else
		{
			RaiseException(3221225612u, 1u, 0u, null);
			result = null;
		}
		return result;
	}

	/// <summary>
	/// Uses the same 64-bit overflow check as AllocateTaskMemArray. On overflow it returns null
	/// without calling CoTaskMemRealloc, so pvMemory stays valid and unchanged.
	/// </summary>
	internal unsafe static void* ReallocateTaskMemArray(void* pvMemory, uint nCount, uint nSize)
	{
		ulong total = (ulong)nCount * (ulong)nSize;
		uint size;
		if (total <= uint.MaxValue)
		{
			size = (uint)total;
		}
		else
		{
			return null;
		}
		return CoTaskMemRealloc(pvMemory, size);
	}

	/// <summary>
	/// Steps with CharNextW and returns a pointer to the first character equal to ch. It returns
	/// null when ch is absent or lpsz is null; searching for 0 also returns null, because the loop
	/// stops at the terminator.
	/// </summary>
	internal unsafe static char* FindChar(char* lpsz, [MarshalAs(UnmanagedType.U2)] char ch)
	{
		char* found = null;
		if (lpsz == null)
		{
			return null;
		}
		ushort current = *(ushort*)lpsz;
		while (current != 0)
		{
			if (current == ch)
			{
				found = lpsz;
				break;
			}
			lpsz = CharNextW(lpsz);
			current = *(ushort*)lpsz;
		}
		return found;
	}

	/// <summary>
	/// Writes the string including its terminator under the key handle in the first word, with the
	/// caller's dwType. A null value returns 13 without touching the registry.
	/// </summary>
	internal unsafe static int SetRegKeyStringValue(ATL.CRegKey* t, char* pszValueName, char* pszValue, uint dwType)
	{
		int result;
		if (pszValue == null)
		{
			result = 13;
		}
		else
		{
			char* end = pszValue;
			if (*(short*)pszValue != 0)
			{
				do
				{
					end = (char*)((byte*)end + 2);
				}
				while (*(short*)end != 0);
			}
			// The size in bytes is (length + 1) * 2, so "abc" is written as 8 bytes.
			result = RegSetValueExW(*(HKEY__**)t, pszValueName, 0u, dwType, (byte*)pszValue, (uint)(int)((byte*)end - (byte*)pszValue >> 1) * 2u + 2u);
		}
		return result;
	}

	/// <summary>
	/// Frees the pointer in the first word without checking it; DestroyCharBuffer does that check.
	/// </summary>
	internal unsafe static void FreeCharBuffer(ATL.CharBuffer* t)
	{
		free(*(void**)t);
	}

	/// <summary>
	/// Calls free only when the first word does not point at the inline storage at t + 4.
	/// </summary>
	internal unsafe static void DestroyCharBuffer(ATL.CharBuffer* t)
	{
		if (*(byte**)t != (byte*)t + 4)
		{
			FreeCharBuffer(t);
		}
	}

	internal unsafe static void AllocateCharBufferOnHeap(ATL.CharBuffer* t, uint nBytes)
	{
		char* buffer = (char*)malloc(nBytes);
		if (buffer == null)
		{
			AtlThrow(-2147024882);
		}
		*(char**)t = buffer;
	}

	/// <summary>
	/// The threshold here is 256 bytes, and nBytes is used as given with no element scaling. 256
	/// bytes stays inline, and 257 goes to the heap.
	/// </summary>
	internal unsafe static char* AllocateCharBuffer(ATL.CharBuffer* t, uint nBytes)
	{
		if (nBytes > 256u)
		{
			AllocateCharBufferOnHeap(t, nBytes);
		}
		else
		{
			*(byte**)t = (byte*)t + 4;
		}
		return *(char**)t;
	}

	/// <summary>
	/// Walks a list of terminated strings until it meets an empty one, adding each string's size
	/// including its terminator. It then writes the whole block as type 7. A null value returns 13.
	/// </summary>
	internal unsafe static int SetRegKeyMultiStringValue(ATL.CRegKey* t, char* pszValueName, char* pszValue)
	{
		int result;
		if (pszValue == null)
		{
			result = 13;
		}
		else
		{
			char* current = pszValue;
			uint length;
			uint totalBytes = 0u;
			do
			{
				char* end = current;
				if (*(short*)current != 0)
				{
					do
					{
						end = (char*)((byte*)end + 2);
					}
					while (*(short*)end != 0);
				}
				// For "a\0bc\0\0", the lengths are 2, 3 and then 1 for the final empty string,
				// which ends the loop. totalBytes is 4 + 6 + 2 = 12.
				length = (uint)(int)((byte*)end - (byte*)current >> 1) + 1u;
				current = (char*)((byte*)current + length * 2u);
				totalBytes = length * 2u + totalBytes;
			}
			while (length != 1u);
			result = RegSetValueExW(*(HKEY__**)t, pszValueName, 0u, 7u, (byte*)pszValue, totalBytes);
		}
		return result;
	}

	/// <summary>
	/// ByteBuffer uses the same layout as CharBuffer: a pointer at offset 0 and inline storage from
	/// offset 4.
	/// </summary>
	internal unsafe static void FreeByteBuffer(ATL.ByteBuffer* t)
	{
		free(*(void**)t);
	}

	internal unsafe static void DestroyByteBuffer(ATL.ByteBuffer* t)
	{
		if (*(byte**)t != (byte*)t + 4)
		{
			FreeByteBuffer(t);
		}
	}

	internal unsafe static void AllocateByteBufferOnHeap(ATL.ByteBuffer* t, uint nBytes)
	{
		byte* buffer = (byte*)malloc(nBytes);
		if (buffer == null)
		{
			AtlThrow(-2147024882);
		}
		*(byte**)t = buffer;
	}

	/// <summary>
	/// Requests up to 256 bytes use the inline storage; larger ones are malloc'd, and a failed
	/// allocation goes through AtlThrow.
	/// </summary>
	internal unsafe static byte* AllocateByteBuffer(ATL.ByteBuffer* t, uint nBytes)
	{
		if (nBytes > 256u)
		{
			AllocateByteBufferOnHeap(t, nBytes);
		}
		else
		{
			*(byte**)t = (byte*)t + 4;
		}
		return *(byte**)t;
	}

	/// <summary>
	/// Returns the exact product whenever it fits in 32 bits. For example, 0x80000000 × 2 overflows
	/// and goes to AtlThrow.
	/// </summary>
	internal static uint MultiplyChecked(uint tLeft, uint tRight)
	{
		// Overflow is reported through AtlThrow, and 0 is returned if AtlThrow comes back.
		ulong product = (ulong)tLeft * (ulong)tRight;
		uint result;
		if (product <= uint.MaxValue)
		{
			result = (uint)product;
		}
		else
		{
			AtlThrow(-2147024362);
			result = 0u;
		}
		return result;
	}

	/// <summary>
	/// Maps '0'-'9', 'A'-'F' and 'a'-'f' to 0-15, and every other character to 0. 'A' - '7' is 10
	/// and 'a' - 'W' is 10, so 'C' gives 67 - 55 = 12.
	/// </summary>
	internal static byte HexDigitValue([MarshalAs(UnmanagedType.U2)] char ch)
	{
		int digit = ch - '0';
		int result;
		if ((uint)digit <= 9u)
		{
			result = digit;
		}
		else if ((uint)(ch - 'A') <= 5u)
		{
			result = ch - '7';
		}
		else if ((uint)(ch - 'a') <= 5u)
		{
			result = ch - 'W';
		}
		else
		{
			result = 0;
		}
		return (byte)result;
	}

	/// <summary>
	/// Maps a C runtime error number to an AtlThrow call. 0 and 80 come back unchanged. 12 goes to
	/// the same HRESULT the heap allocators use. 22 and 34 share another HRESULT. Any other value
	/// uses a generic HRESULT and returns 0 if AtlThrow comes back.
	/// </summary>
	internal static int CheckErrno(int nError)
	{
		switch (nError)
		{
		case 0:
		case 80:
			return nError;
		case 12:
			// With 12 there are two AtlThrow calls in a row; the second runs only if the first
			// returns.
			AtlThrow(-2147024882);
			AtlThrow(-2147024809);
			return nError;
		case 22:
		case 34:
			AtlThrow(-2147024809);
			return nError;
		default:
			AtlThrow(-2147467259);
			return 0;
		}
	}

	/// <summary>
	/// Closes the handle at offset 0 only when it is nonzero, and returns RegCloseKey's result or
	/// 0. It always zeroes the handle and the field at offset 4, so a second close returns 0.
	/// </summary>
	internal unsafe static int CloseRegKey(ATL.CRegKey* t)
	{
		int result = 0;
		if (*(int*)t != 0)
		{
			result = RegCloseKey(*(HKEY__**)t);
			*(int*)t = 0;
		}
		*(int*)((byte*)t + 4) = 0;
		return result;
	}

	/// <summary>
	/// Does the same as CloseRegKey but discards the result of RegCloseKey.
	/// </summary>
	internal unsafe static void DestroyRegKey(ATL.CRegKey* t)
	{
		if (*(int*)t != 0)
		{
			RegCloseKey(*(HKEY__**)t);
			*(int*)t = 0;
		}
		*(int*)((byte*)t + 4) = 0;
	}

	/// <summary>
	/// Takes over hKey as the wrapper's handle and zeroes the two fields that follow. Any handle
	/// the wrapper held before is overwritten without being closed.
	/// </summary>
	internal unsafe static void InitRegKey(ATL.CRegKey* t, HKEY__* hKey)
	{
		*(HKEY__**)t = hKey;
		*(int*)((byte*)t + 4) = 0;
		*(int*)((byte*)t + 8) = 0;
	}

	/// <summary>
	/// Hands the handle to the caller and clears all three fields without closing the handle, so
	/// the caller must close it.
	/// </summary>
	internal unsafe static HKEY__* DetachRegKey(ATL.CRegKey* t)
	{
		HKEY__* result = *(HKEY__**)t;
		*(int*)t = 0;
		*(int*)((byte*)t + 4) = 0;
		*(int*)((byte*)t + 8) = 0;
		return result;
	}

	/// <summary>
	/// Error 5 becomes 5 | 0x80070000 = 0x80070005, which is -2147024891 as an int. 0 stays 0, so
	/// success maps to success.
	/// </summary>
	internal static int Win32ErrorToHResult(uint nError)
	{
		uint hresult;
		if ((int)nError <= 0)
		{
			hresult = nError;
		}
		else
		{
			hresult = (nError & 65535u | 2147942400u);
		}
		return (int)hresult;
	}

	/// <summary>
	/// The offsets from '\t' select tab (+0), line feed (+1), carriage return (+4) and space (+23).
	/// Every other character, including vertical tab and form feed, counts as non-space.
	/// </summary>
	internal unsafe static int IsSpace(ATL.CRegParser* t, [MarshalAs(UnmanagedType.U2)] char ch)
	{
		int result;
		switch (ch - '\t')
		{
		case 0:
		case 1:
		case 4:
		case 23:
			result = 1;
			break;
		default:
			result = 0;
			break;
		}
		return result;
	}

	internal unsafe static int UpdateRegistry(int bRegister)
	{
		// Registers or unregisters from the registry script in resource 107 of atlModule;
		// bRegister chooses the direction.
		return UpdateRegistryFromResource(atlModule, 107u, bRegister, 0);
	}

	/// <summary>
	/// This method and every interface method down to ReleaseLock return the same fixed negative
	/// HRESULT. None of them writes an out parameter, so callers must not read one.
	/// </summary>
	internal unsafe static int Connect(CPrintReport_InterfaceHS* t, char* configurationName, int desiredOptions)
	{
		return -2147467263;
	}

	internal unsafe static int GetMethod(CPrintReport_InterfaceHS* t, char** methodXML)
	{
		return -2147467263;
	}

	internal unsafe static int LoadMethod(CPrintReport_InterfaceHS* t, char* methodXML, sbyte bApplyInitialConditions, sbyte bDoNotRunEvents, char* xmlMethodParameters)
	{
		return -2147467263;
	}

	internal unsafe static int LoadMethodParameters(CPrintReport_InterfaceHS* t, char* xmlMethodParameters)
	{
		return -2147467263;
	}

	internal unsafe static int GetAtMethodConditions(CPrintReport_InterfaceHS* t, sbyte* bAtMethodConditions)
	{
		return -2147467263;
	}

	internal unsafe static int SetSpecialFunctions(CPrintReport_InterfaceHS* t, char* specialFunctions)
	{
		return -2147467263;
	}

	internal unsafe static int Run(CPrintReport_InterfaceHS* t, sbyte bWaitForExternalTrigger, float runTime)
	{
		return -2147467263;
	}

	internal unsafe static int Start(CPrintReport_InterfaceHS* t)
	{
		return -2147467263;
	}

	internal unsafe static int Stop(CPrintReport_InterfaceHS* t, _InstrStopType stopCondition)
	{
		return -2147467263;
	}

	internal unsafe static int GetDescription(CPrintReport_InterfaceHS* t, _InstrDescription* description, short* ifcCount, _GUID** ifcIDs)
	{
		return -2147467263;
	}

	internal unsafe static int GetStatusDetail(CPrintReport_InterfaceHS* t, _InstrStatus* currentState, sbyte* bHasErrors, char** statusDetail)
	{
		return -2147467263;
	}

	internal unsafe static int GetStatus(CPrintReport_InterfaceHS* t, _InstrStatus* currentState, sbyte* bHasErrors)
	{
		return -2147467263;
	}

	internal unsafe static int GetErrors(CPrintReport_InterfaceHS* t, int* errCount, _InstrErrorInfo** errors)
	{
		return -2147467263;
	}

	internal unsafe static int ShowConfiguration(CPrintReport_InterfaceHS* t, sbyte bShowUI)
	{
		return -2147467263;
	}

	internal unsafe static int GetReport(CPrintReport_InterfaceHS* t, char** reportXML)
	{
		return -2147467263;
	}

	internal unsafe static int GetConfiguration(CPrintReport_InterfaceHS* t, char** configurationXML)
	{
		return -2147467263;
	}

	internal unsafe static int GetFunctions(CPrintReport_InterfaceHS* t, int* count, _InstrFunction** functions)
	{
		return -2147467263;
	}

	internal unsafe static int GetImage(CPrintReport_InterfaceHS* t, _InstrImageType type, int* length, byte** fileBytes)
	{
		return -2147467263;
	}

	internal unsafe static int Reset(CPrintReport_InterfaceHS* t)
	{
		return -2147467263;
	}

	internal unsafe static int RequestLock(CPrintReport_InterfaceHS* t, char* requestor, sbyte* bGranted, char** holder)
	{
		return -2147467263;
	}

	internal unsafe static int ReleaseLock(CPrintReport_InterfaceHS* t)
	{
		return -2147467263;
	}

	/// <summary>
	/// The gate handle here is read at offset 44. The call traces first, then disposes the gate
	/// target if it implements IDisposable. The handle itself is not freed here.
	/// </summary>
	internal unsafe static void FinalRelease(CPrintReport_InterfaceHS* t)
	{
		GateHandle* gate = (GateHandle*)((byte*)t + 44);
		DereferenceGate(gate).PrintToTrace("Entering FinalRelease");
		IDisposable disposable = GetGateTarget(gate) as IDisposable;
		if (disposable != null)
		{
			disposable.Dispose();
		}
	}

	/// <summary>
	/// Reads the gate from offset 36 and copies the null-terminated methodXML into a managed
	/// string. It passes that string to GetPrintableMethod and returns the result through
	/// reportData as a newly allocated BSTR, which follows the COM rule that the caller frees an
	/// out BSTR. It returns 0 on success; an exception thrown by the gate is not caught here.
	/// </summary>
	internal unsafe static int PrintMethod(CPrintReport_InterfaceHS* t, char* methodXML, char* instrConfigXML, _InstrPrintType printType, char** reportData)
	{
		GateHandle* gate = (GateHandle*)((byte*)t + 36);
		DereferenceGate(gate).PrintToTrace(" BLABLABLA Entering PrintMethod");
		string methodXml = new string(methodXML);
		System.IntPtr text = System.Runtime.InteropServices.Marshal.StringToBSTR(DereferenceGate(gate).GetPrintableMethod(methodXml));
		*reportData = (char*)text.ToPointer();
		DereferenceGate(gate).PrintToTrace("Leaving PrintMethod");
		return 0;
	}

	/// <summary>
	/// Only writes trace lines. reportData is left unwritten even though the result is 0.
	/// </summary>
	internal unsafe static int PrintMethodParameters(CPrintReport_InterfaceHS* t, char* xmlMethodParameters, _InstrPrintType printType, char** reportData)
	{
		GateHandle* gate = (GateHandle*)((byte*)t + 36);
		DereferenceGate(gate).PrintToTrace("Entering PrintMethodParameters");
		DereferenceGate(gate).PrintToTrace("Leaving PrintMethodParameters");
		return 0;
	}

	/// <summary>
	/// Like PrintMethodParameters, this only traces, returns 0, and leaves reportData unwritten.
	/// </summary>
	internal unsafe static int PrintFunction(CPrintReport_InterfaceHS* t, char* functionXML, char* instrConfigXML, _InstrPrintType printType, char** reportData)
	{
		GateHandle* gate = (GateHandle*)((byte*)t + 36);
		DereferenceGate(gate).PrintToTrace("Entering PrintFunction");
		DereferenceGate(gate).PrintToTrace("Leaving PrintFunction");
		return 0;
	}

	/// <summary>
	/// Follows the same path as PrintMethod, but uses GetPrintablePostRunReport and writes the BSTR
	/// to report.
	/// </summary>
	internal unsafe static int PrintPostRunReport(CPrintReport_InterfaceHS* t, char* reportXML, _InstrPrintType printType, char** report)
	{
		GateHandle* gate = (GateHandle*)((byte*)t + 36);
		DereferenceGate(gate).PrintToTrace("Entering PrintPostRunReport");
		string reportXml = new string(reportXML);
		System.IntPtr text = System.Runtime.InteropServices.Marshal.StringToBSTR(DereferenceGate(gate).GetPrintablePostRunReport(reportXml));
		*report = (char*)text.ToPointer();
		DereferenceGate(gate).PrintToTrace("Leaving PrintPostRunReport");
		return 0;
	}

	/// <summary>
	/// Follows the same path as PrintMethod, but uses GetPrintableConfiguration and writes the BSTR
	/// to configReport.
	/// </summary>
	internal unsafe static int PrintConfiguration(CPrintReport_InterfaceHS* t, char* configurationXML, char** configReport)
	{
		GateHandle* gate = (GateHandle*)((byte*)t + 36);
		DereferenceGate(gate).PrintToTrace("Entering PrintConfiguration");
		string configurationXml = new string(configurationXML);
		System.IntPtr text = System.Runtime.InteropServices.Marshal.StringToBSTR(DereferenceGate(gate).GetPrintableConfiguration(configurationXml));
		*configReport = (char*)text.ToPointer();
		DereferenceGate(gate).PrintToTrace("Leaving PrintConfiguration");
		return 0;
	}

	internal unsafe static char* GetEmptyName()
	{
		return null;
	}

	/// <summary>
	/// Allocates a GCHandle with a null target and stores its raw value in the first word. This
	/// must come before AssignGate or DereferenceGate, which cast that word back to a GCHandle.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal unsafe static GateHandle* InitGateHandle(GateHandle* t)
	{
		System.IntPtr intPtr = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
		*(void**)t = intPtr.ToPointer();
		return t;
	}

	/// <summary>
	/// Frees the GCHandle and zeroes the first word. Any later use of the handle needs a new
	/// InitGateHandle call.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void FreeGateHandle(GateHandle* t)
	{
		nint ptr = new System.IntPtr(*(void**)t);
		System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
		gcHandle.Free();
		*(int*)t = 0;
	}

	/// <summary>
	/// Replaces the handle's target, so the gate object stays reachable for as long as the handle
	/// lives.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static GateHandle* AssignGate(GateHandle* t, ReportWorkerHS.IReportGate value)
	{
		nint ptr = new System.IntPtr(*(void**)t);
		System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
		gcHandle.Target = value;
		return t;
	}

	[SecuritySafeCritical]
	internal unsafe static ReportWorkerHS.IReportGate GetGateTarget(GateHandle* t)
	{
		nint ptr = new System.IntPtr(*(void**)t);
		System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
		return (ReportWorkerHS.IReportGate)gcHandle.Target;
	}

	/// <summary>
	/// Returns the same object as GetGateTarget. The print methods call it directly, so they would
	/// throw a NullReferenceException if no gate had been assigned.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static ReportWorkerHS.IReportGate DereferenceGate(GateHandle* t)
	{
		nint ptr = new System.IntPtr(*(void**)t);
		System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
		return (ReportWorkerHS.IReportGate)gcHandle.Target;
	}

	internal unsafe static int CreateInstanceDispatch(void* pv, _GUID* riid, void** ppv)
	{
		int result;
		// A null pv sends the call to CreatePrintObject with null, and any other value to
		// CreateAggregatedPrintObject.
		if (pv == null)
		{
			result = CreatePrintObject(null, riid, ppv);
		}
		else
		{
			result = CreateAggregatedPrintObject(pv, riid, ppv);
		}
		return result;
	}

	internal unsafe static int InitObjectCriticalSection(ATL.CComObjectRootEx* t)
	{
		// The critical section sits at offset 28 of the object root, and the byte 24 bytes into it
		// marks successful initialization. A failure HRESULT is returned as is; any success
		// becomes 0.
		ATL.CComSafeDeleteCriticalSection* section = (ATL.CComSafeDeleteCriticalSection*)((byte*)t + 28);
		int hr = InitCriticalSection((ATL.CComCriticalSection*)section);
		if (hr >= 0)
		{
			*((byte*)section + 24) = 1;
		}
		int result;
		if (hr < 0)
		{
			result = hr;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	internal unsafe static void ReleaseObject(ATL.CComObject* t)
	{
		// Treats the object pointer as the component itself and passes it to DeletePrintObject.
		DeletePrintObject((CPrintReport_InterfaceHS*)t);
	}

	internal unsafe static void ReleaseObjectNoop(ATL.NoopObject* t)
	{
	}

	internal unsafe static void FinalReleaseObjectRoot(ATL.CComObjectRootBase* t)
	{
	}

	/// <summary>
	/// Returns null, meaning no category map entries are registered.
	/// </summary>
	internal unsafe static ATL._ATL_CATMAP_ENTRY* GetCategoryMap()
	{
		return null;
	}

	/// <summary>
	/// Returns 1 only when the four 32-bit words of the GUID equal the fixed constants below, and 0
	/// otherwise.
	/// </summary>
	internal unsafe static int IsIUnknownGuid(_GUID* rguid1)
	{
		int result;
		if (*(int*)rguid1 == 0 && *(int*)((byte*)rguid1 + 4) == 0 && *(int*)((byte*)rguid1 + 8) == 192 && *(int*)((byte*)rguid1 + 12) == 1174405120)
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	internal unsafe static void RegisterExitHandler()
	{
		// Adds ExitHandler to the module exit list through _atexit_m.
		_atexit_m(&ExitHandler);
	}

	/// <summary>
	/// uint.MaxValue for the load reason always allows managed initialization. Reasons 0 and 1
	/// forbid it, and any other value allows it.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool CanRunManagedInitialization()
	{
		if (__native_dllmain_reason == uint.MaxValue)
		{
			return true;
		}
		return __native_dllmain_reason != 1u && __native_dllmain_reason != 0u;
	}

	internal static void ThrowNestedModuleLoadException(System.Exception innerException, System.Exception nestedException)
	{
		// Wraps both the exception that failed the load and the one raised while cleaning up after
		// it.
		throw new CrtImplementationDetails.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
	}

	internal static void ThrowModuleLoadException(string errorMessage)
	{
		throw new CrtImplementationDetails.ModuleLoadException(errorMessage);
	}

	internal static void ThrowModuleLoadException(string errorMessage, System.Exception innerException)
	{
		throw new CrtImplementationDetails.ModuleLoadException(errorMessage, innerException);
	}

	internal static void AddUninitializeHandler(System.EventHandler handler)
	{
		CrtImplementationDetails.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
	}

	/// <summary>
	/// Reads the first 4 bytes as a uint, the next two 16-bit values, and then 8 single bytes,
	/// following the usual in-memory GUID field order.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static System.Guid ToManagedGuid(_GUID* guid)
	{
		System.Guid result = new System.Guid((uint)(*(int*)guid), *(ushort*)((byte*)guid + 4), *(ushort*)((byte*)guid + 6), *((byte*)guid + 8), *((byte*)guid + 9), *((byte*)guid + 10), *((byte*)guid + 11), *((byte*)guid + 12), *((byte*)guid + 13), *((byte*)guid + 14), *((byte*)guid + 15));
		return result;
	}

	/// <summary>
	/// Keeps nothing alive beyond the boxed constant and returns 0, so it only gives callers a
	/// managed callback that succeeds.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static int KeepAliveCallback(void* cookie)
	{
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	/// <summary>
	/// True when process-level initialization is needed and has not happened, or when domain-level
	/// initialization is needed, has not happened, and native startup is still uninitialized.
	/// </summary>
	[SecuritySafeCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool NeedsInitialization()
	{
		return (NeedsProcessInitialization() && !processInitialized) || (NeedsDomainInitialization() && !domainInitialized && __native_startup_state == __enative_startup_state.__uninitialized);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool GetInitializationFlag()
	{
		return moduleInitialized;
	}

	internal static void ResetInitializedFlag()
	{
		// Each Reset method clears one shared field to its starting value.
		initializedFlag = 0;
	}

	internal static void ResetUninitializedFlag()
	{
		uninitializedFlag = 0;
	}

	internal static void ResetIsDefaultDomain()
	{
		isDefaultDomain = false;
	}

	internal static void ResetPerProcessState()
	{
		perProcessState = CrtImplementationDetails.Progress.State.None;
	}

	internal static void ResetNativeState()
	{
		nativeState = CrtImplementationDetails.Progress.State.None;
	}

	internal static void ResetPerAppDomainState()
	{
		perAppDomainState = CrtImplementationDetails.Progress.State.None;
	}

	internal static void ResetVtablesState()
	{
		vtablesState = CrtImplementationDetails.Progress.State.None;
	}

	[SecurityCritical]
	internal unsafe static void InitializeDefaultDomain(CrtImplementationDetails.LanguageSupport* t)
	{
		// Sets the failure message first, so an exception during default-domain setup is reported
		// with this text by InitializeLanguageSupport.
		AssignMessage((MessageHandle*)t, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		RunDefaultDomainInitialization();
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void RegisterUninitializer(CrtImplementationDetails.LanguageSupport* t)
	{
		// Sets its message before subscribing DomainUnload, so a failure in AddHandler carries
		// this text.
		AssignMessage((MessageHandle*)t, "The C++ module failed to load during registration for the unload events.\n");
		AddUninitializeHandler(new System.EventHandler(DomainUnload));
	}

	[SecurityCritical]
	internal static void RunAppExitCallbacks()
	{
		_app_exit_callback();
	}

	[SecurityCritical]
	internal unsafe static int ExitCallback(void* cookie)
	{
		// Registered exit callbacks run before any of the startup flags is reset.
		_exit_callback();
		// Resets the startup flags so a later load in the same process can initialize again; the
		// native C runtime exit runs only if nativeStarted says it was started.
		processInitialized = false;
		if (nativeStarted)
		{
			_cexit();
			__native_startup_state = __enative_startup_state.__uninitialized;
			nativeStarted = false;
		}
		domainInitialized = false;
		return 0;
	}

	[SecurityCritical]
	[PrePrepareMethod]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static void DomainUnload(object source, System.EventArgs arguments)
	{
		// Both conditions must hold: initialization happened, and this is the first unload call.
		// The Exchange makes the second check atomic, so two concurrent unloads cannot both
		// decrement loadReferenceCount.
		if (initializedFlag != 0 && System.Threading.Interlocked.Exchange(ref uninitializedFlag, 1) == 0)
		{
			// The decrement result is captured before the callbacks run, so RunFinalTeardown runs
			// only for the holder of the last reference.
			bool lastReference = System.Threading.Interlocked.Decrement(ref loadReferenceCount) == 0;
			RunAppExitCallbacks();
			if (lastReference)
			{
				RunFinalTeardown();
			}
		}
	}

	/// <summary>
	/// Runs the same decrement-callbacks-teardown order as DomainUnload without the flag checks.
	/// Any exception it raises is replaced by a nested load exception that also carries
	/// innerException.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void Cleanup(CrtImplementationDetails.LanguageSupport* t, System.Exception innerException)
	{
		try
		{
			bool lastReference = System.Threading.Interlocked.Decrement(ref loadReferenceCount) == 0;
			RunAppExitCallbacks();
			if (lastReference)
			{
				RunFinalTeardown();
			}
		}
		catch (System.Exception nestedException)
		{
			ThrowNestedModuleLoadException(innerException, nestedException);
		}
	}

	/// <summary>
	/// The LanguageSupport value starts with a message handle, so initializing and freeing it only
	/// manages that handle.
	/// </summary>
	[SecurityCritical]
	internal unsafe static CrtImplementationDetails.LanguageSupport* InitLanguageSupport(CrtImplementationDetails.LanguageSupport* t)
	{
		InitMessageHandle((MessageHandle*)t);
		return t;
	}

	[SecurityCritical]
	internal unsafe static void FreeLanguageSupport(CrtImplementationDetails.LanguageSupport* t)
	{
		FreeMessageHandle((MessageHandle*)t);
	}

	/// <summary>
	/// Sets a generic failure message, takes a load reference, then runs the initialization stages;
	/// later stages can overwrite the message. On an exception it undoes the reference through
	/// Cleanup only if the reference was taken, then throws a module load exception that carries
	/// whatever message was last assigned.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void InitializeLanguageSupport(CrtImplementationDetails.LanguageSupport* t)
	{
		bool referenceAdded = false;
		global::System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			AssignMessage((MessageHandle*)t, "The C++ module failed to load.\n");
			global::System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				// Putting the increment in the finally block of an empty try keeps it and the flag
				// assignment together, so referenceAdded is true exactly when the count was
				// raised.
				System.Threading.Interlocked.Increment(ref loadReferenceCount);
				referenceAdded = true;
			}
			RunInitializationStages(t);
		}
		catch (System.Exception exception)
		{
			if (referenceAdded)
			{
				Cleanup(t, exception);
			}
			ThrowModuleLoadException(GetMessage((MessageHandle*)t), exception);
		}
	}

	/// <summary>
	/// Works like the gate handle: the first word holds a GCHandle value, initially with a null
	/// target. AssignMessage must run before GetMessage returns anything other than null.
	/// </summary>
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal unsafe static MessageHandle* InitMessageHandle(MessageHandle* t)
	{
		System.IntPtr intPtr = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
		*(void**)t = intPtr.ToPointer();
		return t;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void FreeMessageHandle(MessageHandle* t)
	{
		nint ptr = new System.IntPtr(*(void**)t);
		System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
		gcHandle.Free();
		*(int*)t = 0;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static MessageHandle* AssignMessage(MessageHandle* t, string value)
	{
		nint ptr = new System.IntPtr(*(void**)t);
		System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
		gcHandle.Target = value;
		return t;
	}

	[SecuritySafeCritical]
	internal unsafe static string GetMessage(MessageHandle* t)
	{
		nint ptr = new System.IntPtr(*(void**)t);
		System.Runtime.InteropServices.GCHandle gcHandle = (System.Runtime.InteropServices.GCHandle)ptr;
		return (string)gcHandle.Target;
	}

	/// <summary>
	/// Returns the boxed GCHandle for the lock, or null when no handle pointer is stored.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static System.ValueType GetLockHandle()
	{
		if (lockHandlePointer != null)
		{
			nint value = new System.IntPtr(lockHandlePointer);
			return System.Runtime.InteropServices.GCHandle.FromIntPtr(value);
		}
		return null;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void SetLockObject(object value)
	{
		// The stored pointer is cleared before the new object is set through AllocateLockHandle.
		lockHandlePointer = null;
		AllocateLockHandle(value);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static bool IsLockInitialized()
	{
		return GetLockObject() != null;
	}

	/// <summary>
	/// Creates the lock object on first use and resets the count to 0, then counts this reference.
	/// Two calls leave the count at 2.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void AddLockReference()
	{
		if (!IsLockInitialized())
		{
			SetLockObject(new object());
			lockReferenceCount = 0;
		}
		lockReferenceCount++;
	}

	/// <summary>
	/// The handle is freed only when the count returns to exactly 0.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void ReleaseLockReference()
	{
		lockReferenceCount--;
		if (lockReferenceCount == 0)
		{
			FreeLockHandle();
		}
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void EnterLock()
	{
		// Both EnterLock and ExitLock use Monitor on the object from GetLockObject, so they
		// require the lock to exist.
		System.Threading.Monitor.Enter(GetLockObject());
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void ExitLock()
	{
		System.Threading.Monitor.Exit(GetLockObject());
	}

	/// <summary>
	/// Enters the lock only if it exists, and returns whether it did. TryExitLock mirrors this, so
	/// a paired call stays balanced even with no lock.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static bool TryEnterLock()
	{
		bool result = false;
		if (IsLockInitialized())
		{
			EnterLock();
			result = true;
		}
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static bool TryExitLock()
	{
		bool result = false;
		if (IsLockInitialized())
		{
			ExitLock();
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Adds a lock reference and reports whether a lock object now exists; each call must be
	/// matched by TerminateLock.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static bool InitializeLock()
	{
		AddLockReference();
		return IsLockInitialized();
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void TerminateLock()
	{
		ReleaseLockReference();
	}

	/// <summary>
	/// Appends func to an exit list given by its capacity and encoded begin and end pointers,
	/// growing the block when it is full. It returns 0 on success. It returns -1 when func is null,
	/// when no lock exists, or when memory runs out; in the out-of-memory case the list pointers
	/// are left as they were.
	/// </summary>
	[SecurityCritical]
	internal unsafe static int _atexit_helper(delegate*<void> func, uint* __pexit_list_size, delegate*<void>** __ponexitend_e, delegate*<void>** __ponexitbegin_e)
	{
		delegate*<void> registered = null;
		if (func == null)
		{
			return -1;
		}
		if (TryEnterLock())
		{
			try
			{
				try
				{
					delegate*<void>* begin = (delegate*<void>*)DecodePointer(*__ponexitbegin_e);
					delegate*<void>* end = (delegate*<void>*)DecodePointer(*__ponexitend_e);
					// usedBytes / 4 is the number of entries already stored.
					int usedBytes = (int)((byte*)end - (byte*)begin);
					// Growth happens when the stored entries reach the capacity; with capacity 32,
					// this is when 32 entries are stored.
					if (*__pexit_list_size - 1u < (uint)usedBytes >> 2)
					{
						try
						{
							// The block grows by its current size, up to 2048 bytes, and the
							// capacity by its current value, up to 512. Capacity 32 grows to 256
							// bytes and 64 entries. Capacity 1024 grows to 6144 bytes and 1536
							// entries.
							uint currentBytes = *__pexit_list_size * 4u;
							uint increment;
							if (currentBytes < 2048u)
							{
								increment = currentBytes;
							}
							else
							{
								increment = 2048u;
							}
							System.IntPtr newSize = new System.IntPtr((int)(currentBytes + increment));
							System.IntPtr newBlock = System.Runtime.InteropServices.Marshal.ReAllocHGlobal(new System.IntPtr(begin), newSize);
							// end is rebuilt from the new base plus usedBytes, because
							// ReAllocHGlobal may move the block.
							end = (delegate*<void>*)((byte*)newBlock.ToPointer() + usedBytes);
							begin = (delegate*<void>*)newBlock.ToPointer();
							uint listSize = *__pexit_list_size;
							uint growth;
							if (512u < listSize)
							{
								growth = 512u;
							}
							else
							{
								growth = listSize;
							}
							*__pexit_list_size = listSize + growth;
						}
						catch (System.OutOfMemoryException)
						{
							// If the large growth fails, it retries with room for only 2 more
							// entries (8 bytes), and the recorded capacity rises by 2.
							System.IntPtr newSize = new System.IntPtr((int)(*__pexit_list_size * 4u + 8u));
							System.IntPtr newBlock = System.Runtime.InteropServices.Marshal.ReAllocHGlobal(new System.IntPtr(begin), newSize);
							end = (delegate*<void>*)((byte*)newBlock.ToPointer() + ((byte*)end - (byte*)begin));
							begin = (delegate*<void>*)newBlock.ToPointer();
							*__pexit_list_size += 2u;
						}
					}
					*end = func;
					end++;
					// registered is set only after the entry is stored and both pointers are
					// written back encoded, so it signals a completed registration.
					registered = func;
					*__ponexitbegin_e = (delegate*<void>*)EncodePointer(begin);
					*__ponexitend_e = (delegate*<void>*)EncodePointer(end);
				}
				catch (System.OutOfMemoryException)
				{
				}
			}
			finally
			{
				// The lock is released on every path, including after an out-of-memory failure.
				TryExitLock();
			}
			if (registered != null)
			{
				return 0;
			}
		}
		return -1;
	}

	/// <summary>
	/// Returns 0 without allocating when InitializeLock reports no lock.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static int _initatexit_m()
	{
		int result = 0;
		if (InitializeLock())
		{
			// Starts with 128 bytes, which holds 32 four-byte entries; __exit_list_size_m records that
			// capacity.
			// Begin and end start equal, so the list is empty.
			System.IntPtr intPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(128);
			__onexitbegin_m = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
			__onexitend_m = __onexitbegin_m;
			__exit_list_size_m = 32u;
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Sets up the app-domain list the same way as _initatexit_m, but returns 1 even when no lock
	/// exists. In that case nothing is allocated and the list fields are left as they were.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_app_domain()
	{
		if (InitializeLock())
		{
			System.IntPtr intPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(128);
			__onexitbegin_app_domain = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
		}
		return 1;
	}

	[DebuggerStepThrough]
	internal static System.ModuleHandle GetThisModuleHandle()
	{
		// Uses the module containing ThisModule, so tokens resolve against this assembly.
		return typeof(CrtImplementationDetails.ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// Treats the pointer's value as a metadata method token, resolves it in this module, and
	/// returns that method's native entry point.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
	{
		System.ModuleHandle moduleHandle = GetThisModuleHandle();
		System.RuntimeMethodHandle runtimeMethodHandle = moduleHandle.ResolveMethodHandle((int)(void*)methodToken);
		System.IntPtr functionPointer = runtimeMethodHandle.GetFunctionPointer();
		return (delegate*<void*>)functionPointer.ToPointer();
	}
}
