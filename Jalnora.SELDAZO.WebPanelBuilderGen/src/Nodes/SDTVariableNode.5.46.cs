using System;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Collections.Generic;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Common.Helpers;
using System.Linq;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Theme;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.True, "IsVisibleSDTVar_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("TableContainer", ControlType_Enum.Html, ControlVisibilityType_Enum.True, "Table_Container_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.True, "S_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Html, ControlVisibilityType_Enum.True, "{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Html, ControlVisibilityType_Enum.True, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Html, ControlVisibilityType_Enum.True, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Html, ControlVisibilityType_Enum.True, "{InternalName}_var_LeftText", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.True, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Html, ControlVisibilityType_Enum.True, "SDTVar_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Html, ControlVisibilityType_Enum.True, "TextBlock_var_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.True, "GridKey_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Html, ControlVisibilityType_Enum.True, "RunTimeSelector_TextBlock_{InternalName}", true)]


	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty,
		INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// Turns the dotted FieldSpecifier into an access path on the SDT, walking its structure
		// from the root. Each name that lives in a collection level gets "Item(0)." in front, so
		// "Lines.Amount" under a collection root becomes "Item(0).Lines.Amount" when the root is a
		// collection and Lines is not. Throws when a name is missing from its level and returns
		// null when the path ends on a level instead of a leaf.
		private string GetFieldSpecifier()
		{
			SDT sdt = GetSDTFromReference(SDT);
			SDTStructurePart part = sdt.Parts.Get<SDTStructurePart>();
			string[] nodes = FieldSpecifier.Split('.');
			StringBuilder retValue = new StringBuilder();
			int lastFound = 0;
			ISDTStructureItem sdtItem = part.Root;

			// The loop ends when a leaf is reached, so any extra names after a leaf are never
			// checked and lastFound stays below the last index.
			for (int i = 0; i < nodes.Length && sdtItem is SDTLevel; i++)
			{
				SDTLevel level = sdtItem as SDTLevel;
				string field = nodes[i];

				if (i > 0)
				{
					retValue.Append(".");
				}
				if (level.IsCollection)
					retValue.Append("Item(0)." + field);
				else
					retValue.Append(field);

				// Names are compared case-sensitively, and with duplicate names the first one
				// wins.
				var matches = level.Items.Where(f => f.Name.Equals(field));
				if (matches.Count() <= 0)
					throw new WebPanelDesignerException(string.Format(MessagesGetter.GetMessage(MessagesIDs.SDTItemNotFound), field, sdt.Name));

				sdtItem = (ISDTStructureItem)matches.ElementAt(0);
				lastFound = i;
			}

			// A path that ends on a group or collection is not a field, so there is nothing to
			// bind to.
			if (sdtItem is SDTLevel)
				return null;

			// The path resolves only when every dot-separated name was matched; a path that stops
			// on a level or runs past a leaf gives null.
			if (lastFound == nodes.Length - 1)
				return retValue.ToString();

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

		// Writes the generated line that sets the grid column header class from the width classes.
		// With classes "a" and "b" the line reads Var.ColumnHeaderClass = "a" + !" " + "b", so the
		// runtime value is "a b".
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			var v = (string)GetControlNameFromKey("Variable");
			List<string> widthClasses = null;
			
			// Only the GeneXus style sheet generator honors the per-size visibility flags; other
			// generators get plain HTML column classes.
			if ((((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GeneXusStyleSheet)
				widthClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(withResponsiveStyle: false);
			else
				widthClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);

			string col_class = string.Join(" + !\" \" + ", widthClasses.Select(x => "\"" + x + "\"").ToArray());

			sb.AppendLine(v + ".ColumnHeaderClass = " + col_class);
		}

		// Writes generated code that sets the cell class of the grid column. When conditional
		// classes exist, it emits a Do Case where each case adds its theme class to the width
		// classes, and Otherwise adds rowClass instead. rowClass is never combined with a
		// conditional class.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			var v = (string)GetControlNameFromKey("Variable");

			List<string> widthClasses = null;

			if ((((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GeneXusStyleSheet)
				widthClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(withResponsiveStyle: false);
			else
				widthClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);

			string col_class;

			if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				// The case lines are built before rowClass is added to widthClasses, which is why
				// rowClass shows up only in the Otherwise branch.
				col_class = string.Join(" + !\" \" + ", widthClasses.Select(x => "\"" + x + "\"").ToArray());

				sb.AppendLine(("Do Case"));
				foreach (ConditionalThemeClass cond in ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine("Case " + cond.CaseCondition);

					string classesLine = v + ".ColumnClass = " + col_class + " + !\" \" + ThemeClass:" + cond.Item;
					sb.AppendLine(classesLine);
				}

				// Otherwise
				sb.AppendLine("Otherwise");

				// Empty or null rowClass leaves just the width classes, so no stray separator is
				// emitted.
				if (!string.IsNullOrEmpty(rowClass))
				{
					widthClasses.Add(rowClass);
				}

				col_class = string.Join(" + !\" \" + ", widthClasses.Select(x => "\"" + x + "\"").ToArray());

				string colClassLine = v + ".ColumnClass = " + col_class;
				sb.AppendLine(colClassLine);

				sb.AppendLine("EndCase");
			}
			else // only Otherwise
			{
				if (!string.IsNullOrEmpty(rowClass))
				{
					widthClasses.Add(rowClass);
				}

				col_class = string.Join(" + !\" \" + ", widthClasses.Select(x => "\"" + x + "\"").ToArray());

				string classesLine = v + ".ColumnClass = " + col_class;
				sb.AppendLine(classesLine);
			}

		}

		#region IWebFormGenerator for SDT Variables 

		/// <summary>
		/// Gets the description theme.
		/// </summary>
		/// <returns></returns>
		public string GetDescriptionTheme()
		{
			return DescriptionTheme == null ? String.Empty : DescriptionTheme.ToString();
		}

		/// <summary>
		/// Gets a value indicating whether [force generate separate description].
		/// </summary>
		/// <value>
		///   <c>true</c> if [force generate separate description]; otherwise, <c>false</c>.
		/// </value>
		public bool ForceGenerateSeparateDescription
		{
			get
			{
				// This throws when DescriptionTheme is null, unlike GetDescriptionTheme, which
				// allows for null. Any non-default theme forces a separate description control.
				return DescriptionTheme.ToString().Equals(GetDefaultDescriptionThemeValue().ToString()) == false;
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is a variable control.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is variable control; otherwise, <c>false</c>.
		/// </value>
		public bool IsVariableControl
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Gets the table container control name.
		/// </summary>
		/// <returns></returns>
		public string GetTableContainerControlName()
		{
			return (string)GetControlNameFromKey("TableContainer");
		}

		/// <summary>
		/// Gets the name of the label control.
		/// </summary>
		/// <returns></returns>
		public string GetLabelControlName()
		{
			return (string)GetControlNameFromKey("Label");
		}

		/// <summary>
		/// Gets the left text control name.
		/// </summary>
		/// <returns></returns>
		public string GetLeftTextControlName()
		{
			return (string)GetControlNameFromKey("LeftText");
		}

		/// <summary>
		/// Gets the right text control name.
		/// </summary>
		/// <returns></returns>
		public string GetRightTextControlName()
		{
			return (string)GetControlNameFromKey("RightText");
		}

		/// <summary>
		/// Gets the left text theme.
		/// </summary>
		/// <returns></returns>
		public string GetLeftTextTheme()
		{
			return LeftTextTheme == null ? String.Empty : LeftTextTheme.ToString();
		}

		/// <summary>
		/// Gets the right text theme.
		/// </summary>
		/// <returns></returns>
		public string GetRightTextTheme()
		{
			return RightTextTheme == null ? String.Empty : RightTextTheme.ToString();
		}

		/// <summary>
		/// Gets the name of the contextual help image control.
		/// </summary>
		/// <returns></returns>
		public string GetContextualHelpImageControlName()
		{
			return (string)GetControlNameFromKey("ContextHelpImage");
		}

		#endregion

		#region Properties required for generation

		/// <summary>
		/// Gets the SDT object.
		/// </summary>
		/// <value>
		/// The SDT object.
		/// </value>
		public SDT SDTObject
		{
			get
			{
				return GetSDTFromReference(SDT);
			}
		}

		/// <summary>
		/// Gets the item.
		/// </summary>
		/// <value>
		/// The item.
		/// </value>
		public SDTItem Item
		{
			get
			{
				return (SDTItem)CommonHelpers.GetSDTItem(SDTObject, FieldSpecifier);
			}
		}

		/// <summary>
		/// Gets the type of the data.
		/// </summary>
		/// <value>
		/// The type of the data.
		/// </value>
		public eDBType DataType
		{
			get
			{
				return Item.Type;
			}
		}

		/// <summary>
		/// Gets the type info needed for example in the Type property.
		/// </summary>
		/// <value>
		/// The type info.
		/// </value>
		public ITypedObject TypeInfo
		{
			get
			{
				return Item;
			}
		}

		/// <summary>
		/// Gets the value expression.
		/// </summary>
		/// <value>
		/// The value expression.
		/// </value>
		public string ValueExpression
		{
			// Inside a grid the value is read from the current item of the grid's SDT collection
			// variable, for example "&Grid1Var.CurrentItem.Amount". Outside a grid it is empty.
			// Only the leaf item name is used, not the full field path.
			get
			{
				SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
				BaseGridNode parent = GetBaseGridNodeIfInsideGrid();

				if (parent != null)
					return String.Format("&{0}.CurrentItem.{1}", parent.GetControlNameFromKey("SDTVariable"), sdtItem.Name);
				else
					return String.Empty;
			}
		}

		/// <summary>
		/// Gets the name of the effective var att.
		/// </summary>
		/// <value>
		/// The name of the effective var att.
		/// </value>
		public string EffectiveVarAttName
		{
			get
			{
				return string.Empty;
			}
		}

		public override int GetHelpPageId()
		{
			return -1;
		}

		/// <summary>
		/// returns an array of strings representing the list of conditional classes available
		/// </summary>
		/// <returns></returns>
		public string[] GetAvailableClasses()
		{
			// The setting is a comma-separated list, and each entry is trimmed. An empty setting
			// yields one empty entry, not an empty array.
			return ((WebPanelDesignerSettings)((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).DefaultConditionalClasses.Split(',').Select(x => x.Trim()).ToArray();
		}

		#endregion

		string IGridItem.InternalName => InternalName;
	}
}
