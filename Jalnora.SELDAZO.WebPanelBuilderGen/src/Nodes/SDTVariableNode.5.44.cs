/*
 * Turns the node's dotted field path into an accessor expression against a structured data type,
 * and writes generated code lines into a caller's StringBuilder that assign grid column header and
 * cell classes. The class attributes register control and variable ids with name templates.
 * GetControlNameFromId later resolves names by those ids. The remaining members report the node's
 * type, value expression and theme details to grid and form generators. Item and SDTObject are
 * resolved again from SDT and FieldSpecifier on every read; nothing is cached.
 */
using System;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.Services;
using Artech.Architecture.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common.Helpers.GX;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System.Text;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Common.Util;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Emitter;
using Artech.Genexus.Common.Enums;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Utils;
using System.Resources;
using System.Reflection;
using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ids given here ("Label", "Variable", "TableContainer", "LeftText" and others) are the
	// keys later passed to GetControlNameFromId, so renaming one breaks those lookups.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("Label", ControlType_Enum.Div, ControlVisibilityType_Enum.Server, "TextBlock_var_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Server, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Div, ControlVisibilityType_Enum.Server, "SDTVar_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Div, ControlVisibilityType_Enum.Server, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Div, ControlVisibilityType_Enum.Server, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Div, ControlVisibilityType_Enum.Server, "{InternalName}_var_RightText", true)]
	[ControlDef("TableContainer", ControlType_Enum.Div, ControlVisibilityType_Enum.Server, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Div, ControlVisibilityType_Enum.Server, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Div, ControlVisibilityType_Enum.Server, "{InternalName}_var_ContextHelpImage", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Server, "GridKey_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Server, "S_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Server, "IsVisibleSDTVar_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator
		, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem
		, IGetAvailableConditionalColumnClasses
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetFieldSpecifier()
		{
			SDT sdt;
			SDTStructurePart sdtPart;
			string[] fields;
			StringBuilder name;
			int levelCount;
			ISDTStructureItem sdtItem;

			sdt = GetSDTFromReference(SDT);
			sdtPart = sdt.Parts.Get<SDTStructurePart>();
			fields = FieldSpecifier.Split('.');
			name = new StringBuilder();
			levelCount = 0;
			sdtItem = (ISDTStructureItem)sdtPart.Root;
			for (int i = 0; i < fields.Length; i++)
			{
				// The walk stops once a leaf is reached; any leftover segments are caught by the
				// levelCount check below.
				if (!(sdtItem is SDTLevel))
					break;

				string field = fields[i];
				if (i > 0)
					name.Append(".");

				// The collection prefix comes from the level being left, so a collection root
				// turns the first segment into "Item(0).<field>".
				if (((SDTLevel)sdtItem).IsCollection)					
					name.Append("Item(0).").Append(field);					
				else
					name.Append(field);

				// If several children share a name, only the first is used; if none matches, the
				// method throws.
				var subItems = ((SDTLevel)sdtItem).Items.Where(subitem => ((ISDTStructureItem)subitem).ItemName == field);
				if (subItems.Count() > 0)
					sdtItem = ((ISDTStructureItem)subItems.ElementAt(0));
				else
					throw new WebPanelDesignerException(String.Format(MsgGetText("SDTVariable_FailedToLoadChildWarning"), field, sdt.Name));

				// levelCount is set only after a segment has been found. A break at segment i
				// therefore leaves it at i-1.
				levelCount = i;
			}

			if (sdtItem is SDTLevel)
				return null;

			// Example: for "A.B" where A is a leaf, the loop breaks at i=1 with levelCount 0,
			// which is not 1, so the result is null.
			if (levelCount == fields.Length - 1)
				return name.ToString();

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
			string columnClassProp;
			List<string> allClasses;
			string fullClasses;

			columnClassProp = GetControlNameFromId("Variable");
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum))
				allClasses = WebLayoutHelper.GetResponsiveColumnClasses(false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			else
				allClasses = WebLayoutHelper.GetHTMLColumnClasses(false);

			// The separator makes the generated expression join classes with a space literal. For
			// example, ["X","Y"] becomes X + !" " + Y.
			fullClasses = string.Join(" + !\" \" + ", allClasses.Select(i => i).ToArray());
			sb.AppendLine(columnClassProp + ".ColumnHeaderClass = " + fullClasses);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string columnClassProp;
			List<string> conditionalClessses;
			string lastClasses;
			string fullClasses;

			columnClassProp = GetControlNameFromId("Variable");
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == default(WebFormGenerators_Enum))
				conditionalClessses = WebLayoutHelper.GetResponsiveColumnClasses(false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			else
				conditionalClessses = WebLayoutHelper.GetHTMLColumnClasses(false);

			if (this.ConditionalCellClasses != null && !Jalnora.Common.Collections.Enumerable.IsEmpty(this.ConditionalCellClasses.ConditionalClasses))
			{
				// This join runs before rowClass is appended, so the Case lines never include
				// rowClass.
				lastClasses = string.Join(" + !\" \" + ", conditionalClessses.Select(i => i).ToArray());
				sb.AppendLine("Do Case");
				foreach (ConditionalThemeClass conditionalCellClass in this.ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine(@"Case " + conditionalCellClass.Condition);
					sb.AppendLine(columnClassProp
						+ ".ColumnClass = "
						+ lastClasses + " + !\" \" + ThemeClass:" + conditionalCellClass.ThemeClass);
				}
				sb.AppendLine(@"Otherwise");

				if (!string.IsNullOrEmpty(rowClass))
					conditionalClessses.Add(rowClass);

				lastClasses = string.Join(" + !\" \" + ", conditionalClessses.Select(i => i).ToArray());
				sb.AppendLine(columnClassProp + ".ColumnClass = " + lastClasses);
				sb.AppendLine("EndCase");
			}
			else
			{
				if (!string.IsNullOrEmpty(rowClass))
					conditionalClessses.Add(rowClass);

				fullClasses = string.Join(" + !\" \" + ", conditionalClessses.Select(i => i).ToArray());
				sb.AppendLine(columnClassProp + ".ColumnClass = " + fullClasses);
			}
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetDescriptionTheme()
        {
            return DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty;
        }

        // True when the theme's string form equals the default theme's string form. A null theme
        // compares as the empty string.
        public bool ForceGenerateSeparateDescription
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetDescriptionTheme() == GetDefaultDescriptionThemeValue().ToString(); }
        }
        public bool IsVariableControl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return true; }
		}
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
			return this.LeftTextTheme.ToClassNameString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetRightTextTheme()
		{
			return this.RightTextTheme.ToClassNameString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetContextualHelpImageControlName()
		{
			return GetControlNameFromId("ContextHelpImage");
		}

		// Resolved from the SDT reference on every access, so repeated reads repeat the lookup.
		public SDT SDTObject
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetSDTFromReference(SDT); }
		}
		public SDTItem Item
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (SDTItem)CommonHelpers.GetSDTItem(SDTObject, FieldSpecifier); }
		}
		public eDBType DataType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Item.Type; }
		}
		public ITypedObject TypeInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Item; }
		}
		public string ValueExpression
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				SDTItem sdtItem;
				BaseGridNode parentGridNode;

				// The item is resolved even when the node is not inside a grid, so a bad
				// FieldSpecifier can still fail here.
				sdtItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);
				parentGridNode = GetBaseGridNodeIfInsideGrid();

				if (parentGridNode != null)
				{
					return "&" + parentGridNode.GetControlNameFromId("SDTVariable") + ".CurrentItem." + sdtItem.Name;
				}
				return string.Empty;
			}
		}
		public string EffectiveVarAttName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return string.Empty; }
		}
		public string AggregationVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return null; }
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			return default(IncludeAggregation_Enum);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return -1;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[] GetAvailableClasses()
		{
			return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().Classes.Split(',').Select(i => i).ToArray();
		}
		#region IGridItem Members

		// Explicit interface member that forwards to the node's own InternalName, so grid code
		// reads the same name as the control templates.
		string IGridItem.InternalName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return InternalName; }
		}

		#endregion
	}
}
