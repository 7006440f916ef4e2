/*
 * Declares part of the WebForm designer root node and what it contributes: a class-level set of
 * attributes and the custom commands the node offers. The attributes register the node definition
 * and a long set of named variables, methods and controls, each with a kind, a visibility and a
 * string value. Several method strings refer to names that ControlDef entries also use, so those
 * entries depend on one another. The only member is an explicit IGetCommands implementation that
 * lazily yields eight freshly built commands for adding grids, attributes, an SDT and a multiple
 * selection. No fields are declared here, so this code keeps no state and needs no call order
 * beyond enumerating the sequence.
 */
using System;
using System.Collections.Generic;
using System.Security.Policy;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Strings;
using Artech.Common.Properties;
using Artech.GXplorer.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Rules;
using DesignerPreferences = Artech.Genexus.Common.Objects.Properties.DesignerPreferences;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UserControls;
using Jalnora.SELDAZO.Packages.Editors.UI.UserControls.ItemSelection;
using Jalnora.SELDAZO.Packages.Editors.UI.UserControls.ItemSelection.Data;
using Jalnora.SELDAZO.Common.Messages;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands.DragAndDrop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Control;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.ControlProperties.Interfaces;
using DTODynamicDataProviderLibrary.Objects.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.UserControls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands.BusinessComponent;

