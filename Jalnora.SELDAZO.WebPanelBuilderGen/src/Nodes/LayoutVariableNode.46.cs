/*
 * Binds one slot of a layout definition to a concrete data source (an attribute, a generated
 * variable or a field of an SDT) and rewrites layout markup so that the slot's placeholder refers
 * to that source. Every property is stored in the node's property bag. IsVisibleProperty and
 * GetDefaultValue decide which properties are shown and how they start out, based on Source and on
 * the enclosing grid or content node. Each transformation method finds its slot definition by
 * matching LayoutSlotName against the InternalName of the layout definition's children. If that
 * slot is optional and Include is false, the markup is deleted; otherwise it is redirected through
 * GetAttributeValue. GetVariables then yields up to three generated variables, depending on Source
 * and on the grid's selection and summary settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Language;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Supported;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.PanelDefinition;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Builders;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// LayoutVariableNode - Static Layout Variable
    /// </summary>
    [NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include")]
    [VariableDef("Variable", VariableVisibilityType_Enum.Public, "{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Public, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Public, "S_{InternalName}", true)]
	[ControlDef("SDTControlName", ControlType_Enum.Custom, ControlVisibilityType_Enum.Public, "SDTLayoutVariable_{InternalName}", true)]
    [IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
    [IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
    {
        /// <summary>
        /// Tree caption built from a source-specific label plus a suffix: the slot name in
        /// parentheses, or "(Invisible)" when LayoutSlotName is empty. For example, attribute
        /// CustomerName in slot Name gives "CustomerName (Name)". An excluded node shows "Not
        /// Included" whatever its source.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                string caption = null;

                if (!Include)
                    caption = "Not Included";
                else
                {
                    switch (Source)
                    {
                        // An attribute source with no reference yet falls back to the generic word
                        // "Attribute", so the caption never holds a null name.
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            if (Attribute != null)
                                caption = Attribute.GetName(FormDesignerPart.Model);
                            else
                                caption = "Attribute";
                            break;
                        // Both the SDT name and FieldSpecifier must be non-empty to build
                        // "Sdt.Path". For example, SDT Order with FieldSpecifier "Lines.Qty" gives
                        // "Order.Lines.Qty". Otherwise the base caption is used.
                        case DynamicLayoutVariableSourceEnum.SDT:
                            if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
                                caption = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
                            else
                                caption = base.InternalCaption;
                            break;
                        // A variable source (and any other value) is labelled by the node's own
                        // InternalName, which is also the generated variable's name.
                        default:
                            caption = InternalName;
                            break;
                    }
                }

                if (!string.IsNullOrEmpty(LayoutSlotName))
                    return $"{caption} ({LayoutSlotName})";

                return $"{caption} (Invisible)";
            }
        }

        /// <summary>
        /// Picks the icon key. The NOT_INCLUDED_* keys are the ones registered by the IconDef
        /// attributes on this class. An SDT source always gets the SDTVariable icon. Attribute and
        /// variable sources switch to the "not included" icon when WillBeIncluded is false or when
        /// no slot name is set.
        /// </summary>
        public override string ImageName
        {
            get
            {
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        if (WillBeIncluded() && !string.IsNullOrEmpty(LayoutSlotName))
                            return "Attribute";
                        return "NOT_INCLUDED_ATT";
                    case DynamicLayoutVariableSourceEnum.SDT:
                        return "SDTVariable";
                    default:
                        if (WillBeIncluded() && !string.IsNullOrEmpty(LayoutSlotName))
                            return "Variable";
                        return "NOT_INCLUDED_VAR";
                }
            }
        }

        /// <summary>
        /// Read-only key that ties this node to a LayoutDefinitionVariableNode with the same
        /// InternalName. Every slot lookup in this class matches on this value.
        /// </summary>
        [DefaultValue("")]
        [NodePropertyDefinition]
        [ReadOnly(true)]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// Visibility is resolved through IsVisibleProperty: the property is shown only when the
        /// matching slot definition is optional, or when no slot definition matches. Defaults to
        /// true, so a new node is included.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[DefaultValue(true)]
        public bool Include
        {
            get { return GetPropertyValue<bool>("Include"); }
            set { SetPropertyValue("Include", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string Description
        {
            get { return GetPropertyValue<string>("Description"); }
            set { SetPropertyValue("Description", value); }
        }

        /// <summary>
        /// Chooses which property group (SDT, Variable or Attribute definition) is visible and
        /// which branch every switch in this class takes. Its default comes from the parent content
        /// node's DefaultSource.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public DynamicLayoutVariableSourceEnum Source
        {
            get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
            set { SetPropertyValue("Source", value); }
        }

        /// <summary>
        /// Default is resolved in GetDefaultValue. It becomes true only when the related attribute
        /// is part of the primary key of the grid's base transaction.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
		[Description("Include In Selection Key")]
        public bool SelectedKey
        {
            get { return GetPropertyValue<bool>("SelectedKey"); }
            set { SetPropertyValue("SelectedKey", value); }
        }

        #region SDT PROPERTIES

        #region SDT DEFINITION

        /// <summary>
        /// Read-only. Its default is supplied by GetParentSDTAndLevel: either the SDT the parent
        /// content is based on, or the SDT of the enclosing grid.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("SDT Definition")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        [ReadOnly(true)]
        public KBObjectReference SDT
        {
            get { return GetPropertyValue<KBObjectReference>("SDT"); }
            set { SetPropertyValue("SDT", value); }
        }

        /// <summary>
        /// Name of the SDT member. FieldSpecifier derives its default from this value, prefixed
        /// with the grid's SDT level when there is one.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("SDT Definition")]
        public string Field
        {
            get { return GetPropertyValue<string>("Field"); }
            set { SetPropertyValue("Field", value); }
        }

        /// <summary>
        /// Dot-separated path from the SDT root to the bound item, such as "Lines.Qty".
        /// GetFieldSpecifier walks this path segment by segment, and TypeInfo and
        /// DefineVariableBasedOnBasedOnSDTITem look the item up by it.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        [Category("SDT Definition")]
        [ReadOnly(true)]
        public string FieldSpecifier
        {
            get { return GetPropertyValue<string>("FieldSpecifier"); }
            set { SetPropertyValue("FieldSpecifier", value); }
        }

        #endregion

        #region VARIABLE DEFINITION

        /// <summary>
        /// Domain or attribute that the generated variable is typed from.
        /// DefineVariableBasedOnBasedOnReference treats any kind other than Domain as an attribute.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Variable Definition")]
        public BasedOnReference BasedOn
        {
            get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
            set { SetPropertyValue("BasedOn", value); }
        }

        /// <summary>
        /// Defaults to true when the enclosing grid has a base transaction.
        /// AppendLoadEventInitializationCode and ShouldLoadFromAttribute also require BasedOn to be
        /// attribute-based.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Variable Definition")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool LoadFromAttribute
        {
            get { return GetPropertyValue<bool>("LoadFromAttribute"); }
            set { SetPropertyValue("LoadFromAttribute", value); }
        }

        /// <summary>
        /// Defaults to true when the enclosing grid has a data provider. It drives the
        /// data-provider branch of AppendLoadEventInitializationCode.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Variable Definition")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool LoadFromDataProvider
        {
            get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
            set { SetPropertyValue("LoadFromDataProvider", value); }
        }

        #endregion

        #region ATTRIBUTE DEFINITION

        /// <summary>
        /// Attribute used when Source is Attribute. The reference settings disallow "none" and
        /// missing objects in the property editor.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Attribute Definition")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }

        #endregion
		#endregion
		/// <summary>
		/// Contributes no grid control properties: a new, empty dictionary is returned on every
		/// call.
		/// </summary>
		public Dictionary<string, Object> GetPropertiesForGridControl()
        {
            Dictionary<string, Object> properties = new Dictionary<string, Object>();

            return properties;
        }

        /// <summary>
        /// True only inside a BaseGridNode that asks for new row selection, and only when the data
        /// type supports selection. Outside a grid the &amp;&amp; short-circuits, so DataType (and
        /// with it TypeInfo) is not resolved at all.
        /// </summary>
        public bool GenerateRowSelectionVariable
        {
            get
            {
				BaseGridNode grid = GetParent<BaseGridNode>();
				if (grid != null && grid.ShouldGenerateNewRowSelection())
					return !EDBTypeHelper.IsSelectionUnsupportedDataType(DataType);
                else
                    return false;
            }
        }

        /// <summary>
        /// Resolves the name from the "RowSelectionVariable" VariableDef, "S_{InternalName}". For
        /// example, InternalName Price gives S_Price.
        /// </summary>
        public string GridRowSelectionVariableName
        {
            get { return GetVariableNameFromId("RowSelectionVariable"); }
        }

        /// <summary>
        /// Resolves the name from the "SelectionSummaryVariable" VariableDef. For example,
        /// InternalName Price gives SelectionSummary_Price.
        /// </summary>
        public string SelectionSummaryVariableName
        {
            get { return GetVariableNameFromId("SelectionSummaryVariable"); }
        }

        /// <summary>
        /// Shows each source-specific property only for its matching Source. Properties not listed
        /// here are always visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "BasedOn":
                case "LoadFromAttribute":
                case "LoadFromDataProvider":
                case "VariableName":
                    return Source == DynamicLayoutVariableSourceEnum.Variable;

                case "Attribute":
                    return Source == DynamicLayoutVariableSourceEnum.Attribute;

                case "SDT":
                case "Field":
                case "FieldSpecifier":
                    return Source == DynamicLayoutVariableSourceEnum.SDT;

				// A selection key only makes sense inside a grid, so the property is hidden when
				// there is no BaseGridNode ancestor.
				case "SelectedKey":
                    BaseGridNode grid = GetParent<BaseGridNode>();
                    return grid != null;

                case "Include":
                    // Looks up this node's slot definition among the parent content node's layout
                    // definition children by name. Include is offered only when that slot is
                    // optional; when no slot matches, Include is shown.
                    LayoutDefinitionVariableNode relatedLVNode = (LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == LayoutSlotName);
                    if (relatedLVNode != null)
                        return relatedLVNode.Optional;
                    else
                        return true;
            }

            return true;
        }

        /// <summary>
        /// Returns whether a default was produced. The final `value != null` return reports false
        /// for unlisted properties and for the Source/Description cases when no value was set.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out Object value)
        {
            // value starts as null so that the shared final check reports false for unlisted
            // properties. SDT, FieldSpecifier and the grid-related cases return early instead of
            // breaking.
            value = null;
            switch (propertyName)
            {
                // The out level is discarded because only the SDT reference matters here.
                case "SDT":
                    value = GetParentSDTAndLevel(this, out _);
                    return value != null;

                // Prefixes Field with the grid's SDT level. For example, level "Lines" and Field
                // "Qty" give "Lines.Qty", and with no level the result is just "Qty".
                case "FieldSpecifier":
                    string levelSDT;
                    GetParentSDTAndLevel(this, out levelSDT);
                    if (!string.IsNullOrEmpty(levelSDT))
                        value = levelSDT + "." + this.Field;
                    else
                        value = this.Field;
                    return value != null;

                case "Source":
                    // Taken from the parent content node, so sibling nodes start out with the same
                    // source.
                    value = (Parent as LayoutContentNode).DefaultSource;
                    break;

                // Only attribute and variable sources get a default description. For an SDT source
                // value stays null, so no default is reported.
                case "Description":
                    switch (Source)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            value = GetDefaultDescriptionForAttribute(properties);
                            break;
                        case DynamicLayoutVariableSourceEnum.Variable:
                            value = GetDefaultDescriptionForVariable(properties);
                            break;
                    }
                    break;
				case "SelectedKey":
					{
						// value becomes true only when the related attribute's name equals, by
						// case-sensitive string comparison, a key attribute on the root level of
						// the grid's base transaction. Otherwise value stays null and no default
						// is reported, rather than a default of false.
						LayoutGridNode grid = GetParent<LayoutGridNode>();
						Jalnora.Genexus.Common.Objects.Attribute relatedAtt = GetRelatedAttribute();
						if (relatedAtt != null && grid != null && grid.BaseTrn != null)
						{
							Transaction trn = grid.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;
							if (((TransactionLevel)trn.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
								value = true;
						}
					}
					return value != null;
                case "LoadFromDataProvider":
                    {
                        // The boxed bool is never null, so a default is always reported. It is
                        // false when there is no grid or the grid has no data provider.
                        var grid = GetParent<BaseGridNode>();
                        value = (grid != null) && (grid.DataProvider != null);
                    }
                    return value != null;
                case "LoadFromAttribute":
                    {
                        // Same pattern as LoadFromDataProvider, keyed on the grid's base
                        // transaction.
                        var grid = GetParent<BaseGridNode>();
                        value = (grid != null) && (grid.BaseTrn != null);
                    }
                    return value != null;
            }
            
            return value != null;
        }

        /// <summary>
        /// Finds the attribute that backs this node: the Attribute reference for an attribute
        /// source, or the BasedOn object when a variable is attribute-based. An SDT source, or a
        /// domain-based variable, yields null.
        /// </summary>
        private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
        {
            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    return Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                case DynamicLayoutVariableSourceEnum.Variable:
                    if (BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
                        return Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                    else
                        return null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Reads the Attribute from the property bag being edited rather than from this node's
        /// stored value, so the default follows the pending selection. Without an attribute it
        /// falls back to the singular form of InternalName.
        /// </summary>
        private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
        {
            var attributeKey = properties.GetPropertyValue<KBObjectReference>("Attribute");
            if (attributeKey != null)//When we select an attribute we should have the description of the attribute
                return (attributeKey.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
            else//We go back to the default description of the attribute related to the variable
                return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
        }

        /// <summary>
        /// An attribute-based variable takes the attribute's contextual title. Otherwise the
        /// singular InternalName is split at each lower-to-upper case change: if ToSingular returns
        /// "CustomerName", the result is "Customer Name". An empty InternalName gives an empty
        /// string.
        /// </summary>
        private object GetDefaultDescriptionForVariable(IPropertyBag properties)
        {
            if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
            {
                return ((Jalnora.Genexus.Common.Objects.Attribute)Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
            }
            else if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
                return Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
            else
                return string.Empty;
        }

        /// <summary>
        /// All node-specific validation is the data-source check below.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            return ValidateDataSource(output);
        }

        /// <summary>
        /// A slot that is excluded and optional skips validation entirely. Otherwise the checks for
        /// the current Source run, and the first failure adds one error, positioned on this node,
        /// and returns false.
        /// </summary>
        private bool ValidateDataSource(OutputMessages output)
        {
            bool variableDefInOptional = false;
            // The slot lookup happens only when Include is false. An included node is always
            // validated, whether or not its slot is optional.
            if (!Include)
            {
                var tempAux = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == LayoutSlotName);

                var dynamicVariableDefinition = (LayoutDefinitionVariableNode)tempAux;

                variableDefInOptional = dynamicVariableDefinition.Optional;
            }

            if (variableDefInOptional)
                return true;

            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    {
                        if (Attribute == null)
                        {
                            output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                            return false;
                        }
                    }
                    break;
                case DynamicLayoutVariableSourceEnum.Variable:
                    {
                        // A variable source needs BasedOn because the generated variable's type
                        // comes from it.
                        if (BasedOn == null)
                        {
                            output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                            return false;
                        }

                        // The generated name may contain only ASCII letters, digits and
                        // underscores. For example, "Order_Total2" passes and "Order-Total" fails.
                        // An empty name also fails, because + needs at least one character.
                        if (!Regex.IsMatch(VariableName, @"^[A-Za-z0-9_]+$"))
                        {
                            output.Add(new OutputError(String.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                            return false;
                        }
                    }
                    break;
                // Only the field path is checked here. The SDT reference is read-only and set from
                // its default.
                case DynamicLayoutVariableSourceEnum.SDT:
                    {
                        if (string.IsNullOrEmpty(FieldSpecifier))
                        {
                            output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
                            return false;
                        }
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Rewrites the layout XML for this slot. Elements are found with the slot's
        /// VariableXpathSearchExpression, and nothing happens when LayoutSlotName is empty.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (!string.IsNullOrEmpty(LayoutSlotName))
            {
                LayoutDefinitionVariableNode layoutVariableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == LayoutSlotName);

                if (layoutVariableNode.Optional && !Include)
                {
                    // Matches are copied into a list first, so that nodes are not removed from the
                    // document while the selected node list is still being enumerated.
                    List<XmlNode> nodeList = new List<XmlNode>();

                    foreach (XmlNode uiElement in xml.SelectNodes(layoutVariableNode.VariableXpathSearchExpression))
                    {
                        nodeList.Add(uiElement);
                    }

                    //Layout usages of invisible variable are deleted.
                    foreach (XmlNode node in nodeList)
                    {
                        node.ParentNode.RemoveChild(node);
                    }

                }
                else
                {
                    // Each usage is pointed at the concrete source via its "attribute" value, and
                    // its label caption is set to Description. The labelCaption attribute is
                    // created first when the element lacks it, because indexing a missing
                    // attribute returns null.
                    foreach (XmlNode uiElement in xml.SelectNodes(layoutVariableNode.VariableXpathSearchExpression))
                    {
                        uiElement.Attributes["attribute"].Value = GetAttributeValue();

                        if (uiElement.Attributes["labelCaption"] == null)
                        {
                            XmlAttribute labelCaption = xml.OwnerDocument.CreateAttribute("labelCaption");
                            uiElement.Attributes.Append(labelCaption);
                        }

                        uiElement.Attributes["labelCaption"].Value = Description;

                        // The grandparent is the grid when this node sits in the content of a
                        // grid. Grid cells are marked read-only.
                        if (this.Parent.Parent is BaseGridNode)
                        {
                            WebLayoutHelper.SetProperty(uiElement, "readonly", true.ToString());
                        }

                        // SDT fields are rendered through the custom control named by the
                        // SDTControlName ControlDef. Inside a grid the field path from
                        // GetFieldSpecifier is used, which includes Item(0) steps for collections;
                        // elsewhere the raw FieldSpecifier is used.
                        if (Source == DynamicLayoutVariableSourceEnum.SDT)
                        {
							WebLayoutHelper.SetProperty(uiElement, "controlName", GetControlNameFromId("SDTControlName"));

                            if (this.Parent.Parent is BaseGridNode)
                                WebLayoutHelper.SetProperty(uiElement, "fieldSpecifier", GetFieldSpecifier());
                            else
                                WebLayoutHelper.SetProperty(uiElement, "fieldSpecifier", FieldSpecifier);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Same rewrite applied to the HTML form, using the slot's HTML XPath and that format's
        /// attribute names: AttID, ReadOnly, ControlName and FieldSpecifier. Unlike the layout XML,
        /// no label caption is written here.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (!string.IsNullOrEmpty(LayoutSlotName))
            {
                LayoutDefinitionVariableNode layoutVariableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == LayoutSlotName);

	            if (layoutVariableNode.Optional && !Include)
	            {
		            List<XmlNode> nodeList = new List<XmlNode>();

		            foreach (XmlNode uiElement in htmlForm.SelectNodes(layoutVariableNode.VariableHTMLXpathSearchExpression))
		            {
			            nodeList.Add(uiElement);
		            }

		            //Layout usages of invisible variable are deleted.
		            foreach (XmlNode node in nodeList)
		            {					
			            node.ParentNode.RemoveChild(node);
		            }

	            }
	            else
	            {
		            foreach (XmlNode uiElement in htmlForm.SelectNodes(layoutVariableNode.VariableHTMLXpathSearchExpression))
		            {
			            uiElement.Attributes["AttID"].Value = GetAttributeValue();

			            if (this.Parent.Parent is BaseGridNode)
			            {
				            WebLayoutHelper.SetProperty(uiElement, "ReadOnly", "True");
			            }

			            if (Source == DynamicLayoutVariableSourceEnum.SDT)
			            {
				            WebLayoutHelper.SetProperty(uiElement, "ControlName", GetControlNameFromId("SDTControlName"));

				            if (this.Parent.Parent is BaseGridNode)
					            WebLayoutHelper.SetProperty(uiElement, "FieldSpecifier", GetFieldSpecifier());
				            else
					            WebLayoutHelper.SetProperty(uiElement, "FieldSpecifier", FieldSpecifier);
			            }

		            }				
	            }
            }
        }

        /// <summary>
        /// Builds the reference that replaces the slot placeholder. An SDT source gives "&amp;"
        /// plus the SDT variable of the nearest SDT-owning ancestor. A variable source gives
        /// "&amp;" plus its own name, for example "&amp;Total". An attribute source gives the bare
        /// attribute name. Any other source throws.
        /// </summary>
        private string GetAttributeValue()
        {
            string value;
            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.SDT:
                    {
                        BaseDesignerNode aux = CommonHelpers.GetParentSDTNode(this);
                        value = $"&{GetVariableSDT(aux)}";
                    }
                    break;
                case DynamicLayoutVariableSourceEnum.Variable:
                    value = '&' + GetVariableNameFromId("Variable");
                    break;
                case DynamicLayoutVariableSourceEnum.Attribute:
                    value = Attribute.GetName(FormDesignerPart.Model);
                    break;
                default:
                    throw new System.NotImplementedException(Messages.LayoutVariableSourceNotSupported);
            }

            return value;
        }

        /// <summary>
        /// A grid supplies its grid SDT variable. Any other node is treated as a LayoutContentNode
        /// that owns the SDT variable.
        /// </summary>
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
	        if (baseDesignerNode is BaseGridNode)
	        {
		        return (baseDesignerNode as BaseGridNode).GridSDTVariableName();
	        }
	        return (baseDesignerNode as LayoutContentNode).GetSDTVariableName();
        }

		/// <summary>
		/// Records the same renaming as ApplyTransformation, as map entries, for later
		/// substitution. The key is the slot definition's own "&amp;" variable name, not this
		/// node's. Dictionary.Add throws if that key is already present. Excluded optional slots
		/// add nothing.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
			if (!String.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode layoutVariableNode = layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
                    if (!layoutVariableNode.Optional || this.Include)
                    {
                        if (Source == DynamicLayoutVariableSourceEnum.Variable || Source == DynamicLayoutVariableSourceEnum.Attribute)
                        {
                            variableNameMap.Add("&" + layoutVariableNode.GetVariableNameFromId("Variable"), GetAttributeValue());
                        }
                        else if (Source == DynamicLayoutVariableSourceEnum.SDT)
                        {
                            BaseDesignerNode parentSDT = CommonHelpers.GetParentSDTNode(this);
                            string varName = $"&{GetVariableSDT(parentSDT)}";
                            // Inside a grid the SDT field is reached through the current row, as
                            // in "&GridSdt.CurrentItem.Lines.Qty". Outside a grid it is reached
                            // directly, as "&ContentSdt.Lines.Qty".
                            if (this.Parent.Parent is BaseGridNode)
                                variableNameMap.Add("&" + layoutVariableNode.GetVariableNameFromId("Variable"), $"{varName}.CurrentItem.{this.FieldSpecifier}");
                            else
                                variableNameMap.Add("&" + layoutVariableNode.GetVariableNameFromId("Variable"), varName + "." + this.FieldSpecifier);
                            // Also maps the slot variable to this node's SDT control name, so
                            // references to the variable can be redirected to the custom control.
                            varAsControlNameMap.Add("&" + layoutVariableNode.GetVariableNameFromId("Variable"), this.GetControlNameFromId("SDTControlName"));
                        }
                    }
                }
        }

		/// <summary>
		/// Iterator that yields nothing until it is enumerated. Variables come out in a fixed order
		/// (the data variable, row selection, then selection summary), each tagged with the id of
		/// its VariableDef so that its name follows that pattern.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // Only a variable source needs its own data variable. Attribute and SDT sources bind
            // directly to existing data.
            if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                var variable = new Jalnora.Genexus.Common.Variable(varPart);
                this.DefineVariableBasedOnBasedOnReference(variable);

                yield return new FormVariable(variable, "Variable");
            }

            if (GenerateRowSelectionVariable)
            {
                var rowSelectVariable = new Jalnora.Genexus.Common.Variable(varPart);
                // The row selection variable takes the type of the source: the attribute itself,
                // the BasedOn domain or attribute, or the SDT item.
                switch (this.Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        rowSelectVariable.AttributeBasedOn = (KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute);
                        break;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        this.DefineVariableBasedOnBasedOnReference(rowSelectVariable);
                        break;
                    case DynamicLayoutVariableSourceEnum.SDT:
                        this.DefineVariableBasedOnBasedOnSDTITem(rowSelectVariable);
                        break;
                }

                yield return new FormVariable(rowSelectVariable, "RowSelectionVariable");
            }

            BaseGridNode grid = this.GetParent<BaseGridNode>();
            // A summary variable is generated only when the grid lists this item in its selection
            // summary.
            if (grid != null && grid.ContainsGridItemInSummary(this))
            {
                var selectionSummaryVariable = new Jalnora.Genexus.Common.Variable(varPart);
                switch (this.Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        selectionSummaryVariable.AttributeBasedOn = (KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute);
                        break;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        this.DefineVariableBasedOnBasedOnReference(selectionSummaryVariable);
                        break;
                    case DynamicLayoutVariableSourceEnum.SDT:
                        this.DefineVariableBasedOnBasedOnSDTITem(selectionSummaryVariable);
                        break;
                }

                yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
            }
        }

        /// <summary>
        /// Define var as based on the domain or attribute of BasedOn
        /// </summary>
        /// <param name="var"></param>
        public void DefineVariableBasedOnBasedOnReference(Jalnora.Genexus.Common.Variable var)
        {
            if (this.BasedOn.BasedOn == BasedOnType.Domain)
            {
                var.DomainBasedOn = (Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain);
            }
            else
            {
                var.AttributeBasedOn = (Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute);
            }
        }

        /// <summary>
        /// Define var as based on the SDT item
        /// </summary>
        /// <param name="var"></param>
        public void DefineVariableBasedOnBasedOnSDTITem(Jalnora.Genexus.Common.Variable var)
        {
            SDTItem sdt = CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
            EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdt);
        }

        /// <summary>
        /// Infer properties of dynamic variable depending on data source.
        /// </summary>
        /// <param name="datt">Description attribute (e.g. for fill-in one-line dynamic variable).</param>
        /// <param name="iatt">ImageFiles attributes</param>
        /// <param name="pkAtts">Primary key attributes</param>
        /// <param name="candidateAttributes">Corresponds to attributes. If empty and no groupping (Groupping is not supported in 10.1), a choice of suitable attributes is provided.</param>
        /// <param name="varDefinition"></param>
        internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts,
            AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes,
            LayoutDefinitionVariableNode varDefinition)
        {
            AbstractAttribute att;
            bool selectedKey;
            varDefinition.SelectAttributeBasedOnInference(
                pkAtts,
                datt,
                iatt,
                candidateAttributes,
                out att,
                out selectedKey);

            if (att != null)
            {
                // The chosen attribute's name is proposed as the internal name, which in turn
                // drives the generated variable names.
                this.CandidateInternalName = att.Name;

                this.Field = att.Name;
                this.BasedOn = att.BasedOn;
                this.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                // SelectedKey is only ever set to true here, so an earlier true value is never
                // cleared.
                if (selectedKey)
                    this.SelectedKey = true;

            }

            //Load From Attribute
            BaseGridNode grid = this.GetParent<BaseGridNode>();
            if (grid != null)	// It should allways be the case
            {
                if (grid.BaseTrn != null)
                    this.LoadFromAttribute = true;

                if (grid.DataProvider != null)
                    this.LoadFromDataProvider = true;
            }
        }

        /// <summary>
        /// Same value as VariableName: the name produced by the "Variable" VariableDef.
        /// </summary>
        public string GetEffectiveVariableName()
        {
            return VariableName;
        }

        /// <summary>
        /// A node counts as included when Include is set, or when its slot is not optional, so an
        /// excluded flag has no effect on a required slot.
        /// </summary>
        private bool WillBeIncluded()
        {
			return Include || !((LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == LayoutSlotName)).Optional;
        }

		/// <summary>
		/// Content based directly on an SDT binds at the SDT root, with an empty level. Otherwise
		/// the grandparent grid supplies its SDT and the level path inside it. A node with no
		/// parent gets null and an empty level.
		/// </summary>
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            if (node.Parent != null)
            {
                LayoutContentNode content = node.Parent as LayoutContentNode;
                if (content.BasedOnSDT != null)
                {
                    levelSDT = string.Empty;
                    return content.BasedOnSDT;
                }

                BaseGridNode grid = node.Parent.Parent as BaseGridNode;
                levelSDT = grid.LevelGridSDT;
                return grid.GridSDT;
            }

            levelSDT = string.Empty;
            return null;
        }

        /// <summary>
        /// Gets the SDT object referenced by objref.
        /// </summary>
        /// <param name="objref"></param>
        /// <returns></returns>
        public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
        {
            var model = this.FormDesignerPart.Model;

            // Test if object already exists
            KBObject obj = null;
            if (objref != null)
                obj = objref.GetKBObject(model);
            if (null != obj)
            {
                if (obj is Jalnora.Genexus.Common.Objects.SDT)
                    return obj as Jalnora.Genexus.Common.Objects.SDT;
                else
                    return null;
            }
            return null;
        }

        /// <summary>
        /// Turns FieldSpecifier into a path that inserts "Item(0)." wherever the containing level
        /// is a collection. For example, a collection root holding collection Lines holding Qty
        /// turns "Lines.Qty" into "Item(0).Lines.Item(0).Qty". Names are matched
        /// case-insensitively, and a missing segment throws.
        /// </summary>
        private string GetFieldSpecifier()
        {
            var sdtObject = this.GetSDTFromReference(this.SDT);
            var levelSdtPart = sdtObject.Parts.Get<Jalnora.Genexus.Common.Parts.SDTStructurePart>();
            string[] idList = FieldSpecifier.Split('.');
            ISDTStructureItem it = levelSdtPart.Root;
            StringBuilder builder = new StringBuilder();
            for (int idx = 0; idx < idList.Length; idx++)
            {
                // On the first pass the current item is the structure root. Later passes continue
                // only when the previous segment was a level.
                SDTLevel vit = it as SDTLevel;

                string level_name = idList[idx];
                if (idx > 0)
                    builder.Append(".");
                if (vit.IsCollection)
                    builder.Append("Item(0).");
                builder.Append(level_name);
                var item = vit.Items.Where(entry => entry.Name.ToLowerInvariant() == level_name.ToLowerInvariant());
                if (item.Count() <= 0)
                    throw new WebPanelDesignerException(String.Format(Messages.SDTItemIsNotDefined, level_name, sdtObject.Name));
                it = (ISDTStructureItem)item.ElementAt(0);

                // The path must end on a leaf item. If the last segment is a level, or an inner
                // segment is a leaf, null is returned.
                if (idx == idList.Length - 1)
                    return (it is SDTLevel) ? null : builder.ToString();
                if (!(it is SDTLevel))
                    return null;
            }
            return null;
        }

        public bool IsSelectedKey()
        {
            return SelectedKey;
        }

        /// <summary>
        /// Grid cells for this node always use the "Attribute_Grid" theme class.
        /// </summary>
        public ClassType Theme
        {
            get { return new ClassType(this.FormDesignerPart.Model, "Attribute_Grid"); }
        }

        /// <summary>
        /// Grid item settings are fixed: the cell is visible at every size, never appears in the
        /// selected-rows grid, and has no selected or key variable.
        /// </summary>
        public bool Visible
        {
            get
            {
                return true;
            }
        }

        public bool ShowInExtraSmall
        {
            get { return true; }
        }

        public bool ShowInSmall
        {
            get { return true; }
        }

        public bool ShowInMedium
        {
            get { return true; }
        }

        public bool ShowInLarge
        {
            get
            {
                return true;
            }
        }

        public bool ShouldShowInSelectedGrid()
        {
            return false;
        }

        public string SelectedVariableName
        {
            get { return null; }
        }

        public string GridKeyVariableName
        {
            get { return null; }
        }
        
		/// <summary>
		/// Loading from an attribute requires BasedOn to be attribute-based as well as the flag
		/// being set.
		/// </summary>
		public bool ShouldLoadFromAttribute()
        {
            return (BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute);
        }

        /// <summary>
        /// Resolved from the "Variable" VariableDef, whose pattern is the node's InternalName.
        /// </summary>
        public string VariableName
        {
            get
            {
                return base.GetVariableNameFromId("Variable");
            }
        }


        /// <summary>
        /// For a data-provider grid this emits a line like "&amp;Total = &amp;DPItem.Total", where
        /// the item member is assumed to have the variable's name. For other grids, a non-SDT node
        /// based on an attribute and set to load from it gets a leading CRLF and "&amp;Total =
        /// CustomerTotal". The first form ends with a newline and the second starts with one.
        /// </summary>
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            if ((grid_type == BaseGridNode.GridType_Enum.DataProviderGrid) && (this.LoadFromDataProvider)) {
				sb.AppendLine(String.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), gridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}else if (!(this.Source == DynamicLayoutVariableSourceEnum.SDT) && (this.BasedOn.BasedOn == BasedOnType.Attribute) && (this.LoadFromAttribute) && (grid_type != BaseGridNode.GridType_Enum.DataProviderGrid))
			{
				KBObjectReference attributeReference = new KBObjectReference(this.BasedOn.ObjKey);
				sb.AppendFormat("\r\n&{0} = {1}", GetVariableNameFromId("Variable"), attributeReference.GetName(FormDesignerPart.Model));
			}

        }

        /// <summary>
        /// Resolved through TypeInfo, so it follows the same per-source rules.
        /// </summary>
        public Jalnora.Genexus.Common.eDBType DataType
        {
            get
            {
                return TypeInfo.Type;
            }
        }

        /// <summary>
        /// The typed object depends on Source: the attribute, the BasedOn domain or attribute, or,
        /// for any other source, the SDT item found at FieldSpecifier.
        /// </summary>
        public Jalnora.Genexus.Common.ITypedObject TypeInfo
        {
            get
            {
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        return Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        return BasedOn.GetTypedObject(FormDesignerPart.Model);
                    default:
                        SDTItem sdt = CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), FieldSpecifier);
                        return sdt;
                }
            }
        }

        /// <summary>
        /// Expression that reads the current value. The SDT form uses only the leaf item's name
        /// after the grid's current row, as in "&amp;GridSdt.CurrentItem.Qty", not the full
        /// FieldSpecifier. Outside a grid an SDT node yields an empty string.
        /// </summary>
        public string ValueExpression
        {
            get
            {
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        return '&' + VariableName;
                    default:
                        SDTItem sdt = CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), FieldSpecifier);

                        BaseGridNode grid = GetParent<BaseGridNode>();
                        if (grid != null)
                        {
                            return '&' + grid.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdt.Name;
                        }
                        else
                            return string.Empty;
                }
            }
        }

        /// <summary>
        /// Like ValueExpression, but a variable is named without "&amp;", and an SDT source has no
        /// name at all.
        /// </summary>
        public string EffectiveVarAttName
        {
            get
            {
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        return VariableName;
                    default:
                        return string.Empty;
                }
            }
        }

		/// <summary>
		/// Cells are always read-only and carry no aggregation variable or aggregation choice.
		/// </summary>
		public bool Readonly => true;

		public string AggregationVariableName => null;

		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
        {
            return IncludeAggregation_Enum.Unselected;
        }

        public override int GetHelpPageId()
        {
	        return 20899;
        }
        #region Explicit Interface Implementation

        /// <summary>
        /// The grid interface sees the same InternalName as the designer node.
        /// </summary>
        string IGridItem.InternalName { get { return InternalName; } }
        #endregion

        #region IValidateNode Members

        /// <summary>
        /// Forwards to the validity check inherited from the base node, which can in turn run
        /// InternalValidateData.
        /// </summary>
        bool IValidateNode.IsValid()
        {
			return IsValid();
        }

        #endregion
    }
}
