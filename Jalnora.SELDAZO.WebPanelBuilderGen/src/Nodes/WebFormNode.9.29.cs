/*
 * A designer root node for a web form, whose class attributes declare the variables, events,
 * subroutines and controls that generation adds to the panel; this part produces source text for
 * the wizard-confirm and pop-over methods, prepares the responsive layout XML and writes wizard
 * save assignments. GetAbstractXML loads the layout document, checks that a GlobalGridTable
 * exists, passes it to RemoveXmlNodesIfEmpty and records the highest Form id in m_maxFormId.
 * AddHTMLFormSection then hands out ids above that maximum and stores the wrapped markup in
 * htmlFormSections, so GetAbstractXML has to run first for new ids to stay clear of those already
 * in the document. The wizard helpers append lines of the form "&WizardMainSDT... = &variable" to
 * a caller's StringBuilder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each VariableDef, MethodDef and ControlDef is the id the code looks
	// up, such as wizardMainSDT or StepCompletedVariableName with GetVariableNameFromId, and the
	// third is the name in the generated object; some names, such as those for MultipleFilterItem
	// and K2BFilterValuesSDT, carry an {InternalName} placeholder.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef(ActivityLogProperty)]
	[VariableDef(ActivityLogProperties)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef(wizardMainSDT, VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef(StepCompletedVariableName, VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]

	//Contextual Help
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]

	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Refresh", false)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_OpenPage'", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]

	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]

	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]

	[ControlDef("ButtonConfirmYes", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
		IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty,
		ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Separator placed between the main wizard SDT variable and a plain field name in
		// AppendPlainVariablesWizardSDTSave.
		private const string Dot = ".";
		// Serves as the VariableDef id above (its generated name is "WizardMainSDT") and as the
		// key passed to GetVariableNameFromId when writing wizard save lines and the confirm
		// comments.
		private const string wizardMainSDT = "WizardMainSDT";
		// Id whose generated variable is "WizardStepCompleted"; GenerateUserWizardConfirm names it
		// in its guidance comment.
		private const string StepCompletedVariableName = "StepCompleted";
		// Id resolved on grid and attributes nodes, not on this node, to get the variable holding
		// each one's SDT data for the right-hand side of save lines.
		private const string SDTVariableName = "SDTVariable";
		// Both activity log ids use the single-argument VariableDef form, unlike the other
		// variable declarations.
		private const string ActivityLogProperty = "ActivityLogProperty";	
		private const string ActivityLogProperties = "ActivityLogProperties";

        #region IWebFormGenerator


        // Returns null when the node is not inside a wizard; otherwise the body holds only comment
        // lines that use the actual generated names of the step-completed and main SDT variables.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("UserWizardConfirm")]
        public string GenerateUserWizardConfirm()
        {
            string methodSource = null;
            StringBuilder methodCode = new StringBuilder();
            if (IsInsideWizard())
            {
                methodCode.AppendLine("// This method will be invoked on K2B_WizardConfirm.");
                methodCode.AppendLine(string.Format("// Use this method to validate the step's contents, set the &{0} value to False if the user should stay in this step.", GetVariableNameFromId(StepCompletedVariableName)));
                methodCode.AppendLine(string.Format("// This method can also be used to load data onto the &{0} variable.", GetVariableNameFromId(wizardMainSDT)));

                methodSource = methodCode.ToString();
            }
            return methodSource;
        }

        // All of the pop-over activation source comes from PopOverHelper, which receives this
        // node.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("PopOverActivateComponent")]
        public string GeneratePopOverActivateComponent()
        {
            return PopOverHelper.GetActivateComponentSource(this);
        }

        // Like the activate handler, the clear-component source is built entirely by PopOverHelper
        // for this node.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("PopOverClearComponent")]
        public string GeneratePopOverClearComponent()
        {
            string methodSource = PopOverHelper.GetClearComponentSource(this);
            return methodSource;
        }

		#endregion

		#region IAbstractWebFormGenerator Members

		/// <summary>
		/// this method given an html form xmldocument of a form override the attributes or properties we need on the generator
		/// to work with the derived html form.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public XmlDocument GetAbstractXML(KBModel model)
		{
			XmlDocument xmlDocumentWebForm = null;
			XPathExpression gridXPath = null;
			

			// A null ResponsiveLayoutObject and a null document both raise InvalidParentModel; a
			// document of any type other than XmlDocument raises NoInheritanceOnXML.
			if (ResponsiveLayoutObject != null)
			{   
				object xmlDoc = null;
				xmlDoc = ResponsiveLayoutObject.GetResponsiveDocument(FormDesignerPart);
				if (xmlDoc == null)
				{
					throw new WebPanelDesignerException(Messages.InvalidParentModel);
				}
				else
				{
					if (!(xmlDoc is XmlDocument))
					{
						throw new WebPanelDesignerException(Messages.NoInheritanceOnXML);
					}
					xmlDocumentWebForm = (XmlDocument)xmlDoc;
				}
			}
			else
			{
				throw new WebPanelDesignerException(Messages.InvalidParentModel);
			}

           // The existence check runs before RemoveXmlNodesIfEmpty, so a layout with no table
           // whose controlName is GlobalGridTable fails with GlobalGridTableNotFound; the same
           // compiled expression is then passed on.
           gridXPath = XPathExpression.Compile("//table[@controlName=\"GlobalGridTable\"]");
           if (xmlDocumentWebForm.SelectSingleNode(gridXPath.Expression) == null)
           {
               throw new WebPanelDesignerException(Messages.GlobalGridTableNotFound);
           }
           RemoveXmlNodesIfEmpty(gridXPath, xmlDocumentWebForm);

			// Reset before scanning so the maximum reflects only this document; for Form ids 3, 7
			// and 5 it ends at 7, and with no Form elements it stays 0.
			m_maxFormId = 0;
			// The enumerator is walked by hand, and the finally block disposes it when it
			// implements IDisposable, as a foreach loop would.
			IEnumerator enumerator = xmlDocumentWebForm.SelectNodes("//Form").GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					XmlNode node = (XmlNode)enumerator.Current;
					// A Form with no id attribute is skipped and does not affect the maximum.
					if (node.Attributes["id"] != null)
					{
						// Convert.ToInt32 throws if the id is not a number or does not fit in an
						// int, which aborts the whole call.
						int formId = Convert.ToInt32(node.Attributes["id"].Value);

						if (m_maxFormId < formId)
						{
							m_maxFormId = formId;
						}
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			return xmlDocumentWebForm;
		}

		#endregion

		#region IHTMLFormProcessor Members
		// Allocates the next Form id from m_maxFormId and returns it, so the caller can refer to
		// the section it just added.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int AddHTMLFormSection(string innerXml)
		{
			int newFormID;
			StringBuilder buildXmlFormSection = new StringBuilder();

			// Ids rise by one per call: after a document whose maximum was 7, two calls return 8
			// and then 9.
			newFormID = m_maxFormId + 1;
			m_maxFormId = newFormID;

			// InvariantCulture keeps the id digits free of culture formatting; innerXml is
			// inserted as given, without escaping, between the Form tags.
			buildXmlFormSection.Append(string.Format(CultureInfo.InvariantCulture, "<Form id=\"{0}\" type=\"html\">", newFormID));
			buildXmlFormSection.Append(innerXml);
			buildXmlFormSection.Append("</Form>");

			// Sections accumulate in htmlFormSections in call order.
			htmlFormSections.Add(buildXmlFormSection.ToString());
			return newFormID;
		}
		#endregion
		#region Auxiliar

        /// <summary>
        /// Removes the empty cells from the form.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CleanupDisposableCells(XmlDocument xmlDocumentWebForm)
        {
            // Passes an expression matching every cell element in the document to
            // RemoveXmlNodesIfEmpty.
            RemoveXmlNodesIfEmpty(XPathExpression.Compile("//cell"), xmlDocumentWebForm);
        }

		#endregion
		// Writes one assignment that copies a grid's SDT variable into the part of the main wizard
		// SDT that corresponds to the grid's SDT.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendGridsBasedOnSDTWizardSDTSave(StringBuilder sb, BaseGridNode baseGridNode, BaseCollection<ReferencedSDT> referenceCollectionSDT)
		{
			// When no referenced SDT matches the grid, nothing is appended.
			ReferencedSDT targetSDT = GetReferenceSDTFromGridNode(baseGridNode, referenceCollectionSDT);

			if (targetSDT != null)
			{
				// ItemPath() is joined directly after the main SDT name without Dot, and the
				// right-hand variable name is resolved on the grid node rather than on this node.
				sb.AppendLine("&" + GetVariableNameFromId(wizardMainSDT) + targetSDT.ItemPath() + "= &" +
					baseGridNode.GetVariableNameFromId(SDTVariableName));
			}
		}
		// Emits one assignment per plain field that WizardMainSDTMatchVariables returns for these
		// fields with true as its first argument.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendPlainVariablesWizardSDTSave(StringBuilder sb, BaseCollection<string> plainFields)
		{
			foreach (var plainField in WizardMainSDTMatchVariables(true, plainFields))
			{
				// The same name is used on both sides, e.g. a field Name gives
				// "&WizardMainSDT.Name  = &Name  " with the generated name in place of
				// WizardMainSDT.
				sb.AppendLine("&" + GetVariableNameFromId(wizardMainSDT) + Dot + plainField + "  = &" + plainField + "  ");
			}
		}
		
		// Pairs each Attributes node that is based on an SDT and has an empty BasedOnSDTLevel with
		// the referenced SDT whose definition is that same SDT.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Dictionary<AttributesNode, ReferencedSDT> GetAttributesSDTWizardRelated(BaseCollection<ReferencedSDT> referencedSDTs)
		{
			Dictionary<AttributesNode,ReferencedSDT> attrWizardMainRelated  = new Dictionary<AttributesNode, ReferencedSDT>();
			// The ".//Attributes" path searches every descendant of this node, not only direct
			// children.
			foreach (AttributesNode attrNode in SelectElements(".//Attributes"))
			{		
				if (attrNode.BasedOnSDT != null && string.IsNullOrEmpty(attrNode.BasedOnSDTLevel))
				{
					// The SDT is resolved in the model of the form designer part; the "as" cast
					// yields null when the object found is not an SDT.
					SDT relatedSDT = attrNode.BasedOnSDT.GetKBObject(((KBObjectPart)FormDesignerPart).Model) as SDT;
					ReferencedSDT sdtSaveTarget = referencedSDTs.Find(sdt => sdt.SDTDefinition == relatedSDT);
					// Attributes nodes with no matching entry in referencedSDTs are left out of
					// the result.
					if (sdtSaveTarget != null)
					{
						attrWizardMainRelated.Add(attrNode, sdtSaveTarget);
					}
				}
			} 
			return attrWizardMainRelated;
		}
		// For each pairing from GetAttributesSDTWizardRelated, writes an assignment that copies
		// the attributes node's SDT variable into the matching path of the main wizard SDT.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendPlanAttributesSDTWizardSDTSave(StringBuilder sb, BaseCollection<ReferencedSDT> plainSDTReferences)
		{
			Dictionary<AttributesNode, ReferencedSDT> attrWizardMainRelated = GetAttributesSDTWizardRelated(plainSDTReferences);
			foreach (AttributesNode attrNode in attrWizardMainRelated.Keys)
			{
				// This follows the grid save line, with the right-hand variable resolved on the
				// attributes node and the path taken from the paired referenced SDT.
				sb.AppendLine("&" + GetVariableNameFromId(wizardMainSDT) + attrWizardMainRelated[attrNode].ItemPath() + "= &" + attrNode.GetVariableNameFromId(SDTVariableName));
			}
		}

	}
}
