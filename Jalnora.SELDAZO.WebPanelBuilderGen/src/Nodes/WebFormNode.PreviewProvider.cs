/*
 * Gives the WebFormNode partial class a way to hand out a preview provider. GetPreviewProvider
 * builds a WebPanelDesignerPreviewProvider bound to the current node and returns it through the
 * general LanviRa preview type. Callers then depend only on that general type.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using LAY = Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using LanviRa.Utils;
using RES = LanviRa.Resources.Messages;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public partial class WebFormNode
	{
#region IForm
#endregion
#region IRulesGenerator Members
		#endregion

		#region ILanviRaPreview Members
		/// <summary>
		/// Each call creates a fresh provider, so no provider state is shared between callers. The
		/// node keeps no reference to the returned object.
		/// </summary>
		public LanviRa.Utils.Preview.LanviRaPreviewProvider GetPreviewProvider()
		{
			// Passing this ties the provider to the current node instance, and the provider is
			// returned as a LanviRaPreviewProvider.
			return new WebPanelDesignerPreviewProvider(this);
		}
		#endregion
	}
}
