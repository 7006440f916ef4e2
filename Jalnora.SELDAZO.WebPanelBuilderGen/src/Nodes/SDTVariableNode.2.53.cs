/*
 * Supplies the default value of each property of a node bound to a field of a structured data type
 * (SDT), as one part of a partial class. GetDefaultValue switches on the property name. It builds
 * each default from the property bag, the node's parents, the designer settings of the enclosing
 * FormDesignerPart, or the knowledge-base object a reference points to. Its return value says
 * whether the out value should be used. Two private helpers find the SDT item the bag points to
 * and test whether a based-on reference is typed as an image, and the AlternateText case combines
 * them.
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
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// All the generators of Variable nodes
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.SystemVariable, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.SystemVariable, "S_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.SystemVariable, "GridKey_{InternalName}", true)]

	// All the generators of Controls
	[ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.SystemVariable, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.SystemVariable, "{InternalName}_var_RightText", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.SystemVariable, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.SystemVariable, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.SystemVariable, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Control, ControlVisibilityType_Enum.SystemVariable, "SDTVar_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.SystemVariable, "{InternalName}_var_LeftText", true)]
	[ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.SystemVariable, "Table_Container_{InternalName}", true)]

	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT",  typeof(LanviRa.Resources.Icons),
			InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.SystemVariable, "IsVisibleSDTVar_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty,
		INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// Answers one property per call and throws for a name with no case, so any new property of
		// this node needs a case here.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				// Inside a grid column, or with no BasedOn, size is empty; otherwise it reads
				// GxWidth or GxHeight from the object BasedOn names.
				case "Width":
				case "Height":
					BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
					if (basedOn == null || this.Parent is GridColumnsNode)
					{
						value = "";
						return true;
					}
					KBObject bo = this.Model.Objects.Get(basedOn.Reference);
					value = bo.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
					return true;
				case "Description":
					value = "";
					// Any exception from the field lookup makes the method return false with a
					// null value, and an empty description also returns false, so only a non-empty
					// description counts.
					SDT descriptionSdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
					if (descriptionSdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
					{
						try
						{
							SDTItem descriptionItem = descriptionSdt.FirstLevelGetByQualifiedName(properties.GetPropertyValue<string>("FieldSpecifier"));
							if (descriptionItem != null)
							{
								value = descriptionItem.Description;
							}
						}
						catch (System.Exception)
						{
							value = null;
							return false;
						}
					}
					return !string.IsNullOrEmpty((string)value);
				case "SDT":
					// The SDT comes from the parent chain; the level found with it is discarded
					// here.
					value = GetParentSDTAndLevel(this, out _);
					return (value != null);
				case "FieldSpecifier":
					string level = string.Empty;
					// With level "Items" and Field "Name" the result is "Items.Name"; with no
					// level it is just "Name".
					GetParentSDTAndLevel(this, out level);
					if (!string.IsNullOrEmpty(level))
					{
						value = string.Concat(level, ".", properties.GetPropertyValue<string>("Field"));
					}
					else
					{
						value = properties.GetPropertyValue<string>("Field");
					}
					return (value != null);
				case "RequiredSymbol":
					// The required-symbol settings come from the enclosing FormDesignerPart, and
					// the next case reuses the same local.
					var settings = GetParent<FormDesignerPart>().GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.RequiredNodes;
					return (value != null);
				case "RequiredSymbolTheme":
					settings = GetParent<FormDesignerPart>().GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.RequiredNodesTheme;
					return (value != null);
				case "Readonly":
					value = true;
					return true;
				case "Theme":
					// This is an exact type check, unlike the is-test in the Width case, so a
					// subclass of GridColumnsNode falls through to the checks below.
					if (this.Parent.GetType() == typeof(GridColumnsNode))
					{
						// Reads the node's own SDT and FieldSpecifier properties rather than the
						// bag, and picks the image grid class only for IMAGE-typed fields.
						SDTItem columnItem = GetSDTFromReference(SDT).FirstLevelGetByQualifiedName(FieldSpecifier);
						if (columnItem != null && columnItem.Type == eDBType.IMAGE)
						{
							value = new ClassType(this.Model, "Attribute_Image_Grid");
						}
						else
						{
							value = new ClassType(this.Model, "Attribute_Grid");
						}
						return true;
					}
					AttributesNode attributesNode = GetParent<AttributesNode>();
					// Attributes listed under a grid or a multiple-selection node share one box
					// class.
					if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
					{
						value = new ClassType(this.Model, "Attribute_Box");
					}
					else
					{
						value = GetDefaultThemeForItem(this.Model, "Attribute_Trn", "Attribute_TrnDate", "Attribute_TrnDateTime", "CheckBoxAttribute");
					}
					return true;
				case "AutoResize":
					BasedOnReference autoResizeBasedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
					if (autoResizeBasedOn == null)
					{
						value = true;
						return true;
					}
					KBObject autoResizeObject = this.Model.Objects.Get(autoResizeBasedOn.Reference);
					// With no BasedOn, AutoResize defaults to true; otherwise it copies the
					// based-on object's setting.
					value = autoResizeObject.GetPropertyValue<bool>("AutoResize");
					return true;
				case "ShowInMedium":
					// Visibility cascades downward, with Medium following Large and Small
					// following Medium; the bool is boxed, so value is never null and these cases
					// return true.
					value = (object)properties.GetPropertyValue<bool>("ShowInLarge");
					return (value != null);
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return (value != null);
				case "ShowInExtraSmall":
					// Extra-small visibility defaults to true only for the first child of the
					// parent.
					value = this.Parent.Nodes.First() == this;
					return true;
				case "RightTextTheme":
					// Any generator class other than the enum's default value gets the TextBlock
					// side-text class, and the default gets SideLabel.
					if ((GetParent<FormDesignerPart>().Web as WebFormNode).GeneratorClass != default(WebFormGenerators_Enum))
					{
						value = new ClassType(this.Model, "TextBlock_RightText");
					}
					else
					{
						value = new ClassType(this.Model, "SideLabel");
					}
					return (value != null);
				case "LeftTextTheme":
					if ((GetParent<FormDesignerPart>().Web as WebFormNode).GeneratorClass != default(WebFormGenerators_Enum))
					{
						value = new ClassType(this.Model, "TextBlock_LeftText");
					}
					else
					{
						value = new ClassType(this.Model, "SideLabel");
					}
					return (value != null);
				case "DescriptionTheme":
					value = GetDefaultDescriptionThemeValue();
					return true;
				case "AlternateText":
					value = null;
					// Alternate text is offered only for image fields and reuses the Description
					// property; any other field returns false.
					SDTItem item = PropertyToSDTITem(properties);
					if (item != null && IsImageVariable(item.BasedOn, this.Model))
					{
						value = properties.GetPropertyValue<string>("Description");
					}
					return value != null;
				default:
					// The message carries the property name and the node, so an unknown property
					// shows where it came from.
					throw new WebPanelDesignerException(string.Format("PROP_NO_DEF_VALUE_DEFINED {0} {1}", propertyName, this));
			}
		}

		// Returns null when the bag has no resolvable SDT or no FieldSpecifier; otherwise it looks
		// the field up by its qualified name.
		private SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			SDT sdt;

			sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));

			if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
			{
				return sdt.FirstLevelGetByQualifiedName(properties.GetPropertyValue<string>("FieldSpecifier"));
			}

			return null;
		}

		// Returns false for a null reference, for a reference that resolves to nothing, and for an
		// object that is neither a Domain nor an Attribute.
		private bool IsImageVariable(Jalnora.Genexus.Common.CustomTypes.BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef == null)
			{
				return false;
			}

			KBObject basedOn;
			basedOn = model.Objects.Get(basedOnRef);
			if (basedOn == null)
			{
				return false;
			}

			Domain domain;
			eDBType tipo;

			// A domain's type is checked before an attribute's, and whichever matches gives the
			// type compared with IMAGE.
			domain = (basedOn as Domain);
			if(domain != null)
			{
				tipo = domain.Type;
			}
			else
			{
				Jalnora.Genexus.Common.Objects.Attribute attribute;
				attribute = (basedOn as Jalnora.Genexus.Common.Objects.Attribute);
				if(attribute != null)
				{
					tipo = attribute.Type;
				}
				else
				{
					return false;
				}
			}
			return tipo == eDBType.IMAGE;
		}
	}
}
