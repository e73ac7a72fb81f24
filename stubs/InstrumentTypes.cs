// Stand-in for the instrument interface's types, which the data system's type library defines.
// The print object passes them on unread: the enumerations keep no values, the structures no
// fields.
internal enum _InstrPrintType
{
}

internal enum _InstrStopType
{
}

internal enum _InstrStatus
{
}

internal enum _InstrImageType
{
}

internal struct _InstrDescription
{
}

internal struct _InstrErrorInfo
{
}

internal struct _InstrFunction
{
}
