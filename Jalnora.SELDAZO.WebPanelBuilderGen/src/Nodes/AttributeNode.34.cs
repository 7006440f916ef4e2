/*
 * Works out the default value of each named property of an attribute node in a web form designer.
 * The choice depends on the attribute the node references, the type of its parent nodes, the
 * form's generator and the transaction bound to the nearest enclosing grid. Two private helpers
 * find that grid, one through GetParent and one by walking TypedParent links, and a third builds
 * the description theme. The class-level declarations give each icon, control and variable a role
 * name and a name pattern that contains {InternalName}.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CodeEntities;
using Jalnora.Genexus.Common.CodeEntities.CodeInteraction;
using Jalnora.Genexus.Common.CodeEntities.Expressions;
using Jalnora.Genexus.Common.CodeEntities.Expressions.EventHandling;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Interfaces;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Theme;
using Jalnora.SELDAZO.Common.Theme.DesignTemplates;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.UIRules;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.DAO;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition(
		"Attribute", 
		false,  
		"LanviRa.Resources.Icons, Attribute", 
		typeof (LanviRa.Resources.Icons),
		CaptionProperties = "Attribute",
		InternalNameVisible = true,
		ImageProperties = "NoSkip: Visible:Required",
		InternalNameReadonly = true
		)]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof (LanviRa.Resources.Icons))]
	[ControlDef("Label", ControlType_Enum.Floating_Point, ControlVisibilityType_Enum.ReadOnly, "TextBlock_var_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.ReadOnly, "Aggregation_{InternalName}",true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ReadOnly, "S_{InternalName}",true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ReadOnly, "SelectionSummary_{InternalName}",true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof (LanviRa.Resources.Icons))]
	[VariableDef("GridKey", VariableVisibilityType_Enum.ReadOnly, "GridKey_{InternalName}",true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.ReadOnly, "IsVisible_{InternalName}",true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Floating_Point, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.Floating_Point, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_var_RightText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Floating_Point, ControlVisibilityType_Enum.ReadOnly, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Floating_Point, ControlVisibilityType_Enum.ReadOnly, "Table_Container_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Floating_Point, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_var_LeftText", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Floating_Point, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Floating_Point, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Floating_Point, ControlVisibilityType_Enum.ReadOnly, "RunTimeSelection_TextBlock_{InternalName}", true)]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
    {
	    // Returns true when a default was produced. For Theme, LeftTextTheme, RightTextTheme and
	    // AlternateText it returns false when value stays null. Any property name not handled
	    // below throws WebPanelDesignerException with the name and the node's InternalName.
	    [MethodImpl(MethodImplOptions.NoInlining)]
	    public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
	    {
		    Attribute attribute;
		    switch (propertyName)
		    {
			    case nameof(Description):
				    // With no attribute reference set, the description comes from InternalName
				    // alone.
				    if (properties.GetPropertyValue<KBObjectReference>(nameof(Attribute)) == null)
				    {
					    value = AttributeDescriptionHelper.GetDescriptionFromName(properties.GetPropertyValue<string>(nameof(InternalName)));
					    return true;
				    }
				    attribute = GetAttribute();
				    // The last argument is false only when the direct parent's exact type is
				    // GridColumnsNode. A subclass of it would pass true.
				    value = AttributeDescriptionHelper.GetDescription(GetRelatedTransaction(), attribute, TypedParent.GetType() != typeof(GridColumnsNode));
				    return true;
			    case nameof(Width):
			    case nameof(Height):
				    if (properties.GetPropertyValue<KBObjectReference>(nameof(Attribute)) == null)
				    {
					    value = "";
					    return true;
				    }
				    attribute = GetAttribute();
				    // Grid columns, and references that resolve to no attribute, get an empty size
				    // rather than the attribute's own.
				    if (attribute == null || TypedParent is GridColumnsNode)
				    {
					    value = "";
					    return true;
				    }
				    // Width reads the attribute's GxWidth property and Height reads GxHeight, as a
				    // string.
				    value = attribute.GetPropertyValue<string>(propertyName == nameof(Width) ? "GxWidth" : "GxHeight");
				    return true;
			    case "Theme":
				    value = null;
				    // This is an exact type test. A grid column with no attribute reference leaves
				    // value null, so the method returns false.
				    if (TypedParent.GetType() == typeof(GridColumnsNode))
				    {
					    if (properties.GetPropertyValue<KBObjectReference>(nameof(Attribute)) != null)
					    {
						    // Bitmap attributes get the image grid class and every other type gets
						    // Attribute_Grid.
						    value = new ClassType((KBModel) Instance.Model, GetAttribute().Type == eDBType.BITMAP ? "Attribute_Image_Grid" : "Attribute_Grid");
					    }
				    }
				    else if (IsInsideParentType<FiltersNode>())
				    {
					    value = new ClassType((KBModel) Instance.Model, "Attribute_Filter");
				    }
				    else
				    {
					    AttributesNode attributesNode = GetParent<AttributesNode>();
					    // Attribute_Box applies only when the nearest AttributesNode sits directly
					    // under a grid or multiple selection node. With no AttributesNode at all,
					    // the result is Attribute_Trn.
					    bool isBox = attributesNode != null && (attributesNode.TypedParent is BaseGridNode || attributesNode.TypedParent is MultipleSelectionNode);
					    value = new ClassType((KBModel) Instance.Model, isBox ? "Attribute_Box" : "Attribute_Trn");
				    }
				    return value != null;
			    case nameof(DescriptionTheme):
				    value = GetDescriptionThemeDefaultValue();
				    return true;
			    case nameof(SelectedKey):
				    value = false;
				    Transaction relatedTransaction = GetRelatedTransaction();
				    // True only when the attribute's name matches a primary key attribute at the
				    // root level of the grid's transaction. With no related transaction it stays
				    // false.
				    if (relatedTransaction != null &&
				        relatedTransaction.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == (KBObject.Get((KBModel) Instance.Model, Attribute) as Attribute).Name) != null)
				    {
					    value = true;
				    }
				    return true;
			    case nameof(LeftTextTheme):
				    // Any generator other than Default gets a dedicated left-text class. The
				    // Default generator shares SideLabel with the right text.
				    value = new ClassType((KBModel) Instance.Model,
					    (Instance.Root as WebFormNode).Generator != WebFormGenerators_Enum.Default ? "TextBlock_LeftText" : "SideLabel");
				    return value != null;
			    case nameof(RightTextTheme):
				    value = new ClassType((KBModel) Instance.Model,
					    (Instance.Root as WebFormNode).Generator != WebFormGenerators_Enum.Default ? "TextBlock_RightText" : "SideLabel");
				    return value != null;
			    case nameof(AlternateText):
				    value = null;
				    // These lookups use the lowercase keys "attribute" and "description".
				    // Non-image attributes get no alternate text, so the method returns false.
				    if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), (KBModel) Instance.Model))
				    {
					    value = AttributeDescriptionHelper.GetAlternateText(properties.GetPropertyValue<string>("description"), Instance.Model);
				    }
				    return value != null;
			    case nameof(ShowInMedium):
				    // Defaults cascade down by size. ShowInMedium copies ShowInLarge and
				    // ShowInSmall copies ShowInMedium. For example, ShowInLarge false with nothing
				    // set below gives false for both.
				    value = properties.GetPropertyValue<bool>(nameof(ShowInLarge));
				    return true;
			    case nameof(ShowInSmall):
				    value = properties.GetPropertyValue<bool>(nameof(ShowInMedium));
				    return true;
			    case nameof(ShowInExtraSmall):
				    BaseGridNode parentBaseGridNode = GetParentBaseGridNode();
				    IEnumerable<TransactionAttribute> attributesInsideGrid = null;
				    // Without a grid transaction, only the parent's first child is shown on extra
				    // small screens by default.
				    if (parentBaseGridNode?.Transaction == null)
				    {
					    value = ((IEnumerable<BaseDesignerNode>) TypedParent.Children).First() == this;
					    return true;
				    }
				    // The transaction's attributes are filtered by name against the referenced
				    // attribute's name. The query runs lazily when Count and First are called.
				    attributesInsideGrid = (KBObject.Get((KBModel) Instance.Model, parentBaseGridNode.Transaction) as Transaction).Structure
					    .GetAttributes()
					    .Where(tAtt => tAtt.Name == KBObjectHelper.GetName(Attribute, Instance.Model));
				    // True only when a matching attribute exists and the first match is
				    // auto-numbered.
				    value = attributesInsideGrid != null && attributesInsideGrid.Count() > 0 && attributesInsideGrid.First().IsAutoNumber;

				    return true;
			    case nameof(AutoResize):
				    // With no attribute reference, AutoResize defaults to true. Otherwise it takes
				    // the attribute's own AutoResize property.
				    if (properties.GetPropertyValue<KBObjectReference>(nameof(Attribute)) == null)
				    {
					    value = true;
					    return true;
				    }
				    attribute = GetAttribute();
				    value = attribute.GetPropertyValue<bool>(nameof(AutoResize));
				    return true;
			    default:
				    throw new WebPanelDesignerException(
					    string.Format(Messages.NoDefaultValue, propertyName, InternalName));
		    }
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private Jalnora.Genexus.Common.Objects.Transaction GetRelatedTransaction()
	    {
		    // A transaction is returned only when three things hold: an enclosing grid exists,
		    // this node is one of its GridAttributes, and the grid has a transaction set. In every
		    // other case the result is null.
		    BaseGridNode baseGridNode = GetParent<BaseGridNode>();
		    if (baseGridNode != null && baseGridNode.GridAttributes.Contains(this) && baseGridNode.Transaction != null)
		    {
			    return KBObject.Get((KBModel) Instance.Model, baseGridNode.Transaction) as Transaction;
		    }

		    return null;
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private ClassType GetDescriptionThemeDefaultValue()
	    {
		    // Delegates to an extension method that picks the base class from the node's
		    // description theme template.
		    return this.GetDescriptionThemeTemplateBaseClass();
	    }

	    [MethodImpl(MethodImplOptions.NoInlining)]
	    private BaseGridNode GetParentBaseGridNode()
	    {
		    // Starts at the direct parent and climbs through TypedParent links until it reaches a
		    // BaseGridNode. It returns null when there is no such ancestor. The callers check
		    // Transaction through a null-conditional, so that case is covered.
		    BaseDesignerNode parent = (BaseDesignerNode) TypedParent;

		    while (parent != null && !(parent is BaseGridNode))
		    {
			    parent = (BaseDesignerNode) parent.TypedParent;
		    }

		    return (BaseGridNode) parent;
		}
    }
}
