/*
 * Represents a variable bound to one field of an SDT and turns it into web form markup, abstract
 * web form markup and the form variables it needs. The SDT field is found through
 * GetSDTFromReference and GetLevelItem on FieldSpecifier, and that item drives both the default
 * theme choice and the variable definitions. Both markup entry points branch on whether the parent
 * is a GridColumnsNode. Each branch first fills a property dictionary with the shared grid or
 * attributes-section helper, then adds keys specific to plain or abstract output. GetVariables is
 * a lazy iterator, so its lookups and exceptions happen only while the caller enumerates it.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CrossDataTypes;
using Artech.Genexus.Common.CrossDataTypes.Companions;
using Artech.Genexus.Common.CrossPlatform;
using Artech.Genexus.Common.CrossPlatform.UI;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.Outputs;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.CodeMember;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Interactive;
using LanviRa.ExceptionHandling;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Controls;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.ConditionalColumns;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.AbstractForm;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

// ReSharper disable UseStringInterpolation
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The VariableDef and ControlDef entries declare named variables and controls whose global
	// names are built from {InternalName}. GetVariables looks up definitions by the names
	// "SelectionSummaryVariable", "GridKeySDT" and "IsVisibleSDTVariable", and skips any
	// definition whose skipAssignment is true.
	[NodeDefinitionAttribute("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field"), VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ASSIGNONLY, globalName: "SelectionSummary_{InternalName}", skipAssignment: true), VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ASSIGNONLY, globalName: "S_{InternalName}", skipAssignment: true), ControlDef("TableContainer", ControlType_Enum.HTML, ControlVisibilityType_Enum.ASSIGNONLY, globalName: "Table_Container_{InternalName}", skipAssignment: true), ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.HTML, ControlVisibilityType_Enum.ASSIGNONLY, globalName: "RunTimeSelector_TextBlock_{InternalName}", skipAssignment: true), ControlDef("Label", ControlType_Enum.HTML, ControlVisibilityType_Enum.ASSIGNONLY, globalName: "TextBlock_var_{InternalName}", skipAssignment: true), ControlDef("LeftText", ControlType_Enum.HTML, ControlVisibilityType_Enum.ASSIGNONLY, globalName: "{InternalName}_var_LeftText", skipAssignment: true), ControlDef("RightText", ControlType_Enum.HTML, ControlVisibilityType_Enum.ASSIGNONLY, globalName: "{InternalName}_var_RightText", skipAssignment: true), ControlDef("ContextHelpImage", ControlType_Enum.HTML, ControlVisibilityType_Enum.ASSIGNONLY, globalName: "{InternalName}_var_ContextHelpImage", skipAssignment: true), ControlDef("RequiredTextBlock", ControlType_Enum.HTML, ControlVisibilityType_Enum.ASSIGNONLY, globalName: "TextBlock_var_Required_{InternalName}", skipAssignment: true), VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.ASSIGNONLY, globalName: "IsVisibleSDTVar_{InternalName}", skipAssignment: true), VariableDef("GridKeySDT", VariableVisibilityType_Enum.ASSIGNONLY, globalName: "GridKey_{InternalName}", skipAssignment: true), ControlDef("Variable", ControlType_Enum.HTML, ControlVisibilityType_Enum.ASSIGNONLY, globalName: "SDTVar_{InternalName}", skipAssignment: true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses

	{
		// Returns a ClassType for date, date-time, checkbox and radio cases, but the plain
		// defaultTheme string otherwise, so the result is typed object. The SDT item type is
		// checked first, so a DATE field shown as a checkbox still gets dateTheme. When the SDT or
		// item cannot be resolved, item is null, no case matches, and the control-type check
		// decides.
		internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
		{
			SDTItem item = GetSDTFromReference(SDT)?.GetLevelItem(FieldSpecifier);

			switch (item?.BasicType)
			{
				case eDBType.DATE:
				{
					return new ClassType(model, dateTheme);
				}

				case eDBType.DATE_TIME:
				{
					return new ClassType(model, dateTimeTheme);
				}
			}

			if (IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.CheckBox) || IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.RadioButton))
			{
				return new ClassType(model, checkBoxTheme);
			}

			return defaultTheme;
		}

		// The checks run in order, so a SeparateLayouts web form always yields "Label", even
		// inside filters. The "_Block" suffix is added when DescriptionLayout equals "Top"
		// ignoring case; for example, "top" inside a FiltersNode gives
		// "TextBlock_FilterDesc_Block".
		private ClassType GetDefaultDescriptionThemeValue()
		{
			if ((GetParent(typeof(WebFormNode)) as WebFormNode)?.WebFormGeneratorType == WebFormGenerators_Enum.SeparateLayouts)
			{
				return new ClassType(Model: (KBModel)GetRoot(), ClassName: "Label");
			}
			else if (IsInsideParentType<FiltersNode>())
			{
				return new ClassType(Model: (KBModel)GetRoot(), ClassName: string.Format("TextBlock_FilterDesc{0}", DescriptionLayout.EqualsIgnoreCase("Top") ? "_Block" : ""));
			}

			var attNote = GetParent<AttributesNode>();
			// A box title class is used only when the attributes node found by GetParent sits
			// directly under a grid or a multiple-selection node; every other case gets the
			// transaction attribute description class.
			if (attNote != null && (attNote.GetParent() is BaseGridNode || attNote.GetParent() is MultipleSelectionNode))
			{
				return new ClassType(Model: (KBModel)GetRoot(), ClassName: string.Format("TextBlock_BoxTitle{0}", DescriptionLayout.EqualsIgnoreCase("Top") ? "_Block" : ""));
			}
			else
			{
				return new ClassType(Model: (KBModel)GetRoot(), ClassName: string.Format("TextBlock_TrnAttDesc{0}", DescriptionLayout.EqualsIgnoreCase("Top") ? "_Block" : ""));
			}
		}

		public string GenerateWebDescription
		{
			get
			{
				// The span placeholders {3} to {5} are appended to the format string only for an
				// editable, required variable; otherwise string.Format ignores the extra
				// arguments. For example, Uid "X1", Description "Name", RequiredSymbol "*", no
				// themes, required and editable gives a div with class TextBlock_var_X1 and text
				// Name, followed by a span with class TextBlock_var_Required_X1 containing "*".
				return string.Format("<div class=\"{0}\" {1}>{2}</div>" + (!Readonly && Required ? "<span class=\"{3}\" {4}>{5}</span>" : ""),
					"TextBlock_var_" + Uid,
					string.IsNullOrEmpty(DescriptionTheme?.ToString()) ? string.Empty : "data-class=\"" + DescriptionTheme + "\"",
					Description,
					"TextBlock_var_Required_" + Uid,
					string.IsNullOrEmpty(RequiredSymbolTheme?.ToString()) ? string.Empty : "data-class=\"" + RequiredSymbolTheme + "\"",
					RequiredSymbol);
			}
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> properties;
			string themeStr;

			// In a grid column the description becomes the column title, with " *" appended only
			// when the variable is required and not read-only.
			if (GetParent() is GridColumnsNode)
			{
				GetPropertiesForGridVariable(out properties, out themeStr);

				AppendWebFormSpecificProperties(properties);
				return Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableSDT(), themeStr, string.Format("{0}{1}", Description, !Readonly && Required ? " *" : ""), Visible, null, properties);
			}

			StringBuilder div = new StringBuilder();

			GetPropertiesForAttributesSectionVariable(out properties, out themeStr);

			AppendWebFormSpecificProperties(properties);

			// Output order is left text div, then the variable, then right text div; each text div
			// is emitted only when its text is non-empty.
			if (!string.IsNullOrEmpty(LeftText))
				div.Append(string.Format("<div class=\"{0}\" {1}>{2}</div>", Uid + "_var_LeftText", string.IsNullOrEmpty(LeftTextTheme?.ToString()) ? string.Empty : "data-class=\"" + LeftTextTheme + "\"", LeftText));

			div.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableSDT(), themeStr, null, properties));

			if (!string.IsNullOrEmpty(RightText))
				div.Append(string.Format("<div class=\"{0}\" {1}>{2}</div>", Uid + "_var_RightText", string.IsNullOrEmpty(RightTextTheme?.ToString()) ? string.Empty : "data-class=\"" + RightTextTheme + "\"", RightText));

			return div.ToString();
		}

		// InviteMessage and MaxNumbersOfLines apply only to editable variables and are set through
		// the indexer, so they overwrite existing keys. The "title" key is added with Add, which
		// throws if the dictionary already holds "title".
		private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
		{
			if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
			{
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
			}

			if (!Readonly && MaxNumbersOfLines > 0)
			{
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;
			}

			if (!string.IsNullOrEmpty(Tooltip))
			{
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}
		}

		// Uses the attributes-section key names (ReadOnly, AutoResize, GxWidth, GxHeight,
		// GxFormat). Width and Height are added only when AutoResize is off and the value is
		// non-empty. Control info properties are merged last, after the node's own keys. themeStr
		// is empty when Theme is null.
		private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();

			properties.Add("ReadOnly", Readonly);
			properties.Add("AutoResize", AutoResize);
			properties.Add("FieldSpecifier", FieldSpecifier);
			properties.Add("ControlName", GetProperty("Variable"));

			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
					properties.Add("GxWidth", Width);

				if (!string.IsNullOrEmpty(Height))
					properties.Add("GxHeight", Height);
			}

			// The stored Format string is converted to a Format_Enum value before it is added.
			properties.Add("GxFormat", UIUtils.EnumParse(typeof(Format_Enum), Format));

			ControlInfoNode controlInfoNode = GetChild("ControlInfo") as ControlInfoNode;
			if (controlInfoNode != null)
				controlInfoNode.GetControlInfoProperties(properties);

			themeStr = Theme?.ToString() ?? string.Empty;
		}

		// Differs from the attributes-section version: the keys are column-prefixed, except
		// "Height", FieldSpecifier comes from GetFieldSpecifier(), and ReturnOnClick is included.
		private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();

			properties.Add("ColReadOnly", Readonly);
			properties.Add("ColAutoResize", AutoResize);
			properties.Add("FieldSpecifier", GetFieldSpecifier());
			properties.Add("ControlName", GetProperty("Variable"));

			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
					properties.Add("ColWidth", Width);

				if (!string.IsNullOrEmpty(Height))
					properties.Add("Height", Height);
			}

			themeStr = Theme?.ToString() ?? string.Empty;
			properties.Add("ReturnOnClick", ReturnOnClick);

			ControlInfoNode controlInfoNode = GetChild("ControlInfo") as ControlInfoNode;
			if (controlInfoNode != null)
				controlInfoNode.GetControlInfoProperties(properties);
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (GetParent() is GridColumnsNode)
				return GetAbstractWebFormForGrid();

			return GetAbstractWebFormForAttributesSection();
		}

		// The " Attribute_Required" class is appended whenever Required is set, even for read-only
		// variables, unlike the " *" title marker. For example, Theme "Attribute" gives "Attribute
		// Attribute_Required", and a null Theme gives " Attribute_Required" with a leading space.
		private string GetAbstractWebFormForAttributesSection()
		{
			Dictionary<string, object> properties;
			string themeStr;

			GetPropertiesForAttributesSectionVariable(out properties, out themeStr);

			AppendAbstractSpecificProperties(properties);

			if (Required)
				themeStr += " Attribute_Required";

			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(GetVariableSDT(), themeStr, Description, null, properties);
		}

		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
		{
			// Here the invite message goes under "inviteMessage" without quote parsing, while the
			// plain web form uses "invitemsg" with parsed quotes.
			if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
			{
				properties["inviteMessage"] = InviteMessage;
			}

			if (!Readonly && MaxNumbersOfLines > 0)
			{
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;
			}

			// The built-in label is suppressed when there is no description, or when WebFormHelper
			// decides the description is generated separately.
			if (string.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
			{
				properties["labelPosition"] = "None";
			}

			if (!string.IsNullOrEmpty(Tooltip))
			{
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}
			if (!string.IsNullOrEmpty(AlternateText))
			{
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
			}
		}

		private string GetAbstractWebFormForGrid()
		{
			Dictionary<string, object> properties;
			string themeStr;

			GetPropertiesForGridVariable(out properties, out themeStr);

			// ColumnClass always begins with a space, followed by the responsive classes for the
			// four size flags joined by spaces. ColVisible carries Visible here instead of a
			// visibility argument.
			properties["ColumnClass"] = " " + WebLayoutHelper.GetResponsiveColumnClasses(false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).StringJoin(" ");
			properties["ColVisible"] = Visible;

			if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
			{
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
			}

			if (!string.IsNullOrEmpty(Tooltip))
			{
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}
			if (!string.IsNullOrEmpty(AlternateText))
			{
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
			}

			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), themeStr, string.Format("{0}{1}", Description, !Readonly && Required ? " *" : ""), null, properties);
		}

		// Resolves the SDT item from this node's own SDT and FieldSpecifier. The item passed on is
		// null when either lookup fails.
		public void DefineVariableBasedOnSDTITem(Variable var)
		{
			var correspondingSDTITem = GetSDTFromReference(SDT)?.GetLevelItem(FieldSpecifier);

			DefineVariableBasedOnSDTITem(var, correspondingSDTITem);
		}

		// Yields in a fixed order: selection-summary variables, grid-key collections, the base
		// variables, then the is-visible flag. ResetActive is called on the variables part before
		// each definition is processed.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			// SelectionSummary variable
			foreach (var items in VariableDefManager.GetVariableDefinitions(GetType(), "SelectionSummaryVariable"))
			{
				if (items.skipAssignment)
					continue;

				varParts.ResetActive();

				var requirements = VariableDefManager.GetVariableRequirements(this, "SelectionSummaryVariable");

				// A definition that is not skipped must have at least one requirement, and each
				// requirement must list node types; otherwise a WebPanelDesignerException is
				// thrown.
				if (requirements == null || requirements.Count() == 0)
					throw new WebPanelDesignerException(TranslationsResources.ErrorRequirementsAreNull, GetType());

				foreach (var req in requirements)
				{
					if (req.Item2 == null)
						throw new WebPanelDesignerException(TranslationsResources.ErrorNodeTypesIsNull, GetType());

					// Select keeps the element count, so Count() is zero only when Item2 is empty.
					// Because Select is lazy, Count() and the following foreach each run
					// GetNodesByTypeRecursive for every listed type.
					var nodes = req.Item2.Select(t => GetKb().DesignModel.Nodes.GetNodesByTypeRecursive(t.GUID));

					if (nodes.Count() == 0)
						throw new WebPanelDesignerException(TranslationsResources.ErrorRequirementNodeIsNull, GetType());

					foreach (var node in nodes)
					{
						// Only the node with this node's Uid is used. The explicit cast throws
						// InvalidCastException if that node is not an SDTVariableNode.
						var selectionSummaryVariable = (SDTVariableNode)node.FirstOrDefault(x => ((BaseDesignerNode)x).Uid == Uid);

						if (selectionSummaryVariable == null)
							continue;

						var varSDT = new SDTVariable(selectionSummaryVariable.GetGlobalVarNameForSDT(), items);
						// The item is resolved from the matched node's SDT and field, and a node
						// whose item cannot be resolved yields nothing.
						var correspondingSDTITem = GetSDTFromReference(selectionSummaryVariable.SDT)?.GetLevelItem(selectionSummaryVariable.FieldSpecifier);

						if (correspondingSDTITem != null)
						{
							DefineVariableBasedOnSDTITem(varSDT, correspondingSDTITem);

							yield return varSDT;
						}
					}
				}
			}

			// GridKeysSDT variable
			foreach (var items in VariableDefManager.GetVariableDefinitions(GetType(), "GridKeySDT"))
			{
				if (items.skipAssignment)
					continue;

				varParts.ResetActive();

				var requirements = VariableDefManager.GetVariableRequirements(this, "GridKeySDT");

				if (requirements == null || requirements.Count() == 0)
					throw new WebPanelDesignerException(TranslationsResources.ErrorRequirementsAreNull, GetType());

				foreach (var req in requirements)
				{
					if (req.Item2 == null)
						throw new WebPanelDesignerException(TranslationsResources.ErrorNodeTypesIsNull, GetType());

					var nodes = req.Item2.Select(t => GetKb().DesignModel.Nodes.GetNodesByTypeRecursive(t.GUID));

					if (nodes.Count() == 0)
						throw new WebPanelDesignerException(TranslationsResources.ErrorRequirementNodeIsNull, GetType());

					foreach (var node in nodes)
					{
						foreach (var item in node)
						{
							// Every IGridSDTVariableNode among the required node types produces a
							// variable, not just this node, and each one is marked as a
							// collection.
							if (item is IGridSDTVariableNode)
							{
								var gridKeySDT = (IGridSDTVariableNode)item;

								var varSDT = new SDTVariable(((BaseDesignerNode)gridKeySDT).GetGlobalVarNameForSDT(), items);
								// The grid node supplies only the object reference; this node
								// resolves it against its own knowledge base.
								var correspondingSDTITem = GetSDTFromReference(gridKeySDT.GetSDTFromReference())?.GetLevelItem(gridKeySDT.FieldSpecifier);

								if (correspondingSDTITem != null)
								{
									DefineVariableBasedOnSDTITem(varSDT, correspondingSDTITem);
									varSDT.IsCollection = true;

									yield return varSDT;
								}
							}
						}
					}
				}
			}

			// SDT variable
			foreach (SDTVariable varSDT in base.GetVariables(varParts))
			{
				if (varSDT.IsCollection)
				{
					varSDT.IsCollection = !IsInGrid;
					if (!Required && varSDT.BasicType == eDBType.DATE)
					{
						varSDT.Nullable = true;
					}
				}
				yield return varSDT;
			}

			// IsVisibleSDT variable
			foreach (var items in VariableDefManager.GetVariableDefinitions(GetType(), "IsVisibleSDTVariable"))
			{
				// The flag variable exists only when some enclosing GridNode hides its options
				// edition panel.
				if (items.skipAssignment || !NeedsIsVisibleVariable())
					continue;

				varParts.ResetActive();

				var varSDT = new SDTVariable(GetGlobalVarNameForSDT(), items);
				var correspondingSDTITem = GetSDTFromReference(SDT)?.GetLevelItem(FieldSpecifier);

				if (correspondingSDTITem != null)
				{
					varSDT.FillWithSDTItemProperties(correspondingSDTITem);
					varSDT.Type = Property.GetTypeByName("Edm.Boolean");
					// The initial value is Item2 of the companion's default value for a "CheckBox"
					// of boolean type. If the SDT item is unresolved, the variable is still
					// yielded, but without the boolean type or inits.
					varSDT.Inits = CrossCompanionManager.GetCompanion(this).GetDefaultValue(Uid, "CheckBox", CrossTypeManager.GetRoot(varSDT.Type.Model), varSDT.Type, true).Item2;
					varSDT.BasicType = eDBType.BOOLEAN;
				}

				yield return varSDT;
			}
		}

		// Walks up through every enclosing GridNode and returns true at the first one with
		// HideOptionsEditionPanel set. For example, an inner grid with false inside an outer grid
		// with true gives true; no grid ancestor gives false.
		private bool NeedsIsVisibleVariable()
		{
			var parentGrid = GetParent<GridNode>();

			while (parentGrid != null)
			{
				if (parentGrid.HideOptionsEditionPanel)
				{
					return true;
				}

				parentGrid = parentGrid.GetParent<GridNode>();
			}

			return false;
		}

		// Returns the enclosing grid only when that grid lists this node in GridSDTVariables;
		// being nested under a grid alone is not enough.
		public BaseGridNode GetBaseGridNodeIfInsideGrid()
		{
			var grid = GetParent<BaseGridNode>();
			if (grid != null && grid.GridSDTVariables.Contains(this))
			{
				return grid;
			}

			return null;
		}

		// Returns null for a null reference, or when the referenced object in this knowledge base
		// is not an SDT.
		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			if (objref != null)
			{
				var objectDefinitionPart = objref.GetKBObject(GetKb());
				if (objectDefinitionPart is SDT)
				{
					return (SDT)objectDefinitionPart;
				}
			}
			return null;
		}

		public string GetVariableSDT()
		{
			// Requires an SDTVariableNode ancestor, whose variable supplies the name. Without one,
			// rendering fails with a message that names Field.
			var parentNode = GetParent(typeof(SDTVariableNode));
			if(parentNode==null)
				throw new WebPanelDesignerException("The field "+ Field +" could not be rendered; it doesn't have an SDT linked.");

			return GetVariableSDT(parentNode);
		}
	}
}
