/*
 * Supplies the design-time default values for the properties of an SDT variable node in a web
 * panel designer. GetDefaultValue picks a branch by property name, sets the out value, and returns
 * whether that value should be used as the default. Some defaults are built from other properties
 * of the same bag. ShowInSmall follows ShowInMedium, which follows ShowInLarge. FieldSpecifier is
 * made from the parent level and Field, and Description and AlternateText are read from the SDT or
 * transaction item that FieldSpecifier names. The private helpers turn the property bag into a
 * structure item and test whether its base type is an image.
 */
using System;
using System.Linq;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Types;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers.Reference;
using Jalnora.Common.Resources;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Folders;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Packages;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Mappings;
using Jalnora.Genexus.Common.Clients;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Entities;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common.Exceptions;
using Jalnora.Genexus.Common.Factories;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Helpers.ExportMetadata;
using Jalnora.Genexus.Common.KB;
using Jalnora.Genexus.Common.Messages;
using Jalnora.Genexus.Common.Messages.Compiler;
using Jalnora.Genexus.Common.Messages.ErrorList;
using Jalnora.Genexus.Common.Messages.ExportImport;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Patterns;
using Jalnora.Genexus.Common.Objects.Properties;
using Jalnora.Genexus.Common.Outputs;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Services.Builders;
using Jalnora.Genexus.Common.Services.Builders.Assembler;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Messages;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every control, variable and method name below contains the {InternalName} placeholder, so
	// each node's generated names are derived from its own internal name.
	[NodeDefinition("SDTVariable", false, "SDT", InternalNameVisible = true, InternalNameDescription = "Control Name", CaptionProperties = "Field", ImageProperties = "ElementRelativePosition:Visible:Required", ShowInternalNamePropertyAfter = "Field")]
	[IconDef("SDT")]
	[IconDef("SDTItemSameRow")]
	[IconDef("SDTItemSameRowRequired")]
	[IconDef("SDTItemRequired")]
	[IconDef("InvisibleSDTItem")]
	[ControlDef("Variable", ControlType_Enum.VariableValueContainer, ControlVisibilityType_Enum.Disabled, "{InternalName}",
	 true,
	 new string[] { "SDTVar_{InternalName}" }
	)]
	[ControlDef("GridSettingsContainer",ControlType_Enum.VariableValueContainer,ControlVisibilityType_Enum.Disabled,"{InternalName}_GridSettingsContainer", true)]
	[ControlDef("Label", ControlType_Enum.VariableValueContainer, ControlVisibilityType_Enum.Disabled, "TextBlock_var_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.VariableValueContainer, ControlVisibilityType_Enum.Disabled, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.VariableValueContainer, ControlVisibilityType_Enum.Disabled, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.VariableValueContainer, ControlVisibilityType_Enum.Disabled, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.VariableValueContainer, ControlVisibilityType_Enum.Disabled, "{InternalName}_var_RightText", true)]
	[ControlDef("TableContainer", ControlType_Enum.VariableValueContainer, ControlVisibilityType_Enum.Disabled, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.VariableValueContainer, ControlVisibilityType_Enum.Disabled, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.VariableValueContainer, ControlVisibilityType_Enum.Disabled, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Disabled, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.Disabled, "{InternalName}_MatchCount", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Disabled, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Disabled, "S_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Disabled, "GridKey_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Disabled, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Disabled, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Disabled, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Disabled, "{InternalName}_SourceDPItem", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.Disabled, "{InternalName}_Iterator", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Disabled, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.FunctionCall, MethodVisibilityType_Enum.Disabled, "&{InternalName}.CreateItem", true)]
	public partial class SDTVariableNode : BaseDesignerNode,
			IElementRelativePosition,
			Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator,
			Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator,
			Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty,
			Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue,
			IGridSDTVariableNode,
			IGridItem,
			Jalnora.SELDAZO.ObjectDesigner.Interop.IGetAvailableConditionalColumnClasses,
			Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn,
			Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator,
			Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGenerator,
			Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator,
			Jalnora.SELDAZO.Common.IStandardGridDataColumn,
			Jalnora.SELDAZO.Common.IStandardGridColumn
	{
		// Returning false tells the caller that no usable default was found, even though value has
		// been assigned. A property name that no branch handles ends in the exception at the
		// bottom rather than a false result.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "ShowInSmall")
			{
				// This chains with the ShowInMedium branch below. With ShowInLarge true and
				// nothing else set, ShowInMedium and then ShowInSmall both default to true.
				value = properties.GetPropertyValue<bool>("ShowInMedium");
				return true;
			}
			if (propertyName == "SDT")
			{
				string field;
				// Only the parent SDT reference is kept here and the level string is thrown away.
				// The result is false when no parent SDT is found.
				value = this.GetParentSDTAndLevel(out field);
				return value != null;
			}

			if (propertyName == "Description")
			{
				value = string.Empty;
				// Without a FieldSpecifier the value stays empty, so the method returns false.
				string fieldSpecifier = properties.GetPropertyValue<string>("FieldSpecifier");
				if (fieldSpecifier != null)
				{
					// The referenced structure can be an SDT or a transaction, and the item is
					// looked up differently for each.
					KBObject structureObject = this.GetSDTObjectFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
					SDT sdt = structureObject as SDT;
					if (sdt != null)
					{
						var item = sdt.Get(fieldSpecifier);
						// A missing item leaves value null. The String.IsNullOrEmpty check at the
						// end treats that the same as empty text.
						value = item?.Description;
					}
					else
					{
						Transaction transaction = structureObject as Transaction;
						if (transaction != null)
						{
							var trnAttribute = transaction.GetAttribute(fieldSpecifier);
							value = trnAttribute?.Attribute?.Description;
						}
					}
				}
				// Description counts as a default only when the lookup produced non-empty text.
				return !String.IsNullOrEmpty((string)value);
			}

			if (propertyName == "AlternateText")
			{
				value = null;
				// Alternate text applies only to items based on an image domain or image
				// attribute, and it copies the item's Description. For any other item the value
				// stays null and the result is false.
				SDTItem element = PropertyToSDTITem(properties);
				if (element != null && IsImageVariable(element.BasedOn, this.Part.Model))
				{
					value = properties.GetPropertyValue<string>("Description");
				}
				return value != null;
			}

			if (propertyName == "Readonly")
			{
				// SDT variable nodes are read-only by default, with no exceptions.
				value = true;
				return true;
			}

			if (propertyName == "FieldSpecifier")
			{
				string level;
				// Only the level output matters here; the returned SDT reference is not used.
				this.GetParentSDTAndLevel(out level);
				if (!String.IsNullOrEmpty(level))
				{
					// For example, level "Customer" and Field "Name" give "Customer.Name". In this
					// branch the concatenation is never null, so the result is true even when
					// Field is unset.
					value = level + "." + properties.GetPropertyValue<string>("Field");
				}
				else
				{
					// With no level the FieldSpecifier is just Field, so an unset Field makes this
					// default unavailable.
					value = properties.GetPropertyValue<string>("Field");
				}
				return value != null;
			}

			if (propertyName == "RequiredSymbolTheme")
			{
				WebPanelDesignerSettings settings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
				// The responsive required-label class is used only when the designer settings use
				// the ResponsiveLine layout. Every other layout gets the standard class.
				value = settings.WebpanelLineLayout == ObjectDesigner.Interop.LineLayout_Enum.ResponsiveLine ? WebPanelDesignerSettings.RESPONSIVE_REQUIRED_LABEL_CLASS_VARIABLE : WebPanelDesignerSettings.REQUIRED_LABEL_CLASS_VARIABLE;
				return (value != null);
			}

			if (propertyName == "RequiredSymbol")
			{
				WebPanelDesignerSettings settings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
				value = settings.RequiredSymbol;
				return (value != null);
			}

			if (propertyName == "DescriptionTheme")
			{
				value = this.GetDefaultDescriptionThemeValue();
				return true;
			}

			if (propertyName == "LeftTextTheme")
			{
				// Any generator other than Classic gets the dedicated left-text class. The Classic
				// generator falls back to the shared SideLabel class.
				if ((this.Part.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Classic)
				{
					value = new ObjectDesigner.Types.ClassType(this.Part.Model, "TextBlock_LeftText");
				}
				else
				{
					value = new ObjectDesigner.Types.ClassType(this.Part.Model, "SideLabel");
				}
				return value != null;
			}

			if (propertyName == "RightTextTheme")
			{
				// Follows the same rule as the LeftTextTheme branch, but uses the right-text
				// class.
				if ((this.Part.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Classic)
				{
					value = new ObjectDesigner.Types.ClassType(this.Part.Model, "TextBlock_RightText");
				}
				else
				{
					value = new ObjectDesigner.Types.ClassType(this.Part.Model, "SideLabel");
				}
				return value != null;
			}

			if (propertyName == "ShowInMedium")
			{
				// ShowInMedium inherits from ShowInLarge, and ShowInSmall in turn inherits from
				// ShowInMedium.
				value = properties.GetPropertyValue<bool>("ShowInLarge");
				return true;
			}
			if (propertyName == "ShowInExtraSmall")
			{
				// Only the first item of the parent's collection is shown at extra-small size by
				// default. Every later sibling defaults to false.
				value = (bool)(this.Parent.Items.First() == this);
				return true;
			}

			if (propertyName == "DatePicker")
			{
				// The date picker is on unless the KB object's property is exactly "No", so an
				// unset (null) value also turns it on.
				value = this.Part.KBObject.GetPropertyValue<string>("idUSE_WEB_DATEPICKER") != "No";
				return true;
			}

			if (propertyName == "Theme")
			{
				// This compares the exact runtime type, so a subclass of GridColumnsNode does not
				// take this branch.
				if (this.Parent.GetType() == typeof(GridColumnsNode))
				{
					// An item whose type is IMAGE gets the image grid class. Every other item, and
					// a lookup that returns null, gets the plain grid attribute class.
					var structureItem = StructureObject.GetItem(FieldSpecifier);
					if (structureItem != null && structureItem.Type == eDBType.IMAGE)
					{
						value = new ObjectDesigner.Types.ClassType(this.Part.Model, "Attribute_Image_Grid");
					}
					else
					{
						value = new ObjectDesigner.Types.ClassType(this.Part.Model, "Attribute_Grid");
					}
					return true;
				}

				AttributesNode parent = this.GetParent<AttributesNode>();
				// An item inside an attributes node whose own parent is a grid or a
				// multiple-selection node uses the boxed style. Everything else gets a
				// data-type-dependent theme from the four candidate classes.
				if (parent != null && (parent.Parent is BaseGridNode || parent.Parent is MultipleSelectionNode))
				{
					value = new ObjectDesigner.Types.ClassType(this.Part.Model, "Attribute_Box");
				}
				else
				{
					value = GetDefaultThemeForItem(this.Part.Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
				}
				return true;
			}

			// Reached for any property name not handled above. The exception message includes the
			// property name and the node's full path.
			throw new WebPanelDesignerException(StructureSR.UnexpectedCase(propertyName, this.FullPath));
		}
		// Returns null when the SDT reference does not resolve to an SDT, for example when it is a
		// transaction, or when FieldSpecifier is unset.
		private SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			SDT sdt = this.GetSDTObjectFromReference(properties.GetPropertyValue<KBObjectReference>("SDT")) as SDT;
			if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
			{
				return (SDTItem)sdt.Get(properties.GetPropertyValue<string>("FieldSpecifier"));
			}
			return null;
		}

		// Checks whether the item's base object, looked up in the model by id, has the IMAGE data
		// type. Only domains and attributes are examined; any other base object, or a null
		// reference, gives false.
		private bool IsImageVariable(BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef == null)
				return false;
			KBObject basedOnObject = (KBObject)model.Objects.Get(basedOnRef.Id);
			if (basedOnObject is Domain && (basedOnObject as Domain).DataType == eDBType.IMAGE)
				return true;
			if (basedOnObject is Jalnora.Genexus.Common.Objects.Attribute)
				if ((basedOnObject as Jalnora.Genexus.Common.Objects.Attribute).DataType == eDBType.IMAGE)
					return true;
			return false;
		}
	}
}
