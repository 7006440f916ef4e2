/*
 * Part of the SDTVariableNode designer node, which binds a web panel control to one field of a
 * structured data type (SDT). GetFieldSpecifier walks the dotted FieldSpecifier through the SDT
 * structure to build an access path, while DataType and ValueExpression resolve the same specifier
 * to an SDTItem. The column-class methods choose a class list from the root web form's generator
 * setting, join it into a concatenation expression and append generated assignment lines to a
 * caller-supplied StringBuilder. Most other members are thin accessors that map control ids to
 * names or themes to strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Parts.UIModel;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Helpers;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Interfaces;
using Artech.Common.Helpers.Structure;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Interfaces;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The node is registered as "SDTVariable", and each ControlDef and VariableDef pairs an id
	// such as "Variable" or "Label" with a name template containing an {InternalName} placeholder.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties ="SDT:Field")]
	[ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NonSerializable, "TextBlock_var_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NonSerializable, "Table_Container_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NonSerializable, "SDTVar_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NonSerializable, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NonSerializable, "{InternalName}_var_LeftText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NonSerializable, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NonSerializable, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.NonSerializable, "{InternalName}_var_ContextHelpImage", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.NonSerializable, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.NonSerializable, "SelectionSummary_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.NonSerializable, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.NonSerializable, "IsVisibleSDTVar_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetFieldSpecifier()
		{
			// Walks FieldSpecifier one segment at a time, descending from level to matching child,
			// and builds an access path in which segments under a collection level get an
			// "Item(0)." prefix. For example, "Customer.Name" where the Customer level descends
			// from a collection level yields "Customer.Item(0).Name". The method returns null when
			// the path ends on a level, or when an item is reached before all segments are used.
			SDT sdtFromReference = GetSDTFromReference(this.SDT);
			SDTStructurePart part = sdtFromReference.KBObjectParts.Get<SDTStructurePart>();
			string[] fieldHierarchy = FieldSpecifier.Split(new char[]
			{
				'.'
			});
			ISDTStructureItem levelSelected = part.SDTStructure;
			StringBuilder subType = new StringBuilder();
			// Index of the last segment that matched an item; it is compared with the segment
			// count after the loop to detect an early break.
			int lastResolvedIndex = 0;
			for (int i = 0; i < fieldHierarchy.Length; i++)
			{
				SDTLevel level = levelSelected as SDTLevel;
				// Reaching a non-level item means there are no children left to search, so the
				// remaining segments go unresolved.
				if (level == null)
					break;

				string fieldName = fieldHierarchy[i];
				if (i > 0)
					subType.Append(".");

				//Verify if current level selected is decended from SDTCollectionLevel
				if (level.IsDescendedFromSDTLevel(SDTLevelEntityType.SDTCollectionLevel))
				{
					subType.Append(String.Format("Item(0).{0}", fieldName));
				}
				else
				{
					subType.Append(fieldName);
				}

				// If several items share the name, the first one in Items order is used.
				var returnItems = level.Items.Where(item => item.Name == fieldName);

				// A segment with no matching item raises PELRETECErrorSDTVarDoesNotExist with the
				// segment and SDT name, rather than returning null.
				if (returnItems.Count() > 0)
				{
					levelSelected = (ISDTStructureItem)returnItems.ElementAt(0);
				}
				else
				{
					throw new WebPanelDesignerException(String.Format(Messages.PELRETECErrorSDTVarDoesNotExist, fieldName, sdtFromReference.Name));
				}

				lastResolvedIndex = i;
			}

			// A path that ends on a group or collection level does not name a single field, so it
			// gives no specifier.
			if (levelSelected is SDTLevel)
				return null;

			// For example, "Name.X" where Name is an item resolves index 0, then breaks at index 1
			// because Name is not a level. Index 0 is not 1, so null is returned.
			if (lastResolvedIndex == fieldHierarchy.Length - 1)
				return subType.ToString();

			return null;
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
			// Writes a single line of the form "<control>.ColumnHeaderClass = a + !" " + b" into
			// sb.
			string varControlName = GetControlNameFromId(this, "Variable");

			WebFormNode webformNode = ((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode;
			List<string> responsiveClasses;
			// Any non-default generator uses the fixed HTML column classes, and only the default
			// generator honours the ShowIn* breakpoint flags.
			if (webformNode.WebFormGenerator != default(WebFormGenerators_Enum))
			{
				responsiveClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
			}
			else
			{
				responsiveClasses = WebLayoutHelper.GetResponsiveColumnClasses(false,
					this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}

			// Each class is joined with a literal space, so ["c1","c2"] becomes c1 + !" " + c2. An
			// empty list leaves the right-hand side empty.
			string argsToAppend = String.Join(" + !\" \" + ", responsiveClasses.Select(s => s).ToArray());

			sb.AppendLine($"{varControlName}.ColumnHeaderClass = {argsToAppend}");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			String varControlName = GetControlNameFromId(this, "Variable");

			WebFormNode webformNode = ((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode;
			List<string> responsiveClasses;
			if (webformNode.WebFormGenerator != default(WebFormGenerators_Enum))
			{
				responsiveClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
			}
			else
			{
				responsiveClasses = WebLayoutHelper.GetResponsiveColumnClasses(false,
					this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}

			// With no conditional classes, a single ColumnClass assignment is emitted, with
			// rowClass appended when it is non-empty.
			if (this.ConditionalCellClasses == null || this.ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				if (!String.IsNullOrEmpty(rowClass))
				{
					responsiveClasses.Add(rowClass);
				}

				String cellClassArgs = String.Join(" + !\" \" + ", responsiveClasses.Select(s => s).ToArray());
				sb.AppendLine($"{varControlName}.ColumnClass = {cellClassArgs}");
			}
			else
			{
				// This string is computed before rowClass is added, so every Case branch omits
				// rowClass, and only the Otherwise branch includes it.
				String cellClassArgs = String.Join(" + !\" \" + ", responsiveClasses.Select(s => s).ToArray());

				sb.AppendLine($"Do Case");
				// Conditions are emitted in list order as Case branches, each adding its theme
				// class after the responsive classes.
				foreach (ConditionalThemeClass conditionaleThemeClass in this.ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine($"Case {conditionaleThemeClass.Condition}");
					sb.AppendLine($"{varControlName}.ColumnClass = {cellClassArgs} + !\" \" + ThemeClass:{conditionaleThemeClass.Theme}");
				}

				sb.AppendLine($"Otherwise");
				if (!String.IsNullOrEmpty(rowClass))
				{
					// This adds to the list returned by the helper, and it is done only after the
					// Case lines have been written.
					responsiveClasses.Add(rowClass);
				}

				cellClassArgs = String.Join(" + !\" \" + ", responsiveClasses.Select(s => s).ToArray());
				sb.AppendLine($"{varControlName}.ColumnClass = {cellClassArgs}");

				sb.AppendLine($"EndCase");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetDescriptionTheme()
		{
			if (DescriptionTheme != null)
			{
				return DescriptionTheme.ToString();
			}
			return string.Empty;
		}

		// True when the theme string differs from the default's string. A null DescriptionTheme
		// compares as the empty string.
		public bool ForceGenerateSeparateDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetDescriptionTheme() != this.GetDefaultDescriptionThemeValue().ToString(); }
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
			return GetControlNameFromId(this, "TableContainer");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLabelControlName()
		{
			return GetControlNameFromId(this, "Label");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLeftTextControlName()
		{
			return GetControlNameFromId(this, "LeftText");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetRightTextControlName()
		{
			return GetControlNameFromId(this, "RightText");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLeftTextTheme()
		{
			if (this.LeftTextTheme != null)
			{
				return this.LeftTextTheme.ToString();
			}
			return string.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetRightTextTheme()
		{
			if (this.RightTextTheme != null)
			{
				return this.RightTextTheme.ToString();
			}
			return string.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetContextualHelpImageControlName()
		{
			return GetControlNameFromId(this, "ContextHelpImage");
		}

		public eDBType DataType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Expects FieldSpecifier to resolve to an SDTItem, since the result is cast
				// directly.
				return ((SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), FieldSpecifier)).Type;
			}
		}

		public string ValueExpression
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), FieldSpecifier);
				// Only grid-hosted nodes have a value expression. For example, a grid variable
				// "Orders" and an item internal name "Total" give "&Orders.CurrentItem.Total".
				BaseGridNode gridNode = GetBaseGridNodeIfInsideGrid();
				if (gridNode != null)
				{
					return String.Format("&{0}.CurrentItem.{1}", gridNode.GetVariableNameFromId("SDTVariable"), sdtItem.InternalName);
				}

				// Outside a grid the item is still resolved, but the result is empty.
				return String.Empty;
			}
		}

		public string EffectiveVarAttName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return string.Empty;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return -1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[] GetAvailableClasses()
		{
			var settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			// Classes is split on commas without trimming, so "a, b" yields "a" and " b".
			return settings.Classes.Split(',').Select(s => s).ToArray();
		}

		string IGridItem.InternalName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.InternalName; }
		}
	}
}
