/*
 * Binds a designer node to one field of a structured data type and declares, through attributes,
 * the controls and variables it generates, each named from a template around its internal name.
 * The node resolves the referenced type from its SDT property and walks the dot-separated
 * FieldSpecifier through that type's structure to find the bound item. It writes generated source
 * lines into a caller's StringBuilder for grid column header and cell classes, choosing HTML or
 * responsive classes by the root form's generator. The remaining members expose control names,
 * themes and type information read from the node's indexer and properties.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Helpers;
using LanviRa;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.WebFormReferences;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.References;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.BusinessFlow;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each ControlDef is the key that later members pass to this[...] to get
	// a control name, for example Variable, Label, TableContainer, LeftText and ContextHelpImage.
	[ControlDef("Label", ControlType_Enum.Direct, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}")]
	[ControlDef("Variable", ControlType_Enum.Direct, ControlVisibilityType_Enum.Visible, "SDTVar_{InternalName}")]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Direct, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}")]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Direct, ControlVisibilityType_Enum.Visible, "RunTimeSelector_TextBlock_{InternalName}")]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Visible, "S_{InternalName}")]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Visible, "SelectionSummary_{InternalName}")]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Visible, "IsVisibleSDTVar_{InternalName}")]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Visible, "GridKey_{InternalName}")]
	[ControlDef("TableContainer", ControlType_Enum.Direct, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}")]
	[ControlDef("LeftText", ControlType_Enum.Direct, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText")]
	[ControlDef("RightText", ControlType_Enum.Direct, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText")]
	[ControlDef("ContextHelpImage", ControlType_Enum.Direct, ControlVisibilityType_Enum.Visible, "{InternalName}_var_ContextHelpImage")]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameDescription = "Name", InternalNameVisible = false, CaptionProperties = "SDT:Field")]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses
	{
			// Builds an access path for FieldSpecifier by walking the structure from its root one
			// part at a time, inserting Item(0). wherever the level being entered is a collection.
			// For example, "A.B" where the root is not a collection and A is a collection level
			// gives "A.Item(0).B". It returns null unless every part is consumed and the path ends
			// on a leaf item, and it throws when a part names no item.
			private string GetFieldSpecifier () {
				var sdt = GetSDTFromReference(this.SDT);

				// Get the structure from the SDT part.
				SDTStructurePart structurePartAtt = sdt.Parts.Get<SDTStructurePart>();
				var fieldSpecifierParsed = FieldSpecifier.Split('.');
				StringBuilder sb = new StringBuilder();
				int lastFieldIndex = 0;

				ISDTStructureItem sdtStructureItem = (ISDTStructureItem)structurePartAtt.Root;
				int i;

				for (i = 0; i < fieldSpecifierParsed.Length; ++i)
				{
					// A path that continues past a leaf stops here, which leaves lastFieldIndex
					// short of the last part so the method returns null.
					if (!(sdtStructureItem is SDTLevel))
					{
						break;
					}

					SDTLevel level = (sdtStructureItem as SDTLevel);

					var field = fieldSpecifierParsed[i];

					if (i > 0) {
						sb.Append(".");
					}

					if (IsCollectionItem(level)) {
						sb.Append("Item(0).").Append(field);
					}

					else {
						sb.Append(field);
					}

					// Items are matched by exact, case-sensitive name, and if several match, the
					// first one is used.
					var items = level.Items.Where(f => f.Name == field);

					if (items.Count() > 0) {
						sdtStructureItem = (ISDTStructureItem)items.ElementAt(0);
					} else {
						throw new WebPanelDesignerException(String.Format(Titles.InvalidSDTReferenceFields, field, sdt.Name));
					}

					lastFieldIndex = i;
				}

				// A path that ends on a level rather than on a field yields null, even though
				// every part was found.
				if (sdtStructureItem is SDTLevel)
				{
					return null;
				}

				if (lastFieldIndex == fieldSpecifierParsed.Length - 1)
				{
					return sb.ToString();
				}

				return null;
			}

			public bool IsSelectedKey() {
				return this.SelectedKey;
			}

			public string GetContextualHelpValue() {
				return this.ContextualHelpValue;
			}

			internal void AppendColumnHeaderInitialization(StringBuilder sb) {
				var VariableControlName = (string)this["Variable"];
				List<string> cssClasses;
				string classes;

				// Only the Web generator uses the responsive classes that honour the per-size Show
				// flags; other generators get the plain HTML column classes.
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Web) {
					cssClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
				} else {
					cssClasses = WebLayoutHelper.GetResponsiveColumnClasses(false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
				}

				// Quotes each class and joins them with the generated-language concatenation + !"
				// " +, so ["a","b"] becomes "a" + !" " + "b".
				classes = string.Join(" + !\" \" + ", from xCssClass in cssClasses select $"\"{xCssClass}\"");

				sb.AppendLine($"{VariableControlName}.ColumnHeaderClass = {classes}");
			}

			// Without conditional classes, this writes a single ColumnClass assignment. Otherwise
			// it writes a Do Case block in which each condition adds its theme class to the base
			// classes, and only the Otherwise branch carries rowClass.
			public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass) {
				var variableControlName = (string)this["Variable"];
				string conditionalClasses;
				List<string> cssClasses;

				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Web) {
					cssClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
				} else {
					cssClasses = WebLayoutHelper.GetResponsiveColumnClasses(false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
				}

				// rowClass is optional; when it is null or empty, only the layout classes are
				// written.
				if (ConditionalCellClasses == null || ConditionalCellClasses.ConditionalClasses.IsEmpty()) {
					if (!string.IsNullOrEmpty(rowClass)) {
						cssClasses.Add(rowClass);
					}

					var classes = string.Join(" + !\" \" + ", from xCssClass in cssClasses select $"\"{xCssClass}\"");

					sb.AppendLine($"{variableControlName}.ColumnClass = {classes}");
					return;
				}

				// These base classes are joined before rowClass is added, which keeps rowClass out
				// of every conditional case.
				conditionalClasses = string.Join(" + !\" \" + ", from xCssClass in cssClasses select $"\"{xCssClass}\"");

				sb.AppendLine($"Do Case");
				foreach (var xConditionalClass in ConditionalCellClasses.ConditionalClasses) {
					sb.AppendLine($"Case {xConditionalClass}");
					sb.AppendLine($"{variableControlName}.ColumnClass = {conditionalClasses} + !\" \" + ThemeClass:{xConditionalClass.GetConditionalClass()}");
				}
				sb.AppendLine($"Otherwise");

				if (!string.IsNullOrEmpty(rowClass)) {
					cssClasses.Add(rowClass);
				}

				conditionalClasses = string.Join(" + !\" \" + ", from xCssClass in cssClasses select $"\"{xCssClass}\"");

				sb.AppendLine($"{variableControlName}.ColumnClass = {conditionalClasses}");
				sb.AppendLine($"EndCase");
			}

			public string GetDescriptionTheme() {
				if (this.DescriptionTheme == null)
					return string.Empty;
				return this.DescriptionTheme.ToString();
			}

			// True when the description theme, compared as text, differs from the default theme
			// value.
			public bool ForceGenerateSeparateDescription { 
				get {
					return this.DescriptionTheme.ToString() != this.GetDefaultDescriptionThemeValue().ToString();
				} 
			}

			public bool IsVariableControl {
				get { return true; }
			}

			public string GetTableContainerControlName() {
				return (string)this["TableContainer"];
			}

			public string GetLabelControlName() {
				return (string)this["Label"];
			}

			public string GetLeftTextControlName() {
				return (string)this["LeftText"];
			}

			public string GetRightTextControlName() {
				return (string)this["RightText"];
			}

			public string GetLeftTextTheme() {
				if (this.LeftTextTheme == null)
					return string.Empty;
				return this.LeftTextTheme.ToString();
			}

			public string GetRightTextTheme() {
				if (this.RightTextTheme == null)
					return string.Empty;
				return this.RightTextTheme.ToString();
			}

			public string GetContextualHelpImageControlName() {
				return (string)this["ContextHelpImage"];
			}

			// The type is looked up from the reference on every read rather than cached, so
			// repeated reads repeat the lookup.
			public SDT SDTObject {
				get { 
					return GetSDTFromReference(this.SDT);
				 }
			}

			public SDTItem Item {
				get {
					return CommonHelpers.GetSDTItem(this.SDTObject, this.FieldSpecifier);
				} 
			}

			public Jalnora.Genexus.Common.eDBType DataType {
				get {
					return this.Item.Type;
				} 
			}

			public ITypedObject TypeInfo {
				get {
					return this.Item; 
				}
			}

			// Inside a grid, this reads the field from the grid's current collection item. For
			// example, grid variable Orders and item Total give "&Orders.CurrentItem.Total".
			// Outside a grid it is empty.
			public string ValueExpression { 
				get {
					SDTItem sdtReference;
					BaseGridNode gridNode;
					sdtReference = CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);

					gridNode = this.GetBaseGridNodeIfInsideGrid();
					if (gridNode != null)
					{
						return $"&{gridNode["SDTVariable"]}.CurrentItem.{sdtReference.Name}";
					}

					return string.Empty;
				} 
			}

			public string EffectiveVarAttName {
				get {
					return string.Empty;
				}
			}

			public override int GetHelpPageId() {
				return -1;
			}

			// Splits the CustomCSS setting on commas without trimming, so "a, b" yields "a" and "
			// b", and the select passes each piece through unchanged.
			public string[] GetAvailableClasses() {
				return (from xClass in this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().CustomCSS.Split(',') select xClass).ToArray<string>();
			}

			#region IGridSDTVariableNode Members

			// Explicit implementation that reads the name from the node's indexer, so it is
			// visible only through the IGridItem interface.
			string IGridItem.InternalName {
				get { return (string)this["InternalName"]; }
			}

			#endregion
	}
}
