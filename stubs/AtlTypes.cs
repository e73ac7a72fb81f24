// Stand-in for ATL's types that Module1.cs names. The code only points at them and reads their
// bytes through casts, so each stays empty.
namespace ATL
{
	internal struct CAtlComModule
	{
	}

	internal struct CComBSTR
	{
	}

	internal struct CComCritSecLock
	{
	}

	internal struct CComCriticalSection
	{
	}

	internal struct CExpansionVector
	{
	}

	internal struct CRegObject
	{
	}

	internal struct CSimpleMap
	{
		internal struct Slot
		{
		}
	}

	internal struct ArrayBuffer
	{
	}

	internal struct TextBuffer
	{
	}

	internal struct CRegParser
	{
		internal struct CParseBuffer
		{
		}
	}

	internal struct CRegKey
	{
	}

	internal struct CharBuffer
	{
	}

	internal struct ByteBuffer
	{
	}

	internal struct CComObjectRootEx
	{
	}

	internal struct CComObject
	{
	}

	internal struct NoopObject
	{
	}

	internal struct CComObjectRootBase
	{
	}

	internal struct _ATL_CATMAP_ENTRY
	{
	}

	internal struct CComSafeDeleteCriticalSection
	{
	}
}
