using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Packages;
using Jalnora.Common.Helpers;
using Jalnora.Common.Messages;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Forms;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Packages;
using Jalnora.SELDAZO.Common.Services.Navigation;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Compatibility;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Udm.Framework;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Resources;

#pragma warning disable CS1591

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Generate, ControlVisibilityType_Enum.None, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Generate, ControlVisibilityType_Enum.None, "I_ButtonConfirmNo", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Generate, ControlVisibilityType_Enum.None, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Generate, ControlVisibilityType_Enum.None, "ContextHelpUserControl", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Generate, ControlVisibilityType_Enum.None, "Section_CondConf_Dialog", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Generate, ControlVisibilityType_Enum.None, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Generate, ControlVisibilityType_Enum.None, "PopOver_Section", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Generate, ControlVisibilityType_Enum.None, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Generate, ControlVisibilityType_Enum.None, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Generate, ControlVisibilityType_Enum.None, "TableConditionalConfirm", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Generate, ControlVisibilityType_Enum.None, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Generate, ControlVisibilityType_Enum.None, "PopOver_WC", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("OpenPage", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]
	[VariableDef("Message", VariableVisibilityType_Enum.None, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.None, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.None, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.None, "TrnContextAtt", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.None, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.None, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.None, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.None, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.None, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.None, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.None, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.None, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.None, "ControlsListItem", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.None, "WizardData", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.None, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.None, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.None, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.None, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.None, "CurrentColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.None, "GridColumn", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Refresh", false)]

	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.None, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.None, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.None, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.None, "FoundColumn", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.None, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.None, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.None, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.None, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.None, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.None, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.None, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.None, "PopOverSelectedUrl", true)]

	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]

	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor , IDynamicVariablesGenerator , IPopOverGenerator, IForm
	{
		private ReferencedSDT GetReferenceSDTFromGridNode(BaseGridNode baseGridNode, BaseCollection<ReferencedSDT> referenceCollectionSDT)
		{
			if (baseGridNode.GridSDT != null)
			{
				SDT relatedSDT = baseGridNode.GridSDT.GetKBObject(FormDesignerPart.Model) as SDT;
				if (relatedSDT != null)
				{
					// Matching uses ReferencedSDT.Equals against the resolved SDT object. A grid
					// whose SDT is unset, or does not resolve to an SDT, gives null.
					return referenceCollectionSDT.Find(sdtReference => sdtReference.Equals(relatedSDT));
				}
			}
			return null;
		}

		private void AppendGridsBasedOnSDTWizardSDTSave(StringBuilder sb, BaseGridNode baseGridNode, BaseCollection<ReferencedSDT> referenceCollectionSDT)
		{
			ReferencedSDT sdtReferences = GetReferenceSDTFromGridNode(baseGridNode, referenceCollectionSDT);
			if (sdtReferences != null)
			{
				// Writes one assignment copying the grid's SDT variable into the matching path of
				// the wizard main SDT; grids with no matching reference produce no line.
				sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + sdtReferences.ItemPath() + "= &" + baseGridNode.GetVariableNameFromId("SDTVariable"));
			}
		}

		private void AppendPlainVariablesWizardSDTSave(StringBuilder sb, BaseCollection<String> plainFields)
		{
			foreach (String sdtPlainMatch in WizardMainSDTMatchVariables(true, plainFields))
			{
				// Writes one assignment per plain variable whose name matches a field of the
				// wizard main SDT, using the same name on both sides.
				sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + "." + sdtPlainMatch + "  = &" + sdtPlainMatch + "  ");
			}
		}

		private Dictionary<AttributesNode, ReferencedSDT> GetAttributesSDTWizardRelated(BaseCollection<ReferencedSDT> referencedSDTs)
		{
			Dictionary<AttributesNode, ReferencedSDT> attributesSDTWizard = new Dictionary<AttributesNode, ReferencedSDT>();
			foreach (AttributesNode attributesNode in SelectElements(".//Attributes"))
			{
				// Only attributes bound to the whole SDT are taken; nodes with a BasedOnSDTLevel
				// set are left out. Dictionary.Add throws if the same node were listed twice, but
				// SelectElements yields each node once here.
				if (attributesNode.BasedOnSDT != null && string.IsNullOrEmpty(attributesNode.BasedOnSDTLevel))
				{
					SDT relatedSDT = attributesNode.BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;
					// Attributes whose SDT is not among the referenced SDTs are skipped, so no
					// save line is written for them.
					ReferencedSDT sdtReference = referencedSDTs.Find(referencedSDT => referencedSDT.Equals(relatedSDT));
					if (sdtReference != null)
					{
						attributesSDTWizard.Add(attributesNode, sdtReference);
					}
				}
			}
			return attributesSDTWizard;
		}

		private void AppendPlanAttributesSDTWizardSDTSave(StringBuilder sb, BaseCollection<ReferencedSDT> plainSDTReferences)
		{
			Dictionary<AttributesNode, ReferencedSDT> attributesSDTWizard = GetAttributesSDTWizardRelated(plainSDTReferences);
			foreach (AttributesNode attributesNode in attributesSDTWizard.Keys)
			{
				{
					// Same assignment form as for grids, using the attributes group's own SDT
					// variable.
					sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + attributesSDTWizard[attributesNode].ItemPath() + "= &" + attributesNode.GetVariableNameFromId("SDTVariable"));
				}
			}
		}

		[BaseDesignerNodeMethodImplementer("UserWizardConfirm")]
		public string GenerateUserWizardConfirm()
		{
			// Outside a wizard no stub is produced, and null is returned instead of an empty
			// string.
			if (IsInsideWizard())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("// This method will be invoked on SELDAZO_WizardConfirm.");
				sb.AppendLine("// Use this method to validate the step's contents, set the &" + GetVariableNameFromId("StepCompleted") + " value to False if the user should stay in this step.");
				sb.AppendLine("// This method can also be used to load data onto the &" + GetVariableNameFromId("WizardMainSDT") + " variable.");
				return sb.ToString();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("PopOverActivateComponent")]
		public string GeneratePopOverActivateComponent()
		{
			// Explicit interface casts call the IPopOverGenerator implementation rather than these
			// same-named public methods, which would otherwise call themselves without end.
			return ((IPopOverGenerator)this).GeneratePopOverActivateComponent();
		}

		[BaseDesignerNodeMethodImplementer("PopOverClearComponent")]
		public string GeneratePopOverClearComponent()
		{
			return ((IPopOverGenerator)this).GeneratePopOverClearComponent();
		}
		
		// Returns the document stored in the model itself rather than a copy, so the node removal
		// below changes the model's stored XML.
		public XmlDocument GetAbstractXML(KBModel model)
		{
			XmlDocument doc = null;

			// A missing responsive layout is treated the same as an unpopulated instance and stops
			// processing before the model is read.
			if (ResponsiveLayoutObject == null)
				throw new WebPanelDesignerException(WebPanelResources.PatternInstanceNotPopulated);

			// The model property can be null when the pattern instance was never populated, or
			// hold some other type; each case raises its own designer exception.
			Object xmlPopulated = model.GetPropertyValue(Properties.KBModel.XmlPopulated);
			if(xmlPopulated == null)
				throw new WebPanelDesignerException(WebPanelResources.PatternInstanceNotPopulated);
			if (!(xmlPopulated is XmlDocument))
				throw new WebPanelDesignerException(WebPanelResources.XmlPopulationNotRight);
			
			doc = (XmlDocument)xmlPopulated;

			// The populated XML must contain the GlobalGridTable; without it the document is
			// rejected before any cleanup or numbering happens.
			XPathExpression xtableEx = XPathExpression.Compile("//table[@controlName=\"GlobalGridTable\"]");
			if (doc.SelectSingleNode(xtableEx.Expression) == null)
				throw new WebPanelDesignerException(WebPanelResources.XMLIncorrect);

			// Empty-node removal runs only after the presence check, so the check always sees the
			// table as it was populated.
			RemoveXmlNodesIfEmpty(xtableEx, doc);

			// The counter is reset on every call, so each read of the form XML renumbers from the
			// highest id found in that document. For example, ids 1, 3 and 7 leave m_maxFormId at
			// 7, and the next added section gets 8.
			m_maxFormId = 0;
			foreach (XmlNode xsingleForm in doc.SelectNodes("//Form"))
			{
				if (xsingleForm.Attributes["id"] == null)
					continue;
				// Form ids are parsed with int.Parse, so a non-numeric or empty id attribute
				// throws here. Forms without an id are skipped and do not affect the maximum.
				int currentFormId = int.Parse(xsingleForm.Attributes["id"].Value);
				if (m_maxFormId < currentFormId)
					m_maxFormId = currentFormId;
			}
			
			return doc;
		}

		// Holds the highest Form id seen in the populated XML plus any sections added since.
		// GetAbstractXML sets it and AddHTMLFormSection advances it.
		private int m_maxFormId = 0;
		public int AddHTMLFormSection(string innerXml)
		{
			// Pre-increment gives each new section an id one above the largest id seen so far. It
			// relies on GetAbstractXML having run first; otherwise numbering restarts from 1 and
			// can collide with forms already in the document.
			Int32 UUIDHTMLFormSection = ++m_maxFormId;
			StringBuilder openFormSection = new StringBuilder();
			// The section is built as raw text and innerXml is appended unescaped, so it must
			// already be well-formed XML for the resulting Form element to parse.
			openFormSection.AppendFormat("<Form id=\"{0}\" type=\"html\">",UUIDHTMLFormSection);
			openFormSection.Append(innerXml);
			openFormSection.Append("</Form>");
			htmlFormSections.Add(openFormSection.ToString());
			return UUIDHTMLFormSection;
		}

		// Removes cells that RemoveXmlNodesIfEmpty finds empty, anywhere in the given web form
		// document.
		private void CleanupDisposableCells(XmlDocument xmlDocumentWebForm)
		{
			RemoveXmlNodesIfEmpty(
				XPathExpression.Compile("//cell"), 
				xmlDocumentWebForm);
		}
	}
}
