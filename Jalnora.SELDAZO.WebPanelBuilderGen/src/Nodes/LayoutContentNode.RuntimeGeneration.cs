using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	internal partial class LayoutContentNode
	{
		#region Properties
		#endregion

		#region INodeGetDefaultValue members
		#endregion

		#region ICanDeleteChildNode Methods
		#endregion // ICanDeleteChildNode Methods

		#region IGeneratorNode members
		#endregion // IGeneratorNode members

		#region IMethodsGenerator Methods
		#endregion // IMethodsGenerator Methods

		#region IGeneratorVariables Methods
		#endregion // IGeneratorVariables Methods

		#region IGetCommands Methods
		#endregion // IGetCommands Methods
	}
}
