/*
 * Defines the designer node for a wizard section of a web panel and generates the form markup for
 * it. The class attributes declare the methods, controls and variables the node contributes. The
 * properties hold the title, icon, collapsing, SDT, layout web panel and after-complete panel
 * settings. To generate output, GetAbstractWebForm clones the form document of the web panel
 * chosen as ResponsiveLayoutObject and finds its table whose controlName is TableMainWizard. It
 * edits that table through a fixed chain of update steps and returns its inner XML between
 * generated-by comments. Theme images and classes come from the WebPanelDesignerSettings of the
 * design part.
 */
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.ComponentModel;
using System.Xml;
using System.Text;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every name template below carries an {InternalName} placeholder, for example
	// "Next_{InternalName}" or "'DoNext({InternalName})'". Some keys, such as Next, Previous,
	// Cancel and Finish, appear both as a ControlDef and as a MethodDef, so a lookup must say
	// which kind it wants. Control keys are read back through GetControl and method keys through
	// GetMethod, as in the accessors further down.
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons),
		InternalNameVisible = false,
		InternalNameDescription = "Wizard")]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_WizardNext'")]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_BeforeComplete({InternalName})'")]
	[MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'DoPrevious({InternalName})'")]
	[MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'DoNext({InternalName})'")]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public,"CollapsibleImage_{InternalName}.Click")]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "TextBlock_Title_{InternalName}.Click")]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_AfterComplete({InternalName})'")]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'ToggleCollapsibleSection({InternalName})'")]
	[MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_LoadStep({InternalName})'")]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardNext")]
	[MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'LoadStep({InternalName})'")]
	[MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'GoToStep({InternalName})'")]
	
	[ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Public,"TableMainWizard_{InternalName}")]

	[ControlDef("TitleTextblock", ControlType_Enum.Control, ControlVisibilityType_Enum.Public,"TextBlock_Title_{InternalName}")]
    [ControlDef("TitleCell", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "TitleCell_Title_{InternalName}")]
    [ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "ResponsiveTable_MainAttributes_{InternalName}")]
    [ControlDef("TitleContainerTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "TitleContainerTable_{InternalName}")]
	[ControlDef("CollapsibleImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "CollapsibleImage_{InternalName}")]
	[ControlDef("Description", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Description_{InternalName}")]
	[ControlDef("Icon", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Icon_{InternalName}")]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "CollapsibleImageContainer_{InternalName}")]
	[ControlDef("Cancel", ControlType_Enum.Control, ControlVisibilityType_Enum.Public,"Cancel_{InternalName}")]
	[ControlDef("Finish", ControlType_Enum.Control, ControlVisibilityType_Enum.Public,"Finish_{InternalName}")]
    [ControlDef("Previous", ControlType_Enum.Control, ControlVisibilityType_Enum.Public,"Previous_{InternalName}")]
    [ControlDef("Next", ControlType_Enum.Control, ControlVisibilityType_Enum.Public,"Next_{InternalName}")]
	[ControlDef("K2BWizardStepsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Public,"K2BWizardStepsUC_{InternalName}")]
	[ControlDef("WizardStepComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Public,"StepComponent_{InternalName}")]
    
    [VariableDef("AuxIndex", VariableVisibilityType_Enum.Public, "Index_{InternalName}")]
    [VariableDef("IsFinish", VariableVisibilityType_Enum.Public, "IsFinish_{InternalName}")]
    [VariableDef("IsValidWizard", VariableVisibilityType_Enum.Public, "IsValid_{InternalName}")]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Public, "IsWizardStepAvailable_{InternalName}")]
    [VariableDef("IncreaseStep", VariableVisibilityType_Enum.Public, "IncreaseStep_{InternalName}")]
    [VariableDef("Step", VariableVisibilityType_Enum.Public, "Step_{InternalName}")]
    [VariableDef("StepNumber", VariableVisibilityType_Enum.Public, "StepNumber_{InternalName}")]
	[VariableDef("Steps", VariableVisibilityType_Enum.Public, "Steps_{InternalName}")]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Public, "WizardSDT_{InternalName}")]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Public, "WizardStep_{InternalName}")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData_{InternalName}")]

	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Next({InternalName})'")]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Previous({InternalName})'")]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public,"'LoadConditionalStepController({InternalName})'")]
    [MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Cancel({InternalName})'")]
    [MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Finish({InternalName})'")]
    [MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_InitializeWizardSDT({InternalName})'")]
    public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
        // Fixed caption that matches the InternalNameDescription "Wizard" given in the
        // NodeDefinition attribute.
        public override string InternalCaption => "Wizard";


        // Defaults to an empty string, and IconImage, Collapsible and StartCollapsed name "Title"
        // in their visibility resolvers.
        [NodePropertyDefinition, DefaultValue("")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        // Only Image objects can be referenced here, the default is resolved by the
        // "OnParentChange" resolver, and visibility is resolved through "Title".
        [NodePropertyDefinition, Description("Icon"), BaseDesignerNodeDefaultValueResolver("OnParentChange"), KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Image)), BaseDesignerNodeVisibleResolver("Title")]
        public KBObjectReference IconImage
        {
            get { return GetPropertyValue<KBObjectReference>("IconImage"); }
            set { SetPropertyValue("IconImage", value); }
        }

        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("Title"), DefaultValue(false)]
        public bool Collapsible
        {
            get { return GetPropertyValue<bool>("Collapsible"); }
            set { SetPropertyValue("Collapsible", value); }
        }

        // The resolver argument "Title:Collapsible" names two properties, so this setting depends
        // on both the title and the collapsible flag.
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("Title:Collapsible"), DefaultValue(false)]
        public bool StartCollapsed
        {
            get { return GetPropertyValue<bool>("StartCollapsed"); }
            set { SetPropertyValue("StartCollapsed", value); }
        }

        [NodePropertyDefinition, DefaultValue("")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        // Reference limited to SDT objects, with no DefaultValue attribute, unlike the string and
        // bool properties.
        [NodePropertyDefinition, KBObjectReferenceSettings(typeof(Genexus.Common.Objects.SDT))]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }

        // Selects the web panel whose form supplies the wizard layout; GetLayoutObjectWebPanel
        // loads it and GetAbstractWebForm clones its form.
        [KBObjectReferenceSettings(typeof(Genexus.Common.Objects.WebPanel)), BaseDesignerNodeDefaultValueResolver("OnParentChange"), NodePropertyDefinition]
        public KBObjectReference ResponsiveLayoutObject
        {
            get { return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject"); }
            set { SetPropertyValue("ResponsiveLayoutObject", value); }
        }

        [NodePropertyDefinition, KBObjectReferenceSettings(typeof(Genexus.Common.Objects.WebPanel))]
        public KBObjectReference AfterCompletePanel
        {
            get { return GetPropertyValue<KBObjectReference>("AfterCompletePanel"); }
            set { SetPropertyValue("AfterCompletePanel", value); }
        }

        // Visibility is keyed to AfterCompletePanel, and the false default keeps the
        // after-complete panel from being added as a step unless set.
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("AfterCompletePanel"), DefaultValue(false)]
        public bool AfterCompletePanelAsNewStep
        {
            get { return GetPropertyValue<bool>("AfterCompletePanelAsNewStep"); }
            set { SetPropertyValue("AfterCompletePanelAsNewStep", value); }
        }

        // The default value is resolved from AfterCompletePanel, while visibility follows
        // AfterCompletePanelAsNewStep, so the title shows only when the panel is added as a step.
        [BaseDesignerNodeDefaultValueResolver("AfterCompletePanel"), NodePropertyDefinition, BaseDesignerNodeVisibleResolver("AfterCompletePanelAsNewStep")]
        public string AfterCompletePanelTitle
        {
            get { return GetPropertyValue<string>("AfterCompletePanelTitle"); }
            set { SetPropertyValue("AfterCompletePanelTitle", value); }
        }

        // Read through the untyped GetPropertyValue and cast to ClassType; GetComponentThemeClass
        // calls ToString on it, so it expects a value to be present.
        [BaseDesignerNodeDefaultValueResolver("Title"), Category("Appearance"), BaseDesignerNodeVisibleResolver("OnParentChange"), NodePropertyDefinition]
        public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType SectionClass
        {
            get { return (Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)GetPropertyValue("SectionClass"); }
            set { SetPropertyValue("SectionClass", value); }
        }


        // Each Control accessor casts the object returned by GetControl for one ControlDef key to
        // string.
        public string ControlResponsiveTable_ContainerNode()
        {
            return (string)GetControl("ResponsiveTable_ContainerNode");
        }

        public string ControlTitleCell()
        {
            return (string)GetControl("TitleCell");
        }

        public string ControlTitleContainerTable()
        {
            return (string)GetControl("TitleContainerTable");
        }

        public string ControlIcon()
        {
            return (string)GetControl("Icon");
        }

        public string ControlTitleTextBlock()
        {
            return (string)GetControl("TitleTextblock");
        }

        public string ControlCollapsibleImageContainer()
        {
            return (string)GetControl("CollapsibleImageContainer");
        }

        public string ControlCollapsibleImage()
        {
            return (string)GetControl("CollapsibleImage");
        }

        // Unlike the other accessors, the key comes from TableMainWizadInLayoutName rather than a
        // string literal.
        public string ControlAttributesContainerTable()
        {
            return (string)GetControl(TableMainWizadInLayoutName);
        }

        // Resolves the ToggleSubroutine MethodDef, whose template is
        // 'ToggleCollapsibleSection({InternalName})'.
        public string EventToggleSubroutine()
        {
            return (string)GetMethod("ToggleSubroutine");
        }

        // This getter and the next three read the WebPanelDesignerSettings of DesignPart, which
        // must be a FormDesignerPart or the cast throws InvalidCastException.
        public KBObjectReference GetCollapsibleOpenImage()
        {
            return ((FormDesignerPart)DesignPart).GetSettingsProperties<WebPanelDesignerSettings>().CollapsibleOpen;
        }

        public KBObjectReference GetCollapsibleCollapsedImage()
        {
            return ((FormDesignerPart)DesignPart).GetSettingsProperties<WebPanelDesignerSettings>().CollapsibleCollapsed;
        }

        public string GetIconThemeClass()
        {
            return ((FormDesignerPart)DesignPart).GetSettingsProperties<WebPanelDesignerSettings>().ClassSectionIcon;
        }

        public string GetCollapsedContainerThemeClass()
        {
            return ((FormDesignerPart)DesignPart).GetSettingsProperties<WebPanelDesignerSettings>().CollapsedContainerClass;
        }

        // Theme class taken from this node's own SectionClass property, not from the designer
        // settings.
        public string GetComponentThemeClass()
        {
            return SectionClass.ToString();
        }

        // Returns null in two cases: when no layout object is referenced, and when loading the
        // reference yields nothing.
        public Genexus.Common.Objects.WebPanel GetLayoutObjectWebPanel()
        {
            if (ResponsiveLayoutObject == null)
            {
                return null;
            }

            // The reference is loaded from the KB model of the design part, and the result is cast
            // to LayoutObject before the null check.
            var targetLayout = (LayoutObject)ResponsiveLayoutObject.Load(((FormDesignerPart)DesignPart).KBModel);
            if (targetLayout == null)
            {
                return null;
            }

            // The loaded layout must be a WebPanel, because this explicit cast throws for any
            // other LayoutObject subtype.
            return (Genexus.Common.Objects.WebPanel)targetLayout;
        }

        public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// The output is wrapped in generated-by opening and closing comments, with the layout
			// XML between them.
			var outputSource = new StringBuilder();
			outputSource.AppendGeneratedByComment(this);

			// The layout is read from a copy of the layout web panel's form document with no null
			// check on ResponsiveLayoutObject, so this path requires the property to be set to a
			// web panel whose form loads.
			XmlDocument wizardLayout = (XmlDocument)GetLayoutObjectWebPanel().WebForm.Document.Clone();
			// Looks up the wizard's main table inside the cloned document; a layout without that
			// table stops generation here.
			XmlNode wizardLayoutNode = GetWizardLayoutMainNode(wizardLayout);
			if (wizardLayoutNode == null)
			{
                // The error message joins two resource strings with the layout reference's text,
                // so the user can see which web panel lacked the table.
                throw new WebPanelDesignerException(Messages.PackageTestGenerationFailed + Messages.NoContentForLayoutObject + ResponsiveLayoutObject.ToString());
			}

			// The updates run in this fixed order and all edit the same cloned node in place, so
			// the layout web panel's own form document is left unchanged.
			ReplaceControlNames(wizardLayoutNode);
			UpdateUserControlSDT(wizardLayoutNode);
			UpdateMainTable(wizardLayoutNode);
			UpdateDescription(wizardLayoutNode);
			// This is the only step that takes webFormPart, so the attribute content it writes can
			// depend on the form being generated.
			UpdateAttributes(wizardLayoutNode, webFormPart);
			UpdateWizardStepComponent(wizardLayoutNode);
			UpdateWizardStandardActions(wizardLayoutNode);

			// InnerXml leaves out the matched table element itself, so only its children reach the
			// output.
			outputSource.Append(
						wizardLayoutNode.InnerXml);
			outputSource.AppendGeneratedByClosingComment();
			return outputSource.ToString();
		}

		// The XPath searches the whole document and takes the first table whose controlName is
		// exactly "TableMainWizard", without the _{InternalName} suffix the ControlDef template
		// adds. SelectSingleNode returns null when no such table exists, and GetAbstractWebForm
		// turns that into a WebPanelDesignerException.
		private XmlNode GetWizardLayoutMainNode(XmlDocument wizardLayout)
		{
			return wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
		}
	}
}
