/*
 * Represents, in a web form designer, a variable bound to one field of a structured data type
 * (SDT). It names the generated controls and variables it needs through the class attributes. The
 * node finds its field by resolving the SDT reference and walking the dot-separated
 * FieldSpecifier. From there it decides the control type, builds value and path expressions, and
 * writes grid column class code as text into a StringBuilder. Most members re-read the node's SDT,
 * FieldSpecifier and FormDesignerPart on each call rather than caching results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using LanviRa.Resources;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Location;
using Artech.Common.Collections;
using Artech.Common.Helpers.Conditions;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Comparers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Actions;
using Jalnora.SELDAZO.Common.Infrastructure;
using Jalnora.SELDAZO.Common.SDTUtilities.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.GeneXusCommon.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common;
using Artech.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef and VariableDef pairs a token such as "Label" or "Variable" with a name
	// template containing {InternalName}. The methods below read the generated names back through
	// GetTokenValue with these exact token strings, so renaming a token here breaks those lookups.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription="Name", CaptionProperties="SDT:Field")]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Generated, ControlVisibilityType_Enum.EventsGridField, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Generated, ControlVisibilityType_Enum.EventsGridField, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Generated, ControlVisibilityType_Enum.EventsGridField, "Table_Container_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Generated, ControlVisibilityType_Enum.EventsGridField, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Generated, ControlVisibilityType_Enum.EventsGridField, "SDTVar_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Generated, ControlVisibilityType_Enum.EventsGridField, "{InternalName}_var_LeftText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Generated, ControlVisibilityType_Enum.EventsGridField, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.Generated, ControlVisibilityType_Enum.EventsGridField, "{InternalName}_var_RightText", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.EventsGridField, "S_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.EventsGridField, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Generated, ControlVisibilityType_Enum.EventsGridField, "{InternalName}_GridSettingsContainer", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.EventsGridField, "SelectionSummary_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Generated, ControlVisibilityType_Enum.EventsGridField, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.EventsGridField, "GridKey_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, 
	INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, 
	IGetAvailableConditionalColumnClasses, ICustomizableColumn
	{
		// An explicit ControlInfoNode child takes precedence. Otherwise the SDT item's domain or
		// data type reference is loaded from the model, and its integer "ControlType" property is
		// compared with the enum value. The result is false when there is no reference, the object
		// is not found, or it is neither an Attribute nor a Domain.
		internal bool IsControlInfo(LanviRaControlType_Enum controlType)
		{
			ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
				return controlInfoNode.GetControlType() == controlType;
			SDTItem item = GetSDTFromReference(SDT).GetSDTItemByFieldSpecifier(FieldSpecifier);
			if (item.GetDomainOrDataTypeReferenceFromSDTItem() == null)
				return false;
			KBObject self = KBObject.Get(this.FormDesignerPart.Model, item.GetDomainOrDataTypeReferenceFromSDTItem());
			if (self == null)
				return false;
			if (self is Jalnora.Genexus.Common.Objects.Attribute)
				return ((Jalnora.Genexus.Common.Objects.Attribute)self).GetPropertyValue<int>("ControlType") == (int)controlType;
			else if (self is Domain)
				return ((Domain)self).GetPropertyValue<int>("ControlType") == (int)controlType;
			else
				return false;
		}

		// Walks FieldSpecifier through the SDT structure, inserting "Item(0)." on entry to each
		// collection level. For "Lines.Amount" under a non-collection root, step 0 gives "Lines".
		// At step 1 Lines is a collection, giving "Lines.Item(0).Amount". Segments are matched
		// case-insensitively, the first match wins, and the result keeps the segments' own casing.
		private string GetFieldSpecifier()
		{
			Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(SDT);
			SDTStructurePart structure = sdt.Parts.Get<SDTStructurePart>();
			string[] path = FieldSpecifier.Split('.');
			StringBuilder result = new StringBuilder();
			int lastIndex = 0;
			ISDTStructureItem current = (ISDTStructureItem)structure.Root;
			for (int i = 0; i < path.Length; i++)
			{
				// A leaf reached before the path is used up stops the walk, and lastIndex then
				// stays short of the final segment.
				if (!(current is SDTLevel))
					break;
				SDTLevel level = ((SDTLevel)current);
				string field = path[i];
				if (i > 0)
					result.Append(".");
				if (level.IsCollection)
					result.Append("Item(0).");
				result.Append(field);
				var items = level.Items.Where(ii => string.Equals(((ISDTStructureItem)ii).Name, field, StringComparison.OrdinalIgnoreCase));
				if (items.Count() > 0)
					current = (ISDTStructureItem)items.ElementAt(0);
				else
					throw new WebPanelDesignerException(Resources.GetCannotImplementFieldSummary(field, sdt.Name));
				lastIndex = i;
			}
			// A path that ends on a level rather than a leaf field has no single value to address,
			// so null is returned.
			if (current is SDTLevel)
				return null;
			// This catches the early break above, where the path has more segments than the
			// structure has levels.
			if (lastIndex != path.Length - 1)
				return null;
			return result.ToString();
		}

		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		public string GetContextualHelpValue()
		{
			return this.ContextualHelpValue;
		}

		// Picks the fixed HTML column classes for any non-default web form generator. For the
		// default generator it computes responsive classes from the parent grid's effective column
		// count and the four breakpoint visibility flags. That branch requires a GridNode
		// ancestor. Each class is prefixed "ThemeClass:" and the result is assigned to
		// ColumnHeaderClass of the control named by the "Variable" token.
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string rowGridSelectorVariableName = (string)GetTokenValue("Variable");
			List<string> htmlClasses;
			if ((this.FormDesignerPart.RootNode as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum))
				htmlClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
			else
				htmlClasses = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().GetEffectiveNumColumns(this), false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			sb.AppendLine(string.Concat(rowGridSelectorVariableName, ".ColumnHeaderClass = ", ArrowUtilities.ToExpression(" + !\" \" + ", htmlClasses.Select(h => string.Concat("ThemeClass:", h)).ToArray())));
		}
		// Uses the same column class selection as AppendColumnHeaderInitialization, then emits
		// either one ColumnClass assignment or a Do Case block with one Case per conditional
		// class.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string rowGridSelectorVariableName = (string)GetTokenValue("Variable");
			List<string> htmlClasses;
			if ((this.FormDesignerPart.RootNode as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum))
				htmlClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
			else
				htmlClasses = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().GetEffectiveNumColumns(this), false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);

			// Without conditional classes, rowClass (when not empty) is simply appended to the
			// column classes.
			if (this.ConditionalCellClasses == null || this.ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				if (!string.IsNullOrEmpty(rowClass))
					htmlClasses.Add(rowClass);
				sb.AppendLine(String.Concat(rowGridSelectorVariableName, ".ColumnClass = ", ArrowUtilities.ToExpression(" + !\" \" + ", htmlClasses.Select(h =>  string.Concat("ThemeClass:", h)).ToArray())));
				return;
			}

			// Built before rowClass is added, so the Case branches carry the base classes without
			// rowClass. For conditional class "Red" a Case line reads <var>.ColumnClass = <base> +
			// !" " + ThemeClass:Red.
			string baseClassesExpression = ArrowUtilities.ToExpression(" + !\" \" + ", htmlClasses.Select(h => string.Concat("ThemeClass:", h)).ToArray());

			sb.AppendLine("Do Case");

			foreach (ConditionalThemeClass conditionalThemeClass in ConditionalCellClasses.ConditionalClasses)
			{
				sb.AppendLine(String.Concat("Case ", conditionalThemeClass.ConditionExpression.Expression));

				sb.AppendLine(String.Concat(rowGridSelectorVariableName, ".ColumnClass = ", baseClassesExpression, " + !\" \" + ThemeClass:", conditionalThemeClass.ThemeClass.Name));
			}

			// The Otherwise branch gets base classes plus rowClass, which matches the no-condition
			// output.
			sb.AppendLine("Otherwise");
			if (!string.IsNullOrEmpty(rowClass))
				htmlClasses.Add(rowClass);
			sb.AppendLine(String.Concat(rowGridSelectorVariableName, ".ColumnClass = ", ArrowUtilities.ToExpression(" + !\" \" + ", htmlClasses.Select(h => string.Concat("ThemeClass:", h)).ToArray())));
			sb.AppendLine("EndCase");
		}

		public bool ShouldBeIncludedInForm()
		{
			return true;
		}
		// Yields an empty string instead of null when no description theme is set.
		public string GetDescriptionTheme()
		{
			string res=string.Empty;
			if(this.DescriptionTheme!=null)
				res=this.DescriptionTheme.ToString();
			return res;
		}
		// Compares themes by their string forms, so a theme equal in text to the default does not
		// force a separate description.
		public bool ForceGenerateSeparateDescription 
		{
			get { return this.DescriptionTheme.ToString() != GetDefaultDescriptionThemeValue().ToString();}
		}

		public bool IsVariableControl
		{
			get { return true; }
		}

		public string GetTableContainerControlName()
		{
			return (string)GetTokenValue("TableContainer");
		}

		public string GetLabelControlName()
		{
			return (string)GetTokenValue("Label");
		}

		public string GetLeftTextControlName()
		{
			return (string)GetTokenValue("LeftText");
		}

		public string GetRightTextControlName()
		{
			return (string)GetTokenValue("RightText");
		}	
		
		// Reduces the left text theme to its base theme name through FormThemeManager.
		// GetRightTextTheme does the same for the right text.
		public string GetLeftTextTheme()
		{
			string leftTextTheme = (FormThemeManager.GetBaseThemeName(this.LeftTextTheme.Name));
			return leftTextTheme;
		}

		public string GetRightTextTheme()
		{
			string rightTextTheme = (FormThemeManager.GetBaseThemeName(this.RightTextTheme.Name));
			return rightTextTheme;
		}

		public string GetContextualHelpImageControlName()
		{
			return (string)GetTokenValue("ContextHelpImage");
		}

		// Each access resolves the SDT reference again, and Item and DataType build on it.
		public Jalnora.Genexus.Common.Objects.SDT SDTObject
		{
			get
			{
				return GetSDTFromReference(SDT);
			}
		}

		public Jalnora.Genexus.Common.Parts.SDT.SDTItem Item
		{
			get
			{
				return SDTObject.GetSDTItemByFieldSpecifier(FieldSpecifier);
			}
		}

		public Jalnora.Genexus.Common.eDBType DataType
		{
			get { return Item.GetEffectiveType(); }
		}

		public ITypedObject TypeInfo
		{
			get
			{
				return Item;
			}
		}

		// Inside a grid this yields "&" + the grid's SDTVariable token + ".CurrentItem." + the
		// item name, for example "&Orders.CurrentItem.Amount". It uses only the item's own name,
		// not the full FieldSpecifier path. Outside any grid the result is empty.
		public string ValueExpression
		{
			get
			{
				SDTItem currentSDTColumnItem = GetSDTFromReference(SDT).GetSDTItemByFieldSpecifier(FieldSpecifier);

				BaseGridNode baseGridNode = GetBaseGridNodeIfInsideGrid();
				if (baseGridNode != null)
				{
					return string.Concat("&", baseGridNode.GetTokenValue("SDTVariable"), ".CurrentItem.", currentSDTColumnItem.Name);
				}
				return string.Empty;
			}
		}

		// This node has no attribute or variable name of its own, no aggregation variable, and the
		// default aggregation setting.
		public string EffectiveVarAttName
		{
			get { return string.Empty; }
		}

		public string AggregationVariableName
		{
			get
			{
				return null;
			}
		}

		public  IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			return default(IncludeAggregation_Enum);
		}

		// The "as" cast gives null rather than throwing if the token value is not a string.
		public string IsVisibleColumnVariableName{ get => GetTokenValue("IsVisibleSDTVariable") as string;}

		public string GridSettingsAttributeContainerControlName
		{
			get { return (string)GetTokenValue("GridSettingsContainer"); }
		}

		public override int GetHelpPageId()
		{
			return -1;
		}

		// Splits the designer settings' comma-separated class list and trims each entry: "Red,
		// Green" gives ["Red", "Green"]. Empty entries such as those in "a,,b" are kept as empty
		// strings.
		public string[] GetAvailableClasses()
		{
			return ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalColumnClasses.Split(',').Select(c => c.Trim()).ToArray();
		}

		// Explicit implementation so IGridItem callers receive the node's InternalName.
		string IGridItem.InternalName
		{
			get { return this.InternalName; }
		}
	}
}
