/*
 * Wizard designer node that declares, through attributes, the events, subroutines, variables and
 * controls a generated wizard gets, each with a name template containing {InternalName}. This part
 * of the class fills the wizard layout XML with the used control names and supplies default values
 * for the node's properties. It also decides which properties show in the properties grid and
 * validates the node before generation. Finally it yields extra definition commands that depend on
 * the AfterCompletePanelAsNewStep and Collapsible settings. Several methods read the same designer
 * settings (WebPanelDesignerSettings), the same Title and WebFormGenerator values, and the same
 * AfterCompletePanel reference, so a change to one of these shifts defaults, visibility and
 * commands together.
 */
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Constants;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.FileGenerator;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Actions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generation.Wizard;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ActionNodes.BaseNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using SELDAZO.Packages;
using LanviRa.Utils;
using LanviRa.Utils.UIModelServices;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.HtmlOrdering;
using GenFW = Jalnora.Genexus.Common.Objects;
using PropertiesConstants = SELDAZO.Packages.SELDAZOCommonProperties.PropertiesConstants;
using LayoutType_Enum = LanviRa.Utils.Constants.LayoutType_Enum;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each MethodDef, VariableDef and ControlDef pairs a logical name with a generated-name
    // template containing {InternalName}, so the generated names are tied to this node's internal
    // name; visibility values (Public, Protected, Private) are set per entry.
    [NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof (Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
    [MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Next({InternalName})'", true)]
    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Finish({InternalName})'", true)]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Cancel({InternalName})'", true)]
    [MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Previous({InternalName})'", true)]
    [MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardNext", true)]
    [MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "TextBlock_Title_{InternalName}.Click", true)]
    [MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'DoNext({InternalName})'", true)]
    [MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'DoPrevious({InternalName})'", true)]
    [MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'LoadStep({InternalName})'", true)]
    [MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'LoadConditionalStepController({InternalName})'", true)]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_InitializeWizardSDT({InternalName})'", true)]
    [VariableDef("WizardSDT", VariableVisibilityType_Enum.Private, "WizardSDT_{InternalName}", true)]
    [MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_LoadStep({InternalName})'", true)]
    [MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_BeforeComplete({InternalName})'", true)]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Private, "IncreaseStep_{InternalName}", true)]
    [MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "CollapsibleImage_{InternalName}.Click", true)]
    [MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'GoToStep({InternalName})'", true)]
    [MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_AfterComplete({InternalName})'", true)]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Private, "IsFinish_{InternalName}", true)]
    [MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'ToggleCollapsibleSection({InternalName})'", true)]
    [MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_WizardNext'", true)]

    [ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "TableMainWizard_{InternalName}", true)]
    [ControlDef("TitleContainerTable", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "TitleContainerTable_{InternalName}", true)]
    [ControlDef("TitleCell", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "TitleCell_Title_{InternalName}", true)]
    [ControlDef("TitleTextblock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "TextBlock_Title_{InternalName}", true)]
    [ControlDef("Icon", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "Icon_{InternalName}", true)]
    [ControlDef("CollapsibleImageContainer", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "CollapsibleImageContainer_{InternalName}", true)]
    [ControlDef("CollapsibleImage", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}", true)]
    [ControlDef("Description", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "Description_{InternalName}", true)]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "ResponsiveTable_MainAttributes_{InternalName}", true)]
    [ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "SELDAZOWizardStepsUC_{InternalName}", true)]
    [ControlDef("WizardStepComponent", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "StepComponent_{InternalName}", true)]
    [ControlDef("Previous", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "Previous_{InternalName}", true)]
    [ControlDef("Next", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "Next_{InternalName}", true)]
    [ControlDef("Finish", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "Finish_{InternalName}", true)]
    [ControlDef("Cancel", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Private, "Cancel_{InternalName}", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData_{InternalName}", true)]
    [VariableDef("WizardStep", VariableVisibilityType_Enum.Private, "WizardStep_{InternalName}", true)]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Private, "IsValid_{InternalName}", true)]
    [VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Private, "IsWizardStepAvailable_{InternalName}", true)]
    [VariableDef("Steps", VariableVisibilityType_Enum.Private, "Steps_{InternalName}", true)]
    [VariableDef("Step", VariableVisibilityType_Enum.Private, "Step_{InternalName}", true)]
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Private, "Index_{InternalName}", true)]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Private, "StepNumber_{InternalName}", true)]

    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IMethodsGenerator, INodeIsVisibleProperty, IVariablesGenerator, IDynamicMethodsGenerator, ICardComponent
    {
        // Builds the list of layout control names and hands it, together with this node, to
        // WebFormHelper.ReplaceControlNames, which works on the given layout XML node.
        private void ReplaceControlNames(XmlNode wizardLayoutDoc)
        {
            // A fresh list is built on every call, so the helper can change it without affecting
            // later calls.
            List<string> controlNames = this.GetUsedControlNames();

            WebFormHelper.ReplaceControlNames(wizardLayoutDoc, controlNames, this);
        }

        private List<string> GetUsedControlNames()
        {
            // These are the names as matched in the layout, and several differ from the ControlDef
            // logical names above (for example "Attributes" and "SELDAZOWizardSteps" versus
            // "ResponsiveTable_ContainerNode" and "SELDAZOWizardStepsUC"), so changing one list
            // does not update the other.
            string[] usedControlsArray = new[]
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
            return new List<string>(usedControlsArray);
        }

        #region IGetDefaultValue Members

        //Set default values to the properties when they are added to the model editor
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Declared outside the switch because the "AfterCompletePanelTitle" case assigns it
            // inside its condition.
            GenFW.WebPanel wizard;
            switch (propertyName)
            {
                case "ResponsiveLayoutObject":
                    {
                        // The default layout comes from the designer settings reached by casting
                        // this node to FormDesignerPart; the same settings object also supplies
                        // the section classes and the icon image below.
                        value = ((FormDesignerPart)this).GetSettingsProperties<WebPanelDesignerSettings>().ResponsiveLayout;
                        return true;
                    }
                case "SectionClass":
                    {
                        // The default class depends on Title: a non-empty title selects
                        // WizardSectionClass, and an empty or null title selects
                        // WizardSectionClassWithoutTitle.
                        if (!string.IsNullOrEmpty(Title))
                        {
                            value =
                                new ClassType(this.KB,
                                              ((FormDesignerPart)this).GetSettingsProperties<WebPanelDesignerSettings>().WizardSectionClass);
                            return true;
                        }
                        else
                        {
                            value =
                                new ClassType(this.KB,
                                              ((FormDesignerPart)this).GetSettingsProperties<WebPanelDesignerSettings>().WizardSectionClassWithoutTitle);
                            return true;
                        }
                    }
                case "AfterCompletePanelTitle":
                    {
                        // The reference is resolved with the key of the property bag being filled,
                        // not with this.KB; when the result is not a GenFW.WebPanel the title
                        // defaults to null.
                        if ((wizard = this.AfterCompletePanel.Get(properties.GetKey()) as GenFW.WebPanel) != null)
                        {
                            value = wizard.Name;
                            return true;
                        }
                        else
                        {
                            value = null;
                            return true;
                        }
                    }
                case "IconImage":
                    {
                        value =  ((FormDesignerPart)this).GetSettingsProperties<WebPanelDesignerSettings>().IconImage;
                        return true;
                    }
            }

            // Reached only for property names not listed in the switch; the message includes the
            // property name and the KB name.
            throw new WebPanelDesignerException(String.Format(WebPanelResources.Exception_UnexpectedPropertyName, propertyName, this.KBName));
        }
        #endregion

        #region IIsVisibleProperties Members

        //Show or hide properties in properties grid
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // True only when the reference is set and also resolves in this KB; a set reference to
            // a missing object counts as no panel.
            bool hasAfterCompletePanel = this.AfterCompletePanel != null && this.AfterCompletePanel.Get(this.KB) != null;
            switch (propertyName)
            {
                case "AfterCompletePanelTitle":
                    {
                        // The title shows only when there is a panel and it is shown as a new
                        // step, so it depends on the "AfterCompletePanelAsNewStep" property below
                        // being visible and true.
                        return hasAfterCompletePanel && this.AfterCompletePanelAsNewStep;
                    }
                case "AfterCompletePanelAsNewStep":
                    {
                        return hasAfterCompletePanel;
                    }
                case "StartCollapsed":
                    {
                        // Requires the WebPanel generator, a non-empty Title and Collapsible;
                        // because Collapsible itself is visible only with the WebPanel generator
                        // and a title, StartCollapsed appears only after Collapsible can be set.
                        return WebFormGenerator == WebFormGenerators_Enum.WebPanel && !string.IsNullOrEmpty(Title) && Collapsible;
                    }
                case "SectionClass":
                    {
                        // SectionClass is hidden for every generator other than WebPanel.
                        return WebFormGenerator == WebFormGenerators_Enum.WebPanel;
                    }
                case "IconImage":
                    {
                        return WebFormGenerator == WebFormGenerators_Enum.WebPanel && !string.IsNullOrEmpty(Title);
                    }
                case "Collapsible":
                    {
                        return WebFormGenerator == WebFormGenerators_Enum.WebPanel && !string.IsNullOrEmpty(Title);
                    }
            }

            // Same failure as in GetDefaultValue: any property name not listed above is treated as
            // an error.
            throw new WebPanelDesignerException(String.Format(WebPanelResources.Exception_UnexpectedPropertyName, propertyName, this.KBName));
        }
        #endregion
        #region IBridgeValidationData Members
        //Validation function
        protected override bool InternalValidateData(OutputMessages output)
        {
            // A null reference and a reference that does not resolve in the KB produce the same
            // error message.
            KBObjectReference layout = this.ResponsiveLayoutObject;
            if (layout == null)
            {
                output.AddMessage(new OutputError("The \"Layout\" property cannot be empty.", MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }
            else
            {
                var layoutObj = (KBObject)layout.Get(this.KB);
                if (layoutObj == null)
                {
                    output.AddMessage(new OutputError("The \"Layout\" property cannot be empty.", MessageLevel.Error, new FormDesignerPosition(this)));
                    return false;
                }
                else if (layoutObj.GetPropertyValue<bool>(PropertiesConstants.IsLayout))
                {
                    // A layout whose type is not Desktop only raises a warning, so the node can
                    // still pass validation.
                    if (layoutObj.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.Desktop)
                    {
                        output.AddMessage(new OutputError(String.Format("The \"Layout\" property must be Desktop.", layoutObj.Name), MessageLevel.Warning, new FormDesignerPosition(this),
                                                          new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802")));
                    }
                }
                else
                {
                    output.AddMessage(new OutputError(String.Format("The \"Layout\" property must be a Desktop Layout structure.", layoutObj.Name), MessageLevel.Warning, new FormDesignerPosition(this),
                                                      new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802")));
                }
            }

            // A null SDT is reported as having no steps; this error is placed on the "SDT"
            // property of the node.
            if (this.SDT == null)
            {
                output.AddMessage(new OutputError("At least one step is required!", MessageLevel.Error, new FormDesignerPosition(this, "SDT"),
                                                            new UrlPosition("http://wiki.example/servlet/wiki?21514")));
                return false;
            }

            // The navigation object of the current model is cast with "as", so anything other than
            // a WebFormNode reaches HasMainNode as null.
            if (WebFormHelper.HasMainNode(KB.CurrentModel.NavigationObject as WebFormNode))
            {
                return true;
            }
            // Unlike the other messages, this error has no position attached.
            output.AddMessage(new OutputError("In order for the wizard to work properly, you must add it to a 'Main' web structure!",
                                              MessageLevel.Error));

            return false;
        }
        #endregion
        #region  IGetCommands Members

        // Iterator method: the conditions are read only when the result is enumerated, so the
        // commands reflect the property values at that moment, and none are yielded when both
        // settings are false.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            if (this.AfterCompletePanelAsNewStep)
            {
                // Adds a protected user control named "CompletePanel" that starts hidden, used
                // when the after-complete panel is shown as a new step.
                yield return new CreateControlDefAttribute("CompletePanel", ControlType_Enum.UserControl,
                                                           ControlVisibilityType_Enum.Protected, StartHidden: true);
            }
            if (this.Collapsible)
            {
                // A collapsible wizard gets two method definitions: the toggle subroutine and the
                // statement tied to a control click event.
                yield return new CreateMethodDefAttribute(ActionsConstants.ToggleSubroutineAction);
                yield return new CreateMethodDefAttribute(ActionsConstants.StatementToControlClickEventAction);
            }
        }
        #endregion
    }
}
