/*
 * Provides shared code-generation support for standalone action nodes of a web panel. The
 * attributes declare the action variable, Activity variable, event and method slots and action
 * control, most of them named from a template filled with the node's InternalName. A nested
 * resolver exposes ActivityLog's default items as property values. A long run of internal static
 * helpers takes object-typed arguments, casts them to the expected designer, grid, string or
 * StringBuilder types and forwards to one member, several of them passing a StringBuilder on to
 * ActivityLog and BaseGridNode methods. A private iterator yields the FormVariable entries an
 * action needs: at most one action variable named after the node, then an Activity variable when
 * security is enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.SDT;
using LanviRa.Utils;
using LanviRa.Resources;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [VariableDef("Action", VariableVisibilityType_Enum.Fixed, "{InternalName}_Action", true)]
    [VariableDef("Activity")]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "&{InternalName}_Action.Click", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Method, MethodVisibilityType_Enum.User, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Generated, "'E_{InternalName}'", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.Method, MethodVisibilityType_Enum.Generated, "'E_SetRowPosition({InternalName})'", true)]
    [MethodDef("UserSub", MethodType_Enum.Method, MethodVisibilityType_Enum.User, "'U_{InternalName}'", false)]
    [ControlDef("ActionControl", ControlType_Enum.SimpleControl, ControlVisibilityType_Enum.Fixed, "{InternalName}", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// Implements IValuesResolver with no logic of its own: each member forwards to the static
        /// ActivityLog member of the same name, so the values it offers change only when
        /// ActivityLog changes.
        /// </summary>
        public class ActivityLogDefaultItemsResolver : IValuesResolver
        {
            public bool GetNonExclusiveValuesSupported()
            {
                return ActivityLog.GetNonExclusiveValuesSupported();
            }

            public string GetNameFromValue(object value)
            {
                
                return ActivityLog.GetNameFromValue(value);
            }

            public object GetValueFromName(string name)
            {
                return ActivityLog.GetValueFromName(name);
            }

            public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
            {
                // The property bag is passed through, but the owner is fixed to
                // PropertiesOwner.Events whatever the bag holds.
                return ActivityLog.GetValues(properties, PropertiesOwner.Events);
            }

            public ActivityLogDefaultItemsResolver()
            {
            }
        }

        /// <summary>
        /// Both message getters return resource text typed as object, and FormatString casts its
        /// first argument back to string.
        /// </summary>
        internal static object GetNoVisibleResolverMessage()
        {
                        return Messages.PELRETECNoVisibleResolverImplemented;
        }

        internal static object GetUnableToValidatePropertyMessage()
        {
                        return Messages.PELRETECUnableToValidateProperty;
        }

        /// <summary>
        /// The first argument is the format and b fills {0}; for example, "Value {0} is invalid"
        /// with b "Color" gives "Value Color is invalid". A format that refers to {1} throws
        /// FormatException, because only one argument is supplied.
        /// </summary>
        internal static object FormatString(object a, object b)
        {
                        return string.Format(((string)(a)), b);
        }

        /// <summary>
        /// This helper and those below use direct casts. An argument of the wrong type throws
        /// InvalidCastException, and a null target throws NullReferenceException when its member is
        /// read.
        /// </summary>
        internal static bool GetHandlesActionInvocation(object a)
        {
                        return ((ActionsNode)(a)).HandlesActionInvocation;
        }

        internal static ActionTypeEnum GetActionType(object a)
        {
                        return ((BaseStandaloneAction)(a)).Type;
        }

        internal static BaseGridNode.GridType_Enum GetGridType(object a)
        {
                        return ((BaseGridNode)(a)).GridType;
        }

        internal static object NodeControlNameFromId(object a, object b)
        {
                        return ((BaseDesignerNode)(a)).GetControlNameFromId(((string)(b)));
        }

        /// <summary>
        /// string.Concat treats a null part as empty, so "Grid1" and null give "Grid1".
        /// ConcatThree, ConcatFour and ConcatAll behave the same way.
        /// </summary>
        internal static object ConcatTwo(object a, object b)
        {
                        return string.Concat(((string)(a)), ((string)(b)));
        }

        /// <summary>
        /// Returns the same builder it was given, so the result can be chained or ignored.
        /// </summary>
        internal static object AppendTextLine(object a, object b)
        {
                        return ((System.Text.StringBuilder)(a)).AppendLine(((string)(b)));
        }

        /// <summary>
        /// a is the separator: ", " with {"A", "B"} gives "A, B". A null array throws
        /// ArgumentNullException.
        /// </summary>
        internal static object JoinStrings(object a, object b)
        {
                        return string.Join(((string)(a)), ((string[])(b)));
        }

        internal static object NodeVariableNameFromId(object a, object b)
        {
                        return ((BaseDesignerNode)(a)).GetVariableNameFromId(((string)(b)));
        }

        /// <summary>
        /// The Start and End grid helpers only pass the builder on, and the text they write is
        /// decided by BaseGridNode. Code appended between a Start call and its matching End call on
        /// the same builder therefore follows whatever the Start call wrote.
        /// </summary>
        internal static void GridStartCommentedForeachSelected(object a, object b)
        {
                        ((BaseGridNode)(a)).StartCommentedForeachSelected(((System.Text.StringBuilder)(b)));
        }

        internal static void GridEndCommentedForeachSelected(object a, object b)
        {
                        ((BaseGridNode)(a)).EndCommentedForeachSelected(((System.Text.StringBuilder)(b)));
        }

        internal static bool GridShouldGenerateNewRowSelection(object a)
        {
                        return ((BaseGridNode)(a)).ShouldGenerateNewRowSelection();
        }

        internal static void GridStartCommentedForeachMultirowSelection(object a, object b)
        {
                        ((BaseGridNode)(a)).StartCommentedForeachMultirowSelection(((System.Text.StringBuilder)(b)));
        }

        internal static void GridEndCommentedForeachMultirowSelection(object a, object b)
        {
                        ((BaseGridNode)(a)).EndCommentedForeachMultirowSelection(((System.Text.StringBuilder)(b)));
        }

        internal static bool GetGenerateRowSelectionVariable(object a)
        {
                        return ((IGridItem)(a)).GenerateRowSelectionVariable;
        }

        internal static object GetItemRowSelectionVariableName(object a)
        {
                        return ((IGridItem)(a)).GridRowSelectionVariableName;
        }

        internal static object AppendText(object a, object b)
        {
                        return ((System.Text.StringBuilder)(a)).Append(((string)(b)));
        }

        internal static object AppendEmptyLine(object a)
        {
                        return ((System.Text.StringBuilder)(a)).AppendLine();
        }

        /// <summary>
        /// Uses the non-generic IEnumerator, so any collection's enumerator fits. It returns false
        /// once the sequence is exhausted.
        /// </summary>
        internal static bool MoveNextItem(object a)
        {
                        return ((System.Collections.IEnumerator)(a)).MoveNext();
        }

        internal static void DisposeObject(object a)
        {
                        ((System.IDisposable)(a)).Dispose();
        }

        internal static object NodeEventNameFromId(object a, object b)
        {
                        return ((BaseDesignerNode)(a)).GetEventNameFromId(((string)(b)));
        }

        internal static object ConcatThree(object a, object b, object c)
        {
                        return string.Concat(((string)(a)), ((string)(b)), ((string)(c)));
        }

        internal static WebFormGenerators_Enum GetWebFormGenerator(object a)
        {
                        return ((WebFormNode)(a)).WebFormGenerator;
        }

        internal static object ConcatFour(object a, object b, object c, object d)
        {
                        return string.Concat(((string)(a)), ((string)(b)), ((string)(c)), ((string)(d)));
        }

        internal static object ConcatAll(object a)
        {
                        return string.Concat(((string[])(a)));
        }

        /// <summary>
        /// The arguments arrive as builder, grid node, text and keep that order for the class's own
        /// AppendMainMethodMultipleSelectionScopeCode.
        /// </summary>
        internal static void AppendMultipleSelectionScopeCode(object a, object b, object c)
        {
                        AppendMainMethodMultipleSelectionScopeCode(((System.Text.StringBuilder)(a)), ((BaseGridNode)(b)), ((string)(c)));
        }

        internal static object NodeEventName(object a, object b)
        {
                        return ((BaseDesignerNode)(a)).GetEventNameFromId(((string)(b)));
        }

        internal static void GridSetSelectedKeysSource(object a, object b)
        {
                        ((BaseGridNode)(a)).SetSelectedKeysSource(((System.Text.StringBuilder)(b)));
        }

        internal static object GetFieldName(object a)
        {
                        return ((FieldDefinition)(a)).Name;
        }

        internal static object GetNodeInternalName(object a)
        {
                        return ((BaseDesignerNode)(a)).InternalName;
        }

        /// <summary>
        /// Reads ActivityLog.GetPermissionFromActivityName as a value and boxes it. It does not
        /// call it with arguments.
        /// </summary>
        internal static object GetPermissionFromActivityName()
        {
                        return ActivityLog.GetPermissionFromActivityName;
        }

        /// <summary>
        /// Differs from WriteActionAccessLog only in its sixth argument, which is cast to string
        /// here and to ActivityLog.GridKey there. The last argument is the builder that receives
        /// the output.
        /// </summary>
        internal static void WriteUnauthorizedActionAccessLog(object a, ActivityLogValue b, ActivityLogDefaultItems c, object d, object e, object f, object g)
        {
                        ActivityLog.LogUnauthorizedActionAccess(((string)(a)), b, c, ((ActivityLogItemsCollection)(d)), ((string)(e)), ((string)(f)), ((System.Text.StringBuilder)(g)));
        }

        internal static object GetActionControlName(object a)
        {
                        return ((BaseStandaloneAction)(a)).ControlName;
        }

        internal static bool GetIsComboAction(object a)
        {
                        return ((BaseStandaloneAction)(a)).IsComboAction;
        }

        internal static object GetVariableInternalId(object a)
        {
                        return ((BaseStandaloneAction)(a)).VariableInternalId;
        }

        internal static object NodeVariableName(object a, object b)
        {
                        return ((BaseDesignerNode)(a)).GetVariableNameFromId(((string)(b)));
        }

        internal static object GetPartModel(object a)
        {
                        return ((KBObjectPart)(a)).Model;
        }

        internal static object GetReferenceName(object a, object b)
        {
                        return ((KBObjectReference)(a)).GetName(((KBModel)(b)));
        }

        /// <summary>
        /// Both operands are cast to KBObjectReference first, so any inequality operator that type
        /// defines is the one applied, not plain object reference comparison.
        /// </summary>
        internal static bool ReferencesDiffer(object a, object b)
        {
                        return (KBObjectReference)(a) != (KBObjectReference)(b);
        }

        /// <summary>
        /// Matches the ActivityLog.GridKey type that WriteActionAccessLog casts its sixth argument
        /// to.
        /// </summary>
        internal static object GetEmptyGridKey()
        {
                        return ActivityLog.GridKey.Empty;
        }

        internal static void WriteActionAccessLog(object a, ActivityLogValue b, ActivityLogDefaultItems c, object d, object e, object f, object g)
        {
                        ActivityLog.LogActionAccess(((string)(a)), b, c, ((ActivityLogItemsCollection)(d)), ((string)(e)), ((ActivityLog.GridKey)(f)), ((System.Text.StringBuilder)(g)));
        }

        internal static void GridStartForeachSelected(object a, object b)
        {
                        ((BaseGridNode)(a)).StartForeachSelected(((System.Text.StringBuilder)(b)));
        }

        internal static void GridEndForeachSelected(object a, object b)
        {
                        ((BaseGridNode)(a)).EndForeachSelected(((System.Text.StringBuilder)(b)));
        }

        /// <summary>
        /// Matches the ActivityLog.Parameters type that WriteStartLogEntry casts its third argument
        /// to.
        /// </summary>
        internal static object GetEmptyParameters()
        {
                        return ActivityLog.Parameters.Empty;
        }

        internal static void WriteStartLogEntry(ActivityLogDefaultItems a, object b, object c, object d, object e)
        {
                        ActivityLog.StartLogEntry(a, ((string)(b)), ((ActivityLog.Parameters)(c)), ((string)(d)), ((System.Text.StringBuilder)(e)));
        }

        internal static void GridStartForeachMultirowSelection(object a, object b)
        {
                        ((BaseGridNode)(a)).StartForeachMultirowSelection(((System.Text.StringBuilder)(b)));
        }

        internal static object GetItemTypeInfo(object a)
        {
                        return ((IGridItem)(a)).TypeInfo;
        }

        internal static void WriteLogProperty(object a, object b, object c)
        {
                        ActivityLog.AddLogProperty(((string)(a)), ((string)(b)), ((System.Text.StringBuilder)(c)));
        }

        internal static void WriteActivityLogItems(object a, object b)
        {
                        ActivityLog.AddActivityLogItems(((ActivityLogItemsCollection)(a)), ((System.Text.StringBuilder)(b)));
        }

        internal static void GridEndForeachMultirowSelection(object a, object b)
        {
                        ((BaseGridNode)(a)).EndForeachMultirowSelection(((System.Text.StringBuilder)(b)));
        }

        internal static object GetEntryTypeInformation()
        {
                        return ActivityLog.EntryTypeInformation;
        }

        internal static void WriteLogEntry(object a, object b, object c)
        {
                        ActivityLog.AddLogEntry(((string)(a)), ((string)(b)), ((System.Text.StringBuilder)(c)));
        }

        internal static object GetDesignerNodeInternalName(object a)
        {
                        return ((BaseDesignerNode)(a)).InternalName;
        }

        internal static void ReportInternalError(object a)
        {
                        SELDAZOOutput.InternalError(((string)(a)));
        }

        /// <summary>
        /// The last argument must be an ITypedObject; the two strings before it are passed
        /// unchanged to ActivityItems.Add.
        /// </summary>
        internal static void AddActivityItem(object a, object b, object c, object d)
        {
                        ((ActivityLog.ActivityItems)(a)).Add(((string)(b)), ((string)(c)), ((ITypedObject)(d)));
        }

        internal static bool GetIsSelectedKey(object a)
        {
                        return ((IGridItem)(a)).IsSelectedKey();
        }

        internal static object GetAttributeCompleteName(object a)
        {
                        return ((AttributeNode)(a)).CompleteName;
        }

        internal static object GetVariableCompleteName(object a)
        {
                        return ((VariableNode)(a)).CompleteName;
        }

        internal static object GetSDTVariableItem(object a)
        {
                        return ((SDTVariableNode)(a)).Item;
        }

        internal static object GetSDTItemFullName(object a)
        {
                        // The fully qualified type name pins the cast to the SDTItem of that
                        // namespace, apart from the imported Artech SDT namespace.
                        return ((Jalnora.Genexus.Common.Parts.SDT.SDTItem)(a)).FullName;
        }

        internal static object GetSDTValueExpression(object a)
        {
                        return ((SDTVariableNode)(a)).ValueExpression;
        }

        internal static object GetSDTRowSelectionVariableName(object a)
        {
                        return ((SDTVariableNode)(a)).GridRowSelectionVariableName;
        }

        internal static bool GetIsNestedGrid(object a)
        {
                        return ((BaseGridNode)(a)).IsNestedGrid;
        }

        internal static object GetGridAttribute(object a)
        {
                        return ((IGridAttributeNode)(a)).Attribute;
        }

        internal static object GetGridKeyVariableName(object a)
        {
                        return ((IGridAttributeNode)(a)).GridKeyVariableName;
        }

        private sealed partial class ActionVariablesIterator : IEnumerable<FormVariable>, IEnumerable, IEnumerator<FormVariable>, IDisposable, IEnumerator
        {
            /// <summary>
            /// Stores the starting state. MoveNext treats 0 as "not yet started", and every other
            /// value except 1 to 4 as finished.
            /// </summary>
            [DebuggerHidden]
            public ActionVariablesIterator(int state)
            {
                this.state = state;
                // Records the thread that created the iterator alongside its state.
                initialThreadId = Environment.CurrentManagedThreadId;
            }

            [DebuggerHidden]
            void IDisposable.Dispose()
            {
            }

            /// <summary>
            /// Works as a small state machine. State 0 may yield the action variable and moves to
            /// 1, 2 or 3. Any of those states moves on to the security check, which may yield the
            /// Activity variable and moves to 4. State 4 then ends the sequence. Example: an Image
            /// action directly under a GridColumnsNode with security enabled yields a BITMAP
            /// variable named after InternalName, then the Activity variable, then returns false.
            /// </summary>
            bool IEnumerator.MoveNext()
            {
                int currentState = state;
                BaseStandaloneAction action = owner;
                Variable variable;
                switch (currentState)
                {
                    case 0:
                    {
                        // The state is cleared before any work, so a step that throws leaves state
                        // -1 and later calls hit the default case and return false.
                        state = -1;
                        // Under an ActionGroupNode, a variable exists only when the action sits
                        // somewhere inside a GridColumnsNode. Otherwise control falls through to
                        // the security check with nothing yielded.
                        if (action.Parent is ActionGroupNode)
                        {
                            if (action.IsInsideParentType<GridColumnsNode>())
                            {
                                variable = new Variable(varPart);
                                // Text and Undefined actions get a VARCHAR; every other type, such
                                // as Image, gets a BITMAP.
                                variable.Type = action.Type == ActionTypeEnum.Text || action.Type == ActionTypeEnum.Undefined ? eDBType.VARCHAR : eDBType.BITMAP;
                                current = new FormVariable(variable, action.InternalName);
                                state = 3;
                                return true;
                            }
                        }
                        else if (action.Type == ActionTypeEnum.Text)
                        {
                            variable = new Variable(varPart);
                            variable.Type = eDBType.VARCHAR;
                            current = new FormVariable(variable, action.InternalName);
                            state = 1;
                            return true;
                        }
                        else if ((action.Type == ActionTypeEnum.Image && action.Parent is GridColumnsNode) || action.Parent is LayoutContentNode)
                        {
                            variable = new Variable(varPart);
                            variable.Type = eDBType.BITMAP;
                            current = new FormVariable(variable, action.InternalName);
                            state = 2;
                            return true;
                        }

                        // Reached when no action variable applies. The break leads straight to the
                        // security check, so a secured action with no action variable yields only
                        // Activity.
                        break;
                    }

                    // Resuming after the action variable: the state is cleared, and the break runs
                    // the security check once.
                    case 1:
                    case 2:
                    case 3:
                    {
                        state = -1;
                        break;
                    }

                    // The Activity variable has already been yielded, so the sequence ends.
                    case 4:
                    {
                        state = -1;
                        return false;
                    }

                    default:
                    {
                        return false;
                    }
                }

                // Checked both after the first step and after resuming from states 1 to 3, so
                // Activity is yielded at most once and always last.
                if (action.HasSecurityEnabled)
                {
                    variable = new Variable(varPart);
                    // The variable is named from StandardVariables.Activity.Name, not from the
                    // node, and no Type is assigned here.
                    current = new FormVariable(variable, StandardVariables.Activity.Name);
                    state = 4;
                    return true;
                }

                return false;
            }
        }
    }

}