using LayoutEditor = Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Common.Controls;
using Artech.Architecture.UI.Framework.Editors;
using Artech.Architecture.UI.Framework.Designer.KeyMap;
using Artech.Architecture.UI.Framework.Designer;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common.Objects.Attribute;
using System.Windows.Forms;
using K2BFilterProperties = Jalnora.SELDAZO.Common.Properties.K2BFilterProperties;
using Jalnora.SELDAZO.ObjectDesigner;
using DTODynamicDataProviderLibrary.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Controls;
using System.Reflection.Emit;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Resources;
using Jalnora.SELDAZO.Common.Helpers.Resources;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Title is passed through nameof, so renaming that property breaks the build here instead of
	// leaving a stale caption name. In the definitions below, the first argument and the string
	// can differ, for example StepCompleted maps to WizardStepCompleted and
	// ContextualHelpControlsList maps to ControlsList, so neither can be inferred from the other.
	// Method strings of the form Control.Event reuse control strings: ConfirmDialogOK and
	// ConfirmDialogCancel use K2BT_ConfirmDialog from ConditionalConfirmDialog, the two PopOver
	// methods use PopOver_UC from PopOverUserControlName, and ModalWindowCloseEvent uses
	// K2BT_ModalWindow from ModalWindow. Changing one side without the other breaks the match.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties = nameof(Title))]
	[VariableDef("ConfirmMessage", VariableVisibilityType.ClientAndServerVariable, "ConfirmMessage", true)]
	[MethodDef("GlobalWizardConfirm", MethodType.Event, MethodVisibilityType.ClientAndServerMethod, "GlobalEvents.K2B_WizardConfirm", true)]
	[ControlDef("PopOverSection", ControlType.WebControl, ControlVisibilityType.Visible, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType.WebControl, ControlVisibilityType.Visible, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType.WebControl, ControlVisibilityType.Visible, "PopOver_WC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.WebControl, ControlVisibilityType.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType.WebControl, ControlVisibilityType.Visible, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType.WebControl, ControlVisibilityType.Visible, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType.WebControl, ControlVisibilityType.Visible, "ContextHelpUserControl", true)]
	[ControlDef("ModalWindow", ControlType.WebControl, ControlVisibilityType.Visible, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType.WebControl, ControlVisibilityType.Visible, "K2BT_ModalWindowComponent", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType.Event, MethodVisibilityType.ObjectMethod, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType.Event, MethodVisibilityType.ObjectMethod, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverActivateComponent", MethodType.Event, MethodVisibilityType.ObjectMethod, "PopOver_UC.ActivateComponent", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType.ClientAndServerVariable, "ModalEventProgramName", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType.ClientAndServerVariable, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType.ClientAndServerVariable, "WizardData", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType.ClientAndServerVariable, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType.InServerVariable, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType.ClientAndServerVariable, "GridStateFilterValue", true)]
	[VariableDef("StepCompleted", VariableVisibilityType.ClientAndServerVariable, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType.ClientAndServerVariable, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[MethodDef("UserWizardConfirm", MethodType.UserControl, MethodVisibilityType.ClientMethod, "'U_WizardConfirm'", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType.ClientAndServerVariable, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType.ClientAndServerVariable, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType.ClientAndServerVariable, "WizardItemInCollection", true)]
	[VariableDef("GridStateKey", VariableVisibilityType.ClientAndServerVariable, "GridStateKey", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.ClientAndServerVariable, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType.ClientAndServerVariable, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType.InServerVariable, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType.InServerVariable, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.ClientAndServerVariable, "ControlsListItem", true)]
	[MethodDef("PopOverClearComponent", MethodType.Event, MethodVisibilityType.ObjectMethod, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ConfirmYes", MethodType.Event, MethodVisibilityType.ClientAndServerMethod, "'ConfirmYes'", true)]
	[MethodDef("RefreshPage", MethodType.UserControl, MethodVisibilityType.ClientMethod, "'U_RefreshPage'", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType.InServerVariable, "MultiRowCurrentIndex", true)]
	[MethodDef("ConfirmDialogOK", MethodType.Event, MethodVisibilityType.ClientAndServerMethod, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("OpenPage", MethodType.UserControl, MethodVisibilityType.ClientMethod, "'U_OpenPage'", false)]
	[VariableDef("TrnContext", VariableVisibilityType.ClientAndServerVariable, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType.ClientAndServerVariable, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType.ClientAndServerVariable, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType.InServerVariable, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType.ClientAndServerVariable, "Window", false)]
	[MethodDef("Refresh", MethodType.Event, MethodVisibilityType.ObjectMethod, "Refresh", false)]
	[MethodDef("ConfirmNo", MethodType.Event, MethodVisibilityType.ClientAndServerMethod, "'ConfirmNo'", true)]
	[MethodDef("StartPage", MethodType.UserControl, MethodVisibilityType.ClientMethod, "'U_StartPage'", false)]
	[MethodDef("Start", MethodType.Event, MethodVisibilityType.ObjectMethod, "Start", false)]
	[MethodDef("ModalWindowCloseEvent", MethodType.Event, MethodVisibilityType.ObjectMethod, "K2BT_ModalWindow.OnClose", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType.ClientAndServerVariable, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType.InServerVariable, "ActivityListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType.InServerVariable, "ConfirmationSubId", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType.ClientAndServerVariable, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType.ClientAndServerVariable, "GridColumn", true)]
	[VariableDef("ActivityList", VariableVisibilityType.InServerVariable, "ActivityList", true)]
	[MethodDef("ConfirmDialogCancel", MethodType.Event, MethodVisibilityType.ClientAndServerMethod, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType.ClientAndServerVariable, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType.ClientAndServerVariable, "ModalEventReturnValues", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType.ClientAndServerVariable, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType.ClientAndServerVariable, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType.ClientAndServerVariable, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType.ClientAndServerVariable, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType.ClientAndServerVariable, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType.ClientAndServerVariable, "PopOverControlsItem", true)]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType.ClientAndServerVariable, "PopOverSelectedUrl", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType.ClientAndServerVariable, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType.ClientAndServerVariable, "AttributeName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType.ClientAndServerVariable, "GridConfiguration", true)]
	[VariableDef("FoundColumn", VariableVisibilityType.ClientAndServerVariable, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType.ClientAndServerVariable, "GridColumns", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Common.IForm
	{
		// Implemented explicitly, so the sequence is reachable only through an IGetCommands
		// reference, and code holding a WebFormNode must cast to the interface first. The property
		// has no setter and nothing caches its result, so each read returns a new sequence rather
		// than a shared collection.
		IEnumerable<IBaseDesignerNodeCommand> IGetCommands.CustomCommands
		{
			// The getter is an iterator, so no command is constructed until a caller enumerates.
			// Each enumeration runs the body again and builds new instances, so two passes never
			// hand out the same objects. A caller that stops after the first few items never
			// constructs the rest. Callers that need a stable set, or that compare commands by
			// reference, should materialise the sequence once, for example with ToList.
			get
			{
                // The first three commands each add a grid and differ only by source, in the fixed
                // order transaction, data provider, SDT. Callers receive items in exactly this
                // yield order, so reordering these lines reorders the sequence they see.
                yield return new CommandAddGridFromTransaction();
                yield return new CommandAddGridFromDataProvider();
                yield return new CommandAddGridFromSDT();
                // These three mirror the grid trio with the same source order but add attributes
                // instead of a grid. The grid and attribute variants for one source therefore sit
                // three positions apart: transaction at 0 and 3, data provider at 1 and 4, SDT at
                // 2 and 5.
                yield return new CommandAddAttributesFromTransaction();
                yield return new CommandAddAttributesFromDataProvider();
                yield return new CommandAddAttributesFromSDT();
                // Adds an SDT directly, with no grid or attribute counterpart, and sits at
                // position 6 of the sequence.
                yield return new CommandAddSDT();
                // Last item, at position 7, after which the iterator ends, so every enumeration
                // yields exactly eight commands. A command appended after this line would land at
                // position 8 without shifting the others.
                yield return new CommandAddMultipleSelection();

            }
		}
    }
}
