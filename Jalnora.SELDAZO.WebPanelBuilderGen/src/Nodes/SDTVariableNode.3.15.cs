/*
 * Builds web form markup and designer metadata for a node bound to one field of a structured data
 * type variable. GetWebForm and GetAbstractWebForm both split on whether the parent is a
 * GridColumnsNode: grid columns take one path and every other position takes the
 * attributes-section path. In the concrete form, a property builder fills a dictionary,
 * AppendWebFormSpecificProperties adds text-related entries, and the result is passed to the web
 * form helper with a theme string. Theme helpers pick a class from the resolved field's data type,
 * the control kind, or the node's place in the tree.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Design;
using System.Runtime.CompilerServices;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Modules.Filters;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.Filters;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Definitions.Position;
using Jalnora.SELDAZO.ObjectDesigner.Descriptors.NodesValidation;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Descriptors.ObjectValidation;
using Jalnora.SELDAZO.Common.CommonObjectDesignerFramework.Helpers;
using System.Windows.Forms;
using System.Linq;

using LanviRa.Resources;

using Artech.Common.Exceptions;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Helpers.ConditionalValuesRules;

using Artech.Common.Framework.SolutionExplorer;

using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each declared variable, method and control name is a template in which {InternalName} is
	// replaced by the node's internal name. For "Customer", the Variable control becomes
	// "SDTVar_Customer". The Label and RequiredTextBlock names here match the "TextBlock_var_" and
	// "TextBlock_var_Required_" prefixes that GenerateWebDescription builds by hand.
	[NodeDefinitionAttribute("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons),
		InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Public, "{InternalName}_DynamicComboValue", true)]
	[MethodDef("LanviRaDynamicComboSetValues",MethodType_Enum.Event,MethodVisibilityType_Enum.Public, "'{InternalName}_SetValues'", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Public, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Public, "{InternalName}_SourceDPItem", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Public, "{InternalName}_DynamicComboCategoryValue",  true)]
	[MethodDef("LanviRaDynamicComboCreateItem",MethodType_Enum.Function,MethodVisibilityType_Enum.Public, "&{InternalName}.CreateItem", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Public, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Public, "IsVisibleSDTVar_{InternalName}" ,true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Public, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Public, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "SDTVar_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "{InternalName}_var_RightText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "Table_Container_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Public, "{InternalName}_ColumnsFilterSection", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		#region Private members

		// Resolves the SDT named by the bag's "SDT" reference, then looks up the item whose id is
		// the bag's "FieldSpecifier". It returns null when the SDT does not resolve or the
		// specifier is missing, and FindItemById may also yield null.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			SDT sdtOfPropertyRef = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
			if (sdtOfPropertyRef != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
			{
				return sdtOfPropertyRef.FindItemById(properties.GetPropertyValue<string>("FieldSpecifier"));
			}
			return null;
		}

		#endregion

		#region IWebFormGenerator
		// Returns true only when the based-on reference resolves to a Domain or an Attribute whose
		// type is BITMAP. A null reference, an object that does not resolve, or any other kind of
		// object gives false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsImageVariable(BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef != null)
			{
				KBObject domainOrAttribute = model.Objects.Get(basedOnRef.BasedOn);
				if (domainOrAttribute != null)
				{
					if (domainOrAttribute is Domain)
						return (domainOrAttribute as Domain).Type == eDBType.BITMAP;
					else if (domainOrAttribute is Attribute)
						return (domainOrAttribute as Attribute).Type == eDBType.BITMAP;
				}
			}
			return false;
		}


		// Works like IsImageVariable but accepts both DATE and DATETIME, so a datetime domain also
		// counts as a date variable.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsDateVariable(BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef != null)
			{
				KBObject domainOrAttribute = model.Objects.Get(basedOnRef.BasedOn);
				if (domainOrAttribute != null)
				{
					if (domainOrAttribute is Domain)
						return (domainOrAttribute as Domain).Type == eDBType.DATE || (domainOrAttribute as Domain).Type == eDBType.DATETIME;
					else if (domainOrAttribute is Attribute)
						return (domainOrAttribute as Attribute).Type == eDBType.DATE || (domainOrAttribute as Attribute).Type == eDBType.DATETIME;
				}
			}
			return false;
		}


		// The return type is object because the last branch returns the plain defaultTheme string,
		// while every other branch returns a ClassType. Callers must handle both. The data-type
		// checks run before the control check, so a DATE field shown as a checkbox still gets
		// dateTheme. For example, a FieldSpecifier that resolves to a DATETIME item gives
		// ClassType(model, dateTimeTheme).
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
		{
			SDT sdtOfRef = this.GetSDTFromReference(this.SDT);
			SDTItem sdtItem = (sdtOfRef != null && this.FieldSpecifier != null) ? sdtOfRef.FindItemById(this.FieldSpecifier) : null;
			if (sdtItem != null && (sdtItem as SDTItem).Type == eDBType.DATE)
				return new ClassType(model, dateTheme);
			else if (sdtItem != null && (sdtItem as SDTItem).Type == eDBType.DATETIME)
				return new ClassType(model, dateTimeTheme);
			else if (this.IsControlInfo(LanviRaControlType_Enum.Switch) || this.IsControlInfo(LanviRaControlType_Enum.CheckBox))
				return new ClassType(model, checkBoxTheme);
			return defaultTheme;
		}

		// Checks run in order of precedence. The abstract generator gives "Label" whatever the
		// position. A node inside a FiltersNode gives the filter description class. Attributes
		// directly under a grid or multiple-selection node give the box title class. Anything else
		// gives the transaction attribute class. The "_Block" suffix is added only when
		// DescriptionLayout is "Top", so a filter with a top layout yields
		// "TextBlock_FilterDesc_Block".
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ClassType GetDefaultDescriptionThemeValue()
		{
			if ((this.RootNode.WebForm as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract)
				return new ClassType(this.RootNode.Model, "Label");
			if (this.IsInsideParentType<FiltersNode>())
				return new ClassType(this.RootNode.Model, String.Format("TextBlock_FilterDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));
			AttributesNode attributesNode = this.GetParent<AttributesNode>();
			if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
				return new ClassType(this.RootNode.Model, String.Format("TextBlock_BoxTitle{0}", DescriptionLayout == "Top" ? "_Block" : ""));
			return new ClassType(this.RootNode.Model, String.Format("TextBlock_TrnAttDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));
		}

		// Joins the label text block and, only for an editable required node, a second text block
		// that shows RequiredSymbol. A null theme is emitted as an empty class string rather than
		// skipped.
		public string GenerateWebDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return String.Format("{0}{1}",
					Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(String.Format("TextBlock_var_{0}", InternalName), DescriptionTheme == null? string.Empty: DescriptionTheme.ToString(),
																	 this.Description),
					!Readonly && this.Required ? Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(String.Format("TextBlock_var_Required_{0}", InternalName), RequiredSymbolTheme == null? string.Empty : RequiredSymbolTheme.ToString(), RequiredSymbol) : String.Empty);
			}
		}
		
		// Grid columns get a single grid-variable element whose caption carries the required
		// marker. Other positions get the variable wrapped by optional left and right text blocks.
		// Both paths apply AppendWebFormSpecificProperties after the base properties are built.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			StringBuilder str;
			Dictionary<string, object> properties;
			string themeStr;
			if (this.Parent is GridColumnsNode)
			{
				Dictionary<string, object> gridProperties;
				string gridClass;
				GetPropertiesForGridVariable(out gridProperties, out gridClass);
				AppendWebFormSpecificProperties(gridProperties);
				// The caption gets " *" only when the column is editable and required, so a
				// Description of "Name" becomes "Name *". The grid path uses no description text
				// block.
				return Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableSDT(), gridClass, String.Format("{0}{1}", Description, !Readonly && Required ? " *" : ""), Visible, null, gridProperties);
			}
			else
			{
				str = new StringBuilder();
				GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
				AppendWebFormSpecificProperties(properties);
				// The left text block comes before the variable and the right one after it. Each
				// is emitted only when its text is non-empty, so with neither set the output is
				// the variable element alone.
				if (!string.IsNullOrEmpty(LeftText))
					str.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("{0}_var_LeftText", InternalName), LeftTextTheme == null? string.Empty : LeftTextTheme.ToString(), LeftText));
				str.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableSDT(), themeStr, null, properties));
				if (!string.IsNullOrEmpty(RightText))
					str.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("{0}_var_RightText", InternalName), RightTextTheme == null ? string.Empty : RightTextTheme.ToString(), RightText));
				return str.ToString();
			}
		}

		// The invite message and line limit apply only to editable nodes, and a MaxNumbersOfLines
		// of zero or less adds nothing. These two use the indexer, which overwrites any existing
		// entry. "title" uses Dictionary.Add, which throws on a duplicate key, so no earlier step
		// may have set it.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
		{
			if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
				properties["invitemsg"] = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(InviteMessage);
			if (!Readonly && MaxNumbersOfLines > 0)
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;
			if (!string.IsNullOrEmpty(Tooltip))
				properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(Tooltip));
		}

		// Width and height are added only when AutoResize is off, since a fixed size has no
		// meaning for an auto-resized control. The ControlInfo child's properties are merged last,
		// into the same dictionary. The theme string is empty when Theme is null.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();
			properties.Add("ReadOnly", Readonly);
			properties.Add("AutoResize", AutoResize);
			properties.Add("FieldSpecifier", FieldSpecifier);
			properties.Add("ControlName", GetControlInfoName("Variable"));
			if (!AutoResize)
			{
				if (!String.IsNullOrEmpty(Width))
					properties.Add("GxWidth", Width);
				if (!String.IsNullOrEmpty(Height))
					properties.Add("GxHeight", Height);
			}
			// Format is turned into its generator string through the string table defined on
			// Format_Enum, rather than with the enum's own name.
			properties.Add("GxFormat", EnumStringTable.GetDefToStringAttribute(typeof(SDTVariableNode.Format_Enum)).GetDefaultValue<string>(Format));
			ControlInfoNode controlInfoNode;
			if ((controlInfoNode = GetChildByType("ControlInfo") as ControlInfoNode) != null)
			{
				controlInfoNode.GetControlInfoProperties(properties);
			}
			themeStr= Theme!=null? Theme.ToString():string.Empty;
		}

		// Builds the same kind of dictionary as the attributes-section builder, but with the
		// column keys "ColReadOnly", "ColAutoResize" and "ColWidth", while height keeps the plain
		// key "Height". The field specifier comes from GetFieldSpecifier instead of the
		// FieldSpecifier property. ReturnOnClick is added here only.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetPropertiesForGridVariable(out Dictionary<string, object> gridProperties, out string themeStr)
		{
			gridProperties = new Dictionary<string, object>();
			gridProperties.Add("ColReadOnly", Readonly);
			gridProperties.Add("ColAutoResize", AutoResize);
			gridProperties.Add("FieldSpecifier", GetFieldSpecifier());
			gridProperties.Add("ControlName", GetControlInfoName("Variable"));
			if (!AutoResize)
			{
				if (!String.IsNullOrEmpty(Width))
					gridProperties.Add("ColWidth", Width);
				if (!String.IsNullOrEmpty(Height))
					gridProperties.Add("Height", Height);
			}
			themeStr = Theme != null? Theme.ToString(): string.Empty;
			gridProperties.Add("ReturnOnClick", ReturnOnClick);
			ControlInfoNode controlInfoNode;
			if ((controlInfoNode = GetChildByType("ControlInfo") as ControlInfoNode) != null)
			{
				controlInfoNode.GetControlInfoProperties(gridProperties);
			}
		}
		#endregion

		#region IAbstractWebFormGenerator
		// Uses the same grid-versus-attributes split as GetWebForm. Only the attributes-section
		// path receives labelPosition and labelWidth.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, string labelPosition, string labelWidth)
		{
			if (this.Parent is GridColumnsNode)
			{
				return GetAbstractWebFormForGrid();
			}
			return GetAbstractWebFormForAttributesSection(labelPosition, labelWidth);
		}

		// Passes null for both label position and label width.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			return GetAbstractWebForm(webFormPart, null, null);
		}
		#endregion
	}
}
