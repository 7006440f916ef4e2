/*
 * Defines a designer node for a multi-step wizard in a web panel. The class attributes declare the
 * subroutines, events, variables and controls the node contributes, with each name built from a
 * template on {InternalName}. Most settings are kept in the node's property bag by key through
 * GetPropertyValue and SetPropertyValue, while the confirm settings live in
 * UncopiableNodeProperties via WizardPropertyDefinitions. GetAbstractWebForm loads the XML of the
 * web panel named by ResponsiveLayoutObject, finds its main wizard table, applies a fixed sequence
 * of update steps to that table, and wraps its markup between width and adaptive information.
 * GetLayoutObjectWebPanel resolves the same reference but returns null instead of throwing.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Consts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Types;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every generated name is a template on {InternalName}, so with an internal name of W1 the
	// StepNumber variable becomes StepNumber_W1 and the Next control becomes Next_W1. Two wizard
	// nodes with different internal names therefore get distinct members in the same panel.
	// ConfirmNo is the only definition here whose final argument is false.
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[MethodDef("DoNext", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'DoNext({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'DoPrevious({InternalName})'", true)]
	[MethodDef("GoToStep", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'GoToStep({InternalName})'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardNext", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_WizardNext'", true)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("LoadStep", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'LoadStep({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Previous({InternalName})'", true)]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Finish({InternalName})'", true)]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Next({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Cancel({InternalName})'", true)]
	[MethodDef("FinishSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'FinishSub({InternalName})'", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Public, "StepNumber_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.Public, "Step_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Public, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Public, "WizardStep_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.Public, "Steps_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Public, "IsFinish_{InternalName}", true)]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Public, "IsValid_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Public, "Index_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Public, "WizardSDT_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Public, "IncreaseStep_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Next_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Previous_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Finish_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Cancel_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "StepComponent_{InternalName}", true)]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "SELDAZOWizardStepsUC_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "TableMainWizard_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Public, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Description_{InternalName}", true)]
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		#region Public
		// A fixed caption, independent of Title or any other stored property.
		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "Wizard";
			}
		}

		// Stored under the key "Title". IconImage, Collapsible and StartCollapsed all name Title
		// in their visible-resolver attributes.
		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Title
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<string>("Title");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Title", value);
			}
		}

		// The default value is resolved against "OnParentChange", and visibility is resolved
		// against Title. The reference settings restrict the value to Image objects.
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(Image))]
		[BaseDesignerNodeVisibleResolver("Title")]
		[NodePropertyDefinition]
		[Description("Icon")]
		public KBObjectReference IconImage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<KBObjectReference>("IconImage");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("IconImage", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("Title")]
		public bool Collapsible
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<bool>("Collapsible");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Collapsible", (object)value);
			}
		}

		// The visible resolver lists both Title and Collapsible, separated by a colon, unlike the
		// single names used by the other properties.
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("Title:Collapsible")]
		public bool StartCollapsed
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<bool>("StartCollapsed");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("StartCollapsed", (object)value);
			}
		}

		// Has no setter and is not stored, so it is true for every wizard node.
		public bool ShowBorders
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		public string Description
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<string>("Description");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Description", value);
			}
		}

		// The reference is restricted to SDT objects by its KBObjectReferenceSettings.
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference SDT
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<KBObjectReference>("SDT");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("SDT", value);
			}
		}

		// GetAbstractWebForm dereferences this reference without a null check and casts it to
		// LayoutObject. It must therefore point to a layout web panel before generation runs.
		// GetLayoutObjectWebPanel tolerates it being unset.
		[KBObjectReferenceSettings(typeof(WebPanel))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public KBObjectReference ResponsiveLayoutObject
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ResponsiveLayoutObject", value);
			}
		}

		// The settings restrict the reference to WebPanel objects. AfterCompletePanelAsNewStep and
		// AfterCompletePanelTitle key their visibility and default value off this property.
		[KBObjectReferenceSettings(typeof(WebPanel))]
		[NodePropertyDefinition]
		public KBObjectReference AfterCompletePanel
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<KBObjectReference>("AfterCompletePanel");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("AfterCompletePanel", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("AfterCompletePanel")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool AfterCompletePanelAsNewStep
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<bool>("AfterCompletePanelAsNewStep");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("AfterCompletePanelAsNewStep", (object)value);
			}
		}

		// The default is resolved from AfterCompletePanel, and visibility from
		// AfterCompletePanelAsNewStep. This forms a chain of AfterCompletePanel, then AsNewStep,
		// then Title.
		[BaseDesignerNodeDefaultValueResolver("AfterCompletePanel")]
		[BaseDesignerNodeVisibleResolver("AfterCompletePanelAsNewStep")]
		[NodePropertyDefinition]
		public string AfterCompletePanelTitle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<string>("AfterCompletePanelTitle");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("AfterCompletePanelTitle", value);
			}
		}

		// Unlike the properties above, this one has no NodePropertyDefinition attribute. Its value
		// is read and written through the WizardPropertyDefinitions.Confirm definition against
		// UncopiableNodeProperties rather than the keyed property bag. GenerateConfirmNoSubroutine
		// and ConfirmMessage follow the same pattern.
		public ConfirmTypeEnum Confirm
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return WizardPropertyDefinitions.Confirm.GetValue(UncopiableNodeProperties);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				WizardPropertyDefinitions.Confirm.SetValue(UncopiableNodeProperties, value);
			}
		}

		public bool GenerateConfirmNoSubroutine
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return WizardPropertyDefinitions.GenerateConfirmNoSubroutine.GetValue(UncopiableNodeProperties);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				WizardPropertyDefinitions.GenerateConfirmNoSubroutine.SetValue(UncopiableNodeProperties, value);
			}
		}

		public string ConfirmMessage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return WizardPropertyDefinitions.ConfirmMessage.GetValue(UncopiableNodeProperties);
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				WizardPropertyDefinitions.ConfirmMessage.SetValue(UncopiableNodeProperties, value);
			}
		}

		// Visibility is resolved from "OnParentChange", and the default is resolved from Title.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Title")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public ClassType SectionClass
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The stored value is cast explicitly to ClassType, so a value of another type
				// under this key throws InvalidCastException.
				return (ClassType)this.GetPropertyValue("SectionClass");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("SectionClass", value);
			}
		}

		// Returns the generated name for the ResponsiveTable_ContainerNode control. By its
		// ControlDef template this is ResponsiveTable_MainAttributes_{InternalName}, for example
		// ResponsiveTable_MainAttributes_W1.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ControlResponsiveTable_ContainerNode()
		{
			return (string)this.GetControlValue("ResponsiveTable_ContainerNode");
		}
		#endregion

		#region ICardComponent
		// Reported as false for every wizard node.
		bool ICardComponent.ContainsEditableForm
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return false;
			}
		}
		#endregion

		#region Methods
		[MethodImpl(MethodImplOptions.NoInlining)]
		public WebPanel GetLayoutObjectWebPanel()
		{
			// The first null exit covers an unset reference.
			if (this.ResponsiveLayoutObject == null)
			{
				return null;
			}
			// The `as` cast yields null when the referenced object is not a LayoutObject, which
			// gives the second null exit below.
			LayoutObject webPanel = this.ResponsiveLayoutObject.Reference as LayoutObject;
			if (webPanel == null)
			{
				return null;
			}
			// A LayoutObject that is not a WebPanel makes this explicit cast throw
			// InvalidCastException rather than return null.
			return (WebPanel)webPanel;
		}

		// Produces the wizard's fragment of the abstract web form. The output is the initial
		// width, then the markup of the layout's main wizard table after rewriting, then the
		// adaptive information. An exception is thrown when the layout has no such table.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			StringBuilder stringBuilder = new StringBuilder();
			// Width information is written first, so it precedes the table markup in the returned
			// string.
			this.AddInitialWidthInPx(stringBuilder, this, base.UndefinedWidthInPx);
			// A missing reference here ends in a NullReferenceException, and a non-LayoutObject
			// reference ends in an InvalidCastException. Neither case is turned into the designer
			// exception raised below.
			XmlDocument xml = (XmlDocument)((LayoutObject)this.ResponsiveLayoutObject.Reference).GetXml();
			XmlNode wizardMainNode = this.GetWizardLayoutMainNode(xml);
			// A layout without the main wizard table is reported with the WEBPANEL_INVALID_WIZARD
			// message, which carries the layout's qualified name.
			if (wizardMainNode == null)
			{
				throw new WebPanelDesignerException(MessagesGetter.GetMessage("WEBPANEL_INVALID_WIZARD", this.ResponsiveLayoutObject.Reference.QualifiedName));
			}
			// Each step returns nothing and works on the same wizardMainNode, so any effect must
			// be applied to that node in place. This order is the order in which the changes land,
			// and none of the changes is read until OuterXml is taken after the last step.
			WizardMainNode.ReplaceControlNames(wizardMainNode);
			this.UpdateUserControlSDT(wizardMainNode);
			this.UpdateMainTable(wizardMainNode);
			this.UpdateDescription(wizardMainNode);
			// This is the only step that receives webFormPart; the others depend solely on the
			// node and this instance.
			this.UpdateAttributes(wizardMainNode, webFormPart);
			this.UpdateWizardStepComponent(wizardMainNode);
			this.UpdateWizardStandardActions(wizardMainNode);
			// OuterXml includes the table element itself as well as its children.
			stringBuilder.Append(wizardMainNode.OuterXml);
			this.AddAdaptiveInfo(stringBuilder);
			return stringBuilder.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private XmlNode GetWizardLayoutMainNode(XmlDocument wizardLayout)
		{
			// The XPath searches the whole document for table elements whose controlName attribute
			// is exactly "TableMainWizard". When several match, the first in document order is
			// returned. When none match, the result is null, which GetAbstractWebForm turns into
			// the WEBPANEL_INVALID_WIZARD exception.
			return wizardLayout.SelectSingleNode("//table[@controlName=\"TableMainWizard\"]");
		}
		#endregion
	}
}
