/*
 * Turns an attribute node's settings into generated event code, appended line by line to a
 * StringBuilder, and exposes the attribute's name, type and control and variable names to form and
 * grid generators. Initialization appends visibility code, then contextual-help code, then
 * control-info code. Hiding targets the attribute control when the form generator is DataProvider,
 * otherwise the table container when it has a name, otherwise the attribute control. Column
 * classes become either one assignment or a Do Case block with a case for each configured
 * conditional theme class. Several members read the referenced attribute through GetAttribute or
 * GetReferenceTarget, and control and variable names come from GetControlName and GetVariableName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

using Artech.Architecture.UI.Framework.Controls;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Language.WebApp;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Entities;

using Jalnora.SELDAZO.Genexus.ExtensibilityHelper;

using Artech.Genexus.Common;
using Artech.Genexus.Common.DataTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Types.Exceptions;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.WebForms;
using Artech.Genexus.Common.WebForms.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Validators;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.QueryCreation;
using Jalnora.SELDAZO.Common.Constants;
using Jalnora.SELDAZO.Common.ProcedureBuilding;
using Jalnora.SELDAZO.Common.PanelFormBuilding.Communication;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Images;
using Jalnora.SELDAZO.Common.Entity.UDM;
using Jalnora.SELDAZO.Common.Entity.GXEntities;
using Jalnora.SELDAZO.Common.Entity.GXEntities.Types;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.WebPanelBuilderGen.CommunicationClasses;

using LanviRa.ThemeServices;
using LanviRa.Utils;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.IO;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.ReferencedObjectFinder;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Objects;
using Artech.Common.Util;
using Jalnora.SELDAZO.Common.Resources;
using Jalnora.SELDAZO.Serialization;
using Jalnora.SELDAZO.Common.Types.Entities;
using Jalnora.SELDAZO.Common.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Controls;

using LanviRa.Resources;
using LanviRa.ThemeServices;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.GXHelpers;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ControlDef and VariableDef keys declared here ("Label", "TableContainer",
    // "ContextHelpImage", "IsVisibleVariable", "GridSettingsContainer" and others) are the strings
    // the getters below pass to GetControlName and GetVariableName, so a key renamed here must be
    // renamed in those calls too.
    [NodeDefinition("Attribute", false, "Attribute", InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
    [IconDef("InvisibleAtt")]
    [IconDef("NoSkipAtt")]
    [ControlDef("Label", ControlType_Enum.Variable, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Variable, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Variable, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Variable, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.Variable, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Variable, ControlVisibilityType_Enum.Visible, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Variable, ControlVisibilityType_Enum.Visible, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.WebSessionVariable, "IsVisible_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.WebSessionVariable, "Aggregation_{InternalName}", true)]
    [VariableDef("AggregationsCollectionVariable", VariableVisibilityType_Enum.WebSessionVariable, "Aggregations_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.WebSessionVariable, "GridKey_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.WebSessionVariable, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.WebSessionVariable, "SelectionSummary_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Variable, ControlVisibilityType_Enum.Visible, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Variable, ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection", true)]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGetAvailableConditionalColumnClasses, IDataItem, ICustomizableColumn, IStandardGridDataColumn
	{
		// Writes the assignment of the attribute control's ColumnClass, as a single line or as a
		// Do Case block when conditional cell classes exist; rowClass, when not empty, joins only
		// the default (non-conditional) assignment.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string attControlName = Attribute.ToWebControlName(GetAttribute());
			List<string> classes;
			// FreeStyle forms get responsive classes from the parent grid, the column-ordering
			// flag and the four per-screen-size Show flags; other generators get HTML column
			// classes, with ordering counted only when the designer's AdaptiveLayout setting is
			// on.
			if (this.GetRootNode<WebFormNode>().Generator == WebFormGenerators_Enum.FreeStyle)
				classes = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>(), this.ShouldGenerateOrderOnColumnTitle(), this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			else
				classes = WebLayoutHelper.GetHTMLColumnClasses(this.ShouldGenerateOrderOnColumnTitle() && this.GetPartDesigner(true).GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().AdaptiveLayout);
			// The case block is emitted only when the conditional-class object exists and its list
			// has at least one entry; otherwise the else branch writes a plain assignment.
			if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty<ConditionalThemeClass>())
			{
				// Classes are joined into a generated concatenation with a literal space between
				// them, e.g. ["A", "B"] becomes A + !" " + B.
				string defaultColumnClass = String.Join(" + !\" \" + ", classes.ToArray());
				sb.AppendLine("Do Case");
				foreach (ConditionalThemeClass c in ConditionalCellClasses.ConditionalClasses)
				{
					// Each conditional's Row text is written verbatim as the case condition, and
					// its theme class is appended after the default column classes, without
					// rowClass.
					sb.AppendLine("Case " + c.Row);
					sb.AppendLine(attControlName + ".ColumnClass = " + defaultColumnClass + " + !\" \" + StyleClass:" + c.ThemeClass);
				}
				sb.AppendLine("Otherwise");
				// rowClass is added to the list only after defaultColumnClass has been built, so
				// the conditional cases above never carry it and only the Otherwise branch does.
				if (!String.IsNullOrEmpty(rowClass))
					classes.Add(rowClass);
				string rowAndColumnClass = String.Join(" + !\" \" + ", classes.ToArray());
				sb.AppendLine(attControlName + ".ColumnClass = " + rowAndColumnClass);
				sb.AppendLine("EndCase");
			}
			else
			{
				if (!String.IsNullOrEmpty(rowClass))
					classes.Add(rowClass);
				sb.AppendLine(attControlName + ".ColumnClass = " + String.Join(" + !\" \" + ", classes.ToArray()));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void HideAttribute(StringBuilder sb)
		{
			// For DataProvider forms the attribute control itself is hidden, even when a table
			// container name exists.
			if (this.GetRootNode<WebFormNode>().Generator == WebFormGenerators_Enum.DataProvider)
			{
				sb.AppendLine(Attribute.ToWebControlName(this.GetAttribute()) + ".Visible = False");
				return;
			}
			// When a table container name is available, the container is hidden instead of the
			// attribute control.
			if (this.GetTableContainerControlName() != "")
			{
				sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False");
				return;
			}
			sb.AppendLine(Attribute.ToWebControlName(this.GetAttribute()) + ".Visible = False");
		}

		// Order of the generated lines: hide code first, then contextual-help assignments, then
		// control-info initialization.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendInitializationCode(StringBuilder sb)
		{
			this.AppendVisibilityInitializationCode(sb);
			this.AppendContextualHelpInitializationCode(sb);
			this.AppendControlInfoInitialization(sb);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Hidden attributes are hidden at initialization only when they are neither direct
			// children of a GridColumnsNode nor anywhere inside a FreeStyleGridNode.
			if (!this.Visible && !(this.GetParentNode() is GridColumnsNode)
				&& !(this.IsInsideParentType<FreeStyleGridNode>()))
			{
				HideAttribute(sb);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			// Help code is produced only when the help value is non-empty, the node is visible and
			// the form uses the FreeStyle generator.
			string contextHelpValue = this.GetContextualHelpValue();
			if (string.IsNullOrEmpty(contextHelpValue) || !this.Visible
				|| this.GetRootNode<WebFormNode>().Generator != WebFormGenerators_Enum.FreeStyle) return;

			// Grid columns carry the help inside the column title: TitleFormat 3 plus a title
			// built from the description and a help div whose title attribute is the help
			// expression, passed through LanviRaEncodeForHtmlAttribute.Udp.
			if (this.GetParentNode() is GridColumnsNode)
			{
				sb.AppendLine(Attribute.ToWebControlName(this.GetAttribute()) + ".TitleFormat = 3");
				sb.AppendLine(Attribute.ToWebControlName(this.GetAttribute()) + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + this.GetDescriptionValue() + "</div>"
					+ "<div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + contextHelpValue + ") + '\"/>'");
			}
			else
			{
				// Outside grids the help expression is assigned unchanged as the tooltip of the
				// context-help image control.
				sb.AppendLine(this.GetContextualHelpImageControlName() + ".TooltipText = " + contextHelpValue);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			if (!this.Visible)
			{
				this.HideAttribute(sb);
			}
		}

		// The direct cast to Attribute throws InvalidCastException if the reference target is some
		// other type.
		public eDBType DataType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return ((Attribute)this.GetReferenceTarget(this.Attribute)).DataType; }
		}

		public ITypedObject TypeInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetAttribute(); }
		}

		// The value expression is just the referenced attribute's name, and EffectiveVarAttName
		// returns the same text.
		public string ValueExpression
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return ((Attribute)this.GetReferenceTarget(this.Attribute)).Name; }
		}

		public string EffectiveVarAttName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.ValueExpression;
			}
		}

		// Always false for this node, whatever its settings.
		public bool Required
		{
            [MethodImpl(MethodImplOptions.NoInlining)]
			get { return false; }
		}

		// True only when the description theme's string form differs from the default theme's
		// string form, so two theme objects with the same text count as equal.
		public bool ForceGenerateSeparateDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.DescriptionTheme.ToString() != this.GetDescriptionThemeDefaultValue().ToString();
			}
		}

		#region INodeGetDefaultValue Members

		public bool IsVariableControl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return true; }
		}

		#endregion

		#region IWebFormGenerator Members
		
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

		// A null description theme yields an empty string rather than an exception.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetDescriptionTheme()
		{
			if (DescriptionTheme == null)
				return string.Empty;
			return DescriptionTheme.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetTableContainerControlName()
		{
			return GetControlName("TableContainer");
		}

		#endregion		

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
			return LeftTextTheme.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetRightTextTheme()
		{
			return RightTextTheme.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetLabelWidth(string width)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[] GetAvailableClasses()
		{
			// Splits the comma-separated NewFormConditionalCellClasses setting and trims each
			// entry, e.g. "A, B ,C" gives ["A", "B", "C"]; an empty setting gives one empty entry.
			return this.GetPartDesigner(true).GetSettingsProperties<WebPanelDesignerSettings>().NewFormConditionalCellClasses.Split(',').Select(x => x.Trim()).ToArray();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendAssignmentValueCode(StringBuilder sb)
		{
		}

		#region IGridAttributeNode Members

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetHasRunTimeColumnSelection()
		{
			return AllowRuntimeColumnSelection;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
		{
		}

		#endregion

		#region IGridItem Members

		// CompleteName and FieldName both return the referenced attribute's name.
		public string CompleteName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return ((Attribute)this.GetAttribute()).Name; }
		}

		public string FieldName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return ((Attribute)this.GetAttribute()).Name; }
		}

		public bool IsVariable
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return false; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ITypedObject GetTypeInfo()
		{
			return this.GetAttribute();
		}

		#endregion

		
		// The variable name comes from the "IsVisibleVariable" definition, a web session variable.
		public string IsVisibleColumnVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetVariableName("IsVisibleVariable"); }
		}

		public string GridSettingsAttributeContainerControlName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetControlName("GridSettingsContainer");
			}
		}

		public bool HasDefinedControlType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// True when the node has a ControlInfoNode child.
				return this.GetChildByType<ControlInfoNode>() != null;
			}
		}
	}
}
