namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using System.Text;
	using System.Xml;
	using System.Xml.XPath;

	using Artech.Architecture.Common.Entities;
	using Artech.Common.Collections.Ordered;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.Common.Helpers.PopOver;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
	using LanviRa.Resources;
	using Jalnora.SELDAZO.ObjectDesigner.Definition.Designers;

	// The MethodDef, VariableDef and ControlDef attributes pair each internal key with the name it
	// has in the generated object. The last argument varies per entry, so check it against its
	// neighbours before adding an entry.
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("GlobalWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardConfirm", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ModalCancelledGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Standard, "GlobalEvents.K2BT_ModalCancelled", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("TransactionConfirmedGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Standard, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("PopOverActivateComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Standard, "PopOver_UC.ActivateComponent", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("UserWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.User, "'U_WizardConfirm'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("PopOverClearComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Standard, "PopOver_UC.ClearComponent", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmYes", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("RefreshPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.User, "'U_RefreshPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmDialogOK", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("OpenPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.User, "'U_OpenPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("StartPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.User, "'U_StartPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmDialogCancel", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Public, "ModalEventProgramName", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Refresh", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Standard, "Refresh", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Start", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Standard, "Start", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ModalWindowCloseEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Standard, "K2BT_ModalWindow.OnClose", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Public, "ConfirmMessage", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Public, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Public, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Public, "GridStateFilterValue", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Public, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Public, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Public, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Public, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Public, "WizardItemInCollection", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Public, "GridStateKey", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Public, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Public, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Public, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Public, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Public, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Public, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Public, "Window", false)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Public, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Public, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Public, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Public, "ModalEventReturnValues", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Public, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Public, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Public, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Public, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Public, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Public, "PopOverControlsItem", true)]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Public, "PopOverSelectedUrl", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Public, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Public, "AttributeName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Public, "GridConfiguration", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Public, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns", true)]
public partial class WebFormNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IRulesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.ISelectWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, Jalnora.SELDAZO.ObjectDesigner.Interop.IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{
		// The backing list is returned and replaced as is, without a copy. Changes made by a
		// caller through the getter affect this node.
		public List<string> NonDeletableTables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _ndt;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
							_ndt = value;
			}
		}

		// The array is a snapshot taken at call time. If NonDeletableTables is null, ToArray
		// throws a NullReferenceException.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string[] GetNonDeletableTables()
		{
			return NonDeletableTables.ToArray();
		}

		// Fills the title textblock of the abstract template from Title. When Title is null or
		// empty, the title placeholder is handed to the two-argument saveForm instead of being
		// filled.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateTitleAbstractForm(XmlDocument xmlDocument)
		{
			XPathExpression xpathExpr;
			XmlNode node;
			
			xpathExpr = XPathExpression.Compile("//textblock[@controlName=\"Title\"]");
			// Checked before the lookup, so an empty Title never throws, even when the template
			// has no title textblock.
			if (string.IsNullOrEmpty(Title))
			{
				saveForm(xpathExpr, xmlDocument);
				return;
			}
			node = xmlDocument.SelectSingleNode(xpathExpr.Expression);
			// A non-empty Title requires the template to contain the Title textblock. Without it
			// the template is rejected as incompatible.
			if (node == null)
			{
				throw new WebPanelDesignerException("WebPanelDesignerException.HTMLTemplateNotCompatible");
			}
			else
			{
				// The textblock must carry a caption attribute. Attributes returns null for a
				// missing one, and this line would then throw a NullReferenceException rather than
				// the designer exception.
				node.Attributes["caption"].Value = Title;
				saveForm(xpathExpr, node, xmlDocument);
				return;
			}
		}

		// Acts only when the error viewer is not needed. When NeedErrorView is true, the method
		// neither changes nor validates the template.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
		{
			XPathExpression xpathExpr;
			
			if (!NeedErrorView)
			{
				xpathExpr = XPathExpression.Compile("//errorviewer[@controlName=\"K2BErrorViewer\"]");
				// Removing a viewer the template lacks counts as incompatibility, so a template
				// without K2BErrorViewer fails here, but only when no error view is needed.
				if (xmlDocument.SelectNodes(xpathExpr.Expression).Count != 0)
				{
					saveForm(xpathExpr, xmlDocument);
					return;
				}
				else
				{
					throw new WebPanelDesignerException("WebPanelDesignerException.HTMLTemplateNotCompatible");
				}
			}
		}

		// Rebuilds the ContentTable from the child nodes. Any rows already in the template's table
		// are discarded.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			XPathExpression xpathExpr;
			XmlNode node;
			StringBuilder secondaryFormsBuilder;
			
			xpathExpr = XPathExpression.Compile("//table[@controlName=\"ContentTable\"]");
			node = xmlDocument.SelectSingleNode(xpathExpr.Expression);
			
			if (node == null)
			{
				throw new WebPanelDesignerException("WebPanelDesignerException.HTMLTemplateNotCompatible");
			}
			else
			{
				secondaryFormsBuilder = new StringBuilder();
				
				// Children keep their order, and each becomes one row. For example, three
				// generator children give three tr/td rows in that order. Children that do not
				// implement IAbstractWebFormGenerator add nothing.
				foreach (BaseDesignerNode child in Children)
				{
					if (child is IAbstractWebFormGenerator)
					{
						secondaryFormsBuilder.Append("<tr><td>");
						// The returned markup goes into InnerXml below, so it must be a
						// well-formed XML fragment. Otherwise assigning InnerXml throws an
						// XmlException. A null result adds nothing, leaving an empty cell.
						secondaryFormsBuilder.Append((child as IAbstractWebFormGenerator).GetHTMLBody(webFormPart));
						secondaryFormsBuilder.Append("</td></tr>");
					}
				}
				
				// Setting InnerXml replaces all existing content of the table. With no generator
				// children the table is left empty rather than removed.
				node.InnerXml = secondaryFormsBuilder.ToString();
				saveForm(xpathExpr, node, xmlDocument);
				return;
			}
		}

		// Returns the rendered confirm dialog markup, or null when the node has no conditional
		// confirm. Callers treat null and empty the same.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateConditionalConfirmHiddenAbstractForm()
		{
			if (HasConditionalConfirm())
			{
				System.Text.StringBuilder uc = new System.Text.StringBuilder();
				RenderControl(uc, Model, GetControlName("ConditionalConfirmDialog"));
				return uc.ToString();
			}
			else
			{
				return null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
		{
			// The dialog is rendered before the template is checked, so rendering still runs even
			// when the template is then rejected.
			string temp = this.GenerateConditionalConfirmHiddenAbstractForm();
			XPathExpression xPath = XPathExpression.Compile("//textblock[@controlName=\"ConditionalConfirm\"]");
			// The ConditionalConfirm textblock is required whether or not a dialog is generated.
			// Its absence always throws.
			if (xmlDocument.SelectNodes(xPath.Expression).Count > 0)
			{
				// With no dialog to show, the placeholder goes through the two-argument saveForm,
				// the same path used when the title is empty.
				if (string.IsNullOrEmpty(temp))
				{
					saveForm(xPath, xmlDocument);
					return;
				}
				XmlDocument documentToAdd = new XmlDocument();
				// LoadXml needs the rendered control to have exactly one root element. Markup with
				// several top-level elements throws an XmlException here.
				documentToAdd.LoadXml(temp);
				// ImportNode is required because a node created in documentToAdd cannot be
				// inserted into xmlDocument. Passing it without importing would throw an
				// ArgumentException. The deep flag copies the whole rendered subtree.
				XmlNode importedNode = xmlDocument.ImportNode(documentToAdd.DocumentElement, true);
				saveForm(xPath, importedNode, xmlDocument);
				return;
			}
			else
			{
				throw new WebPanelDesignerException("WebPanelDesignerException.HTMLTemplateNotCompatible");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ShouldGenerateHiddenItemsAbstractForm()
		{
			// The || short-circuits: ContainsK2BControlWithAddItem is evaluated only when
			// HasGridView returns false.
			return HasGridView()||ContainsK2BControlWithAddItem();
		}
	}
}
