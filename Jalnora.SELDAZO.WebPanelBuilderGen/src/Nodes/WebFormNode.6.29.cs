/*
 * Generates source text for a web form into StringBuilder buffers. It covers refresh-time reloads
 * of SDT-backed attribute groups and grids, wizard start code, and loading of wizard SDT fields.
 * The class-level attributes declare the variables and events the form exposes. The private
 * methods append lines such as Do calls, If/Else/EndIf blocks and property assignments. Wizard
 * helpers find the WizardMain node through SelectElement and SelectElements. Callers pass a shared
 * buffer that each method extends, so the order of calls fixes the order of the generated
 * statements.
 */
using System;
using System.Text;
using Artech.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.UI.Framework.Languages;
using Artech.Architecture.UI.Framework.Properties;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Static;
using Artech.Common.Helpers.Strings;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Obsolete._LEGACY;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Udm.Framework;
using Object = Artech.Architecture.Common.Objects.KBObject;
using LanviRa.Utils;
using LanviRa.Resources;
using System.Collections.Generic;
using Artech.Common.Helpers.Json;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Registers the node as WebForm with a WebPanel icon, a hidden internal name and its caption
	// taken from the Title property. The VariableDef entries below map a logical key to a
	// generated variable name. The two ActivityLog entries use the single-argument form.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]

	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Default, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Default, "InCollection", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Default, "GridState", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Default, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Default, "ActivityList", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Default, "ConfirmationSubId", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Default, "LineSeparatorControlsList", true)]

	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Default, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]

	//Pop Over
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]

	//Activity Log
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]

	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, Common.Helpers.PopOver.IPopOverGenerator, Common.IForm
	{

		// Appends a Do call for the SDT load routine of each Attributes node found below this
		// form.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CodeUpdateAttributesSDTRoutines(StringBuilder sbRefresh)
		{
			// The path begins with .// so the search is relative to this node and reaches
			// Attributes nodes at any depth.
			foreach (AttributesNode attributes in this.SelectElements(".//Attributes"))
			{
				// Because of the OR, a node without a Definition emits its call even when
				// UserSDTLoad is not specified.
				if ((attributes.Definition == null) || (attributes.UserSDTLoad.IsSpecified))
				{
					// The break comes before each call, not after it. Routines A and B therefore
					// give "\r\nDo A\r\nDo B", and the buffer does not end with a line break.
					sbRefresh.AppendFormat("\r\nDo {0}", attributes.UserSDTLoad);
				}
			}
		}

		// Appends the refresh code for one grid: load its SDT, then update indexes, ordering,
		// filter summary, the no-results table, paging and the selected SDT or grid state.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CodeUpdateSDTRoutines(StringBuilder sbRefresh, BaseGridNode baseGridNode)
		{
			// The load call is always emitted first, ahead of every statement that reads the
			// grid's data.
			sbRefresh.AppendLine("Do " + baseGridNode.UserSDTLoad);

			// For a wizard grid, the statements up to the EndIf are split. The first page with an
			// empty collection only updates the step status, and every other case runs the normal
			// updates.
			if (baseGridNode.IsWizard)
			{
				// With CurrentPage "Page" and SDTVariable "Items", this emits "If &Page = 1 and
				// &Items.Count = 0".
				sbRefresh.AppendLine("If &" + baseGridNode.CurrentPage + " = 1 and &" + baseGridNode.SDTVariable + ".Count = 0");
				baseGridNode.UpdateWizardStepStatus(sbRefresh);
				sbRefresh.AppendLine("Else");
			}

			// Item indexes are updated for every grid, inside the Else branch when the grid is a
			// wizard.
			baseGridNode.UpdateItemsIndexes(sbRefresh);

			//Reordeneable
			if (baseGridNode.IsReorderableGridWithCheckBoxes)
			{
				baseGridNode.UpdateOrderStyleProperties(sbRefresh);
			}

			// Multiple Filter for SDT Grid
			if (baseGridNode.HasFilterWithCheckboxesOrButtons)
			{
				sbRefresh.AppendLine("Do " + baseGridNode.UpdateFilterSummary);
			}
			// Exactly one of the two visibility assignments is emitted, so the no-results table is
			// always set explicitly on refresh.
			if (baseGridNode.HasPlaceholder())
			{
				sbRefresh.AppendLine(baseGridNode.NoResultsFoundTableName + ".Visible = True");
			}
			else
			{
				sbRefresh.AppendLine(baseGridNode.NoResultsFoundTableName + ".Visible = False");
			}

			if (baseGridNode.IsWizard)
			{
				// Closes the If opened at the wizard check. Paging and selection code below runs
				// in both branches.
				sbRefresh.AppendLine("EndIf");
			}

			// Paging controls are refreshed for paging, filtering, reorderable, import or
			// paginated grids.
			if (baseGridNode.IsPagingOrPagingAndFilteringOrIsReordableOrImportOrPaginated())
			{
				sbRefresh.AppendLine("Do " + baseGridNode.UpdatePagingControls);
			}

			// SDT grids drop the first selected item. Other grid types may reload the grid state
			// instead.
			if (baseGridNode.GetGridType() == BaseGridNode.GridType_Enum.SDTGrid)
			{
				// With no selected SDT variable, nothing is emitted and the JavaScript error check
				// is skipped.
				if (!string.IsNullOrEmpty(baseGridNode.SelectedSDTVariable))
				{
					sbRefresh.AppendLine("if " + baseGridNode.SelectedSDTVariable + ".Count > 0");
					sbRefresh.AppendLine(baseGridNode.SelectedSDTVariable + ".Remove(0)");
					sbRefresh.AppendLine("endif");

					// Generation stops with an ArgumentException, prefixed by the source type
					// description, when the grid reports JavaScript errors.
					if (!string.IsNullOrEmpty(baseGridNode.JavascriptErrors))
					{
						throw new ArgumentException(baseGridNode.Source.Type.GetDescription() + ": " + baseGridNode.JavascriptErrors);
					}
				}
			}
			else
			{
				// LoadGridState() is emitted only when no active grid found from this form has a
				// placeholder loaded WhenFormLoads. A single such grid suppresses the call for
				// every non-SDT grid.
				if (this.SelectElement(p => p.IsActive && (p is BaseGridNode) && (p as BaseGridNode).HasPlaceholder() && (p as BaseGridNode).LoadPlaceholder == BaseGridNode.StaticPlaceholderLoad_Enum.WhenFormLoads) == null)
				{
					sbRefresh.AppendLine("LoadGridState()");
				}
			}
		}

		#region IMethodsGenerator Members
		/// <summary>
		/// Obtiene los parámetros requeridos por un método prefijado si corresponde.
		/// </summary>
		/// <param name="method">método prefijado</param>
		/// <returns>string con los parámetros necesarios o null si el método prefijado no requiere parámetros.</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			// No predefined method of this node takes parameters, whatever method is passed.
			return null;
		}

		/// <summary>
		/// Indica si el dataview asociado debe mantener los parámetros definidos por el usuario.
		/// </summary>
		/// <param name="method">Metodo prefijado que se quiere querificar.</param>
		/// <returns>true si el datavew debe mantener los parametros definidos por el usuario, false en caso contrario.</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			// User-defined parameters are never kept for any method.
			return false;
		}
		#endregion
		#region Wizard

		/// <summary>
		/// Wizard - Append Wizard Main Start Code
		/// </summary>
		/// <param name="sb">The stringBuilder</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendWizardMainStartCode(StringBuilder sb)
		{
			// When the form has no WizardMain node, nothing is appended.
			WizardMainNode wizardMain;
			wizardMain = this.GetWizardMainNode();
			if (wizardMain != null)
			{
				wizardMain.AppendWizardStartCode(sb);
			}
		}

		/// <summary>
		/// WIzard - Gets the amount of Wizard's nodes in the technical form
		/// </summary>
		/// <returns>The quantity of Wizard Main nodes</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal int GetWizardNodesQuantity()
		{
			// Unlike the .//Attributes search, this path has no leading dot.
			return this.SelectElements("//WizardMain").Count;
		}

		/// <summary>
		/// WIzard - Gets the wizard main node in the form
		/// </summary>
		/// <returns>A wizard main node</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal WizardMainNode GetWizardMainNode()
		{
			// Returns null when no WizardMain element matches or when the match is not a
			// WizardMainNode.
			return this.SelectElement("//WizardMain") as WizardMainNode;
		}

		/// <summary>
		/// Wizard - Gets the name of the WIzard SDT variable
		/// </summary>
		/// <returns>The name of the variable</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetWizardSDTVariableName()
		{
			// A form inside a wizard uses its own WizardMainSDT name. Otherwise the name comes
			// from the wizard main node, and is null when there is none.
			if (this.IsInsideWizard())
			{
				return this.WizardMainSDT;
            }

			return this.GetWizardMainNode()?.WizardSDT;
		}
		/// <summary>
		/// Wizard - Append Wizard Step Start Code
		/// </summary>
		/// <param name="sb">The stringBuilder</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendWizardStepStartCode(StringBuilder sb)
		{
			// Only forms inside a wizard restore the main SDT. Others get no start line.
			if (this.IsInsideWizard())
			{
				// With WizardMainSDT "Main" and WizardData "Data", this emits
				// "&Main.FromJSon(&Data)", filling the SDT from the JSON held in the data
				// variable.
				sb.AppendLine("&" + this.WizardMainSDT + ".FromJSon(&" + this.WizardData + ")");
			}
		}

		/// <summary>
		/// Wizard - Add code to load the SDT variables
		/// </summary>
		/// <param name="sb">The StringBuilder</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void AppendWizardSDTLoad(StringBuilder sb)
		{
			// Wizard fields are split into plain and grid variables, and the plain variables are
			// loaded first.
			BaseCollection<string> plainVariables = new BaseCollection<string>();
			BaseCollection<string> gridVariables = new BaseCollection<string>();
			this.GetWizardSDTFields(plainVariables, gridVariables);
			this.AppendPlainVariablesWizardSDTLoad(sb, plainVariables);
			// Referenced SDTs are split into those bound to plain attributes and those tied to
			// grids.
			BaseCollection<ReferencedSDT> plainAttributeSdts = new BaseCollection<ReferencedSDT>();
			BaseCollection<ReferencedSDT> gridRelatedSdts = new BaseCollection<ReferencedSDT>();
			this.GetAllReferencedSDTs(plainAttributeSdts, gridRelatedSdts);
			this.AppendPlainAttributesSDTWizardSDTLoad(sb, plainAttributeSdts);
			// Plain layout variables are loaded after the attribute SDTs and receive both the
			// plain variable list and the plain attribute SDTs.
			this.AppendPlainLayoutVariablesWizardSDTLoad(sb, plainVariables, plainAttributeSdts);
			// Grid variables and their related SDTs are loaded last.
			this.AppendGridsVariablesWizardSDTLoad(sb, gridVariables, gridRelatedSdts);
		}
		#endregion
	}
}
