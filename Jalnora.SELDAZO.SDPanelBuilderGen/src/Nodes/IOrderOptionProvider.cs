/*
 * Declares a single method that yields a sequence of OrderOption values.
 */
using System.Collections.Generic;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	internal interface IOrderOptionProvider
	{
		IEnumerable<OrderOption> GecyviLorptions();
	}
}
