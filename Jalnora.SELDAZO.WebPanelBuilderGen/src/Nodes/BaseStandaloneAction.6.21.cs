/*
 * Generates source text for a standalone action node by appending lines to a shared StringBuilder
 * through overridden hooks of its base class. The class attributes declare the control, variables
 * and methods that are derived from InternalName. For Dynamic actions inside grid items, the
 * main-method hooks wrap the action in a commented foreach-selection block: the multiple-selection
 * scope hook opens the block and the post-security hook closes it, using the same grid conditions.
 * Other hooks write the user-controls function, the activity-log entry, the unauthorized-access
 * branch and the form variables the action needs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Common.Framework.Intellisense;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Xgh;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.VisualsBase;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.CustomTypes;
using Artech.Genexus.Common.Parts.SDT;
using LanviRa.Utils;
using Artech.Genexus.Common;
using static System.FormattableString;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region BaseStandaloneAction
	/// <summary>
	/// The templates embed {InternalName}, so the control, the Action variable and the six declared
	/// methods all get names keyed by this node's internal name.
	/// </summary>
	[ControlDef("ActionControl",
		ControlType_Enum.Action,
		ControlVisibilityType_Enum.Form,
		"{InternalName}",
		true
		)]
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Form, "{InternalName}_Action", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Form, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Form, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "&{InternalName}_Action.Click", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Generated, "'E_SetRowPosition({InternalName})'", true)]
	public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		#region activityLogItemsResolver

		/// <summary>
		/// Forwards each call to ActivityLog; only GetValues adds context, passing
		/// ForceButtonExplicitValues along with the property bag.
		/// </summary>
		public class ActivityLogDefaultItemsResolver : Jalnora.Common.Properties.IValuesResolver
		{
			public bool GetNonExclusiveValuesSupported()
			{
				return ActivityLog.GetNonExclusiveValuesSupported();
			}

			public string GetNameFromValue(object value)
			{
				return (string)ActivityLog.GetNameFromValue(value);
			}

			public object GetValueFromName(string name)
			{
				return ActivityLog.GetValueFromName(name);
			}

			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				return ActivityLog.GetValues(properties, PropertiesOwner.ForceButtonExplicitValues);
			}
		}
		#endregion

		protected override void AppendMainMethodPreSecurityCode()
		{
            // Stays false unless the parent is an ActionsNode, so only that parent can suppress
            // the Click call.
            bool handlesActionInvocation = false;
            if (Parent is ActionsNode)
                 handlesActionInvocation = ((ActionsNode)Parent).HandlesActionInvocation;

            // The Click call is written only for actions that are not Text, not combo and not
            // invoked by their parent; for a control named X it emits "&X.Click()". It is appended
            // before the base code runs, so it comes first in the output.
            if (Type != Nodes.ActionTypeEnum.Text && !IsComboAction && !handlesActionInvocation)
			{
				StringBuilder.AppendLine(String.Format("&{0}.{1}()", ControlName, "Click"));
			}
			base.AppendMainMethodPreSecurityCode();
		}

		protected override void AppendMainMethodMultipleSelectionScopeCode()
		{
            // Non-Dynamic actions use the base behaviour unchanged.
            if (Type != ActionTypeEnum.Dynamic)
            {
                base.AppendMainMethodMultipleSelectionScopeCode();
                return;
            }

			// A Dynamic action whose parent is not a GridItemsNode emits nothing here.
			if (Parent is GridItemsNode)
			{
				var gridparent = (BaseGridNode)(Parent.FindBranchByType(typeof(BaseGridNode)));
				if (gridparent != null)
				{
					if (gridparent.GridType == BaseGridNode.GridType_Enum.GridCommon)
					{
						// A common grid opens the commented foreach only when it generates new row
						// selection; AppendMainMethodPostSecurityCode checks the same condition
						// before closing it.
						if (gridparent.ShouldGenerateNewRowSelection())
						{
							gridparent.StartCommentedForeachSelected(StringBuilder);
							StringBuilder.AppendLine(String.Format("// GridSRV.{0}()", Name));                    
						}
					}
					else if (gridparent.GridType == BaseGridNode.GridType_Enum.GridProf)
					{
						gridparent.StartCommentedForeachMultirowSelection(StringBuilder);
						StringBuilder.AppendLine(String.Format("// GAMRemoteObject.{0}()", Name));
						IGridItem giiv = (IGridItem)Parent;
						// The row index variable is named after the node three levels up, so for
						// an internal name G1 this emits "G1_RowIndex = " followed by the
						// selection variable name.
						if (giiv.GenerateRowSelectionVariable)
							StringBuilder.AppendLine(String.Format("{0} = {1}", Parent.Parent.Parent.InternalName + "_RowIndex", giiv.GridRowSelectionVariableName));

					}
				}
			}
		}

		protected override void AppendMainMethodPostSecurityCode()
		{
            // Mirrors AppendMainMethodMultipleSelectionScopeCode branch by branch, so every
            // foreach block opened there is closed here.
            if (Type != ActionTypeEnum.Dynamic)
            {
                base.AppendMainMethodPostSecurityCode();
                return;
            }

            if (Parent is GridItemsNode)
            {
                var gridparent = (BaseGridNode)(Parent.FindBranchByType(typeof(BaseGridNode)));
                if (gridparent != null)
                {
                    if (gridparent.GridType == BaseGridNode.GridType_Enum.GridCommon)
                    {
                        if (gridparent.ShouldGenerateNewRowSelection())
                            gridparent.EndCommentedForeachSelected(StringBuilder);
                    }
                    else if (gridparent.GridType == BaseGridNode.GridType_Enum.GridProf)
                    {
                        gridparent.EndCommentedForeachMultirowSelection(StringBuilder);
                    }
                }
            }
        }

		/// <summary>
		/// Recomputed from InternalName on every read.
		/// </summary>
		public string ControlName
		{
			get => GetControlNameFromId(this.InternalName);
		}


		protected override void AppendUserControls()
		{
			// Only the WelcomePage, ReturnParent, CancelRecord, SubmitRecord, Return and
			// LinkedPanel types get an extra "return ('E_{InternalName}')" line. For other types
			// the element is null, which String.Join writes as an empty string.
			StringBuilder.AppendLine(String.Join("", Invariant($"Protected Function {ControlName}_UserControls() As Object"),
			(Type == ActionTypeEnum.WelcomePage ||
					Type == ActionTypeEnum.ReturnParent ||
					Type == ActionTypeEnum.CancelRecord ||
					Type == ActionTypeEnum.SubmitRecord ||
			        Type == ActionTypeEnum.Return||
                    Type == ActionTypeEnum.LinkedPanel)
					? Invariant($"{Environment.NewLine}   return ('E_{InternalName}')") : null));
			AppendSecurityCodeWithUserControlsNoPermission(ControlName);
			var webFormGenerator = ((WebFormNode)GetBranch(typeof(WebFormNode))).WebFormGenerator;
			if (webFormGenerator == WebFormGenerators_Enum.LoadGeneratedCode)
			{
				FormVariable activityVariable = Jalnora.SELDAZO.ObjectDesigner.Generator.FormSection.GetVariable("Activity");
				StringBuilder.AppendLine(String.Join("", Invariant($"Protected {activityVariable.ResolvedDataTypeSimple}"), $" function {ControlName}_LastUserControl() as boolean;"));
                if (webFormGenerator != WebFormGenerators_Enum.WebPanel)
				    AppendLog(ControlName);
				// Opens an "If (true" condition that the next two lines continue and the "endif"
				// line closes.
				AppendUserControl(ControlName);
				StringBuilder.AppendLine(String.Join("", Invariant($"Protected function {ControlName}_UserControlsProcedural() as numeric "), $" }}"));
				StringBuilder.AppendLine($"        0");
				StringBuilder.AppendLine("endif");
			}
			// Written on every path, so the function is terminated even when the LoadGeneratedCode
			// block is skipped.
			StringBuilder.AppendLine("EndFunction");

		}

		/// <summary>
		/// Returns 1 early when the last user control reports true, then leaves "If (true" open for
		/// the caller to finish.
		/// </summary>
		private void AppendUserControl(String controlName)
		{
			StringBuilder.AppendLine($"If {controlName}_LastUserControl()");
			StringBuilder.AppendLine("  Return 1");
			StringBuilder.AppendLine("EndIf");
			StringBuilder.AppendLine("If (true");
		}

		protected override void AppendMethods()
		{
			base.AppendMethods();
			// The SetRowPosition subroutine is emitted only for Event actions whose controller has
			// Index 0.
			if (Type == ActionTypeEnum.Event && (Controller as ActionNode).Index == 0)
				AppendSetRowPositionMethod();
		}

	    /// <summary>
	    /// Builds one log entry in a fixed sequence: start the entry, log grid keys, add
	    /// properties, add the configured items, then close it with AddLogEntry.
	    /// </summary>
	    protected override void AppendLogPropertiesCode()
		{
			ActivityLogDefaultItems activityLogDefaultItems = LanviRa.Utils.ActivityLog.GetDefaultItems(this.ActivityLogItems, this, PropertiesOwner.ForceButtonExplicitValues);

			LanviRa.Utils.ActivityLog.StartLogEntry(
				activityLogDefaultItems,
				this.Description,
				LanviRa.Utils.ActivityLog.Parameters.Empty,
				InternalName,
				StringBuilder);

			AppendCodeToLogGridKeys(true, activityLogDefaultItems);

			LanviRa.Utils.ActivityLog.AddLogProperty("Type", TypeDescriptor.GetProperties(this)["Type"].GetValue(this).ToString(), StringBuilder);

			// Keeps the second dot-separated segment when one exists: "Grid.Delete" and "Delete"
			// both give "Delete", and "A.B.C" gives "B".
			string[] parts = Name.Split('.');
			String name;
			if (parts.Length > 1)
				name = parts[1];
			else
				name = parts[0];

			// An empty name, or any WelcomePage action, is not logged under "Name".
			if (!String.IsNullOrEmpty(name) && (Type != ActionTypeEnum.WelcomePage))
			{
				LanviRa.Utils.ActivityLog.AddLogProperty("Name", name, StringBuilder);
			}

			if (this.IsComboAction)
			{
				LanviRa.Utils.ActivityLog.AddLogProperty("Action", this.ActionParameters.Data, StringBuilder);
			}

            // A resolved variable is logged by the name of its KB reference, and only when that
            // reference exists. An unresolved id falls back to logging the variable name derived
            // from the id.
            if (VariableInternalId != null)
            {
                Variable actionVariable = GetReferencedVariable();

                if (actionVariable != null)
                {
                    KBObjectReference reference = actionVariable.GetReference(((BaseControlNode)this).Model.WorkingPattern);
                    if (reference != null)
                    {
                        string refName = reference.GetName(variablesPart.Model);
                        LanviRa.Utils.ActivityLog.AddLogProperty(actionVariable.KBEntityInformation, refName, StringBuilder);
                    }
                }
                else
                {
                    LanviRa.Utils.ActivityLog.AddLogProperty("Variable", GetVariableNameFromId(VariableInternalId), StringBuilder);
                }
            }

			LanviRa.Utils.ActivityLog.AddActivityLogItems(this.ActivityLogItems, this.StringBuilder);

			LanviRa.Utils.ActivityLog.AddLogEntry(
				this.InternalName,
				LanviRa.Utils.ActivityLog.EntryTypeInformation,
				StringBuilder);
		}

		/// <summary>
		/// Wraps the body from the virtual hook between the MethodCode header and "EndSub", so
		/// subclasses supply only the body.
		/// </summary>
		private void AppendSetRowPositionMethod()
		{
			String controlName = this.ControlName;
			StringBuilder.Append(MethodCode(String.Empty, controlName));
			StringBuilder.AppendLine();
			BaseGridNode gridbase = (BaseGridNode)(GetBranch(typeof(BaseGridNode)));
			this.GenerateSetRowPositionBody(gridbase);
			StringBuilder.AppendLine("EndSub");
		}

		/// <summary>
		/// Empty by default, which leaves SetRowPosition as a subroutine with no body.
		/// </summary>
		protected virtual void GenerateSetRowPositionBody(BaseGridNode gridbase)
		{

		}


		#region Generation of row selection for Work With style

		protected override void AppendSecurityLog()
		{
			// Additions below go into ActivityLogItems, which GetDefaultItems reads further down.
			var activityLogItemsCollection = ActivityLogItems;

			var gridparent = (BaseGridNode)(Parent.FindBranchByType(typeof(BaseGridNode)));
			if (gridparent != null)
			{
				// Only common grids contribute extra log items; other grid types, or no grid at
				// all, go straight to the default items.
				if (gridparent.GridType == BaseGridNode.GridType_Enum.GridCommon)
				{
					var gridNodeVar = Variables.GetVariableNodeFromInternalName(gridparent.InternalName);
					if (gridNodeVar != null)
					{
						// The grid variable's data type is logged only when its item is an SDT
						// item, using the SDT's full name.
						if (gridNodeVar.Item is Jalnora.Genexus.Common.Parts.SDT.SDTItem varSdtitem)
						{
							var ofDataType = varSdtitem.FullName;
							activityLogItemsCollection.Add("GXI_LVOFDataType", ofDataType, gridNodeVar.ValueExpression);
						}
					}

					// The row-selection reference is added only when the parent ActionsNode
					// handles invocation and the grid allows foreach-selected.
					if (Parent is ActionsNode actionsNode && actionsNode.HandlesActionInvocation)
					{
						if (gridparent.ForEachSelectedIsApplicable())
						{
							var gridNodeVarRef = Variables.GetVariableNodeFromInternalName(gridparent.GridRowSelectionInternalVariable);
							if (gridNodeVarRef != null)
								activityLogItemsCollection.Add("GXI_LVOFRef", gridNodeVarRef.GridRowSelectionVariableName, gridNodeVarRef.ValueExpression);
						}
					}
				}
			}
			// Computed after the grid items are added, so they are part of the log call below.
			ActivityLogDefaultItems activityLogDefaultItems = LanviRa.Utils.ActivityLog.GetDefaultItems(this.ActivityLogItems, this, PropertiesOwner.ForceButtonExplicitValues);
			var permissionFromActivityName = LanviRa.Utils.ActivityLog.GetPermissionFromActivityName;
			LanviRa.Utils.ActivityLog.LogUnauthorizedActionAccess(Name, ActivityLogValue.LogEventAuthorizationFailed, activityLogDefaultItems, activityLogItemsCollection, InternalName, permissionFromActivityName, StringBuilder);
			// Emits a jump to this control's label, for example "goto Noauthorized_X" for control
			// X, followed by "Endif".
			StringBuilder.AppendLine(String.Format("    goto Noauthorized_{0}", ControlName));
			StringBuilder.AppendLine("Endif");
		}
		#endregion

		#region Base methods
		/// <summary>
		/// Routes parser-method generation to the base class's default implementation.
		/// </summary>
		public override void GenerateParserMethodssFromId(ParserMethods methods)
		{
			base.GenerateParserMethodsDefault(methods);
		}
		#endregion

		#region Variables
		/// <summary>
		/// Yields at most two variables: one holding the action's value and, when security is
		/// enabled, the Activity variable.
		/// </summary>
		public override IEnumerable<FormVariable> GetFormVariables()
		{
			if (Parent is ActionGroupNode)
			{
				if (IsInsideParentType<GridColumnsNode>())
				{
					Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(variablesPart);
					// Inside grid columns, Text and Default actions get VARCHAR and every other
					// type gets LONGVARCHAR.
					variable.SetCharacteristics(Type == ActionTypeEnum.Text || Type == ActionTypeEnum.Default ? eDBType.VARCHAR : eDBType.LONGVARCHAR);
					yield return new FormVariable(variable, InternalName);
				}
			}
			else if (Type == ActionTypeEnum.Text)
			{
				Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(variablesPart);
				variable.SetCharacteristics(eDBType.VARCHAR);
				yield return new FormVariable(variable, InternalName);
			}
			else if ((Type == ActionTypeEnum.Image && Parent is GridColumnsNode) || Parent is LayoutContentNode)
			{
				Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(variablesPart);
				variable.SetCharacteristics(eDBType.LONGVARCHAR);
				yield return new FormVariable(variable, InternalName);
			}

			if (HasSecurityEnabled)
			{
				Jalnora.Genexus.Common.Variable activityVariable = new Jalnora.Genexus.Common.Variable(variablesPart);
				VariableHelper.SetCharacteristics(variablesPart.Model, StandardVariables.Activity.Type, activityVariable);
				yield return new FormVariable(activityVariable, StandardVariables.Activity.Name);
			}
		}

		#endregion




		#region Methods

		/// <summary>
		/// Exposed only through IMethodsGenerator; it searches this node's branch for the enclosing
		/// grid on every read.
		/// </summary>
		BaseGridNode IMethodsGenerator.Grid
		{
			get { return (BaseGridNode)this.FindBranchByType(typeof(BaseGridNode)); }
		}

		#endregion
	}


	#endregion

}
