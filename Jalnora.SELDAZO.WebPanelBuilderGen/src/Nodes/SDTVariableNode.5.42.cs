/*
 * Represents a form control bound to one field of a structured data type (SDT) variable. It
 * resolves that field's dotted path through the type's nested levels and writes generator code for
 * the column header and cell classes when the control sits in a grid. The ControlDef and
 * VariableDef templates on the class supply the control and variable names, which the getters
 * fetch with GetControlNameFromId. Every read of SDTObject, Item, DataType or ValueExpression
 * calls GetSDTFromReference and CommonHelpers.GetSDTItem again, so the SDT reference and
 * FieldSpecifier must resolve each time.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System.Collections.Generic;
	using System;
	using System.Runtime.CompilerServices;
	using System.Text;
	using Artech.Architecture.Common.Objects;
	using Artech.Common.Collections;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Artech.Common.Properties;
	using Artech.Genexus.Common.Helpers;
    using Artech.Genexus.Common.Parts;
    using Artech.Genexus.Common.Parts.SDT;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using System.Linq;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.Types;
    using LanviRa.Resources;
	using Jalnora.SELDAZO.Common;

    // Each ControlDef or VariableDef pairs an id used in code, such as "Variable" or "Label", with
    // a name template containing {InternalName}; the id strings passed to GetControlNameFromId
    // below must match these.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field"), 
	ControlDef("ContextHelpImage",  ControlType_Enum.WebControl, ControlVisibilityType_Enum.Always, "{InternalName}_var_ContextHelpImage", true),
	ControlDef("TableContainer",  ControlType_Enum.WebControl, ControlVisibilityType_Enum.Always, "Table_Container_{InternalName}", true),
	ControlDef("RequiredTextBlock",  ControlType_Enum.WebControl, ControlVisibilityType_Enum.Always, "TextBlock_var_Required_{InternalName}", true), 
	ControlDef("ColumnsFilterSection", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Always, "{InternalName}_ColumnsFilterSection", true), 
	ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Always, "RunTimeSelector_TextBlock_{InternalName}", true),
	ControlDef("RightText", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Always, "{InternalName}_var_RightText", true),
 	VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Always, "IsVisibleSDTVar_{InternalName}", true),
 	VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Always, "S_{InternalName}", true),
 	VariableDef("GridKeySDT", VariableVisibilityType_Enum.Always, "GridKey_{InternalName}", true),
	ControlDef("Label",  ControlType_Enum.WebControl, ControlVisibilityType_Enum.Always, "TextBlock_var_{InternalName}", true),
	ControlDef("LeftText", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Always, "{InternalName}_var_LeftText", true),
 	VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Always, "SelectionSummary_{InternalName}", true), 
	ControlDef("Variable",  ControlType_Enum.WebControl, ControlVisibilityType_Enum.Always, "SDTVar_{InternalName}", true)
]
    public class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
    {
        // Walks the dot-separated FieldSpecifier from the SDT root, one level per segment, and
        // builds the path text for generated code; when a level's IsGXBC is true, its segment is
        // written as Item(0).field. It throws WebPanelDesignerException when a segment names no
        // item at its level, and returns null when the path ends on a level rather than a leaf
        // item.
        [MethodImpl(MethodImplOptions.NoInlining)]
		private string GetFieldSpecifier()
		{
			var sdt = GetSDTFromReference(SDT);
			SDTStructurePart sdtStructure = sdt.Parts.Get<SDTStructurePart>();
			string[] paths = FieldSpecifier.Split('.');
			var sb = new StringBuilder();
			int lastFoundIndex = 0;
			ISDTStructureItem current = sdtStructure.Root;
			int j = 0;
			// The loop stops as soon as a segment resolves to a non-level item. For
			// "Customer.Name", where Customer is a level and Name a leaf, j=0 finds Customer and
			// j=1 finds Name, ending with lastFoundIndex 1 and the result "Customer.Name".
			while (j < paths.Length && current is SDTLevel)
			{
				var sdtLevel = (SDTLevel)current;
				var field = paths[j];
				if (j > 0)
				{
					sb.Append(".");
				}
				if (sdtLevel.IsGXBC())
				{
					sb.Append("Item(0)." + field);
				}
				else
				{
					sb.Append(field);
				}
				// Names match by exact, case-sensitive equality, and only the first match is
				// followed.
				var matchingItems = sdtLevel.Items.Where(t => t.Name == field);
				if (matchingItems.Count() <= 0)
				{
					throw new WebPanelDesignerException(string.Format(Messages.GX_SDTVariableControl_FieldNotFound, field, sdt.Name));
				}
				current = (ISDTStructureItem)matchingItems.ElementAt(0);
				lastFoundIndex = j;
				j++;
			}
			// A path that stops on a level, such as "Customer" alone, yields null.
			if (current is SDTLevel)
			{
				return null;
			}
			// Only a leaf reaches this check. If that leaf came before the last segment, the
			// remaining segments were never resolved. For example, "Name.Extra" stops at Name with
			// lastFoundIndex 0 against length 2, so null is returned.
			if (lastFoundIndex == paths.Length - 1)
			{
				return sb.ToString();
			}
			return null;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public string GetContextualHelpValue()
		{
			return ContextualHelpValue;
		}

        // Appends one generated ColumnHeaderClass assignment for the variable control. When the
        // root form's WebFormGenerator is not the enum default, the fixed HTML column classes are
        // used. Otherwise the responsive classes come from this column's priority in its GridNode
        // parent and the four ShowIn size flags, so that branch needs a GridNode ancestor.
        [MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			var varName = GetControlNameFromId("Variable");
			List<string> classesList;
			if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator != default(WebFormGenerators_Enum)) {
				classesList = WebLayoutHelper.GetHTMLColumnClasses(false);
			}
			else {
				classesList = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetColumnPriority(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			// Each class goes through ObjectToString and the results are joined with the text + !"
			// " +, so the generated expression puts a space between every pair of classes.
			string response = string.Join(" + !\" \" + ", classesList.Select(vc => vc.ObjectToString()).ToArray());
			sb.AppendLine(string.Concat(varName, ".ColumnHeaderClass = ", response));
		}
		
		// Writes the generated ColumnClass logic for this column's cells, choosing the base
		// classes the same way as the header method. rowClass is appended only when it is
		// non-empty.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			var varName = GetControlNameFromId("Variable");
			List<string> classes;
			if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator != default(WebFormGenerators_Enum))
			{
				classes = WebLayoutHelper.GetHTMLColumnClasses(false);
			}
			else
			{
				classes = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetColumnPriority(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			// A null ConditionalCellClasses and an empty list are treated alike: one plain
			// assignment is written.
			if (ConditionalCellClasses == null || ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				if (!string.IsNullOrEmpty(rowClass))
				{
					classes.Add(rowClass);
				}
				string classesToUse = string.Join(" + !\" \" + ", classes.Select(vc => vc.ObjectToString()).ToArray());
				sb.AppendLine(string.Concat(varName, ".ColumnClass = ", classesToUse));
			}
			else
			{
				// Built before rowClass is added, so no Case branch carries the row class. Each
				// branch instead adds its condition's theme class to the base classes.
				string classesToUse = string.Join(" + !\" \" + ", classes.Select(vc => vc.ObjectToString()).ToArray());
				sb.AppendLine("Do Case");
				foreach (ConditionalThemeClass class2 in ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine(string.Concat("Case ", class2.Condition));
					sb.AppendLine(string.Concat(new[] { varName, ".ColumnClass = ", classesToUse, " + !\" \" + ThemeClass:", (string)class2.ThemeClass }));
				}
				// The Otherwise branch rebuilds the joined text after adding rowClass, so only
				// this branch and the plain assignment include it.
				sb.AppendLine("Otherwise");
				if (!string.IsNullOrEmpty(rowClass))
				{
					classes.Add(rowClass);
				}
				classesToUse = string.Join(" + !\" \" + ", classes.Select(vc => vc.ObjectToString()).ToArray());
				sb.AppendLine(string.Concat(varName, ".ColumnClass = ", classesToUse));
				sb.AppendLine("EndCase");
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldBeIncludedInForm()
		{
			return true;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public string GetDescriptionTheme()
		{
			if (DescriptionTheme == null)
			{
				return string.Empty;
			}
			else
			{
				return DescriptionTheme.ToString();
			}
		}

        // True when the description theme's text differs from the text of
        // GetDefaultDescriptionThemeValue, compared as strings.
        public bool ForceGenerateSeparateDescription {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return DescriptionTheme.ToString() != GetDefaultDescriptionThemeValue().ToString();
            }
        }

        public bool IsVariableControl {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return true;
            }
        }

        // These getters turn fixed ids into names through the ControlDef templates declared on the
        // class.
        [MethodImpl(MethodImplOptions.NoInlining)]
		public string GetTableContainerControlName()
		{
			return GetControlNameFromId("TableContainer");
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLabelControlName()
		{
			return GetControlNameFromId("Label");
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLeftTextControlName()
		{
			return GetControlNameFromId("LeftText");
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public string GetRightTextControlName()
		{
			return GetControlNameFromId("RightText");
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
		public string GetContextualHelpImageControlName()
		{
			return GetControlNameFromId("ContextHelpImage");
		}

        /// <summary>
        /// Gets the SDT object of this Variable
        /// </summary>
        public Jalnora.Genexus.Common.Objects.SDT SDTObject
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetSDTFromReference(SDT);
            }
        }

        // Resolves FieldSpecifier against SDTObject through CommonHelpers.GetSDTItem and casts the
        // result to SDTItem. DataType and TypeInfo both read through this getter.
        public SDTItem Item
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return (SDTItem) CommonHelpers.GetSDTItem(SDTObject, FieldSpecifier);
            }
        }

        public eDBType DataType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return Item.Type;
            }
        }

        public ITypedObject TypeInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return Item;
            }
        }

        // Empty outside a grid. Inside one, the result is "&", the grid's "SDTVariable" variable
        // name, ".CurrentItem." and the item path from FormatSpecifyPathWithDecimalsIndexing,
        // joined in that order.
        public string ValueExpression
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                SDTItem sdtItem = (SDTItem) CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
                BaseGridNode gridNode = GetBaseGridNodeIfInsideGrid();
                if (gridNode != null)
                {
                    return "&" + gridNode.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdtItem.FormatSpecifyPathWithDecimalsIndexing();
                }
                else
                {
                    return string.Empty;
                }
            }
        }
        
        // This node supplies no aggregation: EffectiveVarAttName is empty, AggregationVariableName
        // is null and GetEffectiveIncludeAggregation returns the enum's default value.
        public string EffectiveVarAttName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return string.Empty; }
        }

        public string AggregationVariableName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Jalnora.SELDAZO.Common.IncludeAggregation_Enum GetEffectiveIncludeAggregation()
        {
            return default(Jalnora.SELDAZO.Common.IncludeAggregation_Enum);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
		{
			return -1;
		}

        // Splits the designer settings' AvailableConditionalClasses on commas and trims each
        // entry, so "A, B" yields A and B. An empty setting yields a single empty entry.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string[] GetAvailableClasses()
		{
			return ((FormDesignerPart) base.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses.Split(new[] { ',' })
                        .Select(s => s.Trim()).ToArray();
		}
		
        // Explicit IGridItem implementation that exposes the inherited InternalName through that
        // interface.
        string IGridItem.InternalName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { 
                return InternalName; 
            }
        }
    }
}
