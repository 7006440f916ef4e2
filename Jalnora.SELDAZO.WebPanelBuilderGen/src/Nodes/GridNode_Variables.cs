/*
 * Exposes the node's UseBaseTrn value through an explicit IGrid member, reachable only via an
 * IGrid reference.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public partial class GridNode : IVariablesGenerator
	{
		Boolean IGrid.ShouldUseBaseTrn()
		{
			return (this.UseBaseTrn);
		}
	}
}
