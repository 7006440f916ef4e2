/*
 * Turns one attribute placed on a web panel design into lines of generated code. The code is
 * written into a caller-supplied StringBuilder: column header and cell classes, visibility hiding
 * and contextual help. Which form generator the parent WebFormNode uses decides most branches. A
 * StructuredGrid generator gets responsive column classes and a table container, while other
 * generators get plain HTML column classes and the attribute control itself. The interface members
 * expose the attribute's type, names and theme settings to other generators. The control and
 * variable names they look up use the keys declared in the ControlDef and VariableDef attributes
 * on the class.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Text;

using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.UI.Framework.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Properties;
using Jalnora.Core.UI;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Common.Helpers.Types;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Packages.Patterns;
using Jalnora.Packages.Patterns.Nodes;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.Connectors;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.Packages.Patterns.Outline;
using Jalnora.Packages.Patterns.Wizard;
using Jalnora.Common.Diagnostics;
using Jalnora.Udm.Framework.References;
using Jalnora.Packages.Patterns.IDE;
using Jalnora.Packages.Patterns.Helpers;
using Jalnora.Packages.Patterns.Helpers.ROTypes;
using Jalnora.Udm.Utils;
using System.Reflection;
using Jalnora.SELDAZO.Common;
using LanviRa.Resources;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Drawing.Design;
using Jalnora.SELDAZO.ObjectDesigner.Editors;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common.Collections;
using Jalnora.SELDAZO.Common.Generators;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.CommonNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The string keys in these ControlDef and VariableDef declarations are the ones passed to
	// GetControlName and GetVariableName below, such as "TableContainer" and "IsVisibleVariable".
	// The name patterns contain an {InternalName} placeholder, so the generated names are tied to
	// this node's internal name.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons),
					ImageProperties = "NoSkip: Visible:Required",
					CaptionProperties = "Attribute",
					InternalNameReadonly=true,
					InternalNameVisible=true)]
    [ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Others, "TextBlock_var_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Others, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Others, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Others, "{InternalName}_var_RightText", true)]
    [ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Others, "Table_Container_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Others, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Others, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Others, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Others, "{InternalName}_GridSettingsContainer", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Others, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Others, "SelectionSummary_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Others, "Aggregation_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.Others, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Others, "IsVisible_{InternalName}", true)]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
    public partial class AttributeNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn,
        INoSkip, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem,
        IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, IDataItem
	{	
		#region IWebFormGenerator Members
        // Emits a single ColumnHeaderClass assignment for the grid column that shows this
        // attribute, using the same class selection as the cell classes below but without
        // conditional classes or a row class.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
            string controlId = this.Attribute;
            List<string> classes;
            string classString;
			if ((this.FormNode as WebFormNode).FormGeneratorType == WebFormGenerators_Enum.StructuredGrid)
			{
				// For StructuredGrid the classes depend on the enclosing GridColumnsNode and on
				// the four breakpoint flags. For other generators only the ordering flag counts,
				// and only when the designer settings allow responsive layout.
				classes = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().GetParent<GridColumnsNode>(), this.ShouldGenerateOrderOnColumnTitle(), this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}
			else
			{
				classes = WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)FormNode).GetSettingsProperties<WebPanelDesignerSettings>().AllowResponsive);
			}
            // Each class is quoted and joined with a generated space concatenation. For example,
            // classes A and B become "A" + !" " + "B". An empty list leaves nothing after the
            // equals sign.
            classString = string.Join(" + !\" \" + ", classes.Select(it => '"' + it + '"').ToArray());
            sb.AppendLine(controlId + ".ColumnHeaderClass = " + classString);
		}
        // Emits the ColumnClass assignment for this column's cells. When conditional cell classes
        // exist, the output is a Do Case block with one Case per condition and an Otherwise branch
        // for the default.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
            string controlId = this.Attribute;
            List<string> classes;
            string classString;
			if ((this.FormNode as WebFormNode).FormGeneratorType == WebFormGenerators_Enum.StructuredGrid)
			{
				classes = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().GetParent<GridColumnsNode>(), this.ShouldGenerateOrderOnColumnTitle(), this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}
			else
			{
				classes = WebLayoutHelper.GetHTMLColumnClasses(this.ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)this.FormNode).GetSettingsProperties<WebPanelDesignerSettings>().AllowResponsive);
			}
			// The conditional path runs only when the ConditionalCellClasses object exists and its
			// list is non-empty. Otherwise the plain assignment in the else branch is written.
			if (this.ConditionalCellClasses != null && !this.ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				// This string is built before rowClass is added, so the Case branches get the
				// column classes plus their theme class but never the row class.
				classString = string.Join(" + !\" \" + ", classes.Select(it => '"' + it + '"').ToArray());
				sb.AppendLine("Do Case");
				foreach (ConditionalThemeClass ctc in this.ConditionalCellClasses.ConditionalClasses)
				{
					// The Case condition is the text that ConditionalThemeClass's ToString
					// returns, written into the generated code as is.
					sb.AppendLine("Case " + ctc);
					sb.AppendLine(controlId + ".ColumnClass = " + classString + " + !\" \" + ThemeClass:" + ctc.ClassNameExpression);
				}
				sb.AppendLine("Otherwise");
				// The row class is appended only to the default assignment, and only when it is
				// non-empty.
				if (!string.IsNullOrEmpty(rowClass))
					classes.Add(rowClass);
				classString = string.Join(" + !\" \" + ", classes.Select(it => '"' + it + '"').ToArray());
				sb.AppendLine(controlId + ".ColumnClass = " + classString);
				sb.AppendLine("EndCase");
			}
			else
			{
				if (!string.IsNullOrEmpty(rowClass))
					classes.Add(rowClass);
				classString = string.Join(" + !\" \" + ", classes.Select(it => '"' + it + '"').ToArray());
				sb.AppendLine(controlId + ".ColumnClass = " + classString);
			}
		}
        // Emits a Visible = False line for this attribute. Under a StructuredGrid the whole table
        // container is hidden. Any other form, including one that is not a WebFormNode, hides the
        // attribute control directly.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HideAttribute(StringBuilder sb)
		{
			if (FormNode is WebFormNode && ((WebFormNode)FormNode).FormGeneratorType == WebFormGenerators_Enum.StructuredGrid)
			{
				sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False");
			}
			else
			{
				sb.AppendLine(this.Attribute + ".Visible = False");
			}
		}
        // The visibility lines are written before the contextual help lines.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendInitializationCode(StringBuilder sb)
		{
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Only attributes that are neither grid columns nor inside a free-style grid are
			// hidden here. For free-style grids, AppendFreeStyleRefreshCode emits the same hiding
			// line at refresh instead.
			if (!(this.Parent is GridColumnsNode) && !this.IsInsideParentType<FreeStyleGridNode>())
			{
				if (!this.Visible)
				{
					HideAttribute(sb);
				}
			}
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
            // The help value is inserted into the generated code as an expression, not quoted as a
            // literal. That is why it is concatenated directly and, in the grid case, wrapped in
            // the encoding call at runtime.
            string attContextHelpCondition = this.GetContextualHelpValue();
            // Help is generated only for a non-empty value, a visible attribute and a
            // StructuredGrid generator. In every other case nothing is written.
            if (!string.IsNullOrEmpty(attContextHelpCondition) && this.Visible
				&& (this.FormNode as WebFormNode).FormGeneratorType == WebFormGenerators_Enum.StructuredGrid)
			{
				if (this.Parent is GridColumnsNode)
				{
					// For a grid column the help goes into the column title: the description
					// floats left, followed by a div whose title attribute holds the HTML-encoded
					// help text. The generated string is delimited by single quotes, so the HTML's
					// double quotes need no escaping in the output.
					sb.AppendLine(this.Attribute + ".TitleFormat = 3");
					sb.AppendLine(this.Attribute + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + this.GetDescriptionValue()
						+ "</div><div class=\"SELDAZOContextHelp\" title=\"' + " + "LanviRaEncodeForHtmlAttribute.Udp(" + attContextHelpCondition + ") + '\"/>'");
				}
				else
				{
					// Outside grid columns the help becomes the tooltip of the separate context
					// help image control.
					sb.AppendLine(this.GetContextualHelpImageControlName() + ".TooltipText = " + attContextHelpCondition);
				}
			}
		}
        // Called for free-style grid rows, which are skipped during initialization, so a hidden
        // attribute is hidden again on each refresh.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			if (!this.Visible)
			{
				HideAttribute(sb);
			}
		}
		#endregion

		#region IAttributeNode Members
		// Relies on Attribute being a Genexus Attribute object. The as-cast gives null for
		// anything else, and the property access would then fail.
		public eDBType DataType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (Attribute as Jalnora.Genexus.Common.Objects.Attribute).DBType;
			}
		}
		
		public ITypedObject TypeInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetAttribute();
			}
		}

		public string ValueExpression
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (Attribute as Jalnora.Genexus.Common.Objects.Attribute).FullyQualifiedName;
			}
		}

		// Same value as ValueExpression: the attribute's fully qualified name.
		public string EffectiveVarAttName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.ValueExpression;
			}
		}

		// Fixed at false for attribute nodes, whatever the underlying attribute defines.
		public bool Required
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return false;
			}
		}

		// True only when the chosen description theme differs from the default, compared by their
		// string forms. For example, a theme equal to the default yields false, so no separate
		// description is forced.
		public bool ForceGenerateSeparateDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return !this.DescriptionTheme.ToString().Equals(this.GetDescriptionThemeDefaultValue().ToString());
			}
		}
        // Fixed at true, unlike IsVariable below, which reports false for the same node.
        public bool IsVariableControl { [MethodImpl(MethodImplOptions.NoInlining)] get { return true; } }
		#endregion

		#region IAttNode Members
		#region Controls generation
        [MethodImpl(MethodImplOptions.NoInlining)]
		public string GetContextualHelpValue()
		{
			return this.ContextualHelpValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetContextualHelpImageControlName()
		{
			return GetControlName("ContextHelpImage");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldBeIncludedInForm()
		{
			return true;
		}

		// Maps a null theme to an empty string so callers can concatenate the result without a
		// null check.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetDescriptionTheme()
		{
			if (this.DescriptionTheme == null)
				return String.Empty;
			else
				return this.DescriptionTheme.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetTableContainerControlName()
		{
			return GetControlName("TableContainer");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLabelControlName()
		{
			return GetControlName("Label");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLeftTextControlName()
		{
			return GetControlName("LeftText");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetRightTextControlName()
		{
			return GetControlName("RightText");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLeftTextTheme()
		{
            return LeftTextTheme;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetRightTextTheme()
		{
            return RightTextTheme;
		}
		#endregion
		// Splits the GridClasses setting on commas without trimming or dropping empties. For
		// example, "A, B" gives "A" and " B", and an empty setting gives one empty entry.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[] GetAvailableClasses()
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormNode).GetSettingsProperties<WebPanelDesignerSettings>();
			List<string> classes = new List<string>(settings.WebPanelControls.GridClasses.Split(new char[] { ',' }));
            return classes.Select(x => x).ToArray();
		}

		// Attribute nodes emit no assignment code; the body is empty on purpose for this
		// interface.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendAssignmentValueCode(StringBuilder sb)
		{
		}
		#endregion

        #region IGetClassesNode Members
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetHasRunTimeColumnSelection()
        {
            return this.AllowRuntimeColumnSelection;
        }

        // Emits nothing; column selection visibility code is not produced for attribute nodes.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
        {
        }
        #endregion

        #region IRowSelectionGenerator members
        // CompleteName and FieldName both resolve to the same fully qualified attribute name.
        public string CompleteName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetAttribute().FullyQualifiedName;
            }
        }

        public string FieldName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetAttribute().FullyQualifiedName;
            }
        }

        public bool IsVariable
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return false;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Jalnora.Genexus.Common.ITypedObject GetTypeInfo()
        {
            return GetAttribute();
        }
        #endregion

        #region IGridAttributeNode Members

        // Resolves the name declared under the IsVisibleVariable key, so it follows the IsVisible_
        // pattern with this node's internal name.
        public string IsVisibleColumnVariableName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetVariableName("IsVisibleVariable");
            }
        }

        #endregion

        #region IWebFormSettingsNode members

        public string GridSettingsAttributeContainerControlName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetControlName("GridSettingsContainer");
            }
        }

        #endregion

        #region IDefinedControlNode Members

        // Checks for a ControlInfoNode child. Call this before DefinedControlType, which reads
        // that child without a null check.
        public bool HasDefinedControlType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetChildByType<ControlInfoNode>() != null; }
        }

        public LanviRaControlType_Enum DefinedControlType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetChildByType<ControlInfoNode>().ControlTypeExternal; }
        }
        #endregion

        // A different help page is returned when the node sits directly under a GridColumnsNode.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            if (this.Parent is GridColumnsNode)
                return 20007;
            else
                return 19988;
        }

        // Explicit interface implementation, so IGridItem callers get the node's own InternalName.
        string IGridItem.InternalName { [MethodImpl(MethodImplOptions.NoInlining)] get { return this.InternalName; } }

        // Compares the AttToComp result with the Attribute value directly. CompareObjectAttribute
        // below compares it with the attribute's fully qualified name instead.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ComparePrivateAttribute(Jalnora.Genexus.Common.Parts.TransactionAttribute tAtt)
        {
            return AttToComp(tAtt) == this.Attribute;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CompareObjectAttribute(Jalnora.Genexus.Common.Parts.TransactionAttribute trnAtt)
        {
            return AttToComp(trnAtt) == (this.Attribute as Jalnora.Genexus.Common.Objects.Attribute).FullyQualifiedName;
        }
     }
}
