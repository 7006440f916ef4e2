/*
 * Builds the web-form markup for a line separator user control, or returns null when the node
 * should not emit one. The control's ListControls property is bound to a variable name resolved
 * from an id. The markup is wrapped between newlines and an Indent/UnIndent pair.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Text;
	using System.Xml;
	using System.Xml.XPath;

	using Artech.Architecture.Common;
	using Artech.Common.Collections;
	using Artech.Common.Diagnostics;
	using Artech.Common.Helpers;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Helpers;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Parts.SDT;
	using Artech.Genexus.Common.Types;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

	public partial class WebFormNode
	{

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateLineSeparatorHiddenAbstractForm()
		{
			// When the control is not needed, callers get null rather than an empty string, so
			// they must handle null.
			if (ShouldGenerateLineSeparatorUserControl())
			{
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.Append(Environment.NewLine);
				stringBuilder.Append(StringUtil.Indent());
				Dictionary<string, object> formVariableProperties = new Dictionary<string, object>();
				// The value is the resolved variable name prefixed with "&"; a resolved name of
				// LsList gives "&LsList".
				formVariableProperties["ListControls"] = String.Concat("&", GetVariableNameFromId("LineSeparatorControlsList"));

				// The control name is resolved from its id, and K2BLineSeparator is passed as the
				// control type together with the properties built above.
				stringBuilder.Append(WebLayoutHelper.UserControl(Model, GetControlNameFromId("LineSeparatorUserControl"), "K2BLineSeparator", formVariableProperties));
				// This pairs with the Indent call before the control, so keep both when changing
				// the markup.
				stringBuilder.Append(StringUtil.UnIndent());
				stringBuilder.Append(Environment.NewLine);
				return stringBuilder.ToString();
			}
			return null;
		}
	}
}
