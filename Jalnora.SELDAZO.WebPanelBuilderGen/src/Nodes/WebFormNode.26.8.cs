/*
 * Partial WebFormNode class: a designer root node for a web form, whose attributes declare the
 * controls, methods and variables it owns and whose generator interfaces hand most of their work
 * to the shared FormGenerator. The insert, update, delete and select paths each pick an ordered
 * set of variable regions and pass it to GenerateVariablesRegion. That method first registers
 * variable rules on FormGenerator.VariablesRuleHelper and then imports the matching variables into
 * FormGenerator. GenerateSubCommand sends each sub-command to the matching FormGenerator method
 * and returns that method's result code. All of these calls read and change the single
 * FormGenerator instance, so their effects build up across calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
using Jalnora.Common.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Webform.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Revert3;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Udm.Framework.References;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Attribute list that ties named controls, methods and variables to this node type; several
	// generated names contain {InternalName}, so those names depend on the node's internal name.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons),
		CaptionProperties = "Title", InternalNameVisible = false)]
	[ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.None, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
	[ControlDefAttribute("ButtonConfirmYes", ControlType_Enum.None, ControlVisibilityType_Enum.Visible, "I_ButtonConfirmYes", true)]
	[ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.None, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
	[MethodDefAttribute("PopOverClearComponent", MethodType_Enum.None, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[ControlDefAttribute("TableConditionalConfirm", ControlType_Enum.None, ControlVisibilityType_Enum.Visible, "TableConditionalConfirm", true)]
	[ControlDefAttribute("Confirm_Hidden_ActionsTable", ControlType_Enum.None, ControlVisibilityType_Enum.Visible, "Confirm_Hidden_ActionsTable", true)]
	[ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.None, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDefAttribute("Section_CondConf_DialogInner", ControlType_Enum.None, ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog_Inner", true)]
	[ControlDefAttribute("ButtonConfirmNo", ControlType_Enum.None, ControlVisibilityType_Enum.Visible, "I_ButtonConfirmNo", true)]
	[ControlDefAttribute("Section_CondConf_Dialog", ControlType_Enum.None, ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog", true)]
	[MethodDefAttribute("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDefAttribute("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDefAttribute("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.None, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.None, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDefAttribute("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.None, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.None, MethodVisibilityType_Enum.None, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDefAttribute("ConfirmNo", MethodType_Enum.None, MethodVisibilityType_Enum.None, "'ConfirmNo'", true)]
	[MethodDefAttribute("ConfirmYes", MethodType_Enum.None, MethodVisibilityType_Enum.None, "'ConfirmYes'", true)]
	[ControlDefAttribute("PopOverSection", ControlType_Enum.None, ControlVisibilityType_Enum.Visible, "PopOver_Section", true)]
	[ControlDefAttribute("PopOverUserControlName", ControlType_Enum.None, ControlVisibilityType_Enum.Visible, "PopOver_UC", true)]
	[ControlDefAttribute("PopOverWebComponent", ControlType_Enum.None, ControlVisibilityType_Enum.Visible, "PopOver_WC", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.None, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.None, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.None, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Visible, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Visible, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.None, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.None, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Visible, "GridState", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.None, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.None, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.None, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.None, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Visible, "ConfirmationSubId", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Visible, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Visible, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Visible, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.None, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.None, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.None, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Visible, "ControlsList", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.None, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.None, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.None, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.None, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.None, "FoundColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.None, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.None, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.None, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.None, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.None, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.None, "GridColumn", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.None, "ServerNowVariable", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.None, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.None, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.None, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.None, "WizardStepCompleted", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.None, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.None, "PopOverControlsItem", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.None, "WizardItemIndex", true)]
	[VariableDef("ActivityLogProperties")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{
		#region [ Private Members - Old ]
		// Two properties default to true here; every other name falls through to the base class,
		// so adding a default means adding a check before the final return.
		public override object GetDefaultValue(string propertyName)
		{
			if (propertyName == Properties.Web.PropertyName.USE_OUTER_TABLES)
				return true;

			if (propertyName == Properties.KB.PropertyNames.VERSION_CONTROL_AUTO_CHECKIN)
				return true;

			return base.GetDefaultValue(propertyName);
		}
		#endregion

		#region [ IAbstractWebFormGenerator Methods ]
		void IAbstractWebFormGenerator.BeginGenerateVariables()
		{
		}
		// The select path needs only the Main region, and it passes false so the property-driven
		// rule set is used rather than the fixed work-with one.
		void IAbstractWebFormGenerator.GenerateVariablesForSelectCommand()
		{
			IVariablesGenerator gen = (IVariablesGenerator)this;
			gen.GenerateVariablesRegion(false, VariablesRegion.Main);
		}
		void IAbstractWebFormGenerator.GenerateVariablesForStartMethod()
		{

		}

		// Regions are handled in the order Main, before-insert, insert, after-insert, and each
		// region's variables are included into FormGenerator in that order.
		void IAbstractWebFormGenerator.GenerateVariablesForInsertCommand()
		{
			IVariablesGenerator gen = (IVariablesGenerator)this;
			gen.GenerateVariablesRegion(false, VariablesRegion.Main, VariablesRegion.BCOnBeforeIns, VariablesRegion.BCInsert, VariablesRegion.BCOnAfterIns);

		}

		// Same pattern as insert, with the update-by-key region placed before the before- and
		// after-update regions.
		void IAbstractWebFormGenerator.GenerateVariablesForUpdateCommand()
		{
			IVariablesGenerator gen = (IVariablesGenerator)this;
			gen.GenerateVariablesRegion(false, VariablesRegion.Main, VariablesRegion.BCUpdateByKey, VariablesRegion.BCOnBeforeUpd, VariablesRegion.BCOnAfterUpd);

		}

		// The delete path adds the subordinate region only when child tables reference this form,
		// so the region order is Main, BCOnBeforeDel, optionally BCSubordinate, then BCDelete and
		// BCOnAfterDel.
		void IAbstractWebFormGenerator.GenerateVariablesForDeleteCommand()
		{
			AbstractWebFormHelper absWebForm = new AbstractWebFormHelper(this);
			Dictionary<ForeignKeyReference, int> fks = absWebForm.GetReferencesTables();
			bool hasFkFormChilds = absWebForm.HasReferenceFromChilds(fks);
			IVariablesGenerator gen = (IVariablesGenerator)this;

			// Every call to GenerateVariablesRegion registers its rules again, so this path calls
			// it two or three times.
			gen.GenerateVariablesRegion(false, WebFormNode.VariablesRegion.Main, VariablesRegion.BCOnBeforeDel);

			if (hasFkFormChilds)
			{
				gen.GenerateVariablesRegion(false, WebFormNode.VariablesRegion.BCSubordinate);
			}

			gen.GenerateVariablesRegion(false, WebFormNode.VariablesRegion.BCDelete, WebFormNode.VariablesRegion.BCOnAfterDel);

		}
		#endregion

		#region [ IVariablesGenerator Members ]
		// Straight hand-off to FormGenerator; no name normalising happens here, unlike
		// IncludeVariableInRegion.
		void IVariablesGenerator.IncludeVariable(InternalVariable internalVariable)
		{
			FormGenerator.IncludeVariable(internalVariable);
		}
		void IVariablesGenerator.DiscardVariable(string name)
		{
			FormGenerator.DiscardVariable(name);
		}
		Variable IVariablesGenerator.GetInternalVariable(string name)
		{
			return ((IVariablesGenerator)this).GetInternalVariable(name, true);
		}
		// The region comes from GetVariableRegion, so a variable stored in another region is
		// looked up there instead of in Main; addRegionIfAbsent does not change the lookup.
		Variable IVariablesGenerator.GetInternalVariable(string name, bool addRegionIfAbsent)
		{
			VariablesRegion region = ((IVariablesGenerator)this).GetVariableRegion(name);
			return FormGenerator.GetInternalVariable(region, name);
		}
		Variable IVariablesGenerator.GetInternalVariable(VariablesRegion region, string name)
		{
			return FormGenerator.GetInternalVariable(region, name);
		}
		Variables IVariablesGenerator.GetVariablesInRegion(VariablesRegion region)
		{
			return FormGenerator.GetVariablesInRegion(region);
		}
		// The name goes through GetVariableName before it is added, so the stored name may differ
		// from internalVariable.Name; only the type is copied onto the new variable.
		void IVariablesGenerator.IncludeVariableInRegion(VariablesRegion region, InternalVariable internalVariable)
		{
			string safeName = GetVariableName(internalVariable.Name);
			Variable v = FormGenerator.AddVariable(region, safeName);
			v.Type = internalVariable.Type;
		}
		// Runs in two phases: it first fills FormGenerator.VariablesRuleHelper.Rules, then imports
		// variables, either from this node's own Variables or from the given regions.
		void IVariablesGenerator.GenerateVariablesRegion(bool generateNeededForWorkWith, params VariablesRegion[] regions)
		{
			List<string> missingCustomVariables = new List<string>();
			List<string> missingCustomProcedures = new List<string>();

			// In work-with mode a fixed set of four rules is added whatever the node's property
			// values are.
			if (generateNeededForWorkWith)
			{
				FormGenerator.VariablesRuleHelper.Rules.Add(Jalnora.SELDAZO.ObjectDesigner.Generator.VariablesRules.BC);
				FormGenerator.VariablesRuleHelper.Rules.Add(Jalnora.SELDAZO.ObjectDesigner.Generator.VariablesRules.PKAR);
				FormGenerator.VariablesRuleHelper.Rules.Add(Jalnora.SELDAZO.ObjectDesigner.Generator.VariablesRules.WCLOSE);
				FormGenerator.VariablesRuleHelper.Rules.Add("home");
			}
			else
			{
				// Otherwise every Variables.eProperties value is checked, and a rule is added only
				// when the node's matching boolean property is true and the property maps to a
				// non-empty variable name.
				foreach (Variables.eProperties prop in (Variables.eProperties[])Enum.GetValues(typeof(Variables.eProperties)))
				{
					// An ArgumentException raised while one property is read or mapped skips only
					// that property; the loop goes on with the next one.
					try
					{
						if (FormGenerator.VariablesRuleHelper != null
							&& FormGenerator.VariablesRuleHelper.Rules != null
							&& ((bool)this.GetProperty(Variables.GetPropertyName(prop).ToString()))
							&& !string.IsNullOrEmpty(Variables.GetVariableFromProperty(prop)))
						{
							FormGenerator.VariablesRuleHelper.Rules.Add(Variables.GetVariableFromProperty(prop));
						}
					}
					catch (ArgumentException) { }
				}
				// Both modes always add PKAR and WCLOSE, so these two rules exist whatever the
				// property values are.
				FormGenerator.VariablesRuleHelper.Rules.Add(Jalnora.SELDAZO.ObjectDesigner.Generator.VariablesRules.PKAR);
				FormGenerator.VariablesRuleHelper.Rules.Add(Jalnora.SELDAZO.ObjectDesigner.Generator.VariablesRules.WCLOSE);
			}

			// No regions, an empty array, or the single value VariablesRegion.Null all mean "use
			// the node's own variables" instead of region contents.
			if (regions == null || regions.Length == 0 || (regions.Length == 1 && regions[0] == VariablesRegion.Null))
			{
				foreach (Variable var in ((IEnumerable<Variable>)Variables))
				{
					string name = GetVariableName(var.Name);
					// A variable whose normalised name already exists in Main is skipped, so
					// repeated calls do not process it again.
					if (FormGenerator.GetInternalVariable(VariablesRegion.Main, name) == null)
					{
						// Knowledge is applied using the node found under the normalised name; the
						// result is added only when it is not null and the name maps to the Null
						// region.
						InternalVariable internalVariable = FormGenerator.ApplyVariablesKnowledge(this, GetNodeFromName(name), name);
						VariablesRegion region = ((IVariablesGenerator)this).GetVariableRegion(name);
						if (internalVariable != null && region == VariablesRegion.Null)
						{
							((IVariablesGenerator)this).IncludeVariableInRegion(VariablesRegion.Null, internalVariable);
						}
					}
				}
			}
			else
			{
				// Regions are handled in the order the caller gave, and within each region in the
				// order GetVariablesInRegion returns its variables.
				foreach (VariablesRegion region in regions)
				{
					foreach (Variable var in ((IVariablesGenerator)this).GetVariablesInRegion(region))
					{
						string fixedVarName = GetVariableName(var.Name);
						// A fresh InternalVariable is built from the normalised name and the
						// original type, filled in by ApplyVariablesKnowledge, and then included
						// into FormGenerator.
						InternalVariable ivar = new InternalVariable(fixedVarName, var.Type);
						FormGenerator.ApplyVariablesKnowledge(this, GetNodeFromName(fixedVarName), ivar);
						FormGenerator.IncludeVariable(ivar);
					}
				}
			}
		}
		#endregion

		#region [ IMethodsGenerator Members ]
		// Foreign-key references from child tables are worked out for every sub-command, but only
		// the delete command uses them.
		public int GenerateSubCommand(Jalnora.SELDAZO.WebPanelBuilderGen.Generator.SubCommand subcommand, bool addParenthesis, bool generateDefinition)
		{
			AbstractWebFormHelper absWebForm = new AbstractWebFormHelper(this);
			Dictionary<ForeignKeyReference, int> fks = absWebForm.GetReferencesTables();
			bool hasFks = absWebForm.HasReferenceFromChilds(fks);

			switch (subcommand)
			{
				// Display and Check break out of the switch and so return 0; every other handled
				// case returns the code produced by FormGenerator.
				case SubCommand.Display:
					FormGenerator.GenerateDisplayMethodCommand(GetMethodType());
					break;

				case SubCommand.Check:
					FormGenerator.GenerateCheckMethodCommand();
					break;

				case SubCommand.SelectCommand:
					return FormGenerator.GenerateSelectMethodCommand(GetMethodType());
				case SubCommand.InsertCommand:
					return FormGenerator.GenerateInsertMethodCommand(eTransactionLevelType.Master);
				case SubCommand.UpdateCommand:
					return FormGenerator.GenerateUpdateMethodCommand(eTransactionLevelType.Master);

				case SubCommand.FK:
					return FormGenerator.GenerateFkMethodCommand(eTransactionLevelType.Master);
				case SubCommand.ReferencesFK:
					return FormGenerator.GenerateReferencesFkMethodCommand(eTransactionLevelType.Master);

				case SubCommand.DeleteCommand:
					{
						// The expected return code starts at 1 and adds the attribute count of
						// each referencing child. For example, children with 3 and 4 attributes
						// give 1 + 3 + 4 = 8.
						int expectedReturnCode = 1;

						if (hasFks)
						{
							// The foreach explicitly casts each ForeignKeyReference key to
							// TransactionDesignerPart to read AllAttributes.
							foreach (TransactionDesignerPart child in fks.Keys)
							{
								expectedReturnCode += child.AllAttributes.Length;
							}
						}

						return FormGenerator.GenerateDeleteMethodCommand(GetMethodType(), eTransactionLevelType.Master, expectedReturnCode);
					}
				case SubCommand.Delete:
					return FormGenerator.GenerateOnDeleteEventMethodCommand();
				case SubCommand.CheckOnDelete:
					// Reuses the general check generator, passing the CheckOnDelete method from
					// MethodsHelper.
					return FormGenerator.GenerateCheckMethodCommand(FormGenerator.MethodsHelper.CheckOnDelete);
			}

			// Reached by Display, Check and any sub-command with no case above.
			return 0;
		}
		#endregion

		#region [ IWebFormGenerator Members ]

		// The attribute fencing object is FormGenerator itself, so fencing state lives in that
		// shared generator.
		public ICustomAttributeFencing CustomAttributeFencing
		{
			get { return FormGenerator; }
		}

		#endregion
		#region Implementation of IGetCommands

		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Commands.Command> GetCommands()
		{
			List<Command> cmds = new List<Command>();

			return cmds;
		}

		#endregion

		#region Implementation of IPopOverGenerator

		// Whether pop-overs are produced is decided only by PopOverHelper's check on this node.
		bool IPopOverGenerator.ShouldGeneratePopOver() => PopOverHelper.ShouldGeneratePlainPopOversControls(this);

		// Starts as false, so dynamic variables are not requested until a caller sets it.
		public bool ShouldGenerateVariables { get; set; } = false;
		#endregion

		#region [ IRulesGenerator Members ]
		// A new WebFormRuleGenerator is built for each call, so this node keeps no rule-generation
		// state between calls.
		public void GenerateRulesRegion()
		{
			WebFormRuleGenerator ruleGen = new WebFormRuleGenerator(this);
			ruleGen.GenerateRulesRegion();
		}

		#region [ IWebFormGenerator Members ]
		// Auto-property with no initial value, so it stays null until a caller assigns a builder.
		public StringBuilder ModeCodeFence
		{
			get;
			set;
		}
		// Includes build up in FormGenerator.FormIncludes; nothing here checks for duplicates.
		public void AddFormInclude(string include)
		{
			FormGenerator.FormIncludes.Add(include);
		}
		#endregion
		#region Implementation of IWebFormGenerator
		// An action method always opens with the procedural refresh code, so that code comes
		// before the action's body.
		public void BeginGenerateActionMethod()
		{
			GenerateRefreshProcedural();
		}
		// Closes the action method by writing two blank lines, which separates it from whatever is
		// generated next.
		public void EndGenerateActionMethod()
		{
			this.GenerateSkipLine();
			this.GenerateSkipLine();
		}
		#endregion
		#region Implementation of ILanviRaPreview

		public void AddPreviewsForObject(INodeObject node)
		{
		}
		#endregion


		// The base defaults are applied first so that the parm rule mode set next is not replaced
		// by them.
		public override void SetDefaults()
		{
			base.SetDefaults();
			this.SetProperty(Properties.Procedural.PropertyNames.PARM_RULE_MODE, "Call");
		}

		#endregion

		#region ILayoutProcessor Members
		public void ProcessHtmlDocument(IHtmlDocument doc)
		{
		}
		#endregion

		#region IWebFormGenerator Members
		// Has no storage of its own; reading and writing both go straight to
		// FormGenerator.ExecutesConfirmMethod.
		bool IWebFormGenerator.ExecutesConfirmMethod { get => FormGenerator.ExecutesConfirmMethod; set => FormGenerator.ExecutesConfirmMethod = value; }
		#endregion
	}
}
