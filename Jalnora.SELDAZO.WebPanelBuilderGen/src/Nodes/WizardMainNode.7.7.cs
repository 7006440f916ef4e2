/*
 * Generates a designer node that adds a step-by-step wizard to a generated web panel. The class
 * attributes declare the wizard's methods, controls and variables as name templates. The interface
 * members supply default properties, commands and method lists, and they write the node's abstract
 * web form. The layout work centres on the shared _modifiedLayoutObjectXmlDoc. GetLayoutObject
 * loads a layout template into it and records the web form reference names, then
 * ComposeLayoutObject inserts one control per entry of _wizardControlList and wires the buttons.
 * Finally UpdateLayoutAttributes fills in the substitution values, so GetLayoutObject has to run
 * before the compose and binding steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.ComponentModel;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common.Diagnostics;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Util;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects.Patterns;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.Layouts;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Data.Search;
using Jalnora.Architecture.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// In every template below, {InternalName} stands for the node's internal name, and
	// getMethodGenerator fills it in for the MethodDef entries. For example, "Next" on a node
	// named W1 yields 'Next(W1)'. Only the entries marked Optional can ever be returned by
	// GetMethodsList.
	[NodeDefinition("WizardMain", false, "LanviRa.Resources.Icons, Wizard_Main", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]

	#region Methods

	[MethodDef("Finish", MethodType_Enum.Public, MethodVisibilityType_Enum.NotImplemented, "'Finish({InternalName})'", true)]
	[MethodDef("Next", MethodType_Enum.Public, MethodVisibilityType_Enum.NotImplemented, "'Next({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Public, MethodVisibilityType_Enum.NotImplemented, "'Previous({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.Public, MethodVisibilityType_Enum.NotImplemented, "'Cancel({InternalName})'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Protected, MethodVisibilityType_Enum.NotImplemented, "'LoadConditionalStepController({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Protected, MethodVisibilityType_Enum.Optional, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("LoadStep", MethodType_Enum.Protected, MethodVisibilityType_Enum.NotImplemented, "'LoadStep({InternalName})'", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.Protected, MethodVisibilityType_Enum.Optional, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("GoToStep", MethodType_Enum.Protected, MethodVisibilityType_Enum.NotImplemented, "'GoToStep({InternalName})'", true)]
	[MethodDef("DoNext", MethodType_Enum.Protected, MethodVisibilityType_Enum.NotImplemented, "'DoNext({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.Protected, MethodVisibilityType_Enum.NotImplemented, "'DoPrevious({InternalName})'", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Protected, MethodVisibilityType_Enum.NotImplemented, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Protected, MethodVisibilityType_Enum.Optional, "'U_WizardNext'", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Public, MethodVisibilityType_Enum.NotImplemented, "GlobalEvents.SELDAZO_WizardNext", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Public, MethodVisibilityType_Enum.NotImplemented, "CollapsibleImage_{InternalName}.Click", true)]
	[MethodDef("TitleClick", MethodType_Enum.Public, MethodVisibilityType_Enum.NotImplemented, "TextBlock_Title_{InternalName}.Click", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Protected, MethodVisibilityType_Enum.Optional, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Protected, MethodVisibilityType_Enum.Optional, "'U_AfterComplete({InternalName})'", true)]

	#endregion Methods

	#region Controls

	[ControlDef("TitleTextblock", ControlType_Enum.Attribute, ControlVisibilityType_Enum.NotImplemented, "TextBlock_Title_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.Attribute, ControlVisibilityType_Enum.NotImplemented, "TitleCell_Title_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Grid, ControlVisibilityType_Enum.NotImplemented, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.Grid, ControlVisibilityType_Enum.NotImplemented, "TableMainWizard_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.Attribute, ControlVisibilityType_Enum.NotImplemented, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.Attribute, ControlVisibilityType_Enum.NotImplemented, "CollapsibleImage_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.Attribute, ControlVisibilityType_Enum.NotImplemented, "Description_{InternalName}", true)]
	[ControlDef("Icon", ControlType_Enum.Attribute, ControlVisibilityType_Enum.NotImplemented, "Icon_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.Attribute, ControlVisibilityType_Enum.NotImplemented, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.Attribute, ControlVisibilityType_Enum.NotImplemented, "Finish_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.Attribute, ControlVisibilityType_Enum.NotImplemented, "Previous_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.Attribute, ControlVisibilityType_Enum.NotImplemented, "Cancel_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.Attribute, ControlVisibilityType_Enum.NotImplemented, "Next_{InternalName}", true)]
	[ControlDef("SELDAZOWizardStepsUC", ControlType_Enum.Attribute, ControlVisibilityType_Enum.NotImplemented, "SELDAZOWizardStepsUC_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.Attribute, ControlVisibilityType_Enum.NotImplemented, "StepComponent_{InternalName}", true)]


	#endregion Controls

	#region Variables

	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.NotImplemented, "IsValid_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.NotImplemented, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.NotImplemented, "Step_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.NotImplemented, "WizardSDT_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.NotImplemented, "IsFinish_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.NotImplemented, "Steps_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.NotImplemented, "StepNumber_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.NotImplemented, "Index_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.NotImplemented, "WizardData_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.NotImplemented, "WizardStep_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.NotImplemented, "IncreaseStep_{InternalName}", true)]

	#endregion Variables
	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator, ICardComponent
	{
		#region Variables

		// Holds one metadata entry per wizard step control. The first entry drives the
		// single-value substitutions in UpdateLayoutAttributes and UpdateTable, which index it
		// directly, so those paths need the list to be non-empty.
		protected List<WizardControlMetadata> _wizardControlList;
		// AddFirstConditionForManageButton acts only when this list holds more than one entry, and
		// it then uses only the first one.
		protected List<WizardControlMetadata> _previousControlList;

		#endregion

		public override void Initialize(object parentNode)
		{
			base.Initialize(parentNode);
		}

		#region Private Methods

		// Scans every MethodDef attribute on the runtime type and expands the name template of the
		// one whose ID matches. If several entries match, the last one wins. An unknown ID returns
		// the empty string, which CheckValidMethodId reads as meaning there is no method. For
		// example, ("GoToStep", "W1") returns 'GoToStep(W1)'.
		private string getMethodGenerator(string methodId, string internalName)
		{
			string methodName = string.Empty;
			foreach (MethodDefAttribute method in Attribute.GetCustomAttributes(GetType(), typeof(MethodDefAttribute)))
			{
				if (method.ID == methodId)
					methodName = TemplateProcessor.Process(method.NameTemplate, new Dictionary<string, object>() { { "InternalName", internalName } });
			}
			return methodName;
		}

		#endregion Private Methods

		#region Public Methods

		// The wizard parameters are set only after the base write check succeeds, so a rejected
		// write leaves them untouched. The base result is passed back unchanged.
		public override bool OnBeforeWrite()
		{

			bool result = base.OnBeforeWrite();

			if (result)
				SetWizardParameters();

			return result;
		}

		#endregion

		#region IAbstractWebFormGenerator Members

		// Passed to WritersHelper when the abstract web form is generated. GetDefaultValues sets
		// it to the resource default name.
		[Description("The name of the variable used to set the state of each step.")]
		public string CardIndexSlotName { get; set; }

		// Delegates the whole generation to WritersHelper and passes whatever CardIndexSlotName
		// holds at call time.
		string IAbstractWebFormGenerator.AbstractWebFormGenerator(GeneratorType_Enum generatorType)
		{
			return WritersHelper.AbstractWebFormGenerator(this, generatorType, CardIndexSlotName);
		}
		#endregion

		#region INodeGetDefaultValue Members

		// Registers the layout, border and validation properties and the three section class
		// properties, whatever nodeID is passed. It then adds the default wizard layout reference,
		// and it always reports success.
		bool INodeGetDefaultValue.GetDefaultValues(string nodeID)
		{
			AddProperty(Settings.UseDesktopLayout);
			AddProperty(Settings.UseDottedTableBorders);
			AddProperty(Settings.EnableValidation);
			AddProperty(Settings.DisplayValidationErrors);
			AddComplexProperty(Settings.AttributesSectionWithTitleDefaultClass);
			AddComplexProperty(Settings.AttributesSectionWithoutTitleDefaultClass);
			AddComplexProperty(Settings.AttributesSectionDefaultBootstrapClass);

			// The default layout reference is paired with the check IsObjectABasicLayout and with
			// the no-wizard message, so a candidate object that is not a basic layout is flagged
			// rather than silently accepted.
			AddDefaultReferenceWithAssert<KBObject>(Settings.WizardMainLayoutObject, Messages.PELRETECNoWizardImplemented, o => IsObjectABasicLayout(o));

			CardIndexSlotName = strings.WIZARD_CARD_INDEX_SLOT_DEFAULT_NAME;

			return true;
		}

		// Acts only for the event-is-condition node id. It takes the root's first Attributes child
		// and that child's abstract web form for the current entry point object. When that form
		// exists and has no master page, bound action controls default to not conditionally
		// visible.
		private void GetConditionDefaultValues(string nodeID)
		{
			if (nodeID == NodeId.WebTableEvent_Control_EventIsCondition)
			{
				AttributesNode attributesNode = Model.GetRootNode().GetFirstChildByType(NodeId.Attributes) as AttributesNode;
				AbstractWebFormPart abstractWebFormPart = attributesNode.GetAbstractWebForm(CatalogCombinedData.GetInstance().EntryPointObject);

				if ((abstractWebFormPart != null) && (string.IsNullOrEmpty(abstractWebFormPart.WebForm.Master)))
				{
					AddDefaultValue(Settings.BoundActionControlConditionalVisibility, false);
				}
			}
		}

		#endregion

		#region IGetCommands members

		// Switches the node to plain control generation with protected generated methods.
		// QueryStatus offers the command only when events are not conditional and the node is not
		// already in GenerateControls mode, so running the command disables it.
		class GenerateControlsCommand : ICommandExecutor
		{
			public string Identifier
			{
				get { return WellKnownCommands.GenerateControls; }
			}

			public void Execute(ICommand command)
			{
				command.Node.WriteProperty(Settings.SELDAZOControlMethod, WellKnownMethodsTypes.GenerateControls);
				command.Node.WriteProperty(Settings.SELDAZOGeneratedMethod, WellKnownMethodsState.Protected);
			}

			public bool QueryStatus(ICommand command)
			{
				return !command.Node.ReadProperty<bool>(Settings.EventsAreConditional) &&
				   ((string)command.Node.ReadPropertyValueWithDefault(Settings.SELDAZOControlMethod) != WellKnownMethodsTypes.GenerateControls);
			}
		}

		// Mirror of GenerateControlsCommand for conditional events. Because the two QueryStatus
		// checks test EventsAreConditional in opposite ways, at most one of the two commands is
		// ever enabled for a node.
		class GenerateConditionalControlsCommand : ICommandExecutor
		{
			public string Identifier
			{
				get { return WellKnownCommands.GenerateConditionalControls; }
			}

			public void Execute(ICommand command)
			{
				command.Node.WriteProperty(Settings.SELDAZOControlMethod, WellKnownMethodsTypes.GenerateControlsConditional);
				command.Node.WriteProperty(Settings.SELDAZOGeneratedMethod, WellKnownMethodsState.Protected);
			}

			public bool QueryStatus(ICommand command)
			{
				return command.Node.ReadProperty<bool>(Settings.EventsAreConditional) &&
				   ((string)command.Node.ReadProperty(Settings.SELDAZOControlMethod) != WellKnownMethodsTypes.GenerateControlsConditional);
			}
		}

		#endregion

		#region IVariablesGenerator Members

		// Each of these MethodState_Enum properties records the generation state of one wizard
		// variable, as its description says. The setting is stored per variable, so each variable
		// can be switched independently of the others.
		[Description("The variable will hold a value that tells if the wizard is finish."), Category("IVariablesGenerator")]
		public MethodState_Enum IsFinishVariableGenerator { get; set; }

		[Description("The variable will hold a value that tells if the wizard is valid."), Category("IVariablesGenerator")]
		public MethodState_Enum IsValidWizardVariableGenerator { get; set; }

		[Description("The variable will hold the states of the wizard's steps."), Category("IVariablesGenerator")]
		public MethodState_Enum StepNumberVariableGenerator { get; set; }

		[Description("The variable will hold a sdt records of all steps."), Category("IVariablesGenerator")]
		public MethodState_Enum StepsVariableGenerator { get; set; }

		[Description("The variable will hold a sdt record that contains data for the wizard."), Category("IVariablesGenerator")]
		public MethodState_Enum WizardDataVariableGenerator { get; set; }

		[Description("The variable will hold a sdt record for the wizard step indicator."), Category("IVariablesGenerator")]
		public MethodState_Enum WizardStepVariableGenerator { get; set; }

		[Description("The variable will hold a value that tells if the wizard triggers an event that increments the step."), Category("IVariablesGenerator")]
		public MethodState_Enum IncreaseStepVariableGenerator { get; set; }

		[Description("The variable will create an index variable."), Category("IVariablesGenerator")]
		public MethodState_Enum AuxIndexVariableGenerator { get; set; }

		[Description("The variable will hold the wizard step data to be validated."), Category("IVariablesGenerator")]
		public MethodState_Enum WizardStepsDataVariableGenerator { get; set; }

		[Description("The variable will hold the wizard object data while the validation process."), Category("IVariablesGenerator")]
		public MethodState_Enum WizardSDTVariableGenerator { get; set; }

		#endregion

		#region IMethodGenerator Members

		// Converts the visibility state to MethodState_Enum through its underlying integer. The
		// value is formatted as a number and parsed back, so a state with value 2 becomes
		// whichever MethodState_Enum member has value 2. The two enums must therefore keep
		// matching numeric values.
		public MethodState_Enum GetMethodGenerator(string methodId)
		{
			return (MethodState_Enum)Enum.Parse(typeof(MethodState_Enum), ((int)((INodeIsVisibleProperty)this).GetKBMethodStateInternal(methodId)).ToString());

		}
		#endregion

		#region INodeIsVisibleProperty Members

		// Returns true when the property descriptor resolved for type maps to a property that
		// exists on this node, and false when GetProperty yields null.
		bool INodeIsVisibleProperty.GetKBPropertyState(string type)
		{
			return this.GetProperty(NodeDescriptorUtility.GetPropertyDescriptor(this.Model, type)) == null ? false : true;
		}

		// Exposes the internal method state unchanged, and GetMethodGenerator builds on this same
		// internal state.
		INodeIsVisibleProperty.IsVisible_Enum INodeIsVisibleProperty.GetKBMethodState(string methodId)
		{
			return ((INodeIsVisibleProperty)this).GetKBMethodStateInternal(methodId);
		}

		#endregion
		#region IDynamicMethodsGenerator Members

		// The dynamic methods offered for this node are exactly its conditional override methods.
		List<DynamicMethodMetadata> IDynamicMethodsGenerator.GetDynamicMethodsList()
		{
			return GetConditionalOverrideMethodList();
		}

		// Only a call where the id equals the parent id adds a dynamic method, marked Descriptive.
		// Any other id pair is ignored.
		void IDynamicMethodsGenerator.ProcessDynamicMethod(string id, string parentId)
		{
			if (id == parentId)
			{
				((IDynamicMethodsGenerator)this).AddDynamicMethodInternal(MethodState_Enum.Descriptive);
			}
		}

		#endregion

		#region IMethodsNodeGenerator Members
		// Collects every MethodDef declared for the type and keeps only the Optional ones whose
		// generator state is Implemented. NotImplemented entries such as Next or Finish are never
		// returned. An Optional entry such as InitializeWizardSDT appears only once it is
		// implemented.
		public List<MethodDefAttribute> GetMethodsList()
		{
			List<MethodDefAttribute> methodList = new List<MethodDefAttribute>();
			GetMethodList(GetType(), methodList);
			List<MethodDefAttribute> returnMethodList = new List<MethodDefAttribute>();
			foreach (MethodDefAttribute method in methodList)
			{
				if (method.VisibilityType == MethodVisibilityType_Enum.Optional)
				{
					if (GetMethodGenerator(method.ID) == MethodState_Enum.Implemented)
						returnMethodList.Add(method);

				}
			}
			return returnMethodList;
		}
		#endregion


		#region Wizard Methods

		// Looks only at the direct Attributes child of the given node. Default becomes the quoted
		// default content, so Name becomes 'Name'. Variable becomes the variable name resolved
		// from the id, and Class is copied as is. Attributes with no name or no Value child are
		// left unchanged.
		void SetAttributes(WizardControlMetadata wizardMetaData, XmlNode node)
		{

			XmlNode attributesNode = node.SelectSingleNode("Attributes");

			if (attributesNode != null)
			{
				XmlNodeList attributeList = attributesNode.SelectNodes("Attribute");

				foreach (XmlNode attribute in attributeList)
				{
					if (attribute.Attributes["name"] != null)
					{
						if (attribute.Attributes["name"].Value == "Default")
						{
							if (attribute.SelectSingleNode("Value") != null)
							{
								attribute.SelectSingleNode("Value").InnerText = "'" + wizardMetaData.DefaultContent + "'";
							}
						}
						else if (attribute.Attributes["name"].Value == "Variable")
						{
							if (attribute.SelectSingleNode("Value") != null)
							{
								attribute.SelectSingleNode("Value").InnerText = GetVariableNameFromId(wizardMetaData.VariableId);
							}
						}

						else if (attribute.Attributes["name"].Value == "Class")
						{
							if (attribute.SelectSingleNode("Value") != null)
							{
								attribute.SelectSingleNode("Value").InnerText = wizardMetaData.Class;
							}
						}


					}
				}

			}
		}

		// For every control named after WizardStepComponent, writes WizardIcon into its first Icon
		// attribute. Controls without such an attribute are skipped.
		void UpdateIconSource()
		{
			XmlNodeList layoutNodeList = _modifiedLayoutObjectXmlDoc.SelectNodes("//Control[string(ControlName/Name)='" + WizardStepComponent + "']");
			foreach (XmlNode node in layoutNodeList)
			{
				XmlNodeList attributesList = node.SelectNodes("Attributes/Attribute[@descriptor='Icon']");

				if (attributesList.Count == 0)
					continue;

				XmlNode attribute = attributesList[0];

				if (attribute.Attributes["name"] != null)
				{
					if (attribute.SelectSingleNode("Value") != null)
					{
						attribute.SelectSingleNode("Value").InnerText = WizardIcon;
					}
				}

			}

		}

		// Works the same way as UpdateIconSource, but for the first CollapsibleIcon attribute,
		// which receives CollapsedIcon.
		void UpdateCollapsibleImageSource()
		{
			XmlNodeList layoutNodeList = _modifiedLayoutObjectXmlDoc.SelectNodes("//Control[string(ControlName/Name)='" + WizardStepComponent + "']"); 
			foreach (XmlNode node in layoutNodeList)
			{
				XmlNodeList attributesList = node.SelectNodes("Attributes/Attribute[@descriptor='CollapsibleIcon']");

				if (attributesList.Count == 0)
					continue;

				XmlNode attribute = attributesList[0];

				if (attribute.Attributes["name"] != null)
				{
					if (attribute.SelectSingleNode("Value") != null)
					{
						attribute.SelectSingleNode("Value").InnerText = CollapsedIcon;
					}
				}

			}

		}

		// Returns false only for a null step. Otherwise it returns true even when nothing is
		// replaced. Both paths start with //, so the search runs over the whole owner document and
		// not just the step. A ContentControl value is replaced only when it equals the variable
		// name resolved from VariableId.
		bool UpdateStepVariable(XmlNode step, string VariableValue, string VariableId)
		{
			if (step == null)
				return false;

			XmlNodeList structureList = step.SelectNodes("//Structure");
			foreach (XmlNode node in structureList)
			{
				XmlNodeList attributesList = node.SelectNodes("//Attribute[@descriptor='ContentControl']");

				if (attributesList.Count == 0)
					continue;

				XmlNode attributes = attributesList[0];
				{

					if (attributes.Attributes["name"] != null)
					{
						if (attributes.SelectSingleNode("Value") != null)
						{
							if (GetVariableNameFromId(VariableId) == attributes.SelectSingleNode("Value").InnerText)
							{
								attributes.SelectSingleNode("Value").InnerText = VariableValue;
							}
						}
					}

				}
			}
			return true;
		}


		// Returns false when the document has no Structure element or no ControlDefaultValue
		// attribute. Otherwise every such attribute whose value equals the default content gets
		// wrapped in single quotes, for example Name becomes 'Name'. Attributes with other values
		// are left alone.
		bool UpdateDefaultValue(WizardControlMetadata wizardMetaData)
		{
			XmlNode wizardNode = _modifiedLayoutObjectXmlDoc.SelectSingleNode("//Structure");
			if (wizardNode == null)
				return false;

			XmlNodeList attributesList = wizardNode.SelectNodes("//Attribute[@descriptor='ControlDefaultValue']");

			if (attributesList.Count == 0)
				return false;

			foreach (XmlNode attributes in attributesList)
			{

				if (attributes.Attributes["name"] != null)
				{
					if (attributes.SelectSingleNode("Value") != null)
					{
						if (wizardMetaData.DefaultContent == attributes.SelectSingleNode("Value").InnerText)
						{
							attributes.SelectSingleNode("Value").InnerText = "'" + wizardMetaData.DefaultContent + "'";
						}
					}
				}

			}
			return true;
		}


		// Only the first attribute named Method in the document is examined. Its value is replaced
		// only when it still holds MethodId exactly, and a value that differs is kept, yet the
		// method still returns true.
		bool UpdateMethod(string MethodId, string VariableValue)
		{
			XmlNode wizardNode = _modifiedLayoutObjectXmlDoc.SelectSingleNode("//Structure");
			if (wizardNode == null)
				return false;

			XmlNodeList attributesList = wizardNode.SelectNodes("//Attribute[string(Name)='Method']");

			if (attributesList.Count == 0)
			{
				// When methodId is empty means that there is no substitution for a method attribute.
				if (String.IsNullOrEmpty(MethodId))
				{
					return true;
				}
				else
				{
					return false;
				}

			}

			XmlNode attributes = attributesList[0];

			if (attributes.SelectSingleNode("Value") != null)
			{
				XmlNode ValueXmlNode = attributes.SelectSingleNode("Value");
				if (MethodId == ValueXmlNode.InnerText)
				{
					ValueXmlNode.InnerText = VariableValue;
				}
			}

			return true;
		}

		// Works recursively. The node is detached from its parent when a Control query from that
		// parent finds any Control, and the method climbs to remove ancestors when the queries
		// find none. Passing parentNode only stops the final upward call.
		void DeleteNode(XmlNode nodeToRemove, XmlNode parentNode = null)
		{

			if (nodeToRemove.ParentNode.SelectNodes("//Control").Count == 0)
			{
				// delete the parent node
				while (nodeToRemove.ParentNode.ParentNode.SelectNodes("//Control").Count == 0)
				{
					DeleteNode(nodeToRemove.ParentNode);
				}
			}

			XmlNode currentParent = nodeToRemove.ParentNode;

			if (nodeToRemove.ParentNode.SelectNodes("//Control").Count > 0)
			{
				nodeToRemove.ParentNode.RemoveChild(nodeToRemove);
			}

			if (parentNode == null && currentParent.ParentNode.SelectNodes("//Control").Count == 0)
			{
				DeleteNode(currentParent.ParentNode);
			}
		}


		// Writes controlObject into the first attribute named Link. It returns false when there is
		// no Structure element or no Link attribute, and UpdateLayoutAttributes turns that false
		// into an exception.
		bool UpdateControlObjectValue(string controlObject)
		{
			XmlNode wizardNode = _modifiedLayoutObjectXmlDoc.SelectSingleNode("//Structure");
			if (wizardNode == null)
				return false;

			XmlNodeList attributesList = wizardNode.SelectNodes("//Attribute[string(Name)='Link']");

			if (attributesList.Count == 0)
				return false;

			XmlNode attributes = attributesList[0];
			{

				if (attributes.SelectSingleNode("Value") != null)
				{
					attributes.SelectSingleNode("Value").InnerText = controlObject;
				}


			}

			return true;
		}

		// Sets the Type of the first Type attribute found within each variable definition.
		void UpdateVariableDefinition(WizardControlMetadata wizardMetaData)
		{

			// Every VariableDefinition in the document receives the Type of the single metadata
			// entry passed in, which UpdateLayoutAttributes takes from the first step.
			XmlNodeList layoutNodeList = _modifiedLayoutObjectXmlDoc.SelectNodes("//VariableDefinition");
			foreach (XmlNode node in layoutNodeList)
			{
				XmlNodeList attributesList = node.SelectNodes("Attributes/Attribute[@descriptor='Type']");

				if (attributesList.Count == 0)
					continue;

				XmlNode attribute = attributesList[0];

				if (attribute.Attributes["name"] != null)
				{
					if (attribute.SelectSingleNode("Value") != null)
					{
						attribute.SelectSingleNode("Value").InnerText = wizardMetaData.Type;
					}
				}

			}
		}

		// Keeps the id when it is the ContentControl identifier (compared without regard to case),
		// when it names a non-special variable-generator node, or when the variables list contains
		// it. Any other id falls back to the ContentControl identifier joined with "-0".
		string CheckValidVariableId(string variableId)
		{
			bool isDynamicVariable = (!KBObjectReference.Create(Model, variableId).IsSpcecial() && KBObject.Get(Model, KBObjectReference.Create(Model, variableId).EntityKey) is WorkWithVariableGeneratorNode);
			if (variableId.ToLower() == WidgetDescriptorIdentifiers.ContentControl.EntityKey.Identifier.ToString().ToLower() || (isDynamicVariable))
				return variableId;

			if (GetVariablesList().FindVariableByID(variableId) != null)
				return variableId;

			return String.Join("-", WidgetDescriptorIdentifiers.ContentControl.EntityKey.Identifier, "0");
		}

		// Special references and variable-generator nodes pass through unchanged. Any other id
		// must map, through its real method id, to a declared MethodDef template for this node, or
		// it becomes empty. UpdateMethod then treats that empty value as meaning there is nothing
		// to substitute.
		string CheckValidMethodId(string methodId)
		{
			if (KBObjectReference.Create(Model, methodId).IsSpcecial())
				return methodId;

			if (KBObject.Get(Model, KBObjectReference.Create(Model, methodId).EntityKey) is WorkWithVariableGeneratorNode)
				return methodId;

			if (getMethodGenerator(CheckValidMethodRealId(methodId), InternalName)=="")
				return String.Empty;

			return methodId;
		}

		// Reads the wizard layout object from the designer settings and returns false when the
		// cache has no layout for it. On success it loads the layout XML into the working
		// document. It also takes the referenced web part type from the first grandchild of the
		// web form content and prefixes it with "_", so WizardLayout becomes _WizardLayout.
		bool GetLayoutObject()
		{
			WebPanelDesignerSettings settings;
			settings = this.Model.Environment.InstanceSettings.ReadGroup<WebPanelDesignerSettings>();

			KBObject layoutObject = settings.WizardMainLayoutObject.GetKBObject(Model);
			LayoutObject layout = LayoutObjectCache.GetLayoutObject(layoutObject.EntityKey, layoutObject.Model);

			if (layout == null)
				return false;

			string layoutObjectXml = layout.Layout.OuterXml;
			_webFormReferenceName = layout.WebFormContent.FirstChild.FirstChild.Attributes[WebFormNode.WebPartObjectTypeReferencedAttribute].Value;
			_modifiedLayoutObjectXmlDoc.LoadXml(layoutObjectXml);
			_modifiedWebFormReferenceName = "_" + _webFormReferenceName;


			return true;
		}

		// Returns the metadata Id when the layout has no card component control, or for the first
		// step (i == 0) when it has default content. In every other case it returns the given
		// control name.
		string CheckCardControl(int i, WizardControlMetadata wizardMetaData, string controlName)
		{
			XmlNodeList cardControl = _modifiedLayoutObjectXmlDoc.SelectNodes("//Control[string(ControlName/Name)='" + strings.WIZARD_CARD_COMPONENT_NAME + "']");
			if (cardControl.Count == 0)
				return wizardMetaData.Id;

			if (i == 0 && !String.IsNullOrEmpty(wizardMetaData.DefaultContent))
				return wizardMetaData.Id;

			return controlName;
		}



		// Parses tag as a separate document, takes its first Control element and deep-imports it
		// into the original node's document. It inserts the copy before the original and then
		// removes the original. The imported node is returned so that callers can keep working on
		// the replacement. The tag must be well-formed XML that contains a Control element.
		public XmlNode ReplaceNode(XmlNode originalNode, string tag)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(tag);

			XmlNode newNode = doc.SelectSingleNode("//Control");

			// import the new node and its inner xml to the original node owner document
			XmlNode importedNode = originalNode.OwnerDocument.ImportNode(newNode, true);

			originalNode.ParentNode.InsertBefore(importedNode, originalNode);

			originalNode.ParentNode.RemoveChild(originalNode);

			return importedNode;
		}

		// An empty or null tag leaves everything untouched.
		public void RemoveNode(XmlNode originalNode, string tag)
		{
			if (String.IsNullOrEmpty(tag))
				return;

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(tag);
			XmlNode removeNode = doc.SelectSingleNode("//Control");
			originalNode.ParentNode.RemoveChild(removeNode);
		}


		// Counts Table controls across the whole document. With no table and exactly one step, or
		// with exactly one table, the node is replaced by the no-tabs template built from the
		// reference name and the first step's link binding. Any other count, such as two tables,
		// returns the node unchanged.
		public XmlNode UpdateTable(XmlNode originalNode)
		{
			int result = originalNode.SelectNodes("//Control[@type='Table']").Count;

			if (((result == 0) && _wizardControlList.Count == 1))
			{
				string manageControlBinding = string.Format(strings.WIZARD_TABLE_COMPONENT_WITHOUT_TABS, _modifiedWebFormReferenceName, _wizardControlList[0].AttributeLinkBinding);
				return ModifyLayoutObject(originalNode, manageControlBinding);
			}
			else if ((result == 1))
			{
				string manageControlBinding = string.Format(strings.WIZARD_TABLE_COMPONENT_WITHOUT_TABS, _modifiedWebFormReferenceName, _wizardControlList[0].AttributeLinkBinding);
				return ModifyLayoutObject(originalNode, manageControlBinding);
			}

			return originalNode;
		}

		// An empty step list leaves the node as it is. With no Table control the node is simply
		// replaced. Otherwise a Fieldset or TableCell whose query finds exactly one Table must
		// exist, or a FormatException reports that the layout lacks a table.
		public XmlNode ModifyLayoutObject(XmlNode originalNode, string tag)
		{
			if (_wizardControlList.Count == 0)
				return originalNode;



			// check if the component is a table
			if (originalNode.SelectNodes("//Control[@type='Table']").Count == 0)
			{
				return ReplaceNode(originalNode, tag);
			}
			else
			{
				//find table control types and include new wizard control
				XmlNodeList ControlTableList = originalNode.SelectNodes("//Control[@type='Fieldset' or @type='TableCell']");

				bool foundTable = false;

				foreach (XmlNode node in ControlTableList)
				{
					if (node.SelectNodes("//Control[@type='Table']").Count == 1)
					{
						foundTable = true;
						break;
					}
				}

				if (foundTable)
				{
					return ReplaceNode(originalNode, tag);
				}
				else
				{
					throw new FormatException(Messages.WizardLayoutNotContainTable);
				}
			}
		}

		// The button tag mappings are captured before the working document is rebuilt from a copy.
		// Each step control missing from the steps area is inserted as its first child, so steps A
		// then B end up ordered B, A. The Back and Forward buttons are then located and mapped,
		// default controls replace the steps node, the finish tag is applied, and the substitution
		// values are filled last.
		public void ComposeLayoutObject()
		{
			XmlNode root = _modifiedLayoutObjectXmlDoc.DocumentElement;

			XmlNodeList wizardButtonList = _modifiedLayoutObjectXmlDoc.SelectNodes("//Control[@type='Perspective.Button']");
			Object[] tagMappings = getWizardTagMappings(wizardButtonList);


			XmlDocument modelLayoutObjectXmlDoc = new XmlDocument();

			// The copy keeps the layout as it was loaded, so the presence checks below are not
			// affected by the controls inserted into the working document.
			modelLayoutObjectXmlDoc.LoadXml(_modifiedLayoutObjectXmlDoc.InnerXml);
			_modifiedLayoutObjectXmlDoc.RemoveAll();

			_modifiedLayoutObjectXmlDoc.ImportNode(root, true);

			_modifiedLayoutObjectXmlDoc.LoadXml(modelLayoutObjectXmlDoc.InnerXml);
			XmlNode tableEncloseManageNode = _modifiedLayoutObjectXmlDoc.SelectSingleNode(WizardSteps_XPath);


			foreach (WizardControlMetadata wizardMetaData in _wizardControlList)
			{
				// control's name
				string controlName = wizardMetaData.ControlBinding;

				//metadata for the xml nodes
				string manageControlBinding = string.Format(strings.WIZARD_TABLE_COMPONENT, _modifiedWebFormReferenceName, wizardMetaData.AttributeLinkBinding);
				//check if the control is in the layout object

				string controlNodeXPath = WizardSteps_XPath + " //Control[string(AttributeName/Name)='" + controlName + "']";

				// For these two variable ids the step is looked up by its control name rather than
				// by its attribute name. UpdateLayoutAttributes repeats the same rule so that both
				// methods find the same node.
				if (wizardMetaData.VariableId.ToLower() == "0-333" || wizardMetaData.VariableId.ToLower() == "0-4")
					controlNodeXPath = WizardSteps_XPath + " //Control[string(ControlName/Name)='" + controlName + "']";

				XmlNodeList originalControlNode = modelLayoutObjectXmlDoc.SelectNodes(controlNodeXPath);

				if (originalControlNode.Count == 0)
				{
					// if the control is not in the layout, then add it tothe table
					XmlNode newNode = tableEncloseManageNode.OwnerDocument.CreateNode(XmlNodeType.Element, "Control", null);
					newNode.InnerXml = manageControlBinding;
					tableEncloseManageNode.InsertBefore(newNode, tableEncloseManageNode.FirstChild);
				}
			}

			XmlNode stepperNode = null;

			if (tableEncloseManageNode != null)
			{
				XmlNode buttonNode = null;

				foreach (XmlNode node in wizardButtonList)
				{
					// The button type decides the role. When several buttons share a type, the
					// last one in document order is kept.
					if (node.SelectSingleNode(".//Attribute[string(Name)='Type']/Value").InnerText == "Back")
					{
						buttonNode = node;                        
					}
					else if (node.SelectSingleNode(".//Attribute[string(Name)='Type']/Value").InnerText == "Forward")
					{
						stepperNode = node;
					}
				}


				// The first captured mapping belongs to the Back button, and the second one is
				// applied to the Forward button at the end.
				ApplyWizardTagMappings(buttonNode, tagMappings[0] as XmlDocument);
				foreach (WizardControlMetadata wizardMetaData in _wizardControlList)
				{
					if (wizardMetaData.DefaultControl)
					{
						string manageControlBinding = string.Format(strings.WIZARD_TABLE_COMPONENT, _modifiedWebFormReferenceName, wizardMetaData.AttributeLinkBinding);
						// The layout decides between a plain table replacement and the
						// media-breakpoint variant. Each default step overwrites
						// tableEncloseManageNode with the node that the call returns.
						if (!UseMediaBreakpoints)
							tableEncloseManageNode = ModifyLayoutObject(tableEncloseManageNode, manageControlBinding);
						else
							tableEncloseManageNode = UpdateMediaBreakpointMapDefault(tableEncloseManageNode, manageControlBinding);
					}
				}
			}
			else
				throw new FormatException(Messages.WizardLayoutNotContainTable);


			// A finish tag is optional, but once it is set the layout must contain the finish
			// button, or the build stops with a FormatException.
			if (WizardFinishTag != null)
			{

				XmlNode buttonNode = _modifiedLayoutObjectXmlDoc.SelectSingleNode(Wizard_Finish_XPath);
				if (buttonNode != null)
				{					
					ReplaceNode(buttonNode, WizardFinishTag);
				}
				else
					throw new FormatException(Messages.PELRETECLayoutWizardButtonNotFound);


			}

			// The Forward mapping is applied only after the finish button has been replaced, so it
			// always sees the final button set.
			ApplyWizardTagMappings(stepperNode, tagMappings[1] as XmlDocument);
			// update the substitution values
			UpdateLayoutAttributes();
		}

		// For every step, it finds the step's control, normalises its variable and method ids in
		// place on the shared metadata, and writes the step attributes. The first step then drives
		// the document-wide substitutions. Every failed lookup throws the same
		// text-block-not-found message, and an empty step list fails at index zero.
		public void UpdateLayoutAttributes()
		{
			// update the control's default binding and variable
			XmlNode wizardStepNode = null;
			XmlNode mainWizardTableNode = _modifiedLayoutObjectXmlDoc;
			string controlNodeXPath;
			for (int i = 0; i < _wizardControlList.Count; i++)
			{
				WizardControlMetadata wizardMetaData = _wizardControlList[i];
				controlNodeXPath = WizardSteps_XPath + " //Control[string(AttributeName/Name)='" + wizardMetaData.ControlBinding + "']";

				if (wizardMetaData.VariableId.ToLower() == "0-333" || wizardMetaData.VariableId.ToLower() == "0-4")
					controlNodeXPath = WizardSteps_XPath + " //Control[string(ControlName/Name)='" + wizardMetaData.ControlBinding + "']";

				wizardStepNode = mainWizardTableNode.SelectSingleNode(controlNodeXPath);

				wizardMetaData.VariableId = CheckValidVariableId(wizardMetaData.VariableId);
				wizardMetaData.MethodId = CheckValidMethodId(wizardMetaData.MethodId);

				SetAttributes(wizardMetaData, wizardStepNode);
			}

			WizardControlMetadata activeControlMetadata = _wizardControlList[0];

			// Joins the entry point name, the input part and the control binding with dots. An
			// entry point EP with part P1 and binding Name gives EP.P1.Name.
			string controlObject = CatalogCombinedData.GetInstance().EntryPointObject.Name + "." + activeControlMetadata.InputPart + "." + activeControlMetadata.ControlBinding;
			if (!UpdateControlObjectValue(controlObject))
				throw new Exception(Messages.PELRETECLayoutWizardTextBlockNotFound);

			UpdateVariableDefinition(activeControlMetadata);

			// After the loop, wizardStepNode holds the last step's node, or null when that step
			// was not found, which makes this check fail. The first step's variable id is used
			// both as the match key and as the new value.
			if (!UpdateStepVariable(wizardStepNode, activeControlMetadata.VariableId, activeControlMetadata.VariableId))
				throw new Exception(Messages.PELRETECLayoutWizardTextBlockNotFound);

			if (!UpdateDefaultValue(activeControlMetadata))
				throw new Exception(Messages.PELRETECLayoutWizardTextBlockNotFound);

			// The replacement name is resolved in two steps, from the method id to its internal
			// value and then to the method name. It is written only if the Method attribute still
			// holds the raw method id.
			if (!UpdateMethod(activeControlMetadata.MethodId, GetMethodNameFromId(GetInternalValueFromId(activeControlMetadata.MethodId))))
				throw new Exception(Messages.PELRETECLayoutWizardTextBlockNotFound);

			UpdateIconSource();
			UpdateCollapsibleImageSource();
		}

		#endregion


		#region WebForm Layout

		// Works on a copy of the working document, so the working document itself is never
		// changed. It replaces the previous-step button with manage-button markup built from the
		// first previous entry and labelled Next Step. It returns the copy, or null when there is
		// at most one previous entry, and it throws if the copy has no previous button.
		private XmlNode AddFirstConditionForManageButton()
		{
			if (_previousControlList.Count > 1)
			{
				// create a new layout object object
				XmlDocument xmlDocument = new XmlDocument();
				string layoutString = _modifiedLayoutObjectXmlDoc.OuterXml;
				xmlDocument.LoadXml(layoutString);

				XmlNode node = xmlDocument.SelectSingleNode(strings.STEP_BUTTON_PREVIOUS_XPATH);
				if (node != null)
				{
					WizardControlMetadata wizardPreviousMetaData = _previousControlList[0];
					string wizardControlString = string.Format(strings.MANAGE_BUTTON_NODE_WITH_ATTRIBUTE, _modifiedWebFormReferenceName, wizardPreviousMetaData.AttributeLinkBinding, "Next Step");
					ReplaceNode(node, wizardControlString);
				}
				else
					throw new FormatException(Messages.PELRETECLayoutWizardButtonNotFound);

				return xmlDocument;
			}

			return null;
		}

		#endregion


		#region Build Steps Layout

		// In manage mode, a non-empty conditional variable or method id takes the place of the
		// manage id. The title and description XML are built from the wizard setup text and
		// applied to the Structure node together with the step component id. That updated node is
		// what the method returns.
		private XmlNode AddPropertiesBinding()
		{
			// Set the substitution based on the variable and methods selection
			if (_isManageMode && !String.IsNullOrEmpty(_conditionalControlsVariableId))
				ManageVariableId = _conditionalControlsVariableId;

			if (_isManageMode && !String.IsNullOrEmpty(_conditionalControlsMethodId))
				ManageAfterConfirmationMethodId = _conditionalControlsMethodId;
			// set the layout object' wizard title and description
			string taskDescription = WizardSetup_TaskDescription;
			XmlDocument wizardDescriptionxmlDoc = getTaskDescription(taskDescription);

			string taskTitle = WizardSetup_TaskTitle;
			XmlDocument wizardTitlexmlDoc = getTaskTitle(taskTitle);

			XmlDocument modifiedLayoutObjectXmlDoc = new XmlDocument();
			modifiedLayoutObjectXmlDoc.LoadXml(_modifiedLayoutObjectXmlDoc.OuterXml);

			// set the step component

			XmlNode root = _modifiedLayoutObjectXmlDoc.DocumentElement;

			XmlNode tableEncloseManageNode = _modifiedLayoutObjectXmlDoc.SelectSingleNode("//Structure");
			tableEncloseManageNode = UpdateTitle(tableEncloseManageNode, wizardTitlexmlDoc.InnerXml);
			tableEncloseManageNode = UpdateDescription(tableEncloseManageNode, wizardDescriptionxmlDoc.InnerXml);
			tableEncloseManageNode = UpdateStepComponentId(tableEncloseManageNode);

			_modifiedLayoutObjectXmlDoc.RemoveAll();
			_modifiedLayoutObjectXmlDoc.AppendChild(_modifiedLayoutObjectXmlDoc.ImportNode(root, true));

			return tableEncloseManageNode;
		}
        
      
        #endregion


        #region IAbstractWebFormGenerator members

        // Writes the card start markup, then stores this wizard's manage and cancel flags in the
        // shared catalog data and calls SetGridIds. The children written afterwards by
        // WriteFormContent therefore see these settings.
        public override void WriteBeginWebForm(StringBuilder sb)
        {
            CardComponentGeneratorHelper.AppendAbstractWebFormStart(sb, this);
			CatalogCombinedData.GetInstance().IsManageMode = IsCardControlSetToManageMode;
			CatalogCombinedData.GetInstance().CancelWhenCardControlSetToInsertOrView = CancelWhenCardControlSetToInsertOrView;
			CatalogCombinedData.GetInstance().SetGridIds();
		}

        // In manage mode, the wizard event code comes first. A child holding a web form part adds
        // its root layout content after a marker comment. Every other child is written through its
        // own begin, content and end calls, so it has to implement IAbstractWebFormGenerator, or
        // the cast throws.
        public override void WriteFormContent(StringBuilder sb)
        {

            if (IsCardControlSetToManageMode)
            {
                sb.Append(_wizardEvents);
			}

			foreach (BaseNode child in this.GetChildNodes())
            {
                if (child.NodeData is WebFormPart)
                {
                    sb.Append("<!-- Leave this comment here, it is used to identify this section when the wizard is regenerated -->");
                    sb.Append(((WebFormPart)child.NodeData).WebForm.FindLayoutContainer<RootLayoutNode>(b => true).WebFormContent);
                    continue;
                }
                ((IAbstractWebFormGenerator)child).WriteBeginWebForm(sb);
                ((IAbstractWebFormGenerator)child).WriteFormContent(sb);
                ((IAbstractWebFormGenerator)child).WriteEndWebForm(sb);
            }
        }

        // Closes the markup opened by WriteBeginWebForm, so the two calls must stay paired.
        public override void WriteEndWebForm(StringBuilder sb)
        {
            CardComponentGeneratorHelper.AppendAbstractWebFormEnd(sb);
        }

        #endregion

        #region ICardComponent members

        // Read directly from the internal property value and cast to bool, so a missing or
        // non-boolean value throws instead of defaulting to false.
        public bool ContributeLayoutToParent
        {
            get
            {
                return (bool)GetInternalPropertyValue(Settings.ContributeLayoutToParent.EntityKey);
            }
        }

        #endregion
    }
}
