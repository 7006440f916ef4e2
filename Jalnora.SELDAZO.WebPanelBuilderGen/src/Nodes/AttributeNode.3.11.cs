/*
 * Turns a designer node that stands for a data attribute into generated event code and into values
 * that grid, report and layout code can read. The Append methods write lines into a caller's
 * StringBuilder: column CSS class assignments, hide statements, help tooltips or titles, and setup
 * for special controls. The output depends on two things: the root WebFormNode's WebFormGenerator
 * setting (Abstract or HTML) and where the node sits, whether in a GridColumnsNode, inside a
 * FreeStyleGridNode, or elsewhere. Properties such as DataType, ValueExpression and CompleteName
 * resolve the referenced attribute through Part.Model and fall back to 0, an empty string or null
 * when it does not resolve.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Data;

using Artech.Udm.Framework;
using Artech.Udm.Framework.Attributes;
using Artech.Architecture.Common.Objects;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
    
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using System.Text;
using Artech.Common.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common;
using Artech.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using System.Linq;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Utils;

using Artech.UI.Framework.Designer;
using Artech.UI.Framework.Designanbles;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Common.Framework.CommandRouting;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.UI.Framework.Commands;
using Artech.Common.TypeDescriptor;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Layouts;
using Artech.Common.Helpers.Strings;

using System.Drawing.Design;
using System.Windows.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Layout;
using Jalnora.SELDAZO.Common.Toolbox;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The control and variable declarations below define the names this node emits into generated
    // code. The keys that this file passes to GetControlName and GetVariableName, such as
    // TableContainer, ContextHelpImage, GridSettingsContainer and IsVisibleVariable, are the first
    // argument of these declarations.
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required", InternalNameReadonly = true, InternalNameVisible = true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.NotVisible, "GridKey_{InternalName}", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Normal, ControlVisibilityType_Enum.NotVisible, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Normal, ControlVisibilityType_Enum.NotVisible, "Table_Container_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Normal, ControlVisibilityType_Enum.NotVisible, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Normal, ControlVisibilityType_Enum.NotVisible, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.Normal, ControlVisibilityType_Enum.NotVisible, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.Normal, ControlVisibilityType_Enum.NotVisible, "{InternalName}_var_LeftText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Normal, ControlVisibilityType_Enum.NotVisible, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Normal, ControlVisibilityType_Enum.NotVisible, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Normal, ControlVisibilityType_Enum.NotVisible, "{InternalName}_ColumnsFilterSection", true)]

    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.NotVisible, "IsVisible_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.NotVisible, "SelectionSummary_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.NotVisible, "S_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.NotVisible, "Aggregation_{InternalName}", true)]

    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]

    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, Jalnora.SELDAZO.Common.Report.IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
    {
        #region Layout Generation

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            List<string> cssClasses;

            // The attribute name is the control whose ColumnClass is assigned in every branch
            // below.
            string activeCellObject = Attribute.GetAttributeName(Part.Model);

            // With the Abstract generator, the classes come from the parent GridNode's layout for
            // this column plus the per-size show flags. This branch relies on an enclosing
            // GridNode.
            if ((Part.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract)
            {
                cssClasses = WebLayoutHelper.GetResponsiveColumnClasses(base.GetParent<GridNode>().GetColumnLayout(this), ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            else
            {
                // With the HTML generator, responsive classes are used only when column-title
                // ordering is generated and the designer settings enable ResponsiveLayout.
                bool responsiveLayout = ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().ResponsiveLayout;
                cssClasses = WebLayoutHelper.GetHTMLColumnClasses(responsiveLayout);
            }

            // When ConditionalCellClasses is null or has no entries, no Do Case block is written
            // and a single assignment is emitted.
            if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty())
            {
                // This string is built before rowClass is added to the list, so the conditional
                // Case branches never include the row class. Only the Otherwise branch gets it.
                string conditionalColumnClasses = string.Join(" + !\" \" + ", cssClasses.Select(x => "\"" + x + "\"").ToArray());
                sb.AppendLine("Do Case");
                foreach (ConditionalThemeClass internalThemeClass in ConditionalCellClasses.ConditionalClasses)
                {
                    sb.AppendLine("Case " + internalThemeClass.Condition);
                    // Each case appends its theme class after the base classes. For example, base
                    // classes A and B with style X give "A" + !" " + "B" + !" " + StyleClass:X.
                    sb.AppendLine(activeCellObject + ".ColumnClass = " + conditionalColumnClasses + " + !\" \" + StyleClass:" + internalThemeClass.StyleClass);
                }
                sb.AppendLine("Otherwise");

                // An empty or null rowClass adds nothing, so the assignment holds only the base
                // classes.
                if (!string.IsNullOrEmpty(rowClass))
                {
                    cssClasses.Add(rowClass);
                }

                sb.AppendLine(activeCellObject + ".ColumnClass = " + string.Join(" + !\" \" + ", cssClasses.Select(x => "\"" + x + "\"").ToArray()));
                sb.AppendLine("EndCase");
            }
            else
            {
                if (!string.IsNullOrEmpty(rowClass))
                {
                    cssClasses.Add(rowClass);
                }

                sb.AppendLine(activeCellObject + ".ColumnClass = " + string.Join(" + !\" \" + ", cssClasses.Select(x => "\"" + x + "\"").ToArray()));
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void HideAttribute(StringBuilder sb)
        {
            if ((Part.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML || IsInsideGrid())
            {
                sb.AppendLine(Attribute.GetAttributeName(Part.Model) + ".Visible = False");
            }
            else
            {
                sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AppendInitializationCode(StringBuilder sb)
        {
            this.AppendVisibilityInitializationCode(sb);
            this.AppendContextualHelpInitializationCode(sb);
            this.AppendControlInfoInitialization(sb);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AppendControlInfoInitialization(StringBuilder sb)
        {
            ControlInfoNode def = base.GetChildByType<ControlInfoNode>();
            if (def != null)
            {
                if (def.ControlType == LanviRaControlType_Enum.DynamicComboBox)
                {
                    // The data provider reference is resolved against the model. It ends up null
                    // when the reference is unset or does not resolve to a DataProvider, and the
                    // theme class name is likewise null when unset. Both values are passed on as
                    // they are.
                    DataProvider dataProvider = def.DataProvider?.GetObject(Model) as DataProvider;
                    sb.AppendDynamicComboBoxInitialization(Attribute.GetAttributeName(Model), dataProvider, def.ThemeClass?.Name);
                }
                else if (def.ControlType == LanviRaControlType_Enum.UserControl)
                {
                    sb.AppendUserControlInitialization(Attribute.GetAttributeName(Model), def.ControlName, def.ControlProperties, def.ControlWidth, def.ControlHeight, def.ControlClass);
                }
            }
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendVisibilityInitializationCode(StringBuilder sb)
        {
            if (!(Parent is GridColumnsNode) && !base.IsInsideParentType<FreeStyleGridNode>() && !Visible)
            {
                HideAttribute(sb);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendContextualHelpInitializationCode(StringBuilder sb)
        {
            string contextualHelpValue = GetContextualHelpValue();
            if (string.IsNullOrEmpty(contextualHelpValue))
            {
                return;
            }
            if (!Visible)
            {
                return;
            }
            if ((Part.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
            {
                return;
            }

            // A grid column has no separate help image control, so the help goes into the column
            // title. TitleFormat is set to 3, then Title gets an HTML string with the description
            // and a help element.
            if (Parent is GridColumnsNode)
            {
                sb.AppendLine(Attribute.GetAttributeName(Model) + ".TitleFormat = 3");
                // The help value is spliced in as an expression, not a quoted literal. The
                // generated code therefore evaluates it and passes it through
                // LanviRaEncodeForHtmlAttribute.Udp before putting it into the title attribute.
                sb.AppendLine(Attribute.GetAttributeName(Model) + @".Title = '<div class=""LanviRaSection_FloatLeft"">" + GetDescriptionValue() + @"</div><div class=""SELDAZOContextHelp"" title=""' + LanviRaEncodeForHtmlAttribute.Udp(" + contextualHelpValue + ") + '\"/>'");
            }
            else
            {
                // Outside a grid, the help value becomes the tooltip of the ContextHelpImage
                // control.
                sb.AppendLine(GetControlName("ContextHelpImage") + ".TooltipText = " + contextualHelpValue);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AppendFreeStyleRefreshCode(StringBuilder sb)
        {
            if (!Visible)
            {
                HideAttribute(sb);
            }
        }

        // The type of the referenced attribute. When the reference does not resolve to an
        // Attribute, the getter returns 0 cast to eDBType.
        public eDBType DataType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                Jalnora.Genexus.Common.Objects.Attribute attribute = Attribute.GetObject(Part.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                if (attribute != null)
                {
                    return attribute.Type;
                }
                return 0;
            }
        }

        public ITypedObject TypeInfo
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return GetAttribute();
            }
        }

        // The referenced attribute's name, used as the value expression. It is an empty string
        // when the reference does not resolve to an Attribute.
        public string ValueExpression
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                Jalnora.Genexus.Common.Objects.Attribute attribute = Attribute.GetObject(Part.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                if (attribute != null)
                {
                    return attribute.Name;
                }
                return "";
            }
        }

        // Always the same as ValueExpression, since an attribute node has no separate variable
        // name.
        public string EffectiveVarAttName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return (string)ValueExpression;
            }
        }

        // Always false for this node, whatever the attribute's own settings are.
        public bool Required
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return false;
            }
        }

        // True only when the description theme's string form differs from the default theme's
        // string form. A theme changed away from its default therefore forces a separate
        // description.
        public bool ForceGenerateSeparateDescription
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return DescriptionTheme.ToString() != GetDescriptionThemeDefaultValue().ToString();
            }
        }

        public bool IsVariableControl
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return true; }
        }

        #region IWebFormGenerator Members

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetContextualHelpValue()
        {
            return ContextualHelpValue;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetContextualHelpImageControlName()
        {
            return GetControlName("ContextHelpImage");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool ShouldBeIncludedInForm()
        {
            return true;
        }
        #endregion
        #endregion

        #region IWebLayoutGenerator

        // Returns an empty string rather than null when no description theme is set.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetDescriptionTheme()
        {
            if (DescriptionTheme != null)
            {
                return DescriptionTheme.ToString();
            }

            return string.Empty;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetTableContainerControlName()
        {
            return GetControlName("TableContainer");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetLabelControlName()
        {
            return GetControlName("Label");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetLeftTextControlName()
        {
            return GetControlName("LeftText");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetRightTextControlName()
        {
            return GetControlName("RightText");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetLeftTextTheme()
        {
            return LeftTextTheme.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetRightTextTheme()
        {
            return RightTextTheme.ToString();
        }

        // Only stores the width in labelWidth. No code here checks the format or range of the
        // value.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetLabelWidth(string width)
        {
            this.labelWidth = width;
        }
        #endregion

        #region IGetAvailableConditionalColumnClasses Members

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string[] GetAvailableClasses()
        {
            return ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalColumnClasses.Split(',').Select(x => x.Trim()).ToArray<string>();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AppendAssignmentValueCode(StringBuilder sb)
        {
        }
        #endregion      

        #region Grid interaction
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool GetHasRunTimeColumnSelection()
        {
            return AllowRuntimeColumnSelection;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
        {
        }
        #endregion

        #region IGridAttributeNode Members

        // CompleteName and FieldName both return the resolved attribute's Name, so the two always
        // match.
        public string CompleteName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetAttribute().Name; }
        }

        public string FieldName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetAttribute().Name; }
        }

        // Always false, since this node stands for an attribute and not a variable.
        public bool IsVariable
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return false; }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ITypedObject GetTypeInfo()
        {
            return GetAttribute();
        }

        // The name of the IsVisibleVariable declared on the class, which holds the column's
        // visibility in generated code.
        public string IsVisibleColumnVariableName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetVariableName("IsVisibleVariable"); }
        }

        public string GridSettingsAttributeContainerControlName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetControlName("GridSettingsContainer"); }
        }

        // Callers should check this before reading DefinedControlType.
        public bool HasDefinedControlType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return base.GetChildByType<ControlInfoNode>() != null; }
        }

        // The ControlInfoNode child is used without a null check, so this is only valid when
        // HasDefinedControlType is true.
        public LanviRaControlType_Enum DefinedControlType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return base.GetChildByType<ControlInfoNode>().ControlType; }
        }

        #endregion



        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            if (Parent is GridColumnsNode)
            {
                return 20007;
            }
            return 19988;

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsBasedOnAttribute()
        {
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public EntityKey AttributeBasedOn()
        {
            KBObjectReference attribute = Attribute;
            if (attribute != null)
            {
                return attribute.Key;
            }
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetName()
        {
            return Attribute.GetAttributeName(Model);
        }

    }

}
