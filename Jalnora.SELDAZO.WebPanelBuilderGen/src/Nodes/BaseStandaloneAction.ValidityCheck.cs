/*
 * Treats the action node as valid only when Parameters holds text, so a null or empty Parameters
 * makes the explicit INodeValidProperty.IsValid return false.
 */
using System.ComponentModel.Design;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public abstract partial class BaseStandaloneAction : INodeValidProperty
	{
		#region INodeValidProperty Members

		bool INodeValidProperty.IsValid()
		{
			return !string.IsNullOrEmpty(Parameters);
		}

		#endregion
	}
}
