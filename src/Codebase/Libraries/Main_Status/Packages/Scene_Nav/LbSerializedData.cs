/*
 * Declares two marker attributes with no members, so they carry no data of their own.
 */
using System;

public sealed class LbSerializedData : Attribute
{
}

public sealed class LbSerializedDataReadOnly : Attribute
{
}
