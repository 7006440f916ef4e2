/*
 * Defines a designer node for one variable slot of a dynamic web panel layout, whose value comes
 * from a variable, an attribute or a field of an SDT, as chosen by Source. Each property is stored
 * in the base node's property bag, and the designer calls IsVisibleProperty, GetDefaultValue and
 * the validation hooks to show, fill in and check these properties. At generation time
 * GetVariables yields the variable definitions to declare, ApplyTransformation and
 * ApplyTransformationToHtmlForm rewrite or remove the XML nodes that the layout definition's XPath
 * expressions match, and AddControlsToTransformationMap records name mappings for later renaming.
 * LayoutSlotName ties the node to the layout definition child with the same InternalName, and that
 * child's Optional flag together with Include decides whether the slot is generated, validated or
 * removed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ids declared by the VariableDef, ControlDef and IconDef attributes here ("Variable",
    // "RowSelectionVariable", "SelectionSummaryVariable", "ColumnsFilterSection",
    // "SDTControlName", "NOT_INCLUDED_ATT", "NOT_INCLUDED_VAR") are the ones passed to
    // GetVariableNameFromId, GetControlNameFromId and returned by ImageName below. Each name
    // template is built from InternalName, so renaming an id here means changing every lookup of
    // it in this class.
    [ObjectDesigner.Interop.NodeDefinition("LayoutVariableNode",
        false,
        "LanviRa.Resources.Icons, Variable",
        typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true,
        CaptionProperties = "LayoutSlotName:InternalName",
        ImageProperties = "Source:Include")]
    [ObjectDesigner.Generator.VariableDef("Variable",
        ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden,
        "{InternalName}", true)]
    [ObjectDesigner.Generator.VariableDef("RowSelectionVariable",
        ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden,
        "S_{InternalName}", true)]
    [ObjectDesigner.Generator.VariableDef("SelectionSummaryVariable",
        ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden,
        "SelectionSummary_{InternalName}", true)]
    [ObjectDesigner.Generator.ControlDef("ColumnsFilterSection",
        ObjectDesigner.Generator.ControlType_Enum.GridSection,
        ObjectDesigner.Generator.ControlVisibilityType_Enum.Hidden,
        "{InternalName}_ColumnsFilterSection", true)]
    [ObjectDesigner.Generator.ControlDef("SDTControlName",
        ObjectDesigner.Generator.ControlType_Enum.SDTVariable,
        ObjectDesigner.Generator.ControlVisibilityType_Enum.Hidden,
        "SDTLayoutVariable_{InternalName}", true)]
    [ObjectDesigner.Generator.IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [ObjectDesigner.Generator.IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
    class LayoutVariableNode : ObjectDesigner.UDM.BaseDesignerNode, IDynamicLayoutContentNode,
        ObjectDesigner.Interop.IVariablesGenerator,
        ObjectDesigner.Interop.INodeIsVisibleProperty,
        ObjectDesigner.Interop.INodeGetDefaultValue,
        IGridVariableNode, IGridItem,
        IGridAttributeNode, IGridSDTVariableNode,
        ObjectDesigner.Interop.IValidateNode
    {
		#region Overriden Methods
		// Builds the tree caption in two steps: a base text chosen by Include and Source, then a
		// suffix with the slot name. For example, an Attribute source bound to an attribute named
		// CustomerName in slot "Name" gives "CustomerName (Name)", an excluded node gives "Not
		// Included (Name)", and an empty slot name gives "CustomerName (Invisible)".
		public override string InternalCaption
		{
			get
			{
				string internalCaption = string.Empty;

				if (!this.Include)
				{
					internalCaption = "Not Included";
				}
				else
				{
					switch (this.Source)
					{
						case DynamicLayoutVariableSourceEnum.Variable:
							internalCaption = this.InternalName;
							break;
						case DynamicLayoutVariableSourceEnum.Attribute:
							// With no attribute chosen yet the caption falls back to the literal
							// "Attribute" rather than failing on a null reference.
							if (this.Attribute != null) internalCaption = this.Attribute.GetName(this.FormDesignerPart.Model);
							else internalCaption = "Attribute";
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							// The SDT form "SdtName.FieldSpecifier" is used only when both the SDT
							// name and FieldSpecifier are non-empty; otherwise the base class
							// caption is used.
							if (this.SDT != null && !string.IsNullOrEmpty(this.SDT.GetName(this.FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
								internalCaption = string.Format("{0}.{1}", this.SDT.GetName(this.FormDesignerPart.Model), FieldSpecifier);
							else
								internalCaption = base.InternalCaption;
							break;
						default:
							internalCaption = this.InternalName;
							break;
					}
				}

				// An empty LayoutSlotName marks a node that is not bound to any slot of the layout
				// definition, which the transformation methods also skip.
				if (string.IsNullOrEmpty(LayoutSlotName)) return internalCaption + " (Invisible)";
				return internalCaption + " (" + LayoutSlotName + ")";
			}
		}

		// Chooses the icon id; the NOT_INCLUDED_* ids are the IconDef entries on the class.
		// Attribute and variable nodes show the "not included" icon when the slot will be dropped
		// or has no slot name, while SDT nodes always show "SDTVariable" whatever their inclusion
		// state.
		public override string ImageName
		{
			get
			{
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						return ((WillBeIncluded() && !string.IsNullOrEmpty(LayoutSlotName)) ? "Attribute" : "NOT_INCLUDED_ATT");
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					default:
						return ((WillBeIncluded() && !string.IsNullOrEmpty(LayoutSlotName)) ? "Variable" : "NOT_INCLUDED_VAR");
				}
			}
		}
		#endregion Overriden methods

		#region Properties
		// Read-only key that links this node to the layout definition child whose InternalName
		// equals it; every lookup of the slot's Optional flag and XPath expressions goes through
		// this value.
		[ObjectDesigner.Interop.NodePropertyDefinition]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string LayoutSlotName
        {
            get { return base.GetPropertyValue<string>("LayoutSlotName"); }
            set { base.SetPropertyValue("LayoutSlotName", value); }
        }

        // Shown in the grid only when the matching slot is optional (see the "Include" case of
        // IsVisibleProperty); for required slots the value is ignored because WillBeIncluded and
        // the transformations treat them as included.
        [ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        [ObjectDesigner.Interop.NodePropertyDefinition]
        [DefaultValue(true)]
        public bool Include
        {
            get { return base.GetPropertyValue<bool>("Include"); }
            set { base.SetPropertyValue("Include", value); }
        }

        // Its default comes from GetDefaultValue, and ApplyTransformation writes it as the
        // labelCaption of each matched layout node.
        [ObjectDesigner.Interop.NodePropertyDefinition]
        [ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string Description
        {
            get { return base.GetPropertyValue<string>("Description"); }
            set { base.SetPropertyValue("Description", value); }
        }

        // The default is the parent LayoutContentNode's DefaultSource; most other properties
        // switch their visibility and defaults on this value.
        [ObjectDesigner.Interop.NodePropertyDefinition]
        [ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return base.GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { base.SetPropertyValue("Source", value); }
		}

        // Defaults to true when the related attribute belongs to the primary key of the grid's
        // base transaction, and InferPropertiesFromDatasource may also set it.
        [ObjectDesigner.Interop.NodePropertyDefinition]
		[System.ComponentModel.Description("Include In Selection Key")]
		[ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("")]
		public bool SelectedKey
		{
			get { return base.GetPropertyValue<bool>("SelectedKey"); }
			set { base.SetPropertyValue("SelectedKey", value); }
		}

        // Its default is the SDT found by GetParentSDTAndLevel: the parent layout's BasedOnSDT or
        // else the grandparent grid's GridSDT.
        [ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[ReadOnly(true)]
        [ObjectDesigner.Interop.NodePropertyDefinition(NotNull = true)]
        [Category("SDT Definition")]
        [ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Source")]
#pragma warning disable 0618           // KBObjectReferenceSettingsAttribute obsolete
        [Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Genexus.Common.Objects.SDT))]
#pragma warning restore 0618
        public Architecture.Common.Objects.KBObjectReference SDT
		{
			get { return base.GetPropertyValue<Architecture.Common.Objects.KBObjectReference>("SDT"); }
			set { base.SetPropertyValue("SDT", value); }
		}

        // Plain field name; FieldSpecifier derives its default from this value.
        [Category("SDT Definition")]
        [ObjectDesigner.Interop.NodePropertyDefinition(NotNull = true)]
        [ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Source")]
        public string Field
		{
			get { return base.GetPropertyValue<string>("Field"); }
			set { base.SetPropertyValue("Field", value); }
		}

        // Default is the parent level joined to Field, so level "Items" and Field "Price" give
        // "Items.Price", and an empty level gives just "Price".
        [ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("Field")]
		[ReadOnly(true)]
        [ObjectDesigner.Interop.NodePropertyDefinition(NotNull = true)]
        [Category("SDT Definition")]
        [ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Source")]
		public string FieldSpecifier
		{
			get { return base.GetPropertyValue<string>("FieldSpecifier"); }
			set { base.SetPropertyValue("FieldSpecifier", value); }
		}

        // Used only for the Variable source; DefineVariableBasedOnBasedOnReference reads it to
        // type the generated variable from a domain or an attribute.
        [ObjectDesigner.Interop.NodePropertyDefinition]
        [Category("Variable Definition")]
        [ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Source")]
        public ObjectDesigner.Types.BasedOnReference BasedOn
		{
			get { return base.GetPropertyValue<ObjectDesigner.Types.BasedOnReference>("BasedOn"); }
			set { base.SetPropertyValue("BasedOn", value); }
		}

        // Default is true when a grid ancestor has a DataProvider; ShouldLoadFromAttribute and
        // AppendLoadEventInitializationCode also require BasedOn to refer to an attribute.
        [ObjectDesigner.Interop.NodePropertyDefinition]
        [Category("Variable Definition")]
        [ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Source")]
        [ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool LoadFromAttribute
        {
            get { return base.GetPropertyValue<bool>("LoadFromAttribute"); }
            set { base.SetPropertyValue("LoadFromAttribute", value); }
        }

        // Same default rule as LoadFromAttribute; AppendLoadEventInitializationCode uses it only
        // for DataProvider grids.
        [ObjectDesigner.Interop.NodePropertyDefinition]
        [Category("Variable Definition")]
        [ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Source")]
        [ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool LoadFromDataProvider
        {
            get { return base.GetPropertyValue<bool>("LoadFromDataProvider"); }
            set { base.SetPropertyValue("LoadFromDataProvider", value); }
        }

        // Read by the Attribute source for captions, typing, validation and the generated
        // attribute name in the layout XML.
        [ObjectDesigner.Interop.NodePropertyDefinition]
        [Category("Attribute Definition")]
        [ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Source")]
#pragma warning disable 0618            // KBObjectReferenceSettingsAttribute obsolete
        [Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
#pragma warning restore 0618
        public Architecture.Common.Objects.KBObjectReference Attribute
        {
            get { return base.GetPropertyValue<Architecture.Common.Objects.KBObjectReference>("Attribute"); }
            set { base.SetPropertyValue("Attribute", value); }
        }
        #endregion Properties

        #region Region Grid Node Generation
        // Returns a new empty dictionary on each call, so this node adds no extra properties to
        // the grid control.
        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            Dictionary<string, object> rtn = new Dictionary<string, object>();
            return rtn;
        }

        // All three conditions must hold: a grid ancestor exists, that grid asks for the new row
        // selection, and the node's data type supports selection. DataType goes through TypeInfo,
        // so this evaluates the source-specific type lookup.
        public bool GenerateRowSelectionVariable
        {
            get
            {
                BaseGridNode baseGridNode = GetParent<BaseGridNode>();
                return (baseGridNode != null && baseGridNode.ShouldGenerateNewRowSelection() && !EDBTypeHelper.IsSelectionUnsupportedDataType(DataType));
            }
        }

        // Name generated from the "RowSelectionVariable" definition declared on the class.
        public string GridRowSelectionVariableName
        {
            get { return this.GetVariableNameFromId("RowSelectionVariable"); }
        }

        // Name generated from the "SelectionSummaryVariable" definition declared on the class.
        public string SelectionSummaryVariableName
        {
            get { return this.GetVariableNameFromId("SelectionSummaryVariable"); }
        }
        #endregion

        // Decides which properties the designer shows: the SDT, Attribute and Variable groups are
        // shown only for their own Source, SelectedKey only inside a grid, and any other property
        // is always shown.
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            BaseGridNode gridNode = GetParent<BaseGridNode>();
            switch (propertyName)
            {
                case "FieldSpecifier":
                case "Field":
                case "SDT":
                    return (this.Source == DynamicLayoutVariableSourceEnum.SDT);
                case "SelectedKey":
                    return gridNode != null;
                case "Attribute":
                    return (this.Source == DynamicLayoutVariableSourceEnum.Attribute);
                case "VariableName":
                case "BasedOn":
                case "LoadFromAttribute":
                case "LoadFromDataProvider":
                    return (this.Source == DynamicLayoutVariableSourceEnum.Variable);
                case "Include":
                    // Include is shown only when the layout definition slot with this node's
                    // LayoutSlotName is Optional; if no slot matches, it stays visible. The parent
                    // is cast to LayoutContentNode to reach the layout definition.
                    LayoutNodes.LayoutDefinitionVariableNode vc = (LayoutNodes.LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
                    if (vc != null) return vc.Optional;
                    return true;
                default:
                    break;
            }
            return true;
        }

        // Returns true only when a default was produced, with value left null otherwise. For
        // example, Description with an SDT source produces no default and returns false, while the
        // LoadFrom* cases always return true.
        public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            BaseGridNode gridNode = null;
            string levelSDT;
            value = null;
            switch (propertyName)
            {
                case "Source":
                    value = (this.Parent as LayoutContentNode).DefaultSource;
                    break;
                case "Description":
                    // Description defaults are only computed for Variable and Attribute sources;
                    // other sources fall through with no value.
                    switch (this.Source)
                    {
                        case DynamicLayoutVariableSourceEnum.Variable:
                            value = GetDefaultDescriptionForVariable(properties);
                            break;
                        case DynamicLayoutVariableSourceEnum.Attribute:
                            value = GetDefaultDescriptionForAttribute(properties);
                            break;
                        default:
                            break;
                    }
                    break;
                case "SelectedKey":
                    // Marks the node as a key when its related attribute's name matches an
                    // attribute of the primary key at the root level of the grid's base
                    // transaction; with no match, no attribute, or no grid, value stays null and
                    // false is returned.
                    LayoutGridNode layoutGridNode = this.GetParent<LayoutGridNode>();
                    Genexus.Common.Objects.Attribute relatedAtt = GetRelatedAttribute();
                    if (relatedAtt != null && layoutGridNode != null && layoutGridNode.BaseTrn != null)
                    {
                        Genexus.Common.Objects.Transaction baseTrn = layoutGridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Genexus.Common.Objects.Transaction;
                        if (((Genexus.Common.Parts.TransactionLevel)baseTrn.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
                            value = true;
                    }
                    return value != null;
                case "SDT":
                    // The level text from the out parameter is not needed for the SDT default
                    // itself.
                    value = GetParentSDTAndLevel(this, out levelSDT);
                    return value != null;
                case "FieldSpecifier":
                    // When the parent provides a level, the default is "level.Field", for example
                    // "Lines.Amount"; otherwise it is Field alone, which returns false if Field is
                    // null.
                    levelSDT = string.Empty;
                    GetParentSDTAndLevel(this, out levelSDT);
                    if (!string.IsNullOrEmpty(levelSDT))
                        value = levelSDT + "." + Field;
                    else
                        value = Field;
                    return value != null;
                case "LoadFromAttribute":
                    gridNode = this.GetParent<BaseGridNode>();
                    // value is a boxed bool, so it is never null and the method always reports a
                    // default here; the default is true only when a grid ancestor has a
                    // DataProvider.
                    value = (gridNode != null && gridNode.DataProvider != null);
                    return value != null;
                case "LoadFromDataProvider":
                    gridNode = this.GetParent<BaseGridNode>();
                    // Uses exactly the same condition as LoadFromAttribute, so both flags default
                    // together.
                    value = (gridNode != null && gridNode.DataProvider != null);
                    return value != null;
                default:
                    break;
            }
            return value != null;
        }

        // Resolves the attribute behind this node: the chosen attribute for the Attribute source,
        // or the BasedOn attribute for a variable based on an attribute; any other case yields
        // null.
        private Genexus.Common.Objects.Attribute GetRelatedAttribute()
        {
            switch (this.Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Genexus.Common.Objects.Attribute;
                case DynamicLayoutVariableSourceEnum.Variable:
                    if (BasedOn != null && BasedOn.BasedOn == ObjectDesigner.Types.BasedOnType.Attribute)
                        return Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Genexus.Common.Objects.Attribute;
                    break;
                default:
                    break;
            }
            return null;
        }

        // Reads from the property bag passed in rather than this node's stored values, so the
        // default reflects the values being edited. With an attribute set it returns that
        // attribute's contextual title, otherwise the singular form of InternalName.
        private object GetDefaultDescriptionForAttribute(Jalnora.Common.Properties.IPropertyBag properties)
        {
            Architecture.Common.Objects.KBObjectReference relatedAttRef = properties.GetPropertyValue<Architecture.Common.Objects.KBObjectReference>("Attribute");
            if (relatedAttRef != null)
            {
                Genexus.Common.Objects.Attribute relAtt = relatedAttRef.GetKBObject(this.FormDesignerPart.Model) as Genexus.Common.Objects.Attribute;
                return relAtt.ContextualTitleProperty;
            }
            else
            {
                string internalName = properties.GetPropertyValue<string>("InternalName");
                return Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(internalName);
            }
        }

        // For a variable not based on an attribute, the default is the singular form of
        // InternalName with a space inserted at each lower-to-upper case change; if ToSingular
        // yields "CustomerName", the regex gives "Customer Name". An empty or null InternalName
        // gives an empty description.
        private object GetDefaultDescriptionForVariable(Jalnora.Common.Properties.IPropertyBag properties)
        {
            object value;

            if ((properties.GetPropertyValue<ObjectDesigner.Types.BasedOnReference>("BasedOn") == null)
                || (properties.GetPropertyValue<ObjectDesigner.Types.BasedOnReference>("BasedOn").BasedOn != ObjectDesigner.Types.BasedOnType.Attribute))
            {
                if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
                    value = string.Empty;
                else
                    value = System.Text.RegularExpressions.Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
                return value;
            }
            else
            {
                // A variable based on an attribute takes that attribute's contextual title, the
                // same text an Attribute source would use.
                Genexus.Common.Objects.Attribute relatedAtt = (Genexus.Common.Objects.Attribute)Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, properties.GetPropertyValue<ObjectDesigner.Types.BasedOnReference>("BasedOn").ObjKey);
                value = relatedAtt.ContextualTitleProperty;
                return value;
            }
        }

		#region IValidateNode Members
		// Validation consists only of the data source check below.
		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			var validDataSource = this.ValidateDataSource(output);
			return validDataSource;
		}

		// Stops at the first problem, adding one High-level error located at this node and
		// returning false. Each message is formatted with the slot name and the parent layout's
		// caption.
		private bool ValidateDataSource(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			bool mustValidate = true;
			// An excluded node still has to be valid when its slot is required; validation is
			// skipped only for an excluded optional slot.
			if (!this.Include)
				mustValidate = !((LayoutNodes.LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName)).Optional;
			if (!mustValidate)
				return true;

			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					{
						// A Variable source needs BasedOn, since the generated variable takes its
						// type from it.
						if (this.BasedOn == null)
						{
							output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), Jalnora.Common.Diagnostics.MessageLevel.High, new Jalnora.Common.Location.IPosition[] { new ObjectDesigner.FormDesignerPosition(this) }));
							return false;
						}
						// The generated variable name may contain only ASCII letters, digits and
						// underscores: "Customer_1" passes, while "Cust Name" or "Año" fail.
						if (!System.Text.RegularExpressions.Regex.IsMatch(this.VariableName, "^[A-Za-z0-9_]+$"))
						{
							output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), Jalnora.Common.Diagnostics.MessageLevel.High, new Jalnora.Common.Location.IPosition[] { new ObjectDesigner.FormDesignerPosition(this) }));
							return false;
						}
						break;
					}
				case DynamicLayoutVariableSourceEnum.SDT:
					{
						// An SDT source needs a FieldSpecifier to bind the field.
						if (string.IsNullOrEmpty(this.FieldSpecifier))
						{
							output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), Jalnora.Common.Diagnostics.MessageLevel.High, new Jalnora.Common.Location.IPosition[] { new ObjectDesigner.FormDesignerPosition(this) }));
							return false;
						}
						break;
					}
				case DynamicLayoutVariableSourceEnum.Attribute:
					{
						// An Attribute source needs a chosen attribute.
						if (this.Attribute == null)
						{
							output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), Jalnora.Common.Diagnostics.MessageLevel.High, new Jalnora.Common.Location.IPosition[] { new ObjectDesigner.FormDesignerPosition(this) }));
							return false;
						}
						break;
					}
				default:
					break;
			}

			return true;
		}
		#endregion

		#region Region Layout Generation

		/* Dada la definición de pattern deducida para el Web Panel (que encapsula las modificaciones que el usuario hizo en el
		 * LayoutDefinition) y un documento XML que representa el código fuente del WebPanel que utiliza ese pattern, se aplican las
		 * transformations apropiadas en el XML del WebPanel y éste es generado con las modificaciones descritas en el pattern. 
		 */

		public void ApplyTransformation(System.Xml.XmlNode xml, LayoutNodes.LayoutDefinitionUIElementsNode layoutNode)
		{
			// Rewrites the web layout XML for this slot; a node without a slot name leaves the XML
			// untouched.
			if (string.IsNullOrEmpty(LayoutSlotName))
				return;

			// The layout definition entry with the same InternalName supplies the XPath that finds
			// this slot's nodes in the layout.
			LayoutNodes.LayoutDefinitionVariableNode vc = (LayoutNodes.LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

			// An optional slot that the user excluded is removed from the layout entirely instead
			// of being rebound.
			if (vc.Optional && !Include)
			{
				// Matches are collected into a list first so the XML tree is not changed while the
				// selected node list is still being enumerated.
				List<System.Xml.XmlNode> removeChildren = new List<System.Xml.XmlNode>();
				foreach (System.Xml.XmlNode child in xml.SelectNodes(vc.VariableXpathSearchExpression))
					removeChildren.Add(child);
				foreach (System.Xml.XmlNode n in removeChildren)
					n.ParentNode.RemoveChild(n);
				return;
			}

			foreach (System.Xml.XmlNode child in xml.SelectNodes(vc.VariableXpathSearchExpression))
			{
				// Binds the control to the generated value: "&VarName" for a variable, the
				// attribute name for an attribute, or "&SdtVar" for an SDT field.
				child.Attributes["attribute"].Value = GetAttributeValue();
				// The attribute is created when missing because the Attributes indexer returns
				// null for an absent name and the assignment below would otherwise fail.
				if (child.Attributes["labelCaption"] == null)
				{
					System.Xml.XmlAttribute labelCaption = xml.OwnerDocument.CreateAttribute("labelCaption");
					child.Attributes.Append(labelCaption);
				}
				child.Attributes["labelCaption"].Value = Description;

				// Controls whose grandparent is a grid are made read-only.
				if (this.Parent.Parent is BaseGridNode)
					Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(child, "readonly", true.ToString());

				// SDT fields also get the control name from the "SDTControlName" definition;
				// inside a grid the field path comes from GetFieldSpecifier, which adds "Item(0)."
				// before fields of collection levels, and elsewhere FieldSpecifier is used as is.
				if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(child, "controlName", this.GetControlNameFromId("SDTControlName"));
					if (this.Parent.Parent is BaseGridNode)
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(child, "fieldSpecifier", GetFieldSpecifier());
					else
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(child, "fieldSpecifier", FieldSpecifier);
				}
			}
		}

		public void ApplyTransformationToHtmlForm(System.Xml.XmlNode htmlForm, LayoutNodes.LayoutDefinitionUIElementsNode layoutNode)
		{
			// Does the same as ApplyTransformation for the HTML form, with the slot's HTML XPath
			// and the HTML property names (AttID, ReadOnly, ControlName, FieldSpecifier); no label
			// caption is written here.
			if (string.IsNullOrEmpty(LayoutSlotName))
				return;

			LayoutNodes.LayoutDefinitionVariableNode vc = (LayoutNodes.LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

			// Same removal rule as ApplyTransformation: excluded optional slots are deleted,
			// collected into a list before removal.
			if (vc.Optional && !Include)
			{
				List<System.Xml.XmlNode> removeChildren = new List<System.Xml.XmlNode>();
				foreach (System.Xml.XmlNode child in htmlForm.SelectNodes(vc.VariableHTMLXpathSearchExpression))
					removeChildren.Add(child);
				foreach (System.Xml.XmlNode n in removeChildren)
					n.ParentNode.RemoveChild(n);
				return;
			}

			foreach (System.Xml.XmlNode child in htmlForm.SelectNodes(vc.VariableHTMLXpathSearchExpression))
			{
				// Uses the same binding value as the web layout so both forms point to the same
				// variable or attribute.
				child.Attributes["AttID"].Value = GetAttributeValue();

				if (this.Parent.Parent is BaseGridNode)
					Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(child, "ReadOnly", "True");

				if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(child, "ControlName", this.GetControlNameFromId("SDTControlName"));
					if (this.Parent.Parent is BaseGridNode)
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(child, "FieldSpecifier", GetFieldSpecifier());
					else
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(child, "FieldSpecifier", FieldSpecifier);
				}
			}
		}

		// Builds the binding text for the Source: "&" plus the "Variable" name, the attribute
		// name, or "&" plus the SDT variable of the nearest parent SDT node. Any other Source
		// throws NotImplementedException.
		private string GetAttributeValue()
		{
			string value;
			DynamicLayoutVariableSourceEnum s = Source;
			switch (s)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					value = "&" + this.GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					value = this.Attribute.GetName(this.FormDesignerPart.Model);
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					// The parent SDT node may be a grid or a layout content node, and
					// GetVariableSDT handles both.
					var rowsSDT = (ObjectDesigner.UDM.BaseDesignerNode)CommonHelpers.GetParentSDTNode(this);
					value = "&" + GetVariableSDT(rowsSDT);
					break;
				default:
					throw new NotImplementedException(LanviRa.Resources.Messages.LayoutVariableSourceNotSupported);
			}
			return value;
		}

		/// <summary>
		/// Gets the SDT variable to define a row's fields bindings based on the SDT_Variable. The row can be
		/// contained in a sub level of the SDT.
		/// </summary>
		/// <param name="baseDesignerNode">An SDT node that may contains sublevels. It should be either 
		/// a Grid item or any other layout content node</param>
		/// <returns>The variable containing the SDT from which sublevels may depend</returns>
		public string GetVariableSDT(ObjectDesigner.UDM.BaseDesignerNode baseDesignerNode)
		{
			// A grid supplies its grid SDT variable name; any other node is cast to
			// LayoutContentNode and supplies its own SDT variable name.
			string rowsSDT;
			if (baseDesignerNode is BaseGridNode)
				rowsSDT = ((baseDesignerNode as BaseGridNode).GridSDTVariableName());
			else
				rowsSDT = ((baseDesignerNode as LayoutContentNode).GetSDTVariableName());
			return rowsSDT;
		}

        #region Layout transformations
        public void AddControlsToTransformationMap(LayoutNodes.LayoutDefinitionUIElementsNode layoutNode,
            Dictionary<string, string> controlNameMap,
            Dictionary<string, string> variableNameMap,
            Dictionary<string, string> varAsControlNameMap)
        {
            // Fills the rename maps only for nodes bound to a slot; keys are named after the
            // layout definition's variable, values after this node's source. Dictionary.Add throws
            // on a key already present, so each slot may be added once per map.
            if (!string.IsNullOrEmpty(LayoutSlotName))
            {
                LayoutNodes.LayoutDefinitionVariableNode vc = (LayoutNodes.LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
                // Equivalent to "the slot is required or the node is included"; excluded optional
                // slots add no mapping because their controls are removed.
                if (!vc.Optional || (vc.Optional && this.Include))
                {
                    if (this.Source == DynamicLayoutVariableSourceEnum.Variable || this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                    {
                        // Variable and Attribute sources map the definition's variable straight to
                        // GetAttributeValue, for example "&Price" to "&ProductPrice" or to an
                        // attribute name.
                        variableNameMap.Add("&" + vc.GetVariableNameFromId("Variable"), GetAttributeValue());
                    }
                    else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        ObjectDesigner.UDM.BaseDesignerNode rowSdtNode = CommonHelpers.GetParentSDTNode(this);
                        string varSDT = "&" + GetVariableSDT(rowSdtNode);
                        // Inside a grid the SDT field is reached through the current item: with
                        // SDT variable "Rows" and FieldSpecifier "Price", "&Price" maps to
                        // "&Rows.CurrentItem.Price", while outside a grid it maps to
                        // "&Rows.Price".
                        if (this.Parent.Parent is BaseGridNode) variableNameMap.Add("&" + vc.GetVariableNameFromId("Variable"), varSDT + ".CurrentItem." + this.FieldSpecifier);
                        else variableNameMap.Add("&" + vc.GetVariableNameFromId("Variable"), varSDT + "." + this.FieldSpecifier);
                        // SDT slots also map the definition's variable to this node's SDT control
                        // name, so the variable can be renamed as a control.
                        varAsControlNameMap.Add("&" + vc.GetVariableNameFromId("Variable"), this.GetControlNameFromId("SDTControlName"));
                    }
                }
            }
        }
        #endregion
		#endregion

		#region IVariablesGenerator implementation
        // Lazily yields up to three variables, in this order, each tagged with the id of a
        // VariableDef on the class: the bound variable (Variable source only), the row selection
        // variable, and the selection summary variable. Each is created in varPart and typed like
        // the node's source.
        public IEnumerable<ObjectDesigner.Generator.FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
        {
            Jalnora.Genexus.Common.Variable var;

			if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				var = new Jalnora.Genexus.Common.Variable(varPart);
				DefineVariableBasedOnBasedOnReference(var);
				yield return new ObjectDesigner.Generator.FormVariable(var, "Variable");
			}

			// The row selection variable copies the source's type: the attribute itself, the
			// BasedOn domain or attribute, or the SDT item.
			if (GenerateRowSelectionVariable)
			{
				var = new Jalnora.Genexus.Common.Variable(varPart);
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
					var.AttributeBasedOn = Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Genexus.Common.Objects.Attribute;
				else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
					DefineVariableBasedOnBasedOnReference(var);
				else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
					DefineVariableBasedOnBasedOnSDTITem(var);
				yield return new ObjectDesigner.Generator.FormVariable(var, "RowSelectionVariable");
			}

			// The summary variable is generated only when a grid ancestor includes this item in
			// its selection summary.
			BaseGridNode gridNode = this.GetParent<BaseGridNode>();
			if ((gridNode != null) && (gridNode.ContainsGridItemInSummary(this)))
			{
				var = new Jalnora.Genexus.Common.Variable(varPart);
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
					var.AttributeBasedOn = Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Genexus.Common.Objects.Attribute;
				else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
					DefineVariableBasedOnBasedOnReference(var);
				else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
					DefineVariableBasedOnBasedOnSDTITem(var);
				yield return new ObjectDesigner.Generator.FormVariable(var, "SelectionSummaryVariable");
			}
		}

		// A Domain BasedOn types the variable by that domain; any other BasedOn kind is looked up
		// as an attribute.
		public void DefineVariableBasedOnBasedOnReference(Genexus.Common.Variable var)
        {
            if (BasedOn.BasedOn == ObjectDesigner.Types.BasedOnType.Domain)
            {
				var.DomainBasedOn = Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Genexus.Common.Objects.Domain;
            }
            else
            {
				var.AttributeBasedOn = Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Genexus.Common.Objects.Attribute;
            }
        }

        public void DefineVariableBasedOnBasedOnSDTITem(Genexus.Common.Variable var)
        {
            // Finds the SDT item at FieldSpecifier in the referenced SDT and hands it to the type
            // helper to set the variable's type.
            Genexus.Common.Parts.SDT.SDTItem item = (Genexus.Common.Parts.SDT.SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);
            EDBTypeHelper.DefineVariableBasedOnSDTITem(var, item);
        }

		// Fills this node from data source inference: the layout definition entry picks the
		// attribute and whether it is a key, then the attribute's name, BasedOn and reference are
		// copied here. SelectedKey is only ever set to true, never cleared.
		internal void InferPropertiesFromDatasource(List<ObjectDesigner.AbstractAttribute> pkAtts, ObjectDesigner.AbstractAttribute datt, ObjectDesigner.AbstractAttribute iatt, List<ObjectDesigner.AbstractAttribute> candidateAttributes, LayoutNodes.LayoutDefinitionVariableNode varDefinition)
		{
			ObjectDesigner.AbstractAttribute selAtt;
			bool isKeyAttribute;

			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out selAtt, out isKeyAttribute);
			if (selAtt != null)
			{
				this.CandidateInternalName = selAtt.Name;
				this.Field = selAtt.Name;
				this.BasedOn = selAtt.BasedOn;
				this.Attribute = new Architecture.Common.Objects.KBObjectReference(selAtt.BasedOn.ObjKey);
				if (isKeyAttribute) this.SelectedKey = true;
			}
			// Inside a grid the load flags follow the grid's sources: a base transaction turns on
			// LoadFromAttribute and a DataProvider turns on LoadFromDataProvider.
			BaseGridNode gridNode = this.GetParent<BaseGridNode>();
			if (gridNode != null)
			{
				if (gridNode.BaseTrn != null)
					this.LoadFromAttribute = true;
				if (gridNode.DataProvider != null)
					this.LoadFromDataProvider = true;
			}
		}
		#endregion
		#region IGridVariableNode Members
		public string GetColumnFiltersSectionControlName()
		{
			// Name generated from the "ColumnsFilterSection" control definition declared on the
			// class.
			return this.GetControlNameFromId("ColumnsFilterSection");
		}
		public string GetEffectiveVariableName()
		{
			return VariableName;
		}

		#endregion
		#region Private Methods
		// A node is included when Include is set or when its layout definition slot is not
		// optional, so required slots always count as included.
		private bool WillBeIncluded()
		{
			return Include || !((LayoutNodes.LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName)).Optional;
		}
		#endregion

		#region Parent SDT Methods
		// Finds the SDT that feeds this node and the level within it: a parent layout based on an
		// SDT gives that SDT and an empty level, otherwise the grandparent grid gives its GridSDT
		// and LevelGridSDT. A node with no parent yields null and an empty level.
		internal Architecture.Common.Objects.KBObjectReference GetParentSDTAndLevel(ObjectDesigner.UDM.BaseDesignerNode node, out string levelSDT)
		{
			if (node.Parent != null)
			{
				var layoutNode = node.Parent as LayoutContentNode;
				if (layoutNode.BasedOnSDT != null)
				{
					levelSDT = string.Empty;
					return (Architecture.Common.Objects.KBObjectReference)layoutNode.BasedOnSDT;
				}
				else
				{
					var levelNode = node.Parent.Parent as BaseGridNode;
					levelSDT = levelNode.LevelGridSDT;
					return (Architecture.Common.Objects.KBObjectReference)levelNode.GridSDT;
				}
			}
			else
			{
				levelSDT = string.Empty;
				return null;
			}
		}

		// Returns null for a null reference, for an unresolved object, or for an object that is
		// not an SDT.
		public Genexus.Common.Objects.SDT GetSDTFromReference(Architecture.Common.Objects.KBObjectReference objref)
		{
			if (objref != null)
			{
				Architecture.Common.Objects.KBObject sdtKbObject = objref.GetKBObject(this.FormDesignerPart.Model);
				if (sdtKbObject != null && sdtKbObject is Genexus.Common.Objects.SDT)
					return (Genexus.Common.Objects.SDT)sdtKbObject;
			}
			return null;
		}

		// Walks the SDT structure along the dot-separated FieldSpecifier, matching names
		// case-insensitively, and prefixes each segment under a collection level with "Item(0).".
		// For "Items.Price" with a collection root and a collection level Items, the result is
		// "Item(0).Items.Item(0).Price". A missing segment throws WebPanelDesignerException.
		private string GetFieldSpecifier()
		{
			Genexus.Common.Objects.SDT sdt = this.GetSDTFromReference(this.SDT);
			Genexus.Common.Parts.SDTStructurePart structure = sdt.Parts.Get<Genexus.Common.Parts.SDTStructurePart>();
			string[] fieldSpecs = FieldSpecifier.Split(new char[] { '.' });
			StringBuilder sb = new StringBuilder();
			int lastIndex = 0;

			Genexus.Common.Parts.SDT.ISDTStructureItem item = (Genexus.Common.Parts.SDT.ISDTStructureItem)structure.Root;
			// The walk stops when all segments are used or when a non-level item is reached before
			// the path ends.
			for (int i = 0; i < fieldSpecs.Length && item is Genexus.Common.Parts.SDT.SDTLevel; i++)
			{
				Genexus.Common.Parts.SDT.SDTLevel level = item as Genexus.Common.Parts.SDT.SDTLevel;
				string field = fieldSpecs[i];

				if (i > 0)
					sb.Append(".");

				if (level.IsCollection)
					sb.Append("Item(0)." + field);
				else
					sb.Append(field);

				var matchingItems = level.Items.Where(it => it.Name.ToLowerInvariant() == field.ToLowerInvariant());
				if (matchingItems.Count() <= 0)
					throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDTItemIsNotDefined, field, sdt.Name));

				item = (Genexus.Common.Parts.SDT.ISDTStructureItem)matchingItems.ElementAt(0);
				lastIndex = i;
			}

			// A path that ends on a level rather than a field yields null.
			if (item is Genexus.Common.Parts.SDT.SDTLevel)
				return null;

			// Returns the path only when the last segment was matched; a path that reached a plain
			// field before its end yields null.
			if (lastIndex == fieldSpecs.Length - 1)
				return sb.ToString();

			return null;
		}
		#endregion

        #region Grid

        // Exposes the SelectedKey property for grid key handling.
        public bool IsSelectedKey()
        {
            return this.SelectedKey;
        }

        #endregion Grid

        #region IGridItem Members

        string IGridItem.InternalName => this.InternalName;

        // Grid items from this node always use the "Attribute_Grid" class and are shown on every
        // screen size.
        public ObjectDesigner.Types.ClassType Theme
        {
            get { return new ObjectDesigner.Types.ClassType(this.FormDesignerPart.Model, "Attribute_Grid"); }
        }

        public bool Visible
        {
            get { return true; }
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
            get { return true; }
        }

        // These nodes are never shown in the selected grid and have no selected or key variable
        // names.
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

        // True only for a variable based on an attribute whose LoadFromAttribute flag is set.
        public bool ShouldLoadFromAttribute()
        {
            return ((this.BasedOn != null) && (this.BasedOn.BasedOn == ObjectDesigner.Types.BasedOnType.Attribute) && (this.LoadFromAttribute));
        }

        #endregion

        #region IGridAttributeNode Members

        // Name generated from the "Variable" definition declared on the class.
        public string VariableName
        {
            get { return this.GetVariableNameFromId("Variable"); }
        }

        // Appends load code for a grid row. In a DataProvider grid with LoadFromDataProvider,
        // variable "Price" and item variable "DPItem" give the line "&Price = &DPItem.Price". SDT
        // nodes add nothing, and a variable based on an attribute with LoadFromAttribute in
        // another grid type gets a CRLF and "&Price = AttributeName".
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, System.Text.StringBuilder sb)
        {
            if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && LoadFromDataProvider)
            {
                sb.AppendLine(string.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), gridNode.GetVariableNameFromId("DataProviderSdtItem")));
                return;
            }

            if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                return;

            if (this.BasedOn != null && this.BasedOn.BasedOn == ObjectDesigner.Types.BasedOnType.Attribute && this.LoadFromAttribute && grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
            {
                Architecture.Common.Objects.KBObjectReference attRef = new Architecture.Common.Objects.KBObjectReference(this.BasedOn.ObjKey);
                sb.AppendFormat("\r\n&{0} = {1}", this.GetVariableNameFromId("Variable"), attRef.GetName(this.FormDesignerPart.Model));
            }
        }

        // The type comes from TypeInfo, so it follows the same per-source lookup.
        public Genexus.Common.eDBType DataType
        {
            get { return TypeInfo.Type; }
        }

        // The typed object depends on Source: the attribute, the BasedOn typed object, or for any
        // other source the SDT item at FieldSpecifier.
        public Genexus.Common.ITypedObject TypeInfo
        {
            get
            {
                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Genexus.Common.Objects.Attribute;
                }
                else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    return (Genexus.Common.ITypedObject)this.BasedOn.GetTypedObject(this.FormDesignerPart.Model);
                }
                return (Genexus.Common.ITypedObject)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
            }
        }

        // The expression reading this node's value: the attribute name, "&VarName", or inside a
        // grid "&GridSdtVar.CurrentItem.ItemName" using only the SDT item's own name; an SDT node
        // outside a grid gives an empty string.
        public string ValueExpression
        {
            get
            {
                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Genexus.Common.Objects.Attribute).Name;
                }
                else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    return "&" + VariableName;
                }
                else
                {
                    Genexus.Common.Parts.SDT.SDTItem sdtItem = (Genexus.Common.Parts.SDT.SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);
                    BaseGridNode gridNode = this.GetParent<BaseGridNode>();

                    if (gridNode != null)
                    {
                        return "&" + gridNode.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdtItem.Name;
                    }
                    return string.Empty;
                }
            }
        }

        // Attribute and Variable sources give the attribute or variable name; any other source
        // gives an empty string.
        public string EffectiveVarAttName
        {
            get
            {
                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Genexus.Common.Objects.Attribute).Name;
                }
                else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    return this.VariableName;
                }
                return string.Empty;
            }
        }

        // The column is always read-only and never aggregated.
        public bool Readonly
        {
            get { return true; }
        }

        public string AggregationVariableName
        {
            get { return null; }
        }

        public Jalnora.SELDAZO.Common.IncludeAggregation_Enum GetEffectiveIncludeAggregation()
        {
            return Jalnora.SELDAZO.Common.IncludeAggregation_Enum.None;
        }

        #endregion

        #region IValidateNode

        // Routes the interface's validity check to this node's own IsValid.
        bool ObjectDesigner.Interop.IValidateNode.IsValid()
        {
            return this.IsValid();
        }

        #endregion

        #region Help context id

        // Returns a fixed help page id for this node type.
        public override int GetHelpPageId()
        {
            return 20899;
        }

        #endregion
    }
}
