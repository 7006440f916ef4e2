/*
 * Rewrites a wizard's responsive-layout XML so that its placeholder controls match this node's
 * settings, and supplies default values for some of the node's properties. Each Update method
 * takes the same wizardLayout node and edits it in place. The Previous, Next, Finish and optional
 * Cancel actions are renamed and pointed at new click events. Placeholder textblocks are replaced
 * with the step component and rendered attributes, or removed. The main table and description are
 * renamed or removed. Every XPath here starts with "//", so the search runs over the whole owner
 * document, not only the nodes below wizardLayout.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Properties.UI;
using Artech.Core;
using Artech.Core.Helpers;
using Artech.Core.Settings;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.GXplorer.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands.Handlers;
using Jalnora.SELDAZO.ObjectDesigner.Controls;
using Jalnora.SELDAZO.ObjectDesigner.FormDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ExtendedAttributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Templates;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, VariableDef and MethodDef attribute pairs a logical name with a name
    // template containing {InternalName}. Logical names used with GetProperty in this file, such
    // as "Previous", "Next", "Finish", "Cancel", "Description" and "WizardStepComponent", are
    // among the names declared here.
    [ControlDef("Finish", ControlType_Enum.Button, ControlVisibilityType_Enum.FinalLayout, "Finish_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.Button, ControlVisibilityType_Enum.FinalLayout, "StepComponent_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.Button, ControlVisibilityType_Enum.FinalLayout, "Cancel_{InternalName}", true)]
    [ControlDef("K2BWizardStepsUC", ControlType_Enum.Button, ControlVisibilityType_Enum.FinalLayout, "K2BWizardStepsUC_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.Button, ControlVisibilityType_Enum.FinalLayout, "Previous_{InternalName}", true)]
    [ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.FinalLayout, "TableMainWizard_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.FinalLayout, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.Button, ControlVisibilityType_Enum.FinalLayout, "Next_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.Button, ControlVisibilityType_Enum.FinalLayout, "Description_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.FinalLayout, "StepNumber_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.FinalLayout, "Step_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.FinalLayout, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.FinalLayout, "WizardData_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.FinalLayout, "Steps_{InternalName}", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.FinalLayout, "IsFinish_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.FinalLayout, "IsValid_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.FinalLayout, "Index_{InternalName}", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.FinalLayout, "WizardSDT_{InternalName}", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.FinalLayout, "IncreaseStep_{InternalName}", true)]
    [MethodDef("DoNext", MethodType_Enum.UserEventsSubroutine, MethodVisibilityType_Enum.FinalLayout, "'DoNext({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.UserEventsSubroutine, MethodVisibilityType_Enum.FinalLayout, "'DoPrevious({InternalName})'", true)]
    [MethodDef("GoToStep", MethodType_Enum.UserEventsSubroutine, MethodVisibilityType_Enum.FinalLayout, "'GoToStep({InternalName})'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.UserEventsSubroutine, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.UserEventsSubroutine, MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.FinalLayout, "GlobalEvents.K2B_WizardNext", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.UserEventsSubroutine, MethodVisibilityType_Enum.Public, "'U_WizardNext'", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.FinalLayout, "WizardStep_{InternalName}", true)]
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.UserEventsSubroutine, MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.UserEventsSubroutine, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.UserEventsSubroutine, MethodVisibilityType_Enum.FinalLayout, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.UserEventsSubroutine, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'", true)]
    [MethodDef("LoadStep", MethodType_Enum.UserEventsSubroutine, MethodVisibilityType_Enum.FinalLayout, "'LoadStep({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.FinalLayout, "'Previous({InternalName})'", true)]
    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.FinalLayout, "'Finish({InternalName})'", true)]
    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.FinalLayout, "'Next({InternalName})'", true)]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.FinalLayout, "'Cancel({InternalName})'", true)]
    [MethodDef("FinishSub", MethodType_Enum.UserEventsSubroutine, MethodVisibilityType_Enum.FinalLayout, "'FinishSub({InternalName})'", true)]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
    {
        // Finds the first Property element whose Name child text equals property, then writes
        // newValue into that element's Value child. A null newValue is written as an empty string.
        // When no Property matches, the document is left unchanged.
        private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, string newValue)
        {
            XmlNode valueNode = customPropertiesDoc.SelectSingleNode($"//Property/Name[text()='{property}']");

            if (valueNode != null)
            {
                valueNode.ParentNode.SelectSingleNode("./Value").InnerText = newValue ?? String.Empty;
            }
        }

        // The new control name comes from this node's own property. The click event comes from the
        // NodeProperty of the matching child node, for example WizardNextNode for "Next".
        // Previous, Next and Finish are required, because UpdateWizardActionInWebForm throws when
        // an action is missing. Cancel is updated only when the layout contains one, so a wizard
        // layout without Cancel does not fail.
        private void UpdateWizardStandardActions(XmlNode wizardLayout)
        {
            UpdateWizardActionInWebForm(wizardLayout, "Previous", (string)GetProperty("Previous"),
                (string)GetNodeProperty<WizardPreviousNode>("Previous", PropertyExtensions.NodeProperty));

            UpdateWizardActionInWebForm(wizardLayout, "Next", (string)GetProperty("Next"),
                (string)GetNodeProperty<WizardNextNode>("Next", PropertyExtensions.NodeProperty));

            UpdateWizardActionInWebForm(wizardLayout, "Finish", (string)GetProperty("Finish"),
                (string)GetNodeProperty<WizardFinishNode>("Finish", PropertyExtensions.NodeProperty));

            if (this.HasCancelAction(wizardLayout))
            {
                UpdateWizardActionInWebForm(wizardLayout, "Cancel", (string)GetProperty("Cancel"),
                    (string)GetNodeProperty<WizardCancelNode>("Cancel", PropertyExtensions.NodeProperty));
            }
        }

        // Parses the web panel's stored ResponsiveLayoutObject string into a new XmlDocument and
        // checks that copy. Edits made to some other in-memory layout are not seen here.
        // Part.Object must be a WebPanel, or the cast throws.
        private bool HasCancelAction()
        {
            XmlDocument responsiveLayout = KBObject.FromXmlString<XmlDocument>(((WebPanel)base.Part.Object).ResponsiveLayoutObject);
            XmlNode wizardLayout = GetWizardLayoutMainNode(responsiveLayout);

            return HasCancelAction(wizardLayout);
        }

        // Matches only an action whose controlName is still exactly "Cancel". Once
        // UpdateWizardActionInWebForm has renamed it, this returns false, so the check has to run
        // before the rename, as it does in UpdateWizardStandardActions.
        private bool HasCancelAction(XmlNode wizardLayout)
        {
            return wizardLayout.SelectSingleNode("//action[@controlName=\"Cancel\"]") != null;
        }

        // Looks the action up by its current controlName, so a second call with the same
        // wizardAction after a rename finds nothing and throws. The matched element must carry
        // both controlName and onClickEvent attributes, since GetNamedItem returns null for a
        // missing one.
        private void UpdateWizardActionInWebForm(XmlNode wizardLayout, string wizardAction, string newControlName, string newEvent)
        {
            var changeWizardAction = wizardLayout.SelectSingleNode($"//action[@controlName=\"{wizardAction}\"]");

            if (changeWizardAction == null)
            {
                throw new WebPanelDesignerException(KB.Core.Resources.CanNotFindThe + wizardAction + KB.WA.Core.Resources.ControlActionInTheWebForm);
            }

            changeWizardAction.Attributes.GetNamedItem("controlName").Value = newControlName;
            changeWizardAction.Attributes.GetNamedItem("onClickEvent").Value = newEvent;
        }

        // WizardStepComponent defaults to an empty string. Empty content makes ReplaceLayoutNode
        // remove the placeholder instead of replacing it.
        private void UpdateWizardStepComponent(XmlNode wizardLayout)
        {
            string xPath = null;
            string newComponent = null;

            newComponent = (string)GetProperty("WizardStepComponent", String.Empty);
            xPath = "//textblock[@controlName=\"WizardStepComponent\"]";

            ReplaceLayoutNode(wizardLayout, xPath, newComponent, KB.Core.Resources.WizardErrorCanNotFindWizardStep);
        }

        // With no AttributesNode child, newAttributes stays empty and the "Attributes" placeholder
        // is removed from the layout. Otherwise the child renders its attributes for webFormPart,
        // and that XML replaces the placeholder.
        private void UpdateAttributes(XmlNode wizardLayout, WebFormPart webFormPart)
        {
            String newAttributes = null;
            String xPath = null;

            newAttributes = String.Empty;
            if (this.GetChildByType<AttributesNode>() != null)
            {
                newAttributes = this.GetChildByType<AttributesNode>().RenderAttributes(webFormPart);
            }
            xPath = "//textblock[@controlName=\"Attributes\"]";

            ReplaceLayoutNode(wizardLayout, xPath, newAttributes, KB.Core.Resources.WizardErrorCanNotFindWizardStep);
        }

        // A blank xPath does nothing, not even the missing-node check. Otherwise the first
        // matching node must exist, or errorMessage is thrown. newContent must be well-formed XML
        // with a single root element, or LoadXml throws XmlException. Blank content removes the
        // matched node instead.
        private void ReplaceLayoutNode(XmlNode wizardLayout, string xPath, string newContent, string errorMessage)
        {
            if (!String.IsNullOrWhiteSpace(xPath))
            {
                XmlNode toReplace = wizardLayout.SelectSingleNode(xPath);

                if (toReplace == null)
                {
                    throw new WebPanelDesignerException(errorMessage);
                }

                if (!String.IsNullOrWhiteSpace(newContent))
                {
                    XmlDocument newDoc = new XmlDocument();
                    newDoc.LoadXml(newContent);

                    // The parsed element belongs to newDoc. It has to be imported into the
                    // layout's owner document before ReplaceChild can insert it, or ReplaceChild
                    // rejects it with an ArgumentException. The deep import also copies its
                    // children.
                    XmlNode importedNode = wizardLayout.OwnerDocument.ImportNode(newDoc.DocumentElement, true);

                    toReplace.ParentNode.ReplaceChild(importedNode, toReplace);
                }
                else
                {
                    toReplace.ParentNode.RemoveChild(toReplace);
                }
            }
        }

        // Renames the "TableMainWizard" table to the value of this node's
        // TableMainWizadInLayoutName property. If the layout has no such table, a
        // WebPanelDesignerException is thrown.
        private void UpdateMainTable(XmlNode wizardLayout)
        {
            var wizardTable = wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");

            if (wizardTable == null)
            {
                throw new WebPanelDesignerException(KB.Core.Resources.CanNotFindThe + TableMainWizadInLayoutName + KB.WA.Core.Resources.ControlInTheWebForm);
            }

            wizardTable.Attributes.GetNamedItem("controlName").Value = (string)GetProperty(TableMainWizadInLayoutName);
        }

        // The Description textblock must exist even when there is no description, or an exception
        // is thrown. A null, empty or whitespace-only Description removes the textblock. Any other
        // value renames it and sets its caption to the text.
        private void UpdateDescription(XmlNode wizardLayout)
        {
            XmlNode descriptionTextBlock = null;

            descriptionTextBlock = (XmlNode)wizardLayout.SelectSingleNode("//textblock[@controlName=\"Description\"]");
            if (descriptionTextBlock == null)
            {
                throw new WebPanelDesignerException(KB.Core.Resources.CanNotFindThe + "Description" + KB.WA.Core.Resources.ControlInTheWebForm);
            }

            if (!String.IsNullOrWhiteSpace(this.Description))
            {
                descriptionTextBlock.Attributes.GetNamedItem("controlName").Value = (string)GetProperty("Description");
                descriptionTextBlock.Attributes.GetNamedItem("caption").Value = this.Description;
            }
            else
            {
                descriptionTextBlock.ParentNode.RemoveChild(descriptionTextBlock);
            }
        }

        // Hands the reserved names from GetUsedControlNames, together with the part cast to
        // UDMTableFormPart, to WebFormHelper.ReplaceControlNames. The cast yields null when the
        // part is of another type.
        private void ReplaceControlNames(XmlNode wizardLayoutDoc)
        {
            List<string> usedNames = GetUsedControlNames();

            WebFormHelper.ReplaceControlNames(wizardLayoutDoc, usedNames, Part as UDMTableFormPart);
        }

        // Builds a new list on every call, so a caller can change it without affecting later
        // calls. These are the placeholder names that the Update methods look up in the layout.
        private List<string> GetUsedControlNames()
        {
            var usedNames = new List<string>() { TableMainWizadInLayoutName, "Description", "Attributes", "WizardStepComponent", "K2BWizardSteps", "Previous", "Next", "Finish", "Cancel" };

            return usedNames;
        }

        // Returns true for every property name it handles. Any other name throws a
        // WebPanelDesignerException rather than returning false, so callers must ask only for the
        // names listed in the switch. Except for AfterCompletePanelTitle, each value comes from
        // the WebPanelDesignerSettings of the part, which must be a FormDesignerPart.
        public bool GetDefaultValue(String propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "SectionClass":
                    // A Title that is null, empty or whitespace selects the section class meant
                    // for wizards without a title. Any other title selects the regular wizard
                    // section class.
                    if (String.IsNullOrWhiteSpace(this.Title))
                    {
                        value = new ClassType(this.Part.Model, ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>().WizardSectionClassWithoutTitle);
                        return true;
                    }
                    value = new ClassType(this.Part.Model, ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>().WizardSectionClass);
                    return true;

                case "ResponsiveLayoutObject":
                    value = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>().WizardLayout;
                    return true;
                case "AfterCompletePanelTitle":
                    // The owner is resolved from the property bag, not from this node's part. When
                    // it is null or not a web panel, the default is null, and true is still
                    // returned.
                    Jalnora.Genexus.Common.Objects.WebPanel owner = (AfterCompletePanel.GetOwnerPart(properties) as Genexus.Common.Objects.WebPanel);
                    if (owner != null)
                    {
                        value = owner.AfterCompletePanelTitle;
                    }
                    else
                    {
                        value = null;
                    }
                    return true;
                case "IconImage":
                    value = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>().WizardIconImageControl;
                    return true;
                default:
                    throw new WebPanelDesignerException(KB.Core.Resources.WizardErrorPropertyNotFound + propertyName + "' " + this.ToString());
            }
        }
    }
}
