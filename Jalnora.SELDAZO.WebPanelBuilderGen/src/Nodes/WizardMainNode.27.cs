/*
 * Rewrites a wizard web-form layout XML in place so that its placeholder controls, actions and
 * user-control settings carry this node's generated control names, variables and events. Each
 * Update method finds its placeholder by a fixed name in a controlName attribute, or in a
 * ControlName property for the steps user control, then renames it, rebinds its event, or swaps it
 * for generated XML through ReplaceLayoutNode. Because a renamed placeholder can no longer be
 * found by its fixed name, each placeholder must be handled once, and any check for it must come
 * before its rename. GetUsedControlNames collects the fixed placeholder names so
 * ReplaceControlNames can pass them with this node's Name to WebFormHelper.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Patterns;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Common.Framework.Attributes;
using Artech.Architecture.Common.Attributes;
using Artech.Common.Helpers.Types;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Properties.Patterns;
using Artech.Architecture.Common.Types;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Genexus.Common.Types;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Helpers.Shell;
using Artech.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using System.Xml;
using Artech.Architecture.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator.Util;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Util;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The first argument of each MethodDef, ControlDef and VariableDef attribute is the key these
    // methods pass to GetTextualValue and GetTextualEvent. For example, "Next" appears as a
    // control key with template "Next_{InternalName}" and as an event key with template
    // "'Next({InternalName})'", and UpdateWizardStandardActions uses both for the Next action.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "CollapsibleImage_{InternalName}.Click", true)]
    [MethodDef("TitleClick", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "TextBlock_Title_{InternalName}.Click", true)]
    [ControlDef("Icon", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PRIVATE, "Icon_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PRIVATE, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PRIVATE, "CollapsibleImage_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.PRIVATE, "IncreaseStep_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PRIVATE, "TitleCell_Title_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PRIVATE, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PRIVATE, "Previous_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PRIVATE, "Finish_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PRIVATE, "StepComponent_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PRIVATE, "Description_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PRIVATE, "Cancel_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PRIVATE, "Next_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.PRIVATE, "WizardSDT_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.PRIVATE, "IsValid_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.TABLE, ControlVisibilityType_Enum.PRIVATE, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.TABLE, ControlVisibilityType_Enum.PRIVATE, "TableMainWizard_{InternalName}", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.PRIVATE, "WizardStep_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.PRIVATE, "StepNumber_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.PRIVATE, "Index_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.PRIVATE, "Step_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.PRIVATE, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.PRIVATE, "IsFinish_{InternalName}", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PRIVATE, "TextBlock_Title_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.PRIVATE, "WizardData_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.PRIVATE, "Steps_{InternalName}", true)]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.CONTROL, ControlVisibilityType_Enum.PRIVATE, "SELDAZOWizardStepsUC_{InternalName}", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PUBLIC, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "GlobalEvents.SELDAZO_WizardNext", true)]
    [MethodDef("LoadStep", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PRIVATE, "'LoadStep({InternalName})'", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PRIVATE, "'ToggleCollapsibleSection({InternalName})'", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PUBLIC, "'U_WizardNext'", true)]
    [MethodDef("GoToStep", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PRIVATE, "'GoToStep({InternalName})'", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PUBLIC, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PRIVATE, "'DoPrevious({InternalName})'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PUBLIC, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("DoNext", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PRIVATE, "'DoNext({InternalName})'", true)]
    [MethodDef("Cancel", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "'Cancel({InternalName})'", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PUBLIC, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("Next", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "'Next({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "'Previous({InternalName})'", true)]
    [MethodDef("Finish", MethodType_Enum.EVENT, MethodVisibilityType_Enum.PRIVATE, "'Finish({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.PRIVATE, "'LoadConditionalStepController({InternalName})'", true)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue,
        IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        // Edits the custom properties of the steps user control. Because the XPath starts with //,
        // it matches every ucw element in the owner document, not just those under
        // wizardLayoutNode. Each tag's PATTERN_ELEMENT_CUSTOM_PROPERTIES attribute holds a
        // separate XML document as text, so it is parsed, edited, and then written back as a
        // string.
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void UpdateUserControlSDT(XmlNode wizardLayoutNode)
        {
            foreach (XmlNode wizardTag in wizardLayoutNode.SelectNodes("//ucw"))
            {
                XmlAttribute customProperties = wizardTag.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                if (customProperties != null)
                {
                    string wizardSdtXml = customProperties.InnerText;

                    XmlDocument customPropertiesDoc = new XmlDocument();
                    // Text that is not well-formed XML makes LoadXml throw an XmlException, which
                    // is not caught here and stops the whole update.
                    customPropertiesDoc.LoadXml(wizardSdtXml);
                    // Only tags whose ControlName property is exactly SELDAZOWizardSteps are
                    // edited. This check must run before ControlName is overwritten on the next
                    // line, or the tag would no longer match.
                    if (UserControlHasControlName(customPropertiesDoc, "SELDAZOWizardSteps"))
                    {
                        UpdateUserControlProperty(customPropertiesDoc, "ControlName", this.GetTextualValue("SELDAZOWizardStepsUC"));
                        // The leading & turns the value into a GeneXus variable reference. For
                        // example, if GetTextualValue("Steps") returns Steps_W1, the property
                        // value becomes &Steps_W1.
                        UpdateUserControlProperty(customPropertiesDoc, "WizardSteps", "&" + this.GetTextualValue("Steps"));
                        UpdateUserControlProperty(customPropertiesDoc, "CurrentStep", "&" + this.GetTextualValue("WizardStep"));
                        UpdateUserControlProperty(customPropertiesDoc, "SelectedStep", "&" + this.GetTextualValue("StepNumber"));
                    }

                    // This is written back even for tags that were not edited, so their attribute
                    // text is replaced by the re-serialised form of the same document.
                    customProperties.Value = customPropertiesDoc.InnerXml;
                }
            }
        }

        // Returns true only when the first Property named ControlName has a Value child whose text
        // equals controlName, using an ordinal, case-sensitive comparison. A missing property, a
        // missing Value child, or a null controlName all give false; the ?. and == true together
        // turn the null cases into false.
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private bool UserControlHasControlName(XmlDocument customProperties, string controlName)
        {
            var ccNameNode = customProperties.SelectSingleNode("//Property/Name[text()='ControlName']");
            return ccNameNode?.ParentNode.SelectSingleNode("./Value") != null && controlName?.Equals(ccNameNode.ParentNode.SelectSingleNode("./Value").InnerText) == true;
        }

        // Sets the Value text of the first Property whose Name equals property. When no such
        // property exists, the call does nothing. A null newValue is written as an empty string.
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, string newValue)
        {
            XmlNode controlNameProperty = customPropertiesDoc.SelectSingleNode("//Property/Name[text()='" + property + "']");
            if (controlNameProperty != null)
            {
                controlNameProperty.ParentNode.SelectSingleNode("./Value").InnerText = (newValue == null ? "" : newValue);
            }
        }

        // Previous, Next and Finish must exist in the layout, because UpdateWizardActionInWebForm
        // throws when it cannot find one. Cancel is optional and is only rebound when present.
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void UpdateWizardStandardActions(XmlNode wizardLayout)
        {
            this.UpdateWizardActionInWebForm(wizardLayout, "Previous", this.GetTextualValue("Previous"), this.GetTextualEvent("Previous"));
            this.UpdateWizardActionInWebForm(wizardLayout, "Next", this.GetTextualValue("Next"), this.GetTextualEvent("Next"));
            this.UpdateWizardActionInWebForm(wizardLayout, "Finish", this.GetTextualValue("Finish"), this.GetTextualEvent("Finish"));
            // The Cancel check looks for the fixed name Cancel, so it has to happen before that
            // action is renamed.
            if (HasCancelAction(wizardLayout))
            {
                this.UpdateWizardActionInWebForm(wizardLayout, "Cancel", this.GetTextualValue("Cancel"), this.GetTextualEvent("Cancel"));
            }
        }

        // Answers the Cancel question without a layout at hand. It reads the web form XML for the
        // currently selected web theme and locates the wizard layout in that freshly read copy,
        // not in a layout that is being edited.
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private bool HasCancelAction()
        {
            XmlDocument source = this.ResponsiveLayoutObject.WebFormPart.GetXml(this.GetSelectedWebTheme());
            XmlNode wizardLayout = GetWizardLayoutMainNode(source);
            return HasCancelAction(wizardLayout);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private bool HasCancelAction(XmlNode wizardLayout)
        {
            // The // prefix searches the whole owner document, so a Cancel action outside the
            // wizard layout also counts.
            return wizardLayout.SelectSingleNode("//action[@controlName=\"Cancel\"]") != null;
        }

        // Rebinds the first action whose controlName equals the fixed wizardAction name. Both
        // controlName and onClickEvent are overwritten with this node's values, so any existing
        // event binding on the placeholder is replaced.
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void UpdateWizardActionInWebForm(XmlNode wizardLayout, string wizardAction, string newControlName, string newEvent)
        {
            XmlElement wizardActionObject = wizardLayout.SelectSingleNode($"//action[@controlName=\"{wizardAction}\"]") as XmlElement;

            if (wizardActionObject == null)
            {
                // The error message names the fixed placeholder that is missing, such as Finish,
                // not the generated name.
                throw new WebPanelDesignerException(String.Format(Jalnora.Common.Properties.Resources.MissingLayoutControl, wizardAction));
            }

            wizardActionObject.SetAttribute("controlName", newControlName);
            wizardActionObject.SetAttribute("onClickEvent", newEvent);
        }

        // Concatenating string.Empty turns a null template into "". ReplaceLayoutNode then removes
        // the WizardStepComponent placeholder instead of trying to parse it.
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void UpdateWizardStepComponent(XmlNode wizardLayout)
        {
            string xpathStepsControl = "//textblock[@controlName=\"WizardStepComponent\"]";
            string template = this.GetTextualValue("WizardStepComponent") + string.Empty;
            this.ReplaceLayoutNode(wizardLayout, xpathStepsControl, template, String.Format(Jalnora.Common.Properties.Resources.MissingLayoutControl, "WizardStepComponent"));
        }

        // Fills the Attributes placeholder with the grids markup from the AttributesNode child.
        // Without that child the content is empty, and the placeholder is removed from the layout.
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void UpdateAttributes(XmlNode wizardLayout, WebFormPart webFormPart)
        {
            string xpathAttrs = "//textblock[@controlName=\"Attributes\"]";
            String mainAttributes;

            if (this.GetChildByType<AttributesNode>() != null)
            {
                mainAttributes = this.GetChildByType<AttributesNode>().GetGridsCode(webFormPart);
            }
            else
            {
                mainAttributes = string.Empty;
            }

            this.ReplaceLayoutNode(wizardLayout, xpathAttrs, mainAttributes, String.Format(Jalnora.Common.Properties.Resources.MissingLayoutControl, "Attributes"));
        }

        // Non-empty newContent must be one well-formed XML element, because it is parsed as a
        // whole document and only its root element is used. Only the first node matching xPath is
        // replaced or removed.
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void ReplaceLayoutNode(XmlNode wizardLayout, string xPath, string newContent, string errorMessage)
        {
            if (!string.IsNullOrEmpty(newContent))
            {
                // The existence check happens before parsing. A missing placeholder therefore
                // reports errorMessage even when newContent itself would also fail to parse.
                if (wizardLayout.SelectNodes(xPath).Count == 0)
                {
                    throw new WebPanelDesignerException(errorMessage);
                }

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(newContent);
                // The parsed element belongs to a separate XmlDocument, so it must be
                // deep-imported into the layout's owner document first. ReplaceChild throws when
                // given a node from another document.
                XmlNode importedElement = wizardLayout.OwnerDocument.ImportNode(doc.DocumentElement, true);
                XmlNode objWhereToInsert = wizardLayout.SelectSingleNode($"{xPath}");
                objWhereToInsert.ParentNode.ReplaceChild(importedElement, objWhereToInsert);
            }
            else
            {
                XmlNode source = wizardLayout.SelectSingleNode(xPath);
                source.ParentNode.RemoveChild(source);
            }
        }

        // Renames the wizard's main table placeholder. The XPath searches for the literal name
        // TableMainWizard, while the error text and the new name both come from the
        // TableMainWizadInLayoutName member.
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        void UpdateMainTable(XmlNode wizardLayout)
        {
            XmlElement webPanelBodyObject = wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]") as XmlElement;
            if (webPanelBodyObject == null)
            {
                throw new WebPanelDesignerException(String.Format(Jalnora.Common.Properties.Resources.MissingLayoutControl, TableMainWizadInLayoutName));
            }
            webPanelBodyObject.SetAttribute("controlName", this.GetTextualValue(TableMainWizadInLayoutName));

        }

        // The Description placeholder must exist even when no description is set. If the
        // Description text is null or empty, the placeholder is removed; otherwise it is renamed
        // and its caption is set to that text.
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void UpdateDescription(XmlNode wizardLayout)
        {
            XmlElement descriptionLine = wizardLayout.SelectSingleNode("//textblock[@controlName=\"Description\"]") as XmlElement;
            
            if (descriptionLine == null)
            {
                throw new WebPanelDesignerException(String.Format(Jalnora.Common.Properties.Resources.MissingLayoutControl, "Description"));
            }

            if (String.IsNullOrEmpty(Description))
            {
                descriptionLine.ParentNode.RemoveChild(descriptionLine);
            }
            else
            {
                descriptionLine.SetAttribute("controlName", this.GetTextualValue("Description"));
                descriptionLine.SetAttribute("caption", Description);
            }
        }

        // Passes the fixed placeholder names and this node's Name to
        // WebFormHelper.ReplaceControlNames, which acts on the same layout.
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void ReplaceControlNames(XmlNode wizardLayoutDoc)
        {
            List<string> usedContolNames = GetUsedControlNames();
            WebFormHelper.ReplaceControlNames(wizardLayoutDoc, usedContolNames, this.Name);
        }

        // Builds a new list on every call, so a caller can change it without affecting other
        // calls. All entries except SELDAZOWizardSteps are names the methods above search for in
        // controlName attributes. SELDAZOWizardSteps is the ControlName property value checked in
        // UpdateUserControlSDT.
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private List<string> GetUsedControlNames()
        {
            List<string> usedContolNames = new List<string> {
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
            return usedContolNames;
        }
    }
}
