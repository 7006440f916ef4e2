/*
 * Builds the text of generated code fragments for a standalone action node: help comments for the
 * user subroutine, the main event body, and loops over selected grid rows. The user-sub path first
 * picks a helper by the type of the action's parent node, then by a row selection. The chosen
 * helper either lists grid variables inline or writes a commented sketch of a multirow iteration.
 * The main event is skipped for several parent and action kinds. Two static helpers emit code that
 * clears or collects selected grid items for a row-selection scope string, reading every variable
 * and grid name from the grid node's properties.
 */
using System;
using System.Text;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Drawing;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Expressions;
using Artech.Udm.Framework.Model;
using Jalnora.SELDAZO.Common.Model.Nodes;
using Jalnora.SELDAZO.Common.Bindings;
using Jalnora.SELDAZO.Common.Model.Nodes.TabControl;
using Jalnora.SELDAZO.Common.Model.Nodes.Validations;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Nodes;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Nodes.SDSyntax;
using Artech.Architecture.BL.Framework;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Errors;
using Artech.Architecture.UI.Framework.Descriptors;
using Artech.Common.Diagnostics;
using Artech.Architecture.UI.Framework.Helper;
using Artech.Udm.Framework.Interop;
using Artech.Architecture.UI.Framework.Exceptions;
using Artech.Architecture.Common.Exceptions;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Properties.Texts;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects.Attributes;
using Artech.Udm.Framework.References;
using Artech.Genexus.Common.Parts.Dynamic;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Helper.Searchers;
using Artech.Architecture.UI.Framework.Whatsnew;
using Artech.Architecture.BL.Framework.NodeHelpers;
using Artech.Genexus.Common.InteropServices;
using Artech.Architecture.BL.Framework.Options;
using Artech.Common.Helpers.Language;
using LanviRa.Utils.Generator;
using LanviRa.Utils;
using CONST = LanviRa.Utils.WPF.CONST;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Helpers;
using Artech.Common.Helpers.SimpleXml;
using Artech.Architecture.Language.Api;
using Artech.Architecture.Language.Analysis;
using ExternalObject = Artech.Architecture.Common.Objects.ExternalObject;
using Artech.Common.Helpers.Text;
using Jalnora.SELDAZO.Common.AdditionalPlatformDependantTypes;
using Jalnora.SELDAZO.Common.Bindings.Nodes;
using Artech.Common.Helpers.SimpleXml.Creator;
using Artech.Common.Helpers.SimpleXml.Reader;
using Jalnora.SELDAZO.Common.Constants;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [MethodDef("ClickEvent", MethodType_Enum.Context, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
    [MethodDef("Event", MethodType_Enum.Context, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
    [VariableDef("Activity")]
    [MethodDef("UserSub", MethodType_Enum.User, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
    [ControlDef("ActionControl", ControlType_Enum.Web, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        #region [Specific User Code]
        /// <summary>
        /// The name given here matches the UserSub method declared on the class. An actions node
        /// with no grid grandparent, or with a row selection of None, yields an empty string; every
        /// other path writes through one of the helpers below.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("UserSub")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GenerateUserSubHelperCode()
        {
            StringBuilder sbHelp = new StringBuilder();
            BaseGridNode baseGridNode;
            switch (Parent)
            {
                case ActionsNode _:
                    // An action inside an actions node sits two levels below its grid, so the
                    // grandparent is the grid when there is one.
                    baseGridNode = Parent?.Parent as BaseGridNode;
                    if (baseGridNode != null)
                    {
                        // This switch uses the action's own effective row selection, while the
                        // helper called for Multiple checks the grid's.
                        switch (EffectiveRowSelection())
                        {
                            case RowSelectionEnum.None:
                                break;
                            case RowSelectionEnum.Single:
                                // Single selection on the action goes straight to the multirow
                                // iteration sketch, bypassing the inline variable list.
                                GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
                                break;
                            case RowSelectionEnum.Multiple:
                                // The helper replaces the builder, so it is passed by reference
                                // for the new instance to reach the return below.
                                AppendNewGeneratorUserSubHelperCode(ref sbHelp, baseGridNode);
                                break;
                        }
                    }
                    break;
                case ComboNode _:
                    // The grid may be null here, and then only the generic two-line hint is
                    // written.
                    baseGridNode = Parent?.Parent as BaseGridNode;
                    AppendNewGeneratorUserSubHelperCode(ref sbHelp, baseGridNode);
                    break;
                default:
                    // Without a grid argument, only the generic hint lines are produced.
                    AppendNewGeneratorUserSubHelperCode(ref sbHelp);
                    break;

            }
            
            return sbHelp.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void AppendNewGeneratorUserSubHelperCode(ref StringBuilder sbHelp, BaseGridNode baseGridNode = null)
        {
            // Any text already in the caller's builder is dropped, and the caller sees this new
            // builder through the reference.
            sbHelp = new StringBuilder();

            if (baseGridNode != null)
            { 
                // If a grid sits three levels above the action, it takes the place of the grid
                // passed in.
                if (Parent!=null && Parent?.Parent?.Parent is BaseGridNode baseGridNodeParentParent) 
                    baseGridNode = baseGridNodeParentParent;

                // This reads the grid's row selection, not the action's: Single gives the inline
                // variable list, and anything else gives the multirow iteration sketch.
                if (baseGridNode.EffectiveRowSelection() == BaseStandaloneAction.RowSelectionEnum.Single)
                    PutSelectedHelpItemsInLine(sbHelp, baseGridNode);
                else
                    GenerateDeprecatedUserSubHelperCode(sbHelp, baseGridNode);
            }
            else
            {
                // These two lines are the whole hint when no grid is known.
                sbHelp.AppendLine("////	 Specific User Code - You can use the following variables");
                sbHelp.AppendLine("//		Specific User Code - You can use all grid variables and attributes");
            }
        }

        /// <summary>
        /// Writes the grid's variable items as comment lines of up to maxVariablesPerLine names;
        /// non-variable items are skipped and not counted. With variables A, B, C and D and the
        /// default of 3, the first line holds &amp;A, &amp;B, &amp;C and a second line holds
        /// &amp;D, each after the comment prefix.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void PutSelectedHelpItemsInLine(StringBuilder sbHelp, BaseGridNode baseGridNode, int maxVariablesPerLine = 3)
        {
            int i = 0;
            foreach (IGridItem gridItem in baseGridNode.GridItems)
            {
                if (gridItem.IsVariable)
                {
                    // A full line is broken before the next name is written, so every line starts
                    // with the prefix.
                    if (i == maxVariablesPerLine)
                    {
                        sbHelp.AppendLine();
                        i = 0;
                    }

                    if (i > 0)
                    {
                        sbHelp.Append($", &{ gridItem.NodeName}");
                    }
                    else
                    {
                        sbHelp.Append($"////		&{ gridItem.NodeName}");
                    }
                    i++;
                }
            }
            // i is nonzero here whenever at least one variable was written, so the last line gets
            // its break. A grid with no variables adds nothing at all.
            if (i != 0)
            {
                sbHelp
                    .AppendLine();
            }
        }


        /// <summary>
        /// Writes a commented sketch of walking the selected rows, with routine and variable names
        /// taken from the grid's properties. Each AppendLine followed by text that starts with a
        /// line break leaves an empty line between entries.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GenerateDeprecatedUserSubHelperCode(StringBuilder sbHelp, BaseGridNode baseGridNode)
        {
            // A load-type grid gets a reset, a get-next, the placeholder and EndDo. Any other grid
            // gets a get-next, a Do While on the has-next flag and the placeholder, with no
            // closing line.
            if (baseGridNode.IsLoadType)
            {
                sbHelp.AppendLine().AppendFormat("// Do {0}", baseGridNode.GetPropertyValue("ResetMultirowIterator"));
                sbHelp.AppendLine().AppendFormat("\r\n// Do {0}", baseGridNode.GetPropertyValue("GetNextMultirowItem"));
                sbHelp.Append("\r\n//\t\t<Specific User Code, you can use all grid variables and attributes>");
                sbHelp.AppendLine().Append("\r\n// EndDo");

            }
            else
            {
                sbHelp.AppendLine().AppendFormat("\r\n//		Do {0}", baseGridNode.GetPropertyValue("GetNextMultirowItem"));
                sbHelp.AppendLine().AppendFormat("\r\n// Do While &{0} = True", baseGridNode.GetPropertyValue("MultiRowHasNext"));
                sbHelp.Append("\r\n//\t\t<Specific User Code, you can use all grid variables and attributes>");
            }
        }
        #endregion

        #region [Method Generators]

        /// <summary>
        /// The name given here matches the Event method declared on the class.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("Event")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GenerateMainMethodForAction()
        {
            // Returns null, so no event body, for actions in layout content or a combo, and for
            // actions in an actions node whose parent has the prompt layout flag. The same holds
            // for image or text actions in an actions node and for any action whose event type is
            // Enter. The comparison with true counts a null parent as not prompt.
            if(Parent is LayoutContentNode ||
               Parent is ComboNode ||
               ((Parent is ActionsNode action && action.Parent?.GetValue<bool>(PromptWebPanelNode.PromptWebPanelLayoutPropertyName) == true)) ||
               (Parent is ActionsNode && ActionType == ActionTypeEnum.Image) ||
               EventType == EventTypeEnum.Enter ||
               (Parent is ActionsNode && ActionType == ActionTypeEnum.Text))
                return null;
            return GenerateMainMethodContentForAction();
        }

        /// <summary>
        /// Emits code that unselects grid items for a scope. AllSelectedRows and any unmatched
        /// scope, AllSelectedRowsOrCurrentRowOrLine included, walk every grid line and every item
        /// of the all-selected collection, setting IsSelected to False. CurrentRowOrLine emits
        /// nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendMainClearSelectedItems(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
            switch (rowSelectionScope)
            {
                case "AllSelectedRows":
                    sb
                    .AppendLine($"For Each Line in {baseGridNode.GetPropertyValue("Grid")}")
                    .AppendLine($"For &{baseGridNode.GetPropertyValue("SelectedItem")} in &{baseGridNode.GetPropertyValue("AllSelectedItems")}")
                    .AppendLine($"&{baseGridNode.GetPropertyValue("SelectedItem")}.IsSelected = False")
                    .AppendLine("EndFor")
                    .AppendLine("EndFor");
                    break;
                case "SpecificSelectedRows":
                    // Only the grid's key-match condition is appended here, built from its key
                    // match collection and naming the selected-item variable. No loop or closing
                    // lines follow in this method.
                    baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), gridItemVariableName: (string)baseGridNode.GetPropertyValue("SelectedItem"));
                    break;

                case "CurrentRowOrLine":
                    break;
                case "AllSelectedRowsOrCurrentRowOrLine":
                default:
                    sb
                    .AppendLine($"For Each Line in {baseGridNode.GetPropertyValue("Grid")}")
                    .AppendLine($"For &{baseGridNode.GetPropertyValue("SelectedItem")} in &{baseGridNode.GetPropertyValue("AllSelectedItems")}")
                    .AppendLine($"&{baseGridNode.GetPropertyValue("SelectedItem")}.IsSelected = False")
                    .AppendLine("EndFor")
                    .AppendLine("EndFor");
                    break;
            }
        }

        /// <summary>
        /// Emits code that fills the selected-items collection for a scope. Exit follows each Add,
        /// so a loop ends after the first item it adds. CurrentRowOrLine emits nothing, and unknown
        /// scope strings take the default branch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AppendMainMethodMultipleSelectionScopeCode(StringBuilder sb, BaseGridNode baseGridNode, string rowSelectionScope)
        {
            switch (rowSelectionScope)
            {
                case "AllSelectedRows":
                    // This scope and "SpecificSelectedRows" reset the collection with new() before the
                    // loop. The default branch adds to whatever the collection already holds.
                    sb
                    .AppendLine($"&{baseGridNode.GetPropertyValue("SelectedItems")} = new()")
                    .AppendLine($"For Each Line in {baseGridNode.GetPropertyValue("Grid")}")
                    .AppendLine("If Line.IsSelected");
                        sb.AppendLine($"&{baseGridNode.GetPropertyValue("SelectedItems")}.Add(&{baseGridNode.GetPropertyValue("SelectedItem")})")
                          .AppendLine("Exit")
                    .AppendLine("EndIf")
                    .AppendLine("EndFor");
                    break;
                case "SpecificSelectedRows":
                    // The collection is reset, then the loop walks the full selection and adds the
                    // item whose keys match, leaving the loop once it is found.
                    sb
                        .AppendLine($"&{baseGridNode.GetPropertyValue("SelectedItems")} = new()")
                        .AppendLine($"For &{baseGridNode.GetPropertyValue("SelectedItem")} in &{baseGridNode.GetPropertyValue("AllSelectedItems")}");
                    // The If opened by this key-match condition is closed by the EndIf appended
                    // below, inside the For over all selected items.
                    baseGridNode.GenerateSelectedKeysMatchSDTConditionInIf(sb, baseGridNode.ConvertKeyMatchCollectionToValueExpressionCollection(), gridItemVariableName: (string)baseGridNode.GetPropertyValue("SelectedItem"));
                    sb.AppendLine($"&{baseGridNode.GetPropertyValue("SelectedItems")}.Add(&{baseGridNode.GetPropertyValue("SelectedItem")})")
                        .AppendLine("Exit")
                        .AppendLine("EndIf")
                        .AppendLine("EndFor");
                    break;
                // The current-row scope needs no collection-building code.
                case "CurrentRowOrLine":
                    break;
                case "AllSelectedRowsOrCurrentRowOrLine":
                default:
                    sb.AppendLine($"For Each Line in {baseGridNode.GetPropertyValue("Grid")}")
                            .AppendLine("If Line.IsSelected")
                                .AppendLine($"&{baseGridNode.GetPropertyValue("SelectedItems")}.Add(&{baseGridNode.GetPropertyValue("SelectedItem")})")
                                .AppendLine("Exit")
                            .AppendLine("EndIf")
                            .AppendLine("EndFor");
                    break;
            }
        }
        #endregion
    }

}
