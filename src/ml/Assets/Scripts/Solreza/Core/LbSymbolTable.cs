using System;
using System.Collections.Generic;

//---------------------------------------------------------------------------
// Name <-> value table for an enum, so data can refer to values by name.
//---------------------------------------------------------------------------
public class LbSymbolTable<T>
{
	public readonly Dictionary<string, T>	mSymbols = new Dictionary<string, T>();

	public LbSymbolTable()
	{
		// A non-enum T leaves the table empty. Keys are the member names, matched
		// case-sensitively.
		if (typeof(T).IsEnum)
		{
			foreach (T value in Enum.GetValues(typeof(T)))
				mSymbols[value.ToString()] = value;
		}
	}
}
