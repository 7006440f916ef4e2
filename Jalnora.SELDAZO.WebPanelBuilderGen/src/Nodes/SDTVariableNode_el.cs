/*
 * Turns one SDT item variable node into web form markup, either as a grid column when the node
 * sits under a GridColumnsNode or as an attributes-section control flanked by optional left and
 * right text blocks. The property bag for each layout is built first and then extended with
 * editing and tooltip entries, so the shared step runs after the dictionary exists. Default themes
 * are chosen from the SDT item's data type, the control kind and the node's position in the tree.
 * The helpers that look up the referenced domain or attribute report whether a variable is based
 * on an image or date type.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// // Attributes section node
	/// // Grid Column Node connected with NodeParent
	/// 
	/// </summary>
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, InternalNameDescription="Name", CaptionProperties="SDT:Field", ImageProperties="ElementRelativePosition:Visible:Required")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ContextHelpImage", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Label, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.AlwaysDefault, "{InternalName}_var_ContextHelpImage", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Label", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Label, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.AlwaysDefault, "TextBlock_var_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("LeftText", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Label, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.AlwaysDefault, "{InternalName}_var_LeftText", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("RightText", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Label, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.AlwaysDefault, "{InternalName}_var_RightText", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Variable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Label, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.AlwaysDefault, "SDTVar_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("TableContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Label, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.AlwaysDefault, "Table_Container_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("RunTimeSelectorTextBlock", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Label, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.AlwaysDefault, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ColumnsFilterSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Label, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.AlwaysDefault, "{InternalName}_ColumnsFilterSection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("RequiredTextBlock", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Label, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.AlwaysDefault, "TextBlock_var_Required_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("GridSettingsContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Label, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.AlwaysDefault, "{InternalName}_GridSettingsContainer", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("RowSelectionVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Always, "S_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectionSummaryVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Always, "SelectionSummary_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("Iterator", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Always, "{InternalName}_Iterator", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("MatchCount", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Always, "{InternalName}_MatchCount", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("IsVisibleSDTVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Always, "IsVisibleSDTVar_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridKeySDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Always, "GridKey_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("K2BDynamicComboValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Always, "{InternalName}_DynamicComboValue", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("K2BDynamicComboCategoryValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Always, "{InternalName}_DynamicComboCategoryValue", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("K2BDynamicComboValues", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Always, "{InternalName}_DynamicComboValues", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("K2BDynamicComboSourceDPItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Always, "{InternalName}_SourceDPItem", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("LanviRaDynamicComboSetValues", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Procedure, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Custom, "'{InternalName}_SetValues'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("LanviRaDynamicComboCreateItem", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Function, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Custom, "&{InternalName}.CreateItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDefAttribute("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDefAttribute("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDefAttribute("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDefAttribute("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDefAttribute("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
	// Resolves the SDT item named by the "FieldSpecifier" property inside the SDT referenced by
	// the "SDT" property. It returns null when the SDT does not resolve, when the specifier is
	// null, or when the item found is not an SDTItem, because the `as` cast fails.
	private SDTItem PropertyToSDTITem (IPropertyBag properties)
	{

	SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));

	// Both checks are needed: calling Item on a null SDT would throw, and without a field
	// specifier there is nothing to look up.
	if ((sdt != null) && (properties.GetPropertyValue<string>("FieldSpecifier") != null))
	{

			return sdt.Item(properties.GetPropertyValue<string>("FieldSpecifier")) as SDTItem;
	
	}
	return null;

	}
	// Returns true only when the based-on reference points to a Domain whose BaseType is IMAGE or
	// to an Attribute whose Type is IMAGE. A null reference, an object missing from the model (the
	// `is` tests fail on null) or any other object kind gives false.
	private bool IsImageVariable(BasedOnReference basedOnRef, KBModel model)
	{
		if ((basedOnRef != null))

		{
			KBObject refType = model.Objects.Get(basedOnRef.Reference);
			// Domains and attributes keep their type in different members, BaseType and Type, so
			// each kind needs its own branch.
			if ((refType is Domain))
			{
				Domain baseTypeDom = refType as Domain;
				if ( (((Domain)baseTypeDom).BaseType == eDBType.IMAGE)


				){ 


 
					return true;


				} 
			}
			else if((refType is Artech.Genexus.Common.Objects.Attribute))
			{

				Artech.Genexus.Common.Objects.Attribute attTypeAtt = refType as Artech.Genexus.Common.Objects.Attribute;
				if ( (((Artech.Genexus.Common.Objects.Attribute)attTypeAtt).Type == eDBType.IMAGE)


				){ 


 
					return true;


				} 
			}			
		}	
		return false;
	}

	// Works like IsImageVariable but accepts both DATE and DATETIME. A Domain based on DATETIME
	// therefore counts as a date variable, while any non-domain, non-attribute reference gives
	// false.
	private bool IsDateVariable(BasedOnReference basedOnRef, KBModel model)
	{

		if ((basedOnRef != null))

		{
			KBObject refType = model.Objects.Get(basedOnRef.Reference);
			if ((refType is Domain))
			{
				Domain baseTypeDom = refType as Domain;
				if ( (((Domain)baseTypeDom).BaseType == eDBType.DATE)
                                                || (((Domain)baseTypeDom).BaseType == eDBType.DATETIME)


				){ 

 
					return true;


				} 
			}
			else if((refType is Artech.Genexus.Common.Objects.Attribute))
			{

				Artech.Genexus.Common.Objects.Attribute attTypeAtt = refType as Artech.Genexus.Common.Objects.Attribute;
				if ( (((Artech.Genexus.Common.Objects.Attribute)attTypeAtt).Type == eDBType.DATE)
                                                || (((Artech.Genexus.Common.Objects.Attribute)attTypeAtt).Type == eDBType.DATETIME)


				){ 

 
					return true;


				} 
			}			
		}	
		return false;
	}

	// Returns either the plain defaultTheme string or a ClassType built in the model, which is why
	// the return type is object. The data type is checked before the control kind. A DATETIME item
	// shown as a check box therefore still gets dateTimeTheme, and only non-date items shown as a
	// check box or radio button get checkBoxTheme.
	internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
	{       

			SDTItem item = GetSDTFromReference(SDT).Item(FieldSpecifier) as SDTItem;
			// An entry that is not an SDTItem falls back to the unwrapped default theme string
			// rather than a ClassType.
			if (item == null)
				return defaultTheme;
				var dataType = item.Type;
				switch (dataType)
				{
					case eDBType.DATE:
						return new ClassType(model, dateTheme);
					case eDBType.DATETIME:
						return new ClassType(model, dateTimeTheme);
					default:
						if(IsControlInfo(LanviRaControlType_Enum.CheckBox) || IsControlInfo(LanviRaControlType_Enum.RadioButton))
						{
							return new ClassType(model, checkBoxTheme);
						}
						// Non-date items with any other control fall through to the defaultTheme
						// string after the switch.
						break;
				}

		return defaultTheme;
	}
	// Picks the description text block class by checking, in order: the abstract generator always
	// uses "Label"; nodes inside filters use TextBlock_FilterDesc; attributes under a
	// multiple-selection or grid node use TextBlock_BoxTitle; everything else uses
	// TextBlock_TrnAttDesc. For the three TextBlock classes, a DescriptionLayout of "Top" appends
	// "_Block", so a filter description laid out on top becomes "TextBlock_FilterDesc_Block".
	private ClassType GetDefaultDescriptionThemeValue()
	{
		if ((Instance.WebForm as WebFormNode).Generator == WebFormGenerators_Enum.Abstract)
		return new ClassType(Instance.Model, "Label");
		// The filter check comes before the attributes-section lookup, so a node inside filters
		// never reaches the BoxTitle rules.
		if (this.IsInsideParentType<FiltersNode>())
		{
			return new ClassType(Instance.Model, string.Format("TextBlock_FilterDesc{0}", (DescriptionLayout.Equals("Top") ? "_Block" : "")));
		}

		var node = base.GetParent<AttributesNode>();
		if (node != null)
		{
		if (node.Parent is MultipleSelectionNode)
			return new ClassType(Instance.Model, string.Format("TextBlock_BoxTitle{0}", (DescriptionLayout.Equals("Top") ? "_Block" : "")));
		if (node.Parent is BaseGridNode)
			return new ClassType(Instance.Model, string.Format("TextBlock_BoxTitle{0}", (DescriptionLayout.Equals("Top") ? "_Block" : "")));
		}
	
		return new ClassType(Instance.Model, string.Format("TextBlock_TrnAttDesc{0}", (DescriptionLayout.Equals("Top") ? "_Block" : "")));
	}
	// Builds the description text block named from the "TextBlock_var_{InternalName}" pattern
	// declared on the class, so InternalName "Amount" gives "TextBlock_var_Amount". When the field
	// is editable and required, a second block, "TextBlock_var_Required_Amount", holding
	// RequiredSymbol is appended. Null themes become an empty class string.
	public string GenerateWebDescription
	{
	
	get
	{
	
return Artech.Genexus.Common.Helpers.WebForm.TextBlock("TextBlock_var_{InternalName}".Replace("{InternalName}", InternalName), (DescriptionTheme == null ? string.Empty : DescriptionTheme.ToString()), Description) + 
				((!Readonly && Required) ? Artech.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("TextBlock_var_Required_{0}", InternalName), (RequiredSymbolTheme == null ? string.Empty : RequiredSymbolTheme.ToString()), RequiredSymbol) : string.Empty);

	}
	}
	// The grid path returns a single GridVariable whose caption carries " *" for editable required
	// fields, so Description "Amount" becomes "Amount *". The other path concatenates the left
	// text block, the variable control and the right text block in that order.
	public string GetWebForm(WebFormPart webFormPart)
	{

	string gridClassName;
	Dictionary<string,object> properties;
	// Only a direct GridColumnsNode parent selects the column layout; any other parent uses the
	// attributes-section layout.
	if ((Parent is GridColumnsNode))
    {
	
	GetPropertiesForGridVariable(out properties, out gridClassName);
	// Runs after the grid dictionary is built so the invite message, line limit and tooltip are
	// added to the same bag passed to GridVariable.
	AppendWebFormSpecificProperties(properties);
	return Artech.Genexus.Common.Helpers.WebForm.GridVariable(
	GetVariableSDT(),
	gridClassName,
	string.Format("{0}{1}", Description, !Readonly && Required  ? " *" : ""), 
	Visible,
	(ControlInfo)null,
	properties);
	}

	
	var result = new System.Text.StringBuilder();
	// Left and right text blocks are emitted only for non-empty text, and their names follow the
	// "{InternalName}_var_LeftText" and "{InternalName}_var_RightText" control patterns.
	if (!string.IsNullOrEmpty(LeftText))
		result.Append(Artech.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("{0}_var_LeftText", InternalName), (LeftTextTheme == null ? string.Empty : LeftTextTheme.ToString()), LeftText));

	

	Dictionary<string,object> properties1;
	string theme;
	//get the properties and controlname from the Variable idx
	
	GetPropertiesForAttributesSectionVariable(out properties1, out theme);
	// Must follow GetPropertiesForAttributesSectionVariable, which creates the dictionary as an
	// out parameter.
	AppendWebFormSpecificProperties(properties1);
	result.Append(Artech.Genexus.Common.Helpers.WebForm.Variable(GetVariableSDT(), theme, (ControlInfo)null, properties1));


	if (!string.IsNullOrEmpty(RightText))
	
		result.Append(Artech.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("{0}_var_RightText", InternalName), (RightTextTheme == null ? string.Empty : RightTextTheme.ToString()), RightText));


	return result.ToString();

	}

	// Invite message and line limit are set only for editable fields, and through the indexer, so
	// they replace any value already in the bag. The tooltip is applied even to read-only fields
	// but is added with Add, which throws ArgumentException if "title" is already present.
	private void AppendWebFormSpecificProperties(Dictionary<string,object> properties)
         {
             if(!this.Readonly && !string.IsNullOrEmpty(this.InviteMessage))
             {
                 properties["invitemsg"] = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.InviteMessage);
             }
             // Zero or a negative count leaves the line limit out entirely.
             if (!this.Readonly && this.MaxNumbersOfLines > 0)
             {
                 properties["MaxTextNumberLines"] = this.MaxNumbersOfLines;
             }

             if (!string.IsNullOrEmpty(this.Tooltip))
             {
                 properties.Add("title", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.ParseQuotesInText(this.Tooltip));
             }
         }

	// Fills the attributes-section keys (ReadOnly, AutoResize, FieldSpecifier, ControlName,
	// GxFormat) and returns the node's theme as a string, empty when Theme is null. Width and
	// height are sent only when AutoResize is off and the values are non-empty, because an
	// auto-resizing control takes its size from content.
	private void GetPropertiesForAttributesSectionVariable(out Dictionary<string,object> properties, out string themeStr)
	{
	ControlInfoNode ciNode;
	properties = new Dictionary<string, object>();
	properties.Add("ReadOnly", Readonly);
	properties.Add("AutoResize", AutoResize);

	properties.Add("FieldSpecifier", FieldSpecifier);
	properties.Add("ControlName", GetControlName("Variable"));

	if (!AutoResize)
	{
	if (!string.IsNullOrEmpty(Width))
		properties.Add("GxWidth", Width);

	if (!string.IsNullOrEmpty(Height))
		properties.Add("GxHeight", Height);
	}

	// The enum's type converter turns Format into its member name string, which is the form the
	// web form helper receives.
	properties.Add("GxFormat", TypeDescriptor.GetConverter(typeof(SDTVariableNode.Format_Enum)).ConvertToString(Format));

	// ControlInfo settings are merged after the base keys and receive the same theme string that
	// is returned through themeStr.
	if( (ciNode = GetChildNode("ControlInfo") as ControlInfoNode) != null)    
	{   
		Jalnora.SELDAZO.Common.ControlInfoHelpers.ControlInfoPropertiesHelper.ControlInfoProperties(ciNode, properties, this.Theme == null ? string.Empty : this.Theme.ToString());
	}

	themeStr = Theme == null ? string.Empty : Theme.ToString();
	}


	// Same idea as the attributes-section builder but with column keys (ColReadOnly,
	// ColAutoResize, ColWidth) and an unprefixed "Height". The field specifier comes from
	// GetFieldSpecifier() instead of the FieldSpecifier property.
	private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
	{
	ControlInfoNode ciNode;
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

	// themeStr is computed before the ControlInfo merge because that call needs it. ReturnOnClick
	// is added first as well, so it is already in the bag the merge sees.
	themeStr = Theme == null ? string.Empty : Theme.ToString();
	properties.Add("ReturnOnClick", ReturnOnClick);
	if( (ciNode = GetChildNode("ControlInfo") as ControlInfoNode) != null)

		Jalnora.SELDAZO.Common.ControlInfoHelpers.ControlInfoPropertiesHelper.ControlInfoProperties(ciNode, properties, themeStr);
	}

	// A grid-column parent selects the grid variant, which ignores labelPosition and labelWidth;
	// every other parent passes both to the attributes-section variant.
	public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
	{

	if ((Parent is GridColumnsNode))
	return GetAbstractWebFormForGrid();
	return GetAbstractWebFormForAttributesSection(labelPosition, labelWidth);
	}

	// Supplies null for label position and width, leaving any defaults to the attributes-section
	// variant.
	public string GetAbstractWebForm(WebFormPart webFormPart)
	{
	return GetAbstractWebForm(webFormPart, null,null);

	}
}}
