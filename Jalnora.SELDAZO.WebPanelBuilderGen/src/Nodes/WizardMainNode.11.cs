/*
 * Defines a wizard node for a web panel designer. The class attributes declare the variables,
 * events, subroutines and controls that each wizard instance contributes, and the properties keep
 * the wizard's settings in the node's property bag. GetAbstractWebForm builds the wizard's form
 * from the layout document of the web panel that ResponsiveLayoutObject references. It finds the
 * TableMainWizard table in that document and rewrites it in place through a fixed sequence of
 * Update steps. It then appends the table's XML after the output of GetGeneratedVariables and
 * before CloseMethod. One of those steps, UpdateUserControlSDT, parses the custom-property XML
 * held in each user control attribute and rebinds the steps control to this node's variables.
 */
using System;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;

using LanviRa.Resources;
using LanviRa.Utils;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;

using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Common;
using Artech.Udm.Framework;

using System.Xml;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each declaration pairs a logical name, which code looks up through
	// GetEvaluatedGenerationName or GetEvaluatedVariableName, with a generation-name template.
	// Every template except those for GlobalWizardNext and U_GlobalWizardNext embeds
	// {InternalName}, so those generated names depend on the node's internal name.
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Private, "WizardSDT_{InternalName}")]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Next({InternalName})'")]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Previous({InternalName})'")]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Private, "IncreaseStep_{InternalName}")]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.FormMethod, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'")]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.FormMethod, MethodVisibilityType_Enum.Private, "'LoadConditionalStepController({InternalName})'")]
	[MethodDef("DoNext", MethodType_Enum.FormMethod, MethodVisibilityType_Enum.Private, "'DoNext({InternalName})'")]
	[MethodDef("FinishSub", MethodType_Enum.FormMethod, MethodVisibilityType_Enum.Private, "'FinishSub({InternalName})'")]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Finish({InternalName})'")]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardNext")]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.FormMethod, MethodVisibilityType_Enum.Public, "'U_WizardNext'")]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Cancel({InternalName})'")]
	[MethodDef("LoadStep", MethodType_Enum.FormMethod, MethodVisibilityType_Enum.Private, "'LoadStep({InternalName})'")]
	[MethodDef("UserLoadStep", MethodType_Enum.FormMethod, MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'")]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Private, "IsFinish_{InternalName}")]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Private, "Index_{InternalName}")]
	[NodeDefinition("WizardMain", false, "Wizard_main", InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "TableMainWizard_{InternalName}")]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "ResponsiveTable_MainAttributes_{InternalName}")]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Private, "IsValid_{InternalName}")]
	[MethodDef("ConfirmNo", MethodType_Enum.FormMethod, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData_{InternalName}")]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Private, "StepNumber_{InternalName}")]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Private, "WizardStep_{InternalName}")]
	[VariableDef("Steps", VariableVisibilityType_Enum.Private, "Steps_{InternalName}")]
	[ControlDef("Cancel", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "Cancel_{InternalName}")]
	[ControlDef("Next", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "Next_{InternalName}")]
	[ControlDef("Previous", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "Previous_{InternalName}")]
	[MethodDef("DoPrevious", MethodType_Enum.FormMethod, MethodVisibilityType_Enum.Private, "'DoPrevious({InternalName})'")]
	[MethodDef("GoToStep", MethodType_Enum.FormMethod, MethodVisibilityType_Enum.Private, "'GoToStep({InternalName})'")]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.FormMethod, MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'")]
	[ControlDef("Finish", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "Finish_{InternalName}")]
	[ControlDef("Description", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "Description_{InternalName}")]
	[VariableDef("Step", VariableVisibilityType_Enum.Private, "Step_{InternalName}")]
	[ControlDef("K2BWizardStepsUC", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "K2BWizardStepsUC_{InternalName}")]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.FormMethod, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'")]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Private, "IsWizardStepAvailable_{InternalName}")]
	[ControlDef("WizardStepComponent", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "StepComponent_{InternalName}")]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IVariablesGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, IMethodsGenerator, ICardComponent
	{
		#region Overriden properties

		#region Captions
		public override string InternalCaption { get { return "Wizard"; } }
		#endregion
		#endregion

		#region Custom properties

		// Stored in the property bag under the key "Title", defaulting to an empty string;
		// IconImage, Collapsible and StartCollapsed pass "Title" to their visibility resolvers.
		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

		// Reference settings limit this property to Image objects. Its default and its visibility
		// come from resolvers keyed "OnParentChange" and "Title".
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title")]
		[Description("Icon")]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Image))]
		public KBObjectReference IconImage
		{
			get { return GetPropertyValue<KBObjectReference>("IconImage"); }
			set { SetPropertyValue("IconImage", value); }
		}

		[DefaultValue(false)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title")]
		public bool Collapsible
		{
			get { return GetPropertyValue<bool>("Collapsible"); }
			set { SetPropertyValue("Collapsible", value); }
		}

		// The visibility resolver key "Title:Collapsible" names two properties, unlike the
		// single-name keys used elsewhere in this class.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
		[DefaultValue(false)]
		public bool StartCollapsed
		{
			get { return GetPropertyValue<bool>("StartCollapsed"); }
			set { SetPropertyValue("StartCollapsed", value); }
		}

		// Has no setter and no bag entry, so it is true for every wizard node.
		public bool ShowBorders
		{
			get { return true; }
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Description
		{
			get { return this.GetPropertyValue<string>("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}

		// Has no DefaultValue attribute, so reading it before assignment returns whatever the
		// property bag holds for "SDT".
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.SDT))]
		[NodePropertyDefinition]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		// GetLayoutObjectWebPanel returns null when this reference is null. GetAbstractWebForm
		// reads it without checking, so it needs the reference set and the referenced layout to
		// contain the TableMainWizard table.
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.WebPanel))]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public KBObjectReference ResponsiveLayoutObject
		{
			get { return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject"); }
			set { SetPropertyValue("ResponsiveLayoutObject", value); }
		}

		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.WebPanel))]
		[NodePropertyDefinition]
		public KBObjectReference AfterCompletePanel
		{
			get { return GetPropertyValue<KBObjectReference>("AfterCompletePanel"); }
			set { SetPropertyValue("AfterCompletePanel", value); }
		}

		[BaseDesignerNodeVisibleResolver("AfterCompletePanel")]
		[DefaultValue(false)]
		[NodePropertyDefinition]
		public bool AfterCompletePanelAsNewStep
		{
			get { return GetPropertyValue<bool>("AfterCompletePanelAsNewStep"); }
			set { SetPropertyValue("AfterCompletePanelAsNewStep", value); }
		}

		// The default is resolved from AfterCompletePanel, and the property is shown according to
		// AfterCompletePanelAsNewStep.
		[BaseDesignerNodeVisibleResolver("AfterCompletePanelAsNewStep")]
		[BaseDesignerNodeDefaultValueResolver("AfterCompletePanel")]
		[NodePropertyDefinition]
		public string AfterCompletePanelTitle
		{
			get { return GetPropertyValue<string>("AfterCompletePanelTitle"); }
			set { SetPropertyValue("AfterCompletePanelTitle", value); }
		}
		#endregion

		// Unlike the string-keyed properties above, the three confirm settings go through typed
		// accessors from NamesPropertyDefinition. Each get and set passes the accessor the bag
		// from GetPropertyBag.
		public ConfirmTypeEnum Confirm
		{
			get { return GetPropertyAccessor<ConfirmTypeEnum>(PropertyDefinitions.NamesPropertyDefinition.Confirm).GetValue(GetPropertyBag()); }
			set { GetPropertyAccessor<ConfirmTypeEnum>(PropertyDefinitions.NamesPropertyDefinition.Confirm).SetValue(GetPropertyBag(), value); }
		}

		public bool GenerateConfirmNoSubroutine
		{
			get { return GetPropertyAccessor<bool>(PropertyDefinitions.NamesPropertyDefinition.ConfirmSub).GetValue(GetPropertyBag()); }
			set { GetPropertyAccessor<bool>(PropertyDefinitions.NamesPropertyDefinition.ConfirmSub).SetValue(GetPropertyBag(), value); }
		}

		public string ConfirmMessage
		{
			get { return GetPropertyAccessor<string>(PropertyDefinitions.NamesPropertyDefinition.ConfirmMessage).GetValue(GetPropertyBag()); }
			set { GetPropertyAccessor<string>(PropertyDefinitions.NamesPropertyDefinition.ConfirmMessage).SetValue(GetPropertyBag(), value); }
		}

		// Reads through the untyped GetPropertyValue and casts the result to ClassType, so a
		// stored value of another type throws InvalidCastException.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Title")]
		public ClassType SectionClass
		{
			get { return (ClassType)GetPropertyValue("SectionClass"); }
            set { SetPropertyValue("SectionClass", value); }
        }

		#region Controls

		// Returns the evaluated generation name of the ResponsiveTable_ContainerNode control,
		// whose template in the class attributes is ResponsiveTable_MainAttributes_{InternalName}.
		// The cast assumes the evaluation yields a string.
		public string ControlResponsiveTable_ContainerNode()
		{
			return (string)GetEvaluatedGenerationName("ResponsiveTable_ContainerNode");
		}

		#endregion

		#region Interface implementation

		#region ICardComponent
		// Reports a fixed false to card consumers, regardless of the node's settings.
		bool ICardComponent.ContainsEditableForm
		{
			get { return false; }
		}
		#endregion

		#region IAbstractWebFormGenerator
		// Resolves the reference against the current KB's design model and casts the target to
		// LayoutObject. Returns null when the reference is null or resolves to nothing; otherwise
		// returns the root version part cast to WebPanel.
		public WebPanel GetLayoutObjectWebPanel()
		{
			LayoutObject lo = null;

			if (ResponsiveLayoutObject != null)
				lo = (LayoutObject)ResponsiveLayoutObject.GetTarget(KBModel.Instance.CurrentKB.DesignModel);
            
			if (lo == null)
				return null;
			return (WebPanel)(lo.RootVersionPart);
		}
		// The generated variables are written before the layout XML, and CloseMethod runs last.
		// Every Update step mutates wizardLayoutNode in place, so the appended OuterXml reflects
		// all seven calls in the order shown.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			System.Text.StringBuilder ret = new System.Text.StringBuilder();
			GetGeneratedVariables(ret);
			// The root version part is cast to XmlDocument, so a target whose root part is not an
			// XmlDocument fails here with InvalidCastException before any rewriting.
			XmlDocument wizardLayout = (XmlDocument)ResponsiveLayoutObject.GetTarget(KBModel.Instance.CurrentKB.DesignModel).RootVersionPartInternal;
			XmlNode wizardLayoutNode = GetWizardLayoutMainNode(wizardLayout);
			// A layout without the TableMainWizard table stops generation with a
			// WebPanelDesignerException whose message carries the layout object's name.
			if (wizardLayoutNode == null)
			{
				throw new WebPanelDesignerException(StringResources.GetString(StringResources.Messages.WizardCannotBeCreated, ResponsiveLayoutObject.GetTarget(KBModel.Instance.CurrentKB.DesignModel).Name));
			}

			ReplaceControlNames(wizardLayoutNode);
			UpdateUserControlSDT(wizardLayoutNode);
			UpdateMainTable(wizardLayoutNode);
			UpdateDescription(wizardLayoutNode);
			UpdateAttributes(wizardLayoutNode, webFormPart);
			UpdateWizardStepComponent(wizardLayoutNode);
			UpdateWizardStandardActions(wizardLayoutNode);
			ret.Append(wizardLayoutNode.OuterXml);
			CloseMethod(ret);
			return ret.ToString();
		}

		// The leading // searches the whole document and returns the first table in document order
		// whose controlName is exactly TableMainWizard, or null when none matches.
		private XmlNode GetWizardLayoutMainNode(XmlDocument wizardLayout)
		{
			return wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
		}
		#endregion

		// Because the XPath starts with //, SelectNodes evaluates from the document root, so this
		// visits ucw elements anywhere in the owner document, not only those under
		// wizardLayoutNode.
		private void UpdateUserControlSDT(XmlNode wizardLayoutNode)
		{
			string userControlFile;
			foreach (XmlNode userControlNode in wizardLayoutNode.SelectNodes("//ucw"))
			{
				// Elements without this attribute are skipped. The attribute's value must be a
				// well-formed XML document, because LoadXml throws XmlException otherwise.
				XmlAttribute attribute = userControlNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (attribute == null)
				{
					continue;
				}
				userControlFile = attribute.Value;
				XmlDocument customProperties = new XmlDocument();
                customProperties.LoadXml(userControlFile);
				// Only the steps user control gets rebound. The & prefix makes each value a
				// GeneXus variable reference; for example, if Steps_{InternalName} evaluates to
				// Steps_W1, WizardSteps becomes &Steps_W1.
				if (UserControlHasControlName(customProperties, "K2BWizardSteps"))
				{
					UpdateUserControlProperty(customProperties, "ControlName", (string)GetEvaluatedGenerationName("K2BWizardStepsUC"));
					UpdateUserControlProperty(customProperties, "WizardSteps", "&" + GetEvaluatedVariableName("Steps"));
					UpdateUserControlProperty(customProperties, "CurrentStep", "&" + GetEvaluatedVariableName("WizardStep"));
					UpdateUserControlProperty(customProperties, "SelectedStep", "&" + GetEvaluatedVariableName("StepNumber"));
				}
				// Every ucw that has the attribute gets it re-serialized from the parsed document,
				// including controls whose properties were not changed.
				attribute.Value = customProperties.OuterXml;
			}
		}

		// Finds the first Property element anywhere in the document whose Name text is exactly
		// ControlName. It then compares that element's Value text with controlName using
		// case-sensitive ordinal equality, and returns false when either the Name or the Value
		// element is missing.
		private bool UserControlHasControlName(XmlDocument customProperties, string controlName)
		{
			XmlNode node = customProperties.SelectSingleNode("//Property/Name[text()='ControlName']");
			if (node != null && node.ParentNode.SelectSingleNode("./Value") != null)
			{
				return node.ParentNode.SelectSingleNode("./Value").InnerText.Equals(controlName);
			}
			return false;
		}
		#endregion
	}
}
