/*
 * Fills one named slot of a layout template with an attribute, a variable or a field of a
 * structured data type, as chosen by Source. The property accessors read and write the node's
 * property bag. IsVisibleProperty and GetDefaultValue decide which of those properties the editor
 * shows and what they default to, based on Source and the enclosing layout content or grid node.
 * At generation time, ApplyTransformation and ApplyTransformationToHtmlForm rewrite the template
 * XML nodes matched by the slot's XPath, AddControlsToTransformationMap records name
 * substitutions, and GetVariables yields the variables the slot needs. Several members find the
 * slot definition by matching LayoutSlotName against the InternalName of the layout definition's
 * children.
 */
using Artech.Architecture.Common.Objects;
using SELDAZO.Packages.Editors.UI.Interop.Editors.Packages.Genexus.WebPanel;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Data;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using LanviRa.Resources;
using Artech.Common.Diagnostics;
using System.Xml;
using System.Text;
using Jalnora.SELDAZO.WebPanelBuilderGen.Extensibility;
using System.Linq;
using Artech.Common.Helpers.Language;
using Jalnora.SELDAZO.WebPanelBuilderGen.Parts.PropertiesParts;
using Jalnora.SELDAZO.ObjectDesigner.Extensibility;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The first argument of each variable and control definition is the id that
	/// GetVariableNameFromId and GetControlNameFromId receive elsewhere in this class. The third
	/// argument is a name template built around {InternalName}.
	/// </summary>
	[VariableDefAttribute("Variable", VariableVisibilityType_Enum.Private, "{InternalName}", true)]
	[VariableDefAttribute("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
	[VariableDefAttribute("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
	[ControlDefAttribute("SDTControlName", ControlType_Enum.SDT, ControlVisibilityType_Enum.Private, "SDTLayoutVariable_{InternalName}", true)]
	[ControlDefAttribute("ColumnsFilterSection", ControlType_Enum.Layout, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include")]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// The caption is built in two steps: a base text from Include and Source, then a suffix
		/// from the slot. For example, an included Variable node named Total in slot Amount reads
		/// "Total (Amount)". The same node with no slot name reads "Total (Invisible)".
		/// </summary>
		public override string InternalCaption {
			get {
				string caption;
				if (!Include) {
					caption = "Not Included";
				}
				else {
					switch (Source) {
						case DynamicLayoutVariableSourceEnum.Attribute:
							caption = Attribute != null ? (string)Attribute.GetName(FormDesignerPart.Model) : "Attribute";
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
							caption = InternalName;
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							// An SDT caption becomes "SdtName.FieldSpecifier" only when both parts
							// are non-empty; otherwise the base class caption is used.
							if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
								caption = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
							else
								caption = base.InternalCaption;
							break;
						default:
							caption = InternalName;
							break;
					}
				}
				// A missing slot name adds the " (Invisible)" marker. A present slot name returns
				// early with the slot name in parentheses.
				if (string.IsNullOrEmpty(LayoutSlotName)) {
					caption = caption + " (Invisible)";
				}
				else {
					return caption + " (" + this.LayoutSlotName + ")";
				}
				return caption;
			}
		}

		/// <summary>
		/// SDT sources always get the SDT icon. Attribute and variable sources switch to the
		/// not-included icons declared by IconDef on the class when WillBeIncluded is false or no
		/// slot name is set.
		/// </summary>
		public override string ImageName {
			get {
				switch (Source) {
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (WillBeIncluded() && !string.IsNullOrEmpty(LayoutSlotName)) {
							return "Attribute";
						}
						else {
							return "NOT_INCLUDED_ATT";
						}
					default:
						if (WillBeIncluded() && !string.IsNullOrEmpty(LayoutSlotName)) {
							return "Variable";
						}
						else {
							return "NOT_INCLUDED_VAR";
						}
				}
			}
		}

		/// <summary>
		/// Read-only in the editor; it links this node to the layout definition child whose
		/// InternalName is equal to it.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// IsVisibleProperty shows this only when the matching slot definition is Optional, or when
		/// no definition matches; it defaults to true.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool Include
		{
			get { return GetPropertyValue<bool>("Include"); }
			set { SetPropertyValue("Include", value); }
		}

		/// <summary>
		/// The default comes from GetDefaultValue according to Source. ApplyTransformation writes
		/// this value into the template's labelCaption attribute.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// The default is taken from the parent LayoutContentNode's DefaultSource. Most other
		/// members branch on this value.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// The default is true when the related attribute belongs to the primary key of the grid's
		/// base transaction; see GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

        /// <summary>
        /// The default comes from GetParentSDTAndLevel: the parent content node's BasedOnSDT, or
        /// else the grid's GridSDT.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("SDT Definition")]
        [KBObjectReferenceSettings(typeof(SDT))]
        [ReadOnly(true)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("SDT Definition")]
		public string Field
		{
			get { return GetPropertyValue<string>("Field"); }
			set { SetPropertyValue("Field", value); }
		}

        /// <summary>
        /// The default is recomputed from Field. It is the grid's SDT level path joined to Field
        /// with a dot, or just Field when there is no level.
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


		/// <summary>
		/// Used only when Source is Variable. DefineVariableBasedOnBasedOnReference types generated
		/// variables from it.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Variable Definition")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public bool LoadFromAttribute {
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Variable Definition")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		/// <summary>
		/// Used only when Source is Attribute. It supplies the attribute name written into the
		/// template and the type of generated variables.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[Category("Attribute Definition")]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		/// <summary>
		/// A new empty dictionary is returned on each call, so this node adds no properties to the
		/// grid control.
		/// </summary>
		public Dictionary<string, object> GetPropertiesForGridControl() {
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// True only inside a grid that asks for new row selection and only when the column's
		/// DataType is not an unsupported selection type. GetVariables uses it to decide whether to
		/// yield the row selection variable.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode gridNode = GetParent<BaseGridNode>();
				if (gridNode != null && gridNode.ShouldGenerateNewRowSelection())				{
					return EDBTypeHelper.IsSelectionUnsupportedDataType(DataType) == false;
				}
				return false;
			}
		}

		public string GridRowSelectionVariableName
		{
			get { return GetVariableNameFromId("RowSelectionVariable"); }
		}

		public string SelectionSummaryVariableName
		{
			get { return GetVariableNameFromId("SelectionSummaryVariable"); }
		}

		/// <summary>
		/// Property names not listed below stay visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag) {
			switch (propertyName) {
				case "VariableName":
				case "BasedOn":
				case "LoadFromAttribute":
				case "LoadFromDataProvider":
					return Source == DynamicLayoutVariableSourceEnum.Variable;
				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "SDT":
				case "Field":
				case "FieldSpecifier":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "Include": {
						// Include is offered only for optional slots; if no slot definition
						// matches LayoutSlotName, it is shown.
						LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)((LayoutContentNode)Parent)
							.GetLayoutDefinitionUIElements()
							.Children
							.FirstOrDefault(n => n.InternalName == LayoutSlotName);
						if (varDefinition != null) {
							return varDefinition.Optional;
						}
						return true;
					}
				// Selection key only makes sense for a column, so it is visible only when some
				// ancestor is a grid node.
				case "SelectedKey": {
						BaseGridNode gr = GetParent<BaseGridNode>();
						return gr != null ? true : false;
					}
				default:
					break;
			}
			return true;
		}

		/// <summary>
		/// For SDT, FieldSpecifier, LoadFromAttribute, LoadFromDataProvider and SelectedKey, the
		/// result tells whether a value was produced. Description, Source and unlisted names fall
		/// through to the last line, which returns true only when value is still null.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value) {
			value = null;
			switch (propertyName) {
				case "Description":
					if (Source == DynamicLayoutVariableSourceEnum.Attribute) {
						value = GetDefaultDescriptionForAttribute(properties);
					}
					else if (Source == DynamicLayoutVariableSourceEnum.Variable) {
						value = GetDefaultDescriptionForVariable(properties);
					}
					break;
				case "Source":
					value = (Parent as LayoutContentNode).DefaultSource;
					break;
				case "SDT": {
					string levelSDT;
					value = GetParentSDTAndLevel(this, out levelSDT);
					return value != null;
				}
				// For example, grid level "Lines" and Field "Price" give "Lines.Price"; with no
				// level the value is just "Price".
				case "FieldSpecifier": {
					string levelSDT = string.Empty;
					GetParentSDTAndLevel(this, out levelSDT);
					if (!string.IsNullOrEmpty(levelSDT)) {
						value = levelSDT + "." + Field;
					}
					else {
						value = Field;
					}
					return value != null;
				}
				// value is a boxed bool and is never null, so this case always returns true. The
				// value itself is true only inside a grid that has a DataProvider.
				case "LoadFromAttribute": {
					BaseGridNode gridNode = GetParent<BaseGridNode>();
					value = gridNode != null && gridNode.DataProvider != null;
					return value != null;
				}
				// Same rule as LoadFromAttribute: the boxed bool is never null, and the value is
				// true only for a grid with a DataProvider.
				case "LoadFromDataProvider": {
					BaseGridNode gridNode = GetParent<BaseGridNode>();
					value = gridNode != null && gridNode.DataProvider != null;
					return value != null;
				}
				// value stays null, and the method returns false, unless the related attribute's
				// name matches a primary key attribute of the root level of the grid's base
				// transaction.
				case "SelectedKey": {
					LayoutGridNode layoutGridNode = GetParent<LayoutGridNode>();
					Jalnora.Genexus.Common.Objects.Attribute relatedAtt = GetRelatedAttribute();
					if (relatedAtt != null && layoutGridNode != null && layoutGridNode.BaseTrn != null) {
						Transaction trn = layoutGridNode.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;
						if (((TransactionLevel)trn.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null) {
							value = true;
						}
					}
					return value != null;
				}
				default:
					break;
			}
			return value == null;
		}

		/// <summary>
		/// Attribute sources resolve their own reference, and variables based on an attribute
		/// resolve that attribute. Domain-based variables, SDT sources and a null BasedOn give
		/// null.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute() {
			if (Source == DynamicLayoutVariableSourceEnum.Attribute) {
				return Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			}
			else if (Source == DynamicLayoutVariableSourceEnum.Variable && BasedOn != null) {
				if (BasedOn.BasedOn == BasedOnType.Attribute) {
					return Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
			}
			return null;
		}

		/// <summary>
		/// Reads the candidate values from the property bag instead of from this node's properties.
		/// The attribute's contextual title is preferred; without an attribute, the singular form
		/// of InternalName is used.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties) {
			KBObjectReference Attribute = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (Attribute != null) {
				return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
			}
			else {
				return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
			}
		}

		/// <summary>
		/// The regex puts a space between a lowercase letter and the uppercase letter after it. So
		/// if ToSingular turns "CustomerNames" into "CustomerName", the description becomes
		/// "Customer Name".
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties) {
			object value;
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute) {
				value = ((Jalnora.Genexus.Common.Objects.Attribute)(Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey))).ContextualTitleProperty;
			}
			else if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName"))) {
				value = System.Text.RegularExpressions.Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), @"([a-z])([A-Z])", @"$1 $2");
			}
			else {
				value = string.Empty;
			}
			return value;
		}

		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)		{
			return ValidateDataSource(output);
		}

		/// <summary>
		/// A slot that is not included is checked only when its definition exists and is not
		/// Optional. Each check stops at the first failure, adds one warning positioned at this
		/// node and returns false.
		/// </summary>
		bool ValidateDataSource(Jalnora.Common.Diagnostics.OutputMessages output) {
			bool mustValidate = true;
			if (!Include) {
				LayoutDefinitionVariableNode slotDefinition = (LayoutDefinitionVariableNode)((this.Parent as LayoutContentNode)
						.GetLayoutDefinitionUIElements()
						.Children
						.Where(n => n.InternalName == LayoutSlotName)
						.FirstOrDefault());
				mustValidate = slotDefinition != null && !slotDefinition.Optional;
			}
			if (!mustValidate) {
				return true;
			}
			switch (Source) {
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute == null) {
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, ((LayoutContentNode)this.Parent).InternalCaption), MessageLevel.Warning, new Jalnora.Common.Location.IPosition[] { new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this) }));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn == null) {
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, ((LayoutContentNode)this.Parent).InternalCaption), MessageLevel.Warning, new Jalnora.Common.Location.IPosition[] { new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this) }));
						return false;
					}
					else if (!System.Text.RegularExpressions.Regex.IsMatch(this.VariableName, @"^[A-Za-z0-9_]+$")) {
						output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, ((LayoutContentNode)this.Parent).InternalCaption), MessageLevel.Warning, new Jalnora.Common.Location.IPosition[] { new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this) }));
						return false;
                    }
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					if (string.IsNullOrEmpty(this.FieldSpecifier)) {
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, ((LayoutContentNode)this.Parent).InternalCaption), MessageLevel.Warning, new Jalnora.Common.Location.IPosition[] { new Jalnora.SELDAZO.ObjectDesigner.FormDesignerPosition(this) }));
						return false;
					}
					break;
				default:
					break;
			}
			return true;
		}

		/// <summary>
		/// Nodes without a slot name leave the template XML untouched.
		/// </summary>
		public void ApplyTransformation(System.Xml.XmlNode xml, LayoutDefinitionUIElementsNode layoutNode) {
			if (string.IsNullOrEmpty(this.LayoutSlotName)) {
				return;
			}
			LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children
				.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

			if (varDefinition.Optional && !this.Include) {
				// Matches are copied into a list before removal, so the document is not changed
				// while the XPath result is still being enumerated.
				List<XmlNode> nodesToDelete = new List<XmlNode>();
				foreach (XmlNode n in xml.SelectNodes(varDefinition.VariableXpathSearchExpression)) {
					nodesToDelete.Add(n);
				}
				foreach (XmlNode n in nodesToDelete) {
					n.ParentNode.RemoveChild(n);
				}
			}
			else {
				foreach (XmlNode n in xml.SelectNodes(varDefinition.VariableXpathSearchExpression)) {
					// The value is the attribute name, "&" plus the generated variable name, or
					// "&" plus the SDT variable name; see GetAttributeValue.
					n.Attributes["attribute"].Value = GetAttributeValue();
					// labelCaption is overwritten when present and created through the owner
					// document when absent.
					if (n.Attributes["labelCaption"] != null) {
						n.Attributes["labelCaption"].Value = Description;
					}
					else {
						XmlAttribute attr = xml.OwnerDocument.CreateAttribute("labelCaption");
						attr.Value = Description;
						n.Attributes.Append(attr);
					}
					// Columns inside a grid (the grandparent node) are marked readonly, in line
					// with the Readonly property of this node.
					if (this.Parent.Parent is BaseGridNode) {
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(n, "readonly", true.ToString());
					}
					if (Source == DynamicLayoutVariableSourceEnum.SDT) {
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(n, "controlName", this.GetControlNameFromId("SDTControlName"));
						// Inside a grid, the field specifier goes through GetFieldSpecifier, which
						// inserts Item(0) for collection levels. Outside a grid, the raw
						// FieldSpecifier is written.
						if (this.Parent.Parent is BaseGridNode) {
							Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(n, "fieldSpecifier", GetFieldSpecifier());
						}
						else {
							Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(n, "fieldSpecifier", this.FieldSpecifier);
						}
					}
				}
			}
		}


		/// <summary>
		/// Follows the same steps as ApplyTransformation, but for the HTML form. It uses
		/// VariableHTMLXpathSearchExpression, writes the AttID attribute and the ReadOnly,
		/// ControlName and FieldSpecifier properties, and sets no label caption.
		/// </summary>
		public void ApplyTransformationToHtmlForm(System.Xml.XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode) {
			if (string.IsNullOrEmpty(this.LayoutSlotName)) {
				return;
			}
			LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children
				.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

			if (varDefinition.Optional && !this.Include) {
				List<XmlNode> nodesToDelete = new List<XmlNode>();
				foreach (XmlNode n in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression)) {
					nodesToDelete.Add(n);
				}
				foreach (XmlNode n in nodesToDelete) {
					n.ParentNode.RemoveChild(n);
				}
			}
			else {
				foreach (XmlNode n in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression)) {
					n.Attributes["AttID"].Value = GetAttributeValue();
					if (this.Parent.Parent is BaseGridNode) {
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(n, "ReadOnly", "True");
					}
					if (Source == DynamicLayoutVariableSourceEnum.SDT) {
						Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(n, "ControlName", this.GetControlNameFromId("SDTControlName"));
						if (this.Parent.Parent is BaseGridNode) {
							Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(n, "FieldSpecifier", GetFieldSpecifier());
						}
						else {
							Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(n, "FieldSpecifier", this.FieldSpecifier);
						}
					}
				}
			}
		}

		/// <summary>
		/// For a Variable whose generated name is Total, the result is "&amp;Total". An SDT source
		/// returns "&amp;" plus the SDT variable of the nearest SDT parent. Any other source
		/// throws.
		/// </summary>
		string GetAttributeValue() {
			string value;
			DynamicLayoutVariableSourceEnum source = this.Source;

			switch (source) {
				case DynamicLayoutVariableSourceEnum.Attribute:
					value = this.Attribute.GetName(FormDesignerPart.Model);
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					value = "&" + this.GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
                        BaseDesignerNode parent = CommonHelpers.GetParentSDTNode(this);
						value = "&" + this.GetVariableSDT((BaseDesignerNode)parent);
					break;
				default:
					throw new NotImplementedException(Messages.LayoutVariableSourceNotSupported);
			}
			return value;
        }


        /// <summary>
        /// A grid supplies its grid SDT variable name. Any other node is cast to LayoutContentNode
        /// to get its SDT variable name.
        /// </summary>
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode) {
            string varsdt = string.Empty;
            if (baseDesignerNode is BaseGridNode) {
                varsdt = ((BaseGridNode)baseDesignerNode).GridSDTVariableName();
            }
            else {
                varsdt = (baseDesignerNode as LayoutContentNode).GetSDTVariableName();
            }
            return varsdt;
        }

		/// <summary>
		/// Keys are template variable names taken from the slot definition, and values are what
		/// replaces them. For example, an SDT slot with SDT variable Items and FieldSpecifier Price
		/// maps to "&amp;Items.CurrentItem.Price" in a grid and to "&amp;Items.Price" outside one.
		/// Dictionary.Add throws on a key that is already present.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap) {
			if (!string.IsNullOrEmpty(this.LayoutSlotName)) {
				LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children
					.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
				if (!varDefinition.Optional || this.Include) {
					if (Source == DynamicLayoutVariableSourceEnum.Variable || Source == DynamicLayoutVariableSourceEnum.Attribute) {
						variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), GetAttributeValue());
					}
					else if (Source == DynamicLayoutVariableSourceEnum.SDT) {
						BaseDesignerNode SDTNode = CommonHelpers.GetParentSDTNode(this);
						string sdtName = "&" + this.GetVariableSDT(SDTNode);
						if (Parent.Parent is BaseGridNode) {
							variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), sdtName + ".CurrentItem." + FieldSpecifier);
						}
						else {
							variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), sdtName + "." + FieldSpecifier);
						}
						// SDT slots also map the template variable to this node's generated SDT
						// control name.
						varAsControlNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), base.GetControlNameFromId("SDTControlName"));
					}
				}
			}
		}

		/// <summary>
		/// An iterator, so nothing runs until the caller enumerates. It yields up to three
		/// variables, each tagged with an id from the class-level VariableDef attributes.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart) {
			if (this.Source == DynamicLayoutVariableSourceEnum.Variable) {
				Variable variable = new Jalnora.Genexus.Common.Variable(varPart);
				DefineVariableBasedOnBasedOnReference(variable);
				yield return new FormVariable(variable, "Variable");
			}

			// The row selection variable takes the same type as the column: from the attribute,
			// the BasedOn reference or the SDT item.
			if (this.GenerateRowSelectionVariable) {
				Variable rowSelectionVariable = new Jalnora.Genexus.Common.Variable(varPart);
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute) {
					rowSelectionVariable.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.Variable) {
					DefineVariableBasedOnBasedOnReference(rowSelectionVariable);
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.SDT) {
					DefineVariableBasedOnBasedOnSDTITem(rowSelectionVariable);
				}
				yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
			}

			// The summary variable is created only when the parent grid lists this item in its
			// selection summary.
			BaseGridNode gridNode = GetParent<BaseGridNode>();
			if (gridNode != null && gridNode.ContainsGridItemInSummary(this)) {
				Variable selectionSummaryVariable = new Jalnora.Genexus.Common.Variable(varPart);
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute) {
					selectionSummaryVariable.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.Variable) {
					DefineVariableBasedOnBasedOnReference(selectionSummaryVariable);
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.SDT) {
					DefineVariableBasedOnBasedOnSDTITem(selectionSummaryVariable);
				}
				yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
			}
		}

        /// <summary>
        /// BasedOn must be set. Domain references set DomainBasedOn, and every other BasedOn type
        /// is treated as an attribute.
        /// </summary>
        public void DefineVariableBasedOnBasedOnReference(Variable var) {
			switch (BasedOn.BasedOn) { 
				case BasedOnType.Domain:
					var.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, (BasedOn.ObjKey)) as Jalnora.Genexus.Common.Objects.Domain;
					break;
				default:
					var.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, (BasedOn.ObjKey)) as Jalnora.Genexus.Common.Objects.Attribute;
					break;
			}
		}

        /// <summary>
        /// The SDT item is found by FieldSpecifier inside the SDT this node references;
        /// EDBTypeHelper then copies its type onto the variable.
        /// </summary>
        public void DefineVariableBasedOnBasedOnSDTITem(Variable var) {
			Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtitem = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), FieldSpecifier);
			EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtitem);
		}

        /// <summary>
        /// The slot definition picks the attribute from the key, description, image and candidate
        /// attributes. Its name, BasedOn and reference are then copied here. SelectedKey and the
        /// two load flags are only ever set to true here, never cleared.
        /// </summary>
        internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt,
			AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition) {
			AbstractAttribute selectedAtt;
			bool isKeyAtt;
			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes,
				out selectedAtt, out isKeyAtt);
			if (selectedAtt != null) {
				this.CandidateInternalName = selectedAtt.Name;
				this.Field = selectedAtt.Name;
				this.BasedOn = selectedAtt.BasedOn;
				this.Attribute = new KBObjectReference(selectedAtt.BasedOn.ObjKey);
				if (isKeyAtt) {
					this.SelectedKey = true;
				}
			}
			BaseGridNode grid = this.GetParent<BaseGridNode>();
			if (grid != null) {
				if (grid.BaseTrn != null) {
					this.LoadFromAttribute = true;
				}
				if (grid.DataProvider != null) {
					this.LoadFromDataProvider = true;
				}
			}
		}

		public string GetColumnFiltersSectionControlName()		{
			return GetControlNameFromId("ColumnsFilterSection");
		}		

		public string GetEffectiveVariableName() {
			return VariableName;
		}

        /// <summary>
        /// True when Include is set or when the slot definition exists and is not Optional. A
        /// missing definition makes the null-conditional yield null, which is not equal to false.
        /// </summary>
        private bool WillBeIncluded() {
			return (Include || ((LayoutDefinitionVariableNode)(((LayoutContentNode)this.Parent).GetLayoutDefinitionUIElements().Children.Where(n => n.InternalName == LayoutSlotName).FirstOrDefault()))?.Optional == false);
        }

		/// <summary>
		/// The parent content node's BasedOnSDT wins, with an empty level. Otherwise a grandparent
		/// grid supplies GridSDT and LevelGridSDT. Without either, the result is null with an empty
		/// level.
		/// </summary>
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT) {
			if (node.Parent != null) {
				LayoutContentNode parentNode = node.Parent as LayoutContentNode;
				if (parentNode.BasedOnSDT != null) {
					levelSDT = string.Empty;
					return parentNode.BasedOnSDT;
				}
				else {
					BaseGridNode gridNode = node.Parent.Parent as BaseGridNode;
					if (gridNode != null) {
						levelSDT = gridNode.LevelGridSDT;
						return gridNode.GridSDT;
					}
				}				
			}
			levelSDT = string.Empty;
			return null;
		}

		/// <summary>
		/// Gives null when the reference is null, the object cannot be resolved, or it is not an
		/// SDT.
		/// </summary>
		public SDT GetSDTFromReference(KBObjectReference objref) {
			if (objref != null) {
				KBObject ob = objref.GetKBObject(FormDesignerPart.Model);
				if (ob != null && ob is SDT) {
					return (SDT)ob;
				}
			}
			return null;
		}

		/// <summary>
		/// Walks the SDT structure from its root, one dot-separated token at a time, with a
		/// case-insensitive name match, and adds "Item(0)." before a token whenever the level being
		/// walked is a collection. For example, with a non-collection root and a collection level
		/// Lines, "Lines.Price" becomes "Lines.Item(0).Price".
		/// </summary>
		string GetFieldSpecifier() {
			Jalnora.Genexus.Common.Objects.SDT objsdt = this.GetSDTFromReference(this.SDT);
			SDTStructurePart structpart = objsdt.Parts.Get<SDTStructurePart>();
			string[] fieldSpecifierTokens = this.FieldSpecifier.Split(new char[] { '.' });
			StringBuilder sb = new StringBuilder();
			int currIndex = 0;
			Jalnora.Genexus.Common.Parts.SDT.ISDTStructureItem currItem = (Jalnora.Genexus.Common.Parts.SDT.ISDTStructureItem)structpart.Root;
			int i = 0;
			while (i < fieldSpecifierTokens.Length) {
				Jalnora.Genexus.Common.Parts.SDT.SDTLevel parentlevel = currItem as Jalnora.Genexus.Common.Parts.SDT.SDTLevel;
				if (currItem is Jalnora.Genexus.Common.Parts.SDT.SDTLevel) {
					string field = fieldSpecifierTokens[i];
					if (i > 0) {
						sb.Append(".");
					}
					if (parentlevel.IsCollection) {
						sb.Append("Item(0)." + field);
					}
					else {
						sb.Append(field);
					}
					IEnumerable<Jalnora.Common.Helpers.Structure.IStructureItem> items = parentlevel.Items.Where(it => it.Name.ToLowerInvariant() == field.ToLowerInvariant());
					// A token with no matching item in the current level stops generation with a
					// designer exception.
					if (items.Count() <= 0) {
						throw new WebPanelDesignerException(string.Format(Messages.SDTItemIsNotDefined, field, objsdt.Name));
					}
					currItem = (Jalnora.Genexus.Common.Parts.SDT.ISDTStructureItem)items.ElementAt(0);
					currIndex = i;
				}
				else {
					// Reaching a non-level item ends the walk; if tokens remain, currIndex is
					// short of the last index and null is returned.
					break;
				}
				i++;
			}
			// A path that ends on a level, not on a field, yields null.
			if (currItem is Jalnora.Genexus.Common.Parts.SDT.SDTLevel) {
				return null;
			}
			if (currIndex == fieldSpecifierTokens.Length - 1) {
				return sb.ToString();
			}
			return null;
		}

		#region IGridItem Members

		public bool IsSelectedKey() {
			return SelectedKey;
		}

		public ClassType Theme {
			get
			{
				return new ClassType(FormDesignerPart.Model, "Attribute_Grid");
			}
		}

		/// <summary>
		/// Visibility and all responsive breakpoint flags are constant, so this column always shows
		/// at every size.
		/// </summary>
		public bool Visible {
			get { return true; }
		}

		public bool ShowInExtraSmall
		{
			get { return true; }
		}

		public bool ShowInSmall {
			get { return true; }
		}

		public bool ShowInMedium {
			get { return true; }
		}

		public bool ShowInLarge {
			get { return true; }
		}
		
		public bool ShouldShowInSelectedGrid() {
			return false;
		}

		public string SelectedVariableName {
			get { return null; }
		}

		public string GridKeyVariableName {
			get { return null; }
		}

		/// <summary>
		/// Requires an attribute-based BasedOn and LoadFromAttribute; SDT and attribute sources
		/// with no BasedOn give false.
		/// </summary>
		public bool ShouldLoadFromAttribute() {
			return BasedOn != null && (BasedOn.BasedOn == BasedOnType.Attribute) && LoadFromAttribute;
		}

		#endregion

		#region IGridVariableNode Members

		public string VariableName {
			get { return GetVariableNameFromId("Variable"); }
		}

		/// <summary>
		/// In a data provider grid this emits, for a variable Total, "&amp;Total =
		/// &amp;DPItem.Total", using the same name on both sides, and then returns. Otherwise,
		/// non-SDT variables based on an attribute get "\r\n&amp;Total = AttName", with the line
		/// break placed before the assignment.
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb) {

			if (LoadFromDataProvider && grid_type == BaseGridNode.GridType_Enum.DataProviderGrid) {
				sb.AppendLine(string.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), gridNode.GetVariableNameFromId("DataProviderSdtItem")));
				return;
			}
			else if (Source != DynamicLayoutVariableSourceEnum.SDT) {
				if (BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute && grid_type != BaseGridNode.GridType_Enum.DataProviderGrid) {
					KBObjectReference att = new KBObjectReference(BasedOn.ObjKey);
					sb.AppendFormat("\r\n&{0} = {1}", GetVariableNameFromId("Variable"), att.GetName(FormDesignerPart.Model));
				}
			}
		}

		#endregion

		#region IGridAttributeNode Members

		/// <summary>
		/// The type comes from TypeInfo, so it follows Source in the same way.
		/// </summary>
		public eDBType DataType {
			get { return TypeInfo.Type; }
		}

		/// <summary>
		/// The final branch handles SDT and any other source by resolving the SDT item named by
		/// FieldSpecifier.
		/// </summary>
		public ITypedObject TypeInfo {
			get {
				if (Source == DynamicLayoutVariableSourceEnum.Attribute) {
					return Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable) {
					return (ITypedObject)BasedOn.GetTypedObject(FormDesignerPart.Model);
				}
				else {
					return (ITypedObject)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
				}
			}
		}

		/// <summary>
		/// The SDT case uses the grid's SDTVariable and only the item's own name after CurrentItem,
		/// not the full FieldSpecifier. Outside a grid it is empty.
		/// </summary>
		public string ValueExpression {
			get {
				if (Source == DynamicLayoutVariableSourceEnum.Attribute) {
					return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable) {
					return "&" + VariableName;
				}
				else {
					Jalnora.Genexus.Common.Parts.SDT.SDTItem attItem = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
					BaseGridNode gr = GetParent<BaseGridNode>();

					if (gr != null) {						
						return "&" + gr.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + attItem.Name;
					}
					return string.Empty;
				}
			}
		}

		/// <summary>
		/// Only attribute and variable sources have a name; SDT sources return an empty string.
		/// </summary>
		public string EffectiveVarAttName {
			get {
				if (Source == DynamicLayoutVariableSourceEnum.Attribute) {
					return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable) {
					return VariableName;
				}
				return string.Empty;
			}
		}

		#endregion

		/// <summary>
		/// Constant, matching the readonly property that the transformations set for columns inside
		/// a grid.
		/// </summary>
		public bool Readonly {
			get { return true; }
		}

		public string AggregationVariableName {
			get { return null; }
		}

		public IncludeAggregation_Enum GetEffectiveIncludeAggregation() {
			return IncludeAggregation_Enum.In;
		}

		public override int GetHelpPageId() {
			return 20899;
		}

		#region IGridItem Members


		/// <summary>
		/// Explicit implementation that returns the node's own InternalName.
		/// </summary>
		string IGridItem.InternalName {
			get { return InternalName; }
		}

		#endregion



		#region IValidateNode Members

		/// <summary>
		/// Explicit implementation that forwards to the inherited IsValid.
		/// </summary>
		bool IValidateNode.IsValid() {
			return IsValid();
		}

		#endregion
	}
}
