/*
 * Generic selection held as a string-keyed dictionary of T values.
 */
using System.Collections.Generic;

namespace Quasarel.AppDonneur.Core.Entities.EzPlateformObject
{
	public class EzSelection<T>
	{
		public Dictionary<string, T> Selection { get; set; }
	}
}
