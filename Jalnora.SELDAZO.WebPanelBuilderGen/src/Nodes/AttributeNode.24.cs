/*
 * Supplies default values for an attribute node's designer properties, choosing each one by
 * property name in GetDefaultValue. Most defaults depend on where the node sits: the web form's
 * generator, the nearest enclosing grid node and its transaction, and whether the parent is a
 * grid-columns node, sits inside filters, or sits under an attributes node owned by a grid or
 * multiple-selection node. Three private helpers find the enclosing grid, the transaction tied to
 * that grid, and the description theme. Some defaults chain: ShowInSmall reads ShowInMedium, which
 * reads ShowInLarge. An unknown property name raises a designer exception instead of returning
 * false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Base;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils.ExceptionHandling;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.GridClasses;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Grids;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Architecture.Common.Categories;
using Jalnora.SELDAZO.Common.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Resources.AttTitle;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
  // Each ControlDef and VariableDef pairs a key with a hidden name template that contains
  // {InternalName}, so each template yields a name tied to this node's internal name.
  [ControlDef("RightText", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_RightText", true)]
  [ControlDef("RequiredTextBlock", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Hidden, "TextBlock_var_Required_{InternalName}", true)]
  [ControlDef("GridSettingsContainer", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Hidden, "{InternalName}_GridSettingsContainer", true)]
  [ControlDef("ContextHelpImage", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Hidden, "{InternalName}_att_ContextHelpImage", true)]
  [ControlDef("ColumnsFilterSection", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Hidden, "{InternalName}_ColumnsFilterSection", true)]
  [ControlDef("TableContainer", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Hidden, "Table_Container_{InternalName}", true)]
  [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Hidden, "RunTimeSelection_TextBlock_{InternalName}", true)]
  [ControlDef("LeftText", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_LeftText", true)]
  [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Hidden, "IsVisible_{InternalName}", true)]
  [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Hidden, "Aggregation_{InternalName}", true)]
  [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
  [VariableDef("GridKey", VariableVisibilityType_Enum.Hidden, "GridKey_{InternalName}", true)]
  [ControlDef("Label", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Hidden, "TextBlock_var_{InternalName}", true)]
  [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
  [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
  [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Hidden, "SelectionSummary_{InternalName}", true)]
  [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Hidden, "S_{InternalName}", true)]
  public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
  {
    // Returns true when it assigns a default to value. Every case assigns value before returning,
    // and the Theme case returns false with null when a grid column has no attribute reference.
    // The ClassType branches return true because value != null is always true right after a new.
    public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
    {
      switch (propertyName)
      {
        case "LeftTextTheme":
          // The Visualization generator gets the SideLabel class for side text, and any other
          // generator gets the text-block class specific to left or right text.
          if ((Instance.WebForm as WebFormNode).Generator != WebFormGenerators_Enum.Visualization)
          {
            value = new ClassType((Jalnora.Architecture.Common.Objects.KBModel) Instance.Model, "TextBlock_LeftText");
          }
          else
          {
            value = new ClassType((Jalnora.Architecture.Common.Objects.KBModel) Instance.Model, "SideLabel");
          }
          return value != null;
        case "RightTextTheme":
          if ((Instance.WebForm as WebFormNode).Generator != WebFormGenerators_Enum.Visualization)
          {
            value = new ClassType((Jalnora.Architecture.Common.Objects.KBModel) Instance.Model, "TextBlock_RightText");
          }
          else
          {
            value = new ClassType((Jalnora.Architecture.Common.Objects.KBModel) Instance.Model, "SideLabel");
          }
          return value != null;
        case "ShowInExtraSmall":
          {
            // Outside a grid, or in a grid with no transaction, only the parent's first child
            // shows in extra small. For example, with three attribute nodes under one parent, only
            // the first defaults to true.
            BaseGridNode parentBaseGridNode = this.GetParentBaseGridNode();
            if (parentBaseGridNode == null || parentBaseGridNode.Transaction == null)
            {
              value = (object) ((IEnumerable<BaseDesignerNode>) Parent.Children).First<BaseDesignerNode>() == (object) this;
              return true;
            }
            // Matches transaction structure attributes to this node's attribute by name. If
            // several attributes share the name, only the first one's IsKey decides, and no match
            // yields false.
            IEnumerable<TransactionAttribute> gridTransactionAttributes = ((StructurePart) (parentBaseGridNode.Transaction.GetObject(Instance.Model) as Transaction).Structure).GetAttributes().Where<TransactionAttribute>(new Func<TransactionAttribute, bool>((tAtt) => tAtt.Name == Attribute?.GetName(Instance.Model)));
            value = (object) (gridTransactionAttributes != null && gridTransactionAttributes.Count<TransactionAttribute>() > 0 && gridTransactionAttributes.First<TransactionAttribute>().IsKey);
            return true;
          }
        case "ShowInSmall":
          // ShowInSmall copies ShowInMedium, which in turn copies ShowInLarge. An unset small or
          // medium flag therefore follows the large setting down the chain.
          value = (object) properties.GetPropertyValue<bool>("ShowInMedium");
          return true;
        case "ShowInMedium":
          value = (object) properties.GetPropertyValue<bool>("ShowInLarge");
          return true;
        case "AutoResize":
          // A node without an attribute reference always auto-resizes. Otherwise the value comes from
          // the attribute's own AutoResize property.
          if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
          {
            value = (object) true;
            return true;
          }
          value = (object) ((Jalnora.Common.Properties.PropertiesObject) this.GetAttribute()).GetPropertyValue<bool>("AutoResize");
          return true;
        case "Height":
        // The attribute's GxWidth or GxHeight is used only when the node references an attribute,
        // that attribute resolves, and the parent is not a grid-columns node. Every other case
        // yields an empty string.
        case "Width":
          if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
          {
            Jalnora.Genexus.Common.Objects.Attribute attribute = this.GetAttribute();
            if (attribute != null && !(Parent is GridColumnsNode))
            {
              value = ((Jalnora.Common.Properties.PropertiesObject) attribute).GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
              return true;
            }
          }
          value = (object) "";
          return true;
        case "DescriptionTheme":
          value = this.GetDescriptionThemeDefaultValue();
          return true;
        case "Description":
          // With an attribute reference, the description comes from the attribute and the grid's
          // related transaction, which is null outside a grid. The flag is false only for grid
          // columns. Without a reference, the description is built from InternalName.
          if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
          {
            Jalnora.Genexus.Common.Objects.Attribute attribute = this.GetAttribute();
            value = DescriptionHelper.GetAttributeDescription(this.GetRelatedTransaction(), attribute, Parent.GetType() != typeof (GridColumnsNode));
            return true;
          }
          value = DescriptionHelper.GetDescriptionFromName(properties.GetPropertyValue<string>("InternalName"));
          return true;
        case "AlternateText":
          // Only image attributes get alternate text, built from the node's description. For any
          // other attribute, value stays null and the method returns false.
          value = (object) null;
          if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), (Jalnora.Architecture.Common.Objects.KBModel) Instance.Model))
          {
            value = DescriptionHelper.GetDescriptionExpression(properties.GetPropertyValue<string>("description"), Instance.Model);
          }
          return value != null;
        // True only when a transaction is found through the enclosing grid and its root level's
        // primary key holds an attribute with the same name as this node's attribute. Outside such
        // a grid the default stays false.
        case "SelectedKey":
          {
            value = (object) false;
            Transaction relatedTransaction = this.GetRelatedTransaction();
            if (relatedTransaction != null && ((TransactionLevel) relatedTransaction.Structure.Root).PrimaryKey.Find(new Predicate<TransactionAttribute>((trnAtt) => trnAtt.Name == (Attribute?.GetObject(Instance.Model) as Jalnora.Genexus.Common.Objects.Attribute)?.Name)) != null)
            {
              value = (object) true;
            }
            return true;
          }
        // Theme checks run in a fixed order: grid columns first, then filters, then an attributes
        // node under a grid or multiple selection, and finally the transaction default. A grid
        // column inside filters still gets a grid class because its check comes first.
        case "Theme":
          value = (object) null;
          if (Parent.GetType() == typeof (GridColumnsNode))
          {
            if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
              return value != null;
            // Bitmap attributes in grid columns get the image grid class, and every other type
            // gets Attribute_Grid.
            if (this.GetAttribute().Type != eDBType.BITMAP)
            {
              value = new ClassType((Jalnora.Architecture.Common.Objects.KBModel) Instance.Model, "Attribute_Grid");
              return true;
            }
            value = new ClassType((Jalnora.Architecture.Common.Objects.KBModel) Instance.Model, "Attribute_Image_Grid");
            return value != null;
          }
          if (base.IsInsideParentType<FiltersNode>())
          {
            value = new ClassType((Jalnora.Architecture.Common.Objects.KBModel) Instance.Model, "Attribute_Filter");
            return value != null;
          }
          AttributesNode attributesNode = base.GetParent<AttributesNode>();
          if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
          {
            value = new ClassType((Jalnora.Architecture.Common.Objects.KBModel) Instance.Model, "Attribute_Box");
            return value != null;
          }
          value = new ClassType((Jalnora.Architecture.Common.Objects.KBModel) Instance.Model, "Attribute_Trn");
          return value != null;
        default:
          // Any property without a case here is reported with the property and node names, so each
          // new defaultable property needs its own case.
          throw new WebPanelDesignerException(string.Format(Messages.DefaultValueNotDefined, propertyName, this.Name));
      }
    }

    // Returns the grid's transaction only when the nearest BaseGridNode ancestor lists this node
    // among its GridAttributes and has a transaction set. Otherwise it returns null, which callers
    // treat as "no related transaction".
    private Transaction GetRelatedTransaction()
    {
      BaseGridNode parentBaseGridNode = base.GetParent<BaseGridNode>();
      return parentBaseGridNode != null && parentBaseGridNode.GridAttributes.Contains((IGridAttributeNode) this) && parentBaseGridNode.Transaction != null ? (parentBaseGridNode.Transaction.GetObject(Instance.Model) as Transaction) : null;
    }

    // Delegates to ThemeHelper and casts its result to ClassType.
    private ClassType GetDescriptionThemeDefaultValue()
    {
      return (ClassType) ThemeHelper.GetDescriptionTheme(this);
    }

    // Walks up from the parent, not from this node, and stops at the first BaseGridNode or when
    // the chain runs out. It returns null when no ancestor is a grid.
    private BaseGridNode GetParentBaseGridNode()
    {
      BaseDesignerNode baseDesignerNode = (BaseDesignerNode) Parent;
      for (; !(baseDesignerNode is BaseGridNode); baseDesignerNode = (BaseDesignerNode) baseDesignerNode.Parent)
      {
        // The null check sits inside the loop because a null node fails the "is BaseGridNode"
        // test. Without it, the loop would read Parent from null at the top of the tree.
        if (baseDesignerNode == null)
          break;
      }
      return (BaseGridNode) baseDesignerNode;
    }
  }
}
