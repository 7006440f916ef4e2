/*
 * Supplies default values for the designer properties of an SDT field variable node and resolves
 * the SDT item the node points at. GetDefaultValue switches on the property name and fills `value`
 * from several sources: the same property bag, the parent nodes, the web panel designer settings,
 * or the object named by the BasedOn reference. Several defaults read other properties from the
 * bag, so one default can feed the next; for example, Description needs SDT and FieldSpecifier to
 * be resolvable first. The class attributes declare the variables and controls generated for the
 * node, each named from its InternalName.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Linq;
using static System.String;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Protected, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Protected, "S_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.ITextBlockControl, ControlVisibilityType_Enum.Protected, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.ITextBlockControl, ControlVisibilityType_Enum.Protected, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Protected, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.ITextBlockControl, ControlVisibilityType_Enum.Protected, "Table_Container_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("RightText", ControlType_Enum.ITextBlockControl, ControlVisibilityType_Enum.Protected, "{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.ITextBlockControl, ControlVisibilityType_Enum.Protected, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.ITextBlockControl, ControlVisibilityType_Enum.Protected, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.ITextBlockControl, ControlVisibilityType_Enum.Protected, "SDTVar_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.ITextBlockControl, ControlVisibilityType_Enum.Protected, "{InternalName}_var_LeftText", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Protected, "GridKey_{InternalName}", true)]

	public partial class SDTVariableNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// Returning true means `value` holds the default. Several cases return false when the
		// computed value is null or empty, so callers treat that as having no default. Any
		// property name without a case throws.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Readonly":
					value = true;
					return true;
				// Visibility defaults cascade down the breakpoints. If ShowInLarge is false,
				// ShowInMedium defaults to false, and so does ShowInSmall unless ShowInMedium was
				// set explicitly.
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "ShowInExtraSmall":
					// Only the parent's first child is shown at extra-small size by default; every
					// later sibling defaults to false.
					value = this.Parent.Children.First() == this;
					return true;
				case "AutoResize":
					// Without a resolvable based-on reference the field auto-resizes; otherwise it
					// follows the referenced object's AutoResize setting.
					if (properties.GetPropertyValue<BasedOnReference>("BasedOn") == null)
						 value = true;
					else
					{
						// If the referenced full name does not resolve to a KBObject, the default
						// falls back to true, as with no BasedOn at all.
						BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
						KBObject basedOnObject = this.Model.Model.Get(basedOn.ReferencedFullName) as KBObject;
						value = basedOnObject != null ? ((PropertiesObject)basedOnObject).GetPropertyValue<bool>("AutoResize") : true;
					}

					return true;
				case "RequiredSymbol":
					// The symbol comes from the designer settings of the owning FormDesignerPart;
					// a null symbol reports that there is no default.
					WebPanelDesignerSettings settingsProperties2 = ((FormDesignerPart)this.Model).GetSettingsProperties<WebPanelDesignerSettings>();
					value = settingsProperties2.RequiredSymbol;
					return value != null;
				case "RequiredSymbolTheme":
					WebPanelDesignerSettings settingsProperties = ((FormDesignerPart)this.Model).GetSettingsProperties<WebPanelDesignerSettings>();
					value = settingsProperties.RequiredSymbolTheme;
					return value != null;
				case "Theme":
					// This is an exact type comparison, so a parent whose type derives from
					// GridColumnsNode takes the non-grid branch. The Width and Height case uses
					// `is` instead.
					if (this.Parent.GetType() == typeof(GridColumnsNode))
					{
						// This uses the node's own SDT and FieldSpecifier rather than the property
						// bag. A bitmap field gets the image grid class; any other field, or an
						// unresolved one, gets Attribute_Grid.
						SDTItem themeItem = GetSDTFromReference(SDT).Get(FieldSpecifier) as SDTItem;
						if (themeItem != null && themeItem.Type == eDBType.BITMAP)
							value = new ClassType(this.Model.Model, "Attribute_Image_Grid");
						else
							value = new ClassType(this.Model.Model, "Attribute_Grid");
					}
					else
					{
						AttributesNode attributesNode = this.GetParent<AttributesNode>();
						// A field inside an attributes group that belongs to a grid or a
						// multiple-selection node is styled as a box. Otherwise the theme is
						// chosen from the transaction-style classes.
						if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
							value = new ClassType(this.Model.Model, "Attribute_Box");
						else
							value = base.GetDefaultThemeForItem(this.Model.Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
					}

					return true;
				case "LeftTextTheme":
					// With the Abstract generator, both the left and right texts use SideLabel.
					if ((this.Model.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
						 value = (new ClassType(this.Model.Model, "TextBlock_LeftText"));
					else value = (new ClassType(this.Model.Model, "SideLabel"));
					return value != null;
				case "DescriptionTheme":
					value = GetDefaultDescriptionThemeValue();
					return true;
				case "RightTextTheme":
					if ((this.Model.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
						 value = (new ClassType(this.Model.Model, "TextBlock_RightText"));
					else value = (new ClassType(this.Model.Model, "SideLabel"));
					return value != null;
				case "FieldSpecifier":
					// The path prefix is taken from the parent chain. If the prefix is "Customer"
					// and Field is "Name", the default is "Customer.Name"; with an empty prefix it
					// is just "Name".
					GetParentSDTAndLevel(this, out var pathDescription);
					const string dotSeparator = ".";
					if (!IsNullOrEmpty(pathDescription))
						value = pathDescription + dotSeparator + properties.GetPropertyValue<string>("Field");
					else
						value = properties.GetPropertyValue<string>("Field");
					return value != null;
				case "AlternateText":
					value = null;
					// Alternate text defaults only for image-based fields, and then it copies the
					// Description property.
					SDTItem alternateTextItem = PropertyToSDTITem(properties);
					if (alternateTextItem != null && this.IsImageVariable(alternateTextItem.BasedOn, this.Model.Model))
						value = properties.GetPropertyValue<string>("Description");
					return value != null;
				case "SDT":
					// The same parent walk that builds the field path also yields the SDT
					// reference; here the path is discarded.
					value = GetParentSDTAndLevel(this, out _);
					return value != null;
				case "Description":
					value = string.Empty;
					var SDT1 = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
					// Both the SDT and the field specifier must be present before the lookup. If
					// the lookup throws, this case reports no default instead of propagating the
					// exception.
					if (SDT1 != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
					{
						try
						{
							SDTItem SDTItem = SDT1.Get(properties.GetPropertyValue<string>("FieldSpecifier")) as SDTItem;
							if (SDTItem != null)
								value = SDTItem.GXDescription;
						}
						catch (System.Exception)
						{
							value = null;
							return false;
						}
					}
					// An empty description counts as no default. That includes a specifier that
					// names no SDTItem, where value stays string.Empty.
					return !IsNullOrEmpty((string)value);
				case "Width":
				case "Height":
					// Nodes inside grid columns, and fields with no BasedOn, get an empty size
					// string rather than a size taken from an object.
					if (properties.GetPropertyValue<BasedOnReference>("BasedOn") == null || this.Parent is GridColumnsNode)
					{
						value = string.Empty;
						return true;
					}
					BasedOnReference sizeBasedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
					KBObject sizeObject = this.Model.Model.Get(sizeBasedOn.ReferencedFullName) as KBObject;
					// Width maps to GxWidth and Height maps to GxHeight on the referenced object.
					value = ((PropertiesObject)sizeObject).GetPropertyValue<string>(propertyName.Equals("Width") ? "GxWidth" : "GxHeight");
					return true;
			}
			throw new WebPanelDesignerException(string.Format(WebPanelDesignerMessages.PropertyNotSupportedByNode, propertyName, this.GetType()));
		}
		// Resolves the node's SDTItem from the bag's SDT and FieldSpecifier. It returns null when
		// either is missing, or when the specifier resolves to something other than an SDTItem.
		private SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			var SDT = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
			if (SDT == null)
			{
				return null;
			}
			if (properties.GetPropertyValue<string>("FieldSpecifier") == null)
			{
				return null;
			}
			return SDT.Get(properties.GetPropertyValue<string>("FieldSpecifier")) as SDTItem;
		}
		/// <summary>
		/// Checks whether the field is based on an image domain or attribute
		/// </summary>
		/// <returns>True if the field refers to an image domain or attribute, otherwise false</returns>
		private bool IsImageVariable(Jalnora.Genexus.Common.CustomTypes.BasedOnReference basedOnRef, KBModel model)
		{
			// A missing reference, or one that does not resolve to a KBObject, is not treated as
			// an image.
			if (basedOnRef == null)
			{
				return false;
			}

			var field = model.Get(basedOnRef.ReferencedFullName) as KBObject;

			if (field == null)
			{
				return false;
			}

			// Only Domain and Attribute objects are checked for the BITMAP type; any other object
			// kind returns false.
			if (field is Domain)
			{
				return ((Domain)field).Type == eDBType.BITMAP;
			}

			if (field is Jalnora.Genexus.Common.Objects.Attribute)
			{
				return ((Jalnora.Genexus.Common.Objects.Attribute)field).Type == eDBType.BITMAP;
			}
			return false;
		}
	}
}
