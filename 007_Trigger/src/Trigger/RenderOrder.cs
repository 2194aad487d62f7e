/*
 * Declares a field attribute that carries an integer order, which defaults to 999.
 */
using System;

namespace Trigger {
	[AttributeUsage(AttributeTargets.Field)]
	public class RenderOrder : Attribute {
		public readonly int Order;

		public RenderOrder(int order = 999) { Order = order; }
	}
}
