/*
 * Declares ReadOnly, an empty marker attribute that may be placed only on fields.
 */
using System;

namespace Trigger {
	[AttributeUsage(AttributeTargets.Field)]
	public class ReadOnly : Attribute
	{
		public ReadOnly() { }
	}
}
