/*
 * Supplies default property values for a designer node bound to one field of a structured data
 * type, plus two helpers that resolve that field and test whether it holds an image.
 * GetDefaultValue switches on the property name, and many defaults are read from other entries in
 * the same property bag, from the parent node, from the root web form's generator, or from the
 * designer settings. The "FieldSpecifier" default joins the parent SDT name with "Field". The
 * "Description" and "AlternateText" defaults then look up the SDT item through "SDT" and
 * "FieldSpecifier". Any property name that is not handled throws.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using Artech.Architecture.Common.Objects;
	using Artech.Common.Helpers;
	using Artech.Common.Helpers.Errors;
	using Artech.Common.Properties;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.CustomTypes;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts.SDT;
	using Artech.Genexus.Common.Properties;
	using Jalnora.SELDAZO.CP.Helpers;
	using Jalnora.SELDAZO.CP.SourceUtils;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Generator.Properties;
	using Jalnora.SELDAZO.ObjectDesigner.Helpers;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.PluginHelpers;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
	using System;
	using System.Xml.Serialization;
	using System.Linq;

	// Every control and variable name pattern contains {InternalName}, so each node of this kind
	// gets its own set of generated names.
	[NodeDefinition(@"SDTVariable", false, @"LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), CaptionProperties="SDT:Field", InternalNameDescription=@"Name", InternalNameVisible=false)]
	[ControlDef(@"TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.GenerateIfDefined, @"Table_Container_{InternalName}", true)]
	[ControlDef(@"Label", ControlType_Enum.Label, ControlVisibilityType_Enum.GenerateIfDefined, @"TextBlock_var_{InternalName}", true)]
	[ControlDef(@"LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.GenerateIfDefined, @"{InternalName}_var_LeftText", true)]
	[ControlDef(@"RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.GenerateIfDefined, @"{InternalName}_var_RightText", true)]
	[ControlDef(@"ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.GenerateIfDefined, @"{InternalName}_var_ContextHelpImage", true)]
	[ControlDef(@"RunTimeSelectorTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.GenerateIfDefined, @"RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef(@"Variable", ControlType_Enum.Label, ControlVisibilityType_Enum.GenerateIfDefined, @"SDTVar_{InternalName}", true)]
	[ControlDef(@"RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.GenerateIfDefined, @"TextBlock_var_Required_{InternalName}", true)]
	[VariableDef(@"IsVisibleSDTVariable", VariableVisibilityType_Enum.Hidden, @"IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef(@"RowSelectionVariable", VariableVisibilityType_Enum.Hidden, @"S_{InternalName}", true)]
	[VariableDef(@"GridKeySDT", VariableVisibilityType_Enum.Hidden, @"GridKey_{InternalName}", true)]
	[VariableDef(@"SelectionSummaryVariable", VariableVisibilityType_Enum.Hidden, @"SelectionSummary_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses
	{
		// The return value says whether the computed value should be used as the default. The
		// value is assigned on every path that returns.
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch(propertyName)
			{
				case "AlternateText":
				{
					value = null;
					// Alternate text falls back to the field description only for image-typed
					// fields. Any other field leaves the value null and returns false.
					SDTItem sdtItem = PropertyToSDTITem(properties);
					if(sdtItem != null && IsImageVariable((Jalnora.Genexus.Common.CustomTypes.BasedOnReference)sdtItem.BasedOn, this.Model))
					{
						value = properties.GetPropertyValue<String>("Description");
					}
					return value != null;
				}
				case "Description":
				{
					value = "";
					// If the SDT or the field specifier is missing, the value stays "" and the
					// method returns false, because the final check rejects empty strings.
					SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
					if(sdt != null && properties.GetPropertyValue<String>("FieldSpecifier") != null)
					{
						try
						{
							// If resolving the part throws, the exception is treated as "no
							// default" rather than passed on.
							SDTItem sdtItem = (SDTItem)sdt.GetPart(properties.GetPropertyValue<String>("FieldSpecifier"));
							if(sdtItem != null)
							{
								value = sdtItem.Description;
							}
						}
						catch(System.Exception)
						{
							value = null;
							return false;
						}
					}
					return !String.IsNullOrEmpty((String)value);
				}
				case "LeftTextTheme":
				{
					// The HTML generator uses SideLabel for both side texts. Every other generator
					// gets a side-specific text block class.
					value = (this.Parent.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.HTML ? new ClassType(this.Model, "TextBlock_LeftText") : new ClassType(this.Model, "SideLabel");
					return value != null;
				}
				case "RightTextTheme":
				{
					value = (this.Parent.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.HTML ? new ClassType(this.Model, "TextBlock_RightText") : new ClassType(this.Model, "SideLabel");
					return value != null;
				}
				case "DescriptionTheme":
				{
					value = this.GetDefaultDescriptionThemeValue();
					return true;
				}
				case "FieldSpecifier":
				{
					String sdtName = String.Empty;
					GetParentSDTAndLevel(this, out sdtName);
					// For example, parent SDT "Customer" with Field "Name" gives "Customer.Name".
					// When there is no parent SDT name, the result is just "Name".
					value = !String.IsNullOrEmpty(sdtName) ? String.Concat(sdtName, ".", properties.GetPropertyValue<String>("Field")) : properties.GetPropertyValue<String>("Field");
					return value != null;
				}
				case "SDT":
				{
					String sdtName;
					// Only the returned SDT is used here, and a null result means there is no
					// default.
					value = GetParentSDTAndLevel(this, out sdtName);
					return value != null;
				}
				case "RequiredSymbol":
				{
					// The default symbol and its theme come from the settings that the parent node
					// exposes.
					WebPanelDesignerSettings settings = this.Parent.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.DefaultRequiredSymbol;
					return value != null;
				}
				case "RequiredSymbolTheme":
				{
					WebPanelDesignerSettings settings = this.Parent.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.DefaultRequiredSymbolTheme;
					return value != null;
				}
				case "Theme":
				{
					// The exact type comparison means only a direct GridColumnsNode parent takes
					// this branch. Subclasses do not.
					if(this.GetParent().GetType() == typeof(GridColumnsNode))
					{
						SDTItem sdtItem = (SDTItem)GetSDTFromReference(this.SDT).GetPart(this.FieldSpecifier);
						// Inside grid columns, image fields get their own grid class, and every
						// other field type gets Attribute_Grid.
						if(sdtItem != null && sdtItem.Type == eDBType.DBIMAGE)
						{
							value = new ClassType(this.Model, "Attribute_Image_Grid");
							return true;
						}
						value = new ClassType(this.Model, "Attribute_Grid");
						return true;
					}
					AttributesNode attributesNode = this.GetParent<AttributesNode>();
					// Fields under an attributes block belonging to a grid or multiple-selection
					// node use the box style.
					if(attributesNode != null && (attributesNode.GetParent() is BaseGridNode || attributesNode.GetParent() is MultipleSelectionNode))
					{
						value = new ClassType(this.Model, "Attribute_Box");
						return true;
					}
					// Any other placement passes the generic, date, datetime and checkbox class
					// names to GetDefaultThemeForItem, which picks one of them for this item.
					value = this.GetDefaultThemeForItem(this.Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
					return true;
				}
				case "Width":
				case "Height":
				{
					Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference basedOn = properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn");
					// With no based-on object, or inside grid columns, width and height default to
					// an empty string.
					if(basedOn == null || this.GetParent() is GridColumnsNode)
					{
						value = "";
						return true;
					}
					KBObject basedOnObject = KBObject.Get(this.Model, basedOn.ObjectKey);
					// Otherwise the size is copied from the based-on object's GxWidth or GxHeight
					// property.
					value = basedOnObject.GetPropertyValue<String>(propertyName == "Width" ? "GxWidth" : "GxHeight");
					return true;
				}
				case "Readonly":
				{
					value = true;
					return true;
				}
				case "ShowInMedium":
				{
					// Visibility cascades downward: Medium follows Large, and Small follows
					// Medium. So setting only ShowInLarge to false also hides the node in medium
					// and small layouts, unless those are set explicitly.
					value = properties.GetPropertyValue<Boolean>("ShowInLarge");
					return true;
				}
				case "ShowInSmall":
				{
					value = properties.GetPropertyValue<Boolean>("ShowInMedium");
					return true;
				}
				case "ShowInExtraSmall":
				{
					// Only the first child of the parent is shown at extra-small size by default.
					value = this.GetParent().Children.First() == this;
					return true;
				}
				case "AutoResize":
				{
					Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference basedOn = properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn");
					// AutoResize is inherited from the based-on object and defaults to true when
					// there is none.
					value = basedOn != null ? KBObject.Get(this.Model, basedOn.ObjectKey).GetPropertyValue<bool>("AutoResize") : true;
					return true;
				}
				default:
				{
					// Reaching this branch means the caller asked for a property that this switch
					// does not handle.
					throw new WebPanelDesignerException(String.Format(StrKeys.UnkMethodError, propertyName, this.GetType()));
				}
			}
		}

		// Returns null when the property bag has no resolvable SDT or no field specifier.
		// Otherwise it returns the part that the specifier names.
		private SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			SDT sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
			if(sdt != null)
			{
				if(properties.GetPropertyValue<String>("FieldSpecifier") != null)
				{
					return (SDTItem)sdt.GetPart(properties.GetPropertyValue<String>("FieldSpecifier"));
				}
			}
			return null;
		}

		// Returns true only when the reference resolves to a Domain or an Attribute whose DBType
		// is image. A null reference or any other object kind gives false.
		private bool IsImageVariable(Jalnora.Genexus.Common.CustomTypes.BasedOnReference basedOnRef, KBModel model)
		{
			if(basedOnRef != null)
			{
				KBObject domOrType = basedOnRef.GetObject(model);
				if(domOrType is Domain)
				{
					if(((Domain)domOrType).DBType == eDBType.DBIMAGE)
						return true;
				}
				else if(domOrType is Jalnora.Genexus.Common.Objects.Attribute)
				{
					if(((Jalnora.Genexus.Common.Objects.Attribute)domOrType).DBType == eDBType.DBIMAGE)
						return true;
				}
			}
			return false;
		}
	}
}
