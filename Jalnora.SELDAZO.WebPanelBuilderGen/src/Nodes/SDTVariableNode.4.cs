/*
 * Supplies default values for the properties of a designer node bound to an SDT variable, looked
 * up by property name in GetDefaultValue. The values come from the node's parent SDT and level,
 * the KB object's properties, the web panel designer settings and the node's place in the tree.
 * Several defaults read other properties from the same bag (FieldSpecifier reads Field,
 * Description reads SDT and FieldSpecifier, AlternateText reads Description), so they rely on
 * those being resolvable first. Private helpers resolve the SDT item named by the bag and check
 * whether an item's based-on domain or attribute has a bitmap or date type.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Artech Usings
	using System.Linq;
	using System.Runtime.CompilerServices;
	using Artech.Common.Helpers;
	using Artech.Common.Properties;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.CustomTypes;
	using Artech.Genexus.Common.Entities;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts.SDT;
	using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Generator.Resources;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Artech.Architecture.Common.Objects;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	#endregion

	// The control, method and variable definitions below each carry a name template with an
	// {InternalName} placeholder, so their names follow the node's internal name.
	[IconDef("SDT")]
	[IconDef("SDTItem")]
	[IconDef("SDTItemSameRow")]
	[IconDef("SDTItemRequired")]
	[IconDef("SDTItemSameRowRequired")]
	[IconDef("InvisibleSDTItem")]
	[ControlDef("Label", ControlType_Enum.Standard, ControlVisibilityType_Enum.NoneIfHidden, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Standard, ControlVisibilityType_Enum.NoneIfHidden, "{InternalName}", true, new string[] { "SDTVar_{InternalName}" })]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Standard, ControlVisibilityType_Enum.NoneIfHidden, "TextBlock_var_Required_{InternalName}", true)] 
	[ControlDef("LeftText", ControlType_Enum.Standard, ControlVisibilityType_Enum.NoneIfHidden, "{InternalName}_var_LeftText", true)] 
	[ControlDef("RightText", ControlType_Enum.Standard, ControlVisibilityType_Enum.NoneIfHidden, "{InternalName}_var_RightText", true)] 
	[ControlDef("ContextHelpImage", ControlType_Enum.Standard, ControlVisibilityType_Enum.NoneIfHidden, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("TableContainer", ControlType_Enum.Standard, ControlVisibilityType_Enum.NoneIfHidden, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Standard, ControlVisibilityType_Enum.NoneIfHidden, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Standard, ControlVisibilityType_Enum.NoneIfHidden, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.NoneIfHidden, "{InternalName}_ColumnsFilterSection", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.WebPageMethod, MethodVisibilityType_Enum.Public, "&{InternalName}.CreateItem", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.InClass, MethodVisibilityType_Enum.Public, "'{InternalName}_SetValues'", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Public, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Public, "SelectionSummary_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Public, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Public, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Public, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Public, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Public, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Public, "{InternalName}_SourceDPItem", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.Public, "{InternalName}_MatchCount", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.Public, "{InternalName}_Iterator", true)]
	[NodeDefinition("SDTVariable", false, "SDT", CaptionProperties = "Field", ImageProperties = "ElementRelativePosition:Visible:Required", ShowInternalNamePropertyAfter = "Field", InternalNameVisible = true, InternalNameDescription = "Control Name")]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		// Returns true when a usable default was produced into value; a property name with no case
		// here throws instead of returning false.
		[MethodImpl(MethodImplOptions.NoInlining)] 
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Starting at null means each case that returns value != null reports false when
			// nothing was resolved.
			value = null;

			// Declared before the switch because both the SDT and FieldSpecifier cases write it
			// through GetParentSDTAndLevel.
			string sdtLevel;
			switch (propertyName)
			{
				case "Readonly":
					value = true;
					return true;
				case "DatePicker":
					// The date picker is on unless the KB object's property is exactly "No", so a
					// missing (null) property value also yields true.
					value = Part.KBObject.GetPropertyValue<string>("idUSE_WEB_DATEPICKER") != "No";
					return true;
				case "SDT":
					value = GetParentSDTAndLevel(this, out sdtLevel);
					return value != null;
				case "FieldSpecifier":
					GetParentSDTAndLevel(this, out sdtLevel);
					// For example, level "Items" and Field "Name" give "Items.Name"; an empty or
					// null level gives just "Name".
					if (!string.IsNullOrEmpty(sdtLevel))
						value = sdtLevel + "." + properties.GetPropertyValue<string>("Field");
					else
						value = properties.GetPropertyValue<string>("Field");
					return value != null;
				case "Description":
					// Starts as empty so that a null FieldSpecifier, or a structure that is
					// neither an SDT nor a Transaction, makes the case return false.
					value = string.Empty;
					string fieldSpecifier = properties.GetPropertyValue<string>("FieldSpecifier");
					if (fieldSpecifier != null)
					{
						// The SDT reference may resolve to an SDT or to a Transaction, and the
						// field specifier is looked up as an item name or as a transaction
						// attribute respectively.
						KBObject structureObject = GetSDTObjectFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
						SDT sdt = structureObject as SDT;
						if (sdt != null)
						{
							var item = sdt.GetItemByName(fieldSpecifier);
							value = item != null ? item.Description : null;
						}
						else
						{
							Transaction transaction = structureObject as Transaction;
							if (transaction != null)
							{
								var trnAttribute = transaction.GetTransactionAttribute(fieldSpecifier);
								// The null-conditional chain leaves value null when the attribute
								// is not in the transaction, which the check below turns into
								// false.
								value = trnAttribute?.Attribute?.Description;
							}
						}
					}
					return !string.IsNullOrEmpty((string)value);
				case "AlternateText":
					value = null;
					// Alternate text defaults only for items whose based-on domain or attribute is
					// a bitmap, and then it copies the Description property.
					SDTItem sdtItem = PropertyToSDTITem(properties);
					if (sdtItem != null && IsImageVariable(sdtItem.BasedOnDomainReference, Part.Model))
						value = properties.GetPropertyValue<string>("Description");
					return value != null;
				case "Theme":
					// An exact type comparison, so a subclass of GridColumnsNode as parent falls
					// through to the checks below; inside grid columns a bitmap item gets the
					// image grid class and any other item the plain grid class.
					if (Parent.GetType() == typeof(GridColumnsNode))
					{
						var gridItem = StructureObject.GetItem(FieldSpecifier);
						if (gridItem != null && gridItem.Type == eDBType.BITMAP)
							value = new ClassType(Part.Model, "Attribute_Image_Grid");
						else
							value = new ClassType(Part.Model, "Attribute_Grid");
						return true;
					}
					AttributesNode attributesNode = base.GetParent<AttributesNode>();
					// Attributes listed under a grid or a multiple selection node get the box
					// class; anywhere else the class is chosen by GetDefaultThemeForItem from the
					// four names passed in.
					if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
						value = new ClassType(Part.Model, "Attribute_Box");
					else
						value = GetDefaultThemeForItem(Part.Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
					return true;
				case "DescriptionTheme":
					value = GetDefaultDescriptionThemeValue();
					return true;
				case "RequiredSymbolTheme":
					WebPanelDesignerSettings themeSettings = Part.GetSettingsProperties<WebPanelDesignerSettings>();
					value = themeSettings.RequiredSymbolTheme;
					return value != null;
				case "RequiredSymbol":
					WebPanelDesignerSettings symbolSettings = Part.GetSettingsProperties<WebPanelDesignerSettings>();
					value = symbolSettings.RequiredSymbol;
					return value != null;
				case "LeftTextTheme":
					// Non-HTML generators use the TextBlock_LeftText class and the HTML generator
					// uses SideLabel, so this case always returns true once the root node is a
					// WebFormNode.
					if ((Part.RootNode as WebFormNode).UIFactory != WebFormGenerators_Enum.HTML)
						value = new ClassType(Part.Model, "TextBlock_LeftText");
					else
						value = new ClassType(Part.Model, "SideLabel");
					return value != null;
				case "RightTextTheme":
					if ((Part.RootNode as WebFormNode).UIFactory != WebFormGenerators_Enum.HTML)
						value = new ClassType(Part.Model, "TextBlock_RightText");
					else
						value = new ClassType(Part.Model, "SideLabel");
					return value != null;
				case "ShowInMedium":
					// Visibility defaults cascade by size: medium copies large, and small copies
					// medium, so turning off large turns off the smaller sizes unless they are set
					// explicitly.
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "ShowInExtraSmall":
					// Only the first child of the parent is shown on extra-small screens by
					// default.
					value = Parent.Children.First() == this;
					return true;
				default:
					break;
			}
			// Reached only from the default branch, naming the property and the node in the
			// message.
			throw new WebPanelDesignerException(string.Format(MessageIds.ERR_NO_ASIGNABLE_VALUE, propertyName, Name));
		}
		
		// Returns null when the SDT reference does not resolve to an SDT, when FieldSpecifier is
		// null, or when the named item is not an SDTItem.
		[MethodImpl(MethodImplOptions.NoInlining)] 
		private SDTItem PropertyToSDTITem(IPropertyBag properties) 
		{
			SDT sDT = GetSDTObjectFromReference(properties.GetPropertyValue<KBObjectReference>("SDT")) as SDT;
			if (sDT == null)
				return null;

			if (properties.GetPropertyValue<string>("FieldSpecifier") != null)
				return sDT.GetItemByName(properties.GetPropertyValue<string>("FieldSpecifier")) as SDTItem;
			return null;
		}

		// True only when the based-on object is a Domain or an Attribute of type BITMAP; a null
		// reference gives false.
		[MethodImpl(MethodImplOptions.NoInlining)] 
		private bool IsImageVariable(BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef == null)
				return false;
			KBObject basedOnObject = model.Objects.Get(basedOnRef.PartReference.KBObjectReference);
			if (basedOnObject is Domain && ((Domain)basedOnObject).Type == eDBType.BITMAP)
				return true;
			if (basedOnObject is Attribute && ((Attribute)basedOnObject).Type == eDBType.BITMAP)
				return true;
			return false;
		}

		// A Domain whose type is not a date is not an Attribute, so it falls through to false; an
		// Attribute's answer comes straight from the type overload.
		[MethodImpl(MethodImplOptions.NoInlining)] 
		private bool IsDateVariable(BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef != null)
			{
				KBObject kbObject = model.Objects.Get(basedOnRef.PartReference.KBObjectReference);
				Domain domain = kbObject as Domain;
				if (domain != null && IsDateVariable(domain.Type))
					return true;
				Attribute attribute = kbObject as Attribute;
				if (attribute != null)
					return IsDateVariable(attribute.Type);
			}
			return false;
		}
	}	
}
