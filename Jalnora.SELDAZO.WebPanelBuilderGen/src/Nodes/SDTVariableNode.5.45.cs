/*
 * Describes a designer node bound to one field of a structured data type variable and turns it
 * into control names, expressions and generated source lines for a web form. Field paths are
 * resolved by walking the SDT structure part down from its root. SDTObject, Item, DataType and
 * TypeInfo re-resolve the SDT reference on each access. The column class methods pick legacy or
 * responsive classes from the root web form node, then append assignment lines to a
 * caller-supplied StringBuilder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using SELDAZO.Packages.Editors.UI;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef and VariableDef names its object with an {InternalName} pattern. The
	// ControlDef ids in the first argument, such as "Variable" and "Label", are the ids passed to
	// GetControlNameFromId below.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("Label", ControlType_Enum.Visible, ControlVisibilityType_Enum.EditMode, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Visible, ControlVisibilityType_Enum.EditMode, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Visible, ControlVisibilityType_Enum.EditMode, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Visible, ControlVisibilityType_Enum.EditMode, "{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Visible, ControlVisibilityType_Enum.EditMode, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("Variable", ControlType_Enum.Visible, ControlVisibilityType_Enum.EditMode, "SDTVar_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Visible, ControlVisibilityType_Enum.EditMode, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Visible, ControlVisibilityType_Enum.EditMode, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.EditMode, "S_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.EditMode, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.EditMode, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.EditMode, "SelectionSummary_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		/// <summary>
		/// Turns the dot-separated FieldSpecifier into an access path, inserting Item(0). before
		/// any segment that sits inside a collection level. For example, with a plain root holding
		/// collection Lines that holds leaf Amount, "Lines.Amount" becomes "Lines.Item(0).Amount".
		/// Returns null when the path ends on a level or reaches a leaf before its last segment.
		/// Throws when a segment matches no item.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetFieldSpecifier()
		{
			SDT sdtFromReference = GetSDTFromReference(this.SDT);
			SDTStructurePart part = sdtFromReference.Parts.Get<SDTStructurePart>();
			string[] array = this.FieldSpecifier.Split(new char[]
			{
				'.'
			});
			StringBuilder stringBuilder = new StringBuilder();
			int lastIndex = 0;
			ISDTStructureItem iter = part.Root;
			int j = 0;
			// Each pass consumes one segment while the current node is still a level; reaching a
			// leaf early stops the loop so the check after it can reject the path.
			while (j < array.Length)
			{
				SDTLevel sdtlevel = iter as SDTLevel;
				if (sdtlevel == null)
				{
					break;
				}
				string item = array[j];
				if (j > 0)
				{
					stringBuilder.Append(".");
				}
				// The collection flag belongs to the level being searched, so the index prefix
				// goes before the child's name rather than after the collection's own name.
				if (sdtlevel.IsCollection)
				{
					stringBuilder.Append($"Item(0).{item}");
				}
				else
				{
					stringBuilder.Append(item);
				}
				var matches = from c in sdtlevel.Items
				where this.CompareStructureItem(c as ISDTStructureItem, item)
				select c;
				if (matches.Count() <= 0)
				{
					throw new WebPanelDesignerException(string.Format(Resources.FieldDoesntExistInSDT, item, sdtFromReference.Name));
				}
				// When several items match a segment, the first one wins.
				iter = (ISDTStructureItem)matches.ElementAt(0);
				// lastIndex records the last segment that resolved. For "A.B" where A is a leaf,
				// the loop breaks at j = 1 with lastIndex 0, so null is returned.
				lastIndex = j;
				j++;
			}
			if (iter is SDTLevel || lastIndex != array.Length - 1)
			{
				return null;
			}
			return stringBuilder.ToString();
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

		/// <summary>
		/// Emits one assignment of the Variable control's ColumnHeaderClass. Each class is quoted
		/// and joined with a space literal, so ["a","b"] yields 'a' + !" " + 'b'. Legacy forms use
		/// the fixed HTML classes; other forms use responsive classes driven by the four Show*
		/// flags.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string variableName = GetControlNameFromId("Variable");
			List<string> columnClasses;
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Legacy)
			{
				columnClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
			}
			else
			{
				columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			string colClasses = string.Join(" + !\" \" + ", columnClasses.Select(x => $"'{x}'").ToArray());
			sb.AppendSourceCodeLine($"{variableName}.ColumnHeaderClass = {colClasses}");
		}

		/// <summary>
		/// Emits the Variable control's ColumnClass. Without conditional classes this is a single
		/// line, with rowClass appended when non-empty. Otherwise a Do Case block gives each
		/// condition the base classes plus its theme class, and rowClass only reaches the Otherwise
		/// branch.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string variableName = GetControlNameFromId("Variable");
			List<string> columnClasses;
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Legacy)
			{
				columnClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
			}
			else
			{
				columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			string colClasses;
			if (ConditionalCellClasses == null || ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				if (!string.IsNullOrEmpty(rowClass))
				{
					columnClasses.Add(rowClass);
				}
				colClasses = string.Join(" + !\" \" + ", columnClasses.Select(x => $"'{x}'").ToArray());
				sb.AppendSourceCodeLine($"{variableName}.ColumnClass = {colClasses}");
				return;
			}
			// Built before rowClass is added, so the Case branches never carry the row class.
			colClasses = string.Join(" + !\" \" + ", columnClasses.Select(x => $"'{x}'").ToArray());
			sb.AppendSourceCodeLine("Do Case");
			foreach (var conditionalClass in ConditionalCellClasses.ConditionalClasses)
			{
				sb.AppendSourceCodeLine($"Case {conditionalClass.ConditionToUseClass}");
				sb.AppendSourceCodeLine($"{variableName}.ColumnClass = {colClasses} + !\" \" + ThemeClass:{conditionalClass.Class}");
			}
			sb.AppendSourceCodeLine("Otherwise");
			if (!string.IsNullOrEmpty(rowClass))
			{
				// Adding to columnClasses changes the list itself, which is why the Otherwise
				// string is rebuilt after the add.
				columnClasses.Add(rowClass);
			}
			colClasses = string.Join(" + !\" \" + ", columnClasses.Select(x => $"'{x}'").ToArray());
			sb.AppendSourceCodeLine($"{variableName}.ColumnClass = {colClasses}");
			sb.AppendSourceCodeLine("EndCase");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetDescriptionTheme()
		{
			// A missing theme maps to an empty string rather than null, as in the left and right
			// text theme getters below.
			if (DescriptionTheme == null)
			{
				return string.Empty;
			}
			return DescriptionTheme.ToString();
		}

		/// <summary>
		/// True when the description theme's text differs from the text of the default description
		/// theme.
		/// </summary>
		public bool ForceGenerateSeparateDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return DescriptionTheme.ToString() != GetDefaultDescriptionThemeValue().ToString(); }
		}

		/// <summary>
		/// Fixed to true for this node type.
		/// </summary>
		public bool IsVariableControl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Each name getter passes an id declared in a ControlDef attribute on the class.
		/// </summary>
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
			if (LeftTextTheme == null)
			{
				return string.Empty;
			}
			return LeftTextTheme.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetRightTextTheme()
		{
			if (RightTextTheme == null)
			{
				return string.Empty;
			}
			return RightTextTheme.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetContextualHelpImageControlName()
		{
			return GetControlNameFromId("ContextHelpImage");
		}

		/// <summary>
		/// Resolves the SDT reference anew on every read; Item, DataType and TypeInfo build on it,
		/// so each of them repeats the lookup.
		/// </summary>
		public SDT SDTObject
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetSDTFromReference(this.SDT);
			}
		}

		public SDTItem Item
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (SDTItem)CommonHelpers.GetSDTItem(this.SDTObject, this.FieldSpecifier);
			}
		}

		public eDBType DataType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.Item.Type; }
		}

		public ITypedObject TypeInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Item; }
		}

		/// <summary>
		/// Reads the current item of the enclosing grid's SDT variable. For example, grid variable
		/// GridSDT and item Amount give &amp;GridSDT.CurrentItem.Amount. Only the item's own name
		/// is used, not the nested path, and outside a grid the result is empty.
		/// </summary>
		public string ValueExpression
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				SDTItem attribute = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);
				BaseGridNode gridNode = GetBaseGridNodeIfInsideGrid();
				if (gridNode != null)
				{
					return $"&{gridNode.GetVariableNameFromId("SDTVariable")}.CurrentItem.{attribute.Name}";
				}
				return string.Empty;
			}
		}

		public string EffectiveVarAttName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return string.Empty; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return -1;
		}

		/// <summary>
		/// Splits the comma-separated ConditionalClassesToUse setting and quotes each entry, so
		/// "a,b" yields 'a' and 'b'. Entries are not trimmed, so spaces after commas stay inside
		/// the quotes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[] GetAvailableClasses()
		{
			return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ConditionalClassesToUse.Split(new char[]
			{
				','
			}).Select(x => $"'{x}'").ToArray();
		}

		/// <summary>
		/// Explicit interface implementation that exposes the node's own InternalName to grid item
		/// consumers.
		/// </summary>
		string IGridItem.InternalName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.InternalName; }
		}
	}
}
