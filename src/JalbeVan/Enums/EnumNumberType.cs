/*
 * Seven phone-number kinds, valued 0 to 6 in declared order.
 */
using System.Resources;
namespace JalbeVan
{
	public enum NumberType
	{
		CarPhone,
		CellPhone,
		HomePhone,
		HomePhone2,
		RadioPhone,
		WorkPhone,
		WorkPhone2
	}
}
