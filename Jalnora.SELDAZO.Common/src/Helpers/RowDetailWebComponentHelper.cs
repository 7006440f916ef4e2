/*
 * Adds an optional expandable detail area to a grid. Each member guards on whether the container
 * has a detail web component, except AppendExpandActionEventContents, which expects the caller to
 * have checked. The pieces work together: a grid column variable acts as the expand action,
 * initialization links the extended grid control to the detail section and disables that variable,
 * the section hosts the web component, and the click event loads the component and opens the
 * clicked row's details.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.Common.Helpers
{





	public static class RowDetailWebComponentHelper
	{
		/// <summary>
		/// Control and variable identifiers shared by generated forms and code.
		/// </summary>
		public const string ExpandActionVariableId = "K2BT_RowDetailExpand";
		public static class ControlIds
		{
			public const string RowDetailSection = "RowDetailSection";
			public const string RowDetailWebComponent = "RowDetailWebComponent";
		}
		/// <summary>
		/// A null detail web component turns off every generated part of the row detail.
		/// </summary>
		public static bool ShouldGenerateRowDetailComponent(this IRowDetailWebComponentContainer container)
		{
			return container.DetailWebComponent != null;
		}

		public static void AppendRowDetailExpandActionWebForm(this IRowDetailWebComponentContainer container, StringBuilder sb)
		{
			if (container.ShouldGenerateRowDetailComponent())
			{
				// Adds the expand action as a grid variable column with its own column class and
				// title.
				sb.Append(WebLayoutHelper.SimpleGridVariable(container.ExpandActionVariableName, "K2BT_RowDetailExpandAction", string.Empty, null, new Dictionary<string, object>() { { "ColumnClass", "K2BT_RowDetailExpandActionColumn" }, { "title", "K2BT_ExpandRowDetail" } }));
			}
		}
		public static void AppendRowDetailUCInitialization(this IRowDetailWebComponentContainer container, StringBuilder sb)
		{
			if (container.ShouldGenerateRowDetailComponent())
			{
				// Links the extended grid control to the detail section through the section's
				// internal name.
				sb.AppendLine(container.ExtendedGridUCControlName + ".GridExtensionSectionControlName = " + container.RowDetailSectionName + ".InternalName");
				sb.AppendLine("&" + container.ExpandActionVariableName + ".Enabled = false");
			}
		}

		public static void AppendRowDetailSectionWebForm(this IRowDetailWebComponentContainer container, StringBuilder sb)
		{
			if (container.ShouldGenerateRowDetailComponent())
			{
				sb.Append(WebLayoutHelper.BeginSection(container.RowDetailSectionName, "K2BT_RowDetailSection"));
				sb.Append(WebLayoutHelper.BeginSectionItem());
				sb.Append(WebLayoutHelper.WebComponent(container.WebComponentName, null));
				sb.Append(WebLayoutHelper.EndSectionItem());
				sb.Append(WebLayoutHelper.EndSection());
			}
		}

		/// <summary>
		/// Yields nothing when there is no detail component, otherwise one UINT64 variable.
		/// </summary>
		public static IEnumerable<VariableDefinition> GetRowDetailWebComponentRelatedVariables(this IRowDetailWebComponentContainer container)
		{
			if (container.ShouldGenerateRowDetailComponent())
			{
				yield return new VariableDefinition(container.ExpandActionVariableId, eDBType.UINT64);
			}
		}


		public static void AppendExpandActionEventContents(this IRowDetailWebComponentContainer container, StringBuilder sb, KBModel model)
		{
			// When no parameters are set the null-conditional yields null, so the call is written
			// as "Create()".
			sb.AppendLine(container.WebComponentName + ".Object = " + container.DetailWebComponent.GetFullQualifiedName(model) + ".Create(" + container.DetailWebComponentParameters?.Data.Trim() + ")");
			var extendedGridUCControlName = container.ExtendedGridUCControlName;
			// Opens details for the row that was clicked, using the id the grid control reports.
			sb.AppendLine(extendedGridUCControlName + ".OpenRowDetails(" + extendedGridUCControlName + ".ClickedRowId)");
		}

		/// <summary>
		/// Wraps the event contents in a click event for the expand variable.
		/// </summary>
		public static void AppendExpandActionCompleteEvent(this IRowDetailWebComponentContainer container, StringBuilder sb, KBModel model)
		{
			if (container.ShouldGenerateRowDetailComponent())
			{
				sb.AppendLine("Event &" + container.ExpandActionVariableName + ".Click");
				container.AppendExpandActionEventContents(sb, model);
				sb.AppendLine("EndEvent");
			}
		}
	}
}
