/*
 * Rewrites a wizard's layout XML so that the placeholder elements of a template take this node's
 * control names, events and generated content. Most methods find a placeholder by its controlName
 * attribute through XPath, then rename it from the Property or Event lookup, replace it with
 * parsed XML, or remove it. UpdateUserControlSDT instead edits the custom-properties XML that is
 * stored as text inside user control elements. A missing required placeholder raises
 * WebPanelDesignerException. Every XPath here starts with "//", so it searches the whole owner
 * document of the node passed in, not only the nodes below it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Jalnora.Architecture.Common.Framework;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Types;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Core.Properties;
using Jalnora.Core.UI.Framework.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.GXplorer.Common.Interfaces;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.DesignerUI.GxMl;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.ProductFeatures;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Enums;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM.SELDAZONodes.Card.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Constants;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebForm;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The keys that the methods below pass to Property and Event, such as "Steps", "StepNumber",
    // "WizardStep", "SELDAZOWizardStepsUC", "Description", "Finish" and "Cancel", match the first
    // arguments declared in these attributes, so renaming an entry here means updating those
    // lookups too.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.External, "IsValid_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.External, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.External, "Step_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.External, "WizardSDT_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.External, "IsFinish_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.External, "Steps_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.External, "StepNumber_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.External, "Index_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.External, "WizardData_{InternalName}", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.External, "WizardStep_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.External, "IncreaseStep_{InternalName}", true)]
    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "'Finish({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "'Previous({InternalName})'", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "GlobalEvents.SELDAZO_WizardNext", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'U_WizardNext'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.External, "'LoadStep({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.External, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.External, "'GoToStep({InternalName})'", true)]
    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "'Next({InternalName})'", true)]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "'Cancel({InternalName})'", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.External, "'ToggleCollapsibleSection({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.External, "'DoPrevious({InternalName})'", true)]
    [MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.External, "'DoNext({InternalName})'", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "CollapsibleImage_{InternalName}.Click", true)]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "TextBlock_Title_{InternalName}.Click", true)]
    // Control Definition
    [ControlDef("Previous", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.External, "Previous_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.External, "Next_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.External, "Cancel_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.External, "Finish_{InternalName}", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.External, "TextBlock_Title_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.External, "TitleCell_Title_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.External, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.External, "TableMainWizard_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.External, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.External, "CollapsibleImage_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.External, "Description_{InternalName}", true)]
    [ControlDef("Icon", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.External, "Icon_{InternalName}", true)]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.External, "SELDAZOWizardStepsUC_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.External, "StepComponent_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.External, "CollapsibleImageContainer_{InternalName}", true)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
{
    // Visits every ucw element and parses its PATTERN_ELEMENT_CUSTOM_PROPERTIES text as an XML
    // document. When its ControlName property is SELDAZOWizardSteps, it renames that control and
    // binds its WizardSteps, SelectedStep and CurrentStep properties to variables. For example, if
    // Property["Steps"] returns Steps_W1, WizardSteps becomes "&Steps_W1".
    private void UpdateUserControlSDT(XmlNode wizardLayoutNode)
    {
        string controlName = null;
        XmlDocument customProperties = null;
        // Because the path is absolute, user controls anywhere in the document are visited, even
        // ones outside wizardLayoutNode.
        foreach (XmlNode userControlNode in wizardLayoutNode.SelectNodes("//ucw"))
        {
            XmlAttribute customPropertyAtt = userControlNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
            if (customPropertyAtt != null)
            {
                customProperties = new XmlDocument();
                controlName = customPropertyAtt.Value;
                // The attribute text must be well-formed XML with a single root, or LoadXml throws
                // an XmlException and stops the whole loop.
                customProperties.LoadXml(controlName);
                // The match is tested before ControlName is overwritten on the next line. After
                // that rename, a later pass over the same layout would no longer recognise this
                // control unless the new name is still SELDAZOWizardSteps.
                if (UserControlHasControlName(customProperties, "SELDAZOWizardSteps"))
                {
                    UpdateUserControlProperty(customProperties, "ControlName", Property["SELDAZOWizardStepsUC"]);
                    UpdateUserControlProperty(customProperties, "WizardSteps", "&" + Property["Steps"]);
                    UpdateUserControlProperty(customProperties, "SelectedStep", "&" + Property["StepNumber"]);
                    UpdateUserControlProperty(customProperties, "CurrentStep", "&" + Property["WizardStep"]);
                }
                // The text is written back for every control that has the attribute, matched or
                // not, so non-matching controls are also reserialized from the parsed document.
                customPropertyAtt.Value = customProperties.OuterXml;
            }
        }
    }

    // Takes the first Property element whose Name text is exactly ControlName and compares the
    // text of its Value child with controlName, using the ordinal, case-sensitive string.Equals.
    // It returns false when there is no such property or it has no Value child.
    private bool UserControlHasControlName(XmlDocument customProperties, string controlName)
    {
        XmlNode namePropertyNode = null;
        namePropertyNode = customProperties.SelectSingleNode("//Property/Name[text()='ControlName']");
        if (namePropertyNode != null)
        {
            if (namePropertyNode.ParentNode.SelectSingleNode("./Value") != null)
            {
                return namePropertyNode.ParentNode.SelectSingleNode("./Value").InnerText.Equals(controlName);
            }
        }
        
        return false;
    }
    
    // Only the first Property whose Name equals the given name is changed. If no such property
    // exists, nothing happens and no error is raised. A null newValue is stored as an empty
    // string.
    private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, string newValue)
    {
        XmlNode propertyNode = null;
        propertyNode = customPropertiesDoc.SelectSingleNode("//Property/Name[text()='" + property + "']");
        if (propertyNode != null)
        {
            propertyNode.ParentNode.SelectSingleNode("./Value").InnerText = newValue ?? "";
        }
    }

    // Finish, Next and Previous are required, because UpdateWizardActionInWebForm throws when one
    // of them is missing. Cancel is optional and is only rewritten when the template contains it.
    private void UpdateWizardStandardActions(XmlNode wizardLayout)
    {
        UpdateWizardActionInWebForm(wizardLayout, "Finish", Property["Finish"], Event["Finish"]);
        UpdateWizardActionInWebForm(wizardLayout, "Next", Property["Next"], Event["Next"]);
        UpdateWizardActionInWebForm(wizardLayout, "Previous", Property["Previous"], Event["Previous"]);
        // This check has to run before Cancel is renamed, since HasCancelAction searches for the
        // literal placeholder name "Cancel".
        if (HasCancelAction(wizardLayout))
        {
            UpdateWizardActionInWebForm(wizardLayout, "Cancel", Property["Cancel"], Event["Cancel"]);
        }
    }
    
    // Loads the web form part of base.ResponsiveLayoutObject that matches the workset's layout
    // type. It passes the node returned by GetWizardLayoutMainNode to the overload below, so the
    // answer reflects the layout as it is currently stored.
    private bool HasCancelAction()
    {
        XmlDocument xmlDoc = base.ResponsiveLayoutObject.GetPartByTypeContained<WebFormPart>(base.Workset.LayoutType).XmlDocument;
        XmlNode wizardLayout = GetWizardLayoutMainNode(xmlDoc);
        return HasCancelAction(wizardLayout);
    }

    private bool HasCancelAction(XmlNode wizardLayout)
    {
        // Matches on controlName "Cancel", so it returns false once the action has been renamed to
        // anything else.
        return wizardLayout.SelectSingleNode("//action[@controlName=\"Cancel\"]") != null;
    }

    // Updating the Wizard Actions with the nodes properties
    private void UpdateWizardActionInWebForm(XmlNode wizardLayout, string wizardAction, string newControlName, string newEvent)
    {
        // The action is found by its placeholder name. Once it has been renamed to a different
        // value, calling this again with the same wizardAction finds nothing and throws, so each
        // action can be rewritten only once per layout.
        XmlNode wizardActionNode = wizardLayout.SelectSingleNode("//action[@controlName=\"" + wizardAction + "\"]");
        if (wizardActionNode == null)
        {
            throw new WebPanelDesignerException(string.Format(Messages.ErrorWizardActionNotPresentInInitializerWebPanel, wizardAction));
        }
        // Both the controlName and onClickEvent attributes are set from this node's lookups. For
        // example, the "Next" action receives Property["Next"] and Event["Next"].
        XmlHelper.SetAttribute(wizardActionNode, "controlName", newControlName);
        XmlHelper.SetAttribute(wizardActionNode, "onClickEvent", newEvent);
    }

    private void UpdateWizardStepComponent(XmlNode wizardLayout)
    {
        string xPath = null;
        string newValue = null;
        xPath = "//textblock[@controlName=\"WizardStepComponent\"]";
        // A null or empty component property removes the placeholder through ReplaceLayoutNode.
        // Any other value must be well-formed XML, because ReplaceLayoutNode parses it.
        newValue = Property["WizardStepComponent"] ?? string.Empty;
        ReplaceLayoutNode(wizardLayout, xPath, newValue, string.Format(Messages.ErrorNodePlaceholderNotFoundInLayout, "WizardStepComponent"));
    }

    private void UpdateAttributes(XmlNode wizardLayout, WebFormPart webFormPart)
    {
        string xPath = null;
        string newContent = null;
        xPath = "//textblock[@controlName=\"Attributes\"]";
        // Without an AttributesNode child the content is empty, so ReplaceLayoutNode removes the
        // Attributes placeholder instead of raising an error.
        if (GetChildByType<AttributesNode>() == null)
        {
            newContent = string.Empty;
            ReplaceLayoutNode(wizardLayout, xPath, newContent, string.Format(Messages.ErrorNodePlaceholderNotFoundInLayout, "WizardStepComponent"));
        }
        else
        {
            // With an AttributesNode child, the XML returned by its CreateLayoutForTable for this
            // web form part is parsed and inserted at the Attributes placeholder.
            newContent = GetChildByType<AttributesNode>().CreateLayoutForTable(webFormPart);
            ReplaceLayoutNode(wizardLayout, xPath, newContent, string.Format(Messages.ErrorNodePlaceholderNotFoundInLayout, "WizardStepComponent"));
        }
    }

    // Replacing layout node using an xpath expression with the passed content
    // If the content to be added is null or empty, then the node is removed from the layout
    // Otherwise, if xPath does not result on finding the node, an exception is thrown
    private void ReplaceLayoutNode(XmlNode wizardLayout, string xPath, string newContent, string errorMessage)
    {
        XmlDocument tempDoc = null;
        XmlNode nodeToReplace = null;
        if (String.IsNullOrEmpty(newContent))
        {
            XmlHelper.RemoveNodes(xPath, wizardLayout);
            return;
        }
        // The existence check applies only when there is content to insert. Removing an absent
        // placeholder through the branch above completes silently.
        if (wizardLayout.SelectNodes(xPath).Count == 0)
        {
            throw new WebPanelDesignerException(errorMessage);
        }
        tempDoc = new XmlDocument();
        // newContent must be a single well-formed element tree, or LoadXml throws an XmlException.
        tempDoc.LoadXml(newContent);
        // ImportNode is needed because a node that belongs to tempDoc cannot be inserted into the
        // layout's document directly. The deep copy brings the whole subtree along.
        nodeToReplace = wizardLayout.OwnerDocument.ImportNode(tempDoc.DocumentElement, deep: true);
        XmlHelper.InsertBefore(xPath, wizardLayout, nodeToReplace);
    }

    private void UpdateMainTable(XmlNode wizardLayout)
    {
        // The lookup uses the template name held in TableMainWizadInLayoutName, and the same key
        // supplies the new name on the rename below.
        XmlNode tableNode = wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
        if (tableNode == null)
        {
            throw new WebPanelDesignerException(string.Format(Messages.ErrorNodePlaceholderNotFoundInLayout, TableMainWizadInLayoutName));
        }
        XmlHelper.SetAttribute(tableNode, "controlName", Property[TableMainWizadInLayoutName]);
    }

    private void UpdateDescription(XmlNode wizardLayout)
    {
        XmlNode descriptionNode = wizardLayout.SelectSingleNode("//textblock[@controlName=\"Description\"]");
        if (descriptionNode == null)
        {
            // The placeholder must exist even when there is no description to show, otherwise an
            // exception is thrown before the empty check.
            throw new WebPanelDesignerException(string.Format(Messages.ErrorWizardActionNotPresentInInitializerWebPanel, "Description"));
        }
        // An empty or null Description removes only the placeholder element itself, leaving its
        // parent in place.
        if (String.IsNullOrEmpty(Description))
        {
            descriptionNode.ParentNode.RemoveChild(descriptionNode);
            return;
        }
        // The caption receives the description text, and the controlName receives this node's
        // Description control name.
        XmlHelper.SetAttribute(descriptionNode, "controlName", Property["Description"]);
        XmlHelper.SetAttribute(descriptionNode, "caption", Description);
    }

    private void ReplaceControlNames(XmlNode wizardLayoutDoc)
    {
        // The list names the placeholders that the other methods in this class handle themselves.
        // It is passed to WebFormHelper.ReplaceControlNames together with the layout and this
        // node.
        List<string> usedControlNames = GetUsedControlNames();
        WebFormHelper.ReplaceControlNames(wizardLayoutDoc, usedControlNames, this);
    }

    private List<string> GetUsedControlNames()
    {
        // A new list is built on each call, with nine entries. "SELDAZOWizardSteps" is the same
        // user control name that UserControlHasControlName tests for, and "Cancel" is listed even
        // when the template has no Cancel action.
        return new List<string>
        {
            TableMainWizadInLayoutName,
            "Description",
            "Attributes",
            "WizardStepComponent",
            "SELDAZOWizardSteps",
            "Previous",
            "Next",
            "Finish",
            "Cancel"
        };
    }
}
}
