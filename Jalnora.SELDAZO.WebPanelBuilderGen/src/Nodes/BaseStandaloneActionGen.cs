/*
 * Builds, as plain text, the body of the click handler that an action node adds to a generated web
 * panel, and answers the method-generator questions for that class.
 * GenerateMainMethodContentForAction chooses a code shape. An action inside a grid's actions area
 * branches on the effective row selection mode and checks how many rows are selected before
 * running the user event. Any other action only handles the optional conditional confirmation. The
 * confirmation path shows its dialog through AppendDisplayConfirmDialogCode, and DoUserEvent emits
 * the user event call in every path. When security is enabled, the whole body is wrapped in an
 * authorization check.
 */
using System;
using System.Linq;
using System.Text;

using Artech.Udm.Framework;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Framework.Commands;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;


using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;


using Jalnora.SELDAZO.Common;

using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionControl", ControlType_Enum.ActionControl, ControlVisibilityType_Enum.Internal, "{InternalName}", true)]
    [MethodDef("ClickEvent", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Internal, "&{InternalName}_Action.Click", true)]
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Internal, "{InternalName}_Action", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.HandleEvent, MethodVisibilityType_Enum.External, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("SetRowPosition", MethodType_Enum.HandleEvent, MethodVisibilityType_Enum.Internal, "'E_SetRowPosition({InternalName})'", true)]
    [MethodDef("Event", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Internal, "'E_{InternalName}'", true)]
    [MethodDef("UserSub", MethodType_Enum.HandleEvent, MethodVisibilityType_Enum.External, "'U_{InternalName}'", false)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Returns the generated handler text. Every branch appends matching If/Else/EndIf lines,
		/// so the emitted blocks stay balanced when a branch is changed.
		/// </summary>
		internal string GenerateMainMethodContentForAction()
		{
			// main_code collects the action logic and sbActivity the final text. main_code must be
			// complete before it is copied into sbActivity at the end, because the security
			// wrapper is placed around it.
			StringBuilder main_code = new StringBuilder();
			WebFormNode webformNode = this.GetNode() as WebFormNode;
			StringBuilder sbActivity = new StringBuilder();

			// Row-selection checks apply only when both conditions hold: the action sits in an
			// actions node and has a grid ancestor.
			if (this.InsideActionsNode && this.IsInsideParentType<BaseGridNode>())
			{
				// Get the grid where this action is located
				BaseGridNode parentGridNode = this.GetParent<BaseGridNode>();
				BaseGridNode.GridType_Enum gridType = parentGridNode.gtb_GridType();
				// resetReload is true only for the WithoutBaseTable and WithBaseTable grid types.
				// In those cases the generated code sets the grid's Reload variable to False
				// before stopping at an error message or a confirm dialog.
				bool resetReload = gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable;

				if (this.EffectiveRowSelection() == RowSelectionEnum.None)
				{
					// The generated code stores the confirm message and calls the required-confirm
					// routine. If that routine sets ConfirmationRequired to True, the code saves
					// this action's user sub name in ConfirmationSubId and shows the dialog.
					// Otherwise it runs the user event at once.
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						main_code.AppendLine("&" + webformNode.prop_ConfirmMessage() + " = " + this.ConfirmMessage);
						main_code.AppendLine("Do " + this.prop_RequiredConfirm());
						main_code.AppendLine("If &" + webformNode.prop_ConfirmationRequired() + " = True");
						main_code.AppendLine("&" + webformNode.prop_ConfirmationSubId() + " = !\"" + this.prop_UserSub() + "\"");
						if (resetReload)
						{
							main_code.AppendLine("&" + parentGridNode.prop_Reload() + " = False");
						}
						// When a row position is needed, the grid's own row-position code goes
						// before the dialog is made visible.
						if (this.NeedSetRowPositionSubrutine)
						{
							parentGridNode.AppendSetRowPositionCode(main_code);
						}
						this.AppendDisplayConfirmDialogCode(main_code, webformNode);
						main_code.AppendLine("Else");
						this.DoUserEvent(main_code);
						main_code.AppendLine("EndIf");
					}
					else
					{
						this.DoUserEvent(main_code);
					}
				}
				else if (this.EffectiveRowSelection() == RowSelectionEnum.Multiple)
				{
					// With multi-row selection, the scope code is emitted ahead of the iterator
					// reset. The iterator then walks the rows in that scope.
					if (parentGridNode.HasMultiRowSelection())
					{
						AppendRowSelectionScopeCode(main_code, parentGridNode, this.RowSelectionScope);
					}
					// The generated code resets the iterator and fetches the first item. If
					// MultiRowHasNext is False, no row is selected, so it shows
					// ErrorNoSelectLineMessage and skips the action.
					main_code.AppendLine("Do " + parentGridNode.sub_ResetMultirowIterator());
					main_code.AppendLine("Do " + parentGridNode.sub_GetNextMultirowItem());
					main_code.AppendLine("If &" + parentGridNode.prop_MultiRowHasNext() + " = False");
					if (resetReload)
					{
						main_code.AppendLine("&" + parentGridNode.prop_Reload() + " = False");
					}
					main_code.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
					main_code.AppendLine("Else");
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						main_code.AppendLine("&" + webformNode.prop_ConfirmMessage() + " = " + this.ConfirmMessage);
						main_code.AppendLine("Do " + this.prop_RequiredConfirm());
						main_code.AppendLine("If &" + webformNode.prop_ConfirmationRequired() + " = True");
						main_code.AppendLine("&" + webformNode.prop_ConfirmationSubId() + " = !\"" + this.prop_UserSub() + "\"");
						if (resetReload)
						{
							main_code.AppendLine("&" + parentGridNode.prop_Reload() + " = False");
						}
						if (this.NeedSetRowPositionSubrutine)
						{
							parentGridNode.AppendSetRowPositionCode(main_code);
						}
						this.AppendDisplayConfirmDialogCode(main_code, webformNode);
						main_code.AppendLine("Else");
						this.DoUserEvent(main_code);
						main_code.AppendLine("EndIf");
					}
					else
					{
						this.DoUserEvent(main_code);
					}
					// Closes the selection check opened by the "If MultiRowHasNext = False" line
					// above.
					main_code.AppendLine("EndIf");
				}
				else if (this.EffectiveRowSelection() == RowSelectionEnum.Single)
				{
					// With multi-row selection, the generated code counts ticked lines by looping
					// over the grid SDT. For example, with two rows ticked SelectedRows becomes 2,
					// so the "> 1" test shows ErrorSelectMoreThanOneLineMessage.
					if (parentGridNode.HasMultiRowSelection())
					{
						// ---- Count the selected rows
						main_code.AppendLine("&" + parentGridNode.prop_SelectedRows() + " = 0");
						main_code.AppendLine("For Each Line in " + parentGridNode.sdt_Grid());
						main_code.AppendLine("If &" + parentGridNode.prop_ItemSelected());
						main_code.AppendLine("&" + parentGridNode.prop_SelectedRows() + "+=1");
						main_code.AppendLine("EndIf");
						main_code.AppendLine("EndFor");
						main_code.AppendLine("If &" + parentGridNode.prop_SelectedRows() + " = 0");
						main_code.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
						main_code.AppendLine("Else");
						main_code.AppendLine("If &" + parentGridNode.prop_SelectedRows() + " > 1");
						main_code.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
					}
					else
					{
						// Without multi-row selection, the generated code fetches from the
						// iterator twice. If the first fetch finds nothing, no row is selected. If
						// a second fetch finds another item, more than one row is selected. For
						// example, with exactly one selected row the first HasNext is True and the
						// second is False, so control reaches the Else below.
						main_code.AppendLine("Do " + parentGridNode.sub_ResetMultirowIterator());
						main_code.AppendLine("Do " + parentGridNode.sub_GetNextMultirowItem());
						main_code.AppendLine("If &" + parentGridNode.prop_MultiRowHasNext() + " = False");
						if (resetReload)
						{
							main_code.AppendLine("&" + parentGridNode.prop_Reload() + " = False");
						}
						main_code.AppendLine("msg(\"" + ErrorNoSelectLineMessage + "\")");
						main_code.AppendLine("Else");
						main_code.AppendLine("Do " + parentGridNode.sub_GetNextMultirowItem());
						main_code.AppendLine("If &" + parentGridNode.prop_MultiRowHasNext() + " = True");
						if (resetReload)
						{
							main_code.AppendLine("&" + parentGridNode.prop_Reload() + " = False");
						}
						main_code.AppendLine("msg(\"" + ErrorSelectMoreThanOneLineMessage + "\")");
					}
					// Both shapes above leave two If blocks open, and the Else here plus the two
					// closing EndIf lines fit either shape.
					main_code.AppendLine("Else");
					if (Confirm == ConfirmTypeEnum.Conditional)
					{
						main_code.AppendLine("&" + webformNode.prop_ConfirmMessage() + " = " + this.ConfirmMessage);
						main_code.AppendLine("Do " + this.prop_RequiredConfirm());
						main_code.AppendLine("If &" + webformNode.prop_ConfirmationRequired() + " = True");
						main_code.AppendLine("&" + webformNode.prop_ConfirmationSubId() + " = !\"" + this.prop_UserSub() + "\"");
						if (resetReload)
						{
							main_code.AppendLine("&" + parentGridNode.prop_Reload() + " = False");
						}
						if (this.NeedSetRowPositionSubrutine)
						{
							parentGridNode.AppendSetRowPositionCode(main_code);
						}
						this.AppendDisplayConfirmDialogCode(main_code, webformNode);
						main_code.AppendLine("Else");
						// The two fetches above advanced the iterator, so it is reset before the
						// user event runs. The counting shape never touched the iterator and needs
						// no reset.
						if (!parentGridNode.HasMultiRowSelection())
						{
							main_code.AppendLine("Do " + parentGridNode.sub_ResetMultirowIterator());
						}
						this.DoUserEvent(main_code);
						main_code.AppendLine("EndIf");
					}
					else
					{
						if (!parentGridNode.HasMultiRowSelection())
						{
							main_code.AppendLine("Do " + parentGridNode.sub_ResetMultirowIterator());
						}
						this.DoUserEvent(main_code);
					}
					main_code.AppendLine("EndIf");
					main_code.AppendLine("EndIf");
				}
			}
			else
			{
				// Actions outside a grid's actions node skip row selection and only handle
				// conditional confirmation.
				if ( Confirm == ConfirmTypeEnum.Conditional )
				{
                    main_code.AppendLine("&" + webformNode.prop_ConfirmMessage() + " = " + this.ConfirmMessage);
                    main_code.AppendLine("Do " + this.prop_RequiredConfirm());
                    main_code.AppendLine("If &" + webformNode.prop_ConfirmationRequired() + " = True");
                    main_code.AppendLine("&" + webformNode.prop_ConfirmationSubId() + " = !\"" + this.prop_UserSub() + "\"");
                    // When the action is initialized in the load event, the parent grid's Reload
                    // reset and row-position code are added, as in the grid branch.
                    if (this.IsInitializedInLoadEvent())
                    {
                        BaseGridNode parentGridNode = this.GetParent<BaseGridNode>();
                        BaseGridNode.GridType_Enum gridType = parentGridNode.gtb_GridType();
                        if (gridType == BaseGridNode.GridType_Enum.WithoutBaseTable || gridType == BaseGridNode.GridType_Enum.WithBaseTable)
                        {
                            main_code.AppendLine("&" + parentGridNode.prop_Reload() + " = False");
                        }
                        if (this.NeedSetRowPositionSubrutine)
                        {
                            parentGridNode.AppendSetRowPositionCode(main_code);
                        }
                    }
                    this.AppendDisplayConfirmDialogCode(main_code, webformNode);
                    main_code.AppendLine("Else");
                    this.DoUserEvent(main_code);
                    main_code.Append("EndIf");
                }
                else
                {
                    this.DoUserEvent(main_code);
                }
			}

            // Builds the Activity variable from the entity, transaction, activity type, program
            // name and standard activity type. It then opens an If that runs the body only when
            // K2BIsAuthorizedActivity accepts that activity.
            if (HasSecurityEnabled)
            {
                sbActivity.AppendLine(StandardVariables.Activity + " = new()");
                sbActivity.AppendLine(StandardVariables.Activity + ".EntityName = !\"" + EntityName + "\"");
                sbActivity.AppendLine(StandardVariables.Activity + ".TransactionName = !\"" + TransactionName + "\"");
                sbActivity.AppendLine(StandardVariables.Activity + ".UserActivityType = !\"" + ActivityName + "\"");
                sbActivity.AppendLine(StandardVariables.Activity + ".PgmName = &PgmName");
                sbActivity.AppendLine(StandardVariables.Activity + ".StandardActivityType = K2BStandardActivityType." + StandardActivityType);
                sbActivity.AppendLine("If K2BIsAuthorizedActivity(" + StandardVariables.Activity + ")");
            }

            // The action body goes inside the authorization If when security is enabled, and
            // stands alone otherwise.
            sbActivity.AppendLine(main_code.ToString());

            if (HasSecurityEnabled)
            {
                // Only the EnabledWithSubmit log setting adds an Else for the unauthorized case.
                // That Else carries activity-log code built from the ActionPerformed call on the
                // activity. The EndIf after it closes the authorization If in every security case.
                if (ActivityLogValue == ActivityLogValue.EnabledWithSubmit)
                {
                    sbActivity.AppendLine("Else");
                    this.ActivityLogClass.GenerateCurrentNodeCode(ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, this.GetNode(), StandardVariables.ActionPerformed + "(" + StandardVariables.Activity + ")", sbActivity);
                }
                sbActivity.AppendLine("EndIf");
            }

            return sbActivity.ToString();
        }

        /// <summary>
        /// Shows the conditional confirm dialog. The message is copied into the dialog SDT only
        /// when the web form's SDT generator is None, while the dialog's Visible flag is set to
        /// True in every case.
        /// </summary>
        void AppendDisplayConfirmDialogCode(StringBuilder sb, WebFormNode webformNode)
        {
            if (webformNode.gtm_SDT_Generator() == WebFormGenerators_Enum.None)
            {
                sb.AppendLine(webformNode.sdt_ConditionalConfirmDialog() + ".ConfirmMessage = &" + webformNode.prop_ConfirmMessage() + "");
            }
            sb.AppendLine(webformNode.sdt_ConditionalConfirmDialog() + ".Visible = True");
        }

        #region IMethodsGenerator Implementation
        /// <summary>
        /// Gets the declaration for an event.
        /// </summary>
        /// <param name="method"></param>
        /// <returns></returns>
        public string GetMethodParameters( MethodDefAttribute method )
        {
            // Returns null for every method definition it is given.
            return null;
        }

        /// <summary>
        /// Return false to delete all contents of a method on every generation, so that it is always kept empty.
        /// </summary>
        /// <param name="method">Method to evaluate</param>
        /// <returns>True to keep code done by the user in a particular method.</returns>
        public bool KeepUserParameters( MethodDefAttribute method )
        {
            return false;
        }
        #endregion
    }
}
