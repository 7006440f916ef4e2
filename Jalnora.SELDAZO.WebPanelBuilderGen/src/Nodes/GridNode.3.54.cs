/*
 * Generates the procedural code text for a grid node's runtime column selection, its online line
 * activation and its saved settings. Each generator returns a string, or null when its feature is
 * off. The attributes on the class tie each method definition to one generator by name. All three
 * column generators get their columns from GetHideableColumns and key each column the same way:
 * attributes by plain name, variables with an "&" prefix, SDT variables with an "SDT:" prefix.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using Jalnora.SELDAZO.Common.Utils;
	using Artech.Architecture.Common.Objects;
	using Artech.Genexus.Common.Types;
	using Artech.Genexus.Common.Objects;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Types;
	using Artech.Architecture.Common.Collections;
	using System.Text;
	using Artech.Common.Helpers;
	using Artech.Common.Collections;
	using System.Collections.Generic;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Helpers;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.WebPanelBuilderGen.UserControls;
	using Artech.Genexus.Common.Resources;
	using System.Linq;
	
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Internal, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Internal, "GridOrders_{InternalName}", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Internal, "OrderByUC_{InternalName}", false)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "{InternalName}.OnLineActivate", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Internal, "SelectedOrderBy_{InternalName}", true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
	{
		// Builds the HideShowColumns subroutine body. It loads the stored column list and makes
		// every hideable column visible. It then saves the list and loops over it, hiding each
		// column whose ShowAttribute is false. It returns null when runtime column selection is
		// off or there are no hideable columns.
		[BaseDesignerNodeMethodImplementerAttribute("HideShowColumns")]
		public string GenerateHideShowColumnsMethod()
		{
			StringBuilder sb = new StringBuilder();
			if (!AllowRuntimeColumnSelection)
				return null;

			// si no hay columnas incluidas para ocultar, no hago nada
			GetHideableColumns(out IEnumerable<AttributeNode> attributes, out IEnumerable<VariableNode> structuredTypeVariables, out IEnumerable<SDTVariableNode> sdtVariables);
			// With all three collections empty there is nothing to show or hide, so no body is
			// produced.
			if (attributes.IsEmpty() && structuredTypeVariables.IsEmpty() && sdtVariables.IsEmpty())
				return null;

			WebFormNode gridControl = this.Grid as WebFormNode;

			// load the available columns from config, in case the program changes in some way
			sb.AppendLine("Do " + this.LoadAvailableColumns);
			// The grid key passed here is AttributeSafeName. The save calls in this method and in
			// AppendSpecificSaveSettingsCode use the same key, so they all read and write the same
			// stored list.
			sb.AppendLine("K2BLoadGridColumns.Call(&Pgmname,\"" + this.AttributeSafeName + "\",&" + gridControl.GridColumns + ")");

			// sync columns to make sure config file is consistent (in case program changed)

			sb.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");

			// The hide buffer collects the Case branches while sb receives the lines that make
			// columns visible. Its text is placed inside the Do Case further down, so every column
			// is first shown and only then hidden again from the stored flags.
			StringBuilder hide = new StringBuilder();

			// show every hideable attribute column and collect the Case statements that hide it again
			foreach (var item in attributes)
			{
				sb.AppendLine(item.ControlVariable + ".Visible = true");
				// For a historic grid, the IsVisible variable tracks the visibility set here.
				// AppendSpecificSaveSettingsCode later copies that variable back into the stored
				// ShowAttribute.
				if (this.IsHistoric())
					sb.AppendLine("&" + item.IsVisibleVariable + " = true");
				// Attribute columns are matched by their plain AttributeName. The variable and SDT
				// loops below add the "&" and "SDT:" prefixes, which must match the keys in
				// AppendSpecificSaveSettingsCode.
				hide.AppendLine("Case &" + gridControl.GridColumn + ".AttributeName =!\"" + item.AttributeName + "\"");
				hide.AppendLine(item.ControlVariable + ".Visible = False");
				if (this.IsHistoric())
					hide.AppendLine("&" + item.IsVisibleVariable + " = false");
			}

			// same for the variable columns
			foreach (var item in structuredTypeVariables)
			{
				sb.AppendLine("&" + item.AvailableName + ".Visible = true");
				if (this.IsHistoric())
					sb.AppendLine("&" + item.IsVisibleVariable + " = true");
				hide.AppendLine("Case &" + gridControl.GridColumn + ".AttributeName =!\"&" + item.AttributeName + "\"");
				hide.AppendLine("&" + item.AvailableName + ".Visible = False");
				if (this.IsHistoric())
					hide.AppendLine("&" + item.IsVisibleVariable + " = false");
			}

			// sync sdt columns
			foreach (var item in sdtVariables)
			{
				sb.AppendLine(item.Variable + ".Visible = true");
				if (this.IsHistoric())
					sb.AppendLine("&" + item.IsVisibleSDTVariable + " = true");
				hide.AppendLine("Case &" + gridControl.GridColumn + ".AttributeName =!\"SDT:" + item.AttributeName + "\"");
				hide.AppendLine(item.Variable + ".Visible = False");
				if (this.IsHistoric())
					hide.AppendLine("&" + item.IsVisibleSDTVariable + " = false");
			}

			// call the save udp
			sb.AppendLine("K2BSaveGridColumns.Call(&Pgmname,\"" + this.AttributeSafeName + "\",&" + gridControl.GridColumns + ", false)");

			// hide the columns that are not selected
			sb.AppendLine("For &" + gridControl.GridColumn + " in &" + gridControl.GridColumns);
			// Only columns flagged as not shown enter the Do Case. A stored column that matches no
			// Case branch keeps the visibility set above.
			sb.AppendLine("If &" + gridControl.GridColumn + ".ShowAttribute = False");
			sb.AppendLine("Do Case");
			sb.AppendLine(hide.ToString());
			sb.AppendLine("EndCase");
			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");

			return sb.ToString();
		}

		// Builds the SelectColumns event body, which opens the popup for this grid's key and then
		// refreshes. It returns null when column selection is off, when the grid is historic, or
		// when there are no hideable columns.
		[BaseDesignerNodeMethodImplementerAttribute("SelectColumns")]
		public string GenerateSelectColumnsMethod()
		{
			if (!AllowRuntimeColumnSelection)
				return null;

			if (IsHistoric())
				return null;

			StringBuilder sb = new StringBuilder();

			// si no hay columnas incluidas para ocultar, no hago nada
			GetHideableColumns(out IEnumerable<AttributeNode> attributes, out IEnumerable<VariableNode> structuredTypeVariables, out IEnumerable<SDTVariableNode> sdtVariables);
			if (attributes.IsEmpty() && structuredTypeVariables.IsEmpty() && sdtVariables.IsEmpty())
				return null;

			sb.AppendFormat("K2BSelectColumns.Popup(&Pgmname,\"{0}\")\n", this.AttributeSafeName);
			sb.AppendFormat("refresh\n");

			return sb.ToString();
		}

		// Uses the same condition as GenerateOnLineActivateEventCode, so the event's Do call
		// always has a subroutine to target. When enabled it returns an empty string, not null.
		[BaseDesignerNodeMethodImplementerAttribute("OnLineActivateSubroutine")]
		public string GenerateOnLineActivateEventSubroutine()
		{
			//On line activate event
			if (AllowSelection && GenerateOnLineActivateEvent)
				return string.Empty;
			else
				return null;
		}

		// The event body is a single Do call to the subroutine named by OnLineActivateSubroutine.
		[BaseDesignerNodeMethodImplementerAttribute("OnLineActivateEvent")]
		public string GenerateOnLineActivateEventCode()
		{
			//On line activate event
			if (AllowSelection && GenerateOnLineActivateEvent)
				return "Do " + this.OnLineActivateSubroutine;
			else
				return null;
		}


		// Appends grid-specific code after the base settings code. It copies each column's
		// IsVisible variable into the ShowAttribute of the matching stored column, saves the list
		// with True, and then runs HideShowColumns so the grid matches the saved flags. It finally
		// copies the ordering setting when the order-by control is used.
		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			base.AppendSpecificSaveSettingsCode(sb);

			if (AllowRuntimeColumnSelection)
			{
				WebFormNode gridControl = this.Grid as WebFormNode;

				// si no hay columnas incluidas para ocultar, no hago nada
				GetHideableColumns(out IEnumerable<AttributeNode> attributes, out IEnumerable<VariableNode> structuredTypeVariables, out IEnumerable<SDTVariableNode> sdtVariables);
				// This is the negation of the empty check in the other generators: the block runs
				// when at least one collection has a column.
				if (!attributes.IsEmpty() || !structuredTypeVariables.IsEmpty() || !sdtVariables.IsEmpty())
				{
					// load the available columns from config, in case the program changes in some way
					sb.AppendLine("Do " + this.LoadAvailableColumns);
					sb.AppendLine(string.Format("K2BLoadGridColumns.Call(&Pgmname, !\"{1}\", &{0})", gridControl.GridColumns, this.AttributeSafeName));
					sb.AppendLine(string.Format("For &{0} In &{1}", gridControl.GridColumn, gridControl.GridColumns));
					sb.AppendLine("\tDo Case");
					foreach (AttributeNode att in attributes)
					{
						// These Case keys must equal the ones in GenerateHideShowColumnsMethod, or
						// a flag would never reach its column. For example, a variable column
						// named Total is matched as "&Total" and an SDT column as "SDT:Total".
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"{0}\"", att.AttributeName, gridControl.GridColumn));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", att.IsVisibleVariable, gridControl.GridColumn));
					}
					foreach (VariableNode variableNode in structuredTypeVariables)
					{
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"&{0}\"", variableNode.AttributeName, gridControl.GridColumn));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", variableNode.IsVisibleVariable, gridControl.GridColumn));
					}
					foreach (SDTVariableNode sdtVariable in sdtVariables)
					{
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"SDT:{0}\"", sdtVariable.AttributeName, gridControl.GridColumn));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", sdtVariable.IsVisibleSDTVariable, gridControl.GridColumn));
					}
					sb.AppendLine("\t\tEndCase");
					sb.AppendLine("EndFor");

					// call the save udp
					sb.AppendLine(string.Format("K2BSaveGridColumns.Call(&Pgmname, !\"{1}\",&{0}, True)", gridControl.GridColumns, this.AttributeSafeName));
					sb.AppendLine("Do " + this.HideShowColumns);
				}
			}

			// Both checks must pass before SelectedOrderBy is set from GridSettingsOrderedBy.
			if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
			{
				sb.AppendLine("&" + this.SelectedOrderBy + " = &" + this.GridSettingsOrderedBy);
			}
		}


	}
}
