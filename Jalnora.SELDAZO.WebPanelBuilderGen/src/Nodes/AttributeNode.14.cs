/*
 * Supplies default property values for a designer node bound to an attribute, choosing each one
 * from the node's place in the designer tree, the enclosing grid's transaction and the root form's
 * generator. GetDefaultValue is the single entry point: it switches on the property name and calls
 * private helpers that find the enclosing grid node or its transaction. Some defaults read other
 * properties, so ShowInSmall follows ShowInMedium, which follows ShowInLarge. A property name with
 * no case throws WebPanelDesignerException instead of returning false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Expressions.SDT;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CallGenerationHelpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.GenerationVariables;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.BaseForm.GenerationVariables;
using Jalnora.SELDAZO.WebPanelBuilderGen.BaseForm.OAtagsForm;
using Jalnora.SELDAZO.WebPanelBuilderGen.BaseForm.ResourcesForm;
using Jalnora.SELDAZO.WebPanelBuilderGen.Containers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Represents an attribute parameter of a structure
	/// </summary>
	[NodeDefinitionAttribute("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]

	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Read, "Aggregation_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Read, "S_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Read, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Read, "IsVisible_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Read, "SelectionSummary_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Read, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Read, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Read, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Read, "{InternalName}_var_LeftText", true)]
	[ControlDef("TableContainer", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Read, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Read, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Read, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("Label", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Read, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Read, "TextBlock_var_Required_{InternalName}", true)]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		#region INodeGetDefaultValue Members

		// Every handled case sets value and returns; the Theme, AlternateText, RightTextTheme and
		// LeftTextTheme cases return false when value is left null, and all other cases return
		// true.
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Width":
				case "Height":
					// Width and Height come from the attribute's GxWidth or GxHeight only when an
					// attribute is referenced and the parent is not a GridColumnsNode; otherwise
					// the default is an empty string.
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
					{
						Jalnora.Genexus.Common.Objects.Attribute sizeAttribute = GetAttribute();
						if (sizeAttribute != null && !(Parent is GridColumnsNode))
						{
							value = ((PropertiesObject)sizeAttribute).GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
							return true;
						}
					}
					value = "";
					return true;
                // ShowInMedium copies the current ShowInLarge value, so turning ShowInLarge off
                // also turns off the medium and small defaults unless they are set explicitly.
                case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "ShowInExtraSmall":
					{
						// With a transaction on the enclosing grid, the column shows on extra
						// small screens only when the transaction attribute of the same name is a
						// key. For a grid over a transaction keyed by CustomerId, the CustomerId
						// column defaults to true and the other columns to false.
						BaseGridNode parentBaseGridNode = GetParentBaseGridNode();
						if (parentBaseGridNode != null && parentBaseGridNode.TransactionReference != null)
						{
							Transaction transaction = parentBaseGridNode.TransactionReference.GetObject(KBModel) as Transaction;
							IEnumerable<TransactionAttribute> transactionAttributes =
												transaction.Structure.GetAttributes().Where(tAtt => tAtt.Name == this.Attribute?.GetName(KBModel));

							// Only the first attribute that matches by name is checked; when none
							// matches, the default is false.
							value = transactionAttributes != null && transactionAttributes.Any() && transactionAttributes.First().IsKey;
							return true;
						}
						// Without a grid transaction, only the first designer child of the parent
						// defaults to visible.
						value = Parent.GetChildren<BaseDesignerNode>().First() == this;
						return true;
					}
				case "SelectedKey":
					{
						value = false;
						// Stays false unless the node is one of the grid's GridAttributes, the
						// grid has a transaction, and the attribute's name is in the primary key
						// of the transaction's root level.
						Transaction transaction = GetRelatedTransaction();
						if (transaction != null)
						{
							if (transaction.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == (this.Attribute?.GetReferencedObject(KBModel) as Jalnora.Genexus.Common.Objects.Attribute)?.Name) != null)
							{
								value = true;
							}
						}
						return true;
					}
				case "DescriptionTheme":
					value = GetDescriptionThemeDefaultValue();
					return true;
				case "RightTextTheme":
					// The Grid generator uses SideLabel for the side text, and every other
					// generator uses TextBlock_RightText.
					if ((this.GetRootNode() as WebFormNode).GetWebFormGenerator() != WebFormGenerators_Enum.Grid)
						value = new ClassType((KBModel)KBModel, "TextBlock_RightText");
					else
						value = new ClassType((KBModel)KBModel, "SideLabel");
					return value != null;
				case "LeftTextTheme":
					if ((this.GetRootNode() as WebFormNode).GetWebFormGenerator() != WebFormGenerators_Enum.Grid)
						value = new ClassType((KBModel)KBModel, "TextBlock_LeftText");
					else
						value = new ClassType((KBModel)KBModel, "SideLabel");
					return value != null;
				case "Theme":
					value = null;
					// This is an exact type comparison, so a subclass of GridColumnsNode falls
					// through to the later branches. A grid column with no attribute leaves value
					// null, so the method returns false.
					if (Parent.GetType() == typeof(GridColumnsNode))
					{
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
						{
							// Bitmap attributes get the image grid class, and all other types get
							// Attribute_Grid.
							if (GetAttribute().GetDBType() == eDBType.BITMAP)
								value = new ClassType((KBModel)KBModel, "Attribute_Image_Grid");
							else
								value = new ClassType((KBModel)KBModel, "Attribute_Grid");
						}
					}
					else if (IsInsideParentType<FiltersNode>())
						value = new ClassType((KBModel)KBModel, "Attribute_Filter");
					else
					{
						AttributesNode attributesNode = GetParent<AttributesNode>();
						// Attributes listed under a grid or a multiple selection node get the box
						// class; everything else, including nodes with no AttributesNode ancestor,
						// gets Attribute_Trn.
						if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
							value = new ClassType((KBModel)KBModel, "Attribute_Box");
						else
							value = new ClassType((KBModel)KBModel, "Attribute_Trn");
					}
					return value != null;
				case "AlternateText":
					value = null;
					// Alternate text is produced only for image attributes and is built from the
					// description; for other attributes value is null and false is returned.
					if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), (KBModel)KBModel))
						value = GetAlternateTextDefaultValue(properties.GetPropertyValue<string>("description"), KBModel);
					return value != null;
				case "Description":
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
					{
						Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = GetAttribute();
						// The third argument is true unless the parent is exactly a
						// GridColumnsNode.
						value = GetAttributeDescription(GetRelatedTransaction(), descriptionAttribute, Parent.GetType() != typeof(GridColumnsNode));
						return true;
					}
					// A node without an attribute reference takes its description from its
					// InternalName.
					value = GetDescriptionFromInternalName(properties.GetPropertyValue<string>("InternalName"));
					return true;
				case "AutoResize":
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
					{
						value = ((PropertiesObject)GetAttribute()).GetPropertyValue<bool>("AutoResize");
						return true;
					}
					// Unbound nodes default to auto resize; bound ones use the attribute's own
					// AutoResize property.
					value = true;
					return true;
			}

			// Reached only for property names that no case handles.
			throw new WebPanelDesignerException(string.Format(Messages.DefaultValueNotDefined, propertyName, InternalName));
		}

        // Returns the transaction of the nearest BaseGridNode ancestor, but only when this node is
        // in that grid's GridAttributes and the grid has a transaction reference; otherwise it
        // returns null. GetParentBaseGridNode differs because it does not require the node to be
        // in GridAttributes.
        private Transaction GetRelatedTransaction()
        {
            BaseGridNode parentBaseGridNode = GetParent<BaseGridNode>();

            if (parentBaseGridNode != null)
            {
                if (parentBaseGridNode.GridAttributes.Contains(this) && parentBaseGridNode.TransactionReference != null)
                {
                    return parentBaseGridNode.TransactionReference.GetObject(KBModel) as Transaction;
                }
            }
            return null;
        }

        private ClassType GetDescriptionThemeDefaultValue()
        {
            // Delegates to the shared DescriptionThemeNode helper, passing this node so the helper
            // can inspect its context.
            return DescriptionThemeNode.GetDescriptionThemeDefaultValue(this);
        }

        private BaseGridNode GetParentBaseGridNode()
        {
            // Each ancestor is cast to BaseDesignerNode, so an ancestor of another type causes an
            // InvalidCastException. The loop stops at the first BaseGridNode, or at null when the
            // root is passed, and null is then returned.
            BaseDesignerNode parentNode = (BaseDesignerNode)Parent;

            while (parentNode != null && !(parentNode is BaseGridNode))
            {
                parentNode = (BaseDesignerNode)parentNode.Parent;
            }
            return (BaseGridNode)parentNode;
        }
        #endregion
    }
}
