/*
 * Adds responsive-design visibility properties, a validation rule and per-property default values
 * to the attribute node. ShowInLarge and ShowInMedium are kept in the node's property bag by name.
 * GetDefaultValue answers one property name at a time. It reads sibling values from the bag it is
 * given, the parent grid's transaction, the referenced attribute's own properties and the root web
 * form's layout type. The visibility defaults form a chain: ShowInSmall follows ShowInMedium,
 * which follows ShowInLarge, which defaults to true. GetRelatedTransaction finds the transaction
 * only when the node is a registered attribute of an enclosing grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.GridBuilder;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Html;
using Jalnora.SELDAZO.ObjectDesigner.Generator.WebCommon;
using Jalnora.SELDAZO.ObjectDesigner.Generator.WebCommon.ResponsiveDesign;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Extensions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.HtmlGenerator;
using Jalnora.SELDAZO.WebPanelBuilderGen.HtmlGenerator.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.HtmlGenerator.Controls.Abstract;
using Jalnora.SELDAZO.WebPanelBuilderGen.HtmlGenerator.Controls.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.HtmlGenerator.Filters;
using Jalnora.SELDAZO.WebPanelBuilderGen.HtmlGenerator.PanelGenerator;
using Jalnora.SELDAZO.WebPanelBuilderGen.HtmlGenerator.ResponsiveDesign;
using Jalnora.SELDAZO.WebPanelBuilderGen.Managers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.ParseDesign;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Translators;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using LanviRa.Resources;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{                                          
	// Each control and variable name below is a pattern built around the {InternalName} token, so
	// the names differ from one attribute node to the next.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons)
	, InternalNameVisible = true
	, InternalNameReadonly = true
	, CaptionProperties = "Attribute"
	, ImageProperties = "NoSkip: Visible:Required"
	) ]
	
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[ControlDef("GridSettingsContainer",                ControlType_Enum.NotInControl,     ControlVisibilityType_Enum.HiddenButConfigurable,                    "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("LeftText",                ControlType_Enum.NotInControl,     ControlVisibilityType_Enum.HiddenButConfigurable,                    "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText",                ControlType_Enum.NotInControl,     ControlVisibilityType_Enum.HiddenButConfigurable,                    "{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage",                ControlType_Enum.NotInControl,     ControlVisibilityType_Enum.HiddenButConfigurable,                    "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectionTextBlock",                ControlType_Enum.NotInControl,     ControlVisibilityType_Enum.HiddenButConfigurable,                    "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.NotInControl,     ControlVisibilityType_Enum.HiddenButConfigurable,                    "Table_Container_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection",                ControlType_Enum.NotInControl,     ControlVisibilityType_Enum.HiddenButConfigurable,                    "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RequiredTextBlock",                ControlType_Enum.NotInControl,     ControlVisibilityType_Enum.HiddenButConfigurable,                    "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.NotInControl,     ControlVisibilityType_Enum.HiddenButConfigurable, "TextBlock_var_{InternalName}", true)]
	[VariableDef("RowSelectionVariable",                VariableVisibilityType_Enum.HiddenButConfigurable,     "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable",                VariableVisibilityType_Enum.HiddenButConfigurable,     "SelectionSummary_{InternalName}", true)]
	[VariableDef("AggregationVariable",                VariableVisibilityType_Enum.HiddenButConfigurable,     "Aggregation_{InternalName}", true)]
	[VariableDef("GridKey",                VariableVisibilityType_Enum.HiddenButConfigurable,     "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable",                VariableVisibilityType_Enum.HiddenButConfigurable,     "IsVisible_{InternalName}", true)]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
	{
        // Its default is resolved from ShowInLarge. GetDefaultValue also maps "ShowInMedium" to
        // the current ShowInLarge value. For example, with ShowInLarge false and nothing set,
        // ShowInMedium is false, and so is ShowInSmall.
        [NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[Category("Responsive Design")]
        public bool ShowInMedium
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The string key must match the name that GetDefaultValue switches on, or the
                // default chain breaks.
                return GetPropertyValue<bool>("ShowInMedium");
            }
			[MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
				SetPropertyValue("ShowInMedium", value);
            }
        }

		// Top of the visibility chain, defaulting to true. Medium and small inherit from it unless
		// set explicitly.
		[Category("Responsive Design")]
        [NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
        public bool ShowInLarge
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetPropertyValue<bool>("ShowInLarge");
            }
			[MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
				SetPropertyValue("ShowInLarge", value);
            }
        }

		// Rejects the node when it holds multirow grid data. It records an error positioned at
		// this node in the designer and returns false; otherwise the node passes.
		[MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (IsMultirowGridData)
            {
				output.Add(new OutputError(Messages.MultirowAttributesNotSupported, MessageLevel.Error, new FormDesignerPosition(this)));
                return false;
            }
            return true;
        }
		
		// Returns true when it supplies a default in value. Some cases return false when they
		// produce null, meaning no default. Sibling values are read from the properties bag passed
		// in, not from this node's getters, so in-progress values are seen.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
            switch (propertyName)
            {
                #region Position for responsive design.
                // Without an enclosing grid that has a transaction, only the first child of the
                // parent is visible on extra-small screens. Otherwise the column shows only if the
                // attribute is a key in the transaction structure.
                case "ShowInExtraSmall":
                    {
                        BaseGridNode parent = GetParentBaseGridNode();
                        if (parent == null || parent.Transaction == null)
                        {
                            // For example, columns A, B and C with no transaction: only A defaults
                            // to true.
                            value = Parent.ChildNodes.First() == this;
                            return true;
                        }
                        // Transaction attributes are matched by name against this node's
                        // attribute.
                        IEnumerable<TransactionAttribute> attributes = (parent.Transaction.GetObject(this.Model) as Transaction).Structure.GetAttributes().Where(
                                    tAtt => tAtt.Name == Attribute.GetName(this.Model));
                        // Only the first match decides, and no match gives false.
                        value = attributes != null && attributes.Count() > 0 && attributes.First().IsKey;
                        return true;
                    }
                case "ShowInSmall":
                    {
                        value = properties.GetPropertyValue<bool>("ShowInMedium");
						return true;
                    }
                case "ShowInMedium":
                    {
                        value = properties.GetPropertyValue<bool>("ShowInLarge");
						return true;
                    }
                #endregion
                case "Theme":
                    {
                        value = null;
                        // This is an exact type comparison, so a subclass of GridColumnsNode falls
                        // through to the later branches. Width and Height below use "is", which
                        // does match subclasses.
                        if (Parent.GetType() == typeof(GridColumnsNode))
                        {
                            if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                            {
                                // Grid columns get a separate image class for bitmap attributes.
                                if (GetAttribute().Type == eDBType.BITMAP)
                                    value = new ClassType(this.Model, "Attribute_Image_Grid");
                                else
                                    value = new ClassType(this.Model, "Attribute_Grid");
                            }
                            // False when no attribute reference is set, so grid columns without an
                            // attribute get no theme default.
                            return value != null;
                        }
                        if (IsInsideParentType<FiltersNode>())
                        {
                            value = new ClassType(this.Model, "Attribute_Filter");
                            return value != null;
                        }
                        AttributesNode attributesNode = GetParent<AttributesNode>();
                        // Attributes listed under a grid or a multiple-selection node use the box
                        // class. Every other case uses the transaction class.
                        if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
                            value = new ClassType(this.Model, "Attribute_Box");
                        else
                            value = new ClassType(this.Model, "Attribute_Trn");
                        return value != null;
                    }
                case "DescriptionTheme":
                    // Always reports success, whatever value the helper returns.
                    value = GetDescriptionThemeDefaultValue();
                    return true;
                case "LeftTextTheme":
                    {
                        // Any layout type other than the enum's default gets the text-block class.
                        // The default layout gets SideLabel.
                        if ((Instance.RootNode as WebFormNode).LayoutType != default(WebFormGenerators_Enum))
                            value = new ClassType(this.Model, "TextBlock_LeftText");
                        else
                            value = new ClassType(this.Model, "SideLabel");
						return value != null;
                    }
                case "RightTextTheme":
                    {
                        // Same rule as LeftTextTheme, with the right-side class.
                        if ((Instance.RootNode as WebFormNode).LayoutType != default(WebFormGenerators_Enum))
                            value = new ClassType(this.Model, "TextBlock_RightText");
                        else
                            value = new ClassType(this.Model, "SideLabel");
                        return value != null;
                    }
                case "Description":
                    {
                        // With no attribute referenced, the description is derived from the node's
                        // internal name.
                        if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
                        {
                            value = AttributeDescriptionHelper.GetDescriptionFromName(properties.GetPropertyValue<string>("InternalName"));
                            return true;
                        }
                        Attribute att = GetAttribute();
                        // The last argument is true unless the parent is exactly GridColumnsNode.
                        // The transaction may be null when the node is not a registered grid
                        // attribute.
                        value = AttributeDescriptionHelper.GetDescription(GetRelatedTransaction(), att, Parent.GetType() != typeof(GridColumnsNode));
					    return true;
                    }
                case "AlternateText":
                    value = null;
                    // Only image attributes get alternate text, taken from the cleaned
                    // description. Otherwise value stays null and false is returned.
                    if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), this.Model))
                        value = properties.GetPropertyValue<string>("description").GetCleanupString(this.Model);
					return value != null;
                // Width and Height share one path and differ only in which attribute property is
                // read.
                case "Width":
                case "Height":
                    {
                        if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
                        {
                            value = string.Empty;
							return true;
                        }

                        Attribute att = GetAttribute();

                        // Grid columns never take a size from the attribute; they get an empty
                        // string.
                        if (att == null || Parent is GridColumnsNode)
                        {
                            value = string.Empty;
							return true;
                        }
                        // For example, "Height" reads the attribute's GxHeight.
                        value = att.GetPropertyValue<string>(propertyName == "Width" ? "GxWidth" : "GxHeight");
						return true;
                    }
                case "AutoResize":
                    {
                        if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
                        {
                            // AutoResize defaults to true until an attribute is chosen; then it
                            // follows the attribute's setting.
                            value = true;
                            return true;
                        }
                        value = GetAttribute().GetPropertyValue<bool>("AutoResize");
                        return true;
                    }
                case "SelectedKey":
                    {                    
                        value = false;
					    Transaction tran = GetRelatedTransaction();
                        // True only when a related transaction exists and its root level's primary
                        // key holds an attribute with the same name.
                        if (tran != null
                            && tran.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == (Attribute.GetObject(this.Model) as Attribute).Name) != null)
                        {
                            value = true;
                        }
						return true;
                    }
            }
            // Any property name not handled above is an error naming both the property and this
            // node.
            throw new WebPanelDesignerException(string.Format(Messages.Property_Name_Is_Not_Defined, propertyName, this.Name));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        private Transaction GetRelatedTransaction()
        {
			// Returns null unless three things hold: the node is inside a BaseGridNode, it is in
			// that grid's GridAttributes, and the grid has a transaction reference.
			BaseGridNode grid = GetParent<BaseGridNode>();
            if (grid == null || !grid.GridAttributes.Contains(this) || grid.Transaction == null)
                return null;

            // The "as" cast yields null when the referenced object is not a Transaction.
            return grid.Transaction.GetObject(this.Model) as Transaction;
        }
	}
}
