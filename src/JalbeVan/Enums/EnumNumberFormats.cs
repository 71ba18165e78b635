/*
 * Three number formats, valued 0 to 2 in declared order.
 */
using System;
namespace JalbeVan
{
	public enum NumberFormats
	{
		Plain,
		Decorated,
		Type
	}
}
