/*
 * Builds a wizard section of a designed web panel from a layout web panel and generates the code
 * that runs it. GetAbstractWebForm takes the layout's TableMainWizard table and renames its
 * controls for this node. It binds the steps user control to the Steps, WizardStep and StepNumber
 * variables, and fills in the description, attributes, step component and buttons. At run time the
 * generated code keeps the current step number in WizardStep, the step list in Steps and the
 * gathered data in WizardSDT, which is handed to each step component as JSON. Navigation code sets
 * WizardStep and then emits LoadStep, either directly or through the conditional step controller.
 * Events written in the layout's own code become dynamic methods, with their control, variable and
 * method names mapped to this node's.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.BasicLayout;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using CodeFragment = Jalnora.SELDAZO.ObjectDesigner.Generator.CodeFragment;
using ControlMatchEvaluator = Jalnora.SELDAZO.ObjectDesigner.Generator.ControlMatchEvaluator;
using GlobalEventsHelper = Artech.Architecture.Common.Objects.GlobalEventsHelper;
using Messages = LanviRa.Resources.Messages;
using MethodCode = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodCode;
using MethodType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum;
using MethodVisibilityType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum;
using OutputError = Artech.Common.Diagnostics.OutputError;
using Strings = LanviRa.Utils.Helpers.Strings;
using LayoutType_Enum = SELDAZO.Packages.SELDAZOCommonProperties.LayoutType_Enum;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// This node inherits from BaseDesignerNode as we only need one node type, and also because we need to add children that come from different node types (we need this node to be both IWebComponent and IWebContainer
	/// </summary>
	[VariableDef(WizardMainNode.VariablesInternalId.IncreaseStep, VariableVisibilityType_Enum.Internal, @"IncreaseStep_{InternalName}")]
	[VariableDef(WizardMainNode.VariablesInternalId.WizardSDT, VariableVisibilityType_Enum.Internal, @"WizardSDT_{InternalName}")]
	[VariableDef(WizardMainNode.VariablesInternalId.IsFinish, VariableVisibilityType_Enum.Internal, @"IsFinish_{InternalName}")]
	[VariableDef(WizardMainNode.VariablesInternalId.IsWizardStepAvailable, VariableVisibilityType_Enum.Internal, @"IsWizardStepAvailable_{InternalName}")]
	[VariableDef(WizardMainNode.VariablesInternalId.Step, VariableVisibilityType_Enum.Internal, @"Step_{InternalName}")]
	[VariableDef(WizardMainNode.VariablesInternalId.Steps, VariableVisibilityType_Enum.Internal, @"Steps_{InternalName}")]
	[VariableDef(WizardMainNode.VariablesInternalId.WizardData, VariableVisibilityType_Enum.Internal, @"WizardData_{InternalName}")]
	[VariableDef(WizardMainNode.VariablesInternalId.WizardStep, VariableVisibilityType_Enum.Internal, @"WizardStep_{InternalName}")]
	[VariableDef(WizardMainNode.VariablesInternalId.StepNumber, VariableVisibilityType_Enum.Internal, @"StepNumber_{InternalName}")]
	[VariableDef(WizardMainNode.VariablesInternalId.AuxIndex, VariableVisibilityType_Enum.Internal, @"Index_{InternalName}")]
	[VariableDef(WizardMainNode.VariablesInternalId.IsValidWizard, VariableVisibilityType_Enum.Internal, @"IsValid_{InternalName}")]
	[ControlDef(WizardMainNode.ControlsInternalId.ResponsiveTable_ContainerNode, ControlType_Enum.GridLayout, ControlVisibilityType_Enum.Internal, @"ResponsiveTable_MainAttributes_{InternalName}")]
	[ControlDef(WizardMainNode.ControlsInternalId.TableMainWizard, ControlType_Enum.GridLayout, ControlVisibilityType_Enum.Internal, @"TableMainWizard_{InternalName}")]
	[ControlDef(WizardMainNode.ControlsInternalId.Description, ControlType_Enum.UserAction, ControlVisibilityType_Enum.Internal, @"Description_{InternalName}")]
	[ControlDef(WizardMainNode.ControlsInternalId.Cancel, ControlType_Enum.UserAction, ControlVisibilityType_Enum.Internal, @"Cancel_{InternalName}")]
	[ControlDef(WizardMainNode.ControlsInternalId.Next, ControlType_Enum.UserAction, ControlVisibilityType_Enum.Internal, @"Next_{InternalName}")]
	[ControlDef(WizardMainNode.ControlsInternalId.Previous, ControlType_Enum.UserAction, ControlVisibilityType_Enum.Internal, @"Previous_{InternalName}")]
	[ControlDef(WizardMainNode.ControlsInternalId.Finish, ControlType_Enum.UserAction, ControlVisibilityType_Enum.Internal, @"Finish_{InternalName}")]
	[ControlDef(WizardMainNode.ControlsInternalId.WizardStepComponent, ControlType_Enum.UserAction, ControlVisibilityType_Enum.Internal, @"StepComponent_{InternalName}")]
	[ControlDef(WizardMainNode.ControlsInternalId.K2BWizardStepsUC, ControlType_Enum.UserAction, ControlVisibilityType_Enum.Internal, @"K2BWizardStepsUC_{InternalName}")]
	[MethodDef(WizardMainNode.EventsInternalId.Next, MethodType_Enum.UserInterfaceEvent, MethodVisibilityType_Enum.Internal, @"'Next({InternalName})'")]
	[MethodDef(WizardMainNode.EventsInternalId.Previous, MethodType_Enum.UserInterfaceEvent, MethodVisibilityType_Enum.Internal, @"'Previous({InternalName})'")]
	[MethodDef(WizardMainNode.EventsInternalId.Finish, MethodType_Enum.UserInterfaceEvent, MethodVisibilityType_Enum.Internal, @"'Finish({InternalName})'")]
	[MethodDef(WizardMainNode.EventsInternalId.FinishSub, MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, @"'FinishSub({InternalName})'")]
	[MethodDef(WizardMainNode.EventsInternalId.Cancel, MethodType_Enum.UserInterfaceEvent, MethodVisibilityType_Enum.Internal, @"'Cancel({InternalName})'")]
	[MethodDef(WizardMainNode.EventsInternalId.InitializaWizardSDT, MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, @"'U_InitializeWizardSDT({InternalName})'")]
	[MethodDef(WizardMainNode.EventsInternalId.LoadConditionalStepController, MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, @"'LoadConditionalStepController({InternalName})'")]
	[MethodDef(WizardMainNode.EventsInternalId.LoadStep, MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, @"'LoadStep({InternalName})'")]
	[MethodDef(WizardMainNode.EventsInternalId.UserLoadStep, MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, @"'U_LoadStep({InternalName})'")]
	[MethodDef(WizardMainNode.EventsInternalId.GlobalWizardNext, MethodType_Enum.UserInterfaceEvent, MethodVisibilityType_Enum.Internal, @"GlobalEvents.K2B_WizardNext")]
	[MethodDef(WizardMainNode.EventsInternalId.UserGlobalWizardNext, MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_WizardNext'")]
	[MethodDef(WizardMainNode.EventsInternalId.UserBeforeCompleteWizard, MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, @"'U_BeforeComplete({InternalName})'")]
	[MethodDef(WizardMainNode.EventsInternalId.DoNextSub, MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, @"'DoNext({InternalName})'")]
	[MethodDef(WizardMainNode.EventsInternalId.DoPreviousSub, MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, @"'DoPrevious({InternalName})'")]
	[MethodDef(WizardMainNode.EventsInternalId.GoToStepSub, MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, @"'GoToStep({InternalName})'")]
	[MethodDef(WizardMainNode.EventsInternalId.UserAfterCompleteSub, MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, @"'U_AfterComplete({InternalName})'")]
	[MethodDef(WizardMainNode.EventsInternalId.ConfirmNo, MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, @"'U_ConfirmNo({InternalName})'", false)]
	[MethodDef(WizardMainNode.EventsInternalId.RequiredConfirm, MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, @"'U_RequiredConfirm({InternalName})'", false)]
	[ChildDefinition(typeof(AttributesNode), false, true)]
	[ChildDefinition(typeof(WizardStepsNode), false, false)]
	[NodeDefinition("WizardMain", false, "Wizard_main", InternalNameVisible = false, InternalNameDescription = "Wizard")]
	public class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, IMethodsGenerator, ICardComponent
	{
        // Layout controlName of the wizard's main table. GetWizardLayoutMainNode and
        // UpdateMainTable look it up by this exact value, and the error messages name it.
        // GetUsedControlNames lists it among the names this node maps itself.
        public const string TableMainWizadInLayoutName = "TableMainWizard";
        // Member names passed to LayoutObjectEventsHelper.GetFinalGenerationEventNamePattern when
        // layout events become dynamic methods in GetDynamicMethods. Nothing else in this class
        // reads the array.
        private readonly string[] webControlProperties = { "Click", "DblClick", "IsValid", "OnClick()" };
		public WizardMainNode(BaseDesignerNode parent, FormDesignerPart part) : base(parent, part) { }
		public override string InternalCaption { get { return "Wizard"; } }

        #region Properties

        // Section title. Other properties depend on it. IsVisibleProperty hides IconImage,
        // Collapsible and StartCollapsed while it is empty, and GetDefaultValue picks the
        // SectionClass default by whether it is empty.
        [DefaultValue("")]
        [NodePropertyDefinition]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        // The default comes from the designer settings' WizardIcon through GetDefaultValue. The
        // property is visible only under the WorkWith generator with a non-empty Title.
        [Description("Icon")]
        [KBObjectReferenceSettings(typeof(Image))]
        [BaseDesignerNodeVisibleResolver("Title")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        public KBObjectReference IconImage
        {
            get { return GetPropertyValue<KBObjectReference>("IconImage"); }
            set { SetPropertyValue("IconImage", value); }
        }

        // Visible only under the WorkWith generator when Title has text. StartCollapsed is shown
        // only while this is true.
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("Title")]
        [NodePropertyDefinition]
        public bool Collapsible
        {
            get { return GetPropertyValue<bool>("Collapsible"); }
            set { SetPropertyValue("Collapsible", value); }
        }

        // IsVisibleProperty shows this only when three conditions all hold: the root form uses the
        // WorkWith generator, Title is non-empty and Collapsible is true.
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("Title:Collapsible")]
        [NodePropertyDefinition]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }

        // Fixed to true with no setter, so borders cannot be turned off per node.
        public bool ShowBorders { get { return true; } }

        // Caption for the layout's Description textblock. When empty, UpdateDescription removes
        // that textblock from the generated form rather than leaving a blank label.
        [DefaultValue("")]
        [NodePropertyDefinition]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        // Structured type for the data gathered across steps. GetVariables types the WizardSDT
        // variable on it. InternalValidateData adds a warning and fails when it is unset.
        [KBObjectReferenceSettings(typeof(SDT))]
        [NodePropertyDefinition]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }

        // Web panel used as the wizard layout. Its web form supplies the TableMainWizard markup
        // and its events part supplies the dynamic methods. The default is the designer settings'
        // WizardMainLayoutObject.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(WebPanel))]
        public KBObjectReference ResponsiveLayoutObject
        {
            get { return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject"); }
            set { SetPropertyValue("ResponsiveLayoutObject", value); }
        }

        // Web panel shown after the last step. LoadStep creates it in the completion branch. When
        // AfterCompletePanelAsNewStep is set it also appears as an extra entry in the Steps list.
        [NodePropertyDefinition]
        [KBObjectReferenceSettings(typeof(WebPanel))]
        public KBObjectReference AfterCompletePanel
        {
            get { return GetPropertyValue<KBObjectReference>("AfterCompletePanel"); }
            set { SetPropertyValue("AfterCompletePanel", value); }
        }

        // Adds the completion panel as a final entry in the Steps list built by
        // GenerateInitializeStepsControlSub. Visible only while AfterCompletePanel resolves to an
        // object in the model.
        [NodePropertyDefinition]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("AfterCompletePanel")]
        public bool AfterCompletePanelAsNewStep
        {
            get { return GetPropertyValue<bool>("AfterCompletePanelAsNewStep"); }
            set { SetPropertyValue("AfterCompletePanelAsNewStep", value); }
        }

        // Step name for the extra completion entry. It defaults to the completion panel's
        // description and is visible only when AfterCompletePanelAsNewStep is true.
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("AfterCompletePanel")]
        [BaseDesignerNodeVisibleResolver("AfterCompletePanelAsNewStep")]
        public string AfterCompletePanelTitle
        {
            get { return GetPropertyValue<string>("AfterCompletePanelTitle"); }
            set { SetPropertyValue("AfterCompletePanelTitle", value); }
        }

        // The three confirmation properties are read and written through shared property
        // definition instances on the Attributes bag, not through GetPropertyValue. Only the
        // Conditional value changes generated code. It adds the dialog path in GlobalWizardNext
        // and lets the RequiredConfirm and ConfirmNo subroutines produce bodies.
        [NodePropertyDefinition(Definition = typeof(ConfirmProperty))]
        public ConfirmTypeEnum Confirm
        {
            get { return ConfirmProperty.Instance.GetValue((IPropertyBag)Attributes); }
            set { ConfirmProperty.Instance.SetValue((IPropertyBag)Attributes, value); }
        }

        // Takes effect only when Confirm is Conditional. In that case
        // GenerateConfirmNoSubroutineCode emits a stub body.
        [NodePropertyDefinition(Definition = typeof(GenerateConfirmNoSubroutineProperty))]
        public bool GenerateConfirmNoSubroutine
        {
            get { return GenerateConfirmNoSubroutineProperty.Instance.GetValue((IPropertyBag)Attributes); }
            set { GenerateConfirmNoSubroutineProperty.Instance.SetValue((IPropertyBag)Attributes, value); }
        }

        // Written after '=' in GlobalWizardNext exactly as stored, with no quoting added. The
        // generated code therefore reads it as an expression, not as a text literal.
        [NodePropertyDefinition(Definition = typeof(ConfirmMessageProperty))]
        public string ConfirmMessage
        {
            get { return ConfirmMessageProperty.Instance.GetValue((IPropertyBag)Attributes); }
            set { ConfirmMessageProperty.Instance.SetValue((IPropertyBag)Attributes, value); }
        }

        // GetClassType resolves the stored value. The default depends on whether Title is empty,
        // and visibility requires the root form to use the WorkWith generator.
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("Title")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public ClassType SectionClass
        {
            get { return GetClassType(this, "SectionClass"); }
            set { SetPropertyValue("SectionClass", value); }
        }

        #endregion

        #region Control Ids

        // Ids of the controls declared by the ControlDef attributes on the class. Several of them
        // also serve as the controlName values the layout must use, such as the Next, Previous and
        // Finish actions and the Description and WizardStepComponent textblocks.
        internal static class ControlsInternalId
        {
            public const string ResponsiveTable_ContainerNode = "ResponsiveTable_ContainerNode";
            public const string Description = "Description";
            public const string WizardStepComponent = "WizardStepComponent";
            public const string Next = "Next";
            public const string Previous = "Previous";
            public const string Finish = "Finish";
            public const string Cancel = "Cancel";
            public const string K2BWizardStepsUC = "K2BWizardStepsUC";
            public const string TableMainWizard = "TableMainWizard";
        }
        // Public access to the generated name of the container table control declared by the
        // ResponsiveTable_ContainerNode ControlDef.
        public string ControlResponsiveTable_ContainerNode()
        {
            return GetControlNameFromId(ControlsInternalId.ResponsiveTable_ContainerNode);
        }
        #endregion

        #region Event Ids
        // Ids shared by the MethodDef attributes and by the BaseDesignerNodeMethodImplementer
        // attributes that bind each generator method below to its event or subroutine.
        internal static class EventsInternalId
        {
            public const string Previous = "Previous";
            public const string Next = "Next";
            public const string Finish = "Finish";
            public const string FinishSub = "FinishSub";
            public const string Cancel = "Cancel";
            public const string InitializeStepsControl = "InitializeStepsControl";
            public const string InitializaWizardSDT = "InitializeWizardSDT";
            public const string LoadConditionalStepController = "LoadConditionalStepControler";
            public const string CheckConditionsInSteps = "CheckConditionsInSteps";
            public const string LoadStep = "LoadStep";
            public const string UserLoadStep = "UserLoadStep";
            public const string GlobalWizardNext = "GlobalWizardNext";
            public const string UserGlobalWizardNext = "U_GlobalWizardNext";
            public const string UserBeforeCompleteWizard = "UserBeforeCompleteWizard";
            public const string DoNextSub = "DoNext";
            public const string DoPreviousSub = "DoPrevious";
            public const string GoToStepSub = "GoToStep";
            public const string UserAfterCompleteSub = "UserAfterCompleteSub";
            public const string ConfirmNo = "ConfirmNo";
            public const string RequiredConfirm = "RequiredConfirm";
        }

        #endregion
        #region Variables
        // Ids of the internal variables. Each matches a VariableDef attribute whose name pattern
        // includes the node's internal name.
        internal static class VariablesInternalId
        {
            public const string IncreaseStep = "IncreaseStep";
            public const string WizardSDT = "WizardSDT";
            public const string IsFinish = "IsFinish";
            public const string IsWizardStepAvailable = "IsWizardStepAvailable";
            public const string Steps = "Steps";
            public const string Step = "Step";
            public const string StepNumber = "StepNumber";
            public const string WizardData = "WizardData";
            public const string WizardStep = "WizardStep";
            public const string AuxIndex = "AuxIndex";
            public const string IsValidWizard = "IsValidWizard";
        }
        #endregion
        #region Implement ICardComponent
        // A wizard reports no editable form of its own. Its data entry happens inside the step
        // components it creates.
        bool ICardComponent.ContainsEditableForm
        {
            get { return false; }
        }
        // Returns null when no layout reference is set or the cache has no layout object for it.
        // GetDynamicMethods relies on this to skip layout events entirely.
        public WebPanel GetLayoutObjectWebPanel()
        {
            if (ResponsiveLayoutObject == null)
            {
                return null;
            }
            LayoutObject layout = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
            if (layout == null)
                return null;
            return layout.Layout;

        }
        // Builds this node's form markup between the card component's start and end fragments. The
        // wizard table comes from the cached layout's web form content and is modified before its
        // OuterXml is appended. A layout without TableMainWizard throws, with a message naming the
        // layout and the table.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this, Model);
            XmlDocument wizardLayoutWebFormDoc = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model).WebFormContent;
            XmlNode wizardLayoutNode = GetWizardLayoutMainNode(wizardLayoutWebFormDoc);
            if (wizardLayoutNode == null)
            {
                throw new WebPanelDesignerException(string.Format(Messages.WizardBasicLayout_Invalid, ((Entity)ResponsiveLayoutObject.GetKBObject(FormDesignerPart.Model)).Name, TableMainWizadInLayoutName));
            }
            // ReplaceControlNames receives the names listed by GetUsedControlNames. Each later
            // step finds its element by one of those original layout names, such as Next or
            // Description, and renames or replaces it itself.
            ReplaceControlNames(wizardLayoutNode);
            UpdateUserControlSDT(wizardLayoutNode);
            UpdateMainTable(wizardLayoutNode);
            UpdateDescription(wizardLayoutNode);
            UpdateAttributes(wizardLayoutNode, webFormPart);
            UpdateWizardStepComponent(wizardLayoutNode);
            UpdateWizardStandardActions(wizardLayoutNode);
            sb.Append(wizardLayoutNode.OuterXml);
            CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);
            return sb.ToString();
        }
        // Selects the first table element anywhere in the document whose controlName is
        // TableMainWizard. Returns null when there is none, which GetAbstractWebForm turns into an
        // exception.
        private XmlNode GetWizardLayoutMainNode(XmlDocument wizardLayout)
        {
            return wizardLayout.SelectSingleNode("//table[@controlName=\"" + TableMainWizadInLayoutName + "\"]");
        }
        // Binds the steps user control to this node. The //ucw path searches the whole owner
        // document. Each custom-properties attribute is parsed as its own XML document. Only a
        // control whose ControlName property is K2BWizardSteps is changed: its control name and
        // its WizardSteps, CurrentStep and SelectedStep properties are pointed at the Steps,
        // WizardStep and StepNumber variables.
        private void UpdateUserControlSDT(XmlNode wizardLayoutNode)
        {
            XmlNodeList userControlNodes = wizardLayoutNode.SelectNodes("//ucw");
            foreach (XmlNode ucNode in userControlNodes)
            {
                XmlAttribute customPropertiesAttr = ucNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                if (customPropertiesAttr != null)
                {
                    string customProperties = customPropertiesAttr.Value;
                    XmlDocument customPropertiesDoc = new XmlDocument();
                    customPropertiesDoc.LoadXml(customProperties);
                    if (UserControlHasControlName(customPropertiesDoc, "K2BWizardSteps"))
                    {
                        UpdateUserControlProperty(customPropertiesDoc, "ControlName", GetControlNameFromId(ControlsInternalId.K2BWizardStepsUC));
                        UpdateUserControlProperty(customPropertiesDoc, "WizardSteps", '&' + GetVariableNameFromId(VariablesInternalId.Steps));
                        UpdateUserControlProperty(customPropertiesDoc, "CurrentStep", '&' + GetVariableNameFromId(VariablesInternalId.WizardStep));
                        UpdateUserControlProperty(customPropertiesDoc, "SelectedStep", '&' + GetVariableNameFromId(VariablesInternalId.StepNumber));
                    }
                    // The attribute is serialized again from the parsed document even when no
                    // property was changed.
                    customPropertiesAttr.Value = customPropertiesDoc.OuterXml;
                }
            }
        }
        // Finds the first Property whose Name text is exactly ControlName and compares its Value
        // text to controlName as an ordinal, case-sensitive match. Returns false when either
        // element is absent.
        private bool UserControlHasControlName(XmlDocument customProperties, string controlName)
        {
            XmlNode controlNameNode = customProperties.SelectSingleNode("//Property/Name[text()='ControlName']");
            return controlNameNode != null && controlNameNode.ParentNode.SelectSingleNode("./Value") != null && controlNameNode.ParentNode.SelectSingleNode("./Value").InnerText == controlName;
        }
        // Sets the Value text of the Property named by property. A property that is not present is
        // left alone, and a null newValue writes an empty string.
        private void UpdateUserControlProperty(XmlDocument customPropertiesDoc, string property, string newValue)
        {
            XmlNode propertyNode = customPropertiesDoc.SelectSingleNode("//Property/Name[text()='" + property + "']");
            if (propertyNode != null)
            {
                propertyNode.ParentNode.SelectSingleNode("./Value").InnerText = newValue ?? "";
            }
        }
        // Previous, Next and Finish must exist in the layout, because UpdateWizardActionInWebForm
        // throws when an action is absent. Cancel is optional and is rewired only when present.
        // Each action gets this node's control name and the click event declared for it by the
        // MethodDef attributes.
        private void UpdateWizardStandardActions(XmlNode wizardLayout)
        {
            UpdateWizardActionInWebForm(wizardLayout, ControlsInternalId.Previous, GetControlNameFromId(ControlsInternalId.Previous), GetEventNameFromId(EventsInternalId.Previous));
            UpdateWizardActionInWebForm(wizardLayout, ControlsInternalId.Next, GetControlNameFromId(ControlsInternalId.Next), GetEventNameFromId(EventsInternalId.Next));
            UpdateWizardActionInWebForm(wizardLayout, ControlsInternalId.Finish, GetControlNameFromId(ControlsInternalId.Finish), GetEventNameFromId(EventsInternalId.Finish));
            if (HasCancelAction(wizardLayout))
            {
                UpdateWizardActionInWebForm(wizardLayout, ControlsInternalId.Cancel, GetControlNameFromId(ControlsInternalId.Cancel), GetEventNameFromId(EventsInternalId.Cancel));
            }
        }
        // Overload for code generation, which has no form node at hand. It reloads the cached
        // layout's web form and checks that instead. GenerateLoadStepSub and GenerateCancelEvent
        // use it so the generated code matches the form on whether Cancel exists.
        private bool HasCancelAction()
        {
            XmlDocument wizardLayoutWebFormDoc = LayoutObjectCache.GetLayoutObject(ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model).WebFormContent;
            XmlNode wizardLayoutNode = GetWizardLayoutMainNode(wizardLayoutWebFormDoc);
            return HasCancelAction(wizardLayoutNode);
        }
        private bool HasCancelAction(XmlNode wizardLayout)
        {
            // Matches the layout name Cancel. In UpdateWizardStandardActions it therefore runs
            // before the Cancel action is renamed. The // path searches the whole owner document.
            return wizardLayout.SelectSingleNode("//action[@controlName=\"" + ControlsInternalId.Cancel + "\"]") != null;
        }
        // Finds the action by its layout controlName and overwrites its controlName and
        // onClickEvent properties. A missing action throws WebPanelDesignerException with the
        // action id in the message.
        private void UpdateWizardActionInWebForm(XmlNode wizardLayout, string wizardAction, string newControlName, string newEvent)
        {
            XmlNode actionNode = wizardLayout.SelectSingleNode("//action[@controlName=\"" + wizardAction + "\"]");
            if (actionNode == null)
            {
                throw new WebPanelDesignerException(String.Format(Messages.PELRETECLayoutWizardButtonNotFound, wizardAction));
            }
            XmlHelpers.SetXmlProperty(actionNode, "controlName", newControlName);
            XmlHelpers.SetXmlProperty(actionNode, "onClickEvent", newEvent);
        }
        // Replaces the WizardStepComponent textblock with web component markup named after this
        // node's step component control. The generated LoadStep code later fills that control
        // through its Object property.
        private void UpdateWizardStepComponent(XmlNode wizardLayout)
        {
            string xPath = "//textblock[@controlName=\"" + ControlsInternalId.WizardStepComponent + "\"]";
            string newContent = WebLayoutHelper.WebComponent(GetControlNameFromId(ControlsInternalId.WizardStepComponent), string.Empty);
            ReplaceLayoutNode(wizardLayout, xPath, newContent, String.Format(Messages.PELRETECLayoutWizardTextBlockNotFound, ControlsInternalId.WizardStepComponent));
        }


        // Replaces the Attributes textblock with the form markup of the AttributesNode child.
        // Without that child, or when it yields empty markup, newContent stays empty and
        // ReplaceLayoutNode removes the placeholder.
        private void UpdateAttributes(XmlNode wizardLayout, WebFormPart webFormPart)
        {
            string xPath = "//textblock[@controlName=\"Attributes\"]";
            string newContent = string.Empty;
            //if attributes has content
            if (GetChildByType<AttributesNode>() != null)
            {
                newContent = GetChildByType<AttributesNode>().GetAbstractWebForm(webFormPart);
            }
            ReplaceLayoutNode(wizardLayout, xPath, newContent, String.Format(Messages.PELRETECLayoutWizardTextBlockNotFound, "Attributes"));
        }
        // Non-empty content must be a single XML element. It is parsed into a separate document
        // and imported with ImportNode, because an XmlNode cannot be inserted into a document
        // other than the one that created it. In this case the placeholder must exist or
        // errorMessage is thrown. With empty content the placeholder is removed without that
        // check.
        private void ReplaceLayoutNode(XmlNode wizardLayout, string xPath, string newContent, string errorMessage)
        {
            if (!string.IsNullOrEmpty(newContent))
            {
                //if node is not in Wizard layout thrown an error
                if (wizardLayout.SelectNodes(xPath).Count == 0)
                {
                    throw new WebPanelDesignerException(errorMessage);
                }
                XmlDocument content = new XmlDocument();
                content.LoadXml(newContent);
                XmlNode layoutWizardStepComponent = wizardLayout.OwnerDocument.ImportNode(content.DocumentElement, true);
                WebFormNode.ReplaceNode(XPathExpression.Compile(xPath), layoutWizardStepComponent, wizardLayout);
            }
            else
            {
                WebFormNode.RemoveNode(XPathExpression.Compile(xPath), wizardLayout);
            }
        }
        // Renames the main table to this node's TableMainWizard control.
        // TableMainWizadInLayoutName and ControlsInternalId.TableMainWizard hold the same string,
        // so both ids reach the same ControlDef.
        private void UpdateMainTable(XmlNode wizardLayout)
        {
            XmlNode mainWizardTable = wizardLayout.SelectSingleNode("//table[@controlName=\"" + TableMainWizadInLayoutName + "\"]");
            if (mainWizardTable == null)
            {
                throw new WebPanelDesignerException(String.Format(Messages.WizardLayoutNotContainTable, TableMainWizadInLayoutName));
            }
            XmlHelpers.SetXmlProperty(mainWizardTable, "controlName", GetControlNameFromId(TableMainWizadInLayoutName));
        }
        // The Description textblock is required in the layout even when Description is empty. Only
        // after finding it does the method decide between removing it and setting its name and
        // caption.
        private void UpdateDescription(XmlNode wizardLayout)
        {
            XmlNode labelNode = wizardLayout.SelectSingleNode("//textblock[@controlName=\"" + ControlsInternalId.Description + "\"]");
            if (labelNode == null)
            {
                throw new WebPanelDesignerException(String.Format(Messages.PELRETECLayoutWizardButtonNotFound, ControlsInternalId.Description));
            }
            if (string.IsNullOrEmpty(this.Description))
            {
                //Remove
                labelNode.ParentNode.RemoveChild(labelNode);
            }
            else
            {
                XmlHelpers.SetXmlProperty(labelNode, "controlName", GetControlNameFromId(ControlsInternalId.Description));
                XmlHelpers.SetXmlProperty(labelNode, "caption", this.Description);
            }
        }

        // Passes the layout node, the names this class handles itself and InternalName to
        // WebFormHelper.ReplaceControlNames.
        private void ReplaceControlNames(XmlNode wizardLayoutDoc)
        {
            List<string> UsedControlNames = GetUsedControlNames();
            WebFormHelper.ReplaceControlNames(wizardLayoutDoc, UsedControlNames, InternalName);
        }
        /// <summary>
        /// Get all control names that are mapped by this node.
        /// </summary>
        private List<string> GetUsedControlNames()
        {
            // A new list is returned on each call, so GetControlMap can add names to its copy
            // without affecting later callers. Attributes and K2BWizardSteps are layout names that
            // have no ControlsInternalId entry.
            return new List<string>(new string[]{
                    TableMainWizadInLayoutName, 
                    ControlsInternalId.Description,
                    "Attributes",
                    ControlsInternalId.WizardStepComponent,
                    "K2BWizardSteps",
                    ControlsInternalId.Previous,
                    ControlsInternalId.Next,
                    ControlsInternalId.Finish ,
                    ControlsInternalId.Cancel 
                });
        }

        #endregion

        #region Implement INodeGetDefaultValue Members
        // Supplies defaults for the properties that carry a BaseDesignerNodeDefaultValueResolver
        // attribute, and any other name throws. Settings-based values are read from the designer
        // settings on each call. Apart from the throw, the method always returns true.
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ResponsiveLayoutObject": value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WizardMainLayoutObject; break;
                case "AfterCompletePanelTitle":
                    // The completion panel's description is the default title. The value is null
                    // when no panel is set or the reference does not resolve to a web panel. The
                    // model for resolving comes from the property bag here.
                    WebPanel afterCompletePanel = AfterCompletePanel != null ? AfterCompletePanel.GetKBObject(ResolverHelper.GetModel(properties)) as WebPanel : null;
                    value = afterCompletePanel != null ? afterCompletePanel.Description : null; break;
                case "SectionClass":
                    // Example: with an empty Title the settings'
                    // AttributesSectionWithoutTitleDefaultClass is used, and with any title text
                    // AttributesSectionWithTitleDefaultClass is used.
                    value = String.IsNullOrEmpty(Title) ? new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithoutTitleDefaultClass) : new ClassType(FormDesignerPart.Model, FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().AttributesSectionWithTitleDefaultClass); break;
                case "IconImage": value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WizardIcon; break;

                default: throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
            return true;
        }
        #endregion
        #region Implement IPropertyResolver Members
        // Resolves visibility for properties that carry BaseDesignerNodeVisibleResolver, and an
        // unlisted name throws. The after-complete check resolves the KB object on every call. A
        // panel reference that no longer resolves therefore hides both dependent properties.
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            bool isAfterCompletePanelSet = AfterCompletePanel != null && AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null;
            switch (propertyName)
            {
                case "AfterCompletePanelAsNewStep":
                    return isAfterCompletePanelSet;
                case "AfterCompletePanelTitle":
                    return isAfterCompletePanelSet ? AfterCompletePanelAsNewStep : false;
                case "SectionClass":
                    // SectionClass, IconImage, Collapsible and StartCollapsed all require the root
                    // form's generator to be WorkWith. The last three also require a non-empty
                    // Title.
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WorkWith;
                case "IconImage":
                case "Collapsible":
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WorkWith)
                        return false;
                    return !String.IsNullOrEmpty(Title);
                case "StartCollapsed":
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.WorkWith || String.IsNullOrEmpty(Title))
                        return false;
                    return this.Collapsible;
                default: throw new WebPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }
        #endregion
        #region Implement ValidationNode

        // Stops and returns false at the first of three problems, each adding a warning: the
        // layout object is unset or does not resolve, the SDT is unset, or the root form lacks
        // smooth UX. A layout that resolves but is not a basic layout, or not a wizard layout,
        // adds an error message and validation continues to the remaining checks.
        protected override bool InternalValidateData(Artech.Common.Diagnostics.OutputMessages output)
        {

            //Validate that the configuration property has a valid value
            if (ResponsiveLayoutObject != null)
            {
                var LayoutObject = ResponsiveLayoutObject.GetKBObject(FormDesignerPart.Model);
                if (LayoutObject != null)
                {
                    var isBasicLayout = LayoutObject.GetPropertyValue<bool>(global::SELDAZO.Packages.SELDAZOCommonProperties.PropertiesConstants.IsLayout);
                    if (!isBasicLayout)
                    {
                        output.Add(new OutputError(String.Format(Messages.ObjectIsNotBasicLayout, LayoutObject.Name), MessageLevel.Error, new FormDesignerPosition(this), new UrlPosition("http://wiki.toolvendor.example/docs/servlet/hwikibypageid?20802", Messages.MoreInformation)));
                    }
                    else if (LayoutObject.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.Wizard)
                    {
                        output.Add(new OutputError(String.Format(Messages.ObjectLayoutIsNotForWizard, LayoutObject.Name), MessageLevel.Error, new FormDesignerPosition(this), new UrlPosition("http://wiki.toolvendor.example/docs/servlet/hwikibypageid?20802", Messages.MoreInformation)));
                    }
                }
                else
                {
                    output.Add(new OutputError(Messages.WizardBasicLayout_NotFound, MessageLevel.Warning, new FormDesignerPosition(this)));
                    return false;
                }
            }
            else
            {
                output.Add(new OutputError(Messages.WizardBasicLayout_NotFound, MessageLevel.Warning, new FormDesignerPosition(this)));
                return false;
            }
            if (SDT == null)
            {
                output.Add(new OutputError(Messages.WizardSDTNotSet, MessageLevel.Warning, new FormDesignerPosition(this, "SDT"), new UrlPosition("http://wiki.toolvendor.example/docs/servlet/wiki?21514", Messages.MoreInformation)));
                return false;
            }
            if (!(this.FormDesignerPart.RootElement as WebFormNode).HasSmoothUX())
            {
                output.Add(new OutputError(Messages.WizardOnlySmooth, MessageLevel.Warning));
                return false;
            }
            return true;
        }
        #endregion
        #region Helpers
        // True only when a steps child exists and at least one of its steps has a condition. It
        // gates the IncreaseStep, IsWizardStepAvailable and AuxIndex variables and the conditional
        // controller code. Every generator that writes those variables checks it too.
        public bool ShouldContainConditionalStep()
        {
            return GetChildByType<WizardStepsNode>() != null && GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().Any(w => w.HasCondition);
        }
        #endregion

        #region Variables Generator Implementation
        // Declares the wizard variables as an iterator, so the work runs during enumeration. Each
        // FormVariable gets a fresh Variable, typed either directly or on an SDT. WizardSDT is
        // typed on the user's SDT.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable variable = new Variable(varPart);
            variable.Type = Artech.Genexus.Common.eDBType.BOOLEAN;
            yield return new FormVariable(variable, VariablesInternalId.IsFinish);
            variable = new Variable(varPart);
            variable.Type = Artech.Genexus.Common.eDBType.NUMERIC;
            yield return new FormVariable(variable, VariablesInternalId.WizardStep);
            variable = new Variable(varPart);
            variable.Type = Artech.Genexus.Common.eDBType.NUMERIC;
            yield return new FormVariable(variable, VariablesInternalId.StepNumber);
            variable = new Variable(varPart);
            variable.Type = Artech.Genexus.Common.eDBType.CHARACTER;
            yield return new FormVariable(variable, VariablesInternalId.WizardData);
            variable = new Variable(varPart);
            variable.Type = Artech.Genexus.Common.eDBType.BOOLEAN;
            yield return new FormVariable(variable, VariablesInternalId.IsValidWizard);
            variable = new Variable(varPart);
            SDT sdtSelected = SDT.GetKBObject(FormDesignerPart.Model) as SDT;
            VariableDefinitionHelper.DefineVariableOnSDTOrBC(variable, sdtSelected);
            yield return new FormVariable(variable, VariablesInternalId.WizardSDT);
            variable = new Variable(varPart);
            // Looked up by qualified name in the model, independent of any node property. Step is
            // typed on the K2BWizardStepsItem level of the same SDT, so it can be added to Steps.
            var Steps = Artech.Genexus.Common.Objects.SDT.Get(FormDesignerPart.Model, new QualifiedName("K2BWizardSteps"));
            VariableDefinitionHelper.DefineVariableOnSDTOrBC(variable, Steps);
            yield return new FormVariable(variable, VariablesInternalId.Steps);
            variable = new Variable(varPart);
            VariableDefinitionHelper.DefineVariableOnSDTOrBCLevel(variable, Steps, "K2BWizardStepsItem");
            yield return new FormVariable(variable, VariablesInternalId.Step);

            // These three variables exist only with conditional steps. That matches the code
            // emitted by LoadConditionalStepController and CheckConditionsInStepsSub, which use
            // them.
            if (ShouldContainConditionalStep())
            {
                variable = new Variable(varPart);
                variable.Type = Artech.Genexus.Common.eDBType.BOOLEAN;
                yield return new FormVariable(variable, VariablesInternalId.IncreaseStep);
                variable = new Variable(varPart);
                variable.Type = Artech.Genexus.Common.eDBType.BOOLEAN;
                yield return new FormVariable(variable, VariablesInternalId.IsWizardStepAvailable);
                variable = new Variable(varPart);
                variable.Type = Artech.Genexus.Common.eDBType.NUMERIC;
                yield return new FormVariable(variable, VariablesInternalId.AuxIndex);
            }
        }
        #endregion
        #region Events Generator Implementation

        // Emits the call that reloads the current step. With conditional steps it first sets
        // IncreaseStep to the direction of travel, written as True or False by bool formatting. It
        // then calls the conditional controller, which skips unavailable steps before running
        // LoadStep. Without conditional steps it calls LoadStep directly.
        public void LoadStepMethodToCall(StringBuilder sb, bool increaseStep)
        {
            if (ShouldContainConditionalStep())
            {
                sb.AppendLine(String.Format("&{0} = {1}",GetVariableNameFromId( VariablesInternalId.IncreaseStep),increaseStep));
                sb.AppendLine(" Do " + GetEventNameFromId(EventsInternalId.LoadConditionalStepController));
            }
            else
            {
                sb.AppendLine("Do " + GetEventNameFromId(EventsInternalId.LoadStep));
            }
        }

        // Startup order matters. WizardStep is set to 1, and the Steps collection is built before
        // the conditional controller writes Available flags into it. The user's SDT initialization
        // runs before LoadStep passes WizardSDT as JSON to the first step's component. Loading
        // moves forward, so an unavailable first step is skipped toward later ones.
        public void AppendStartCode(StringBuilder sb)
        {
            CardComponentGeneratorHelper.AppendInitializationCode(sb, this, FormDesignerPart);
            sb.AppendLine("&" + GetVariableNameFromId(VariablesInternalId.WizardStep) + " = 1");
            // The steps user control starts uncompleted. Only the completion branch of LoadStep
            // sets WizardCompleted back to true.
            sb.AppendLine(GetControlNameFromId(ControlsInternalId.K2BWizardStepsUC) + ".WizardCompleted = False");
            sb.AppendLine("Do " + GetEventNameFromId(EventsInternalId.InitializeStepsControl));
            sb.AppendLine("Do " + GetEventNameFromId(EventsInternalId.InitializaWizardSDT));
            LoadStepMethodToCall(sb, true);
        }

        // Builds Steps from the step children in order, numbering them from 1 and marking each
        // available. The icon URL is set only when the step icon resolves to an image.
        [BaseDesignerNodeMethodImplementer(EventsInternalId.InitializeStepsControl)]
        public string GenerateInitializeStepsControlSub()
        {
            StringBuilder sb = new StringBuilder();
            string StepVarCode = "&" + GetVariableNameFromId(VariablesInternalId.Steps);
            string StepCode = "&" + GetVariableNameFromId(VariablesInternalId.Step);
            // Steps is recreated from scratch, so running the subroutine again replaces earlier
            // entries. Step is reused as a scratch item, with a new instance for each entry before
            // it is added.
            sb.AppendLine(StepVarCode + " = new()");
            WizardStepsNode stepsNode = GetChildByType<WizardStepsNode>();
            int count = 1;
            if (stepsNode != null)
            {
                foreach (WizardStepNode wizardStepNode in stepsNode.GetChildrenByType<WizardStepNode>())
                {
                    sb.AppendLine(StepCode + " = new()");
                    sb.AppendLine(String.Format("{0}.StepNumber = {1}", StepCode, count));
                    sb.AppendLine(StepCode + ".StepName = " + Strings.DelimitText(wizardStepNode.Title));
                    sb.AppendLine(StepCode + ".IsMinor = " + wizardStepNode.IsMinor);
                    Image imageKB = wizardStepNode.StepIcon != null ? wizardStepNode.StepIcon.GetKBObject(Model) as Image : null;
                    if (imageKB != null)
                        sb.AppendLine(StepCode + ".IconURL = " + imageKB.QualifiedNameString + ".Link()");
                    sb.AppendLine(StepCode + ".Available = True");
                    sb.AppendLine(StepVarCode + ".Add(" + StepCode + ")");
                    count++;
                }
                // The completion entry takes the number after the last step. GenerateLoadStepSub
                // and GenerateFinishSubroutine use that same value for the completion case.
                // Example: with three steps it gets StepNumber 4. Without a steps child the list
                // stays empty, including this entry.
                if (AfterCompletePanelAsNewStep && AfterCompletePanel != null && AfterCompletePanel.GetKBObject(FormDesignerPart.Model) as WebPanel != null)
                {
                    sb.AppendLine(StepCode + " = new()");
                    sb.AppendLine(String.Format("{0}.StepNumber = {1}", StepCode, count));
                    sb.AppendLine(StepCode + ".StepName = " + Strings.DelimitText(AfterCompletePanelTitle));
                    sb.AppendLine(StepCode + ".Available = True");
                    sb.AppendLine(StepVarCode + ".Add(" + StepCode + ")");
                }
            }
            return sb.ToString();
        }
        // Body of the user-visible initialization subroutine. It is only explanatory comments,
        // left for the developer to fill in.
        [BaseDesignerNodeMethodImplementer(EventsInternalId.InitializaWizardSDT)]
        public string GenerateInitializeWizardSDT()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("// This method is executed before the first step is created.");
            sb.AppendLine("// In this method &" + GetVariableNameFromId(VariablesInternalId.WizardSDT) + " can be initialized to pre load Wizard Data.");
            return sb.ToString();
        }
        #region IDynamicMethodsGenerator Members
        // Generates LoadStep, where the value of WizardStep becomes visible state. Defaults are
        // emitted before the Case, so each branch only overrides them: Next, Previous and Cancel
        // shown, Finish hidden, IsFinish false. Example with three steps: Case 1 hides Previous;
        // Case 3 hides Next, shows Finish and sets IsFinish; Case 4 is the completion branch. With
        // a single step, branch 1 does both.
        [BaseDesignerNodeMethodImplementer(EventsInternalId.LoadStep)]
        public string GenerateLoadStepSub()
        {
            StringBuilder sb = new StringBuilder();

            string nextControlCode = GetControlNameFromId(ControlsInternalId.Next);
            string previousControlCode = GetControlNameFromId(ControlsInternalId.Previous);
            string finishControlCode = GetControlNameFromId(ControlsInternalId.Finish);
            bool hasCancel = HasCancelAction();
            string cancelControlCode = string.Empty;
            if (hasCancel)
                cancelControlCode = GetControlNameFromId(ControlsInternalId.Cancel);
            // The Create calls below prefix this with &, so each generated argument is the
            // ToJson() result of the WizardSDT variable.
            string sdtCode = GetVariableNameFromId(VariablesInternalId.WizardSDT) + ".ToJson()";
            sb.AppendLine(nextControlCode + ".Visible = True");
            sb.AppendLine(previousControlCode + ".Visible = True");
            sb.AppendLine(finishControlCode + ".Visible = False");
            sb.AppendLine("&" + GetVariableNameFromId(VariablesInternalId.IsFinish) + " = False");
            if (hasCancel)
                sb.AppendLine(cancelControlCode + ".Visible = True");
            sb.AppendLine("Do Case");
            WizardStepsNode stepsNode = GetChildByType<WizardStepsNode>();
            int i = 1;
            // This count decides which Case branch is treated as the last step, where Next is
            // hidden and Finish is shown. A missing steps child gives a count of zero.
            int count = stepsNode != null ? stepsNode.GetChildrenByType<WizardStepNode>().Count() : 0;
            if (stepsNode != null)
            {
                foreach (WizardStepNode wizardStepNode in stepsNode.GetChildrenByType<WizardStepNode>())
                {
                    // Branch numbers follow step order starting at 1. This matches the StepNumber
                    // values assigned in GenerateInitializeStepsControlSub.
                    sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId(VariablesInternalId.WizardStep), i));
                    // Each step's web component is created with the wizard SDT serialized to JSON.
                    // That lets every step start from the data gathered so far. A step whose
                    // WebComponent is unset or does not resolve creates none.
                    KBObject stepComponent = wizardStepNode.WebComponent?.GetKBObject(FormDesignerPart.Model);
                    if (stepComponent != null)
                        sb.AppendLine(String.Format("{0}.Object = {1}.Create(&{2})", GetControlNameFromId(ControlsInternalId.WizardStepComponent), stepComponent.QualifiedName, sdtCode));
                    //if first step hide previous button
                    if (i == 1)
                        sb.AppendLine(previousControlCode + ".Visible = False");
                    //if last one hide next button and show Finish
                    if (i == count)
                    {
                        sb.AppendLine(nextControlCode + ".Visible = False");
                        sb.AppendLine(finishControlCode + ".Visible = True");
                        sb.AppendLine("&" + GetVariableNameFromId(VariablesInternalId.IsFinish) + " = True");
                    }
                    i++;
                }
                // The completion branch is generated whenever a steps child exists, even without
                // an AfterCompletePanel. It hides Cancel, Next and Previous and keeps the default
                // hidden Finish. It also marks the steps control completed and runs the user
                // after-complete subroutine. Without a steps child the Case has no branches at
                // all.
                sb.AppendLine(String.Format("Case &{0} = {1}", GetVariableNameFromId(VariablesInternalId.WizardStep), i));
                if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null)
                {
                    sb.AppendLine(String.Format("{0}.Object = {1}.Create(&{2})", GetControlNameFromId(ControlsInternalId.WizardStepComponent), AfterCompletePanel.GetKBObject(FormDesignerPart.Model).QualifiedName, sdtCode));
                }
                if (hasCancel)
                    sb.AppendLine(cancelControlCode + ".Visible = False");
                sb.AppendLine(nextControlCode + ".Visible = False");
                sb.AppendLine(previousControlCode + ".Visible = False");
                sb.AppendLine(GetControlNameFromId(ControlsInternalId.K2BWizardStepsUC) + ".WizardCompleted = True");
                sb.AppendLine("Do " + GetEventNameFromId(EventsInternalId.UserAfterCompleteSub));
            }
            sb.AppendLine("EndCase");
            // The user load hook runs after whichever branch matched, the completion branch
            // included.
            sb.AppendLine("Do " + GetEventNameFromId(EventsInternalId.UserLoadStep));
            return sb.ToString();
        }
        [BaseDesignerNodeMethodImplementer(EventsInternalId.UserLoadStep)]
        public string GenerateUserLoadStepSub()
        {
            return "// This method is executed after a new step is loaded";
        }

        // IsValidWizard starts true, and the user's before-complete subroutine may set it to
        // false. Only when it stays true is WizardStep set past the last step, 4 with three steps,
        // and reloaded forward into LoadStep's completion branch. On invalid data the current step
        // stays as it is.
        [BaseDesignerNodeMethodImplementer(EventsInternalId.FinishSub)]
        public string GenerateFinishSubroutine()
        {
            StringBuilder sb = new StringBuilder();
            string wizardStepCode = GetVariableNameFromId(VariablesInternalId.WizardStep);
            sb.AppendLine("&" + GetVariableNameFromId(VariablesInternalId.IsValidWizard) + " = True");
            sb.AppendLine("Do " + GetEventNameFromId(EventsInternalId.UserBeforeCompleteWizard));
            sb.AppendLine("If &" + GetVariableNameFromId(VariablesInternalId.IsValidWizard));
            WizardStepsNode stepsNode = GetChildByType<WizardStepsNode>();
            if (stepsNode != null)
            {
                int count = stepsNode.GetChildrenByType<WizardStepNode>().Count();
                sb.AppendLine(string.Format("&{0} = {1}", wizardStepCode, count + 1));
            }
            LoadStepMethodToCall(sb, true);
            sb.AppendLine("EndIf");
            return sb.ToString();
        }
        // Handler for the global K2B_WizardNext event, whose parameter GetMethodParameters sets to
        // WizardData. The data is parsed into WizardSDT first, then the root form adds its own
        // load code. On the last step, where LoadStep set IsFinish, the wizard finishes; otherwise
        // it advances. The root form's related grid refresh is appended after both branches.
        [BaseDesignerNodeMethodImplementer(EventsInternalId.GlobalWizardNext)]
        public string GenerateGlobalWizardNextEvent()
        {
            StringBuilder sb = new StringBuilder();
            string wizardStepCountCode = GetVariableNameFromId(VariablesInternalId.WizardStep);
            string isFinishCode = GetVariableNameFromId(VariablesInternalId.IsFinish);
            LoadSDTCode(sb);
            WebFormNode RootElement = this.FormDesignerPart.RootElement as WebFormNode;
            RootElement.AppendWizardSDTLoad(sb);
            sb.AppendLine("If &" + isFinishCode);
            // With Conditional confirmation the user's RequiredConfirm subroutine decides whether
            // to ask. If ConfirmationRequired is true, ConfirmationSubId stores FinishSub's name
            // as a string and the root form's dialog is shown with the message. Otherwise
            // FinishSub runs at once.
            if (Confirm == ConfirmTypeEnum.Conditional)
            {
                WebFormNode RootNode = this.FormDesignerPart.RootElement as WebFormNode;
                sb.AppendLine("&" + RootNode.GetVariableNameFromId("ConfirmMessage") + " = " + ConfirmMessage);
                sb.AppendLine("Do " + GetEventNameFromId("RequiredConfirm"));
                sb.AppendLine("If &" + RootNode.GetVariableNameFromId("ConfirmationRequired") + " = True");
                sb.AppendLine("&" + RootNode.GetVariableNameFromId("ConfirmationSubId") + " = !\"" + this.GetEventNameFromId("FinishSub") + "\"");
                sb.AppendLine(RootNode.GetControlNameFromId("ConditionalConfirmDialog") + ".ConfirmMessage = &" + RootNode.GetVariableNameFromId("ConfirmMessage"));
                sb.AppendLine(RootNode.GetControlNameFromId("ConditionalConfirmDialog") + ".Visible = True");
                sb.AppendLine("Else");
                sb.AppendLine("Do " + GetEventNameFromId("FinishSub"));
                sb.AppendLine("EndIf");
            }
            else
            {
                sb.AppendLine("Do " + GetEventNameFromId("FinishSub"));
            }
            sb.AppendLine("Else");
            // The advance is always one step. Skipping unavailable steps is left to the
            // conditional controller that LoadStepMethodToCall reaches.
            sb.AppendLine(String.Format("&{0} = &{0} + 1", wizardStepCountCode));
            // IsFinish is reset before the reload. LoadStep sets it again only if the new step is
            // the last one.
            sb.AppendLine("&" + isFinishCode + " = False");
            LoadStepMethodToCall(sb, true);
            sb.AppendLine("Do " + GetEventNameFromId(EventsInternalId.UserGlobalWizardNext));
            sb.AppendLine("EndIf");
            RootElement.AppendRelatedGridRefreshInWizard(sb);
            return sb.ToString();
        }
        [BaseDesignerNodeMethodImplementer(EventsInternalId.UserGlobalWizardNext)]
        public string GenerateUserGlobalWizardNext()
        {
            return "// This method is executed after the Next action is performed in the wizard.";
        }
        // Stub text that documents the IsValidWizard contract checked by GenerateFinishSubroutine.
        [BaseDesignerNodeMethodImplementer(EventsInternalId.UserBeforeCompleteWizard)]
        public string GenerateUserFinishWizardSub()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("// Use this subrutine to execute custom code before the wizard is completed");
            sb.AppendLine("// Validations can be performed in this method. Set the &" + GetVariableNameFromId(VariablesInternalId.IsValidWizard) + " variable to False if the wizard data is invalid");
            return sb.ToString();
        }
        [BaseDesignerNodeMethodImplementer(EventsInternalId.DoNextSub)]
        public string GenerateDoNextSub()
        {
            // DoNext does not advance WizardStep itself. It raises the global SELDAZO_WizardConfirm
            // event, and the step change then happens in the GlobalWizardNext handler. Next and
            // Finish both go through this path.
            return String.Concat(GlobalEventsHelper.GetGlobalEventsQualifiedName(Model), ".", "SELDAZO_WizardConfirm", "()");
        }
        // Moves back one step, never below 1, and reloads with IncreaseStep false so a conditional
        // skip continues backward. Example: at step 3, WizardStep becomes 2. At step 1 the If body
        // does not run.
        [BaseDesignerNodeMethodImplementer(EventsInternalId.DoPreviousSub)]
        public string GenerateDoPreviousSub()
        {
            StringBuilder sb = new StringBuilder();
            string wizardStepCountCode = GetVariableNameFromId(VariablesInternalId.WizardStep);
            sb.AppendLine(String.Format("If &{0} > 1", wizardStepCountCode));
            sb.AppendLine(String.Format(" &{0} =  &{0} - 1", wizardStepCountCode));
            LoadStepMethodToCall(sb, false);
            sb.AppendLine("EndIf");
            return sb.ToString();
        }
        // Handles a step picked in the steps user control, whose selection is bound to StepNumber.
        // A later step is not jumped to; it goes through DoNext, the same single-step advance as
        // Next. An earlier step is set directly and loaded backward. Example at step 3: choosing 1
        // sets WizardStep to 1, choosing 5 advances by one through the global event, and choosing
        // 3 does nothing.
        [BaseDesignerNodeMethodImplementer(EventsInternalId.GoToStepSub)]
        public string GenerateGoToStepSub()
        {
            StringBuilder sb = new StringBuilder();
            string wizardStepCountCode = GetVariableNameFromId(VariablesInternalId.WizardStep);
            string stepNumberCode = GetVariableNameFromId(VariablesInternalId.StepNumber);
            sb.AppendLine(String.Format("If &{0} > &{1}", stepNumberCode, wizardStepCountCode));
            sb.AppendLine("Do " + GetEventNameFromId(EventsInternalId.DoNextSub));
            sb.AppendLine("Else");
            sb.AppendLine(String.Format("If &{0} < &{1}", stepNumberCode, wizardStepCountCode));
            sb.AppendLine("&" + wizardStepCountCode + " = &" + stepNumberCode);
            LoadStepMethodToCall(sb, false);
            sb.AppendLine("EndIf");
            sb.AppendLine("EndIf");
            return sb.ToString();
        }

        // Returns null without conditional steps. When moving backward, every step after the
        // current one is first marked available again. Example: WizardStep 2 of 4 marks steps 3
        // and 4, because AuxIndex counts 1 to 4 and only values above 2 qualify. Steps whose
        // condition is checked Always are then re-evaluated.
        [BaseDesignerNodeMethodImplementer(EventsInternalId.LoadConditionalStepController)]
        public string LoadConditionalStepController()
        {
            if (this.ShouldContainConditionalStep())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("If not &" + this.GetVariableNameFromId(VariablesInternalId.IncreaseStep));
                sb.AppendLine("&" + this.GetVariableNameFromId(VariablesInternalId.AuxIndex) + " = 0");
                sb.AppendLine("For &" + this.GetVariableNameFromId(VariablesInternalId.Step) + " in &" + this.GetVariableNameFromId(VariablesInternalId.Steps));
                sb.AppendLine("&" + this.GetVariableNameFromId(VariablesInternalId.AuxIndex) + " += 1");
                sb.AppendLine("If &" + this.GetVariableNameFromId(VariablesInternalId.AuxIndex) + " > &" + this.GetVariableNameFromId(VariablesInternalId.WizardStep));
                sb.AppendLine("&" + this.GetVariableNameFromId(VariablesInternalId.Step) + ".Available = True");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndFor");
                sb.AppendLine("EndIf");

                int i = 0;
                // Each Always step is re-evaluated by its literal position i. Other conditional
                // steps are checked only when WizardStep reaches them, through
                // CheckConditionsInSteps.
                foreach (WizardStepNode step in GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
                {
                    i++;
                    if (step.HasCondition && step.CheckCondition == WizardStepNode.StepCheckConditionEnum.Always)
                    {
                        sb.AppendLine("&" + this.GetVariableNameFromId(VariablesInternalId.IsWizardStepAvailable) + " = True");
                        this.DisableStepCode(sb, step, i.ToString());
                    }
                }
                // Evaluates the step WizardStep points at now, before the skip loop decides
                // whether to move.
                sb.AppendLine("Do " + this.GetEventNameFromId(EventsInternalId.CheckConditionsInSteps));
                // This skips over unavailable steps in the direction of travel: forward when
                // IncreaseStep is true, backward otherwise. When moving back from an unavailable
                // step 1 it turns forward rather than going below it. If no later step is
                // available going forward, WizardStep passes the last step and lands on the
                // completion case that GenerateLoadStepSub generates.
                sb.AppendLine("Do While not &" + this.GetVariableNameFromId(VariablesInternalId.IsWizardStepAvailable));
                sb.AppendLine("If &" + this.GetVariableNameFromId(VariablesInternalId.IncreaseStep));
                sb.AppendLine("&" + this.GetVariableNameFromId(VariablesInternalId.WizardStep) + " +=1");
                sb.AppendLine("Else");
                sb.AppendLine("If &" + this.GetVariableNameFromId(VariablesInternalId.WizardStep) + " > 1");
                sb.AppendLine("&" + this.GetVariableNameFromId(VariablesInternalId.WizardStep) + " -=1");
                sb.AppendLine("Else");
                sb.AppendLine("&" + this.GetVariableNameFromId(VariablesInternalId.IncreaseStep) + " = True");
                sb.AppendLine("EndIf");
                sb.AppendLine("EndIf");
                sb.AppendLine("Do " + this.GetEventNameFromId(EventsInternalId.CheckConditionsInSteps));
                sb.AppendLine("EndDo");

                // LoadStep runs once the loop leaves WizardStep on an available step or on the
                // completion number.
                sb.AppendLine("Do " + this.GetEventNameFromId(EventsInternalId.LoadStep));


                return sb.ToString();
            }
            return null;
        }

        // Returns null without conditional steps. Otherwise it checks the current step only.
        // IsWizardStepAvailable starts true, so steps without a condition and the completion
        // number have no Case branch and always count as available, which ends the skip loop. A
        // conditional step runs its availability subroutine, and the result is also stored in
        // Steps at index WizardStep.
        [BaseDesignerNodeMethodImplementer(EventsInternalId.CheckConditionsInSteps)]
        public string CheckConditionsInStepsSub()
        {
            if (this.ShouldContainConditionalStep())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("&" + this.GetVariableNameFromId(VariablesInternalId.IsWizardStepAvailable) + " = True");
                sb.AppendLine("Do Case");
                int i = 0;
                foreach (WizardStepNode step in this.GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>())
                {
                    i++;
                    if (step.HasCondition)
                    {
                        sb.AppendLine("Case &" + this.GetVariableNameFromId(VariablesInternalId.WizardStep) + " = " + i);
                        this.DisableStepCode(sb, step, "&" + this.GetVariableNameFromId(VariablesInternalId.WizardStep));
                    }
                }
                sb.AppendLine("EndCase");
                return sb.ToString();
            }
            return null;
        }


        [BaseDesignerNodeMethodImplementer(EventsInternalId.UserAfterCompleteSub)]
        public string GenerateAfterCompleteSub()
        {
            return "// This method is excecuted after the wizard is completed.";
        }

        // Emits a stub only when Confirm is Conditional and the stub was requested. Returns null
        // otherwise.
        [BaseDesignerNodeMethodImplementer(EventsInternalId.ConfirmNo)]
        public string GenerateConfirmNoSubroutineCode()
        {
            if (Confirm == ConfirmTypeEnum.Conditional && GenerateConfirmNoSubroutine)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("// This subrutine is executed when the user cancels the confirmation dialog");
                return sb.ToString();
            }
            else
            {
                return null;
            }
        }


        // Default body of the user's RequiredConfirm subroutine under Conditional confirmation. It
        // holds two commented example lines naming the root form's ConfirmationRequired and
        // ConfirmMessage variables, then an active line setting ConfirmationRequired to true. The
        // dialog in GlobalWizardNext is therefore shown until the developer edits this body. Lines
        // are separated by CR LF.
        [BaseDesignerNodeMethodImplementer(EventsInternalId.RequiredConfirm)]
        public string GenerateRequiredConfirmHelperCode()
        {
            if (Confirm == ConfirmTypeEnum.Conditional)
            {
                WebFormNode RootNode = this.FormDesignerPart.RootElement as WebFormNode;
                return String.Format("//&{0} = True\r\n//&{1} = \".........\"", RootNode.GetVariableNameFromId("ConfirmationRequired"), RootNode.GetVariableNameFromId("ConfirmMessage")) + String.Format("\r\n&{0} = True", RootNode.GetVariableNameFromId("ConfirmationRequired"));
            }
            return null;
        }

        // Parses the JSON in WizardData into WizardSDT. GlobalWizardNext emits this first, so the
        // code after it sees the data received as the event parameter.
        public void LoadSDTCode(StringBuilder sb)
        {
            sb.AppendLine("&" + this.GetVariableNameFromId(VariablesInternalId.WizardSDT) + ".FromJson(&" + this.GetVariableNameFromId(VariablesInternalId.WizardData) + ")");
        }
        // Runs the step node's IsStepAvailable subroutine, then copies IsWizardStepAvailable into
        // the Available flag of the Steps item at indexCode. Depending on the caller, indexCode is
        // a literal position or the WizardStep variable.
        public void DisableStepCode(StringBuilder sb, WizardStepNode wizardStep, string indexCode)
        {
            sb.AppendLine("Do " + wizardStep.GetEventNameFromId("IsStepAvailable"));
            sb.AppendLine("&" + this.GetVariableNameFromId(VariablesInternalId.Steps) + ".Item(" + indexCode + ").Available = &" + this.GetVariableNameFromId(VariablesInternalId.IsWizardStepAvailable));
        }
        #endregion
        #endregion

        #region Events Implementation
        // The generated body is just return, and only when the layout has a Cancel action. Returns
        // null otherwise.
        [BaseDesignerNodeMethodImplementer(EventsInternalId.Cancel)]
        public string GenerateCancelEvent()
        {
            if (HasCancelAction())
            {
                StringBuilder sb = new StringBuilder();
                //Add user code code when a cancel button was set in the layout
                sb.AppendLine("return");
                return sb.ToString();
            }
            else
            {
                return null;
            }
        }
        [BaseDesignerNodeMethodImplementer(EventsInternalId.Previous)]
        public string GeneratePreviousEvent()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Do " + GetEventNameFromId(EventsInternalId.DoPreviousSub));
            return sb.ToString();
        }
        // The buttons only delegate. Which outcome follows is decided later by IsFinish in
        // GlobalWizardNext, not by which button was clicked.
        [BaseDesignerNodeMethodImplementer(EventsInternalId.Next)]
        public string GenerateNextEvent()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Do " + GetEventNameFromId(EventsInternalId.DoNextSub));
            return sb.ToString();
        }
        [BaseDesignerNodeMethodImplementer(EventsInternalId.Finish)]
        public string GenerateFinishEvent()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Do " + GetEventNameFromId(EventsInternalId.DoNextSub));
            return sb.ToString();
        }


        #endregion

        /// <summary>
        /// Asks a node for the parameters with which to call a method. Useful for Gx2009 Dependencies based on navigability, for example.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            // Only GlobalWizardNext takes a parameter. WizardData receives the event argument, and
            // LoadSDTCode then parses it.
            if (method.InternalId == EventsInternalId.GlobalWizardNext)
            {
                return "&" + GetVariableNameFromId(VariablesInternalId.WizardData);
            }
            return null;
        }
        /// <summary>
        /// Asks the node whether it wants the method parsing engine to transform variable names and IDs that it does not Know or predict
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }
        /// <summary>
        /// Asks a node for a dictionary of variables to Generate. The method Parsing engine will change all instance of the keys to the values. If you’re node has no variables, return null.
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, string> GetVariableNameMap()
        {
            // Maps the variable names used in the layout object's event code to this node's
            // variables. GetMappedSourceFromLayout applies it in its second pass.
            return new Dictionary<string, string>()
                {
                    {"&Steps","&" + GetVariableNameFromId(VariablesInternalId.Steps)},
                    {"&StepNumber","&" + GetVariableNameFromId(VariablesInternalId.StepNumber)},
                };
        }
        public Dictionary<string, string> GetMethodNameTransformationMap()
        {
            // Maps the layout's 'GoToStep' call to this node's GoToStep subroutine. The quotes
            // from GetWizardLayoutEvent are part of the key, to match the quoted name captured
            // after Do.
            return new Dictionary<string, string>()
            { 
                {GetWizardLayoutEvent("GoToStep"),GetEventNameFromId(EventsInternalId.GoToStepSub)},
            };
        }

        // Example: GoToStep becomes 'GoToStep', the quoted form that event names take in the
        // layout's code.
        public string GetWizardLayoutEvent(string internalName)
        {
            return "'" + internalName + "'";
        }

        /// <summary>
        /// Get methods for the structure.
        /// </summary>
        /// <returns>Methods list.</returns>
        public ICollection<MethodDefAttribute> GetDynamicMethods()
        {
            // Turns each method in the layout panel's events source into an internal method of
            // this node, except 'GoToStep', which GoToStepSub serves through the method name map.
            // The layout's method name becomes the InternalId that GetMethod later matches.
            // Returns an empty collection when there is no layout panel or its source is blank.
            ICollection<MethodDefAttribute> methods = new BaseCollection<MethodDefAttribute>();
            WebPanel LayoutEvents = this.GetLayoutObjectWebPanel();

            if (LayoutEvents != null)
            {
                string source = LayoutEvents.Parts.Get<EventsPart>().Source;
                new XmlDocument().LoadXml(this.GetWizardLayoutMainNode(LayoutEvents.WebForm.Document).OuterXml);
                // The control map is built from the layout panel's web form, so the generated
                // event names follow the same control renaming.
                Dictionary<string, string> mapping = GetControlMap(LayoutEvents.WebForm.Document);

                if (!string.IsNullOrEmpty(source.Trim()))
                {
                    foreach (CodeFragment stmt in CodeFragment.GetParsedEventLines(source).Where(c => c is MethodCode))
                    {
                        MethodCode method = (MethodCode)stmt;
                        if (method.Name != GetWizardLayoutEvent("GoToStep"))
                        {
                            methods.Add(new MethodDefAttribute(
                                method.Name,
                                method.Type,
                                MethodVisibilityType_Enum.Internal,
                                LayoutObjectEventsHelper.GetFinalGenerationEventNamePattern(method.Name, mapping, new Dictionary<string, string>(), new Dictionary<string, string>(), webControlProperties), true, method.HasParentheses));
                        }
                    }
                }
            }
            return methods;
        }

        /// <summary>
        /// Get method source.
        /// </summary>
        /// <param name="method">Method to get.</param>
        public override string GetMethod(MethodDefAttribute method)
        {

            // Takes the first parsed method whose name equals the InternalId set by
            // GetDynamicMethods, then rewrites its source with this node's names.
            CodeFragment MC = CodeFragment.GetParsedEventLines(this.GetLayoutObjectWebPanel().Parts.Get<EventsPart>().Source)
                .FirstOrDefault(m => ((m is MethodCode) && (m as MethodCode).Name == method.InternalId));
            return GetMappedSourceFromLayout((MC as MethodCode)?.Source);
        }

        internal string GetMappedSourceFromLayout(string source)
        {
            // The control map here is built from this node's ResponsiveLayoutObject.
            XmlDocument LayoutWebForm = LayoutObjectCache.GetLayoutObject(this.ResponsiveLayoutObject.EntityKey, this.Model).WebPanelDesignerGridLayout;
            ControlMatchEvaluator evaluator = new ControlMatchEvaluator(GetControlMap(LayoutWebForm));
            ControlMatchEvaluator variableEvaluator = new ControlMatchEvaluator(GetVariableNameMap());
            ControlMatchEvaluator methodEvaluator = new ControlMatchEvaluator(GetMethodNameTransformationMap());

            // Three passes run in a fixed order. The first pass renames layout control names found
            // as whole words, at the start or end of the source too. The second pass renames
            // &Steps and &StepNumber to this node's variables. The third pass rewrites 'Do' calls
            // to layout events, such as 'GoToStep', into this node's subroutines. Only names
            // present in each map are rewritten; other tokens pass through unchanged.
            string finalCode = Regex.Replace(
                Regex.Replace(
                Regex.Replace(source, @"(?<!\w)(\w+)(?!\w)", evaluator.Evaluator),
                @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", variableEvaluator.Evaluator),
                @"Do[\s\t]+([\x27\x22].+[\x27\x22])",
                methodEvaluator.Evaluator);
            return finalCode;
        }
        /// <summary>
        /// Get the control map for the specified layout object
        /// </summary>
        /// <param name="wizardLayoutDoc"></param>
        /// <returns></returns>
        private Dictionary<string, string> GetControlMap(XmlDocument wizardLayoutDoc)
        {
            // Finds the layout controls this node does not handle itself and maps each one to a
            // name WebFormHelper computes from the old name and InternalName. Each pass takes the
            // first matching element whose controlName is not yet listed, records it and adds it
            // to the list. The loop ends once every such name has been seen, and repeated names
            // map only once.
            List<string> UsedControlNames = GetUsedControlNames();
            Dictionary<string, string> mapping = new Dictionary<string, string>();

            bool ControlformExists = true;
            while (ControlformExists)
            {
                ControlformExists = false;

                XmlNode checker = wizardLayoutDoc.SelectNodes(WebFormHelper.GetChangedControlNamesXPath(UsedControlNames)).Cast<XmlNode>().FirstOrDefault(n => UsedControlNames.All(cn => cn != n.Attributes["controlName"].Value));

                if (checker != null)
                {
                    ControlformExists = true;
                    string oldcontrolName = checker.Attributes["controlName"].Value;
                    string newcontrolName = WebFormHelper.GetLayoutDefiledControlNewControlName(oldcontrolName, this.InternalName);
                    mapping[oldcontrolName] = newcontrolName;

                    //Keep track of used names for next iteration.
                    UsedControlNames.Add(oldcontrolName);
                }
            }

            //Override user control that has to have a different control name
            mapping["K2BWizardSteps"] = GetControlNameFromId(ControlsInternalId.K2BWizardStepsUC);

            return mapping;
        }

        // Collects the panels the wizard creates at run time: each step's web component in step
        // order, then the completion panel when it resolves. Steps without a web component are
        // skipped.
        public BaseCollection<WebPanel> GetWizardRelatedPanels()
        {
            BaseCollection<WebPanel> panelCollection = new BaseCollection<WebPanel>();
            WizardStepsNode stepsNode = GetChildByType<WizardStepsNode>();
            if (stepsNode != null)
            {
                foreach (WizardStepNode wizardStepNode in stepsNode.GetChildrenByType<WizardStepNode>())
                {
                    if (wizardStepNode.WebComponent != null)
                        panelCollection.Add(wizardStepNode.WebComponent.GetKBObject(FormDesignerPart.Model) as WebPanel);
                }
            }
            if (AfterCompletePanel != null && AfterCompletePanel.GetKBObject(FormDesignerPart.Model) != null)
            {
                panelCollection.Add(AfterCompletePanel.GetKBObject(FormDesignerPart.Model) as WebPanel);
            }
            return panelCollection;
        }

        public override int GetHelpPageId()
        {
            return 21509;
        }
    }
}
