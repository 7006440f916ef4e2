/*
 * Writes generated code lines into a StringBuilder that load the wizard's main SDT into the web
 * form's variables and grids, and that refresh the grids tied to it. Both entry points first have
 * GetWizardSDTFields split the form's fields into two name sets, collectionFields and sdtFields.
 * The load routine then has GetAllReferencedSDTs walk the top level of the main wizard SDT and
 * sort the SDTs it references into a plain list and a collection list. It passes these to
 * appenders in a fixed order: plain variables, then plain attribute SDTs, then layout variables,
 * then grids. The refresh routine uses only sdtFields to pick grids, and each call rebuilds all of
 * its sets from scratch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.WorkWithGenerator;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.LayoutGenerator.Common;
using Jalnora.SELDAZO.LayoutGenerator.Utils;
using Jalnora.SELDAZO.Common.UI.ObjectDesigner.Nodes;
using Artech.Genexus.Common.Entities.Actions;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using K2BT.Resources;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WorkWith;
using Artech.Common.Collections;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Entities.Attributes;
using Artech.Architecture.Common.Diagnostics;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Common.Services;
using Artech.Common.Framework.Commands;
using Artech.GXplorer.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.CodeGeneration;
using Artech.Common;
using Jalnora.SELDAZO.ObjectDesigner.Properties.UIControls;
using Jalnora.SELDAZO.ObjectDesigner.UDM.PropertiesControls;
using Jalnora.SELDAZO.ObjectDesigner.UI.Style;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Genexus.Common.Parts.WorkWith.Layout;
using Artech.Genexus.Common.Cells;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Parser;
using Jalnora.SELDAZO.ObjectDesigner.Generator.MethodBuilders;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutGenerator;
using Artech.Architecture.Common.Entities.UI;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.UI.Nodes;
using Tools = LanviRa.Tools.Tools;
using K2BT.Resources;
using Jalnora.SELDAZO.LayoutGenerator.Common;
using Jalnora.SELDAZO.LayoutGenerator.Common.HTML;
using Artech.Genexus.Common.Objects.WorkWith;
using Artech.Genexus.Common.Entities.WorkWith.Grids;
using Jalnora.SELDAZO.ObjectDesigner.Dynamic;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.WebComponentSDT;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.IntelliSense.Protocol;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Workwith.Grids;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.PropertiesControls;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities.UI;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects.WorkWith;
using Artech.Common.Helpers.Structure;
using LanviRa.Resources;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Web Form Node
	/// </summary>
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Design, "ColumnTitle", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Design, "AttributeName", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Design, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Design, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Design, "CurrentColumn", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Design, "PopOverControls", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Design, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Design, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Design, "GridColumns", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Design, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Design, "PopOverSelectedUrl", true)]
	[MethodDef("Refresh", MethodType_Enum.Main, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.Main, MethodVisibilityType_Enum.Private, "Start", false)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Design, "ModalEventProgramName", true)]
    [MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Design, "ModalEventReturnValues", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Design, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Design, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Design, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Design, "ModalWindowOrigin", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Main, MethodVisibilityType_Enum.Standard, "'ConfirmNo'", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Design, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Code, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Design, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Design, "ConfirmMessage", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Design, "Window", false)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Code, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Code, "ActivityList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Code, "ControlsList", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Design, "HttpRequest", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Code, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Code, "InCollection", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Design, "ControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Code, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Design, "LineSeparatorControlsListItem", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Design, "WizardStepCompleted", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Design, "WizardData", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Design, "ServerNowVariable", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Design, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Design, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Design, "WizardMainSDT", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Design, "ServerDateVariable", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Design, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Design, "TrnContext", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Design, "Message", false)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Design, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Code, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Design, "GridStateKey", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Main, MethodVisibilityType_Enum.Standard, "'ConfirmYes'", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Main, ControlVisibilityType_Enum.Main, "K2BT_ModalWindowComponent", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Main, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Main, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Main, ControlVisibilityType_Enum.Main, "TableConditionalConfirm", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Main, ControlVisibilityType_Enum.Main, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Main, ControlVisibilityType_Enum.Main, "LineSeparatorUserControl", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Main, MethodVisibilityType_Enum.Standard, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Main, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Main, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Main, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Main, ControlVisibilityType_Enum.Main, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Main, ControlVisibilityType_Enum.Main, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Main, ControlVisibilityType_Enum.Main, "PopOver_UC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Main, ControlVisibilityType_Enum.Main, "K2BT_ModalWindow", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Main, ControlVisibilityType_Enum.Main, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Main, ControlVisibilityType_Enum.Main, "I_ButtonConfirmNo", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Main, ControlVisibilityType_Enum.Main, "I_ButtonConfirmYes", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Main, ControlVisibilityType_Enum.Main, "Section_CondConf_Dialog", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Main, ControlVisibilityType_Enum.Main, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Main, ControlVisibilityType_Enum.Main, "Section_CondConf_Dialog_Inner", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region WIZARD Functions

		// SDTs required by Wizard.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendWizardSDTLoad(StringBuilder sb)
		{
			// GetWizardSDTFields returns nothing, so the two name sets it is handed are where its
			// results end up; they are created new on every call, so no names carry over from an
			// earlier generation run.
			BaseCollection<string> collectionFields = null;
			BaseCollection<string> sdtFields = null;
			BaseCollection<ReferencedSDT> plainSDTReferences = null;
			BaseCollection<ReferencedSDT> collectionSDTReferences = null;

			collectionFields = new BaseCollection<string>();
			sdtFields = new BaseCollection<string>();

			// collectionFields feeds the plain-variable and layout-variable appenders, while
			// sdtFields is the set later passed to the grid step to decide which non-SDT grids get
			// load code.
			GetWizardSDTFields(collectionFields, sdtFields);
			// Plain variables are written before any SDT reference is resolved, so their lines
			// come first in sb.
			AppendPlainVariablesWizardSDTLoad(sb, collectionFields);

			// Both reference lists are created here and filled by GetAllReferencedSDTs: the
			// collection list takes SDTs whose structure root is a collection, and the plain list
			// takes the rest it finds.
			plainSDTReferences = new BaseCollection<ReferencedSDT>();
			collectionSDTReferences = new BaseCollection<ReferencedSDT>();
			// GetAllReferencedSDTs returns the very list it was given, so this reassignment keeps
			// the same instance; collectionSDTReferences is filled only as a side effect of the
			// call.
			plainSDTReferences = GetAllReferencedSDTs(plainSDTReferences, collectionSDTReferences);

			// The plain list always starts with the main wizard SDT itself, so this appender sees
			// at least that entry even when the SDT has no complex members.
			AppendPlainAttributesSDTWizardSDTLoad(sb, plainSDTReferences);
			// This step needs both the field names and the resolved plain references, so it has to
			// follow the call to GetAllReferencedSDTs.
			AppendPlainLayoutVariablesWizardSDTLoad(sb, collectionFields, plainSDTReferences);

			// The grid step receives sdtFields as its field list together with the collection
			// references only. Its lines are appended last.
			AppendGridsVariablesWizardSDTLoad(sb, sdtFields, collectionSDTReferences);
		}

		// Appends one Refresh() call for each grid whose InternalName is in sdtFields, in the
		// order SelectGrids yields the grids. Example: with grids GridA and GridB and sdtFields
		// holding only GridB, exactly one line is written. That line is the name
		// Tools.GetVariableName builds from GridB and "Grid", followed by .Refresh().
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendRelatedGridRefreshInWizard(StringBuilder sb)
		{
			BaseCollection<string> collectionFields = null;
			BaseCollection<string> sdtFields = null;
			BaseCollection<ReferencedSDT> plainSDTReferences = null;
			BaseCollection<ReferencedSDT> collectionSDTReferences = null;

			collectionFields = new BaseCollection<string>();
			sdtFields = new BaseCollection<string>();

			// This is the same field split the load routine uses, so the grids picked here match
			// the sdtFields set the load routine hands to its grid step.
			GetWizardSDTFields(collectionFields, sdtFields);

			plainSDTReferences = new BaseCollection<ReferencedSDT>();
			collectionSDTReferences = new BaseCollection<ReferencedSDT>();
			plainSDTReferences = GetAllReferencedSDTs(plainSDTReferences, collectionSDTReferences);

			// SelectGrids is not filtered by grid type here, so every grid it yields is checked
			// against the name set.
			foreach (BaseGridNode grid in SelectGrids())
			{
				// The test uses only the grid's InternalName, so a grid absent from sdtFields gets
				// no refresh line, whether it is SDT-based or not.
				if (sdtFields.Contains(grid.InternalName))
					sb.AppendLine(string.Concat(Tools.GetVariableName(grid, "Grid"), ".Refresh()"));
			}
		}

		// Sorts the SDTs referenced by top-level members of the main wizard SDT into the two
		// caller-supplied lists and returns the first list. Only one level is examined; a
		// referenced SDT is not searched for further references of its own.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private BaseCollection<ReferencedSDT> GetAllReferencedSDTs(BaseCollection<ReferencedSDT> plainSDTReferences, BaseCollection<ReferencedSDT> collectionSDTReferences)
		{
			// sdtWizard is dereferenced below without a null check, so this method relies on
			// GetMainWizardSDT returning an SDT.
			SDT sdtWizard = GetMainWizardSDT();
			// The main SDT goes in first, with String.Empty in place of a member name, so it
			// always heads the plain list ahead of any referenced SDT.
			plainSDTReferences.Add(new ReferencedSDT(String.Empty, sdtWizard));

			// Only the structure root's direct children that are SDTItem instances are kept;
			// children of any other kind are skipped here.
			List<SDTItem> itemsSDT = sdtWizard.Parts.Get<SDTStructurePart>().Root.Items.Where(item => item is SDTItem).Cast<SDTItem>().ToList();
			foreach (SDTItem item in itemsSDT)
			{
				// Collection members and scalar members are both skipped, so only a single,
				// non-collection member of complex type can lead to another SDT. Example: members
				// Name (character), Customer (complex) and Lines (complex, marked as a collection)
				// leave only Customer to resolve.
				if ((!item.IsCollection) && (item.Type == eDBType.COMPLEXTYPE))
				{
					// The lookup goes through the form designer part's model. When it yields null,
					// the member is dropped with no entry and no message.
					SDT referencedSdt = CommonHelpers.GetReferencedSDTFromSDTItem(item, FormDesignerPart.Model);

					if (referencedSdt != null)
					{
						// The referenced SDT's own root decides the list, not the member, which is
						// always a non-collection here. Example: if Customer references an SDT
						// with a plain root, (Customer, that SDT) lands in the plain list. If
						// Orders references an SDT whose root is a collection, it lands in the
						// collection list.
						if (!(referencedSdt.SDTStructure.Root.IsCollection))
						{
							plainSDTReferences.Add(new ReferencedSDT(item.Name, referencedSdt));
						}
						else
						{
							collectionSDTReferences.Add(new ReferencedSDT(item.Name, referencedSdt));
						}
					}
				}
			}
			// This is the same instance the caller passed in, now holding the main SDT plus each
			// plain reference found.
			return plainSDTReferences;
		}

		// Chooses per grid which appender writes its load code. SDT-based grids always go to the
		// SDT appender with the collection references, whatever the name list holds. Other grids
		// are handled only when their InternalName is in collectionFields, and a grid matching
		// neither rule gets no lines.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendGridsVariablesWizardSDTLoad(StringBuilder sb, BaseCollection<string> collectionFields, BaseCollection<ReferencedSDT> referenceCollectionSDT)
		{
			foreach (BaseGridNode grid in SelectGrids())
			{
				// The grid-type test comes first, so an SDT grid whose name also appears in
				// collectionFields goes only to the SDT-based appender, never to both.
				if (grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
				{
					AppendGridsBasedOnSDTWizardSDTLoad(sb, grid, referenceCollectionSDT);
				}
				else if (collectionFields.Contains(grid.InternalName))
				{
					// The whole name list is passed along with the grid, not just the name that
					// matched.
					AppendGridsAttVarsWizardSDTLoad(sb, grid, collectionFields);
				}
			}
		}
		#endregion
	}	
}
