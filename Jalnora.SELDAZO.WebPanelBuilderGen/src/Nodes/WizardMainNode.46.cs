/*
 * Describes the wizard node of a web panel designer. Its class attributes declare the variables,
 * controls, events and subroutines the node generates, and its methods serve the designer.
 * GetDefaultValue and IsVisibleProperty answer questions about a fixed set of property names and
 * throw for any other name. GetVariables lists the form variables to create, and
 * LoadStepMethodToCall writes the statement that loads a step. InternalValidateData checks the
 * node's settings before generation. Whether any child step is conditional, as
 * ShouldContainConditionalStep reports, decides which loader subroutine the generated code calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Dependency;
using Jalnora.SELDAZO.WebPanelBuilderGen.Dependency.Interfaces;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Node.Interfaces;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Translation.Table;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using LanviRa.Utils;
using LanviRa.Utils.Data.Table;
using SELDAZO.Packages;
using SELDAZO.Packages.K2BCommonProperties;
using SELDAZO.Packages.Properties.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each declared name embeds the {InternalName} placeholder, so the variable, control and
	// method names come out different for each node instance. The names that the methods below
	// pass to GetVariableName and GetMethodName, such as "IncreaseStep", "LoadStep" and
	// "LoadConditionalStepControler", are the first arguments declared here.
	[NodeDefinition("WizardMain",false,"LanviRa.Resources.Icons, Wizard_Main", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Wizard")]
	[VariableDef("IsValidWizard", VariableVisibilityType_Enum.Private, "IsValid_{InternalName}", true)]
	[VariableDef("Steps", VariableVisibilityType_Enum.Private, "Steps_{InternalName}", true)]
	[VariableDef("StepNumber", VariableVisibilityType_Enum.Private, "StepNumber_{InternalName}", true)]
	[VariableDef("AuxIndex", VariableVisibilityType_Enum.Private, "Index_{InternalName}", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData_{InternalName}", true)]
	[VariableDef("WizardSDT", VariableVisibilityType_Enum.Private, "WizardSDT_{InternalName}", true)]
	[VariableDef("WizardStep", VariableVisibilityType_Enum.Private, "WizardStep_{InternalName}", true)]
	[VariableDef("Step", VariableVisibilityType_Enum.Private, "Step_{InternalName}", true)]
	[VariableDef("IncreaseStep", VariableVisibilityType_Enum.Private, "IncreaseStep_{InternalName}", true)]
	[VariableDef("IsWizardStepAvailable", VariableVisibilityType_Enum.Private, "IsWizardStepAvailable_{InternalName}", true)]
	[VariableDef("IsFinish", VariableVisibilityType_Enum.Private, "IsFinish_{InternalName}", true)]
	[ControlDef("TableMainWizard", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "TableMainWizard_{InternalName}", true)]
	[ControlDef("ResponsiveTable_ContainerNode", ControlType_Enum.Table, ControlVisibilityType_Enum.Private, "ResponsiveTable_MainAttributes_{InternalName}", true)]
	[ControlDef("TitleContainerTable", ControlType_Enum.K2BControl, ControlVisibilityType_Enum.Private, "TitleContainerTable_{InternalName}", true)]
	[ControlDef("Icon", ControlType_Enum.K2BControl, ControlVisibilityType_Enum.Private, "Icon_{InternalName}", true)]
	[ControlDef("CollapsibleImageContainer", ControlType_Enum.K2BControl, ControlVisibilityType_Enum.Private, "CollapsibleImageContainer_{InternalName}", true)]
	[ControlDef("K2BWizardStepsUC", ControlType_Enum.K2BControl, ControlVisibilityType_Enum.Private, "K2BWizardStepsUC_{InternalName}", true)]
	[ControlDef("WizardStepComponent", ControlType_Enum.K2BControl, ControlVisibilityType_Enum.Private, "StepComponent_{InternalName}", true)]
	[ControlDef("Description", ControlType_Enum.K2BControl, ControlVisibilityType_Enum.Private, "Description_{InternalName}", true)]
	[ControlDef("Next", ControlType_Enum.K2BControl, ControlVisibilityType_Enum.Private, "Next_{InternalName}", true)]
	[ControlDef("Cancel", ControlType_Enum.K2BControl, ControlVisibilityType_Enum.Private, "Cancel_{InternalName}", true)]
	[ControlDef("Finish", ControlType_Enum.K2BControl, ControlVisibilityType_Enum.Private, "Finish_{InternalName}", true)]
	[ControlDef("Previous", ControlType_Enum.K2BControl, ControlVisibilityType_Enum.Private, "Previous_{InternalName}", true)]
	[ControlDef("TitleTextblock", ControlType_Enum.K2BControl, ControlVisibilityType_Enum.Private, "TextBlock_Title_{InternalName}", true)]
	[ControlDef("TitleCell", ControlType_Enum.K2BControl, ControlVisibilityType_Enum.Private, "TitleCell_Title_{InternalName}", true)]
	[ControlDef("CollapsibleImage", ControlType_Enum.K2BControl, ControlVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}", true)]
	[MethodDef("GlobalWizardNext", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardNext", true)]
	[MethodDef("DoNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DoNext({InternalName})'", true)]
	[MethodDef("DoPrevious", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'DoPrevious({InternalName})'", true)]
	[MethodDef("GoToStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'GoToStep({InternalName})'", true)]
	[MethodDef("Cancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Cancel({InternalName})'", true)]
	[MethodDef("TitleClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "TextBlock_Title_{InternalName}.Click", true)]
	[MethodDef("CollapsibleImageClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "CollapsibleImage_{InternalName}.Click", true)]
	[MethodDef("Finish", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Finish({InternalName})'", true)]
	[MethodDef("Previous", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Previous({InternalName})'", true)]
	[MethodDef("Next", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Next({InternalName})'", true)]
	[MethodDef("ToggleSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'ToggleCollapsibleSection({InternalName})'", true)]
	[MethodDef("UserBeforeCompleteWizard", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_BeforeComplete({InternalName})'", true)]
	[MethodDef("UserAfterCompleteSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_AfterComplete({InternalName})'", true)]
	[MethodDef("U_GlobalWizardNext", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardNext'", true)]
	[MethodDef("UserLoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_LoadStep({InternalName})'", true)]
	[MethodDef("InitializeWizardSDT", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_InitializeWizardSDT({InternalName})'", true)]
	[MethodDef("LoadStep", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'LoadStep({InternalName})'", true)]
	[MethodDef("LoadConditionalStepControler", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'LoadConditionalStepController({InternalName})'", true)]

	public partial class WizardMainNode : BaseDesignerNode, IAbstractWebFormGenerator, INodeGetDefaultValue, IGetCommands, IVariablesGenerator, IMethodsGenerator, INodeIsVisibleProperty, IDynamicMethodsGenerator,ICardComponent
	{

		#region INodeGetDefaultValue


		// Handles four property names and returns true for each one, with the out value set in
		// that branch. Any other name throws instead of returning false, so callers must only ask
		// about these four.
		public bool GetDefaultValue( string propertyName, IPropertyBag properties, out object value )
		{
			switch( propertyName )
			{
				case "ResponsiveLayoutObject":
					value = this.GetSettingsProperties<WebPanelDesignerSettings>().ResponsiveLayoutObject;
					break;
				case "AfterCompletePanelTitle":
					// The title stays null both when no after-complete panel is referenced and
					// when the reference does not resolve to a WebPanel in the current model.
					// Otherwise the panel's qualified name is used as the default title.
					WebPanel webPanel = AfterCompletePanel == null ? null : AfterCompletePanel.Get<WebPanel>(this.KBModel) as WebPanel;
					if( webPanel == null )
					{
						value = null;
					}
					else
					{
						value = webPanel.QualifiedName;
					}
					break;
				case "SectionClass":
					// The section class depends on whether a title is set. For example, a null or
					// empty Title gives SectionWithoutTitleClass from the designer settings, while
					// a Title of "Data" gives SectionClass.
					if( String.IsNullOrEmpty( this.Title ) )
					{
						value = new ClassType(this.KBModel, this.GetSettingsProperties<WebPanelDesignerSettings>().SectionWithoutTitleClass);
					}
					else
					{
						value = new ClassType(this.KBModel, this.GetSettingsProperties<WebPanelDesignerSettings>().SectionClass);
					}
					break;
				case "IconImage":
					value = this.GetSettingsProperties<WebPanelDesignerSettings>().IconImage;
					break;
				default:
					// Unknown property names end here with an exception, so the method never
					// returns without assigning value.
					throw new WebPanelDesignerException( String.Format( ManagerProperties.NoDefault, propertyName, DefaultNodeName ) );
			}
			return true;
		}

		#endregion

		#region IGetCommands

		// The iterator offers exactly one command, which adds an AfterCompleteCommandsNode child.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new AddNewNodeCommand<AfterCompleteCommandsNode>();
		}

		#endregion


		// Returns true only when a WizardStepsNode child exists and at least one of its
		// WizardStepNode children has ConditionalStep set. Returns false when there is no steps
		// node or it has no step children, because Any is false on an empty sequence. The child
		// lookup runs twice on the true path.
		public bool ShouldContainConditionalStep()
		{
			if (GetChildByType<WizardStepsNode>() != null)
			{
				return GetChildByType<WizardStepsNode>().GetChildrenByType<WizardStepNode>().Any(w => w.ConditionalStep);
			}
			else
			{
				return false;
			}
		}

		#region IVariablesGenerator

		// Lazily yields ten variables in a fixed order. Lookups such as the external object fetch
		// run only as enumeration reaches them. Most types come from the model's data types under
		// the BOOLEAN, NUMERIC and CHARACTER keys. The validity variable takes its name and
		// description from ManagerVariables, and the rest take theirs from PropertyConstants and
		// resources.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varsPart)
		{
			yield return new FormVariable( ManagerVariables.IsValidWizardName,
				varsPart.KBModel.DataTypes[Constants.BOOLEAN],
				false,
				ManagerVariables.IsValidWizardDescription );
			yield return new FormVariable(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyConstants.StepNumberVariableName,
				varsPart.KBModel.DataTypes[Constants.NUMERIC],
				false,
				Properties.Resources.StepNumberVariableDescription);
			yield return new FormVariable(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyConstants.StepsVariableName,
				varsPart.KBModel.DataTypes[Constants.NUMERIC],
				true,
				Properties.Resources.StepsVariableDescription);
			yield return new FormVariable(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyConstants.AuxVariableName,
				varsPart.KBModel.DataTypes[Constants.NUMERIC],
				true,
				Properties.Resources.AuxVariableDescription);
			yield return new FormVariable(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyConstants.WizardDataVariableName,
				varsPart.KBModel.DataTypes[Constants.CHARACTER],
				true,
				Properties.Resources.WizardVariableDescription);
			// The SDT variable takes its type from the LanviRa_SDT_Wizard external object looked
			// up by name. If the lookup finds nothing, whatever it returns is passed to
			// FormVariable unchanged.
			ExternalObject lanviraSDTWizard = this.KBModel.ExternalObjects.Get("LanviRa_SDT_Wizard");
			yield return new FormVariable(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyConstants.WizardSDTVariableName,
				lanviraSDTWizard, true,
					Properties.Resources.WizardSdtVariableDescription);
			yield return new FormVariable(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyConstants.WizardStepVariableName,
				varsPart.KBModel.DataTypes[Constants.NUMERIC],
				true,
				Properties.Resources.WizardStepVariableDescription);
			yield return new FormVariable(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyConstants.StepVariableName,
				varsPart.KBModel.DataTypes[Constants.BOOLEAN],
				true,
				Properties.Resources.StepVariableDescription);
			yield return new FormVariable(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyConstants.IncreaseStepVariableName,
				varsPart.KBModel.DataTypes[Constants.BOOLEAN],
				false,
				Properties.Resources.IncreaseStepVariableDescription);
			yield return new FormVariable(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyConstants.IsWizardStepAvailableVariableName,
				varsPart.KBModel.DataTypes[Constants.BOOLEAN],
				true,
				Properties.Resources.IsWizardStepAvailableVariableDescription);
			yield return new FormVariable(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyConstants.IsFinishVariableName,
				varsPart.KBModel.DataTypes[Constants.BOOLEAN],
				false,
				Properties.Resources.IsFinishVariableDescription);
			
		}
		#endregion


		// Appends to sb, with no separator or line break before or after, so the caller must place
		// the text. With a conditional step, it sets the IncreaseStep variable and then calls the
		// conditional controller subroutine. Otherwise it calls LoadStep directly, and
		// increaseStep is ignored.
		public void LoadStepMethodToCall( StringBuilder sb, bool increaseStep )
		{
			if (ShouldContainConditionalStep())
			{
				// String.Format renders the bool as "True" or "False". For example, increaseStep =
				// true writes an assignment of True to the IncreaseStep variable, followed by " Do
				// " and the controller subroutine name on the next append.
				sb.Append(String.Format("&{0} = {1}", this.GetVariableName("IncreaseStep"), increaseStep));
				sb.Append(" Do " + this.GetMethodName("LoadConditionalStepControler"));
			}
			else
			{
				sb.Append("Do " + this.GetMethodName("LoadStep"));
			}
		}


		#region INodeIsVisibleProperty Members

		// Computes up front whether the after-complete panel reference resolves to a WebPanel,
		// because two of the cases depend on it. The casts of WebForm to WebFormNode require the
		// form to be of that type. Unknown names throw, as in GetDefaultValue.
		public bool IsVisibleProperty( string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag )
		{
			bool isAfterCompletePanelSet = false;
			if (this.AfterCompletePanel != null)
			{
				isAfterCompletePanelSet = this.AfterCompletePanel.Get<WebPanel>(this.KBModel) != null;
			}
			switch( propertyName )
			{
				// The "as new step" option is shown only when an after-complete panel actually
				// resolves, not just when a reference is stored.
				case "AfterCompletePanelAsNewStep":
					return isAfterCompletePanelSet;
				// The title is shown only when both conditions hold: the panel resolves and
				// AfterCompletePanelAsNewStep is set.
				case "AfterCompletePanelTitle":
					if (!isAfterCompletePanelSet)
					{
						return false;
					}
					return AfterCompletePanelAsNewStep;
				case "SectionClass":
					// The section class is shown only when the form uses the Abstract web form
					// generator.
					return ((WebFormNode)this.WebForm).WebFormGenerator == WebFormGenerators_Enum.Abstract;
				case "IconImage":
				// IconImage and Collapsible share this case. Both need the Abstract generator and
				// a non-empty Title.
				case "Collapsible":
					if (((WebFormNode)this.WebForm).WebFormGenerator != WebFormGenerators_Enum.Abstract)
					{
						return false;
					}
					return !String.IsNullOrEmpty( this.Title );
				// StartCollapsed adds a third condition to the same two. For example, with the
				// Abstract generator, Title "Data" and Collapsible false, the property stays
				// hidden.
				case "StartCollapsed":
					if (((WebFormNode)this.WebForm).WebFormGenerator != WebFormGenerators_Enum.Abstract)
					{
						return false;
					}
					if (String.IsNullOrEmpty( this.Title ))
					{
						return false;
					}
					return Collapsible;
				default:
					throw new WebPanelDesignerException( System.String.Format( ManagerProperties.NoDefault, propertyName, DefaultNodeName ) );
			}
		}


		#endregion


		// Checks run in order: the responsive layout reference, its resolution, layout warnings,
		// the SDT, and then the card component. The method returns false at the first error, so
		// later checks are skipped. Warnings are added but do not stop validation.
		protected override bool InternalValidateData( Jalnora.Common.Diagnostics.OutputMessages output )
		{
			if (ResponsiveLayoutObject == null)
			{
				output.Add(new OutputError(ManagerProperties.ERROR_INVALID_RESPONSIVE_OBJECT_MESSAGE,
					MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			// A stored reference may still fail to resolve in this model, so resolution is checked
			// separately and reported with the same message as a missing reference.
			KBObject rObject = (KBObject)ResponsiveLayoutObject.Get<KBObject>(KBModel);
			if (rObject == null)
			{
				output.Add(new OutputError(ManagerProperties.ERROR_INVALID_RESPONSIVE_OBJECT_MESSAGE,
					MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			// The two warnings are exclusive. The layout-type check runs only when the object is
			// flagged as a layout, so at most one warning is added. For example, a non-layout
			// object gives only the "not layout" warning.
			if (!rObject.GetPropertyValue<bool>(global::SELDAZO.Packages.K2BCommonProperties.PropertiesConstants.IsLayout))
			{
				output.Add(new OutputError(String.Format(ManagerProperties.WARNING_OBJECT_IS_NOT_LAYOUT_MESSAGE, rObject.Name),
					MessageLevel.Warning, new FormDesignerPosition(this),
					new UrlPosition("http://docs.example/wiki/servlet/hwikibypageid?20802", ManagerProperties.WIKI_MORE_INFO)));
			}
			else if (rObject.GetPropertyValue<LanviRa.Utils.Constants.LayoutType_Enum>("LanviRa_LayoutType") != LanviRa.Utils.Constants.LayoutType_Enum.Responsive)
			{
				output.Add(new OutputError(String.Format(ManagerProperties.WARNING_LAYOUT_IS_NOT_RESPONSIVE_MESSAGE, rObject.Name),
					MessageLevel.Warning, new FormDesignerPosition(this),
					new UrlPosition("http://docs.example/wiki/servlet/hwikibypageid?20802", ManagerProperties.WIKI_MORE_INFO)));
			}

			// The error for a missing SDT points its designer position at the "SDT" property of
			// this node.
			if ( SDT == null )
			{
				output.Add( new OutputError( ManagerProperties.WIZARD_SDT_NOT_FOUND_MESSAGE, MessageLevel.Error, new FormDesignerPosition( this,"SDT" ),new UrlPosition("http://docs.example/wiki/servlet/wiki?21514",ManagerProperties.WIKI_MORE_INFO) ) );
				return false;
			}

			// The form must contain a card component. This error is added without a designer
			// position.
			if ( !((WebFormNode)this.WebForm).ContainsCardComponent() )
			{
				output.Add( new OutputError( ManagerProperties.WizardWithouWebPanelMessage, MessageLevel.Error ) );
				return false;
			}

			// Reaching this line means every error check passed. The result is true even if a
			// layout warning was added above.
			return true;
		}
	}
}
