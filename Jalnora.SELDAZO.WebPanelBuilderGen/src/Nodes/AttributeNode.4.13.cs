/*
 * Generates code fragments and column metadata for an attribute node that sits either on a web
 * form or inside a grid. The Append methods write statements into a caller-supplied StringBuilder:
 * column class assignments, hiding code, contextual help, and data provider setup.
 * AppendInitializationCode runs the visibility, contextual help and data provider steps in that
 * order. Control and variable names come from GetControlName and GetVariableName, using keys that
 * match the ControlDef and VariableDef declarations on the class. Several outputs depend on which
 * generator the root WebFormNode selects, WAccessor or TableContainer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Design;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Dispatchers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common;
using Artech.Common.Collections;
using Artech.Common.Objects;

using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Controls;
using Jalnora.SELDAZO.Common.Controls.Settings;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Settings;
using Jalnora.SELDAZO.Common.Report;
using static Jalnora.SELDAZO.Common.Helpers.CommandAvailabilityHelper;
using static Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper;
using static Jalnora.SELDAZO.Common.Helpers.DependencyHelper;
using static Jalnora.SELDAZO.Common.GridColumnsNode;
using static Jalnora.SELDAZO.Common.RuntimeGeneratorHelper<Jalnora.SELDAZO.WebPanelBuilderGen.Dispatchers.RuntimeGenerator, Jalnora.SELDAZO.WebPanelBuilderGen.Dispatchers.WebPanelWAccessorDispatcher>;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef and VariableDef first argument is the key passed to GetControlName or
	// GetVariableName below, and its pattern expands {InternalName}, so renaming a key here breaks
	// those lookups.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Internal, "IsVisible_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Internal, "GridKey_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Internal, "SelectionSummary_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Internal, "Aggregation_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Internal, "S_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Variable, ControlVisibilityType_Enum.Internal, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Variable, ControlVisibilityType_Enum.Internal, "{InternalName}_var_RightText", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Variable, ControlVisibilityType_Enum.Internal, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("Label", ControlType_Enum.Variable, ControlVisibilityType_Enum.Internal, "TextBlock_var_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Variable, ControlVisibilityType_Enum.Internal, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Variable, ControlVisibilityType_Enum.Internal, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Variable, ControlVisibilityType_Enum.Internal, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Variable, ControlVisibilityType_Enum.Internal, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Variable, ControlVisibilityType_Enum.Internal, "{InternalName}_GridSettingsContainer", true)]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IGridAttributeNode, IGridItem, IStandardGridColumn, IStandardGridDataColumn, IGetAvailableConditionalColumnClasses, IGetCommands, IAbstractWebFormGenerator, INodeIsVisibleProperty, IVariablesGenerator, INodeGetDefaultValue , Jalnora.SELDAZO.Common.Report.IDataItem, ICustomizableColumn
	{
		// Builds the base class list from the active generator and joins the entries with + !" "
		// +, so the generated expression puts a space between them; for ["A","B"] the text is A +
		// !" " + B. With conditional classes it emits a Do Case with one Case per condition, and
		// rowClass is appended only in the Otherwise branch.
		[MethodImpl(MethodImplOptions.NoInlining)]		
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			List<string> ResultClasses;
			string OriginalColumnClass = Attribute.GetName(Part.Model);
			if ((Part.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WAccessor)
			{
				// WAccessor uses responsive classes built from whether this is the grid's first
				// column, whether ordering is on the title, and the four per-breakpoint visibility
				// flags.
				ResultClasses = GetResponsiveColumnClasses(base.GetParent<GridNode>().IsFirstColumn(this), this.ShouldGenerateOrderOnColumnTitle(), this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}
			else
			{
				// The order indicator class is requested only when the node wants title ordering
				// and the designer settings also enable OrderIndicatorOnColumnTitle.
				bool orderOnColumnTitle = this.ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().OrderIndicatorOnColumnTitle;
				ResultClasses = GetHTMLColumnClasses(orderOnColumnTitle);
			}
			// The Do Case form is emitted only when a conditional class set exists and holds at
			// least one entry; a null or empty set falls through to a single plain assignment.
			if (ConditionalCellClasses != null && !Jalnora.Common.Collections.Enumerable.IsEmpty(ConditionalCellClasses.ConditionalClasses))
			{
				// This joined string is computed before rowClass is added, so each Case gets the
				// base classes plus its theme but never the row class.
				string result = string.Join(" + !\" \" + ", ResultClasses.Select(x => x).ToArray());
				sb.Append("Do Case");
				foreach (ConditionalThemeClass conditionalClass in ConditionalCellClasses.ConditionalClasses)
				{
					sb.Append("Case " + conditionalClass.Condition);
					sb.Append(OriginalColumnClass + ".ColumnClass = " + result + " + !\" \" + StyleClass:" + conditionalClass.Theme);
				}
				sb.Append("Otherwise");
				if (!string.IsNullOrEmpty(rowClass))
				{
					ResultClasses.Add(rowClass);
				}
				String returnColumnClass = string.Join(" + !\" \" + ", ResultClasses.Select(x => x).ToArray());
				sb.Append(OriginalColumnClass + ".ColumnClass = " + returnColumnClass);
				sb.Append("EndCase");
			}
			else
			{
				if (!string.IsNullOrEmpty(rowClass))
				{
					ResultClasses.Add(rowClass);
				}
				string result = string.Join(" + !\" \" + ", ResultClasses.Select(x => x).ToArray());
				sb.Append(OriginalColumnClass + ".ColumnClass = " + result);
			}
		}
		
		// In the TableContainer generator, and for grid columns, the attribute control itself is
		// hidden; otherwise its TableContainer control is hidden instead.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void HideAttribute(StringBuilder sb)
		{
			if ((Part.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.TableContainer)
			{
				sb.Append(Attribute.GetName(Part.Model) + ".Visible = False");
			}
			else if (IsGridColumn)
			{
				sb.Append(Attribute.GetName(Part.Model) + ".Visible = False");
			}
			else
			{
				sb.Append(this.GetTableContainerControlName() + ".Visible = False");
			}
		}
		
		// Runs three steps in a fixed order: the hiding statement, then the help setup, then the
		// data provider setup.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendInitializationCode(StringBuilder sb)
		{
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
			AppendControlInfoInitialization(sb);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendControlInfoInitialization(StringBuilder sb)
		{
			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			
			// Only a ControlInfoNode child whose type is DataProvider produces output; a missing
			// child produces nothing.
			if (controlInfo != null && controlInfo.ControlType == ControlType_Enum.DataProvider)
			{
				// The as cast yields null when the reference is unset or resolves to something
				// other than a DataProvider; the parameters value is read null-safely as well.
				DataProvider dataProvider = controlInfo.DataProvider?.GetKBObject(Model) as DataProvider;
				ControlInfoHelper.AppendDataProviderInitializationCode(sb, Attribute.GetName(Model), dataProvider, controlInfo.DataProviderParameters?.Value);
			}
		}
        
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Grid columns and nodes inside a FreeStyleGridNode are skipped here;
			// AppendFreeStyleRefreshCode emits the same hiding statement for the free-style case.
			if (this.Parent is GridColumnsNode == false && !IsInsideParentType<FreeStyleGridNode>() && !Visible)
			{
				HideAttribute(sb);
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			string ContextualHelpText = GetContextualHelpValue();

			// Help is emitted only for the WAccessor generator, only for a visible node, and only
			// when the help text is non-empty.
			if (!string.IsNullOrEmpty(ContextualHelpText) && Visible && (Part.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WAccessor)
			{
				// In a grid column, TitleFormat 3 is set and the title becomes HTML markup, with
				// the description floated left and a help div. The help text is spliced in as an
				// expression and encoded at runtime by LanviRaEncodeForHtmlAttribute.Udp.
				if (this.Parent is GridColumnsNode)
				{
					sb.Append(Attribute.GetName(Model) + ".TitleFormat = 3");
					sb.Append(Attribute.GetName(Model) + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + GetDescriptionValue() + "</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpText + ") + '\"/>'");
				}
				else
				{
					// Outside grids, the help text is inserted unquoted as the tooltip expression
					// of the ContextHelpImage control.
					sb.Append(GetControlName("ContextHelpImage") + ".TooltipText = " + ContextualHelpText);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			if(!Visible)
			{ 
    		HideAttribute(sb);
			}
		}

		#region Column implementation

		// The as cast means a KB object that is not an Attribute makes this throw
		// NullReferenceException rather than return a default type.
		public eDBType DataType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (Attribute.KBObject as Jalnora.Genexus.Common.Objects.Attribute).Type; }
		}

		public ITypedObject TypeInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetAttribute();
			}
		}

		// Returns the attribute's own name, which EffectiveVarAttName reuses unchanged.
		public string ValueExpression
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (Attribute.KBObject as Jalnora.Genexus.Common.Objects.Attribute).Name; }
		}

		public string EffectiveVarAttName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ValueExpression;
			}
		}

		// An attribute column always reports itself as not required.
		public bool Required
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return false;
			}
		}

       // Compares the string forms of the current and default description themes and is true only
       // when they differ.
       public bool ForceGenerateSeparateDescription
       {
           [MethodImpl(MethodImplOptions.NoInlining)]
           get { return this.DescriptionTheme.ToString() != GetDescriptionThemeDefaultValue().ToString(); }
       }

		#endregion

		#region Form Properties		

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

		// Declared with new, so the constant true is seen only through AttributeNode-typed
		// references; callers holding the base type get the base member.
		public new bool IsVariableControl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldBeIncludedInForm()
		{
			return true;
		}

		// A null theme becomes an empty string instead of throwing.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetDescriptionTheme()
		{
			if (this.DescriptionTheme == null)
			{
				return string.Empty;
			}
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
			this.labelWidth = width;
		}
		
		// Splits the configured list on commas without trimming; "A, B" yields "A" and " B", with
		// the leading space kept.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[] GetAvailableClasses()
		{
			return ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().ColumnClasses.Split(new[] { ',' }).Select(x => x).ToArray();
		}

		#endregion

		// Emits nothing; attribute columns have no assignment code to add.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendAssignmentValueCode(StringBuilder sb)
		{
		    return;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetHasRunTimeColumnSelection()
		{
			return this.AllowRuntimeColumnSelection;
		}

		// Emits nothing for runtime column selection visibility.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
		{
			return;
		}

		// Resolves this node's attribute with bindings against the model before comparing; a null
		// Attribute yields null, so the match holds only when tAtt.Attribute is also null.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsSameAttribute(Jalnora.Genexus.Common.Parts.TransactionAttribute tAtt) => tAtt.Attribute == Attribute?.DereferenceWithBindings(Part.Model);

		#region ICommonGridDataColumn implementation
		// CompleteName and FieldName both return the same attribute name through GetAttribute.
		public string CompleteName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (GetAttribute() as Jalnora.Genexus.Common.Objects.Attribute).Name; }
		}
		public string FieldName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (GetAttribute() as Jalnora.Genexus.Common.Objects.Attribute).Name; }
		}

		public bool IsVariable
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return false; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Jalnora.Genexus.Common.ITypedObject GetTypeInfo()
		{
			return GetAttribute();
		}
		#endregion

		#region ICustomizableColumn implementation
		public string IsVisibleColumnVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetVariableName("IsVisibleVariable"); }
		}

		public string GridSettingsAttributeContainerControlName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetControlName("GridSettingsContainer"); }
		}

		// DefinedControlType dereferences the ControlInfoNode without a null check, so callers
		// should test this property first.
		public bool HasDefinedControlType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetChildByType<ControlInfoNode>() != null; }
		}
		public LanviRaControlType_Enum DefinedControlType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => GetChildByType<ControlInfoNode>().DetermineRealControlType();
		}

		// Grid columns and form attributes point to different help pages.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			if (this.Parent is GridColumnsNode)
			{
				return 20007;
			}
			return 19988;
		}

		#endregion


		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsBasedOnAttribute() { return true; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetName()
		{
			return this.Attribute.GetName(Model);
		}

		// Returns a fixed type tag that identifies attribute-based columns.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetColumnType()
		{
			return "att";
		}

		// An explicit interface implementation, so InternalName is reached this way only through
		// an IGridItem reference.
		string IGridItem.InternalName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.InternalName; }
		}
	}
}
