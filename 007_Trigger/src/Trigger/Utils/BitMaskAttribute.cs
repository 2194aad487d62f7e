using UnityEngine;
using System;

namespace Trigger.Utils
{
    /// <summary>
    /// A little hacky way to get enumerants exposed as flagsable bitmask enumerations
    ///
    /// Usage:
    ///
    /// [BitMask(typeof(Directions))] var option: int
    ///
    /// Note: values for flag enumerants must be (1,2,4,8...)
    /// </summary>
	public class BitMaskAttribute : PropertyAttribute
	{
	    /// <summary>
	    /// Enum whose flag members are offered for the marked int field.
	    /// </summary>
	    public Type PropertyType;

	    public BitMaskAttribute (Type type) {
	        PropertyType = type;
	    }
	}
}
