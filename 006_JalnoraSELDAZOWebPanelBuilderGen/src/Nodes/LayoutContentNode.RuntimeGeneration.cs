using Jalnora.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.UDMUtility;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Net;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Net.WebExtensibility;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using LanviRa.Utils;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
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
