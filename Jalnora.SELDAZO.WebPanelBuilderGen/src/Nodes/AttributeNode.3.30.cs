/*
 * Generates lines of event-code text into a StringBuilder for one attribute node in a web panel,
 * and exposes that attribute's data to the interfaces the node implements. The generated lines set
 * column header classes, per-cell conditional classes, visibility and context help. Output differs
 * by the web form's generator kind: Responsive, AbstractLayout or another kind. Control and
 * variable names are read through GetPropertyValue using the keys declared by the class
 * attributes, so those keys and the lookups must stay in step. AppendInitializationCode runs the
 * visibility step before the context-help step.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Text;

using Artech.Common.Collections;
using Artech.Common.Helpers.Quality;
using Artech.Common.Util;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Knowledge;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.UI;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Interfaces;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The string keys passed to GetPropertyValue below ("TableContainer", "Label",
	// "ContextHelpImage", "IsVisibleVariable", "GridSettingsContainer" and others) must match the
	// names declared in these ControlDef and VariableDef attributes, or the lookups will not find
	// them.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible= true, InternalNameReadonly= true, CaptionProperties= "Attribute", ImageProperties= "NoSkip: Visible:Required")]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Visible, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Visible, "SelectionSummary_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Visible, "Aggregation_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Visible, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Visible, "IsVisible_{InternalName}", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
	{
		#region Code Generation These methods are option specific and may need to be extended the naming conventions must be retained

		#region Code Generation

		// Writes one assignment of the column header class. Responsive forms take their classes
		// from the grid's auto-grow flag and the four ShowIn size flags. Other forms ask for the
		// order class only when ordering on the column title and the UseBootstrapColumnClasses
		// setting are both true.
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string attName = (string)this.Attribute.GetPropertyValue(AttributeNode.Properties.Attribute.Name);
			List<string> classes;

			if (((WebFormNode)this.GetWebFormToGenerate()).WebFormGenerator == WebFormGenerators_Enum.Responsive)
				classes = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().IsAutoGrow, this.ShouldGenerateOrderOnColumnTitle(), this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			else
				classes = WebLayoutHelper.GetHTMLColumnClasses(this.ShouldGenerateOrderOnColumnTitle() && ((WebFormNode)this.GetWebFormToGenerate()).GetSettingsProperties<WebPanelDesignerSettings>().UseBootstrapColumnClasses);

			// Quotes each class and joins them with a generated space literal. For example,
			// ["A","B"] gives "A" + !" " + "B". An empty list leaves nothing after the equals
			// sign.
			string columnClass = string.Join(" + !\" \" + ", classes.Select(c => string.Format("\"{0}\"", c)).ToArray());
			sb.AppendLine(attName + ".ColumnHeaderClass = " + columnClass);
		}

		// Without conditional classes, this writes a single ColumnClass assignment with rowClass
		// appended. With conditional classes, it writes a Do Case block that has one Case per
		// condition, an Otherwise branch and an EndCase.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string attName = (string)this.Attribute.GetPropertyValue(Properties.Attribute.Name);
			string columnClass;
			List<string> classes;

			if (((WebFormNode)this.GetWebFormToGenerate()).WebFormGenerator == WebFormGenerators_Enum.Responsive)
				classes = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().IsAutoGrow, this.ShouldGenerateOrderOnColumnTitle(), this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			else
				classes = WebLayoutHelper.GetHTMLColumnClasses(this.ShouldGenerateOrderOnColumnTitle() && ((WebFormNode)this.GetWebFormToGenerate()).GetSettingsProperties<WebPanelDesignerSettings>().UseBootstrapColumnClasses);

			if (this.ConditionalCellClasses != null && !this.ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				// The join happens before rowClass is added, so every Case branch gets the base
				// classes plus its theme class but not the row class. Moving the rowClass addition
				// earlier would change all branches.
				columnClass = string.Join(" + !\" \" + ", classes.Select(c => string.Format("\"{0}\"", c)).ToArray());
				sb.AppendLine("Do Case");
				foreach (ConditionalThemeClass _class in this.ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine("Case " + _class.Condition);
					// The condition and theme class are copied into the output as they are, with
					// no quoting. They must already be valid expression text.
					sb.AppendLine(attName + ".ColumnClass = " + columnClass + " + !\" \" + ThemeClass:" + _class.Class);
				}

				sb.AppendLine("Otherwise");
				if (!string.IsNullOrEmpty(rowClass))
					classes.Add(rowClass);
				// The join is rebuilt here so that only the Otherwise branch carries the row
				// class. For example, base ["A"] with rowClass "R" gives "A" + !" " + "R".
				columnClass = string.Join(" + !\" \" + ", classes.Select(c => string.Format("\"{0}\"", c)).ToArray());
				sb.AppendLine(attName + ".ColumnClass = " + columnClass);
				sb.AppendLine("EndCase");
			}
			else
			{
				if (!string.IsNullOrEmpty(rowClass))
					classes.Add(rowClass);
				columnClass = string.Join(" + !\" \" + ", classes.Select(c => string.Format("\"{0}\"", c)).ToArray());
				sb.AppendLine(attName + ".ColumnClass = " + columnClass);
			}
		}


		// In AbstractLayout the attribute control is hidden directly. In other layouts a grid
		// attribute hides its own control, while a form attribute hides its table container so
		// that everything placed inside that container is hidden with it.
		private void HideAttribute(StringBuilder sb)
		{
			if (((WebFormNode)this.GetWebFormToGenerate()).WebFormGenerator == WebFormGenerators_Enum.AbstractLayout)
			{
				sb.AppendLine(string.Format("{0}.Visible = False", (string)this.Attribute.GetPropertyValue(AttributeNode.Properties.Attribute.Name)));
				return;
			}

			if (this.IsGridAttribute())
				sb.AppendLine(string.Format("{0}.Visible = False", (string)this.Attribute.GetPropertyValue(AttributeNode.Properties.Attribute.Name)));
			else
				sb.AppendLine(string.Format("{0}.Visible = False", this.GetTableContainerControlName()));
		}


		public void AppendInitializationCode(StringBuilder sb)
		{
			this.AppendVisibilityInitializationCode(sb);
			this.AppendContextualHelpInitializationCode(sb);
		}

		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Grid columns, attributes inside a free-style grid and visible nodes produce no code
			// here. Free-style grid attributes are hidden at refresh time through
			// AppendFreeStyleRefreshCode instead.
			if ((this.GetParent() as GridColumnsNode) != null || this.IsInsideParentType<FreeStyleGridNode>() || this.Visible)
				return;

			this.HideAttribute(sb);
		}

		// Code is emitted only when all of the following hold: the help text is non-empty, the
		// node is visible and the form is Responsive. Any other combination writes nothing.
		private void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			string contextualHelp = GetContextualHelpValue();

			if (MStringUtil.IsNullOrEmpty(contextualHelp))
				return;

			if (!this.Visible)
				return;

			if (((WebFormNode)this.GetWebFormToGenerate()).WebFormGenerator != WebFormGenerators_Enum.Responsive)
				return;

			if ((this.GetParent() as GridColumnsNode) != null)
			{
				// For a grid column, the help is built into the column title. The title is HTML
				// that holds the description and a help element whose title attribute is the help
				// value after it passes through the HTML-attribute encoding procedure.
				sb.AppendLine(string.Format("{0}.TitleFormat = 3", (string)Attribute.GetPropertyValue(AttributeNode.Properties.Attribute.Name)));
				sb.AppendLine(string.Format("{0}.Title = '<div class=\"LanviRaSection_FloatLeft\">{1}</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp({2}) + '\"/>'", (string)Attribute.GetPropertyValue(AttributeNode.Properties.Attribute.Name), this.GetDescriptionValue(), contextualHelp));
			}
			else
			{
				// For a form attribute, the help value is appended after the equals sign with no
				// quoting, so it is used as an expression and set as the tooltip of the help image
				// control.
				sb.AppendLine(this.GetPropertyValue("ContextHelpImage") + ".TooltipText = " + contextualHelp);
			}
		}

		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			if (!this.Visible)
				HideAttribute(sb);
		}

		#endregion

		#region INoSkip implementation

		[Property(CommonPropertyNames.DataType)]
		public eDBType DataType
		{
			get
			{
				// Returns eDBType.NULL when the bound object is not an Attribute instance.
				Attribute attribute = Attribute as Attribute;
				return attribute != null ? attribute.TypeAttribute.Type : eDBType.NULL;
			}
		}

		[Property("Type Info", Behavior = PropertyBehavior.HideProperty)]
		public ITypedObject TypeInfo
		{
			get { return this.GetAttribute(); }
		}

		[Property(CommonPropertyNames.ValueExpression)]
		public string ValueExpression
		{
			get
			{
				Attribute attribute = Attribute as Attribute;
				// Returns an empty string when the bound object is not an Attribute, so
				// EffectiveVarAttName is empty in that case too.
				return attribute != null ? attribute.FullName : "";
			}
		}

		public string EffectiveVarAttName
		{
			get { return this.ValueExpression; }
		}

		public bool Required
		{
			get { return false; }
		}

		public bool ForceGenerateSeparateDescription
		{
			// The comparison uses the string forms, so two distinct theme objects with the same
			// text count as equal and do not force a separate description.
			get { return this.DescriptionTheme.ToString() != this.GetDescriptionThemeDefaultValue().ToString(); }
		}

		public bool IsVariableControl
		{
			get { return true; }
		}

		#endregion

		public string GetContextualHelpValue()
		{
			return ContextualHelpValue;
		}

		public string GetContextualHelpImageControlName()
		{
			return (string)this.GetPropertyValue("ContextHelpImage");
		}

		public bool ShouldBeIncludedInForm()
		{
			return true;
		}

		public string GetDescriptionTheme()
		{
			return DescriptionTheme == null ? String.Empty : DescriptionTheme.ToString();
		}

		public string GetTableContainerControlName()
		{
			return (string)this.GetPropertyValue("TableContainer");
		}

		public string GetLabelControlName()
		{
			return (string)this.GetPropertyValue("Label");
		}

		public string GetLeftTextControlName()
		{
			return (string)this.GetPropertyValue("LeftText");
		}

		public string GetRightTextControlName()
		{
			return (string)this.GetPropertyValue("RightText");
		}

		public string GetLeftTextTheme()
		{
			return (string)this.LeftTextTheme;
		}

		public string GetRightTextTheme()
		{
			return (string)this.RightTextTheme;
		}

		public string[] GetAvailableClasses()
		{
			// Splits the comma-separated AllowedClasses setting and trims each entry. Empty
			// entries are kept, so "A, B," yields ["A","B",""].
			return ((WebFormNode)this.GetWebFormToGenerate()).GetSettingsProperties<WebPanelDesignerSettings>().AllowedClasses.Split(',').Select(c => c.Trim()).ToArray();
		}

		#region Implementation of IVariablesGenerator

		public void AppendAssignmentValueCode(StringBuilder sb)
		{
		}

		#endregion

		public bool GetHasRunTimeColumnSelection()
		{
			return this.AllowRuntimeColumnSelection;
		}

		public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
		{
		}

		public string CompleteName
		{
			// CompleteName and FieldName both return the attribute's Name property, so they always
			// give the same value.
			get { return (string)this.GetAttribute().GetPropertyValue(CommonPropertyNames.Name); }
		}

		public string FieldName
		{
			get { return (string)this.GetAttribute().GetPropertyValue(CommonPropertyNames.Name); }
		}

		public bool IsVariable
		{
			get { return false; }
		}

		public ITypedObject GetTypeInfo()
		{
			return GetAttribute();
		}

		// Returns the variable associated to the column visibility
		public string IsVisibleColumnVariableName
		{
			get
			{
				return (string)this.GetPropertyValue("IsVisibleVariable");
			}
		}

		public string GridSettingsAttributeContainerControlName
		{
			get { return (string)this.GetPropertyValue("GridSettingsContainer"); }
		}

		public bool HasDefinedControlType
		{
			get { return this.GetChildByType<ControlInfoNode>() != null; }
		}

		public LanviRaControlType_Enum DefinedControlType
		{
			// The result is read from the first ControlInfoNode child. Check HasDefinedControlType
			// first, because without that child the result of GetChildByType is dereferenced.
			get { return this.GetChildByType<ControlInfoNode>().ControlType; }
		}
		#endregion

		public override int GetHelpPageId()
		{
			// A node under GridColumnsNode gets a different help page from a form attribute.
			if ((this.GetParent() as GridColumnsNode) != null)
			{
				return 20007;
			}
			return 19988;
		}

		string IGridItem.InternalName
		{
			get { return (string)GetPropertyValue("InternalName"); }
		}

		// Matches a transaction attribute when its FieldName equals the bound attribute's Name.
		private bool pf(TransactionAttribute tAtt)
		{
			return (tAtt.FieldName == (string)Attribute.GetPropertyValue(AttributeNode.Properties.Attribute.Name));
		}

		private bool pg(TransactionAttribute trnAtt)
		{
			Attribute attribute = Attribute as Attribute;
			// Matches on CompleteName instead of Name. When the bound object is not an Attribute,
			// it compares against an empty string.
			return (trnAtt.FieldName == (attribute != null ? attribute.CompleteName : ""));
		}
	}
}
