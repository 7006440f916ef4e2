/*
 * Fills in a wizard layout template and answers designer queries about the node's properties. The
 * Update methods each take the wizard layout node and find a placeholder element by its template
 * controlName using XPath. They then rename it and rewire its event, replace it with generated
 * XML, or remove it. A required placeholder that is missing raises WebPanelDesignerException. The
 * parameterless HasCancelAction reads the panel's stored responsive layout on its own, while the
 * other methods work on a layout node passed in. GetDefaultValue and IsVisibleProperty branch on
 * the property name and throw for any name they do not handle.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Responsive;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.ResponsiveLayout;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, VariableDef and MethodDef declares a hidden control, variable or event of
    // the wizard under a key, with a name pattern that contains {InternalName}. ConfirmNo is the
    // only MethodDef whose last flag is false.
    [
        ControlDef(
        "ResponsiveTable_ContainerNode",
        ControlType_Enum.BaseGroup,
        ControlVisibilityType_Enum.Hidden,
        "ResponsiveTable_MainAttributes_{InternalName}",
        true
        ),
        VariableDef(
        "IsValidWizard",
        VariableVisibilityType_Enum.Hidden,
        "IsValid_{InternalName}",
        true
        ),
        VariableDef(
        "Steps",
        VariableVisibilityType_Enum.Hidden,
        "Steps_{InternalName}",
        true
        ),
        VariableDef(
        "WizardData",
        VariableVisibilityType_Enum.Hidden,
        "WizardData_{InternalName}",
        true
        ),
        VariableDef(
        "IsWizardStepAvailable",
        VariableVisibilityType_Enum.Hidden,
        "IsWizardStepAvailable_{InternalName}",
        true
        ),
        VariableDef(
        "Step",
        VariableVisibilityType_Enum.Hidden,
        "Step_{InternalName}",
        true
        ),
        VariableDef(
        "StepNumber",
        VariableVisibilityType_Enum.Hidden,
        "StepNumber_{InternalName}",
        true
        ),
        VariableDef(
        "AuxIndex",
        VariableVisibilityType_Enum.Hidden,
        "Index_{InternalName}",
        true
        ),
        VariableDef(
        "IsFinish",
        VariableVisibilityType_Enum.Hidden,
        "IsFinish_{InternalName}",
        true
        ),
        VariableDef(
        "IncreaseStep",
        VariableVisibilityType_Enum.Hidden,
        "IncreaseStep_{InternalName}",
        true
        ),
        VariableDef(
        "WizardSDT",
        VariableVisibilityType_Enum.Hidden,
        "WizardSDT_{InternalName}",
        true
        ),
        NodeDefinition(
        "WizardMain",
        false,
        "Wizard_main",
        InternalNameVisible = false,
        InternalNameDescription = "Wizard"
        ),
        MethodDef(
        "Previous",
        MethodType_Enum.BaseUserEvent,
        MethodVisibilityType_Enum.Private,
        "'Previous({InternalName})'",
        true
        ),
        MethodDef(
        "DoPrevious",
        MethodType_Enum.BaseUserDefinedMethod,
        MethodVisibilityType_Enum.Private,
        "'DoPrevious({InternalName})'",
        true
        ),
        MethodDef(
        "Next",
        MethodType_Enum.BaseUserEvent,
        MethodVisibilityType_Enum.Private,
        "'Next({InternalName})'",
        true
        ),
        MethodDef(
        "DoNext",
        MethodType_Enum.BaseUserDefinedMethod,
        MethodVisibilityType_Enum.Private,
        "'DoNext({InternalName})'",
        true
        ),
        MethodDef(
        "InitializeWizardSDT",
        MethodType_Enum.BaseUserDefinedMethod,
        MethodVisibilityType_Enum.Public,
        "'U_InitializeWizardSDT({InternalName})'",
        true
        ),
        MethodDef(
        "LoadConditionalStepControler",
        MethodType_Enum.BaseUserDefinedMethod,
        MethodVisibilityType_Enum.Private,
        "'LoadConditionalStepController({InternalName})'",
        true
        ),
        MethodDef(
        "LoadStep",
        MethodType_Enum.BaseUserDefinedMethod,
        MethodVisibilityType_Enum.Private,
        "'LoadStep({InternalName})'",
        true
        ),
        MethodDef(
        "UserLoadStep",
        MethodType_Enum.BaseUserDefinedMethod,
        MethodVisibilityType_Enum.Public,
        "'U_LoadStep({InternalName})'",
        true
        ),
        MethodDef(
        "GoToStep",
        MethodType_Enum.BaseUserDefinedMethod,
        MethodVisibilityType_Enum.Private,
        "'GoToStep({InternalName})'",
        true
        ),
        MethodDef(
        "Finish",
        MethodType_Enum.BaseUserEvent,
        MethodVisibilityType_Enum.Private,
        "'Finish({InternalName})'",
        true
        ),
        MethodDef(
        "FinishSub",
        MethodType_Enum.BaseUserDefinedMethod,
        MethodVisibilityType_Enum.Private,
        "'FinishSub({InternalName})'",
        true
        ),
        MethodDef(
        "UserBeforeCompleteWizard",
        MethodType_Enum.BaseUserDefinedMethod,
        MethodVisibilityType_Enum.Public,
        "'U_BeforeComplete({InternalName})'",
        true
        ),
        MethodDef(
        "UserAfterCompleteSub",
        MethodType_Enum.BaseUserDefinedMethod,
        MethodVisibilityType_Enum.Public,
        "'U_AfterComplete({InternalName})'",
        true
        ),
        MethodDef(
        "GlobalWizardNext",
        MethodType_Enum.BaseUserEvent,
        MethodVisibilityType_Enum.Private,
        "GlobalEvents.K2B_WizardNext",
        true
        ),
        MethodDef(
        "U_GlobalWizardNext",
        MethodType_Enum.BaseUserDefinedMethod,
        MethodVisibilityType_Enum.Public,
        "'U_WizardNext'",
        true
        ),
        MethodDef(
        "Cancel",
        MethodType_Enum.BaseUserEvent,
        MethodVisibilityType_Enum.Private,
        "'Cancel({InternalName})'",
        true
        ),
        MethodDef(
        "ConfirmNo",
        MethodType_Enum.BaseUserDefinedMethod,
        MethodVisibilityType_Enum.Public,
        "'U_ConfirmNo({InternalName})'",
        false
        ),
        ControlDef(
        "TableMainWizard",
        ControlType_Enum.BaseGroup,
        ControlVisibilityType_Enum.Hidden,
        "TableMainWizard_{InternalName}",
        true
        ),
        ControlDef(
        "Description",
        ControlType_Enum.BaseDisplayObject,
        ControlVisibilityType_Enum.Hidden,
        "Description_{InternalName}",
        true
        ),
        ControlDef(
        "WizardStepComponent",
        ControlType_Enum.BaseDisplayObject,
        ControlVisibilityType_Enum.Hidden,
        "StepComponent_{InternalName}",
        true
        ),
        ControlDef(
        "K2BWizardStepsUC",
        ControlType_Enum.BaseDisplayObject,
        ControlVisibilityType_Enum.Hidden,
        "K2BWizardStepsUC_{InternalName}",
        true
        ),
        ControlDef(
        "Previous",
        ControlType_Enum.BaseDisplayObject,
        ControlVisibilityType_Enum.Hidden,
        "Previous_{InternalName}",
        true
        ),
        ControlDef(
        "Next",
        ControlType_Enum.BaseDisplayObject,
        ControlVisibilityType_Enum.Hidden,
        "Next_{InternalName}",
        true
        ),
        ControlDef(
        "Finish",
        ControlType_Enum.BaseDisplayObject,
        ControlVisibilityType_Enum.Hidden,
        "Finish_{InternalName}",
        true
        ),
        ControlDef(
        "Cancel",
        ControlType_Enum.BaseDisplayObject,
        ControlVisibilityType_Enum.Hidden,
        "Cancel_{InternalName}",
        true
        ),
        VariableDef(
        "WizardStep",
        VariableVisibilityType_Enum.Hidden,
        "WizardStep_{InternalName}",
        true
        )
    ]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue,
        IVariablesGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, IMethodsGenerator, ICardComponent
    {
        // This is the template's controlName for the main table. GetUsedControlNames lists it, and
        // UpdateMainTable renames the table from it to the node's TableMainWizard value.
        const string TableMainWizadInLayoutName = "TableMainWizard";

        // Previous, Next and Finish are required, and UpdateWizardActionInWebForm throws if any of
        // them is missing. Cancel is optional and is rewired only when the template contains it.
        // The three required actions are handled first, so a missing Previous stops the method
        // before Next or Finish is changed.
        private void UpdateWizardStandardActions(XmlNode wizardLayout)
        {
            UpdateWizardActionInWebForm(wizardLayout, "Previous", controls_Previous, methods_Previous);
            UpdateWizardActionInWebForm(wizardLayout, "Next", controls_Next, methods_Next);
            UpdateWizardActionInWebForm(wizardLayout, "Finish", controls_Finish, methods_Finish);
            if (HasCancelAction(wizardLayout))
            {
                UpdateWizardActionInWebForm(wizardLayout, "Cancel", controls_Cancel, methods_Cancel);
            }
        }

        // Parses the panel's current responsive layout into a fresh XmlDocument on every call, so
        // repeated calls reparse the layout each time. The text must be well-formed XML, or
        // LoadXml throws XmlException. The wizard section is then taken from
        // GetWizardLayoutMainNode and passed to the node-based overload.
        private bool HasCancelAction()
        {
            XmlDocument layout = new XmlDocument();
            layout.LoadXml((((WebFormNode)Panel).LayoutPart).GetResponsiveLayoutObject().ResponsiveLayout);
            XmlNode wizardLayout=GetWizardLayoutMainNode(layout);
            return HasCancelAction(wizardLayout);
        }

        // Only checks whether a match exists. The leading // makes XPath search the whole document
        // that owns wizardLayout, not just the nodes beneath it.
        private bool HasCancelAction(XmlNode wizardLayout)
        {
            return wizardLayout.SelectSingleNode("//action[@controlName=\"Cancel\"]") != null;
        }

        // Rebinds a single action placeholder. controlName becomes the node's generated control
        // name and onClickEvent becomes the event name. Only the first action whose controlName
        // equals the template key is changed.
        private void UpdateWizardActionInWebForm(XmlNode wizardLayout, string wizardAction, string newControlName, string newEvent)
        {
            // wizardAction is pasted into a double-quoted XPath literal, so it must not contain a
            // double quote.
            XmlNode actionPagingControl = wizardLayout.SelectSingleNode("//action[@controlName=\"" + wizardAction + "\"]");
            if (actionPagingControl == null)
            {
                throw new WebPanelDesignerException(String.Format(Resources.LayoutControlNotFound, wizardAction));
            }

            actionPagingControl.SetAttribute("controlName", newControlName);
            actionPagingControl.SetAttribute("onClickEvent", newEvent);
        }


        // The cast turns WizardStepComponent into a string, and a null value becomes empty. With
        // empty content, ReplaceLayoutNode returns at once and the template textblock is left as
        // it was.
        private void UpdateWizardStepComponent(XmlNode wizardLayout)
        {
            string xPath;
            string newContent;
            xPath = "//textblock[@controlName=\"WizardStepComponent\"]";
            newContent = (string)WizardStepComponent ?? string.Empty;
            ReplaceLayoutNode(wizardLayout, xPath, newContent, String.Format(Resources.LayoutControlNotFound, "WizardStepComponent"));

        }

        // If the node has no AttributesNode child, the content stays empty. The Attributes
        // placeholder is then kept unchanged and is not checked for existence. Otherwise the child
        // generates an HTML table for webFormPart, and that table replaces the placeholder.
        private void UpdateAttributes(XmlNode wizardLayout, WebFormPart webFormPart)
        {
            string xPath;
            string newContent;
            xPath = "//textblock[@controlName=\"Attributes\"]";
            newContent = string.Empty;
            if (this.GetChildByType<AttributesNode>()!=null)
            {
                newContent = this.GetChildByType<AttributesNode>().GenerateHtmlTable(webFormPart);
            }
            ReplaceLayoutNode(wizardLayout, xPath, newContent, String.Format(Resources.LayoutControlNotFound, "WizardStepComponent"));
        }

        // Replaces the first element matched by xPath with newContent, which must be well-formed
        // XML with a single root element. Null, empty or whitespace content is a no-op and skips
        // the missing-placeholder check.
        private void ReplaceLayoutNode(XmlNode wizardLayout, string xPath, string newContent, string errorMessage)
        {
            if (string.IsNullOrWhiteSpace(newContent))
                return;

            XmlDocument doc = new XmlDocument();
            // Parsing comes before the existence check. As a result, malformed content throws
            // XmlException even when the placeholder is also missing.
            doc.LoadXml(newContent);

            // ImportNode makes a deep copy that belongs to the layout's owner document.
            // ReplaceChild rejects a node that was created by a different XmlDocument, so the
            // import is needed.
            XmlNode detailWizardStepControllerNode = (XmlNode)wizardLayout.OwnerDocument.ImportNode(doc.DocumentElement, true);
            if (wizardLayout.SelectNodes(xPath).Count == 0)
            {
                throw new WebPanelDesignerException(errorMessage);
            }
            XmlNode oldNode = wizardLayout.SelectSingleNode(xPath);
            // Only the first match is replaced, even when SelectNodes found more than one.
            oldNode.ParentNode.ReplaceChild(detailWizardStepControllerNode, oldNode);
        }

        // The table is found by the template name in TableMainWizadInLayoutName and renamed to the
        // node's TableMainWizard value. If the table is absent, the method throws.
        private void UpdateMainTable(XmlNode wizardLayout)
        {
            XmlNode mainTableNode = wizardLayout.SelectSingleNode("//table[@controlName=\"" + TableMainWizadInLayoutName + "\"]");
            if (mainTableNode == null)
            {
                throw new WebPanelDesignerException(String.Format(Resources.LayoutControlNotFound, TableMainWizadInLayoutName));
            }
            mainTableNode.SetAttribute("controlName", TableMainWizard);
        }

        // The Description placeholder must exist even when no description is set, or the method
        // throws. A null or empty Description removes the textblock completely. Any other value
        // renames it to controls_Description and sets it as the caption.
        private void UpdateDescription(XmlNode wizardLayout)
        {
            XmlNode descriptionNode = (XmlNode)wizardLayout.SelectSingleNode("//textblock[@controlName=\"Description\"]");

            if (descriptionNode == null)
            {
                throw new WebPanelDesignerException(String.Format(Resources.LayoutControlNotFound, "Description"));
            }

            if (string.IsNullOrEmpty(Description))
            {
                descriptionNode.ParentNode.RemoveChild(descriptionNode);
            }
            else
            {
                descriptionNode.SetAttribute("controlName", controls_Description);
                descriptionNode.SetAttribute("caption", Description);
            }
        }

        // Passes WebFormHelper.ReplaceControlNames the full list of template control names, along
        // with this node.
        private void ReplaceControlNames(XmlNode wizardLayoutDoc)
        {
            List<string> controlNames = GetUsedControlNames();
            WebFormHelper.ReplaceControlNames(wizardLayoutDoc, controlNames, this);
        }

        // Builds a new list on each call, so callers may change it freely. The entries are
        // template controlName values, not the generated names.
        private List<string> GetUsedControlNames()
        {
            return new List<string> {TableMainWizadInLayoutName, "Description", "Attributes", "WizardStepComponent",
                "K2BWizardSteps", "Previous", "Next", "Finish", "Cancel"};
        }

        // Always returns true for the names it handles and sets value for each. An unknown
        // property name throws instead of returning false.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (NameHelper.AreEqual(propertyName, "ResponsiveLayoutObject"))
            {
                // Both ResponsiveLayoutObject and IconImage come straight from the panel's
                // WebPanelDesignerSettings.
                value = ((WebPanelDesignerSettings)((FormDesignerPart)Panel).GetSettingsProperties<WebPanelDesignerSettings>()).ResponsiveLayout;
            }
            else if (NameHelper.AreEqual(propertyName, "AfterCompletePanelTitle"))
            {
                // value stays null when AfterCompletePanel does not resolve through GetObject to a
                // WebPanel. When it does, value is that panel's Description.
                value = null;
                var sdtDesigner = GetObject(AfterCompletePanel, Panel.KBModel) as WebPanel;
                if (sdtDesigner != null)
                    value = sdtDesigner.Description;
            }
            else if (NameHelper.AreEqual(propertyName, "SectionClass"))
            {
                // The chosen class depends on Title. For example, an empty Title gives a ClassType
                // built from PanelDefaultTitle, while Title "Orders" gives one built from
                // PanelDefaultContext.
                if (String.IsNullOrEmpty(Title))
                    value = new ClassType(Panel.KBModel, ((WebPanelDesignerSettings)((FormDesignerPart)Panel).GetSettingsProperties<WebPanelDesignerSettings>()).PanelDefaultTitle);
                else
                    value = new ClassType(Panel.KBModel,
                        ((WebPanelDesignerSettings)((FormDesignerPart)Panel).GetSettingsProperties<WebPanelDesignerSettings>()).PanelDefaultContext);
            }
            else if (NameHelper.AreEqual(propertyName, "IconImage"))
            {
                value = ((WebPanelDesignerSettings)((FormDesignerPart)Panel).GetSettingsProperties<WebPanelDesignerSettings>()).IconImage;
            }
            else
            {
                throw new WebPanelDesignerException(String.Format(Resources.CannotObtainDefaultValue, propertyName, GetType().ToString()));
            }
            return true;
        }

        // Visibility depends on the generator type, on Title, and on whether AfterCompletePanel
        // resolves to an object. Unknown property names throw.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Computed on every call, whatever the property name. So GetObject runs each time
            // AfterCompletePanel is non-null, even for names that do not use the result.
            bool isEmpty = AfterCompletePanel == null ||
                           GetObject(AfterCompletePanel, Panel.KBModel) == null;
            if (NameHelper.AreEqual(propertyName, "IconImage"))
            {
                // IconImage and Collapsible share the same rule: the generator must be Vertical
                // and Title must have non-whitespace text.
                return this.WebFormGeneratorType == WebFormGenerators_Enum.Vertical && !string.IsNullOrWhiteSpace(Title);
            }
            else if (NameHelper.AreEqual(propertyName, "Collapsible"))
            {
                return this.WebFormGeneratorType == WebFormGenerators_Enum.Vertical && !string.IsNullOrWhiteSpace(Title);
            }
            else if (NameHelper.AreEqual(propertyName, "StartCollapsed"))
            {
                // Example: with Vertical, Title "Orders" and Collapsible false, IconImage and
                // Collapsible are shown but StartCollapsed is hidden. Setting Collapsible to true
                // shows StartCollapsed as well.
                return this.WebFormGeneratorType == WebFormGenerators_Enum.Vertical && !string.IsNullOrWhiteSpace(Title) && Collapsible;
            }
            else if (NameHelper.AreEqual(propertyName, "AfterCompletePanelTitle"))
            {
                // The title is shown only when the after-complete panel resolves and
                // AfterCompletePanelAsNewStep is true. AfterCompletePanelAsNewStep itself needs
                // only the resolved panel.
                return !isEmpty && AfterCompletePanelAsNewStep;
            }
            else if (NameHelper.AreEqual(propertyName, "AfterCompletePanelAsNewStep"))
            {
                return !isEmpty;
            }
            else if (NameHelper.AreEqual(propertyName, "SectionClass"))
            {
                // SectionClass depends only on the generator type and ignores Title, unlike
                // IconImage and Collapsible.
                return WebFormGeneratorType == WebFormGenerators_Enum.Vertical;
            }
            else
            {
                throw new WebPanelDesignerException(String.Format(Resources.CannotObtainIsVisibleProperty, propertyName, GetType().ToString()));
            }
        }
    }
}
