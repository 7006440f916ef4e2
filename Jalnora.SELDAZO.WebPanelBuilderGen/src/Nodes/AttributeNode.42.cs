/*
 * Supplies design-time behaviour for an attribute node in a web panel designer: a validation
 * check, per-property default values and a lookup of the transaction tied to the enclosing grid.
 * GetDefaultValue switches on the property name and computes most defaults from where the node
 * sits in the tree (grid columns, filters, attribute boxes) and from the referenced attribute's
 * own properties. The responsive visibility defaults cascade, so ShowInSmall follows ShowInMedium,
 * which follows ShowInLarge. GetRelatedTransaction feeds the SelectedKey and Description defaults,
 * and any property name without a case raises an exception.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Clients;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;

using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generators;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Dependencies;
using Jalnora.SELDAZO.ObjectDesigner.FormDesigner.Rules;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.TypeDescriptor.TypeConverter;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.NodeLocator;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Properties.Validators;
using Jalnora.SELDAZO.ObjectDesigner.Validators;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using WebFormsGenerator.Utils;

using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The {InternalName} placeholder in each control and variable template stands for the node's
	// internal name, so a node named X gets a label control named "TextBlock_var_X" and a
	// visibility variable named "IsVisible_X".
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]

	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]

	[ControlDef("ContextHelpImage", ControlType_Enum.NodeProperty, ControlVisibilityType_Enum.IfSetValue, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.NodeProperty, ControlVisibilityType_Enum.IfSetValue, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.NodeProperty, ControlVisibilityType_Enum.IfSetValue, "{InternalName}_var_LeftText", true)]
	[ControlDef("TableContainer", ControlType_Enum.NodeProperty, ControlVisibilityType_Enum.IfSetValue, "Table_Container_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.NodeProperty, ControlVisibilityType_Enum.IfSetValue, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.NodeProperty, ControlVisibilityType_Enum.IfSetValue, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.NodeProperty, ControlVisibilityType_Enum.IfSetValue, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.NodeProperty, ControlVisibilityType_Enum.IfSetValue, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.NodeProperty, ControlVisibilityType_Enum.IfSetValue, "{InternalName}_GridSettingsContainer", true)]


	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.IfSetValue, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.IfSetValue, "SelectionSummary_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.IfSetValue, "Aggregation_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.IfSetValue, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.IfSetValue, "IsVisible_{InternalName}", true)]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator,
									INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator,
									IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
	{
		// Unless set explicitly, this takes its default from ShowInLarge through the resolver
		// attribute; GetDefaultValue copies ShowInLarge in the same way.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		public bool ShowInMedium { get => base.GetPropertyValue<bool>("ShowInMedium"); set { SetPropertyValue("ShowInMedium", value); } }

		// Defaults to true, and the cascade carries that through, so ShowInMedium and ShowInSmall
		// also default to true until one is changed.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		[DefaultValue(true)]
		public bool ShowInLarge { get => base.GetPropertyValue<bool>("ShowInLarge"); set { SetPropertyValue("ShowInLarge", value); } }

		// Validation fails when IsMultirowGridData holds; the error is positioned on this node so
		// the designer can point at it.
		protected override bool InternalValidateData(OutputMessages output)
		{
			if(IsMultirowGridData)
			{
				output.Add(new OutputError(MessagesGetter.GetMessage(Messages.EditableGridMandatoryMultilevelError), MessageLevel.Normal, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		// Returns true when a default was produced in value; the AlternateText and Theme cases can
		// return false, meaning no default applies. A name with no case throws instead of
		// returning.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch(propertyName)
			{
				case "ShowInExtraSmall":
					// In a grid backed by a transaction, the column shows on extra-small screens
					// only if the same-named transaction attribute is a key.
					BaseGridNode baseGridNode = GetParentBaseGridNode();
					if (baseGridNode != null && baseGridNode.Transaction != null)
					{
						IEnumerable<TransactionAttribute> trnAttributes = (baseGridNode.Transaction.GetKBObject(Instance.Model) as Transaction).Structure.GetAttributes().Where(tAtt => tAtt.Name == Attribute.GetName(Instance.Model));
						value = trnAttributes != null && trnAttributes.Count() > 0 && trnAttributes.First().IsKey;
						return true;
					}
					// Outside such a grid, only the first child of the parent is shown on
					// extra-small screens; for three sibling attributes, the first gets true and
					// the other two false.
					value = (object)Parent.Children.First() == this;
					return true;

				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;

				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;

				// Starts at false and becomes true only when the attribute's name appears in the
				// primary key of the related transaction's root level, so with no related
				// transaction it stays false.
				case "SelectedKey":
					value = false;
					Transaction trn = GetRelatedTransaction();
					if (trn != null && trn.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == (Attribute.GetKBObject(Instance.Model) as Attribute).Name) != null)
					{
						value = true;
					}
					return true;

				// Only image attributes get alternate text, taken from the fixed-up description;
				// for any other attribute value stays null and the method returns false.
				case "AlternateText":
					value = null;
					if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), Instance.Model))
					{
						value = properties.GetPropertyValue<string>("description").FixCaption(Instance.Model);
					}
					return value != null;

				// The theme class depends on placement: grid columns get Attribute_Image_Grid for
				// BITMAP attributes and Attribute_Grid otherwise, filters get Attribute_Filter,
				// attributes under a grid or multiple selection get Attribute_Box, and everything
				// else gets Attribute_Trn. A grid column with no attribute reference gets no
				// theme.
				case "Theme":
					value = null;
					if (Parent.GetType() == typeof(GridColumnsNode))
					{
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
						{
							if (GetAttribute().Type == eDBType.BITMAP)
								value = new ClassType(Instance.Model, "Attribute_Image_Grid");
							else
								value = new ClassType(Instance.Model, "Attribute_Grid");
						}
					}
					else if (base.IsInsideParentType<FiltersNode>())
						value = new ClassType(Instance.Model, "Attribute_Filter");
					else
					{
						AttributesNode attributesNode = base.GetParent<AttributesNode>();
						if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
							value = new ClassType(Instance.Model, "Attribute_Box");
						else value = new ClassType(Instance.Model, "Attribute_Trn");
					}
					return value != null;

				case "DescriptionTheme":
					value = GetDescriptionThemeDefaultValue();
					return true;

				// Width and Height come from the attribute's GxWidth or GxHeight, except for grid
				// columns or nodes with no attribute, which keep the empty string.
				case "Width":
				case "Height":
					value = "";
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
					{
						Attribute sizeAttribute = GetAttribute();
						if (sizeAttribute != null && !(Parent is GridColumnsNode))
						{
							value = ((PropertiesObject) sizeAttribute).GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
						}
					}
					return true;
				
				// With an attribute reference, FixIsLabel is passed true outside grid columns and
				// false inside them; without one, the description is derived from InternalName.
				case "Description":
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
					{
						Attribute descriptionAttribute = GetAttribute();
						if (Parent.GetType() != typeof(GridColumnsNode))
							value = GetRelatedTransaction().FixIsLabel(descriptionAttribute, true);
						else
							value = GetRelatedTransaction().FixIsLabel(descriptionAttribute, false);
						return true;
					}
					value = properties.GetPropertyValue<string>("InternalName").FixDescription();
					return true;

				// Any generator other than Default uses the TextBlock_LeftText class, while the
				// Default generator uses SideLabel; RightTextTheme below follows the same rule.
				case "LeftTextTheme":
					if ((Instance.Root as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Default)
						value = new ClassType(Instance.Model, "TextBlock_LeftText");
					else value = new ClassType(Instance.Model, "SideLabel");
					return value != null;

				case "RightTextTheme":
					if ((Instance.Root as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Default)
						value = new ClassType(Instance.Model, "TextBlock_RightText");
					else value = new ClassType(Instance.Model, "SideLabel");
					return value != null;

				// AutoResize copies the attribute's own AutoResize setting, and is true when no
				// attribute is referenced.
				case "AutoResize":
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
					{
						value = ((PropertiesObject)GetAttribute()).GetPropertyValue<bool>("AutoResize");
					}
					else value = true;
					return true;

                default:
				{
					// The message carries both the unknown property name and the node's KBObject.
					throw new WebPanelDesignerException(string.Format(MessagesGetter.GetMessage(Messages.Generic_UnknownPropertyError), propertyName, KBObject));
				}
			}
		}

		// Returns a transaction only when the nearest BaseGridNode ancestor lists this node in its
		// GridAttributes and has a transaction set; in every other placement it returns null.
		private Transaction GetRelatedTransaction()
		{
			BaseGridNode gridNode = base.GetParent<BaseGridNode>();
			if (gridNode != null && gridNode.GridAttributes.Contains(this) && gridNode.Transaction != null)
			{
				return gridNode.Transaction.GetKBObject(Instance.Model) as Transaction;
			}
			return null;
		}

	} //end class AttributeNode
}
