/*
 * Represents one variable slot of a dynamic layout in the form designer and binds it to a value
 * taken from a variable, an attribute or a field of an SDT, chosen by Source. The node's settings
 * live in the property bag behind GetPropertyValue and SetPropertyValue. GetDefaultValue and
 * IsVisibleProperty decide what the property grid shows and fills in. The slot is tied to its
 * layout definition by finding the definition child whose InternalName equals LayoutSlotName. That
 * definition drives validation, the map built by AddControlsToTransformationMap, and the rewriting
 * of layout XML and HTML form nodes in ApplyTransformation and ApplyTransformationToHtmlForm.
 * GetVariables and AppendLoadEventInitializationCode produce the variables and load-event code
 * that a parent grid needs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Objects;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Text.RegularExpressions;
using LanviRa.Utils;
using LanviRa.Resources;
using Artech.Genexus.Common.Objects.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Builder.Common;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.Types;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids in these ControlDef and VariableDef entries are the keys that GetVariableNameFromId
	/// and GetControlNameFromId are later called with. Each name pattern is written in terms of
	/// {InternalName}. The IconDef ids are the strings that ImageName returns for slots that will
	/// not be shown.
	/// </summary>
	[ControlDef("SDTControlName", ControlType_Enum.Hidden, ControlVisibilityType_Enum.Descendants, "SDTLayoutVariable_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Section, ControlVisibilityType_Enum.Descendants, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("Variable", VariableVisibilityType_Enum.Descendants, "{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Descendants, "SelectionSummary_{InternalName}", true)]
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof (LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include")]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Descendants, "S_{InternalName}", true)]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof (LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof (LanviRa.Resources.Icons))]
	internal class LayoutVariableNode 
        : BaseDesignerNode
        , IDynamicLayoutContentNode
        , IVariablesGenerator
		, Interop.INodeIsVisibleProperty
        , Interop.INodeGetDefaultValue
        , IGridVariableNode
        , IGridItem
        , IGridAttributeNode
        , IGridSDTVariableNode
        , Interop.IValidateNode
	{
        #region Properties

        /// <summary>
        /// Builds the tree caption from the current source, then adds the slot name. For example,
        /// an included SDT-sourced slot with FieldSpecifier "Lines.Price" in slot "Amount" shows
        /// "&lt;sdt name&gt;.Lines.Price (Amount)". An excluded slot shows "Not Included (Amount)".
        /// </summary>
        public override string InternalCaption
		{
			get
			{
				String name;
				if (!Include)
				{
					name = "Not Included";
				}
				else if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
                    // If the SDT, its name or the field path is missing, the caption falls back to
                    // the base caption instead of showing a partial path.
                    if (SDT != null && !String.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !String.IsNullOrEmpty(FieldSpecifier))
                        name = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
					else
						name = base.InternalCaption;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
                    if (Attribute != null)
						name = Attribute.GetName(FormDesignerPart.Model);
					else
						name = "Attribute";
				}
				else
				{
					name = InternalName;
				}
                // A slot with no LayoutSlotName has no place in the layout, so its caption is
                // marked "(Invisible)".
                if (!String.IsNullOrEmpty(LayoutSlotName))
                    return name + " (" + LayoutSlotName + ")";
				else
					return name + " (Invisible)";
			}
		}

        /// <summary>
        /// The returned names are icon ids. The SDT source always gets its own icon, even when
        /// excluded. The other sources switch to the "not included" icons when WillBeIncluded is
        /// false or no slot name is set.
        /// </summary>
        public override string ImageName
        {
			get
			{
				switch(Source)
                {
                    case DynamicLayoutVariableSourceEnum.SDT:
                        return "SDTVariable";
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        if (!WillBeIncluded() || String.IsNullOrEmpty(LayoutSlotName))
                            return "NOT_INCLUDED_ATT";
                        return "Attribute";
                    case DynamicLayoutVariableSourceEnum.Variable:
                    default:
                        if (!WillBeIncluded() || String.IsNullOrEmpty(LayoutSlotName))
                            return "NOT_INCLUDED_VAR";
                        return "Variable";
                }
			}
		}

        /// <summary>
        /// Links this node to the layout definition child with the same InternalName. Every lookup
        /// of the slot definition in this class matches on this value.
        /// </summary>
        [ReadOnly(true)]
        [NodePropertyDefinition()]
        [DefaultValue("")]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        /// <summary>
        /// Turning this off only has an effect for optional slots. ApplyTransformation removes the
        /// slot's XML nodes only when the definition is optional and Include is false, and
        /// IsVisibleProperty hides the setting for non-optional slots.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        [NodePropertyDefinition()]
        [DefaultValue(true)]
        public bool Include
        {
            get{ return GetPropertyValue<bool>("Include");}
            set{ SetPropertyValue("Include", value);}
        }

        /// <summary>
        /// The default comes from GetDefaultValue and depends on Source. ApplyTransformation writes
        /// this value into the labelCaption of each matched layout node.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public string Description
        {
            get{ return GetPropertyValue<string>("Description");}
            set{ SetPropertyValue("Description", value);}
        }

        /// <summary>
        /// Chooses which property group applies (Variable, Attribute or SDT). Its default is the
        /// parent layout content's DefaultSource.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        public DynamicLayoutVariableSourceEnum Source
        {
			get{ return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source");}
			set{ SetPropertyValue("Source", value);}
        }

        /// <summary>
        /// Defaults to true when the related attribute is part of the primary key of the grid's
        /// base transaction. InferPropertiesFromDatasource can also set it. It is exposed through
        /// IsSelectedKey.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("")]
        [NodePropertyDefinition]
        [Description("Include In Selection Key")]
        public bool SelectedKey 
        { 
			get{ return GetPropertyValue<bool>("SelectedKey");}
			set{ SetPropertyValue("SelectedKey", value);}
        }

        #region gxsdt

		/// <summary>
		/// The default comes from GetParentSDTAndLevel: the parent layout's BasedOnSDT if it is
		/// set, otherwise the enclosing grid's GridSDT.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[ReadOnly(true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[NodePropertyDefinition(NotNull = true)]
		[Category("SDT Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		/// <summary>
		/// Holds the bare field name. FieldSpecifier derives its default from this value by adding
		/// the grid's SDT level in front of it.
		/// </summary>
		[Category("SDT Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition(NotNull = true)]
		public string Field
		{
			get { return GetPropertyValue<string>("Field"); }
			set { SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// Holds a dotted path into the SDT structure, for example "Lines.Price" for level "Lines"
		/// and field "Price". GetFieldSpecifier, TypeInfo, validation and the transformation maps
		/// all read this path.
		/// </summary>
		[ReadOnly(true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[Category("SDT Definition")]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
            set { SetPropertyValue("FieldSpecifier", value); }
		}

        #endregion

        #region Variable

		/// <summary>
		/// Used only for the Variable source. A reference of Domain kind types the variable by
		/// domain; DefineVariableBasedOnBasedOnReference treats every other kind as an attribute.
		/// </summary>
		[Category("Variable Definition")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Source")]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// The default is true only inside a grid that has a base transaction. It has an effect
		/// only when BasedOn is an attribute (see ShouldLoadFromAttribute).
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		/// <summary>
		/// AppendLoadEventInitializationCode reads this only for data-provider grids. When set, the
		/// variable is copied from the data provider's current item.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Variable Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition()]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		#endregion

		#region Static
		/// <summary>
		/// Used only for the Attribute source. In that case GetAttributeValue and ValueExpression
		/// use the attribute's name with no "&amp;" prefix.
		/// </summary>
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Source")]
        [Category("Attribute Definition")]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

        #endregion

        #endregion

        #region IDynamicLayoutContentNode Members

        /// <summary>
        /// This slot adds no grid-control properties, so each call returns a new empty dictionary.
        /// </summary>
        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            return new Dictionary<string, object>();
        }

        #endregion

        #region IVariablesGenerator Members

        /// <summary>
        /// True only inside a BaseGridNode ancestor that asks for row selection and only when the
        /// data type supports selection. Because of the short-circuit, DataType (which resolves
        /// TypeInfo) is evaluated only when the grid condition already holds.
        /// </summary>
        public bool GenerateRowSelectionVariable
        {
            get
            {
                BaseGridNode parentGrid = GetParent<BaseGridNode>();

                if (parentGrid != null && parentGrid.ShouldGenerateNewRowSelection())
                    return !EDBTypeHelper.IsSelectionUnsupportedDataType(DataType);

                return false;
            }
        }

        public string GridRowSelectionVariableName
        {
            get
            {
                return GetVariableNameFromId("RowSelectionVariable");
            }
        }

        #region Summary
        public string SelectionSummaryVariableName
        {
            get
            {
                return GetVariableNameFromId("SelectionSummaryVariable");
            }
        }
        #endregion

        #endregion

        #region Need to be indentified

        /// <summary>
        /// Shows each property group only for its own Source, so switching Source hides the fields
        /// of the other kinds. The parent must be a LayoutContentNode for the Include check to
        /// work.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "VariableName" || propertyName == "BasedOn" || propertyName == "LoadFromAttribute" || propertyName == "LoadFromDataProvider")
            {
                return Source == DynamicLayoutVariableSourceEnum.Variable;
            }
            if (propertyName == "Attribute")
            {
                return Source == DynamicLayoutVariableSourceEnum.Attribute;
            }
            if (propertyName == "SDT" || propertyName == "Field" || propertyName == "FieldSpecifier")
            {
                return Source == DynamicLayoutVariableSourceEnum.SDT;
            }
            if (propertyName == "Include")
            {                
                // Takes the first definition child whose InternalName equals LayoutSlotName. If no
                // definition is found, Include stays visible. Otherwise it is visible only for
                // optional slots.
                LayoutDefinitionVariableNode layoutDefinitionVariable = (LayoutDefinitionVariableNode)(from n in ((LayoutContentNode)Parent).GetLayoutDefinitionUIElements().Children where n.InternalName == LayoutSlotName select n).FirstOrDefault();
                if (layoutDefinitionVariable == null)
                    return true;
                return layoutDefinitionVariable.Optional;
            }
            // The selection-key flag only matters inside a grid, so it is hidden when no
            // BaseGridNode ancestor exists.
            if (propertyName == "SelectedKey")
            {
                BaseGridNode gridParentGrid = GetParent<BaseGridNode>();
                return gridParentGrid != null;
            }

            // Any property not listed above is always visible.
            return true;
        }

        /// <summary>
        /// Returns true only when a default was produced. Cases that leave value null report that
        /// no default exists. For example, Description for the SDT source, or SelectedKey for a
        /// non-key attribute (that case never sets false).
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            value = null;

            switch (propertyName)
            {
                case "SDT":
                    {
                        string module;
                        // Only the SDT reference is needed here; the level that comes out of the
                        // call is ignored.
                        value = GetParentSDTAndLevel(this, out module);
                        break;
                    }
                case "LoadFromAttribute":
                    {
                        BaseGridNode parentGrid = GetParent<BaseGridNode>();
                        // Loading from an attribute defaults to on only when the grid has a base
                        // transaction.
                        value = parentGrid != null && parentGrid.BaseTrn != null;
                        break;
                    }
                case "FieldSpecifier":
                    {
                        // Adds the grid's SDT level in front of the field. For example, level
                        // "Lines" and Field "Price" give "Lines.Price". An empty or null level, as
                        // returned outside a grid, leaves just "Price".
                        string module = string.Empty;
                        GetParentSDTAndLevel(this, out module);
                        if (!String.IsNullOrEmpty(module))
                            value = module + "." + Field;
                        else
                            value = Field;
                        break;
                    }
                case "Source":
                    // Assumes the parent is a LayoutContentNode; the cast fails for any other
                    // parent.
                    value = ((LayoutContentNode)Parent).DefaultSource;
                    break;
                case "Description":
                    // The branch is chosen from the node's stored Source, but the attribute,
                    // BasedOn and InternalName values are read from the property bag passed in.
                    if (Source == DynamicLayoutVariableSourceEnum.Attribute)
                    {
                        value = GetDefaultDescriptionForAttribute(properties);
                    }
                    else if (Source == DynamicLayoutVariableSourceEnum.Variable)
                    {
                        value = GetDefaultDescriptionForVariable(properties);
                    }
                    break;
                case "LoadFromDataProvider":
                    {
                        BaseGridNode parentGrid = GetParent<BaseGridNode>();
                        value = parentGrid != null && parentGrid.DataProvider != null;
                        break;
                    }
                case "SelectedKey":
                    {
                        // Attribute and primary-key columns are compared by name against the root
                        // level of the related transaction's structure.
                        Jalnora.Genexus.Common.Objects.Attribute relatedAtt = GetRelatedAttribute();
                        Jalnora.Genexus.Common.Objects.Transaction trn = GetRelatedTransaction();
                        if (relatedAtt != null && trn != null &&
                            trn.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
                        {
                            value = true;
                        }
                        break;
                    }
            }

            return value != null;
        }

        #region Public Methods
        /// <summary>
        /// Looks only for a LayoutGridNode ancestor, not any BaseGridNode. Returns null when there
        /// is no such grid, it has no base transaction, or the object is not a Transaction.
        /// </summary>
        public Jalnora.Genexus.Common.Objects.Transaction GetRelatedTransaction()
        {
			LayoutGridNode gridParent = GetParent<LayoutGridNode>();

			if (gridParent != null && gridParent.BaseTrn != null)
			{
				return gridParent.BaseTrn.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Transaction;
			}

			return null;
        }
        #endregion

        /// <summary>
        /// Attribute source gives the referenced attribute. Variable source gives the BasedOn
        /// attribute, but only when BasedOn is of Attribute kind. The SDT source and a domain-based
        /// variable give null.
        /// </summary>
        private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
        {
            DynamicLayoutVariableSourceEnum source = Source;
            if (source == DynamicLayoutVariableSourceEnum.Attribute)
            {
                KBObjectReference attribute = Attribute;
                if (attribute != null)
                    return attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                return null;
            }
            else if (source == DynamicLayoutVariableSourceEnum.Variable)
            {
                if (BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
                    return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
            }
            return null;
        }

        /// <summary>
        /// With an attribute chosen, the description comes from the description resolver in the
        /// context of the related transaction, which may be null. Without an attribute, the
        /// singular form of InternalName is used.
        /// </summary>
        private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
        {
			KBObjectReference att = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (att != null)
			{
                Jalnora.Genexus.Common.Objects.Attribute attribute = att.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                return LanviRa.Utils.DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), attribute, true);
			}
			else
			{
                return Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
			}
        }

        /// <summary>
        /// The order of precedence is: an attribute-based BasedOn, then a readable form of
        /// InternalName, then an empty string.
        /// </summary>
        private object GetDefaultDescriptionForVariable(IPropertyBag properties)
        {
            object description;
            if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null &&
                properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
            {
                Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey);
                description = LanviRa.Utils.DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), att, true);
            }
            else if (!String.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                // The regex puts a space wherever a lowercase letter is followed by an uppercase
                // one. For example, a singular form "OrderLine" becomes "Order Line", and
                // "CustomerID" becomes "Customer ID" while the "ID" run stays together.
                description = Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
            }
            else
            {
                description = string.Empty;
            }
            return description;
        }

        #endregion

        #region Validation

        protected override bool InternalValidateData(OutputMessages output)
        {
            return ValidateDataSource(output);
        }

        /// <summary>
        /// An included slot is always checked. An excluded slot is checked only when its definition
        /// exists and is mandatory. Each source stops at its first problem and returns false, even
        /// though the message is issued at Warning level.
        /// </summary>
        private bool ValidateDataSource(OutputMessages output)
        {
            bool mustValidate = true;

            if (!Include)
            {
                // As in IsVisibleProperty, a slot with no definition is treated as optional.
                LayoutDefinitionVariableNode layoutDefinitionVariable = (LayoutDefinitionVariableNode)(from n in ((LayoutContentNode)Parent).GetLayoutDefinitionUIElements().Children where n.InternalName == LayoutSlotName select n).FirstOrDefault();
                mustValidate = layoutDefinitionVariable != null && !layoutDefinitionVariable.Optional;
            }

            if (!mustValidate)
                return true;

            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Variable:
                    if (BasedOn == null)
                    {
                        output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, ((LayoutContentNode)Parent).InternalCaption), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
                        return false;
                    }

                    // Requires at least one character, and only ASCII letters, digits and
                    // underscores. For example, "Unit_Price2" passes, while "Unit Price" and an
                    // empty name fail.
                    if (!Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
                    {
                        output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, ((LayoutContentNode)Parent).InternalCaption),
                                                     MessageLevel.Warning,
                                                     new IPosition[] { new FormDesignerPosition(this) }));
                        return false;
                    }
                    break;
                case DynamicLayoutVariableSourceEnum.SDT:
                    // For the SDT source only the presence of the path is checked here. Whether
                    // the path actually resolves is checked later by GetFieldSpecifier.
                    if (String.IsNullOrEmpty(FieldSpecifier))
                    {
                        output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, ((LayoutContentNode)Parent).InternalCaption), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
                        return false;
                    }
                    break;
                case DynamicLayoutVariableSourceEnum.Attribute:
                    if (Attribute == null)
                    {
                        output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, ((LayoutContentNode)Parent).InternalCaption), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
                        return false;
                    }
                    break;
            }

            return true;
        }

        #endregion

        #region Generation

        /// <summary>
        /// Rewrites the layout XML for this slot. An optional slot that is excluded has its matched
        /// nodes removed. Otherwise each matched node is bound to this slot's value and caption,
        /// and gets extra settings inside grids and for SDT fields. It expects a definition child
        /// named LayoutSlotName to exist whenever the slot name is set.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (!String.IsNullOrEmpty(LayoutSlotName))
            {
                LayoutDefinitionVariableNode layoutDefinitionVariable = (LayoutDefinitionVariableNode)(from n in layoutNode.Children where n.InternalName == LayoutSlotName select n).FirstOrDefault();

                if (layoutDefinitionVariable.Optional && !Include)
                {
                    // The matches are collected before any removal, so the node list returned by
                    // SelectNodes is not changed while it is being enumerated.
                    List<XmlNode> toDelete = new List<XmlNode>();

                    foreach (XmlNode n in xml.SelectNodes(layoutDefinitionVariable.VariableXpathSearchExpression))
                    {
                        toDelete.Add(n);
                    }

                    foreach (XmlNode n in toDelete)
                    {
                        n.ParentNode.RemoveChild(n);
                    }
                }
                else
                {
                    foreach (XmlNode n in xml.SelectNodes(layoutDefinitionVariable.VariableXpathSearchExpression))
                    {
                        // Each matched node must already carry an "attribute" attribute. Its value
                        // becomes, for example, "&Price" for a variable or the bare attribute name
                        // for an attribute.
                        n.Attributes["attribute"].Value = GetAttributeValue();

                        // Creates labelCaption when it is missing, so the assignment below always
                        // has an attribute to set.
                        if (n.Attributes["labelCaption"] == null)
                        {
                            XmlAttribute att = xml.OwnerDocument.CreateAttribute("labelCaption");
                            n.Attributes.Append(att);
                        }
                        n.Attributes["labelCaption"].Value = Description;

                        // When the layout content sits directly under a grid, the cell is
                        // read-only. For an SDT field, the grid case also gets the expanded path
                        // with Item(0) from GetFieldSpecifier instead of the plain FieldSpecifier.
                        if (this.Parent.Parent is BaseGridNode)
                        {
                            WebLayoutHelper.SetProperty(n, "readonly", true.ToString());
                        }

                        if (Source == DynamicLayoutVariableSourceEnum.SDT)
                        {
                            WebLayoutHelper.SetProperty(n, "controlName", GetControlNameFromId("SDTControlName"));

                            if (this.Parent.Parent is BaseGridNode)
                                WebLayoutHelper.SetProperty(n, "fieldSpecifier", GetFieldSpecifier());
                            else
                                WebLayoutHelper.SetProperty(n, "fieldSpecifier", FieldSpecifier);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does the same work as ApplyTransformation for the HTML form. It uses the HTML XPath
        /// expression, the "AttID" attribute and capitalised property names, and it writes no label
        /// caption.
        /// </summary>
        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            if (!String.IsNullOrEmpty(LayoutSlotName))
            {
                LayoutDefinitionVariableNode layoutDefinitionVariable = (LayoutDefinitionVariableNode)(from n in layoutNode.Children where n.InternalName == LayoutSlotName select n).FirstOrDefault();

                if (layoutDefinitionVariable.Optional && !Include)
                {
                    List<XmlNode> toDelete = new List<XmlNode>();

                    foreach (XmlNode n in htmlForm.SelectNodes(layoutDefinitionVariable.VariableHTMLXpathSearchExpression))
                    {
                        toDelete.Add(n);
                    }

                    foreach (XmlNode n in toDelete)
                    {
                        n.ParentNode.RemoveChild(n);
                    }
                }
                else
                {
                    foreach (XmlNode n in htmlForm.SelectNodes(layoutDefinitionVariable.VariableHTMLXpathSearchExpression))
                    {
                        n.Attributes["AttID"].Value = GetAttributeValue();

						if (this.Parent.Parent is BaseGridNode)
						{
							WebLayoutHelper.SetProperty(n, "ReadOnly", "True");
						}

                        if (Source == DynamicLayoutVariableSourceEnum.SDT)
                        {
                            WebLayoutHelper.SetProperty(n, "ControlName", GetControlNameFromId("SDTControlName"));

                            if (this.Parent.Parent is BaseGridNode)
                                WebLayoutHelper.SetProperty(n, "FieldSpecifier", GetFieldSpecifier());
                            else
                                WebLayoutHelper.SetProperty(n, "FieldSpecifier", FieldSpecifier);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Variable source gives "&amp;" plus this node's variable name. SDT source gives "&amp;"
        /// plus the SDT variable of the nearest SDT-owning ancestor. Attribute source gives the
        /// attribute name. Any other source throws NotSupportedException.
        /// </summary>
        private string GetAttributeValue()
        {
            string attributeValue;

            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Variable:
                    {
                        attributeValue = "&" + GetVariableNameFromId("Variable");
                        break;
                    }
                case DynamicLayoutVariableSourceEnum.SDT:
                    {
                        BaseDesignerNode parentSDTNode = CommonHelpers.GetParentSDTNode(this);
                        attributeValue = "&" + GetVariableSDT(parentSDTNode);
                        break;
                    }
                case DynamicLayoutVariableSourceEnum.Attribute:
                    {
                        attributeValue = Attribute.GetName(FormDesignerPart.Model);
                        break;
                    }
                default:
                    {
                        throw new System.NotSupportedException(Messages.LayoutVariableSourceNotSupported);
                    }
            }

            return attributeValue;
        }

        /// <summary>
        /// A grid supplies its grid SDT variable. Any other node is treated as a LayoutContentNode
        /// and supplies its own SDT variable name.
        /// </summary>
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            if (baseDesignerNode is BaseGridNode)
            {
                return (baseDesignerNode as BaseGridNode).GridSDTVariableName();
            }
            else
            {
                return (baseDesignerNode as LayoutContentNode).GetSDTVariableName();
            }
        }

        /// <summary>
        /// Maps the definition's placeholder variable, "&amp;" plus the definition's own Variable
        /// name, to this slot's concrete expression. Slots are mapped under the same condition as
        /// the binding branch of ApplyTransformation. Dictionary.Add throws on a duplicate key, so
        /// each placeholder can be mapped only once per map.
        /// </summary>
        public void AddControlsToTransformationMap(
                                    LayoutDefinitionUIElementsNode layoutNode,
                                    Dictionary<string, string> controlNameMap,
                                    Dictionary<string, string> variableNameMap,
                                    Dictionary<string, string> varAsControlNameMap
                                    )
        {
            if (!string.IsNullOrEmpty(LayoutSlotName))
            {
                var layoutDefinitionVariable = (LayoutDefinitionVariableNode)(from n in layoutNode.Children where n.InternalName == LayoutSlotName select n).FirstOrDefault();

                if (layoutDefinitionVariable.Optional == false || Include)
                {
                    if (Source == DynamicLayoutVariableSourceEnum.Variable || Source == DynamicLayoutVariableSourceEnum.Attribute)
                    {
                        variableNameMap.Add("&" + layoutDefinitionVariable.GetVariableNameFromId("Variable"), GetAttributeValue());
                    }
                    else if (Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        BaseDesignerNode parentSDTToReplace = CommonHelpers.GetParentSDTNode(this);
                        var varToReplace = "&" + GetVariableSDT(parentSDTToReplace);

                        // Inside a grid the field is read from the current item. For example, an
                        // SDT variable "GridSdt" and FieldSpecifier "Price" give
                        // "&GridSdt.CurrentItem.Price". Outside a grid the same values give
                        // "&GridSdt.Price".
                        if (Parent.Parent as BaseGridNode != null)
                        {
                            variableNameMap.Add("&" + layoutDefinitionVariable.GetVariableNameFromId("Variable"), varToReplace + ".CurrentItem." + FieldSpecifier);
                        }
                        else
                        {
                            variableNameMap.Add("&" + layoutDefinitionVariable.GetVariableNameFromId("Variable"), varToReplace + "." + FieldSpecifier);
                        }

                        // For an SDT field, the placeholder variable is also mapped to the hidden
                        // SDT control declared under the "SDTControlName" id.
                        varAsControlNameMap.Add("&" + layoutDefinitionVariable.GetVariableNameFromId("Variable"), GetControlNameFromId("SDTControlName"));
                    }
                }
            }
        }

        #endregion

        #region IVariableGenearator Members

        /// <summary>
        /// A lazy iterator that yields up to three variables, each tagged with the VariableDef id
        /// it fills. The main variable is yielded only for the Variable source, the row-selection
        /// variable when GenerateRowSelectionVariable is true, and the summary variable when the
        /// grid lists this item in its summary.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                Jalnora.Genexus.Common.Variable var = new Variable(varPart);
                DefineVariableBasedOnBasedOnReference(var);
                yield return new FormVariable(var, "Variable");
            }

            if (GenerateRowSelectionVariable)
            {
                Jalnora.Genexus.Common.Variable varRow = new Variable(varPart);
                // The extra variables copy the slot's own type: from the attribute, from BasedOn,
                // or from the SDT item at FieldSpecifier.
                if (Source == DynamicLayoutVariableSourceEnum.Attribute)
                    varRow.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
                else if (Source == DynamicLayoutVariableSourceEnum.Variable)
                    DefineVariableBasedOnBasedOnReference(varRow);
                else if (Source == DynamicLayoutVariableSourceEnum.SDT)
                    DefineVariableBasedOnBasedOnSDTITem(varRow);
                yield return new FormVariable(varRow, "RowSelectionVariable");
            }

            BaseGridNode parentGrid = GetParent<BaseGridNode>();

            if (parentGrid != null && parentGrid.ContainsGridItemInSummary(this))
            {
                Jalnora.Genexus.Common.Variable varSummary = new Variable(varPart);
                if (Source == DynamicLayoutVariableSourceEnum.Attribute)
                    varSummary.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
                else if (Source == DynamicLayoutVariableSourceEnum.Variable)
                    DefineVariableBasedOnBasedOnReference(varSummary);
                else if (Source == DynamicLayoutVariableSourceEnum.SDT)
                    DefineVariableBasedOnBasedOnSDTITem(varSummary);
                yield return new FormVariable(varSummary, "SelectionSummaryVariable");
            }
        }

        /// <summary>
        /// Requires BasedOn to be set, which validation enforces for the Variable source. Domain
        /// references type the variable by domain; all other kinds are resolved as attributes.
        /// </summary>
        public void DefineVariableBasedOnBasedOnReference(Jalnora.Genexus.Common.Variable var)
        {
            if (BasedOn.BasedOn == BasedOnType.Domain)
            {
                var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
            }
            else
            {
                var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
            }
        }

        public void DefineVariableBasedOnBasedOnSDTITem(Jalnora.Genexus.Common.Variable var)
        {
            // Finds the SDT item at the dotted FieldSpecifier in the referenced SDT and copies its
            // type onto the variable.
            Jalnora.Genexus.Common.Parts.SDT.SDTItem item = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
            EDBTypeHelper.DefineVariableBasedOnSDTITem(var, item);
        }

        #region Inference
        /// <summary>
        /// Lets the slot definition pick a candidate attribute, then stores it in the property that
        /// belongs to the current Source. The candidate also becomes CandidateInternalName. A key
        /// candidate turns on SelectedKey. The grid flags are only ever set to true here, never
        /// reset to false.
        /// </summary>
        internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
        {
            AbstractAttribute candidateAtt;
            bool isKey;
            varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out candidateAtt, out isKey);
            if (candidateAtt != null)
            {
                CandidateInternalName = candidateAtt.Name;
                switch (Source)
                {
                    case DynamicLayoutVariableSourceEnum.SDT:
                        Field = candidateAtt.Name;
                        break;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        BasedOn = candidateAtt.BasedOn;
                        break;
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        // The attribute reference is built from the key of the candidate's
                        // BasedOn.
                        Attribute = new KBObjectReference(candidateAtt.BasedOn.ObjKey);
                        break;
                }
                if (isKey)
                {
                    SelectedKey = true;
                }
            }

            BaseGridNode parentGridNode = GetParent<BaseGridNode>();
            if (parentGridNode != null)
            {
                if (parentGridNode.BaseTrn != null)
                {
                    LoadFromAttribute = true;
                }
                if (parentGridNode.DataProvider != null)
                {
                    LoadFromDataProvider = true;
                }
            }
        }
        #endregion

        #endregion

        #region Columns

        /// <summary>
        /// Returns the control name registered under the "ColumnsFilterSection" id.
        /// </summary>
        public string GetColumnFiltersSectionControlName()
        {
            return GetControlNameFromId("ColumnsFilterSection");
        }

        public string GetEffectiveVariableName()
        {
            // Returns the name generated for the "Variable" id whatever the Source is, so this
            // name exists even for attribute or SDT slots.
            return VariableName;
        }

        #endregion

        #region Private Methods

        private bool WillBeIncluded()
        {
            // A slot with no definition is treated as optional; callers such as ImageName rely on it.
            LayoutDefinitionVariableNode layoutDefinitionVariable = (LayoutDefinitionVariableNode)(from n in ((LayoutContentNode)Parent).GetLayoutDefinitionUIElements().Children where n.InternalName == LayoutSlotName select n).FirstOrDefault();

            // A slot counts as included if Include is set or its definition is mandatory. For
            // example, Include false with a non-optional definition still gives true.
            return Include || (layoutDefinitionVariable != null && !layoutDefinitionVariable.Optional);
        }
        #endregion

        /// <summary>
        /// A parent layout with BasedOnSDT takes precedence and gives an empty level. Otherwise the
        /// grandparent grid supplies GridSDT and LevelGridSDT. With no grid, both the result and
        /// the level are null. The parent is expected to be a LayoutContentNode.
        /// </summary>
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            LayoutContentNode parentLayout;
            BaseGridNode parentGrid;

            if (node.Parent == null)
            {
                levelSDT = string.Empty;
                return null;
            }

            parentLayout = node.Parent as LayoutContentNode;
            if (parentLayout.BasedOnSDT != null)
            {
                levelSDT = string.Empty;
                return (KBObjectReference)parentLayout.BasedOnSDT;
            }

            parentGrid = node.Parent.Parent as BaseGridNode;
            levelSDT = parentGrid != null ? parentGrid.LevelGridSDT : null;
            if (parentGrid != null)
                return parentGrid.GridSDT;
            return null;
        }

        #region Fields Specifier

        /// <summary>
        /// Gets the SDT pointed to by the given reference
        /// </summary>
        /// <returns></returns>
        public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
        {
            if (objref == null)
            {
                return null;
            }
            // The reference is resolved against the designer's model. A missing object or one of
            // another type gives null.
            KBObject sdt = objref.GetKBObject(FormDesignerPart.Model);
            if (sdt != null && sdt is Jalnora.Genexus.Common.Objects.SDT)
            {
                return (Jalnora.Genexus.Common.Objects.SDT)sdt;
            }
            return null;
        }
        /// <summary>
        /// Get the complete FieldSpecifier, indicated by LevelName
        /// </summary>
        /// <returns></returns>
        private string GetFieldSpecifier()
        {
            Jalnora.Genexus.Common.Objects.SDT usedSdt;
            Jalnora.Genexus.Common.Parts.SDTStructurePart structurePart;
            String[] fieldSpecifier;
            StringBuilder levelSpecifier;
            int level;
            int lastLevel;
            ISDTStructureItem parentItem;
            IEnumerable<IStructureItem> children;

            // Walks the SDT structure one path segment at a time, starting at the root. Names are
            // matched case-insensitively. Each segment found in a collection level gets "Item(0)."
            // in front of it. For example, with a non-collection root and a collection "Lines",
            // "Lines.Price" becomes "Lines.Item(0).Price". A segment that is not found throws
            // WebPanelDesignerException.
            usedSdt = GetSDTFromReference(SDT);
            structurePart = usedSdt.Parts.Get<Jalnora.Genexus.Common.Parts.SDTStructurePart>();
            fieldSpecifier = FieldSpecifier.Split(new char[] { '.' });
            levelSpecifier = new System.Text.StringBuilder();
            lastLevel = 0;
            parentItem = (ISDTStructureItem)structurePart.Root;
            level = 0;

            while (level < fieldSpecifier.Length && parentItem is Jalnora.Genexus.Common.Parts.SDT.SDTLevel)
            {
                Jalnora.Genexus.Common.Parts.SDT.SDTLevel parentLevel = parentItem as Jalnora.Genexus.Common.Parts.SDT.SDTLevel;
                string fieldToFind = fieldSpecifier[level];

                if (level > 0)
                    levelSpecifier.Append(".");
                if (parentLevel.IsCollection)
                    levelSpecifier.Append("Item(0)." + fieldToFind);
                else
                    levelSpecifier.Append(fieldToFind);

                children = ((IEnumerable<IStructureItem>)parentLevel.Items).Where(it => it.Name.ToLowerInvariant() == fieldToFind.ToLowerInvariant());

                if (children.Count() <= 0)
                {
                    throw new WebPanelDesignerException(string.Format(Messages.SDTItemIsNotDefined, fieldToFind, usedSdt.Name));
                }

                parentItem = (ISDTStructureItem)children.ElementAt(0);
                lastLevel = level;
                level++;
            }

            // A path that ends on a level rather than a leaf item gives null.
            if (parentItem is Jalnora.Genexus.Common.Parts.SDT.SDTLevel)
                return null;

            // lastLevel reaches the last index only when every segment was consumed. For example,
            // "Price.Extra" stops at the leaf Price with lastLevel 0, which differs from 1, so the
            // result is null.
            if (lastLevel == fieldSpecifier.Length - 1)
                return levelSpecifier.ToString();

            return null;
        }
        #endregion

        #region Grid Control

        public bool IsSelectedKey()
        {
            return SelectedKey;
        }

        /// <summary>
        /// Every call creates a new theme class named "Attribute_Grid" in the model.
        /// </summary>
        public ClassType Theme
        {
            get { return new ClassType(FormDesignerPart.Model, "Attribute_Grid"); }
        }

        /// <summary>
        /// As a grid item, this slot is always visible at every screen size and never appears in a
        /// selected-items grid. It has no selected or key variable names.
        /// </summary>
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

        #region IGridVariableNode Members

        /// <summary>
        /// True only when BasedOn is an attribute and the LoadFromAttribute flag is set. Source is
        /// not checked here.
        /// </summary>
        public bool ShouldLoadFromAttribute()
        {
            return BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute;
        }

        public string VariableName
        {
            get
            {
                return GetVariableNameFromId("Variable");
            }
        }

        public bool EffectiveShouldLoadFromAttribute(BaseGridNode.GridType_Enum gridType)
        {
            // Data-provider grids never load from the attribute, because their values come from
            // the provider item instead.
            return ShouldLoadFromAttribute() && gridType != BaseGridNode.GridType_Enum.DataProviderGrid;
        }

        /// <summary>
        /// Appends at most one assignment to the grid's load event. Base-table and inferred
        /// for-each grids copy the BasedOn attribute; data-provider grids copy the provider item's
        /// field. If neither applies, a Variable-source slot is reset. Attribute and SDT slots that
        /// are not initialised get no line.
        /// </summary>
        public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            bool initialized = false;

            switch (grid_type)
            {
                case BaseGridNode.GridType_Enum.WithoutBaseTableForEachInfered:
                case BaseGridNode.GridType_Enum.WithBaseTable:
                    if (EffectiveShouldLoadFromAttribute(grid_type))
                    {
                        Jalnora.Architecture.Common.Objects.KBObjectReference attToRelate = new KBObjectReference(BasedOn.ObjKey);
                        // For example, a variable "Price" based on attribute "Price" produces
                        // "&Price = Price".
                        sb.AppendLine("&" + GetVariableNameFromId("Variable") + " = " + attToRelate.GetName(FormDesignerPart.Model));
                        initialized = true;
                    }
                    break;
                case BaseGridNode.GridType_Enum.DataProviderGrid:
                    if (LoadFromDataProvider)
                    {
                        // Reads the field of the provider item that has the same name as this
                        // slot's variable. For example, it produces "&Price = &<item var>.Price".
                        sb.AppendLine("&" + GetVariableNameFromId("Variable") + " = &" + gridNode.GetVariableNameFromId("DataProviderSdtItem") + "." + GetVariableNameFromId("Variable"));
                        initialized = true;
                    }
                    break;
            }

            if (!initialized && Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                // Boolean variables are set to False. All other types use SetEmpty().
                if (DataType == eDBType.Boolean)
                    sb.AppendLine("&" + GetVariableNameFromId("Variable") + " = False");
                else
                    sb.AppendLine("&" + GetVariableNameFromId("Variable") + ".SetEmpty()");
            }
        }

        public bool IsBasedOnAttribute()
        {
            return AttributeBasedOn() != null;
        }

        public EntityKey AttributeBasedOn()
        {
            // Returns the key only when BasedOn is of Attribute kind. IsBasedOnAttribute depends
            // on this null check.
            if (!(BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute))
                return null;
            return (EntityKey)BasedOn.ObjKey;
        }

        /// <summary>
        /// Each read resolves TypeInfo again, so it looks up the attribute, BasedOn or SDT item
        /// every time.
        /// </summary>
        public eDBType DataType { get { return TypeInfo.Type; } }

        public ITypedObject TypeInfo
        {
            get
            {
                // Attribute source gives the KB attribute, Variable source gives the BasedOn typed
                // object, and every other source gives the SDT item at FieldSpecifier.
                if (Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    return Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                }
                else if (Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    return (ITypedObject)BasedOn.GetTypedObject(FormDesignerPart.Model);
                }
                else
                {
                    return (ITypedObject)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
                }
            }
        }

        public string ValueExpression
        {
            get
            {
                // Variable source gives "&" plus the variable name, and Attribute source gives the
                // bare attribute name.
                if (Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    return "&" + VariableName;
                }
                else if (Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
                }
                else
                {
                    // For an SDT field inside a grid, the expression uses only the item's own
                    // Name, not the full FieldSpecifier. For example, it gives "&<grid SDT
                    // var>.CurrentItem.Price". Outside a grid the result is an empty string.
                    Jalnora.Genexus.Common.Parts.SDT.SDTItem item = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
                    BaseGridNode parentGrid = GetParent<BaseGridNode>();
                    
                    if (parentGrid != null)
                    {
                        return "&" + parentGrid.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + item.Name;
                    }
            
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gives the attribute name or the variable name; the SDT source gives an empty string.
        /// </summary>
        public string EffectiveVarAttName
        {
            get
            {
                if (Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
                }
                else if (Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    return VariableName;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// The slot is always read-only as a grid column and has no aggregation variable or
        /// aggregation mode.
        /// </summary>
        public bool Readonly
        {
            get { return true; }
        }

        public string AggregationVariableName
        {
            get { return null; }
        }

        public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
        {
            return IncludeAggregation_Enum.None;
        }

        #endregion

        #endregion

        public override int GetHelpPageId()
        {
            return 20899;
        }

        /// <summary>
        /// Explicit IGridItem member that returns the node's own InternalName.
        /// </summary>
        string IGridItem.InternalName
        {
            get { return InternalName; }
        }

        /// <summary>
        /// Explicit IValidateNode member that uses the base node's validity.
        /// </summary>
        bool Interop.IValidateNode.IsValid()
        {
            return base.IsValid();
        }
    }
}
