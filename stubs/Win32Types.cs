// Stand-in for the Windows SDK types that Module1.cs names. Only _GUID is read, by its 16 bytes;
// the rest are only pointed at, so they stay empty.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct _GUID
{
}

internal struct IUnknown
{
}

internal struct ITypeLib
{
}

internal struct _RTL_CRITICAL_SECTION
{
}

internal struct HINSTANCE__
{
}

internal struct HRSRC__
{
}

internal struct HKEY__
{
}

internal struct _SECURITY_ATTRIBUTES
{
}

internal struct _FILETIME
{
}

internal struct _s__ThrowInfo
{
}

internal struct _EXCEPTION_POINTERS
{
}

namespace std
{
	internal struct nothrow_t
	{
	}
}
