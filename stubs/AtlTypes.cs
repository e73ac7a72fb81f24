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

	internal struct ap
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

	internal struct ar
	{
		internal struct at
		{
		}
	}

	internal struct aw
	{
	}

	internal struct ax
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

	internal struct bb
	{
	}

	internal struct bd
	{
	}

	internal struct bq
	{
	}

	internal struct br
	{
	}

	internal struct bs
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
