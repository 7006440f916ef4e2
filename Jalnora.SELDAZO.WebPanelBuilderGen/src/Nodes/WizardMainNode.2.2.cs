/*
 * Rewrites a wizard's responsive layout XML so that its generic placeholders become this node's
 * own controls and events, and supplies default values for some of the node's properties. The
 * layout placeholders are found by their controlName attribute. The Previous, Next and Finish
 * actions, the main table and the description text block must be present, or a
 * WebPanelDesignerException is thrown. Cancel, the step component and the attributes block are
 * optional: Cancel is rewired only if it exists, and the other two placeholders are removed when
 * they have no content to show. Every helper edits the same layout node in place.
 */
using System;
using System.Collections.Generic;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.WebForm;
using System.Xml;
using Jalnora.Genexus.Common;
using System.Xml.XPath;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The logical names in these attributes, such as "Next", "Finish" and "WizardStepComponent",
    // are the same strings passed to GetControl and GetEvent below. Each generated name template
    // contains {InternalName}.
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Private, "WizardSDT_{InternalName}", true)]
    [MethodDef("Next", MethodType_Enum.Action, MethodVisibilityType_Enum.Private, "'Next({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.Action, MethodVisibilityType_Enum.Private, "'Previous({InternalName})'", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Private, "IncreaseStep_{InternalName}", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DoNext({InternalName})'", true)]
    [MethodDef("FinishSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'FinishSub({InternalName})'", true)]
    [MethodDef("Finish", MethodType_Enum.Action, MethodVisibilityType_Enum.Private, "'Finish({InternalName})'", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Action, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardNext", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardNext'", true)]
    [MethodDef("Cancel", MethodType_Enum.Action, MethodVisibilityType_Enum.Private, "'Cancel({InternalName})'", true)]
    [MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'LoadStep({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Private, "IsFinish_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Private, "Index_{InternalName}", true)]
    [NodeDefinition("WizardMain", false, "Wizard_main", InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "TableMainWizard_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Private, "IsValid_{InternalName}", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Private, "StepNumber_{InternalName}", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Private, "WizardStep_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Private, "Steps_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "Cancel_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "Next_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "Previous_{InternalName}", true)]
    [MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DoPrevious({InternalName})'", true)]
    [MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'GoToStep({InternalName})'", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'", true)]
    [ControlDef("Finish", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "Finish_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "Description_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.Private, "Step_{InternalName}", true)]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "SELDAZOWizardStepsUC_{InternalName}", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Private, "IsWizardStepAvailable_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "StepComponent_{InternalName}", true)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, IMethodsGenerator, ICardComponent
    {
        #region Private Methods

        // Searches the whole document for a Property element whose Name child's text equals the
        // property name, then writes into that element's Value child. If nothing matches, the call
        // does nothing. A null newValue is written as an empty string.
        private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, string newValue)
        {
            XmlNode propertyNode = (XmlNode)customPropertiesDoc.SelectSingleNode("//Property/Name[text()='" + property + "']");
            if (propertyNode != null)
            {
                propertyNode.ParentNode.SelectSingleNode("./Value").InnerText = (newValue ?? string.Empty);
            }
        }

        // Previous, Next and Finish are required, so UpdateWizardActionInWebForm throws if any of
        // them is missing. Cancel is checked first and rewired only when the layout contains it.
        private void UpdateWizardStandardActions(XmlNode wizardLayout)
        {
            UpdateWizardActionInWebForm(wizardLayout, "Previous", (string)this.GetControl("Previous"), (string)this.GetEvent("Previous"));
            UpdateWizardActionInWebForm(wizardLayout, "Next", (string)this.GetControl("Next"), (string)this.GetEvent("Next"));
            UpdateWizardActionInWebForm(wizardLayout, "Finish", (string)this.GetControl("Finish"), (string)this.GetEvent("Finish"));

            if (HasCancelAction(wizardLayout))
            {
                UpdateWizardActionInWebForm(wizardLayout, "Cancel", (string)this.GetControl("Cancel"), (string)this.GetEvent("Cancel"));
            }
        }

        // Loads the layout from the referenced layout object for the current model and then runs
        // the same check as the overload that takes a layout node.
        private bool HasCancelAction() 
        {
            XmlDocument doc = (XmlDocument)this.ResponsiveLayoutObject.Reference.GetLayout(this.Part.Model).Xml;
            XmlNode wizardLayout = GetWizardLayoutMainNode(doc);

            return HasCancelAction(wizardLayout);
        }

        private bool HasCancelAction(XmlNode wizardLayout)
        {
            // A path that starts with "//" searches the whole owner document, not only the nodes
            // under wizardLayout.
            return wizardLayout.SelectSingleNode("//action[@controlName=\"Cancel\"]") != null;
        }

        // Rewires one layout button by overwriting its controlName and onClickEvent attributes.
        // The old controlName is the search key, so after this call the same action can no longer
        // be found by its generic name.
        private void UpdateWizardActionInWebForm(XmlNode wizardLayout, string wizardAction, string newControlName, string newEvent)
        {
            var wizardActionNode = wizardLayout.SelectSingleNode("//action[@controlName=\"" + wizardAction + "\"]");
            if (wizardActionNode == null)
            {
                // The formatted message names the missing action, for example "Finish".
                throw new WebPanelDesignerException(String.Format(Properties.Resources.MissingWizardActionInLayout, wizardAction));
            }
            wizardActionNode.SetValueOnAttribute("controlName", newControlName);
            wizardActionNode.SetValueOnAttribute("onClickEvent", newEvent);
        }

        private void UpdateWizardStepComponent(XmlNode wizardLayout)
        {
            string xpath;
            string content;

            xpath = "//textblock[@controlName=\"WizardStepComponent\"]";
            // When no control is defined, GetControl's null becomes an empty string.
            // ReplaceLayoutNode then removes the placeholder instead of throwing.
            content = (this.GetControl("WizardStepComponent") ?? string.Empty).ToString();
            // The control name becomes a web component element, which replaces the placeholder.
            if (!String.IsNullOrEmpty(content))
            {
                // Only a non-empty control name is wrapped into web component markup, which is the
                // content that replaces the placeholder.
                content = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.WebComponent(content, string.Empty);
            }

            ReplaceLayoutNode(wizardLayout, xpath, content, String.Format(Properties.Resources.MissingWizardStepComponentInLayout, "WizardStepComponent"));
        }

        // Fills the "Attributes" placeholder with the web code of this node's AttributesNode
        // child. If there is no such child, the content stays empty and the placeholder is
        // removed.
        private void UpdateAttributes(XmlNode wizardLayout, WebFormPart webFormPart)
        {
            string xpath = "//textblock[@controlName=\"Attributes\"]";
            string content = string.Empty;
            
            // GetChildByType is called twice: once to test for the child and once to use it.
            if (this.GetChildByType<AttributesNode>() != null)
            {
                content = (string)this.GetChildByType<AttributesNode>().GetDynamicGXComponentViewExitWebCode(webFormPart);
            }

            ReplaceLayoutNode(wizardLayout, xpath, content, String.Format(Properties.Resources.MissingWizardStepComponentInLayout, "WizardStepComponent"));
        }

        // Empty content removes every match and never throws, even if nothing matches. Non-empty
        // content requires at least one match and must parse as well-formed XML.
        private void ReplaceLayoutNode(XmlNode wizardLayout, string xPath, string newContent, string errorMessage)
        {
            if (String.IsNullOrEmpty(newContent))
            {
                XmlHelper.RemoveNodes(XPathExpression.Compile(xPath), wizardLayout);
            }
            else
            {
                // Only the replacement path checks for a match, because removing nodes that are
                // not there is harmless, while a replacement with no target would silently lose
                // the content.
                if (wizardLayout.SelectNodes(xPath).Count == 0)
                {
                    throw new WebPanelDesignerException(errorMessage);
                }

                // The content is parsed into a separate document, and its first child is used as
                // the replacement node.
                XmlDocument modifiedDoc = new XmlDocument();
                modifiedDoc.InnerXml = newContent;
                // ImportNode is needed because a node created by another XmlDocument cannot be
                // inserted into this layout's document. The import is deep, so the node's whole
                // subtree is copied.
                XmlNode importedNode = wizardLayout.OwnerDocument.ImportNode(modifiedDoc.FirstChild, true);
                XmlHelper.ReplaceNodes(XPathExpression.Compile(xPath), importedNode, wizardLayout);
            }
        }

        // The lookup uses the literal "TableMainWizard", while the error message and the new name
        // both use TableMainWizadInLayoutName.
        private void UpdateMainTable(XmlNode wizardLayout)
        {
            XmlNode mainTable = wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
            if (mainTable == null)
            {
                throw new WebPanelDesignerException(String.Format(Properties.Resources.MissingWizardTableInLayout, TableMainWizadInLayoutName));
            }

            // The table's controlName becomes the generated name returned by GetControl for
            // TableMainWizadInLayoutName.
            mainTable.SetValueOnAttribute("controlName", this.GetControl(TableMainWizadInLayoutName));
        }

        // The Description placeholder must exist even when the Description property is empty. This
        // differs from the attributes and step component placeholders, which may be missing in
        // that case.
        private void UpdateDescription(XmlNode wizardLayout)
        {
            XmlNode description = wizardLayout.SelectSingleNode("//textblock[@controlName=\"Description\"]");
            if (description == null)
            {
                throw new WebPanelDesignerException(String.Format(Properties.Resources.MissingWizardActionInLayout, "Description"));
            }

            // With no description text the placeholder is detached from its parent. The method
            // returns at once, so the rename below never runs on a removed node.
            if (String.IsNullOrEmpty(Description))
            {
                description.ParentNode.RemoveChild(description);
                return;
            }
            else
            {
                // Otherwise the text block is renamed to the generated control and its caption is
                // set to the Description text.
                description.SetValueOnAttribute("controlName", this.GetControl("Description"));
                description.SetValueOnAttribute("caption", Description);
            }
        }

        // Only the names listed by GetUsedControlNames, together with FormName, are passed to
        // WebFormHelper.ReplaceControlNames. Any other control names in the layout are outside
        // that list.
        private void ReplaceControlNames(XmlNode wizardLayoutDoc)
        {
            List<string> allowedToBeReplaced = GetUsedControlNames();
            WebFormHelper.ReplaceControlNames(wizardLayoutDoc, allowedToBeReplaced, FormName);
        }

        // Lists the generic layout names this node owns. It includes "SELDAZOWizardSteps", which
        // none of the update methods above rewrite directly.
        private List<string> GetUsedControlNames()
        {
            return new List<string>(new string[] {        
                    TableMainWizadInLayoutName,        
                    "Description"            
                    , "Attributes" 
                    , "WizardStepComponent"
                    , "SELDAZOWizardSteps"
                    , "Previous"
                    , "Next"
                    , "Finish"
                    , "Cancel"
                });
        }
        #endregion

        #region INodeGetDefaultValue Members

        // Returns true for the four handled property names and throws WebPanelDesignerException
        // for any other name. This means a caller cannot use the return value to probe for
        // unsupported properties.
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "SectionClass":
                    // The section class depends on the title. For example, a non-empty Title
                    // yields ObjectDefaultClass, while an empty or null Title yields
                    // ObjectDefaultClassWithoutTitle. Both classes are read from the designer
                    // part's WebPanelDesignerSettings.
                    if (!string.IsNullOrEmpty(this.Title))
                    {
                        value = new ClassType(this.Part.Model, ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>().ObjectDefaultClass);
                        return true;
                    }
                    value = new ClassType(this.Part.Model, ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>().ObjectDefaultClassWithoutTitle);
                    return true;
                case "IconImage":
                    value = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>().ObjectDefaultWizardIcon;
                    return true;
                case "AfterCompletePanelTitle":
                    // The `as` cast gives null both when the reference cannot be resolved to an
                    // object and when it resolves to something other than a WebPanel.
                    WebPanel panel = this.AfterCompletePanel.GetObject(properties.Model) as WebPanel;
                    if (panel != null)
                    {
                        value = panel.Title;
                        return true;
                    }
                    // When there is no panel, null is still reported as a valid default, because
                    // the method returns true rather than false.
                    value = null;
                    return true;
                case "ResponsiveLayoutObject":
                    // The default layout object comes from the same designer settings. Its layout
                    // XML is what HasCancelAction reads through ResponsiveLayoutObject.
                    value = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>().ObjectDefaultWizardLayout;
                    return true;
                default:
                    // The message is formatted with both the property name and this node's Name.
                    throw new WebPanelDesignerException(String.Format(Properties.Resources.ExceptionPropertyNotFound, propertyName, this.Name));
            }
        }

        #endregion
    }
}
