/*
 * Defines the designer node for a grid on a web form. The class attributes register the grid's
 * events, subroutines, user controls and variables, and each name template embeds {InternalName}.
 * ShouldGenerateGridSettings decides whether a grid settings section is generated. It defers first
 * to the base rule, then to the panel settings and the form generator, and finally to
 * AllowRuntimeColumnSelection. When runtime column selection is on,
 * AppendGridContentSettingsAbstractForm adds one layout row to the base content for each hideable
 * column. Each row holds a label text block and a visibility variable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Extensibility;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;

using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.Common.Authorizations;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Common.Collections;

using Jalnora.Elderen.Common.Objects;
using Jalnora.Elderen.Common.Types;
using Jalnora.Elderen.Common.Texts;
using Jalnora.Elderen.Common.Parts.WebForm;
using Jalnora.Elderen.Common.Parts;
using Jalnora.Elderen.Common.Helpers;
using Jalnora.Elderen.Common.UDM;
using Jalnora.Architecture.UI.Framework.Helpers;

using LanviRa.Resources;
using Jalnora.Elderen.Common.Helpers.Structure;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Classes

	#region GridNode

	// Every name template embeds {InternalName}, which ties each registered event, subroutine,
	// control and variable name to this grid's InternalName.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[MethodDef(nameof(InternalSubroutine.ExportEvent), MethodType_Enum.Event, MethodVisibilityType_Enum.PublicMethod, "'Export_{InternalName}'", true)]
	[MethodDef(nameof(InternalSubroutine.SwitchToGridView), MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef(nameof(InternalSubroutine.SelectColumns), MethodType_Enum.Event, MethodVisibilityType_Enum.PublicMethod, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef(nameof(InternalSubroutine.OrderByUCClick), MethodType_Enum.Event, MethodVisibilityType_Enum.PublicMethod, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef(nameof(InternalSubroutine.OnLineActivateSubroutine), MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef(nameof(InternalSubroutine.HideShowColumns), MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicMethod, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef(nameof(InternalSubroutine.OnLineActivateEvent), MethodType_Enum.Event, MethodVisibilityType_Enum.PublicMethod, "{InternalName}.OnLineActivate", true)]

	// uc controls
	[ControlDef(nameof(ControlObject.GridFiltersUC), ControlType_Enum.UserControl, ControlVisibilityType_Enum.Read, "GridFiltersUC_{InternalName}", false)]
	[ControlDef(nameof(ControlObject.GridTotalsUC), ControlType_Enum.UserControl, ControlVisibilityType_Enum.Read, "GridTotalsUC_{InternalName}", false)]
	[ControlDef(nameof(ControlObject.ColumnFilterSections), ControlType_Enum.UserControl, ControlVisibilityType_Enum.Read, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef(nameof(ControlObject.SelectColumns), ControlType_Enum.UserControl, ControlVisibilityType_Enum.Read, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef(nameof(ControlObject.OrderByUC), ControlType_Enum.UserControl, ControlVisibilityType_Enum.Read, "OrderByUC_{InternalName}", false)]
	[VariableDef(nameof(ControlObject.SelectedOrderBy), VariableVisibilityType_Enum.Read, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef(nameof(ControlObject.GridOrder), VariableVisibilityType_Enum.Read, "GridOrder_{InternalName}", true)]
	[ControlDef(nameof(ControlObject.ExportControl), ControlType_Enum.UserControl, ControlVisibilityType_Enum.Read, "Export_{InternalName}", false)]
	[VariableDef(nameof(ControlObject.GridOrders), VariableVisibilityType_Enum.Read, "GridOrders_{InternalName}", true)]

	// variables
	[VariableDef(nameof(ControlObject.GridTotal), VariableVisibilityType_Enum.Read, "GridTotal_{InternalName}", true)]
	[VariableDef(nameof(ControlObject.GridColumns), VariableVisibilityType_Enum.Read, "GridColumns_{InternalName}", true)]
	[VariableDef(nameof(ControlObject.GridTotals), VariableVisibilityType_Enum.Read, "GridTotals_{InternalName}", true)]
	[VariableDef(nameof(ControlObject.GridColumn), VariableVisibilityType_Enum.Read, "GridColumn_{InternalName}", true)]
	[VariableDef(nameof(ControlObject.ErrorMesasge), VariableVisibilityType_Enum.Read, "ExcelErr_{InternalName}", true)]
	[VariableDef(nameof(ControlObject.ExcelFileName), VariableVisibilityType_Enum.Read, "ExcelFileName_{InternalName}", true)]

    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool ShouldGenerateGridSettings()
        {
            // The settings may be null, so the abstract-panel check below tests for null before
            // reading AbstractPanel.
            WebPanelDesignerSettings settings = GetWebFormPart().GetSettingsProperties<WebPanelDesignerSettings>();

            // A true result from the base rule returns at once, so it wins over both the
            // abstract-panel check and the generator check that follow.
            if (base.ShouldGenerateGridSettings())
                return true;

            // An abstract panel suppresses the settings only when the base rule has already said
            // no.
            if (settings != null && settings.AbstractPanel)
            {
                return false;
            }

            // The form object must be a WebFormNode whose Generator is WebPanel; any other form
            // type or generator gets no grid settings.
            if (!(GetWebFormPart().FormObject is WebFormNode) || ((WebFormNode)GetWebFormPart().FormObject).Generator != WebFormGenerators_Enum.WebPanel)
                return false;

            // Example: the base returns false, the settings are null, and the form is a
            // WebFormNode with the WebPanel generator. The result is then
            // AllowRuntimeColumnSelection, so true when that flag is on.
            return AllowRuntimeColumnSelection;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void AppendGridContentSettingsAbstractForm(WebFormPart webFormPart, StringBuilder sb)
        {
            // The base content is appended first, so the column-selection rows always come after
            // it in the same builder.
            base.AppendGridContentSettingsAbstractForm(webFormPart, sb);

            // With runtime selection off, the builder holds only the base content.
            if (!AllowRuntimeColumnSelection)
                return;

            // The three hideable sets are fetched once before the loop, and each child is then
            // tested for membership in the set for its type.
            GetHideableColumns(out IEnumerable<AttributeNode> hideableAttributes, out IEnumerable<VariableNode> hideableVariables, out IEnumerable<SDTVariableNode> hideableSDTVariables);
            
            // Children are visited in the order of the GridColumnsNode, so the rows follow the
            // column order. A child that is not hideable, or is of none of the three types, adds
            // no row.
            foreach (BaseDesignerNode child in this.GetChildByType<GridColumnsNode>().ChildNodes)
            {
                // Each row has two cells: a text block as the label, then the column's visibility
                // variable.
                if (child is AttributeNode attribute && hideableAttributes.Contains(attribute))
                {
                    sb.Append(WebLayoutHelper.BeginRow());
                    sb.Append(WebLayoutHelper.BeginCell());
                    sb.Append(WebLayoutHelper.TextBlock(attribute.GetControlName("RunTimeSelectionTextBlock"), null, attribute.RunTimeSelectionTextBlockClassProperty));
                    sb.Append(WebLayoutHelper.EndCell());
                    sb.Append(WebLayoutHelper.BeginCell());

                    // A new dictionary is built for each row. Its only entry sets labelPosition to
                    // "None", so the variable is shown without its own label beside the text
                    // block.
                    Dictionary<string, object> checkboxProperties = new Dictionary<string, object>();
                    checkboxProperties["labelPosition"] = "None";

                    // The variable uses the same class property as the label text block, so both
                    // cells share one style class.
                    sb.Append(WebLayoutHelper.Variable(attribute.GetVariableName("IsVisibleVariable"), null, attribute.RunTimeSelectionTextBlockClassProperty, null, checkboxProperties));
                    sb.Append(WebLayoutHelper.EndCell());
                    sb.Append(WebLayoutHelper.EndRow());
                }

                // These are separate ifs rather than else-ifs. Each child is tested against all
                // three types, and every test it passes appends a row.
                if (child is VariableNode variable && hideableVariables.Contains(variable))
                {
                    sb.Append(WebLayoutHelper.BeginRow());
                    sb.Append(WebLayoutHelper.BeginCell());
                    // Variables use the "VarRunTimeSelectorTextBlock" control name and their own
                    // class property, unlike attributes.
                    sb.Append(WebLayoutHelper.TextBlock(variable.GetControlName("VarRunTimeSelectorTextBlock"), null, variable.VarRunTimeSelectorTextBlockClassProperty));
                    sb.Append(WebLayoutHelper.EndCell());
                    sb.Append(WebLayoutHelper.BeginCell());

                    Dictionary<string, object> checkboxProperties = new Dictionary<string, object>();
                    checkboxProperties["labelPosition"] = "None";

                    sb.Append(WebLayoutHelper.Variable(variable.GetVariableName("IsVisibleVariable"), null, variable.VarRunTimeSelectorTextBlockClassProperty, null, checkboxProperties));
                    sb.Append(WebLayoutHelper.EndCell());
                    sb.Append(WebLayoutHelper.EndRow());
                }

                // SDT variables follow the same two-cell layout, with their own control name,
                // class property and visibility variable key.
                if (child is SDTVariableNode sdtVariable && hideableSDTVariables.Contains(sdtVariable))
                {
                    sb.Append(WebLayoutHelper.BeginRow());
                    sb.Append(WebLayoutHelper.BeginCell());
                    sb.Append(WebLayoutHelper.TextBlock(sdtVariable.GetControlName("RunTimeSelectorTextBlock"), null, sdtVariable.SDTVariableRunTimeSelectorTextBlockClassProperty));
                    sb.Append(WebLayoutHelper.EndCell());
                    sb.Append(WebLayoutHelper.BeginCell());

                    Dictionary<string, object> checkboxProperties = new Dictionary<string, object>();
                    checkboxProperties["labelPosition"] = "None";

                    // The SDT visibility variable is looked up under "IsVisibleSDTVariable" rather
                    // than "IsVisibleVariable", the key used for attributes and variables.
                    sb.Append(WebLayoutHelper.Variable(sdtVariable.GetVariableName("IsVisibleSDTVariable"), null, sdtVariable.SDTVariableRunTimeSelectorTextBlockClassProperty, null, checkboxProperties));
                    sb.Append(WebLayoutHelper.EndCell());
                    sb.Append(WebLayoutHelper.EndRow());
                }
            }
        }
    }

    #endregion

    #endregion
}
