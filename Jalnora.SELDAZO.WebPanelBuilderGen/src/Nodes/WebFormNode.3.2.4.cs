using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("PopOverUserControlName",
				ControlType_Enum.Any,
				ControlVisibilityType_Enum.Both,
				"PopOver_UC",
				true)]

	[ControlDef("PopOverWebComponent",
				ControlType_Enum.Any,
				ControlVisibilityType_Enum.Both,
				"PopOver_WC",
				true)]

    public partial class WebFormNode
	{
	}
}
