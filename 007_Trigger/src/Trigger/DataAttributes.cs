/*
 * Declares two empty marker attributes: Constructor for fields and RequireSave for classes.
 */
using System;

namespace Trigger {
	[AttributeUsage(AttributeTargets.Field)]
	public class Constructor : Attribute
	{
		public Constructor() { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class RequireSave : Attribute
  {
    public RequireSave() { }
  }
}
