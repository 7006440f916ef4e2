/*
 * Builds GeneXus code fragments for an SDT variable node: column class assignments for grid
 * headers and cells, a dotted item path into the SDT structure, and the set-values subroutine and
 * create-item event for LanviRa dynamic combo or toggle controls. The column methods append lines
 * to a StringBuilder supplied by the caller. The combo methods return strings and are bound to the
 * class's MethodDef entries through BaseDesignerNodeMethodImplementer attributes. Both column
 * methods pick plain HTML or responsive column classes from the parent web form's generator type,
 * and generated names come from node properties such as "Variable".
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using System.Reflection;

	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Properties;
	using Artech.Common.Helpers;
	using Artech.Common.Helpers.Structure;
	using Artech.Common.Properties;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Parts.SDT;
	using Artech.Genexus.Common.Types;

	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.Common.BusComp;
	using Jalnora.SELDAZO.Common.BusComp.CVSourceProviders;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.ExtensibilityNodes;
	using Jalnora.SELDAZO.ObjectDesigner.Generator.Common;
	using Jalnora.SELDAZO.ObjectDesigner.Generator.DocumentDOM;
	using Jalnora.SELDAZO.ObjectDesigner.Generator.DocumentDOM.DocumentNodes;
	using Jalnora.SELDAZO.ObjectDesigner.CommonGenerationHelpers;
	using Type = System.Type;
	using Artech.Common.Diagnostics;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.Types;
	using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
	
	// The ControlDef, VariableDef and MethodDef attributes each pair a key with a name pattern
	// built from {InternalName}; keys such as "Variable", "MatchCount", "Iterator" and
	// "LanviRaDynamicComboSetValues" are the same strings the code below passes to GetProperty or
	// to BaseDesignerNodeMethodImplementer.
	[ControlDef("RequiredTextBlock", ControlType_Enum.Class, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true) ]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons)) ]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons)) ]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons)) ]
	[ControlDef("TableContainer", ControlType_Enum.Class, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Class, ControlVisibilityType_Enum.Private, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Class, ControlVisibilityType_Enum.Private, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Class, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons)) ]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required" )]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Class, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Class, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Class, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Class, ControlVisibilityType_Enum.Private, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons)) ]
	[ControlDef("Variable", ControlType_Enum.Class, ControlVisibilityType_Enum.Private, "SDTVar_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Private, "{InternalName}_SourceDPItem", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.Private, "{InternalName}_Iterator", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.Private, "{InternalName}_MatchCount", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}.CreateItem", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition,
		IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty,
		INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses,
		ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{

		#region Column Classes

		// Emits one assignment of the column's header class, with no conditional classes and no
		// row class, unlike AppendConditionalCellClassCode.
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string controlName = this.ControlName;
			List<string> additionalClasses;
			// Any generator type other than Abstract gets the fixed HTML column classes; only the
			// Abstract generator gets responsive classes, which depend on the Show* breakpoint
			// flags and on whether this node is the parent grid's first column.
			if ((this.GetGenerator() as WebFormNode).GeneratorType != WebFormGenerators_Enum.Abstract)
			{
				additionalClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
			}
			else
			{
				additionalClasses = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().IsFirstColumn(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			// Each class is quoted and joined with a literal-space concatenation, so ["a", "b"]
			// becomes "a" + !" " + "b" in the generated code.
			string columnClass = string.Join(" + !\" \" + ", additionalClasses.Select(s => "\"" + s + "\"").ToArray());
			sb.AppendLine(controlName + ".ColumnHeaderClass = " + columnClass);
		}

		// Emits the cell ColumnClass assignment, wrapped in a Do Case block when conditional
		// classes are configured; rowClass may be null or empty, and in that case it is left out.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string controlName = this.ControlName;
			List<string> additionalClasses;
			if ((this.GetGenerator() as WebFormNode).GeneratorType != WebFormGenerators_Enum.Abstract)
			{
				additionalClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
			}
			else
			{
				additionalClasses = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().IsFirstColumn(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}

			// A null ConditionalCellClasses and an empty list both take the plain branch below.
			if (ConditionalCellClasses != null && ConditionalCellClasses.ConditionalClasses.Count > 0)
			{
				string conditionalColumnClass = string.Join(" + !\" \" + ", additionalClasses.Select(s => "\"" + s + "\"").ToArray());
				sb.AppendLine("Do Case");
				// Conditions are written in list order, so if more than one condition holds at run
				// time, the first matching Case wins.
				foreach (ConditionalThemeClass conditionalClass in ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine("Case " + conditionalClass.Condition);
					// Each case appends the base classes, a space and the conditional style class;
					// rowClass has not been added yet, so it never appears in these cases.
					sb.AppendLine(controlName + ".ColumnClass = " + conditionalColumnClass + " + !\" \" + StyleClass:" + conditionalClass.ClassName);
				}
				sb.AppendLine("Otherwise");
				// rowClass is added only after the cases have been written, so it reaches only the
				// Otherwise branch.
				if (!string.IsNullOrEmpty(rowClass))
				{
					additionalClasses.Add(rowClass);
				}
				conditionalColumnClass = string.Join(" + !\" \" + ", additionalClasses.Select(s => "\"" + s + "\"").ToArray());
				sb.AppendLine(controlName + ".ColumnClass = " + conditionalColumnClass);
				sb.AppendLine("EndCase");
			}
			else
			{
				if (!string.IsNullOrEmpty(rowClass))
				{
					additionalClasses.Add(rowClass);
				}
				string columnClass = string.Join(" + !\" \" + ", additionalClasses.Select(s => "\"" + s + "\"").ToArray());
				sb.AppendLine(controlName + ".ColumnClass = " + columnClass);
			}
		}

		#endregion

		#region Helper Methods

		// Turns the dotted FieldSpecifier into a path that can be used in generated code,
		// inserting Item(0) wherever a collection level is crossed. Example: "Customer.Name",
		// where the root is not a collection and Customer is, gives "Customer.Item(0).Name".
		string GetFieldSpecifier()
		{
			SDT sdt = this.GetSDTFromReference(SDT);
			SDTStructurePart sdtStructure = sdt.Parts.Get<SDTStructurePart>();
			string[] fields = FieldSpecifier.Split(new char[] { '.' });
			StringBuilder sb = new StringBuilder();
			int index = 0;
			ISDTStructureItem item = sdtStructure.Root;
			// Walks the SDT structure from its root, one specifier segment per level, so each
			// segment must name a direct child of the item reached before it.
			for (int i = 0; i < fields.Length; i++)
			{
				// Reaching a non-level item before all segments are used stops the walk early;
				// index then points to an earlier segment, and the check after the loop returns
				// null.
				if (!(item is SDTLevel))
				{
					break;
				}

				var field = fields[i];
				SDTLevel level = item as SDTLevel;
				if (i > 0)
				{
					sb.Append(".");
				}

				// The collection test applies to the level that holds the field, so Item(0) is
				// placed before the field name, not after it.
				if (level.IsCollection)
				{
					sb.Append("Item(0)." + field);
				}
				else
				{
					sb.Append(field);
				}

				IEnumerable<IStructureItem> levels;
				levels = level.Items.Where(sdtItem => sdtItem.Name == field);
				// If a segment names no child of the current level, generation stops with an
				// exception that reports the segment and the SDT name, rather than returning null.
				if (levels.Count() > 0)
				{
					item = (ISDTStructureItem)levels.ElementAt(0);
				}
				else
				{
					throw new WebPanelDesignerException(Helpers.FormatResourceString(Jalnora.SELDAZO.WebPanelBuilderGen.Resources.StructureItemNotFound, field, sdt.Name));
				}
				index = i;
			}

			// A specifier that ends on a level rather than on a leaf item gives null, so only leaf
			// items yield a path.
			if (item is SDTLevel)
				return null;

			// Returns the path only when every segment was resolved.
			if (index == fields.Length - 1)
				return sb.ToString();

			return null;
		}

		#endregion

		#region Contextual Help

		public string GetContextualHelpValue()
		{
			return this.ContextualHelpValue;
		}

		#endregion

		#region IVariablesGenerator Members

		public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}

		#endregion

		#region Controls

		// Reads the generated name stored under the "Variable" key, which is the key of the
		// ControlDef declaring the SDTVar_{InternalName} control.
		public string ControlName
		{
			get { return (string)this.GetProperty("Variable"); }
		}
		#endregion

		#region LanviRa_DynamicCombobox Plugin

		[BaseDesignerNodeMethodImplementer("LanviRaDynamicComboSetValues")]
		public string GenerateLanviRaDynamicComboSetValuesSubroutine()
		{
			var valuesSource = (string)this.GetProperty("SELDAZODynamicComboValues");
			var categorySource = (string)this.GetProperty("SELDAZODynamicComboCategoryValue");
			var domainElement = (string)this.GetProperty("SELDAZODynamicComboValue");
			var sourceDPItem = (string)this.GetProperty("SELDAZODynamicComboSourceDPItem");
			var domainElementNode = (NodeAttributeProperty)this.GetProperty("DomainElement");
			var matchCount = (string)this.GetProperty("MatchCount");
			var iterator = (string)this.GetProperty("Iterator");

			// The combobox test comes first, so a node that passes both tests is generated as
			// Multiple rather than Toggle.
			if (this.HasDynamicComboboxLanviRaControlType())
			{
				var controlInfoNode = this.GetChildByType<ControlInfoNode>();

				var result = new StringBuilder();

				this.GetGenerator().GenerateDynamicComboSetValues(result, this.InternalName, controlInfoNode, valuesSource, categorySource, domainElement
					, this.ControlName, false, this.TypeInfo, domainElementNode, null, matchCount, iterator, DynamicComboType.Multiple, sourceDPItem);

				return result.ToString();
			}
			else if (this.HasToggleLanviRaControlType())
			{
				var controlInfoNode = this.GetChildByType<ControlInfoNode>();

				var result = new StringBuilder();

				// Same arguments as the combobox branch; only the DynamicComboType differs.
				this.GetGenerator().GenerateDynamicComboSetValues(result, this.InternalName, controlInfoNode, valuesSource, categorySource, domainElement
					, this.ControlName, false, this.TypeInfo, domainElementNode, null, matchCount, iterator, DynamicComboType.Toggle, sourceDPItem);

				return result.ToString();
			}

			// Nodes with neither control type produce no subroutine, and callers receive null.
			return null;
		}

		[BaseDesignerNodeMethodImplementer("LanviRaDynamicComboCreateItem")]
		public string GenerateLanviRaDynamicComboCreateItemEvent()
		{
			var controlInfoNode = this.GetChildByType<ControlInfoNode>();

			WebFormNode webForm = this.GetGenerator() as WebFormNode;

			if (this.HasDynamicComboboxLanviRaControlType() && controlInfoNode != null)
			{
				var result = new StringBuilder();
				// The modal window origin, modal window and modal web component settings come from
				// the owning web form. The behavior type is read with an as-cast, so a value of
				// any other type is passed as null.
				result.AppendLine(WebFormGeneratorHelper.GetDynamicComboCreateItemPartialBody(webForm.ModalWindowOrigin, this, webForm.ModalWindow,
					webForm.ModalWebComponent, controlInfoNode.ControlProperties.GetProperty(LanviRa_Combo_Common_PropertiesControlProperties.BehaviorType) as LanviRa_Combo_Common_BehaviorType_AbstractControlClasses));

				return result.ToString();
			}

			return null;
		}

		#endregion
	}
}
