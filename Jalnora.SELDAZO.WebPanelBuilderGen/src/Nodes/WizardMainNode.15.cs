/*
 * Fills in a wizard node's XML layout template so that its placeholder controls, tags and actions
 * carry this node's generated control names and event handlers. The Previous, Next and Finish
 * actions, the main table and the Description tag must be in the template, or a
 * WebPanelDesignerException is thrown. Cancel is rewritten only when the template has it. Tag
 * placeholders are either replaced by generated XML or removed when there is no content. The node
 * also supplies default values for a few properties, mostly read from the designer settings of its
 * FormDesignerPart.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Selection;
using Jalnora.Common.Properties;
using Jalnora.Core;
using Jalnora.Core.UI.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Description;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Declares the controls, variables and methods the node contributes to the generated panel,
    // each with a name template. Most templates embed {InternalName}, so two wizards on one panel
    // get distinct names, but the U_WizardNext and GlobalEvents.SELDAZO_WizardNext method names
    // are fixed.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [ControlDef("Finish", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "Finish_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "StepComponent_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "Cancel_{InternalName}", true)]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "SELDAZOWizardStepsUC_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "Previous_{InternalName}", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.WebTable, ControlVisibilityType_Enum.Internal, "TableMainWizard_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.WebTable, ControlVisibilityType_Enum.Internal, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "Next_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "Description_{InternalName}", true)]

    [VariableDef("StepNumber", VariableVisibilityType_Enum.Internal, "StepNumber_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.Internal, "Step_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Internal, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Internal, "Steps_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Internal, "IsFinish_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Internal, "IsValid_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Internal, "Index_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Internal, "WizardSDT_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Internal, "IncreaseStep_{InternalName}", true)]

    [MethodDef("DoNext", MethodType_Enum.DynamicMethod, MethodVisibilityType_Enum.Internal, "'DoNext({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.DynamicMethod, MethodVisibilityType_Enum.Internal, "'DoPrevious({InternalName})'", true)]
    [MethodDef("GoToStep", MethodType_Enum.DynamicMethod, MethodVisibilityType_Enum.Internal, "'GoToStep({InternalName})'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.DynamicMethod, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.DynamicMethod, MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.DynamicMethod, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("UserLoadStep", MethodType_Enum.DynamicMethod, MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.DynamicMethod, MethodVisibilityType_Enum.Internal, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Static, MethodVisibilityType_Enum.Internal, "GlobalEvents.SELDAZO_WizardNext", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.DynamicMethod, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("LoadStep", MethodType_Enum.DynamicMethod, MethodVisibilityType_Enum.Internal, "'LoadStep({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.Static, MethodVisibilityType_Enum.Internal, "'Previous({InternalName})'", true)]
    [MethodDef("Finish", MethodType_Enum.Static, MethodVisibilityType_Enum.Internal, "'Finish({InternalName})'", true)]
    [MethodDef("Next", MethodType_Enum.Static, MethodVisibilityType_Enum.Internal, "'Next({InternalName})'", true)]
    [MethodDef("Cancel", MethodType_Enum.Static, MethodVisibilityType_Enum.Internal, "'Cancel({InternalName})'", true)]
    [MethodDef("FinishSub", MethodType_Enum.DynamicMethod, MethodVisibilityType_Enum.Internal, "'FinishSub({InternalName})'", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.DynamicMethod, MethodVisibilityType_Enum.Public, "'U_WizardNext'", true)]

    [VariableDef("WizardStep", VariableVisibilityType_Enum.Internal, "WizardStep_{InternalName}", true)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        // Sets the Value sibling of the first Property/Name element anywhere in the document whose
        // text equals property exactly.
        private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, string newValue)
        {
            // The XPath is built by concatenation, so property is placed as is inside the
            // single-quoted literal.
            XmlNode propertyNode = customPropertiesDoc.SelectSingleNode("//Property/Name[text()='" + property + "']");

            // An unknown property name is ignored rather than reported.
            if (propertyNode != null)
            {
                // A null newValue clears the value to an empty string, and InnerXml means newValue
                // is parsed as markup, not as plain text.
                propertyNode.ParentNode.SelectSingleNode("./Value").InnerXml = newValue ?? string.Empty;
            }
        }

        // Points each standard wizard button in the template at this node's generated control name
        // and at the event of the matching generated method.
        private void UpdateWizardStandardActions(XmlNode wizardLayout)
        {
            // Previous, Next and Finish are mandatory, so UpdateWizardActionInWebForm throws if
            // any of them is missing from the template.
            UpdateWizardActionInWebForm(wizardLayout, "Previous", GetGenerationObjectName("Previous"), this.GetMethodName("Previous"));
            UpdateWizardActionInWebForm(wizardLayout, "Next", GetGenerationObjectName("Next"), this.GetMethodName("Next"));
            UpdateWizardActionInWebForm(wizardLayout, "Finish", GetGenerationObjectName("Finish"), this.GetMethodName("Finish"));

            // Cancel is optional in the template, so it is rewritten only when present, and its
            // absence does not throw.
            if (HasCancelAction(wizardLayout))
            {
                UpdateWizardActionInWebForm(wizardLayout, "Cancel", GetGenerationObjectName("Cancel"), this.GetMethodName("Cancel"));
            }
        }

        // Answers the Cancel question without a loaded layout node by loading the layout document
        // of the configured ResponsiveLayoutObject for the part's model.
        private bool HasCancelAction()
        {
            XmlDocument wizardLayoutDoc = ResponsiveLayoutObject.ClassReference.GetObject(Part.Model).GetLayoutDocument();

            XmlNode wizardMainLayout = GetWizardLayoutMainNode(wizardLayoutDoc);

            return HasCancelAction(wizardMainLayout);
        }

        private bool HasCancelAction(XmlNode wizardLayout)
        {
            // An XPath starting with // searches the whole owner document, not only the subtree
            // under wizardLayout.
            return wizardLayout.SelectSingleNode("//action[@controlName=\"Cancel\"]") != null;
        }

        // Renames one action element in place. Once renamed, a second call for the same
        // wizardAction finds no match and throws, unless the generated name equals the placeholder
        // name.
        private void UpdateWizardActionInWebForm(XmlNode wizardLayout, string wizardAction, string newControlName, string newEvent)
        {
            XmlNode nextAction = wizardLayout.SelectSingleNode("//action[@controlName=\"" + wizardAction + "\"]");

            if (nextAction == null)
            {
                // The message is the resource text followed by the missing action's placeholder
                // name, for example the resource plus "Next".
                throw new WebPanelDesignerException(NodeResources.WizardWithoutStandardActions + wizardAction);
            }

            nextAction.SetAttribute("controlName", newControlName);
            nextAction.SetAttribute("onClickEvent", newEvent);
        }

        // Swaps the WizardStepComponent textblock placeholder for the web component control XML
        // built from the generated component name.
        private void UpdateWizardStepComponent(XmlNode wizardLayout)
        {
            string wizardStepsTagControlName;
            string value;

            wizardStepsTagControlName = "//textblock[@controlName=\"WizardStepComponent\"]";
            value = WebFormHelper.GetWebComponentControl(GetGenerationObjectName("WizardStepComponent"), string.Empty);

            // The generated XML is expected to be non-empty here, so ReplaceLayoutNode takes the
            // replace path and throws if the placeholder is absent.
            ReplaceLayoutNode(wizardLayout, wizardStepsTagControlName, value, NodeResources.WizardWithoutStandardTag + "WizardStepComponent");
        }

        // Swaps the Attributes placeholder for the web form markup of the child AttributesNode.
        private void UpdateAttributes(XmlNode wizardLayout, WebFormPart webFormPart)
        {
            string attributesTagControlName = "//textblock[@controlName=\"Attributes\"]";

            string valueTag = string.Empty;

            // With no AttributesNode child, valueTag stays empty, so ReplaceLayoutNode removes the
            // placeholder instead of failing.
            if (GetChildByType<AttributesNode>() != null)
            {
                valueTag = GetChildByType<AttributesNode>().GetWebForm(webFormPart);
            }

            ReplaceLayoutNode(wizardLayout, attributesTagControlName, valueTag, NodeResources.WizardWithoutStandardTag + "Attributes");
        }

        // Shared replace-or-remove step for tag placeholders: empty content removes the node at
        // xPath, and other content replaces it.
        private void ReplaceLayoutNode(XmlNode wizardLayout, string xPath, string newContent, string errorMessage)
        {
            // The removal path does not check that the placeholder exists, so a missing tag with
            // empty content is not an error.
            if (newContent.IsNullOrEmpty())
            {
                XmlHelper.RemoveNode(XmlHelper.GetNodePath(xPath), wizardLayout);
            }
            else
            {
                if (wizardLayout.SelectNodes(xPath).Count == 0)
                {
                    throw new WebPanelDesignerException(errorMessage);
                }

                // newContent must be well-formed XML with a single root element, or setting
                // InnerXml throws an XmlException.
                XmlDocument newContentDocument = new XmlDocument();
                newContentDocument.InnerXml = newContent;

                // ImportNode makes a deep copy owned by the layout's document. A node from
                // newContentDocument cannot be inserted into another document directly.
                XmlNode wizardStepsTagDataNode = wizardLayout.OwnerDocument.ImportNode(newContentDocument.DocumentElement, true);

                XmlHelper.ReplaceNode(XmlHelper.GetNodePath(xPath), wizardStepsTagDataNode, wizardLayout);
            }
        }

        // Gives the TableMainWizard table its generated name. The error message names the table by
        // TableMainWizadInLayoutName, not by the XPath literal.
        private void UpdateMainTable(XmlNode wizardLayout)
        {
            XmlNode mainTable = wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");

            if (mainTable == null)
            {
                throw new WebPanelDesignerException(NodeResources.WizardWithoutStandardControl + TableMainWizadInLayoutName);
            }

            mainTable.SetAttribute("controlName", GetGenerationObjectName(TableMainWizadInLayoutName));
        }

        // Fills in or drops the Description textblock depending on whether the node has a
        // description.
        private void UpdateDescription(XmlNode wizardLayout)
        {
            XmlNode descriptionTag = wizardLayout.SelectSingleNode("//textblock[@controlName=\"Description\"]");

            // The placeholder must exist even when Description is empty, because this check runs
            // before the empty test.
            if (descriptionTag == null)
            {
                throw new WebPanelDesignerException(NodeResources.WizardWithoutStandardActions + "Description");
            }

            if (!Description.IsNullOrEmpty())
            {
                descriptionTag.SetAttribute("controlName", GetGenerationObjectName("Description"));
                descriptionTag.SetAttribute("caption", Description);
            }
            else
            {
                // An empty description removes the textblock from its parent rather than leaving
                // an empty caption in the layout.
                descriptionTag.ParentNode.RemoveChild(descriptionTag);
            }
        }

        // Hands the placeholder names to WebFormHelper together with the node's internal name,
        // which is used when renaming the other controls in the layout.
        private void ReplaceControlNames(XmlNode wizardLayoutDoc)
        {
            List<string> usedControlNames = GetUsedControlNames();
            WebFormHelper.ReplaceControlNames(wizardLayoutDoc, usedControlNames, GetInternalName());
        }

        // Builds a new list on each call, so a caller may change it without affecting later calls.
        // It holds nine placeholder names, mixing table, tag and action placeholders.
        private List<string> GetUsedControlNames()
        {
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
                "Cancel",
            };
        }

        #region INodeGetDefaultValue methods

        // Every case assigns the out value and returns true. Any unknown property name throws
        // instead of returning false, so callers never see false.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ResponsiveLayoutObject":
                    // Each settings lookup casts Part to FormDesignerPart, which throws
                    // InvalidCastException if the part is another type.
                    value = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().WizardResponsiveLayoutObject;
                    break;
                case "AfterCompletePanelTitle":
                    // The as cast yields null when the referenced object is missing or is not a
                    // WebPanel, and the default title is then null.
                    WebPanel afterCompleteBaseWebpanel = AfterCompletePanel.GetObject(properties.GetKBModel()) as WebPanel;
                    value = afterCompleteBaseWebpanel != null ? afterCompleteBaseWebpanel.Description : null;
                    break;
                case "SectionClass":
                    // The section class depends on Title: an empty title picks
                    // WizardSectionClassWithoutTitle, and any other title picks
                    // WizardSectionClass.
                    if (Title.IsNullOrEmpty())
                    {
                        value = new ClassType(Part.Model, ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().WizardSectionClassWithoutTitle);
                    }
                    else
                    {
                        value = new ClassType(Part.Model, ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().WizardSectionClass);
                    }
                    break;
                case "IconImage":
                    value = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().WizardIconImage;
                    break;
                default:
                    // The message is formatted with the requested property name and this node's
                    // key.
                    throw new WebPanelDesignerException(string.Format(NodeResources.PropertyDefautValueNotFound, propertyName, this.GetKey()));
            }

            return true;
        }

        #endregion
    }
}
