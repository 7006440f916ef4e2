/*
 * Describes one field of a structured data type as a designer node for a web panel, above all as a
 * grid column. The node's SDT reference and FieldSpecifier are the shared state: most members
 * resolve the SDT and its item again from these on each call, with no caching. The control type
 * and input type come from a child ControlInfoNode when one exists, and otherwise from the
 * Attribute or Domain that the item's type points to. The column-class methods write
 * generated-code lines into a caller's StringBuilder. The name getters return the rule values
 * declared by the class attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Properties.ATT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef and ControlDef gives a rule key and a name template built on
	// {InternalName}; the getters below read these names with GetRuleValue and the key, such as
	// "Label", "Variable" or "IsVisibleSDTVariable".
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "SDTVar_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelector", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Private, "{InternalName}_RunTimeSelector", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, CommonGenerationHelpers.ICustomizableColumn
	{		
		internal bool IsDynamicControlInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The two GAM group control types are dynamic for any input type; the only other
				// dynamic case is a Memo control whose input type is Descriptions.
				if (IsControlInfo(LanviRaControlType_Enum.ID_Lookup_GAMGroup) || IsControlInfo(LanviRaControlType_Enum.ID_GAMGroup))
					return true;
				
				if (!IsControlInfo(LanviRaControlType_Enum.Memo))
					return false;
				
				// A ControlInfoNode child takes precedence over the type definition of the SDT
				// item.
				ControlInfoNode controlInfoElement = GetChildByType<ControlInfoNode>();
				if (controlInfoElement != null)
					return controlInfoElement.InputType == InputType_Enum.Descriptions;

				Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)GetSDTFromReference(this.SDT).GetSDTItem(FieldSpecifier);
				// The InputType property is read from the object that the item's type descriptor
				// references and compared as an int.
				return ((PropertiesObject)KBObject.Get(this.Model, sdtItem.TypeDescriptor.KBObjectReference)).GetPropertyValue<int>("InputType") == (int)InputType_Enum.Descriptions;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsControlInfo(LanviRaControlType_Enum controlType)
		{
			// As in IsDynamicControlInfo, a child ControlInfoNode decides the result when one
			// exists, and the KB definition is not consulted.
			ControlInfoNode controlInfoElement = GetChildByType<ControlInfoNode>();
			if (controlInfoElement != null)
				return controlInfoElement.ControlType == controlType;

			Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)GetSDTFromReference(this.SDT).GetSDTItem(FieldSpecifier);
			// An item without a type descriptor has no Attribute or Domain to read, so it counts
			// as not matching.
			if (sdtItem.TypeDescriptor == null)
				return false;

			KBObject sdtItemType = (KBObject)KBObject.Get(this.Model, sdtItem.TypeDescriptor.KBObjectReference);

			// Only Attribute and Domain types carry a ControlType that is checked here; any other
			// referenced object kind, or a failed lookup, gives false.
			if (sdtItemType != null && sdtItemType is Jalnora.Genexus.Common.Objects.Attribute)
				return ((Jalnora.Genexus.Common.Objects.Attribute)sdtItemType).GetPropertyValue<int>("ControlType") == (int)controlType;

			if (sdtItemType != null && sdtItemType is Domain)
				return ((Domain)sdtItemType).GetPropertyValue<int>("ControlType") == (int)controlType ;

			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetFieldSpecifier()
		{
			Jalnora.Genexus.Common.Objects.SDT sdt;
			SDTStructurePart sdtPart;
			string[] arrayFields;

			int levelCount = 0;
			
			sdt = GetSDTFromReference(this.SDT);
			sdtPart = sdt.Parts.Get<SDTStructurePart>();	
			
			arrayFields = FieldSpecifier.Split('.');
			StringBuilder newFieldSpecifier = new StringBuilder();
			ISDTStructureItem structureItem = (ISDTStructureItem)sdtPart.Root;
			for (int i = 0; i < arrayFields.Length; i++)
			{
				// A leaf item reached before the last segment ends the walk early, and the
				// levelCount check below then rejects the path.
				if (!(structureItem is Jalnora.Genexus.Common.Parts.SDT.SDTLevel))
					break;
				
				var level = structureItem as Jalnora.Genexus.Common.Parts.SDT.SDTLevel;
				
				string levelAndIndex = arrayFields[i];
				
				if(i > 0)
					newFieldSpecifier.Append(".");
				
				if (level.IsCollection)
					newFieldSpecifier.Append("Item(0)." + levelAndIndex);
				else
					newFieldSpecifier.Append(levelAndIndex);
				
				// When several items share the segment's name, the first one is taken.
				var levelItems = level.Items.Where(item => item.Name == levelAndIndex);
				
				if(levelItems.Count() <= 0)
					throw new WebPanelDesignerException(string.Format(Messages.FieldSpecifierInvalid, levelAndIndex, sdt.FullyQualifiedName));
				
				structureItem = (ISDTStructureItem)levelItems.ElementAt(0);
				
				// levelCount holds the last segment index consumed; it equals Length-1 only when
				// every segment was matched.
				levelCount = i;
			}
			
			// A path that ends on a level rather than a leaf item has no single value, so null is
			// returned.
			if (structureItem is Jalnora.Genexus.Common.Parts.SDT.SDTLevel)
				return null;
			
			if (levelCount != arrayFields.Length - 1)
				return null;
			
			return newFieldSpecifier.ToString();
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetContextualHelpValue()
		{
			return this.ContextualHelpValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string varName = (string)GetRuleValue("Variable");
			List<string> columnClasses;
			// A non-responsive form uses the plain HTML column classes; a responsive form also
			// uses the parent grid's responsive behavior for this column and the four size
			// visibility flags.
			if ((this.Instance.Root as WebFormNode).Generator != WebFormGenerators_Enum.Responsive)
				columnClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
			else
				columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetColumnResponsiveBehavior(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			
			// Each class becomes a literal !"cls", and the literals are joined with + !" " +. For
			// example, ["a","b"] gives !"a" + !" " + !"b".
			string classesExpression = string.Join(" + !\" \" + ", columnClasses.Select(columnClass => "!\"" + columnClass + "\"").ToArray());
			sb.AppendLine(varName + ".ColumnHeaderClass = " + classesExpression);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string varName = (string)GetRuleValue("Variable");
			List<string> columnClasses;
			if ((this.Instance.Root as WebFormNode).Generator != WebFormGenerators_Enum.Responsive)
				columnClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
			else
				columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetColumnResponsiveBehavior(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			
			// When conditional classes exist, a Do Case block is written; each Case sets the base
			// classes plus that entry's ThemeClass.
			if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				// Built before rowClass is added, so the Case branches never carry the row class;
				// only the Otherwise branch does.
				string conditionalClassesExpression = string.Join(" + !\" \" + ", columnClasses.Select(columnClass => "!\"" + columnClass + "\"").ToArray());
				sb.AppendLine("Do Case");
				foreach (ConditionalThemeClass conditionalClass in ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine("Case " + conditionalClass.Condition);
					sb.AppendLine(varName + ".ColumnClass = " + conditionalClassesExpression + " + !\" \" + ThemeClass:" + conditionalClass.ThemeClass);
				}
				sb.AppendLine("Otherwise");
				if (!string.IsNullOrEmpty(rowClass))
					columnClasses.Add(rowClass);
				string otherwiseExpression = string.Join(" + !\" \" + ", columnClasses.Select(columnClass => "!\"" + columnClass + "\"").ToArray());
				sb.AppendLine(varName + ".ColumnClass = " + otherwiseExpression);
				sb.AppendLine("EndCase");
				// Return here because the Otherwise branch already made the plain assignment;
				// going on would write a second ColumnClass line.
				return;
			}
			
			// Without conditional classes, a single line with the base classes and the optional
			// row class is written.
			if (!string.IsNullOrEmpty(rowClass))
				columnClasses.Add(rowClass);
			string classesExpression = string.Join(" + !\" \" + ", columnClasses.Select(columnClass => "!\"" + columnClass + "\"").ToArray());
			sb.AppendLine(varName + ".ColumnClass = " + classesExpression);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldBeIncludedInForm()
		{
			return true;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetDescriptionTheme()
		{
			// A null theme is turned into an empty string so that callers can compare strings.
			if (this.DescriptionTheme == null)
			   return string.Empty;
			
			return this.DescriptionTheme.ToString();
		}
		
		public bool ForceGenerateSeparateDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
			   // A null theme compares as the empty string, so it forces a separate description
			   // unless the default theme's string is also empty.
			   return this.GetDescriptionTheme() != this.GetDefaultDescriptionThemeValue().ToString();
			}
		}
		
		public bool IsVariableControl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
		}		

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetTableContainerControlName()
		{
			return (string)GetRuleValue("TableContainer");
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLabelControlName()
		{
			return (string)GetRuleValue("Label");
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLeftTextControlName()
		{
			return (string)GetRuleValue("LeftText");
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetRightTextControlName()
		{
			return (string)GetRuleValue("RightText");
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLeftTextTheme()
		{
			return (string)LeftTextTheme;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetRightTextTheme()
		{
			return (string)RightTextTheme;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetContextualHelpImageControlName()
		{
			return (string)GetRuleValue("ContextHelpImage");
		}
		
		// Resolved from the SDT reference on every access; Item, DataType and TypeInfo build on
		// this, so each read repeats the lookup.
		public Jalnora.Genexus.Common.Objects.SDT SDTObject
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetSDTFromReference(this.SDT);
			}
		}

		public Jalnora.Genexus.Common.Parts.SDT.SDTItem Item
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (Jalnora.Genexus.Common.Parts.SDT.SDTItem)SDTObject.GetSDTItem(this.FieldSpecifier);
			}
		}

		public eDBType DataType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Item.DataType;
			}
		}
		
		public ITypedObject TypeInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.Item;
			}
		}
		
		public string ValueExpression
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Only the item's own Name is used, not its full path, so the expression addresses
				// a direct member of the grid's current item.
				Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)GetSDTFromReference(this.SDT).GetSDTItem(FieldSpecifier);
				
				BaseGridNode gridNode = this.GetBaseGridNodeIfInsideGrid();
				// For example, grid SDT variable "Orders" and item "Total" give
				// "&Orders.CurrentItem.Total"; outside a grid the result is empty.
				if (gridNode != null)
					return "&" + gridNode.GetRuleValue("SDTVariable") + ".CurrentItem." + sdtItem.Name;
				
				return string.Empty;
			}
		}
		
		public string EffectiveVarAttName
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Fixed values: this node offers no variable or attribute name for this purpose
				// and no aggregation variable, and GetEffectiveIncludeAggregation reports None.
				return string.Empty;
			}
		}
		
		public string AggregationVariableName
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return null;
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			return IncludeAggregation_Enum.None;
		}
		public string IsVisibleColumnVariableName
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// The name comes from the IsVisibleSDTVariable VariableDef, whose template is
				// IsVisibleSDTVar_{InternalName}.
				return (string)GetRuleValue("IsVisibleSDTVariable");
			}
		}
		

		public string GridSettingsAttributeContainerControlName
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// The name comes from the GridSettingsContainer ControlDef rule declared on the
				// class.
				return (string)GetRuleValue("GridSettingsContainer");
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return -1;
		}
	}
}
