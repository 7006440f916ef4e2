using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.XGXInterop;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Classes.Guid;
using Artech.Common.Helpers.Strings;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Modeling;
using Artech.Architecture.UI.Framework;
using Artech.Common.API;
using Artech.Common.Exceptions;
using Artech.Common;
using Artech.Genexus.Common;
using Artech.Common.Collections;
using Artech.Genexus.Common.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	
	// Controls
	[ControlDef("GridFiltersUC", ControlType_Enum.YesNo, ControlVisibilityType_Enum.Normal, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.YesNo, ControlVisibilityType_Enum.Normal, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.YesNo, ControlVisibilityType_Enum.Normal, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.YesNo, ControlVisibilityType_Enum.Normal, "K2BSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.YesNo, ControlVisibilityType_Enum.Normal, "OrderByUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.YesNo, ControlVisibilityType_Enum.Normal, "Export_{InternalName}", false)]

	// Variables
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Normal, "ExcelErr_{InternalName}", generate: true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Normal, "ExcelFileName_{InternalName}", generate: true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Normal, "GridTotal_{InternalName}", generate: true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Normal, "GridColumns_{InternalName}", generate: true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Normal, "GridTotals_{InternalName}", generate: true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Normal, "GridColumn_{InternalName}", generate: true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Normal, "SelectedOrderBy_{InternalName}", generate: true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Normal, "GridOrder_{InternalName}", generate: true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Normal, "GridOrders_{InternalName}", generate: true)]

	//Methods
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Normal, "'Export_{InternalName}'", generate: true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'ToggleContentView_{InternalName}'", generate: true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Normal, "'E_SelectColumns({InternalName})'", generate: true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Normal, "OrderByUC_{InternalName}.OrderByChanged", generate: true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_OnLineActivate({InternalName})'", generate: true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Normal, "'E_HideShowColumns({InternalName})'", generate: true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Normal, "{InternalName}.OnLineActivate", generate: true)]

	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		/// <summary>
		/// Generates the code for the SelectColumns method
		/// </summary>
		/// <returns>Code for SelectColumns method</returns>
		[BaseDesignerNodeMethodImplementer("SelectColumns")]
		public string GenerateSelectColumnsMethod()
		{
			StringBuilder sb = null;
			IEnumerable<AttributeNode> hideableAtts;
			IEnumerable<VariableNode> hideableVars;
			IEnumerable<SDTVariableNode> hideableSDTVars;

			// No popup code is produced when runtime column selection is off or grid settings are
			// in use; returning null rather than an empty string signals that the method is not
			// generated at all.
			if (!AllowRuntimeColumnSelection || UsesGridSettings)
			{
				return null;
			}
			sb = new StringBuilder();
			GetHideableColumns(out hideableAtts, out hideableVars, out hideableSDTVars);
			// If no column can be hidden, the popup would offer nothing, so the method is left
			// ungenerated.
			if (hideableAtts.IsEmpty() && hideableVars.IsEmpty() && hideableSDTVars.IsEmpty())
			{
				return null;
			}
			// The popup is keyed by the program name and this grid's object key, the same pair
			// used by the load and save calls in AppendSpecificSaveSettingsCode, so settings
			// chosen here are found again there.
			sb.AppendFormat("K2BSelectColumns.Popup(&Pgmname,\"{0}\")\n", GenerateObjectKey());
			sb.AppendFormat("refresh\n");
			return sb.ToString();
		}

		/// <summary>
		/// Generates the code for the Event OnLineActivate subroutine
		/// </summary>
		/// <returns>Code that represents Event OnLineActivate subroutine or null if not defined</returns>
		[BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
		public string GenerateOnLineActivateEventSubroutine()
		{
			// Returns an empty body rather than null so the subroutine still exists whenever the
			// OnLineActivate event calls it; both methods must keep the same condition or the
			// event would call a subroutine that is not generated.
			if (AllowSelection && GenerateOnLineActivateEvent)
			{
				return string.Empty;
			}
			return null;
		}

		/// <summary>
		/// Generates the code for the Event OnLineActivate
		/// </summary>
		/// <returns>Code that represents Event OnLineActivate or null if not defined</returns>
		[BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
		public string GenerateOnLineActivateEventCode()
		{
			if (AllowSelection && GenerateOnLineActivateEvent)
			{
				// The event body only delegates to the subroutine, so user code written for the
				// subroutine runs on each row activation.
				return "Do " + GetMethod("OnLineActivateSubroutine");
			}
			return null;
		}

		/// <summary>
		/// Gets the code of an specific method.
		/// </summary>
		/// <param name="method">Method to get the code, with its MethodDef attribute information</param>
		/// <returns>String with the code of the method</returns>
		public override string GetMethod(MethodDefAttribute method)
		{
			// SwitchToGridView is handled here instead of by the base class because it must vanish
			// when the grid supports no alternate view.
			if (method.Name == "SwitchToGridView")
			{
				if (SupportedView == ColumnViewOptions.None)
				{
					return null;
				}
				return GenerateSwitchGridViewCode();
			}
			return base.GetMethod(method);
		}

		/// <summary>
		/// Generates the code for the Switch to GridView event. This is the code executed to switch view from Columns According to Design
		/// (default) to Grid View and vice versa
		/// </summary>
		/// <returns>String with the code</returns>
		public string GenerateSwitchGridViewCode()
		{
			GridColumnsNode child = base.GetChildByType<GridColumnsNode>();
			// Without a Columns child there is nothing to switch between, so no code is generated.
			if (child != null)
			{
				StringBuilder sb = new StringBuilder();
				Grid.AddSwitchGridViewCode(child, GenerateObjectKey(), Grid.GetAvailableContentViewOptions(this), sb);
				return sb.ToString();
			}
			return null;
		}

		/// <summary>
		/// Overrides SaveSettings to save the visible columns and to use the SelectedOrderBy variable
		/// </summary>
		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			// Base settings code is emitted first; the column and order code below is appended
			// after it.
			base.AppendSpecificSaveSettingsCode(sb);
			if (AllowRuntimeColumnSelection)
			{
				WebFormNode webForm = Instance.RootNode as WebFormNode;
				IEnumerable<AttributeNode> hideableAtts;
				IEnumerable<VariableNode> hideableVars;
				IEnumerable<SDTVariableNode> hideableSDTVars;
				GetHideableColumns(out hideableAtts, out hideableVars, out hideableSDTVars);
				// When no column can be hidden the whole load and save block is skipped, matching
				// the condition used to generate the popup.
				if (!hideableAtts.IsEmpty() || !hideableVars.IsEmpty() || !hideableSDTVars.IsEmpty())
				{
					string gridColumn = webForm.GetVariableName("GridColumn");
					// Available columns must be loaded before the saved column list is read,
					// otherwise the call below has no column set to merge into.
					sb.AppendLine("Do " + GetMethod("LoadAvailableColumns"));
					// The trailing arguments, program name then object key, form the storage key;
					// changing either orphans settings saved earlier.
					sb.AppendLine(string.Format("K2BLoadGridColumns.Call(&Pgmname, !\"{1}\", &{0})", webForm.GetVariableName("GridColumns"), GenerateObjectKey()));
					sb.AppendLine(string.Format("For &{0} In &{1}", gridColumn, webForm.GetVariableName("GridColumns")));
					sb.AppendLine("\tDo Case");
					// Attributes are matched by bare name, variables by a leading ampersand and
					// SDT variables by an SDT prefix, so the three kinds cannot collide even when
					// names coincide.
					foreach (AttributeNode att in hideableAtts)
					{
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"{0}\"", att.Name, gridColumn));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", att.GetVariableName("IsVisibleVariable"), gridColumn));
					}
					foreach (VariableNode var in hideableVars)
					{
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"&{0}\"", var.Name, gridColumn));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetVariableName("IsVisibleVariable"), gridColumn));
					}
					foreach (SDTVariableNode sdtVar in hideableSDTVars)
					{
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"SDT:{0}\"", sdtVar.Name, gridColumn));
						// SDT columns read a different visibility variable than attributes and
						// plain variables.
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", sdtVar.GetVariableName("IsVisibleSDTVariable"), gridColumn));
					}
					sb.AppendLine("\t\tEndCase");
					sb.AppendLine("EndFor");
					// The list is saved back after the visibility flags are copied in, then
					// HideShowColumns applies them to the grid, so this order must be kept.
					sb.AppendLine(string.Format("K2BSaveGridColumns.Call(&Pgmname, !\"{1}\",&{0}, True)", webForm.GetVariableName("GridColumns"), GenerateObjectKey()));
					sb.AppendLine(string.Format("Do {0}", GetMethod("HideShowColumns")));
				}
			}
			// The order variable is copied only when both the order-by user control and its UI are
			// generated; otherwise the SelectedOrderBy variable is not used.
			if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
			{
				sb.AppendLine("&" + GetVariableName("SelectedOrderBy") + " = &" + GetVariableName("GridSettingsOrderedBy"));
			}
		}

		/// <summary>
		/// Gets the list of atts and vars that the user can use in the right-click options to show/hide columns
		/// Also one condition for the lists: attributes and variables that not apply the runtime conditional
		/// (IRuntimeConditional.Apply = Expression)
		/// </summary>
		public void GetHideableColumns(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			// Each query is lazy and calls GetChildByType again on enumeration, so a grid without
			// a Columns child throws only when a result is first enumerated, not here.
			hideableAtts = from att in base.GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>()
						   where !InvisibleInGrid(att) && IsVisibleInGrid(att)
						   select att;
			hideableVars = from var in base.GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>()
						   where IsVisibleInGrid(var) && var.GetPropertyValue<string>("Apply") != "Expression" && VarIsPublic(var)
						   select var;
			hideableSDTVars = from var in base.GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>()
							  where IsVisibleInGrid(var) && VarIsPublic(var)
							  select var;
		}

		/// <summary>
		/// Opens all the 'Combo' in the grid for load
		/// </summary>
		internal override void LoadComboActions(StringBuilder sb)
		{
			// Only Combo columns receive the Load initialization here; the empty string is passed
			// as the first argument to Initialize.
			foreach (IInitialize actions in SelectElements("Columns/Combo"))
			{
				sb.Append(actions.Initialize(string.Empty, Event_Type.Load));
			}
		}

		/// <summary>
		/// Gets a collection of the grid variables associated to the work variables grid columns
		/// </summary>
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]get
			{
				BaseCollection<IGridVariableNode> baseCollection = new BaseCollection<IGridVariableNode>();
				// A new collection is built on each access, so changes to the result do not affect
				// the grid's columns.
				foreach (VariableNode item in SelectElements("Columns/Variable"))
				{
					baseCollection.Add(item);
				}
				return baseCollection;
			}
		}

		/// <summary>
		/// Gets a collection of the grid sdt variables associated to the work variables grid columns
		/// </summary>
		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]get
			{
				BaseCollection<IGridSDTVariableNode> baseCollection = new BaseCollection<IGridSDTVariableNode>();
				foreach (SDTVariableNode item in SelectElements("Columns/SDTVariable"))
				{
					baseCollection.Add(item);
				}
				return baseCollection;
			}
		}

		/// <summary>
		/// Gets a collection of the grid attributes associated to the work attributes grid columns
		/// </summary>
		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]get
			{
				BaseCollection<IGridAttributeNode> baseCollection = new BaseCollection<IGridAttributeNode>();
				foreach (AttributeNode item in SelectElements("Columns/Attribute"))
				{
					baseCollection.Add(item);
				}
				return baseCollection;
			}
		}

		/// <summary>
		/// Get the List of all grid columns of type action and combo
		/// </summary>
		internal override BaseCollection<IInitialize> InGridActions
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]get
			{
				BaseCollection<IInitialize> baseCollection = new BaseCollection<IInitialize>();
				// Actions and combos are gathered in one query through the union path, in the
				// order SelectElements returns them.
				foreach (IInitialize item in SelectElements("Columns/Action | Columns/Combo"))
				{
					baseCollection.Add(item);
				}
				return baseCollection;
			}
		}

		/// <summary>
		/// True, if even when there's no orderby node, the grid uses a user control
		/// for order selection
		/// </summary>
		/// <returns>Always true</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]internal override bool HandlesOrderSelectionInGrid()
		{
			// The grid always reports that it handles order selection itself, even when it has no
			// order-by node.
			return true;
		}
	}
}
