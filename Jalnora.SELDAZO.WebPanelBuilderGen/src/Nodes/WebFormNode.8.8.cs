/*
 * Fills the placeholders of an abstract web form held as an XmlDocument, working from this node
 * and its children. The ContentTable placeholder receives the concatenated output of every child
 * that implements IAbstractWebFormGenerator. The ConditionalConfirm and HiddenItems textblocks are
 * either handed to ReplaceNodes with freshly built markup or passed to DeleteNodes when nothing is
 * needed for them. Each update method first checks that its placeholder exists and throws
 * WebPanelDesignerException with a localized message if it is missing. The generated markup is
 * built as text, parsed into a separate XmlDocument and imported before it is handed on.
 */
using System;
using Jalnora.SELDAZO.D7Elements;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Specialized.Nodes;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.ContextualHelp;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.XPath;
using System.Runtime.CompilerServices;
using Jalnora.Common.Drawing;
using Jalnora.Udm.Framework.Attributes;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Text;
using Jalnora.SELDAZO.ThemeClassDefinition;
using Jalnora.SELDAZO.Tools.Utils;
using Jalnora.SELDAZO.Tools.Utils.Resources;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ThemeClassDefinition.Presentation;
using Jalnora.SELDAZO.Common.Helpers.EventsSummary;
using Jalnora.SELDAZO.Common.DataTypes;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.Common.PromptGenerator;
using LanviRa.Utils.UI;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.GridProperties;
using Jalnora.SELDAZO.ObjectDesigner.GridProperties.Columns;
using Jalnora.SELDAZO.Common.Helpers.WorkWithGenerator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Columns;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.GridProperties.Columns.DataProviderProperties.PropertyList;
using Jalnora.SELDAZO.ObjectDesigner.GridProperties.Columns.DataProviderProperties;
using Jalnora.SELDAZO.ObjectDesigner.GridProperties.Columns.ActionsProperties;
using Jalnora.SELDAZO.Common.Helpers.WizardModality;
using Jalnora.SELDAZO.Common.Helpers.ConfirmationModality;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.ModalWindow;
using Jalnora.SELDAZO.ObjectDesigner.Interop.NodeCommands;
using Jalnora.SELDAZO.ObjectDesigner.ContextualHelp.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.ContextualHelp.WebTest;
using Jalnora.SELDAZO.ObjectDesigner.GridProperties.WebTest;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attribute list registers the node's variables, methods, events and controls by name. The
	// keys passed to GetControlName below, such as "ConditionalConfirmDialog", "ModalWindow",
	// "ModalWebComponent" and "Table_LineSeparator_ContextHelp_Container", are first arguments of
	// ControlDef entries here, so renaming an entry without its caller breaks that lookup.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), 
		InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.OnlyInside, "GridState", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Internal, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.OnlyInside, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.OnlyInside, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.OnlyInside, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.OnlyInside, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.OnlyInside, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.OnlyInside, "MultiRowCurrentIndex", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.OnlyInside, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
	[VariableDef("Guid")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Internal, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Internal, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Internal, "ModalEventProgramName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Internal, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
	[VariableDef("Session")]
	[VariableDef("OutFile")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Procedure, MethodVisibilityType_Enum.OnlyInternalEvents, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Procedure, MethodVisibilityType_Enum.OnlyInternalEvents, "'U_StartPage'", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Start", false)]
	[ControlDef("ModalWindow", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "K2BT_ModalWindow.OnClose", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Procedure, MethodVisibilityType_Enum.OnlyInternalEvents, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Procedure, MethodVisibilityType_Enum.OnlyInternalEvents, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	public partial class WebFormNode : BaseDesignerRootNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, 
		Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, 
		Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IRulesGenerator, 
		Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGenerator, IGetCommands, 
		INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, 
		ILanviRaPreview, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, 
		Jalnora.SELDAZO.ObjectDesigner.Interop.IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, IForm
	{
		// Builds the form's main content from the children. It locates the ContentTable, joins
		// each generating child's output line by line in Children order, turns the text into a
		// text block under that table, and then calls ReplaceNodes with the same XPath. For
		// example, two generating children returning "A" and "B" give "A", newline, "B", newline,
		// using Environment.NewLine.
		[MethodImpl(MethodImplOptions.NoInlining)]
		void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			// The XPath is compiled once so that the same expression serves both the lookup below
			// and the later ReplaceNodes call.
			XPathExpression xpath = XPathExpression.Compile("//table[@controlName=\"ContentTable\"]");

			// SelectSingleNode returns only the first match in document order, so only the first
			// table named ContentTable becomes the parent here.
			XmlNode parentNode = (XmlNode)xmlDocument.SelectSingleNode(xpath.Expression);

			// Without the ContentTable placeholder there is nowhere to put the children's content,
			// so the method fails early with the localized exception rather than passing a null
			// parent on.
			if (parentNode == null)
				throw new WebPanelDesignerException(ResHelper.GetString(ResourceContainer.WebPanel_AbstractFormNotInTheRightPlaceException));

			StringBuilder builder = new StringBuilder();

			// Children that do not implement IAbstractWebFormGenerator add nothing. If no child
			// qualifies, an empty string is still passed to CreateTextBlock.
			foreach (BaseDesignerNode child in this.Children)
			{
				if (!(child is IAbstractWebFormGenerator))
					continue;
				builder.AppendLine(((IAbstractWebFormGenerator)child).Generate(webFormPart));
			}

			CreateTextBlock(parentNode, builder.ToString());

			ReplaceNodes(xpath, parentNode, xmlDocument);
		}

		// Returns confirm dialog markup only when HasConditionalConfirm is true, and null
		// otherwise. The caller treats null as a signal to delete the ConditionalConfirm
		// placeholder.
		[MethodImpl(MethodImplOptions.NoInlining)]
		string GenerateConditionalConfirmHiddenAbstractForm()
		{
			if (HasConditionalConfirm())
			{
				StringBuilder builder = new StringBuilder();

				// The helper writes the dialog into the builder, using the node's Name and the
				// resolved name of the ConditionalConfirmDialog control.
				ConfirmationModalityHelper.AppendConfirmDialog(builder, Name, GetControlName("ConditionalConfirmDialog"));

				return builder.ToString();
			}
			return null;
		}

		// Replaces the ConditionalConfirm textblock with the generated dialog, or removes it when
		// no dialog is needed. The markup is generated before the placeholder check, and the check
		// runs whether or not a dialog is needed.
		[MethodImpl(MethodImplOptions.NoInlining)]
		void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
		{
			string conditionalConfirm = GenerateConditionalConfirmHiddenAbstractForm();

			XPathExpression xpath = XPathExpression.Compile("//textblock[@controlName=\"ConditionalConfirm\"]");

			// A form without the ConditionalConfirm textblock throws here even when no confirm
			// dialog would be generated, because this check comes before the empty test.
			if (xmlDocument.SelectNodes(xpath.Expression).Count == 0)
				throw new WebPanelDesignerException(ResHelper.GetString(ResourceContainer.WebPanel_AbstractFormNotInTheRightPlaceException));

			// When no dialog markup was produced, the placeholder goes to DeleteNodes and the
			// method returns before LoadXml, which would throw on a null or empty string.
			if (string.IsNullOrEmpty(conditionalConfirm))
			{
				DeleteNodes(xpath, xmlDocument);
				return;
			}

			// The markup is parsed in its own document because nodes cannot be inserted into
			// another XmlDocument directly. ImportNode with deep set to true copies the root
			// element and its whole subtree into xmlDocument. The markup must have exactly one
			// well-formed root element, or LoadXml throws.
			XmlDocument confirmDocument = new XmlDocument();
			confirmDocument.LoadXml(conditionalConfirm);
			XmlNode confirmNode = (XmlNode)xmlDocument.ImportNode(confirmDocument.DocumentElement, true);

			ReplaceNodes(xpath, confirmNode, xmlDocument);
		}

		// True when popover clear controls or a control with add item are present.
		// UpdateHiddenItemsAbstractForm tests the same two predicates again to decide which pieces
		// to emit.
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool ShouldGenerateHiddenItemsAbstractForm()
		{
			return HasPopOverClearAbstractForm() || ContainsSELDAZOControlWithAddItem();
		}

		// Builds the hidden items area: an invisible table that holds the popover controls and the
		// modal window, each included only when its predicate holds. If neither is needed, the
		// placeholder goes to DeleteNodes instead.
		[MethodImpl(MethodImplOptions.NoInlining)]
		void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
		{
			XPathExpression xpath = XPathExpression.Compile("//textblock[@controlName=\"HiddenItems\"]");

			// As with ConditionalConfirm, the HiddenItems textblock must exist even when it will
			// only be deleted, otherwise the localized exception is thrown.
			if (xmlDocument.SelectNodes(xpath.Expression).Count == 0)
				throw new WebPanelDesignerException(ResHelper.GetString(ResourceContainer.WebPanel_AbstractFormNotInTheRightPlaceException));

			if (!ShouldGenerateHiddenItemsAbstractForm())
			{
				DeleteNodes(xpath, xmlDocument);
				return;
			}

			StringBuilder builder = new StringBuilder();
			// Opens the container table with the LanviRaTable_Invisible class. Everything appended
			// before EndTable below ends up inside it, so the single root needed by LoadXml is
			// this table.
			builder.Append(TableCreator.CreateTable(GetControlName("Table_LineSeparator_ContextHelp_Container"), "LanviRaTable_Invisible"));

			//PopOver controls
			if (HasPopOverClearAbstractForm())
				builder.Append(GetAbstractPopOverControls());

			// When both predicates hold, the popover controls come first and the modal window and
			// its web component follow, all inside the same table.
			if (ContainsSELDAZOControlWithAddItem())
			{
				//Modal web component
				ModalWindowHelper.AppendModalWindow(builder, Name, GetControlName("ModalWindow"), GetControlName("ModalWebComponent"));
			}
			// Closing the table here keeps the builder's text a single element. Appending anything
			// after this call would give LoadXml more than one root.
			builder.Append(TableCreator.EndTable());

			// This step uses the same parse and import sequence as the confirm dialog, so that the
			// generated table belongs to xmlDocument before ReplaceNodes receives it.
			XmlDocument hiddenItemsDocument = new XmlDocument();
			hiddenItemsDocument.LoadXml(builder.ToString());
			XmlNode hiddenItemsNode = (XmlNode)xmlDocument.ImportNode(hiddenItemsDocument.DocumentElement, true);

			ReplaceNodes(xpath, hiddenItemsNode, xmlDocument);
		}
	}
}
