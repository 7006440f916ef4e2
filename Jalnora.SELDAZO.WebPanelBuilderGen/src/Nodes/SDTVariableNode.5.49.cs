/*
 * Resolves an SDT reference plus a dot-separated field path to a single structure item, exposes
 * that item's type, and writes generator source text into a caller's StringBuilder for grid column
 * header and cell classes. The attributes on the class declare its controls and variables by ID,
 * and the members below look those names up again through GetControlNameFromId with the same ID
 * strings. SDTObject, Item, DataType and TypeInfo form a chain of lookups that is evaluated afresh
 * on each access. Where a generator option matters, the layout classes come from the root
 * WebFormNode of the FormDesignerPart.
 */
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef or VariableDef pairs an ID constant from the region below with a name
	// template; the lookups in this class pass those same IDs, so an ID and its declaration must
	// stay in step.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[VariableDef(SelectionSummaryVariableID, VariableVisibilityType_Enum.Always, "SelectionSummary_{InternalName}", true)]
	[VariableDef(RowSelectionVariableID, VariableVisibilityType_Enum.Always, "S_{InternalName}", true)]
	[ControlDef(LabelID, ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "TextBlock_var_{InternalName}", true)]
	[ControlDef(RunTimeSelectorTextBlockID, ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[VariableDef(IsVisibleSDTVariable, VariableVisibilityType_Enum.Always, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef(TableContainerID, ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "Table_Container_{InternalName}", true)]
	[ControlDef(RightTextID, ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "{InternalName}_var_RightText", true)]
	[ControlDef(ContextHelpImageID, ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef(RequiredTextBlockID, ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef(ControlDefId, ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "SDTVar_{InternalName}", true)]
	[ControlDef(LeftTextID, ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "{InternalName}_var_LeftText", true)]
	[VariableDef(GridKeySDT, VariableVisibilityType_Enum.Always, "GridKey_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, INodeGetDefaultValue, IVariablesGenerator
	{
		#region Constants
		// The literal "Variable" passed to GetControlNameFromId in the class methods equals
		// ControlDefId, so changing this value also means changing those literals.
		public const string LabelID = "Label";
		public const string RunTimeSelectorTextBlockID = "RunTimeSelectorTextBlock";
		public const string ControlDefId = "Variable";
		public const string TableContainerID = "TableContainer";
		public const string SelectionSummaryVariableID = "SelectionSummaryVariable";
		public const string IsVisibleSDTVariable = "IsVisibleSDTVariable";
		public const string RowSelectionVariableID = "RowSelectionVariable";
		public const string GridKeySDT = "GridKeySDT";
		public const string LeftTextID = "LeftText";
		public const string RightTextID = "RightText";
		public const string ContextHelpImageID = "ContextHelpImage";
		private const string RequiredTextBlockID = "RequiredTextBlock";
		#endregion

		#region Properties
		// Resolved through GetSDTFromReference on every access, with no cached result.
		public Jalnora.Genexus.Common.Objects.SDT SDTObject
		{
			get
			{
				return GetSDTFromReference(this.SDT);
			}
		}

		// Each read resolves SDTObject again and searches it by FieldSpecifier, so DataType and
		// TypeInfo repeat that whole lookup too.
		public SDTItem Item
		{
			get
			{
				return CommonHelpers.GetSDTItem(SDTObject, FieldSpecifier);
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

		// Outside a grid the result is empty; inside one, a grid variable named Grid1Sdt and an
		// item named Code yield "&Grid1Sdt.CurrentItem.Code".
		public string ValueExpression
		{
			get
			{
				SDTItem sdtItem = CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), FieldSpecifier);
				BaseGridNode gridNode = GetBaseGridNodeIfInsideGrid();
				if (gridNode == null)
					return string.Empty;

				return "&" + gridNode.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdtItem.Name;
			}
		}

		public string EffectiveVarAttName
		{
			get
			{
				return string.Empty;
			}
		}

		// Compares the string forms of the current and default themes, so two distinct objects
		// with equal text still count as unchanged.
		public bool ForceGenerateSeparateDescription
		{
			get
			{
				if (DescriptionTheme.ToString() != GetDefaultDescriptionThemeValue().ToString())
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		public bool IsVariableControl
		{
			get
			{
				return true;
			}
		}
		#endregion

		#region Methods
		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		public String GetContextualHelpValue()
		{
			return  ContextualHelpValue;
		}

		// Emits one assignment line. With classes ["c1","c2"] the line is
		// "<name>.ColumnHeaderClass = c1 + !" " + c2", where each class is joined by a space
		// literal in the generated code.
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string variableName = (string)this.GetControlNameFromId("Variable");
			List<string> columnClasses;
			string responsiveClassesValue;
			WebFormNode parentWebNode = ((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode;
			// A Blank generator uses responsive classes driven by the four size visibility flags;
			// any other generator uses the plain HTML column classes.
			if (parentWebNode.WebFormGenerator == WebFormGenerators_Enum.Blank)
				columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			else
				columnClasses = WebLayoutHelper.GetHTMLColumnClasses(false);

			responsiveClassesValue = string.Join(" + !\" \" + ", columnClasses.ToArray());

			sb.AppendLine(variableName + ".ColumnHeaderClass = " + responsiveClassesValue);
		}

		// With conditional classes present, emits a Do Case block in which each condition adds its
		// ThemeClass to the base classes, and an Otherwise branch gives the default; with none,
		// emits a single assignment.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string variableName = (string)this.GetControlNameFromId("Variable");
			List<string> cellClasses;
			string htmlClassesValue;
			WebFormNode parentWebNode = ((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode;
			if (parentWebNode.WebFormGenerator == WebFormGenerators_Enum.Blank)
				cellClasses = WebLayoutHelper.GetResponsiveColumnClasses(false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			else
				cellClasses = WebLayoutHelper.GetHTMLColumnClasses(false);

			if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				// Joined before rowClass is added, so the Case branches carry the base classes
				// only and the row class reaches only the Otherwise line.
				htmlClassesValue = string.Join(" + !\" \" + ", cellClasses.ToArray());

				sb.AppendLine("Do Case");

				foreach (ConditionalThemeClass condClass in ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine("Case " + condClass.Condition);
					sb.AppendLine(variableName + ".ColumnClass = " + htmlClassesValue + " + !\" \" + ThemeClass:" + condClass.ThemeClassName);
				}

				sb.AppendLine("Otherwise");

				// An empty or null rowClass is skipped so that no blank element is joined in.
				if (!string.IsNullOrEmpty(rowClass))
					cellClasses.Add(rowClass);

				string defaultClassesValue = string.Join(" + !\" \" + ", cellClasses.ToArray());

				sb.AppendLine(variableName + ".ColumnClass = " + defaultClassesValue);
				sb.AppendLine("EndCase");
			}
			else
			{
				if (!String.IsNullOrEmpty(rowClass))
					cellClasses.Add(rowClass);

				htmlClassesValue = string.Join(" + !\" \" + ", cellClasses.ToArray());
				sb.AppendLine(variableName + ".ColumnClass = " + htmlClassesValue);
			}
		}

		// A null theme maps to an empty string rather than text; the left and right text theme
		// getters follow the same rule.
		public string GetDescriptionTheme()
		{
			if (this.DescriptionTheme == null)
				return string.Empty;
			else
			{
				return this.DescriptionTheme.ToString();
			}
		}

		public string GetTableContainerControlName()
		{
			return (string)this.GetControlNameFromId(TableContainerID);
		}

		public string GetLabelControlName()
		{
			return (string)this.GetControlNameFromId(LabelID);
		}

		public string GetLeftTextControlName()
		{
			return (string)this.GetControlNameFromId(LeftTextID);
		}

		public string GetRightTextControlName()
		{
			return (string)this.GetControlNameFromId(RightTextID);
		}

		public string GetLeftTextTheme()
		{
			if (this.LeftTextTheme == null)
				return string.Empty;
			else
			{
				return this.LeftTextTheme.ToString();
			}
		}

		public string GetRightTextTheme()
		{
			if (this.RightTextTheme == null)
				return string.Empty;
			else
			{
				return this.RightTextTheme.ToString();
			}
		}

		public string GetContextualHelpImageControlName()
		{
			return (string)this.GetControlNameFromId(ContextHelpImageID);
		}
		#endregion

		#region Grid Item implementation
		// The grid sees InternalCaption as this node's internal name.
		string IGridItem.InternalName
		{
			get
			{
				return this.InternalCaption;
			}
		}
		#endregion

		#region Generator
		public override int GetHelpPageId()
		{
			// Has not help.
			return -1;
		}

		// Splits the comma-separated setting and trims each entry, so "a, b ,c" gives
		// ["a","b","c"]; "a,,b" keeps an empty middle entry.
		public string[] GetAvailableClasses()
		{
			return ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().ColumnClassSettings
				.Split(new char[] { ',' }).Select(x => x.Trim()).ToArray();
		}
		#endregion

		#region Private
		// Walks FieldSpecifier token by token down the SDT structure and rebuilds the path,
		// putting "Item(0)." before any member that lives in a collection level. With a
		// non-collection root and "Orders.Id", where Orders is a collection, the result is
		// "Orders.Item(0).Id". Null comes back when the path ends on a level rather than a leaf,
		// or when a leaf is reached before every token has been used.
		private string GetFieldSpecifier()
		{
			var sdt = this.GetSDTFromReference(this.SDT);
			SDTStructurePart structurePart = sdt.Parts.Get<SDTStructurePart>();
			string[] tokens = FieldSpecifier.Split(new char[] { '.' });

			StringBuilder specifier = new StringBuilder();
			int lastIndex = 0;
			ISDTStructureItem item = (ISDTStructureItem)structurePart.Structure;

			// The loop stops as soon as the current item is a leaf, which can leave tokens unused.
			for (int i = 0; i < tokens.Length && item is SDTLevel; i++)
			{
				SDTLevel level = item as SDTLevel;
				string memberName = tokens[i];

				if (i > 0)
					specifier.Append(".");

				if (level.IsCollection)
					specifier.Append("Item(0)." + memberName);
				else
					specifier.Append(memberName);

				// Matching ignores case, and when names repeat the first match is taken.
				var items = level.Items.Where(child => child.Name.Equals(memberName, StringComparison.OrdinalIgnoreCase));

				// A token with no matching child stops generation with an exception that names the
				// member and the SDT.
				if (items.Count() <= 0)
					throw new WebPanelDesignerException(String.Format(AppStrings.SDTStructureItemNotFound, memberName, sdt.Name));

				item = (ISDTStructureItem)items.ElementAt(0);
				// Records how far the walk got, so that the check after the loop can tell a
				// complete path from one that stopped at a leaf too early.
				lastIndex = i;
			}

			// A path that names a level, not a field, has no single value to address.
			if (item is SDTLevel)
				return null;

			if (lastIndex == tokens.Length - 1)
				return specifier.ToString();

			return null;
		}
		#endregion
	}
}
