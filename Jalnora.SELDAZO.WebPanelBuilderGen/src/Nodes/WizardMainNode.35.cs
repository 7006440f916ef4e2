/*
 * Rewrites a wizard's XML web-form layout so that its placeholder elements point at the names
 * generated for this node. Each Update method searches the layout with XPath for an element whose
 * controlName, or user-control ControlName property, is a fixed placeholder such as "Next" or
 * "Description". It then either changes that element's attributes, swaps the element for imported
 * XML through ReplaceLayoutNode, or removes it. Missing required placeholders raise
 * WebPanelDesignerException. After a placeholder is renamed, a second search for it fails, so each
 * update can run only once on a given layout.
 */
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The logical names declared here, such as Steps, WizardStep and StepNumber for variables and
	// Previous, Next and Finish for controls and events, are the keys passed to GetWebVariable,
	// GetWebComponent and GetWebEvent in the methods below.
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("AuxIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Normal, "Index_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("IsValidWizard", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Normal, "IsValid_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("IsWizardStepAvailable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Normal, "IsWizardStepAvailable_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("IncreaseStep", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Normal, "IncreaseStep_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Normal, "WizardSDT_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardStep", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Normal, "WizardStep_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("StepNumber", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Normal, "StepNumber_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Normal, "WizardData_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Step", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Normal, "Step_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Steps", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Normal, "Steps_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("IsFinish", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Normal, "IsFinish_{InternalName}", true)]


	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Icon", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Macro, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Normal, "Icon_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("TitleCell", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Macro, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Normal, "TitleCell_Title_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("WizardStepComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Macro, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Normal, "StepComponent_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("SELDAZOWizardStepsUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Macro, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Normal, "SELDAZOWizardStepsUC_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("TitleTextblock", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Macro, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Normal, "TextBlock_Title_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("CollapsibleImage", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Macro, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Normal, "CollapsibleImage_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("CollapsibleImageContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Macro, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Normal, "CollapsibleImageContainer_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Cancel", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Macro, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Normal, "Cancel_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Description", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Macro, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Normal, "Description_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Next", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Macro, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Normal, "Next_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Previous", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Macro, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Normal, "Previous_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Finish", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Macro, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Normal, "Finish_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("TableMainWizard", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Normal, "TableMainWizard_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("TitleContainerTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Macro, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Normal, "TitleContainerTable_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ResponsiveTable_ContainerNode", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Table, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Normal, "ResponsiveTable_MainAttributes_{InternalName}", true)]


	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("LoadConditionalStepControler", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EventController, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Normal, "'LoadConditionalStepController({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ToggleSubroutine", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EventController, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Normal, "'ToggleCollapsibleSection({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("GoToStep", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EventController, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Normal, "'GoToStep({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("LoadStep", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EventController, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Normal, "'LoadStep({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("DoNext", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EventController, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Normal, "'DoNext({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("DoPrevious", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EventController, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Normal, "'DoPrevious({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Previous", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Normal, "'Previous({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Next", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Normal, "'Next({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Finish", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Normal, "'Finish({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Cancel", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Normal, "'Cancel({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("CollapsibleImageClick", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Normal, "CollapsibleImage_{InternalName}.Click", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("TitleClick", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Normal, "TextBlock_Title_{InternalName}.Click", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("GlobalWizardNext", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Normal, "GlobalEvents.SELDAZO_WizardNext", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("InitializeWizardSDT", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EventController, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserLoadStep", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EventController, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserBeforeCompleteWizard", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EventController, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("U_GlobalWizardNext", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EventController, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_WizardNext'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserAfterCompleteSub", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.EventController, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'", true)]

	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator
	 , IDynamicMethodsGenerator, INodeIsVisibleProperty, ICardComponent
	{
		// For every ucw element carrying custom properties, parses the attribute value as XML. If
		// its ControlName property reads SELDAZOWizardSteps, it points the properties at this
		// node's generated component and variables, then writes the XML back into the attribute.
		// Because the path starts with "//", the search covers the whole owner document, not only
		// the subtree of wizardLayoutNode.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateUserControlSDT(XmlNode wizardLayoutNode)
		{
		string componentUCLayout=default(string);
		XmlDocument componentUCProperties=default(XmlDocument);

			// Every user control in the document is visited. Properties are rewritten only for the
			// one whose ControlName is SELDAZOWizardSteps.
			foreach(XmlNode ucNode in wizardLayoutNode.SelectNodes("//ucw"))
			{
			XmlAttribute userControlCustomProperties=ucNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];

				// User controls without the custom-properties attribute are left untouched.
				if(userControlCustomProperties!=null)
				{
				componentUCLayout=userControlCustomProperties.Value;
				componentUCProperties=new XmlDocument();
				// LoadXml throws XmlException when the attribute value is not well-formed XML,
				// which stops the whole loop.
				componentUCProperties.LoadXml(componentUCLayout);
					if(UserControlHasControlName(componentUCProperties,"SELDAZOWizardSteps"))
					{
						// ControlName is rewritten after the match test, so a later pass no longer
						// finds this control unless the generated name equals the placeholder.
						UpdateUserControlProperty(componentUCProperties,"ControlName",(string)this.GetWebComponent("SELDAZOWizardStepsUC"));
						// Variable bindings are written with a leading "&". For example, if
						// GetWebVariable("Steps") returned "Steps_W1", the WizardSteps value
						// becomes "&Steps_W1".
						UpdateUserControlProperty(componentUCProperties,"WizardSteps","&"+this.GetWebVariable("Steps"));
						UpdateUserControlProperty(componentUCProperties,"CurrentStep","&"+this.GetWebVariable("WizardStep"));	
						UpdateUserControlProperty(componentUCProperties,"SelectedStep","&"+this.GetWebVariable("StepNumber"));	
					}

					// Every user control that has the attribute gets its properties re-serialized,
					// including ones that did not match and were not changed.
					userControlCustomProperties.Value=componentUCProperties.OuterXml;	
				}
			}
		}

		// Finds the first Property element whose Name text is exactly "ControlName" and compares
		// the text of its Value child with controlName using case-sensitive string equality.
		// Returns false when either the property or its Value is absent.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool UserControlHasControlName(XmlDocument customProperties,string controlName)
		{
		XmlNode controlNameProperty=customProperties.SelectSingleNode("//Property/Name[text()='ControlName']") as XmlNode;


			if(controlNameProperty!=null && controlNameProperty.ParentNode.SelectSingleNode("./Value")!=null)
			{
				return controlNameProperty.ParentNode.SelectSingleNode("./Value").InnerText==controlName;
			}
			return false;
		}

		// Sets the Value text of the first Property whose Name equals property. A property that is
		// not found is ignored silently, and a null newValue is stored as an empty string.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, string newValue)
		{
		var customProperty = customPropertiesDoc.SelectSingleNode("//Property/Name[text()='" + property + "']");
            if (customProperty != null)
			{
                // Assumes the matched Property has a Value child; without one, SelectSingleNode
                // returns null and this line throws NullReferenceException.
                customProperty.ParentNode.SelectSingleNode("./Value").InnerText = newValue ?? "";
			}

		}

		// Previous, Next and Finish are required, and any of them missing throws inside
		// UpdateWizardActionInWebForm. Cancel is optional and is updated only when the layout
		// contains it.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateWizardStandardActions(XmlNode wizardLayout)
		{
			UpdateWizardActionInWebForm(wizardLayout,"Previous",this.GetWebComponent("Previous"),this.GetWebEvent("Previous"));
			UpdateWizardActionInWebForm(wizardLayout,"Next",this.GetWebComponent("Next"),this.GetWebEvent("Next"));
			UpdateWizardActionInWebForm(wizardLayout,"Finish",this.GetWebComponent("Finish"),this.GetWebEvent("Finish"));

			// The check has to run before Cancel is renamed, because HasCancelAction looks for the
			// literal placeholder name.
			if(this.HasCancelAction(wizardLayout))
			{
				UpdateWizardActionInWebForm(wizardLayout,"Cancel",this.GetWebComponent("Cancel"),this.GetWebEvent("Cancel"));
			}
		}

		// Unlike the overload, this variant does not take a layout. It builds one from the
		// responsive layout for this node's container device, takes the wizard's main node, and
		// checks that node for a Cancel action.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HasCancelAction()
		{
		XmlDocument wizardLayout=this.GetLayoutStructure(this.ResponsiveLayoutObject.GetResponsiveLayout(base.GetContainerDevice(this)));
		XmlNode wizardLayoutMainNode=this.GetWizardLayoutMainNode(wizardLayout);
            return this.HasCancelAction(wizardLayoutMainNode);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HasCancelAction(XmlNode wizardLayout)
		{
            // Matches only the placeholder name "Cancel". Once the action's controlName has been
            // replaced with a different generated name, this returns false.
            return wizardLayout.SelectSingleNode("//action[@controlName=\"Cancel\"]") != null;
		}

		// Locates the first action element whose controlName is the placeholder wizardAction, then
		// replaces its controlName and onClickEvent. If the action is missing, it throws with the
		// resource message followed by the action name, for example the message plus "Next".
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateWizardActionInWebForm(XmlNode wizardLayout,string wizardAction,string newControlName,string newEvent)
	    {
			object nodeToModify=wizardLayout.SelectSingleNode("//action[@controlName=\"" + wizardAction + "\"]");

			if(nodeToModify==null)
				throw new WebPanelDesignerException(Resources.Resources.WizardActionAttributeNotFound+wizardAction);

			this.SetAttributeValue(nodeToModify,"controlName",newControlName);
			this.SetAttributeValue(nodeToModify,"onClickEvent",newEvent);
		}

       // Puts the markup from GetReferencedComponents in place of the WizardStepComponent
       // placeholder textblock. Through ReplaceLayoutNode, an empty result removes the placeholder
       // instead of failing, and a non-empty result must be XML with a single root element.
       [MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateWizardStepComponent(XmlNode wizardLayout)
		{
			string xPath=string.Empty;
			string value=string.Empty;

			xPath="//textblock[@controlName=\"WizardStepComponent\"]";
			value=WebTempComponent.GetReferencedComponents(this.GetWebComponent("WizardStepComponent"),string.Empty);
			this.ReplaceLayoutNode(wizardLayout,xPath,value,Resources.Resources.WizardStepComponentAttributeNotFound+"WizardStepComponent");
		}

		// Replaces the Attributes placeholder textblock with the representation produced by the
		// AttributesNode child for webFormPart.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateAttributes(XmlNode wizardLayout,WebFormPart webFormPart)
		{		
			string xPath=string.Empty;
			string newContent=string.Empty;

			xPath="//textblock[@controlName=\"Attributes\"]";
			newContent=string.Empty;

            // When there is no AttributesNode child, newContent stays empty, so ReplaceLayoutNode
            // removes the placeholder rather than throwing.
            if (base.GetChildByType<AttributesNode>() != null)
				newContent=base.GetChildByType<AttributesNode>().GetAttributesRepresentation(webFormPart);

			this.ReplaceLayoutNode(wizardLayout,xPath,newContent,Resources.Resources.WizardStepComponentAttributeNotFound+"WizardStepComponent");
		}

		// Swaps the first node matching xPath for the root element parsed from newContent, or
		// deletes that node when newContent is null or empty. A missing node is an error only when
		// there is content to insert.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReplaceLayoutNode(XmlNode wizardLayout,string xPath,string newContent,string errorMessage)
		{
		XmlDocument layoutDoc=default(XmlDocument);
		XmlNode nodeToRemoveOrInsert=default(XmlNode);
		XmlNode currentNode=default(XmlNode);

			// With nothing to insert, the placeholder is dropped if it exists. An absent
			// placeholder is not treated as an error in this branch.
			if(String.IsNullOrEmpty(newContent))
			{
				//remove empty node
				currentNode=wizardLayout.SelectSingleNode(xPath);
				if(currentNode!=null && currentNode.ParentNode!=null)
					currentNode.ParentNode.RemoveChild(currentNode);
				return;
			}

            // Reached only with non-empty content. A layout lacking the placeholder throws with
            // the caller's errorMessage.
            if (wizardLayout.SelectNodes(xPath).Count == 0)
				throw new WebPanelDesignerException(errorMessage);

			//if the node is present in the layout replace it with the correct information
			layoutDoc=new XmlDocument();
			// newContent must parse as a standalone document, so it needs exactly one root
			// element, or LoadXml throws.
			layoutDoc.LoadXml(newContent);
			// The parsed root belongs to a separate XmlDocument, so it is deep-imported into the
			// layout's own document before it can be inserted there.
			nodeToRemoveOrInsert=wizardLayout.OwnerDocument.ImportNode(layoutDoc.DocumentElement,true);

			currentNode=wizardLayout.SelectSingleNode(xPath);
			// Only the first match is replaced; any further elements matching xPath stay as they
			// are.
			currentNode.ParentNode.ReplaceChild(nodeToRemoveOrInsert,currentNode);
		}

		// Renames the first table whose controlName is "TableMainWizard" to the component
		// generated for TableMainWizadInLayoutName. If no such table exists, it throws with that
		// constant appended to the message.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateMainTable(XmlNode wizardLayout)
		{
		var tableMainNode=wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");

			if(tableMainNode==null)
				throw new WebPanelDesignerException(Resources.Resources.WizardMainTableAttributeNotFound + TableMainWizadInLayoutName);

			this.SetAttributeValue(tableMainNode,"controlName",this.GetWebComponent(TableMainWizadInLayoutName));
		}


		// The Description placeholder must exist even when the node has no description, otherwise
		// this throws. A non-empty Description renames the textblock and sets its caption. A null
		// or empty Description removes the textblock from its parent.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateDescription(XmlNode wizardLayout)
		{
		XmlNode description=default(XmlNode);


			description=(XmlNode)wizardLayout.SelectSingleNode("//textblock[@controlName=\"Description\"]");

			if(description==null)
				throw new WebPanelDesignerException(Resources.Resources.WizardActionAttributeNotFound+"Description");

			if(!String.IsNullOrEmpty(this.Description))
			{
				this.SetAttributeValue(description,"controlName",this.GetWebComponent("Description"));
				this.SetAttributeValue(description,"caption",this.Description);
			}
			else
				description.ParentNode.RemoveChild(description);//remove the description node if the description is empty
		}


		// Passes the placeholder names from GetUsedControlNames, together with this node's
		// InternalName, to WebFormHelper.ReplaceControlNames, which does the work on the layout.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReplaceControlNames(XmlNode wizardLayoutDoc)
		{
		List<string> usedControlNames=GetUsedControlNames();

		    WebFormHelper.ReplaceControlNames(wizardLayoutDoc, usedControlNames, this.InternalName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private List<string> GetUsedControlNames()
		{
            // Returns a new list of nine placeholder names on each call, so a caller can change it
            // without affecting later calls. SELDAZOWizardSteps is the user-control ControlName
            // matched in UpdateUserControlSDT, and the others are the controlName placeholders
            // searched for in the other methods.
            return new List<string>(new[] { TableMainWizadInLayoutName, "Description", "Attributes", "WizardStepComponent", "SELDAZOWizardSteps", "Previous", "Next", "Finish", "Cancel" });
        }
	}
}
