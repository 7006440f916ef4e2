/*
 * Builds form markup for an SDT variable placed in a web panel designer tree, either as a grid
 * column or as a field in an attributes section. The parent node picks the path: a GridColumnsNode
 * parent gives grid output, and any other parent gives attributes-section output. Each path first
 * fills a property dictionary in the grid or attributes-section flavour and then adds its own
 * entries. It then passes the variable name from GetVariableSDT, a theme string and the dictionary
 * to a WebForm or WebLayoutHelper builder. Theme defaults depend on the referenced SDT item's data
 * type and control kind, and the node also declares helper form variables tied to grid conditional
 * columns.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Designer.Services.Themes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using DTValues = Jalnora.SELDAZO.ObjectDesigner.Interop.DTValues;
using Enum = Jalnora.SELDAZO.ObjectDesigner.Interop.Enum;
using GeneratorsHelper = Jalnora.SELDAZO.Common.Helpers.GeneratorsHelper;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Helpers.Aliases;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.Constants;
using Artech.Genexus.Common.Entities;
using System;
using Jalnora.SELDAZO.Common.KBConnection;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The control and variable definitions below use name patterns where {InternalName} is a
	// placeholder, so each node instance gets its own names, such as SDTVar_{InternalName} for the
	// variable control.
	[NodeDefinitionAttribute("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDefAttribute("ContextHelpImage", ControlType_Enum.Html, ControlVisibilityType_Enum.Internal, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDefAttribute("TableContainer", ControlType_Enum.Html, ControlVisibilityType_Enum.Internal, "Table_Container_{InternalName}", true)]
	[ControlDefAttribute("RequiredTextBlock", ControlType_Enum.Html, ControlVisibilityType_Enum.Internal, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDefAttribute("ColumnsFilterSection", ControlType_Enum.Html, ControlVisibilityType_Enum.Internal, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDefAttribute("RunTimeSelectorTextBlock", ControlType_Enum.Html, ControlVisibilityType_Enum.Internal, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDefAttribute("RightText", ControlType_Enum.Html, ControlVisibilityType_Enum.Internal, "{InternalName}_var_RightText", true)]
	[VariableDefAttribute("IsVisibleSDTVariable", VariableVisibilityType_Enum.Protected, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDefAttribute("RowSelectionVariable", VariableVisibilityType_Enum.Protected, "S_{InternalName}", true)]
	[VariableDefAttribute("GridKeySDT", VariableVisibilityType_Enum.Protected, "GridKey_{InternalName}", true)]
	[ControlDefAttribute("Label", ControlType_Enum.Html, ControlVisibilityType_Enum.Internal, "TextBlock_var_{InternalName}", true)]
	[ControlDefAttribute("LeftText", ControlType_Enum.Html, ControlVisibilityType_Enum.Internal, "{InternalName}_var_LeftText", true)]
	[VariableDefAttribute("SelectionSummaryVariable", VariableVisibilityType_Enum.Protected, "SelectionSummary_{InternalName}", true)]
	[ControlDefAttribute("Variable", ControlType_Enum.Html, ControlVisibilityType_Enum.Internal, "SDTVar_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		#region Theme stuff
		// Picks the default class for the field by checking in a fixed order: date, then datetime,
		// then Switch or CheckBox control. A DATE field shown as a checkbox therefore gets
		// dateTheme. When nothing matches, the plain defaultTheme string is returned instead of a
		// ClassType, which is why the return type is object.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
		{
			// The SDT item is found by indexing the referenced SDT with FieldSpecifier, and its
			// data type drives the first two checks.
			SDTItem item = (SDTItem)GetSDTFromReference(SDT)[FieldSpecifier];
			if (item.DataType == eDBType.DATE)
				return new ClassType(model, dateTheme);

			if (item.DataType == eDBType.DATETIME)
				return new ClassType(model, dateTimeTheme);

			if (IsControlInfo(LanviRaControlType_Enum.Switch) || IsControlInfo(LanviRaControlType_Enum.CheckBox))
				return new ClassType(model, checkBoxTheme);

			return defaultTheme;
		}
		// The first matching rule wins: the GXv3Java generator always gets Label, then filters,
		// then attributes grouped under a grid or multiple selection, then the general description
		// class. Except for Label, a Top description layout adds the _Block suffix, so a filter
		// with a Top layout yields TextBlock_FilterDesc_Block.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ClassType GetDefaultDescriptionThemeValue()
		{
			if (this.GetWebFormNode().GetWebFormGeneratorType() == WebFormGenerators_Enum.GXv3Java)
				return new ClassType((KBModel)this.GetModel(), "Label");

			if (IsInsideParentType<FiltersNode>())
				return new ClassType((KBModel)this.GetModel(), "TextBlock_FilterDesc" + (DescriptionLayout.In("Top") ? "_Block" : ""));

			AttributesNode attrNode = GetParent<AttributesNode>();
			if (attrNode != null && (attrNode.GetParent() is BaseGridNode || attrNode.GetParent() is MultipleSelectionNode)) return new ClassType((KBModel)this.GetModel(), "TextBlock_BoxTitle" + (DescriptionLayout.In("Top") ? "_Block" : ""));
			return new ClassType((KBModel)this.GetModel(), "TextBlock_TrnAttDesc" + (DescriptionLayout.In("Top") ? "_Block" : ""));
		}
		#endregion

		public string GenerateWebDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The required-symbol tag and symbol are appended only for an editable, required
				// field; a read-only required field shows the description alone.
				return ClassTag("TextBlock_var_{0}", DescriptionTheme)
					+ Description
					+ (!Readonly && Required ? ClassTag("TextBlock_var_Required_{0}", RequiredSymbolTheme) + RequiredSymbol : string.Empty);
			}
		}

		/// <summary>
		/// Returns the web form of the SDT variable.
		/// </summary>
		/// <param name="webFormPart"></param>
		/// <returns>Returns the web form of the SDT variable.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> properties;
			string themeStr;
			if (GetParent() is GridColumnsNode)
			{
				GetPropertiesForGridVariable(out properties, out themeStr);
				AppendWebFormSpecificProperties(properties);
				// In a grid the required mark is folded into the column title instead: Description
				// Name, Required true and Readonly false give Name *.
				return WebForm.GridVariable(GetVariableSDT(), themeStr, Description + (!Readonly && Required ? " *" : ""), this.Visible, null, properties);
			}

			StringBuilder sb = new StringBuilder();
			GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
			AppendWebFormSpecificProperties(properties);

			// The left text, the variable and the right text are appended in this order, and each
			// side text is emitted only when non-empty.
			if (!string.IsNullOrEmpty(LeftText))
				sb.Append(ClassTag("{0}_var_LeftText", LeftTextTheme) + LeftText);

			sb.Append(WebForm.Variable(GetVariableSDT(), themeStr, null, properties));

			if (!string.IsNullOrEmpty(RightText))
				sb.Append(ClassTag("{0}_var_RightText", RightTextTheme) + RightText);

			return sb.ToString();
		}

		// Invite message and line limit are set only for editable fields, through the indexer,
		// which overwrites a value already in the dictionary. The title entry uses Add, which
		// throws if a title key already exists.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
		{
			if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);

			if (!Readonly && MaxNumbersOfLines > 0)
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;

			if (!string.IsNullOrEmpty(Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
		}

		// Width and height are sent only when AutoResize is off. The format enum is turned into
		// its string form through its TypeConverter. Control-info properties are merged last, and
		// an absent theme becomes an empty string.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();
			properties.Add("ReadOnly", Readonly);
			properties.Add("AutoResize", AutoResize);
			properties.Add("FieldSpecifier", FieldSpecifier);
			properties.Add("ControlName", GetControlName("Variable"));

			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width)) properties.Add("GxWidth", Width);
				if (!string.IsNullOrEmpty(Height)) properties.Add("GxHeight", Height);
			}

			properties.Add("GxFormat", TypeDescriptor.GetConverter(typeof(Format_Enum)).ConvertToString(Format));

			ControlInfoNode ctrlNode = GetExtension("ControlInfo") as ControlInfoNode;
			if (ctrlNode != null)
				ctrlNode.GetControlInfoProperties(properties);

			themeStr = Theme != null ? Theme.ToString() : string.Empty;
		}

		// Grid counterpart of the attributes-section builder, using Col-prefixed keys, except the
		// unprefixed Height. The field specifier comes from GetFieldSpecifier() rather than the
		// FieldSpecifier property, and ReturnOnClick is added only here.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();
			properties.Add("ColReadOnly", Readonly);
			properties.Add("ColAutoResize", AutoResize);
			properties.Add("FieldSpecifier", GetFieldSpecifier());
			properties.Add("ControlName", GetControlName("Variable"));

			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
					properties.Add("ColWidth", Width);

				if (!string.IsNullOrEmpty(Height))
					properties.Add("Height", Height);
			}

			themeStr = Theme != null ? Theme.ToString() : string.Empty;
			properties.Add("ReturnOnClick", ReturnOnClick);
			ControlInfoNode ctrlNode = GetExtension("ControlInfo") as ControlInfoNode;
			if (ctrlNode != null)
				ctrlNode.GetControlInfoProperties(properties);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Same parent-based split as GetWebForm, producing abstract layout markup instead.
			if (GetParent() is GridColumnsNode) return GetAbstractWebFormForGrid();
			return GetAbstractWebFormForAttributesSection();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetAbstractWebFormForAttributesSection()
		{
			Dictionary<string, object> properties;
			string id;
			string title;
			GetPropertiesForAttributesSectionVariable(out properties, out id);
			// The theme string doubles as the class id; Required alone, whatever Readonly is,
			// appends Attribute_Required, so theme Attribute becomes Attribute Attribute_Required.
			id += Required ? " Attribute_Required" : "";
			title = Description;

			AppendAbstractSpecificProperties(properties);
			return WebLayoutHelper.Variable(GetVariableSDT(), id, title, null, properties);
		}

		// Unlike the web form path, the invite message goes under inviteMessage with its quotes
		// left unparsed.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
		{
			if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
				properties["inviteMessage"] = InviteMessage;

			if (!Readonly && MaxNumbersOfLines > 0)
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;

			// The label is suppressed when there is no description or when the description is
			// generated as a separate control.
			if (string.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
				properties["labelPosition"] = "None";

			if (!String.IsNullOrEmpty(Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));

			if (!String.IsNullOrEmpty(AlternateText))
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetAbstractWebFormForGrid()
		{
			Dictionary<string, object> properties;
			string theme;

			GetPropertiesForGridVariable(out properties, out theme);
			// This node is looked up among the parent GridNode's columns with First, which throws
			// if it is absent. The responsive classes for the extra-small to large flags are
			// joined with spaces into ColumnClass.
			properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GridColumns.First(c => c == this), false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge));
			properties["ColVisible"] = Visible;
			if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
			if(!String.IsNullOrEmpty(Tooltip))
			    properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
            if (!string.IsNullOrEmpty(AlternateText))
                properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
			// The column title gets the same " *" required mark as in GetWebForm.
			return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), theme, Description + (!Readonly && Required ? " *" : ""), null, properties);

		}
		#region WebForm variables

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DefineVariableBasedOnSDTITem(Variable var)
		{
			// The variable is defined from the SDT item selected by FieldSpecifier, the same
			// lookup used for theme defaults.
			SDTItem sdtItem = (SDTItem)GetSDTFromReference(SDT)[FieldSpecifier];
			var.DefineBasedOnSDTItem(sdtItem);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			// As an iterator, ShouldSkip is evaluated only when enumeration starts, and a skipped
			// node yields no variables.
			if (ShouldSkip()) yield break;

			// The visibility flag is declared for every non-skipped node; its key matches the
			// IsVisibleSDTVariable definition in the class attributes.
			yield return new FormVariable("IsVisibleSDTVariable", typeof(bool), "IsVisibleSDTVariable", true, VariableDefinitionNode.IdString, eDBType.BOOLEAN, 0, 0)
			{
				AttributeValues = this,
				Documentable = false
			};

			// The row selection flag, under the S_{InternalName} name pattern, is declared only
			// when NeedsIsVisibleVariable reports a grid with conditional columns.
			if (NeedsIsVisibleVariable())
			{
				yield return new FormVariable("RowSelectionVariable", typeof(bool), "RowSelectionVariable", true, VariableDefinitionNode.IdString, eDBType.BOOLEAN, 0, 0)
				{
					AttributeValues = this,
					Documentable = false
				};
			}
		}

		// Returns true only when this node sits under a GridNode that has conditional columns;
		// outside any grid the result is false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool NeedsIsVisibleVariable()
		{
			GridNode gridNode = this.GetParent<GridNode>();
			if (gridNode != null && gridNode.HasConditionalColumns())
				return true;
			return false;
		}

		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetColumnFiltersSectionControlName()
		{
			// Resolves the ColumnsFilterSection definition declared in the class attributes.
			return GetControlName("ColumnsFilterSection");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public BaseGridNode GetBaseGridNodeIfInsideGrid()
		{
			// A grid ancestor is returned only when it lists this node among its GridSDTVariables;
			// an SDT variable nested inside a grid in some other role gets null.
			BaseGridNode p = GetParent<BaseGridNode>();
			if (p != null && p.GridSDTVariables.Contains(this)) return p;
			return null;
		}

		// Returns null for a null reference, for a target that cannot be resolved in the model, or
		// for a target that is not an SDT.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			if (objref == null)
				return null;
			KBObject kbObject = objref.TryGetTarget(GetModel());
			if (kbObject != null && (kbObject as SDT) != null)
				return (SDT)kbObject;
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetVariableSDT()
		{
			// The parent must be a BaseDesignerNode; a missing parent raises the designer
			// exception naming Field, and the overload receives the parent to compute the name.
			BaseDesignerNode seek = (BaseDesignerNode)GetParent();
			if (seek == null)
				throw new WebPanelDesignerException(string.Format(Messages.LblSDTNotFound, Field));

			return GetVariableSDT(seek);
		}
    }
}
