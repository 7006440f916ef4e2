/*
 * Describes one SDT field as a designer node of a web panel and turns it into generated code and
 * control names. The field is found by resolving the SDT reference and walking the dotted
 * FieldSpecifier through its structure levels. GetFieldSpecifier, Item and ValueExpression build
 * their paths from that walk. The two Append methods write assignment lines, or a Do Case block,
 * into a caller's StringBuilder. They use HTML or responsive column classes, depending on the root
 * web form's generator and the parent grid.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Types;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CPS.WorkWith;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.DisplaySettings;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.WorkWith;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Base;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The control-name getters below pass the first argument of these ControlDef entries to
	// GetControlNameFromType.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("TableContainer", ControlType_Enum.ASPxHtmlText, ControlVisibilityType_Enum.ActionVisibility, "Table_Container_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.ASPxHtmlText, ControlVisibilityType_Enum.ActionVisibility, "{InternalName}_var_LeftText", true)]
	[ControlDef("Variable", ControlType_Enum.ASPxHtmlText, ControlVisibilityType_Enum.ActionVisibility, "SDTVar_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.ASPxHtmlText, ControlVisibilityType_Enum.ActionVisibility, "{InternalName}_var_RightText", true)]
	[ControlDef("Label", ControlType_Enum.ASPxHtmlText, ControlVisibilityType_Enum.ActionVisibility, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.ASPxHtmlText, ControlVisibilityType_Enum.ActionVisibility, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.ASPxHtmlText, ControlVisibilityType_Enum.ActionVisibility, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.ASPxHtmlText, ControlVisibilityType_Enum.ActionVisibility, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.ASPxHtmlText, ControlVisibilityType_Enum.ActionVisibility, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ActionVisibility, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ActionVisibility, "S_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.ActionVisibility, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.ActionVisibility, "IsVisibleSDTVar_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses
	{
		// Builds an access path for the field, adding Item(0) wherever a collection level is
		// crossed. For example, a non-collection root and an "Addresses" collection level turn
		// "Addresses.Street" into "Addresses.Item(0).Street". It returns null when the path ends
		// on a level, or when it reaches an item before all parts are used. It throws when a part
		// matches no child.
		private string GetFieldSpecifier()
		{
			SDT sDT = GetSDTFromReference(SDT);
			SDTStructurePart sDTStructurePart = sDT.Parts.Get<SDTStructurePart>();
			string[] array = FieldSpecifier.Split('.');
			StringBuilder stringBuilder = new StringBuilder();
			int result = 0;
			ISDTStructureItem iSDTStructureItem = (ISDTStructureItem)sDTStructurePart.Root;
			for (int num = 0; num < array.Length; num++)
			{
				SDTLevel level = iSDTStructureItem as SDTLevel;
				// Reaching a plain item stops the walk; any parts left over make the method return
				// null below.
				if (level == null)
				{
					break;
				}
				string part = array[num];
				if (num > 0)
				{
					stringBuilder.Append(".");
				}
				if (level.IsCollection)
				{
					stringBuilder.Append(string.Concat("Item(0).", part));
				}
				else
				{
					stringBuilder.Append(part);
				}
				// A child matches when it is a level whose name equals the part ignoring case,
				// when its GetName equals the part exactly, or when it is an SDTItem whose Name
				// equals the part ignoring case.
				IEnumerable<IStructureItem> items = level.Items.Where(delegate(IStructureItem i)
				{
					SDTLevel sDTLevel = i as SDTLevel;
					if ((sDTLevel == null || !string.Equals(sDTLevel.GetName(), part, StringComparison.OrdinalIgnoreCase)) && i.GetName() != part)
					{
						SDTItem sDTItem2;
						return ((object)(sDTItem2 = (i as SDTItem)) != null && string.Equals(sDTItem2.Name, part, StringComparison.OrdinalIgnoreCase));
					}
					return true;
				});
				if (items.Count() <= 0)
				{
					throw new WebPanelDesignerException(string.Format(Messages.ReferenceObjectNameNotFound, part, sDT.Name));
				}
				// The first match wins if several children share the name; result records the
				// index of the last part that was resolved.
				iSDTStructureItem = (ISDTStructureItem)items.ElementAt(0);
				result = num;
			}
			if (iSDTStructureItem is SDTLevel)
			{
				return null;
			}
			// This holds only when every part was resolved, so a walk that stopped early returns
			// null.
			if (result == array.Length - 1)
			{
				return stringBuilder.ToString();
			}
			return null;
		}

		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		public string GetContextualHelpValue()
		{
			return ContextualHelpValue;
		}

		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string variableControl = GetControlNameFromType("Variable");
			List<string> list;
			// A non-default generator uses plain HTML column classes; the default one builds
			// responsive classes from the parent grid and the four ShowIn size flags.
			if ((((FormDesignerPart)base.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum))
			{
				list = WebLayoutHelper.GetHTMLColumnClasses(false);
			}
			else
			{
				list = WebLayoutHelper.GetResponsiveColumnClasses(base.GetParent<GridNode>(), this, false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}
			// Each class is quoted and joined with a space literal, so ["a","b"] becomes "a" + !"
			// " + "b" in the generated line.
			string text = string.Join(" + !\" \" + ", list.Select((string cssClass) => "\"" + cssClass + "\"").ToArray());
			sb.AppendLine(variableControl + ".ColumnHeaderClass = " + text);
		}

		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string text = GetControlNameFromType("Variable");
			List<string> list;
			string text2;
			if ((((FormDesignerPart)base.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != default(WebFormGenerators_Enum))
			{
				list = WebLayoutHelper.GetHTMLColumnClasses(false);
			}
			else
			{
				list = WebLayoutHelper.GetResponsiveColumnClasses(base.GetParent<GridNode>(), this, false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}
			// With conditional classes present, each Case appends its theme class to the base
			// classes. Only the Otherwise branch adds rowClass.
			if (ConditionalCellClasses != null && !Jalnora.Common.Collections.Enumerable.IsEmpty(ConditionalCellClasses.ConditionalClasses))
			{
				text2 = string.Join(" + !\" \" + ", list.Select((string cssClass) => "\"" + cssClass + "\"").ToArray());
				sb.AppendLine("Do Case");
				foreach (ConditionalThemeClass conditionalClass in ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine("Case " + conditionalClass.Condition);
					sb.AppendLine(text + ".ColumnClass = " + text2 + " + !\" \" + ThemeClass:" + conditionalClass.ThemeClass);
				}
				sb.AppendLine("Otherwise");
				if (!string.IsNullOrEmpty(rowClass))
				{
					list.Add(rowClass);
				}
				text2 = string.Join(" + !\" \" + ", list.Select((string cssClass) => "\"" + cssClass + "\"").ToArray());
				sb.AppendLine(text + ".ColumnClass = " + text2);
				sb.AppendLine("EndCase");
				return;
			}
			// Without conditional classes, one unconditional assignment is emitted, with rowClass
			// appended when it is not empty.
			if (!string.IsNullOrEmpty(rowClass))
			{
				list.Add(rowClass);
			}
			text2 = string.Join(" + !\" \" + ", list.Select((string cssClass) => "\"" + cssClass + "\"").ToArray());
			sb.AppendLine(text + ".ColumnClass = " + text2);
		}

		public bool ShouldBeIncludedInForm()
		{
			return true;
		}

		// A null DescriptionTheme yields an empty string instead of throwing.
		public string GetDescriptionTheme()
		{
			object obj;
			object descriptionTheme = DescriptionTheme;
			if (descriptionTheme == null)
			{
				obj = string.Empty;
			}
			else
			{
				string text = descriptionTheme.ToString();
				obj = text;
			}
			return (string)obj;
		}

		// True when the description theme's text differs from the default theme's text.
		public bool ForceGenerateSeparateDescription
		{
			get
			{
				return DescriptionTheme.ToString() != GetDefaultDescriptionThemeValue().ToString();
			}
		}

		public bool IsVariableControl
		{
			get
			{
				return true;
			}
		}

		public string GetTableContainerControlName()
		{
			return GetControlNameFromType("TableContainer");
		}

		public string GetLabelControlName()
		{
			return GetControlNameFromType("Label");
		}

		public string GetLeftTextControlName()
		{
			return GetControlNameFromType("LeftText");
		}

		public string GetRightTextControlName()
		{
			return GetControlNameFromType("RightText");
		}

		// string.Format with no arguments only processes brace escapes, so the theme text must not
		// contain single braces.
		public string GetLeftTextTheme()
		{
			return string.Format(LeftTextTheme);
		}

		public string GetRightTextTheme()
		{
			return string.Format(RightTextTheme);
		}

		public string GetContextualHelpImageControlName()
		{
			return GetControlNameFromType("ContextHelpImage");
		}

		// The SDT is resolved again from the reference on every access; nothing is cached.
		public SDT SDTObject
		{
			get
			{
				return GetSDTFromReference(SDT);
			}
		}

		// Looked up from the SDT by FieldSpecifier; whatever is returned must be an SDTItem or the
		// cast throws. DataType and TypeInfo both go through this lookup.
		public SDTItem Item
		{
			get
			{
				return (SDTItem)CommonHelpers.GetSDTItem(SDTObject, FieldSpecifier);
			}
		}

		public eDBType DataType
		{
			get
			{
				return Item.Type;
			}
		}

		public ITypedObject TypeInfo
		{
			get
			{
				return Item;
			}
		}

		// Inside a grid this yields the grid's SDT variable with CurrentItem and the item's own
		// name, e.g. "&GridVar.CurrentItem.Name". Only the item name is used, not the full
		// FieldSpecifier path. Outside a grid it is empty.
		public string ValueExpression
		{
			get
			{
				SDTItem sDTItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
				BaseGridNode baseGridNode = GetBaseGridNodeIfInsideGrid();
				if (baseGridNode != null)
				{
					return "&" + baseGridNode.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sDTItem.Name;
				}
				return string.Empty;
			}
		}

		public string EffectiveVarAttName
		{
			get
			{
				return string.Empty;
			}
		}

		public string AggregationVariableName
		{
			get
			{
				return null;
			}
		}

		// This node never takes part in aggregation, matching the null AggregationVariableName
		// above.
		public IncludeAggregation_Enum GetEffectiveIncludeAggregation() => IncludeAggregation_Enum.Never;

		public override int GetHelpPageId()
		{
			return -1;
		}

		// Splits the designer settings' comma-separated CSSClasses and trims each entry. An entry
		// that trims to empty keeps its original text, so "a, b,  " gives "a", "b" and "  ".
		public string[] GetAvailableClasses()
		{
			return ((WebPanelDesignerSettings)((FormDesignerPart)base.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).CSSClasses.Split(',').Select(delegate(string value)
			{
				string s;
				return (!string.IsNullOrEmpty(s = value.Trim())) ? s : value;
			}).ToArray();
		}

		// Explicit IGridItem implementation that forwards to the node's own InternalName.
		string IGridItem.InternalName => InternalName;
	}
}
