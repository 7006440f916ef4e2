/*
 * Defines the wizard node of the web panel designer, which builds the abstract web-form markup for
 * a multi-step wizard section. Its properties hold the title, icon, collapse behaviour,
 * description, data SDT, layout web panel and after-complete panel. The class attributes declare
 * the controls, variables and subroutines the node generates, and the Control and Event accessors
 * read back the generated names by attribute key. GetAbstractWebForm writes the property code,
 * loads the layout of the web panel in ResponsiveLayoutObject and locates its TableMainWizard
 * table. It then runs a fixed chain of update methods on that table and appends the table's XML
 * before closing the property code. The theme helpers read their values from the part's
 * WebPanelDesignerSettings.
 */
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Common.Framework.Commands;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each ControlDef, VariableDef and MethodDef is the key that
	// GetOutputValue looks up. The last argument is the name template, and it embeds
	// {InternalName} so that two wizards on one panel get distinct names. Quoted names such as
	// 'DoNext({InternalName})' are subroutines, while names ending in .Click bind to a control's
	// click event.
	[NodeDefinition("WizardMain", false,
		"LanviRa.Resources.Icons, Wizard_Main", typeof(Icons),
		InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardNext")]
	[MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_LoadStep({InternalName})'")]
	[MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'DoNext({InternalName})'")]
	[MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'LoadStep({InternalName})'")]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'LoadConditionalStepController({InternalName})'")]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_InitializeWizardSDT({InternalName})'")]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Public, "WizardSDT_{InternalName}")]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_BeforeComplete({InternalName})'")]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Public, "IncreaseStep_{InternalName}")]
	[MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'GoToStep({InternalName})'")]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_AfterComplete({InternalName})'")]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "TextBlock_Title_{InternalName}.Click")]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'ToggleCollapsibleSection({InternalName})'")]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Public, "IsFinish_{InternalName}")]
	[ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "TableMainWizard_{InternalName}")]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "ResponsiveTable_MainAttributes_{InternalName}")]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Public, "IsValid_{InternalName}")]
	[ControlDef("TitleTextblock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "TextBlock_Title_{InternalName}")]
	[ControlDef("Icon", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "Icon_{InternalName}")]
	[ControlDef("TitleContainerTable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "TitleContainerTable_{InternalName}")]
	[ControlDef("TitleCell", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "TitleCell_Title_{InternalName}")]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Public, "IsWizardStepAvailable_{InternalName}")]
	[VariableDef("Steps", VariableVisibilityType_Enum.Public, "Steps_{InternalName}")]
	[VariableDef("Step", VariableVisibilityType_Enum.Public, "Step_{InternalName}")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData_{InternalName}")]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Public, "Index_{InternalName}")]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Public, "StepNumber_{InternalName}")]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Public, "WizardStep_{InternalName}")]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "SELDAZOWizardStepsUC_{InternalName}")]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_WizardNext'")]
	[ControlDef("WizardStepComponent", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "StepComponent_{InternalName}")]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Next({InternalName})'")]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Finish({InternalName})'")]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Cancel({InternalName})'")]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Previous({InternalName})'")]
	[MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'DoPrevious({InternalName})'")]
	[ControlDef("Description", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "Description_{InternalName}")]
	[ControlDef("CollapsibleImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "CollapsibleImage_{InternalName}")]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "CollapsibleImageContainer_{InternalName}")]
	[ControlDef("Cancel", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "Cancel_{InternalName}")]
	[ControlDef("Next", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "Next_{InternalName}")]
	[ControlDef("Finish", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "Finish_{InternalName}")]
	[ControlDef("Previous", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "Previous_{InternalName}")]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "CollapsibleImage_{InternalName}.Click")]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands,
		IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		public override string InternalCaption => "Wizard";
        
        // Title is also the visibility resolver key for IconImage and Collapsible, and the
        // default-value resolver key for SectionClass.
        [NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		// Only Image objects can be referenced here. Visibility follows Title, and the default is
		// recomputed through the OnParentChange resolver.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Image))]
		[Description("Icon")]
		[BaseDesignerNodeVisibleResolver("Title")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public KBObjectReference IconImage
		{
			get { return GetPropertyValue<KBObjectReference>("IconImage"); }
			set { SetPropertyValue("IconImage", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("Title")]
		public bool Collapsible
		{
			get { return GetPropertyValue<bool>("Collapsible"); }
			set { SetPropertyValue("Collapsible", value); }
		}

		// The resolver argument "Title:Collapsible" names two properties, so StartCollapsed
		// depends on both Title and Collapsible.
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { SetPropertyValue("StartCollapsed", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		// The reference is restricted to SDT objects.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		// GetAbstractWebForm takes its wizard layout from this web panel, and
		// GetLayoutObjectWebPanel returns null while it is unset.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(WebPanel))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public KBObjectReference ResponsiveLayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject"); }
			set { SetPropertyValue("ResponsiveLayoutObject", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(WebPanel))]
		public KBObjectReference AfterCompletePanel
		{
			get { return GetPropertyValue<KBObjectReference>("AfterCompletePanel"); }
			set { SetPropertyValue("AfterCompletePanel", value); }
		}

		// Visibility follows AfterCompletePanel, so this flag is shown only in relation to that
		// panel's setting.
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("AfterCompletePanel")]
		public bool AfterCompletePanelAsNewStep
		{
			get { return GetPropertyValue<bool>("AfterCompletePanelAsNewStep"); }
			set { SetPropertyValue("AfterCompletePanelAsNewStep", value); }
		}

		// The default value is resolved from AfterCompletePanel, and visibility follows
		// AfterCompletePanelAsNewStep.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("AfterCompletePanel")]
		[BaseDesignerNodeVisibleResolver("AfterCompletePanelAsNewStep")]
		public string AfterCompletePanelTitle
		{
			get { return GetPropertyValue<string>("AfterCompletePanelTitle"); }
			set { SetPropertyValue("AfterCompletePanelTitle", value); }
		}

		// The stored value is cast to ClassType, and GetComponentThemeClass hands its ToString()
		// to callers as the theme class name.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Title")]
		[Category("Appearance")]
		public ClassType SectionClass
		{
			// GetPropertyValue is untyped here, so the stored value must be a ClassType, or the
			// cast throws InvalidCastException.
			get{ return (ClassType)GetPropertyValue("SectionClass"); }
			set { SetPropertyValue("SectionClass", value); }
		}

		// Each Control accessor returns the generated name for one ControlDef key. A key that
		// differs from the attribute, even only in case such as "TitleTextblock", does not find
		// the declared entry.
		public string ControlResponsiveTable_ContainerNode()
		{
			return (string)GetOutputValue("ResponsiveTable_ContainerNode");
		}

		public string ControlTitleCell()
		{
			return (string) GetOutputValue("TitleCell");
		}

		public string ControlTitleContainerTable()
		{
			return (string)GetOutputValue("TitleContainerTable");
		}

		public string ControlIcon()
		{
			return (string)GetOutputValue("Icon");
		}

		public string ControlTitleTextBlock()
		{
			return (string)GetOutputValue("TitleTextblock");
		}

		public string ControlCollapsibleImageContainer()
		{
			return (string)GetOutputValue("CollapsibleImageContainer");
		}
		public string ControlCollapsibleImage()
		{
			return (string)GetOutputValue("CollapsibleImage");
		}

		// Unlike the other accessors, this one looks up the key held in TableMainWizadInLayoutName
		// rather than a literal string.
		public string ControlAttributesContainerTable()
		{
			return (string)GetOutputValue(TableMainWizadInLayoutName);
		}

		// Returns the generated name of the ToggleCollapsibleSection subroutine, which is the name
		// other generated code would call.
		public string EventToggleSubroutine()
		{
			return (string)GetOutputValue("ToggleSubroutine");
		}

		// Every settings helper below casts Part to FormDesignerPart, so calling them on a node
		// whose Part has another type throws InvalidCastException.
		public KBObjectReference GetCollapsibleOpenImage()
		{
			return UserSettingsHelper.GetCollapsibleOpenImage(((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>());
		}

		public KBObjectReference GetCollapsibleCollapsedImage()
		{
			return UserSettingsHelper.GetCollapsibleClosedImage(((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>());
		}

		public string GetIconThemeClass()
		{
			return UserSettingsHelper.GetIconThemeClass(((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>());
		}

		public string GetCollapsedContainerThemeClass()
		{
			return UserSettingsHelper.GetCollapsedContainerThemeClass(((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>());
		}

		public string GetComponentThemeClass()
		{
			return SectionClass.ToString();
		}

		// Returns null in two cases: when no layout object is referenced, and when the factory
		// yields no layout object for the reference.
		public Jalnora.Genexus.Common.Objects.WebPanel GetLayoutObjectWebPanel()
		{
			if(ResponsiveLayoutObject != null)
			{
				LayoutObject layoutObject = LayoutObjectFactory.GetLayoutObject(KBUtils.GetKBObject(ResponsiveLayoutObject), Part.KB);
				
				if(layoutObject != null)
					return (Jalnora.Genexus.Common.Objects.WebPanel)layoutObject.KBObject;

				return null;
			}
			return null;
		}

		// Builds the node's abstract form as opening property code, then the edited wizard table's
		// XML, then closing property code. Only mainWizard is appended, so anything else in the
		// layout document is left out of the result.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{			
			StringBuilder sb = new StringBuilder();			
			WritePropertiesCode(sb, this);

			XmlDocument wizardLayout;
			// The layout XML comes from the web panel named in ResponsiveLayoutObject, which is
			// resolved against this part's KB.
			wizardLayout = LayoutUtils.GetLayoutCode(LayoutObjectFactory.GetLayoutObject(KBUtils.GetKBObject(ResponsiveLayoutObject), Part.KB));

			XmlNode mainWizard = GetWizardLayoutMainNode(wizardLayout);
			// A layout without a TableMainWizard table stops generation with a
			// WebPanelDesignerException. Its message carries the layout object's name, formatted
			// into the Layout_ThemesNotCompatibleWizard resource string.
			if (mainWizard == null)
				throw new WebPanelDesignerException(string.Format(KbaseStringsRes.Layout_ThemesNotCompatibleWizard, KBUtils.GetKBObject(ResponsiveLayoutObject, Part.KB).Name));

			// Each Update call edits mainWizard in place, and webFormPart is passed only to
			// UpdateAttributes.
			ReplaceControlNames(mainWizard);
			UpdateUserControlSDT(mainWizard);
			UpdateMainTable(mainWizard);
			UpdateDescription(mainWizard);
			UpdateAttributes(mainWizard, webFormPart);
			UpdateWizardStepComponent(mainWizard);
			UpdateWizardStandardActions(mainWizard);

			// OuterXml includes the table element itself as well as its children.
			sb.Append(mainWizard.OuterXml);
			
			WritePropertiesCodeEnd(sb);

			return sb.ToString();
		}

		private XmlNode GetWizardLayoutMainNode(XmlDocument wizardLayout)
		{
			// The // axis searches the whole document and returns the first matching table in
			// document order, or null when none matches; GetAbstractWebForm turns that null into
			// an exception.
			return wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
		}
	}
}
