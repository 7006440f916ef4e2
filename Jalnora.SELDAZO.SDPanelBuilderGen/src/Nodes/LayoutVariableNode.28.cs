/*
 * Represents one variable slot of a dynamic layout inside the panel designer. The slot is bound to
 * an attribute, a plain variable or a field of an SDT, and its values live in the node's property
 * bag. IsVisibleProperty and GetDefaultValue decide which properties the designer shows and what
 * they default to, and InternalValidateData checks that a required slot is filled. At generation
 * time, each slot is matched by LayoutSlotName against the InternalName of a child of the layout
 * definition. ApplyTransformation then rewrites or removes the matching layout XML,
 * AddControlsToTransformationMap records the variable renaming, and GetVariables and
 * InitializeGridVariable declare and load the backing variable.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Language;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The attributes register this node type with the designer: the caption is rebuilt from the
    /// listed properties, and the image from Source and Include. The two IconDef keys are the names
    /// ImageName returns for slots that will not be included.
    /// </summary>
    [VariableDefAttribute("Variable", VariableVisibilityType_Enum.NotConfigurable, "{InternalName}", true)]
    [IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
    [IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [NodeDefinitionAttribute("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include", ImageProperties = "Source:Include")]
    internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
    {
        /// <summary>
        /// Builds the label shown in the designer tree. When Include is false the label is always
        /// "Not Included"; otherwise it depends on Source. For example, an SDT named Customer with
        /// FieldSpecifier Address.City in slot Title gives "Customer.Address.City (Title)".
        /// </summary>
        public override string InternalCaption
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                string caption;
                if (!Include)
                {
                    caption = "Not Included";
                }
                else
                {
                    switch (Source)
                    {
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            if (Attribute == null)
                            {
                                caption = "Attribute";
                            }
                            else
                            {
                                // An attribute reference is shown by its resolved name in the
                                // model, not by the node's InternalName.
                                caption = Attribute.GetName(FormDesignerPart.Model);
                            }
                            break;

                        case DynamicLayoutVariableSourceEnum.SDT:
                            // An SDT with no resolvable name or no field specifier falls back to
                            // the base caption, so only a complete SDT binding gets the dotted
                            // form.
                            if (SDT == null || string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)))
                            {
                                caption = base.InternalCaption;
                            }
                            else if (!string.IsNullOrEmpty(FieldSpecifier))
                            {
                                caption = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
                            }
                            else
                            {
                                caption = base.InternalCaption;
                            }
                            break;

                        default:
                            caption = InternalName;
                            break;
                    }
                }

                // A slot name is appended only when one is set, so a node with no slot shows the
                // bare caption.
                if (string.IsNullOrEmpty(LayoutSlotName))
                {
                    return caption;
                }

                return caption + " (" + LayoutSlotName + ")";
            }
        }

        /// <summary>
        /// Picks the tree icon. SDT-sourced nodes always get the SDT icon, whether or not they are
        /// included. Attribute and variable nodes switch to the "not included" icons registered on
        /// the class when WillBeIncluded is false.
        /// </summary>
        public override string ImageName
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.SDT:
                        return "SDTVariable";

                    case DynamicLayoutVariableSourceEnum.Attribute:
                        if (!WillBeIncluded())
                        {
                            return "NOT_INCLUDED_ATT";
                        }
                        return "Attribute";

                    default:
                        if (!WillBeIncluded())
                        {
                            return "NOT_INCLUDED_VAR";
                        }
                        return "Variable";
                }
            }
        }

        /// <summary>
        /// Name of the layout definition slot this node fills. Every slot lookup in this class
        /// compares it with a definition child's InternalName. It is read-only in the property
        /// grid.
        /// </summary>
        [NodePropertyDefinition]
        [ReadOnly(true)]
        [DefaultValue("")]
        public string LayoutSlotName
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                return GetPropertyValue<string>("LayoutSlotName");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
            {
                SetPropertyValue("LayoutSlotName", value);
            }
        }

        /// <summary>
        /// Defaults to true. IsVisibleProperty shows this property only when the matching slot is
        /// optional or has no match, so a mandatory slot cannot be switched off from the grid.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        [DefaultValue(true)]
        public bool Include
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                return GetPropertyValue<bool>("Include");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
            {
                SetPropertyValue("Include", value);
            }
        }

        /// <summary>
        /// Label text written to the layout as labelCaption. GetDefaultValue fills it only for
        /// attribute and variable sources; for SDT sources there is no default.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string Description
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                return GetPropertyValue<string>("Description");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
            {
                SetPropertyValue("Description", value);
            }
        }

        /// <summary>
        /// Chooses which of the SDT, variable or attribute property groups IsVisibleProperty shows.
        /// Its default comes from the parent LayoutContentNode's DefaultSource.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public DynamicLayoutVariableSourceEnum Source
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
            {
                SetPropertyValue("Source", value);
            }
        }

        /// <summary>
        /// Shown only when the node sits under a BaseGridNode. InferPropertiesFromDatasource sets
        /// it to true whenever the slot definition prefers the primary key.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        [DefaultValue(false)]
        [Description("Include In Selection Key")]
        public bool SelectedKey
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                return GetPropertyValue<bool>("SelectedKey");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
            {
                SetPropertyValue("SelectedKey", value);
            }
        }

        /// <summary>
        /// Read-only in the grid. Its default is the SDT reference resolved by SDTHandlingHelper
        /// from the node's position.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [ReadOnly(true)]
        [Category("SDT Definition")]
        [BaseDesignerNodeVisibleResolver("Source")]
        public KBObjectReference SDT
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                return GetPropertyValue<KBObjectReference>("SDT");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
            {
                SetPropertyValue("SDT", value);
            }
        }

        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("SDT Definition")]
        public string Field
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                return GetPropertyValue<string>("Field");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
            {
                SetPropertyValue("Field", value);
            }
        }

        /// <summary>
        /// Full dotted path of the SDT field. Its default joins the helper's path prefix with
        /// Field, as traced in GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [ReadOnly(true)]
        [BaseDesignerNodeDefaultValueResolver("Field")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("SDT Definition")]
        public string FieldSpecifier
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                return GetPropertyValue<string>("FieldSpecifier");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
            {
                SetPropertyValue("FieldSpecifier", value);
            }
        }

        /// <summary>
        /// Type source for a Variable-sourced slot: a domain or an attribute, as GetVariables and
        /// GetDefaultDescriptionForVariable distinguish.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Variable Definition")]
        [BaseDesignerNodeVisibleResolver("Source")]
        public BasedOnReference BasedOn
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                return GetPropertyValue<BasedOnReference>("BasedOn");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
            {
                SetPropertyValue("BasedOn", value);
            }
        }

        /// <summary>
        /// Used by InitializeGridVariable for transaction grids. It is visible only for variables
        /// based on an attribute inside a grid without a data provider.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Variable Definition")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Source")]
        public bool LoadFromAttribute
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                return GetPropertyValue<bool>("LoadFromAttribute");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
            {
                SetPropertyValue("LoadFromAttribute", value);
            }
        }

        /// <summary>
        /// Used by InitializeGridVariable for data provider grids. It is visible only for variable
        /// sources inside a grid that has a data provider.
        /// </summary>
        [Category("Variable Definition")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [NodePropertyDefinition]
        public bool LoadFromDataProvider
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                return GetPropertyValue<bool>("LoadFromDataProvider");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
            {
                SetPropertyValue("LoadFromDataProvider", value);
            }
        }

        /// <summary>
        /// Attribute bound when Source is Attribute. InferPropertiesFromDatasource also fills it
        /// from the best matching candidate.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        [Category("Attribute Definition")]
        public KBObjectReference Attribute
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                return GetPropertyValue<KBObjectReference>("Attribute");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
            {
                SetPropertyValue("Attribute", value);
            }
        }

		/// <summary>
		/// Decides per property whether the designer shows it. Unlisted property names are always
		/// visible. The grid-related cases depend on whether a BaseGridNode ancestor exists and
		/// whether it has a DataProvider.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            BaseGridNode parentNode = base.GetParent<BaseGridNode>();
            switch (propertyName)
            {
                case "SDT":
                case "Field":
                case "FieldSpecifier":
                    return Source == DynamicLayoutVariableSourceEnum.SDT;

                // VariableName is listed here as well as BasedOn, so both appear only for variable
                // sources.
                case "VariableName":
                case "BasedOn":
                    return Source == DynamicLayoutVariableSourceEnum.Variable;

                case "Attribute":
                    return Source == DynamicLayoutVariableSourceEnum.Attribute;

                // The direct parent must be a LayoutContentNode for this cast. Include is offered
                // when the matched slot is optional, or when no slot matches LayoutSlotName.
                case "Include":
                    {
                        Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode varNode = (Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.Where((BaseDesignerNode n) =>
                        {
                            return n.InternalName == LayoutSlotName;
                        }).FirstOrDefault();
                        if (varNode == null)
                        {
                            return true;
                        }
                        return varNode.Optional;
                    }

                case "SelectedKey":
                    return parentNode != null;

                // The BasedOn value is read from the supplied property bag rather than the node,
                // so an unsaved edit in the grid is already taken into account.
                case "LoadFromAttribute":
                    if (Source == DynamicLayoutVariableSourceEnum.Variable)
                    {
                        BasedOnReference b = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
                        if (b != null && b.BasedOn == BasedOnType.Attribute)
                        {
                            return parentNode != null && parentNode.DataProvider == null;
                        }
                    }
                    return false;

                case "LoadFromDataProvider":
                    if (Source == DynamicLayoutVariableSourceEnum.Variable)
                    {
                        return parentNode != null && parentNode.DataProvider != null;
                    }
                    return false;

                default:
                    return true;
            }
        }

		/// <summary>
		/// Supplies defaults for properties whose resolvers point here. It returns true only when a
		/// non-null value was produced. Unknown names, and Description for SDT sources, leave value
		/// null and return false. The two Load cases always produce a boxed bool, so they always
		/// return true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            string fieldSpecifier;
            KBObjectReference sdt;
            BaseGridNode grid;
            DynamicLayoutVariableSourceEnum memberVar;
            value = null;
            switch (propertyName)
            {
                case "Description":
                    memberVar = Source;
                    if (memberVar == DynamicLayoutVariableSourceEnum.Attribute)
                    {
                        value = GetDefaultDescriptionForAttribute(properties);
                    }
                    else if (memberVar == DynamicLayoutVariableSourceEnum.Variable)
                    {
                        value = GetDefaultDescriptionForVariable(properties);
                    }
                    break;

                case "Source":
                    // Precondition: the parent is a LayoutContentNode, because its DefaultSource
                    // is read without a null check.
                    value = (base.Parent as LayoutContentNode).DefaultSource;
                    break;

                case "SDT":
                    SDTHandlingHelper.GetSDTReference(this, out sdt, out fieldSpecifier);
                    value = sdt;
                    break;

                // Joins the helper's SDT path with Field. For example, a prefix of Items and a
                // Field of Name give Items.Name; with no prefix the default is just Name.
                case "FieldSpecifier":
                    SDTHandlingHelper.GetSDTReference(this, out sdt, out fieldSpecifier);
                    if (!string.IsNullOrEmpty(fieldSpecifier))
                    {
                        value = fieldSpecifier + "." + properties.GetPropertyValue<string>("Field");
                    }
                    else
                    {
                        value = properties.GetPropertyValue<string>("Field");
                    }
                    break;

                // Defaults to true only when an enclosing grid has a data provider. This mirrors
                // the visibility rule in IsVisibleProperty.
                case "LoadFromDataProvider":
                    grid = base.GetParent<BaseGridNode>();
                    value = grid != null && grid.DataProvider != null;
                    break;

                // Defaults to true when an enclosing grid has a base transaction.
                case "LoadFromAttribute":
                    grid = base.GetParent<BaseGridNode>();
                    value = grid != null && grid.BaseTrn != null;
                    break;
            }

            return value != null;
		}

		/// <summary>
		/// Uses the attribute's contextual title when an attribute is set. Otherwise it uses the
		/// singular form of InternalName produced by Pluralizer.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
        {
            KBObjectReference attribute = properties.GetPropertyValue<KBObjectReference>("Attribute");
            if (attribute != null)
            {
                return (attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
            }

            return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
        }

        /// <summary>
        /// For an attribute-based variable, takes that attribute's contextual title. Otherwise it
        /// turns InternalName into words: if Pluralizer yields CustomerName, the regex inserts a
        /// space before each capital that follows a lowercase letter, giving "Customer Name". An
        /// empty name gives an empty description.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetDefaultDescriptionForVariable(IPropertyBag properties)
        {
            object description;
            BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
            if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
            {
                description = ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey)).ContextualTitleProperty;
            }
            else if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                description = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
            }
            else
            {
                description = string.Empty;
            }

            return description;
        }

		/// <summary>
		/// Checks that a slot which must be filled has its binding. A node with Include true must
		/// always be filled; an excluded node must be filled only when its slot is mandatory. It
		/// stops at the first problem, so at most one error is added, and the message includes the
		/// slot name and the parent's caption.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool InternalValidateData(OutputMessages output)
        {
            bool mustBeSet = true;
            if (!Include)
            {
                Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode varNode = (Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.Where((BaseDesignerNode n) =>
                {
                    return n.InternalName == LayoutSlotName;
                }).FirstOrDefault();
                // As in IsVisibleProperty, a LayoutSlotName with no matching definition slot is
                // treated as optional.
                mustBeSet = varNode != null && !varNode.Optional;
            }

            if (mustBeSet)
            {
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        if (Attribute == null)
                        {
                            output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                            return false;
                        }
                        break;

                    case DynamicLayoutVariableSourceEnum.Variable:
                        if (BasedOn == null)
                        {
                            output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                            return false;
                        }

                        // The pattern allows only letters, digits and underscore, with at least
                        // one character. For example, Total_2 passes, while Total-2 and an empty
                        // name fail.
                        if (!Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
                        {
                            output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                            return false;
                        }
                        break;

                    // For SDT sources only FieldSpecifier is checked, and only for being
                    // non-empty.
                    case DynamicLayoutVariableSourceEnum.SDT:
                        if (string.IsNullOrEmpty(FieldSpecifier))
                        {
                            output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                            return false;
                        }
                        break;
                }
            }

            return true;
        }

        public void ApplyTransformation(XmlNode xml, Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
            // The slot is looked up by LayoutSlotName; FirstOrDefault returns null when no slot of
            // the layout definition has that InternalName, and then there is nothing to
            // transform.
            Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode varNode = (Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode)layoutNode.Children.Where((BaseDesignerNode n) =>
            {
                return n.InternalName == LayoutSlotName;
            }).FirstOrDefault();
            if (varNode == null)
            {
                return;
            }
            // An optional slot that is switched off is removed from the layout XML entirely. Every
            // other case, including a mandatory slot with Include false, is rewritten with this
            // node's binding.
            if (varNode.Optional && !Include)
            {
                // The query results are copied to a list first, and the nodes are detached in a
                // second loop, so nodes are not removed while the XPath results are still being
                // enumerated.
                List<XmlNode> nodesToRemove = new List<XmlNode>();
                foreach (XmlNode node in xml.SelectNodes(varNode.VariableXpathSearchExpression))
                {
                    nodesToRemove.Add(node);
                }


                foreach (XmlNode node in nodesToRemove)
                {
                    node.ParentNode.RemoveChild(node);
                }
            }
            else
            {
                foreach (XmlNode node in xml.SelectNodes(varNode.VariableXpathSearchExpression))
                {
                    // Each matched element must carry an "attribute" XML attribute, since its
                    // value is assigned directly. It receives the name produced by
                    // GetAttributeValue, such as an attribute name or an &-prefixed variable.
                    node.Attributes["attribute"].Value = GetAttributeValue();
                    Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.SetProperty(node, "labelCaption", Description);
                    if (Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.SetProperty(node, "fieldSpecifier", Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDTHandlingHelper.GetFieldSpecifier(((Jalnora.Architecture.Common.Objects.KBObjectPart)this.FormDesignerPart).Model, this.SDT, this.FieldSpecifier));
                    }

                    // The caller receives every rewritten element through modifiedNodes. Removed
                    // elements are not added.
                    modifiedNodes.Add(node);
                }
            }
        }

        /// <summary>
        /// Finds the node that defines the enclosing SDT and returns the variable name the helper
        /// derives from it. It throws with a message naming Field when the node is not inside an
        /// SDT section.
        /// </summary>
        public string GetSDTVariableName()
        {
            BaseDesignerNode sdtNode = Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDTHandlingHelper.GetSDTDefinerNode(this);
            if (sdtNode == null)
            {
                throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(Messages.VariableNodeMustExistWithinSDTSection, this.Field));
            }

            return Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDTHandlingHelper.GetSDTVariableName_recursive(sdtNode);
        }

		/// <summary>
		/// Produces the name written into the layout. Attribute sources give the bare attribute
		/// name, while variable and SDT sources get a leading &amp;. With Source Attribute, the
		/// Attribute property is dereferenced directly, so it must be set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetAttributeValue()
        {
            string value;
            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    value = Attribute.GetName(FormDesignerPart.Model);
                    break;

                case DynamicLayoutVariableSourceEnum.Variable:
                    value = "&" + GetVariableNameFromId("Variable");
                    break;

                case DynamicLayoutVariableSourceEnum.SDT:
                    value = "&" + GetSDTVariableName();
                    break;

                default:
                    throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
            }

            return value;
        }

		/// <summary>
		/// Records how the layout definition's variable name maps to this node's binding, using the
		/// same inclusion rule as ApplyTransformation. Assigning through the indexer means a
		/// repeated key keeps the last value written.
		/// </summary>
		public void AddControlsToTransformationMap(Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode varNode = (Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode)layoutNode.Children.Where((BaseDesignerNode n) =>
            {
                return n.InternalName == LayoutSlotName;
            }).FirstOrDefault();
            if (varNode == null)
            {
                return;
            }
            if (!varNode.Optional || Include)
            {
                if (Source == DynamicLayoutVariableSourceEnum.Attribute || Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    variableNameMap["&" + varNode.GetVariableNameFromId("Variable")] = GetAttributeValue();
                }
                else if (this.Parent.Parent is BaseGridNode)
                {
                    variableNameMap["&" + varNode.GetVariableNameFromId("Variable")] = GetAttributeValue() + ".CurrentItem." + this.FieldSpecifier;
                }
                else
                {
                    variableNameMap["&" + varNode.GetVariableNameFromId("Variable")] = GetAttributeValue() + "." + this.FieldSpecifier;
                }
            }
        }
		
		/// <summary>
		/// Lazily yields at most one variable, and only for variable sources, when the caller
		/// enumerates. BasedOn is read without a null check, so for this source it must be set.
		/// InternalValidateData requires that before generation.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                Jalnora.Genexus.Common.Variable var = new Jalnora.Genexus.Common.Variable(varPart);
                // Anything other than a domain is resolved as an attribute. If the key points to
                // another object type, the cast yields null.
                if (BasedOn.BasedOn == BasedOnType.Domain)
                {
                    var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
                }
                else
                {
                    var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                }

                yield return new FormVariable(var, "Variable");
            }
        }

        /// <summary>
        /// Chooses an attribute for the slot by the definition's preferences, in this order:
        /// primary key, description attribute, image attribute, an attribute directly based on the
        /// preferred domain, and then one whose based-on object itself uses that domain. Each later
        /// step runs only while no match has been found.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode varDefinition)
        {
            AbstractAttribute bestmatch = null;
            if (varDefinition.PreferPrimaryKey)
            {
                bestmatch = pkAtt;
                // SelectedKey is set whenever the primary key is preferred, even if pkAtt is null
                // and a later preference supplies the match.
                SelectedKey = true;
            }

            if (bestmatch == null && varDefinition.PreferDescriptionAttribute)
            {
                bestmatch = datt;
            }

            if (bestmatch == null && varDefinition.PreferImageAttribute)
            {
                bestmatch = iatt;
            }

            if (bestmatch == null && varDefinition.PreferAttributesBasedOnDomain != null)
            {
                bestmatch = (candidateAttributes.FirstOrDefault<AbstractAttribute>((AbstractAttribute t) =>
                {
                    return t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
                }));
            }

            // This second domain search looks up the object each candidate is based on and
            // compares that object's own domain. It catches candidates that reach the preferred
            // domain only indirectly.
            if (bestmatch == null && varDefinition.PreferAttributesBasedOnDomain != null)
            {
                bestmatch = (candidateAttributes.FirstOrDefault<AbstractAttribute>((AbstractAttribute t) =>
                {
                    Jalnora.Genexus.Common.IDomainTypedObject domainAttribute = KBObject.Get(FormDesignerPart.Model, t.BasedOn.ObjKey) as Jalnora.Genexus.Common.IDomainTypedObject;
                    if (domainAttribute == null || domainAttribute.DomainBasedOn == null)
                    {
                        return false;
                    }
                    return domainAttribute.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
                }));
            }

            // A match fills the candidate name, Field, BasedOn and Attribute together. Without a
            // match, only the candidate name is set, to the Source name such as "Attribute".
            if (bestmatch != null)
            {
                CandidateInternalName = bestmatch.Name;
                Field = bestmatch.Name;
                BasedOn = bestmatch.BasedOn;
                this.Attribute = new KBObjectReference(bestmatch.BasedOn.ObjKey);
            }
            else
            {
                CandidateInternalName = Source.ToString();
            }
        }

		/// <summary>
		/// True when Include is set, or when the matched slot is mandatory. In the second case the
		/// null-conditional lookup returns null when no slot matches, and null compared with false
		/// gives false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool WillBeIncluded()
        {
            // Same inclusion rule as ApplyTransformation; as in IsVisibleProperty, an unmatched
            // LayoutSlotName counts as optional.
            return Include || ((Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.Where((BaseDesignerNode n) =>
            {
                return n.InternalName == LayoutSlotName;
            }).FirstOrDefault())?.Optional == false;
        }

#region "IGridVariableNode"

        /// <summary>
        /// These IGridVariableNode members return fixed values: the node is never shown in the
        /// selected grid and has no selection or key variable.
        /// </summary>
        public bool ShowInSelectedGrid
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get
            {
                return false;
            }
		}

        public string SelectedVariableName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get
            {
                return null;
            }
        }

        public string GridKeyVariableName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get
            {
                return null;
            }
        }

        /// <summary>
        /// Derived from the id "Variable", the same id used by GetVariables, GetAttributeValue and
        /// InitializeGridVariable, so all of them refer to one variable.
        /// </summary>
        public string VariableName
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                return GetVariableNameFromId("Variable");
			}
        }

        /// <summary>
        /// Returns grid load code for this variable, or an empty string. Transaction grids assign
        /// the based-on attribute, such as "&amp;Price = Price". Data provider grids copy the
        /// same-named member of the grid's item variable, such as "&amp;Price = &amp;Item.Price".
        /// Any other grid type gives no code.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            StringBuilder sb = new StringBuilder();
            if (GridType == GridType_Enum.TransactionGrid)
            {
                // BasedOn is dereferenced here, so for a transaction grid it must be set.
                if (this.BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
                {
                    KBObjectReference reference = new KBObjectReference(this.BasedOn.ObjKey);
                    sb.AppendLine(string.Format("&{0} = {1}", VariableName, reference.GetName(this.FormDesignerPart.Model)));
                }
            }
            else if (GridType == GridType_Enum.DataProviderGrid)
            {
                if (LoadFromDataProvider)
                {
                    sb.AppendLine(string.Format("&{0} = &{1}.{0}", VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
                }
            }

            return sb.ToString();
        }

        public override int GetHelpPageId()
        {
            return 20899;
        }
#endregion

#region IGridAttributeNode Members

        /// <summary>
        /// Explicit implementation that exposes the node's own InternalName to grid code.
        /// </summary>
        string IGridVariableNode.InternalName
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                return InternalName;
            }
        }

        /// <summary>
        /// Validation through IValidateNode delegates to the base IsValid.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IValidateNode.IsValid()
        {
            return base.IsValid();
        }

        #endregion

    }
}
