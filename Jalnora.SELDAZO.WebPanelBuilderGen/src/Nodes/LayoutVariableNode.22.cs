/*
 * Fills one named slot of a dynamic layout with an attribute, a variable or a field of a
 * structured data type, chosen by the Source property. Each property reads and writes the node's
 * property bag under its own name, while IsVisibleProperty and GetDefaultValue decide which
 * properties show and what they default to, often by consulting the parent layout content node or
 * an enclosing grid node. Validation checks the data required by the chosen source. The generator
 * methods rewrite the slot's elements in the layout XML and HTML form, fill transformation name
 * maps, declare generated variables and emit load-event code. Many members find the slot's
 * definition by matching LayoutSlotName against the InternalName of the layout definition's
 * children, and several change their output when the node's grandparent is a grid.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;
using System.Xml;

using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Language;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Utils;
using LanviRa.Resources;
using Attribute = Artech.Genexus.Common.Objects.Attribute;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The VariableDef and ControlDef templates put the node's InternalName into generated names,
	/// so for an InternalName of Price they read S_Price, SelectionSummary_Price, Price,
	/// SDTLayoutVariable_Price and Price_ColumnsFilterSection; the ids on the left are what
	/// GetVariableNameFromId and GetControlNameFromId are called with below.
	/// </summary>
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include")]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
	[VariableDef("Variable", VariableVisibilityType_Enum.Private, "{InternalName}", true)]
	[ControlDef("SDTControlName", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "SDTLayoutVariable_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Form, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		#region BaseDesignerNode Members

		/// <summary>
		/// The caption has two parts: a name chosen by source, then the slot in brackets. For
		/// example, an attribute named CustomerName in slot Title gives "CustomerName (Title)", an
		/// excluded node gives "Not Included (Title)", and an empty slot name gives "(Invisible)"
		/// instead of the bracketed slot.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string text;
				if (!Include)
				{
					text = "Not Included";
				}
				else
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							text = (Attribute != null) ? Attribute.GetName(FormDesignerPart.Model) : "Attribute";
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							// The qualified SDT caption needs the reference, a resolvable name and
							// a field specifier; if any is missing, the base caption is used.
							if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
							{
								text = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
							}
							else
							{
								text = base.InternalCaption;
							}
							break;
						default:
							text = InternalName;
							break;
					}
				}
				if (string.IsNullOrEmpty(LayoutSlotName))
				{
					return text + " (Invisible)";
				}
				return text + " (" + LayoutSlotName + ")";
			}
		}

		/// <summary>
		/// SDT-sourced nodes get the SDT icon whether or not they are included; the other sources
		/// switch to the NOT_INCLUDED icons declared by IconDef when the slot will be dropped or
		/// has no slot name.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (!this.WillBeIncluded() || string.IsNullOrEmpty(LayoutSlotName))
						{
							return "NOT_INCLUDED_ATT";
						}
						return "Attribute";
					default:
						if (!this.WillBeIncluded() || string.IsNullOrEmpty(LayoutSlotName))
						{
							return "NOT_INCLUDED_VAR";
						}
						return "Variable";
				}
			}
		}

		/// <summary>
		/// Read-only in the property grid. An empty slot name means the node is bound to no slot,
		/// and the transformation methods then return without touching the XML or maps.
		/// </summary>
		[ReadOnly(true)]
		[DefaultValue("")]
		[NodePropertyDefinition]
		public string LayoutSlotName
		{
			get
			{
				return base.GetPropertyValue<string>("LayoutSlotName");
			}
			set
			{
				this.SetPropertyValue("LayoutSlotName", value);
			}
		}

		/// <summary>
		/// Visibility of this property is resolved by IsVisibleProperty, which shows it only when
		/// the matching slot definition is optional or cannot be found.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[DefaultValue(true)]
		public bool Include
		{
			get
			{
				return base.GetPropertyValue<bool>("Include");
			}
			set
			{
				this.SetPropertyValue("Include", value);
			}
		}

		/// <summary>
		/// Defaults through GetDefaultValue and becomes the labelCaption written into the layout
		/// XML by ApplyTransformation.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get
			{
				return base.GetPropertyValue<string>("Description");
			}
			set
			{
				this.SetPropertyValue("Description", value);
			}
		}

		/// <summary>
		/// Defaults to the parent LayoutContentNode's DefaultSource; its value picks which
		/// definition properties are visible and which branch every generator method takes.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get
			{
				return base.GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source");
			}
			set
			{
				this.SetPropertyValue("Source", value);
			}
		}

		/// <summary>
		/// Defaults to true when the related attribute is in the primary key of the root level of
		/// the grid's base transaction; otherwise no default is produced.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver(""), Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get
			{
				return base.GetPropertyValue<bool>("SelectedKey");
			}
			set
			{
				this.SetPropertyValue("SelectedKey", value);
			}
		}
		#endregion


		#region NodePropertyDefinitions

		/// <summary>
		/// Defaults to the SDT found by GetParentSDTAndLevel, either the parent content node's
		/// BasedOnSDT or the enclosing grid's GridSDT.
		/// </summary>
		[ReadOnly(true)]
		[NodePropertyDefinition(NotNull = true), BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(SDT))]
		[Category("SDT Definition")]
		public KBObjectReference SDT
		{
			get
			{
				return base.GetPropertyValue<KBObjectReference>("SDT");
			}
			set
			{
				this.SetPropertyValue("SDT", value);
			}
		}

		[NodePropertyDefinition(NotNull = true), BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		public string Field
		{
			get
			{
				return base.GetPropertyValue<string>("Field");
			}
			set
			{
				this.SetPropertyValue("Field", value);
			}
		}

		/// <summary>
		/// Defaults to Field prefixed with the grid's SDT level path, so level Items and field
		/// Price give Items.Price; without a level it equals Field.
		/// </summary>
		[ReadOnly(true)]
		[NodePropertyDefinition(NotNull = true), BaseDesignerNodeDefaultValueResolver("Field"), BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		public string FieldSpecifier
		{
			get
			{
				return base.GetPropertyValue<string>("FieldSpecifier");
			}
			set
			{
				this.SetPropertyValue("FieldSpecifier", value);
			}
		}

		[NodePropertyDefinition, Category("Variable Definition"), BaseDesignerNodeVisibleResolver("Source")]
		public BasedOnReference BasedOn
		{
			get
			{
				return base.GetPropertyValue<BasedOnReference>("BasedOn");
			}
			set
			{
				this.SetPropertyValue("BasedOn", value);
			}
		}

		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange"), Category("Variable Definition"), BaseDesignerNodeVisibleResolver("Source")]
		public bool LoadFromAttribute
		{
			get
			{
				return base.GetPropertyValue<bool>("LoadFromAttribute");
			}
			set
			{
				this.SetPropertyValue("LoadFromAttribute", value);
			}
		}

		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange"), Category("Variable Definition"), BaseDesignerNodeVisibleResolver("Source")]
		public bool LoadFromDataProvider
		{
			get
			{
				return base.GetPropertyValue<bool>("LoadFromDataProvider");
			}
			set
			{
				this.SetPropertyValue("LoadFromDataProvider", value);
			}
		}

		[NodePropertyDefinition, Category("Attribute Definition"), BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get
			{
				return base.GetPropertyValue<KBObjectReference>("Attribute");
			}
			set
			{
				this.SetPropertyValue("Attribute", value);
			}
		}

		#endregion

		#region GridProperties

		/// <summary>
		/// A new empty dictionary on each call, so this node adds no extra properties to the grid
		/// control.
		/// </summary>
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return new Dictionary<string, object>();
		}
		#endregion

		/// <summary>
		/// True only inside a grid that generates new row selection and only for data types that
		/// support selection; reading DataType resolves TypeInfo, so the source reference must
		/// resolve here.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode baseGridNode = base.GetParent<BaseGridNode>();
				if (baseGridNode == null || !baseGridNode.ShouldGenerateNewRowSelection())
				{
					return false;
				}
				return !EDBTypeHelper.IsSelectionUnsupportedDataType(DataType);
			}
		}
		
		public string GridRowSelectionVariableName
		{
			get
			{
				return GetVariableNameFromId("RowSelectionVariable");
			}
		}

		public string SelectionSummaryVariableName
		{
			get
			{
				return GetVariableNameFromId("SelectionSummaryVariable");
			}
		}

		#region NODE PROPERTIES Validation methods
		/// <summary>
		/// Properties not named in the switch are visible. The Variable, Attribute and SDT groups
		/// are shown only for their own Source value, and SelectedKey only when some ancestor is a
		/// grid.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode baseGridNode = base.GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "LoadFromAttribute":
				case "LoadFromDataProvider":
				case "VariableName":
				case "BasedOn":
					return Source == DynamicLayoutVariableSourceEnum.Variable;
				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "FieldSpecifier":
				case "Field":
				case "SDT":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "SelectedKey":
					return baseGridNode != null;
				case "Include":
					{
						// The first definition child whose InternalName equals this slot name is
						// used; when none matches, Include stays visible.
						LayoutDefinitionVariableNode variableDefinition = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == this.LayoutSlotName);
						if (variableDefinition != null)
						{
							return variableDefinition.Optional;
						}
						return true;
					}
			}
			return true;
		}
		
		/// <summary>
		/// Returns true only when a value was produced, so cases that leave value null report no
		/// default: for example, SelectedKey on a non-key attribute, or Description for an SDT
		/// source.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			Attribute relatedAtt;
			BaseGridNode baseGridNode;
			string levelSDT;
			switch (propertyName)
			{
				case "SelectedKey":
					{
						relatedAtt = this.GetRelatedAttribute();
						Transaction transaction = this.GetRelatedTransaction();
						// Key membership is checked by attribute name among the primary key
						// attributes of the transaction's root level only.
						if (relatedAtt != null && transaction != null && ((TransactionLevel)transaction.Structure.Root).PrimaryKey.Find((TransactionAttribute trnAtt) => trnAtt.Name == relatedAtt.Name) != null)
						{
							value = true;
						}
						break;
					}
				case "LoadFromAttribute":
					baseGridNode = base.GetParent<BaseGridNode>();
					// Both load flags default to true exactly when an enclosing grid has a data
					// provider.
					value = (baseGridNode != null && baseGridNode.DataProvider != null);
					break;
				case "LoadFromDataProvider":
					baseGridNode = base.GetParent<BaseGridNode>();
					value = (baseGridNode != null && baseGridNode.DataProvider != null);
					break;
				case "Description":
					if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						value = this.GetDefaultDescriptionForAttribute(properties);
					}
					else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
					{
						value = this.GetDefaultDescriptionForVariable(properties);
					}
					break;
				case "Source":
					value = (this.Parent as LayoutContentNode).DefaultSource;
					break;
				case "SDT":
					// The level path is not needed here; only the returned SDT reference is the
					// default.
					value = this.GetParentSDTAndLevel(this, out levelSDT);
					break;
				case "FieldSpecifier":
					// The call is made only for its level path, which prefixes Field when it is
					// not empty.
					this.GetParentSDTAndLevel(this, out levelSDT);
					if (!string.IsNullOrEmpty(levelSDT))
					{
						value = levelSDT + "." + this.Field;
					}
					else
					{
						value = this.Field;
					}
					break;
			}
			return value != null;
		}			
		
		/// <summary>
		/// Uses the nearest LayoutGridNode ancestor's base transaction. It returns null when there
		/// is no such ancestor, no base transaction, or the reference does not resolve to a
		/// Transaction.
		/// </summary>
		public Transaction GetRelatedTransaction()
		{
			LayoutGridNode layoutGridNode = base.GetParent<LayoutGridNode>();
			if (layoutGridNode != null && layoutGridNode.BaseTrn != null)
			{
				return layoutGridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;
			}
			return null;
		}

		/// <summary>
		/// An attribute-sourced node yields its own attribute, and a variable based on an attribute
		/// yields that attribute; SDT sources and domain-based variables yield null.
		/// </summary>
		private Attribute GetRelatedAttribute()
		{
			if (Source == DynamicLayoutVariableSourceEnum.Attribute)
			{
				return Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
			}
			if (Source == DynamicLayoutVariableSourceEnum.Variable && BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
			{
				return KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
			}
			return null;
		}
		
		/// <summary>
		/// Reads Attribute and InternalName from the given property bag. Without an attribute
		/// reference, the singular form of the internal name is the description.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference kbobjectReference = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (kbobjectReference == null)
			{
				return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
			}
			Attribute attribute = kbobjectReference.GetKBObject(this.FormDesignerPart.Model) as Attribute;
			return DynamicDescriptionResolver.GetAttributeDescription(this.GetRelatedTransaction(), attribute, true);
		}

		/// <summary>
		/// An attribute-based variable takes the attribute's description in the related
		/// transaction. Otherwise the singular internal name is used, and the regex puts a space
		/// between each lowercase ASCII letter and a following uppercase one, so OrderDate becomes
		/// Order Date. An empty name gives an empty string.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object result;
			Attribute relatedAttribute;
			BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
			if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
			{
				relatedAttribute = (Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey);
				result = DynamicDescriptionResolver.GetAttributeDescription(this.GetRelatedTransaction(), relatedAttribute, true);
			}
			else if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				result = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
			}
			else
			{
				result = string.Empty;
			}
			return result;
		}
		#endregion
		
		#region Validation
		/// <summary>
		/// Validation of this node rests entirely on its data source check.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			return ValidateDataSource(output);
		}
		
		
		/// <summary>
		/// An excluded node skips the checks only when its slot is optional or has no definition,
		/// so a required slot is checked even with Include off. Each source checks one required
		/// setting, and the first failure adds a single error positioned at this node and returns
		/// false.
		/// </summary>
		private bool ValidateDataSource(OutputMessages output)
		{
			if (!Include)
			{
				// A LayoutSlotName with no matching definition is treated as an optional slot.
				LayoutDefinitionVariableNode variableDefinition = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == this.LayoutSlotName);
				if (variableDefinition == null || variableDefinition.Optional)
				{
					return true;
				}
			}
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[]
						{
							new FormDesignerPosition(this)
						}));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[]
						{
							new FormDesignerPosition(this)
						}));
						return false;
					}
					// The generated variable name must be non-empty and hold only ASCII letters,
					// digits and underscores, so a name such as "Unit Price" fails on the space.
					if (!Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[]
						{
							new FormDesignerPosition(this)
						}));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					if (string.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[]
						{
							new FormDesignerPosition(this)
						}));
						return false;
					}
					break;
			}
			return true;
		}
		#endregion

		#region Generator methods

		/// <summary>
		/// For an optional slot the user excluded, every element matched by the definition's XPath
		/// is removed. Otherwise each match is rewritten to point at this node's attribute or
		/// variable, with the description as label caption. As in AddControlsToTransformationMap,
		/// the definition lookup is by slot name.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(this.LayoutSlotName))
			{
				return;
			}
			LayoutDefinitionVariableNode layoutDefinitionVariableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == this.LayoutSlotName);
			if (layoutDefinitionVariableNode.Optional && !this.Include)
			{
				// Matches are copied into a list first so that removal happens after the XPath
				// selection has been fully enumerated.
				List<XmlNode> list = new List<XmlNode>();
				foreach (XmlNode xmlNode in xml.SelectNodes(layoutDefinitionVariableNode.VariableXpathSearchExpression))
				{
					list.Add(xmlNode);
				}
				foreach (XmlNode xmlNode2 in list)
				{
					xmlNode2.ParentNode.RemoveChild(xmlNode2);
				}
				return;
			}
			foreach (XmlNode xmlNode3 in xml.SelectNodes(layoutDefinitionVariableNode.VariableXpathSearchExpression))
			{
				// The matched element is expected to carry an "attribute" attribute already;
				// labelCaption, by contrast, is created when absent.
				xmlNode3.Attributes["attribute"].Value = this.GetAttributeValue();
				if (xmlNode3.Attributes["labelCaption"] == null)
				{
					XmlAttribute xmlAttribute = xml.OwnerDocument.CreateAttribute("labelCaption");
					xmlNode3.Attributes.Append(xmlAttribute);
				}
				xmlNode3.Attributes["labelCaption"].Value = this.Description;
				// Content whose grandparent is a grid is made read-only.
				if (this.Parent.Parent is BaseGridNode)
				{
					WebLayoutHelper.SetProperty(xmlNode3, "readonly", true.ToString());
				}
				if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					WebLayoutHelper.SetProperty(xmlNode3, "controlName", this.GetControlNameFromId("SDTControlName"));
					// Inside a grid the specifier comes from GetFieldSpecifier, which adds Item(0)
					// steps for collection levels; elsewhere the stored FieldSpecifier is used
					// unchanged.
					WebLayoutHelper.SetProperty(xmlNode3, "fieldSpecifier", (this.Parent.Parent is BaseGridNode) ? this.GetFieldSpecifier() : this.FieldSpecifier);
				}
			}
		}

		/// <summary>
		/// Mirrors ApplyTransformation for the HTML form: it uses the definition's HTML XPath,
		/// writes AttID and capitalised property names, and sets no label caption.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(this.LayoutSlotName))
			{
				return;
			}
			LayoutDefinitionVariableNode layoutDefinitionVariableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == this.LayoutSlotName);
			if (layoutDefinitionVariableNode.Optional && !this.Include)
			{
				List<XmlNode> list = new List<XmlNode>();
				foreach (XmlNode xmlNode in htmlForm.SelectNodes(layoutDefinitionVariableNode.VariableHTMLXpathSearchExpression))
				{
					list.Add(xmlNode);
				}
				foreach (XmlNode xmlNode2 in list)
				{
					xmlNode2.ParentNode.RemoveChild(xmlNode2);
				}
				return;
			}
			foreach (XmlNode xmlNode3 in htmlForm.SelectNodes(layoutDefinitionVariableNode.VariableHTMLXpathSearchExpression))
			{
				xmlNode3.Attributes["AttID"].Value = this.GetAttributeValue();
				if (this.Parent.Parent is BaseGridNode)
				{
					WebLayoutHelper.SetProperty(xmlNode3, "ReadOnly", "True");
				}
				if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					WebLayoutHelper.SetProperty(xmlNode3, "ControlName", this.GetControlNameFromId("SDTControlName"));
					WebLayoutHelper.SetProperty(xmlNode3, "FieldSpecifier", (this.Parent.Parent is BaseGridNode) ? this.GetFieldSpecifier() : this.FieldSpecifier);
				}
			}
		}
		
		/// <summary>
		/// An attribute gives its name, a variable gives "&amp;" plus its generated name, and an
		/// SDT gives "&amp;" plus the SDT variable of the nearest SDT-holding ancestor. Any other
		/// source value throws.
		/// </summary>
		private string GetAttributeValue()
		{
			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					return this.Attribute.GetName(this.FormDesignerPart.Model);
				case DynamicLayoutVariableSourceEnum.Variable:
					return "&" + this.GetVariableNameFromId("Variable");
				case DynamicLayoutVariableSourceEnum.SDT:
					{
						BaseDesignerNode baseDesignerNode = CommonHelpers.GetParentSDTNode(this);
						return "&" + this.GetVariableSDT(baseDesignerNode);
					}
			}
			throw new NotImplementedException(Messages.LayoutVariableSourceNotSupported);
		}

		/// <summary>
		/// A grid supplies its grid SDT variable name; any other node is treated as a
		/// LayoutContentNode.
		/// </summary>
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			BaseGridNode baseGridNode = baseDesignerNode as BaseGridNode;
			if (baseGridNode != null)
			{
				return ((BaseGridNode)baseDesignerNode).GridSDTVariableName();
			}
			return (baseDesignerNode as LayoutContentNode).GetSDTVariableName();
		}

		/// <summary>
		/// Keys are the slot definition's own variable names prefixed with "&amp;", and values are
		/// this node's expressions, so the layout's placeholder variables can be replaced.
		/// Dictionary.Add throws on a duplicate key, so each definition variable may be mapped only
		/// once per map. Excluded optional slots and slotless nodes add nothing.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionVariableNode variableDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == this.LayoutSlotName);
				if (variableDefinition.Optional && !this.Include)
				{
					return;
				}
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						variableNameMap.Add("&" + variableDefinition.GetVariableNameFromId("Variable"), this.GetAttributeValue());
						return;
					case DynamicLayoutVariableSourceEnum.Variable:
						variableNameMap.Add("&" + variableDefinition.GetVariableNameFromId("Variable"), this.GetAttributeValue());
						return;
					case DynamicLayoutVariableSourceEnum.SDT:
						{
							BaseDesignerNode parentSDTNode = CommonHelpers.GetParentSDTNode(this);
							string str = "&" + this.GetVariableSDT(parentSDTNode);
							if (base.Parent.Parent is BaseGridNode)
							{
								// Inside a grid the field is read from the current item, for
								// example &Lines.CurrentItem.Price rather than &Lines.Price
								// outside a grid.
								variableNameMap.Add("&" + variableDefinition.GetVariableNameFromId("Variable"), str + ".CurrentItem." + this.FieldSpecifier);
							}
							else
							{
								variableNameMap.Add("&" + variableDefinition.GetVariableNameFromId("Variable"), str + "." + this.FieldSpecifier);
							}
							// Only SDT slots are also mapped to the SDT control name, so the
							// placeholder variable can be addressed as that control.
							varAsControlNameMap.Add("&" + variableDefinition.GetVariableNameFromId("Variable"), base.GetControlNameFromId("SDTControlName"));
							return;
						}
				}
			}
		}
		
		/// <summary>
		/// An iterator, so nothing is built until enumerated. It yields up to three variables in
		/// order: the slot's own variable for a Variable source, a row selection variable when
		/// GenerateRowSelectionVariable holds, and a selection summary variable when the grid
		/// includes this item in its summary. Each is tagged with its VariableDef id.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Variable variable = new Variable(varPart);
				this.DefineVariableBasedOnBasedOnReference(variable);
				yield return new FormVariable(variable, "Variable");
			}
			if (this.GenerateRowSelectionVariable)
			{
				Variable rowSelectionVariable = new Variable(varPart);
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						// Attribute sources type the new variable directly from the referenced
						// attribute's entity key.
						rowSelectionVariable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Attribute;
						break;
					case DynamicLayoutVariableSourceEnum.Variable:
						this.DefineVariableBasedOnBasedOnReference(rowSelectionVariable);
						break;
					case DynamicLayoutVariableSourceEnum.SDT:
						this.DefineVariableBasedOnBasedOnSDTITem(rowSelectionVariable);
						break;
				}
				yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
			}
			BaseGridNode gridNode = this.GetParent<BaseGridNode>();
			if (gridNode == null || !gridNode.ContainsGridItemInSummary(this))
			{
				yield break;
			}
			Variable selectionSummaryVariable = new Variable(varPart);
			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					selectionSummaryVariable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Attribute;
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
		
		/// <summary>
		/// A domain reference types the variable by domain; any other kind is looked up as an
		/// attribute, leaving AttributeBasedOn null if the key is not an attribute. BasedOn must be
		/// set before this is called.
		/// </summary>
		public void DefineVariableBasedOnBasedOnReference(Variable var)
		{
			if (this.BasedOn.BasedOn == BasedOnType.Domain)
			{
				var.DomainBasedOn = (KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain);
				return;
			}
			var.AttributeBasedOn = (KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute);
		}

		/// <summary>
		/// Types the variable from the SDT item that FieldSpecifier names in the node's SDT.
		/// </summary>
		public void DefineVariableBasedOnBasedOnSDTITem(Variable var)
		{
			SDTItem sdtitem = (SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
			EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtitem);
		}
		
		/// <summary>
		/// The slot definition picks the attribute; its name becomes the candidate internal name
		/// and its reference is written into the property that matches Source. SelectedKey and the
		/// two load flags are only ever set to true here, never cleared.
		/// </summary>
		internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute value;
			bool selectedKey;

			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out value, out selectedKey);
			if (value != null)
			{
				this.CandidateInternalName = value.Name;

				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Variable:
						this.BasedOn = value.BasedOn;
						break;
					case DynamicLayoutVariableSourceEnum.Attribute:
						this.Attribute = new KBObjectReference(value.BasedOn.ObjKey);
						break;
					case DynamicLayoutVariableSourceEnum.SDT:
						this.Field = value.Name;
						break;
				}

				if (selectedKey)
				{
					this.SelectedKey = true;
				}
			}
	
			BaseGridNode parent = base.GetParent<BaseGridNode>();
			if (parent != null)
			{
				if (parent.BaseTrn != null)
				{
					this.LoadFromAttribute = true;
				}
				if (parent.DataProvider != null)
				{
					this.LoadFromDataProvider = true;
				}
			}
		}
		
		public string GetColumnFiltersSectionControlName()
		{
			return this.GetControlNameFromId("ColumnsFilterSection");
		}
		
		public string GetEffectiveVariableName()
		{
			return this.VariableName;
		}

		/// <summary>
		/// Included when Include is on, or when the slot's definition exists and is required; a
		/// missing definition counts as not included.
		/// </summary>
		private bool WillBeIncluded()
		{
			if (this.Include)
			{
				return true;
			}
			LayoutDefinitionVariableNode variableDefinition = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == this.LayoutSlotName);
			return variableDefinition != null && !variableDefinition.Optional;
		}
		
		/// <summary>
		/// A parent content node based on an SDT wins, with an empty level. Otherwise the
		/// grandparent grid's GridSDT and LevelGridSDT are returned, and outside a grid both are
		/// null. A node without a parent gives an empty level and no SDT.
		/// </summary>
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if (node.Parent == null)
			{
				levelSDT = string.Empty;
				return null;
			}
			LayoutContentNode layoutContentNode = node.Parent as LayoutContentNode;
			if (layoutContentNode.BasedOnSDT != null)
			{
				levelSDT = string.Empty;
				return layoutContentNode.BasedOnSDT;
			}
			BaseGridNode baseGridNode = node.Parent.Parent as BaseGridNode;
			levelSDT = ((baseGridNode != null) ? baseGridNode.LevelGridSDT : null);
			if (baseGridNode == null)
			{
				return null;
			}
			return baseGridNode.GridSDT;
		}
		
		/// <summary>
		/// Null for a null reference or for an object that is not an SDT.
		/// </summary>
		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			if (objref == null)
			{
				return null;
			}
			KBObject kbobject = objref.GetKBObject(this.FormDesignerPart.Model);
			return kbobject as SDT;
		}

		/// <summary>
		/// Walks the SDT structure one FieldSpecifier segment at a time and prefixes Item(0)
		/// whenever the level being read is a collection. For example, Lines.Price, with the root
		/// and Lines both collections, becomes Item(0).Lines.Item(0).Price. It returns null when
		/// the path ends on a level or reaches a plain item before the last segment.
		/// </summary>
		private string GetFieldSpecifier()
		{
			SDT sdtfromReference = this.GetSDTFromReference(this.SDT);
			SDTStructurePart sdtstructurePart = sdtfromReference.Parts.Get<SDTStructurePart>();
			string[] array = FieldSpecifier.Split(new char[]
			{
				'.'
			});
			StringBuilder stringBuilder = new StringBuilder();
			int lastIndex = 0;
			ISDTStructureItem isdtstructureItem = (ISDTStructureItem)sdtstructurePart.Root;
			for (int i = 0; i < array.Length && isdtstructureItem is SDTLevel; i++)
			{
				SDTLevel sdtlevel = (SDTLevel)isdtstructureItem;
				string text = array[i];
				if (i > 0)
				{
					stringBuilder.Append(".");
				}
				if (sdtlevel.IsCollection)
				{
					stringBuilder.Append("Item(0)." + text);
				}
				else
				{
					stringBuilder.Append(text);
				}
				// Segment names are matched case-insensitively, and the first matching item is
				// taken; an unknown segment throws.
				IEnumerable<IStructureItem> enumerable = ((IEnumerable<IStructureItem>)sdtlevel.Items).Where((IStructureItem it) => it.Name.ToLowerInvariant() == text.ToLowerInvariant());
				if (enumerable.Count<IStructureItem>() <= 0)
				{
					throw new WebPanelDesignerException(string.Format(Messages.SDTItemIsNotDefined, text, sdtfromReference.Name));
				}
				isdtstructureItem = (ISDTStructureItem)enumerable.ElementAt(0);
				lastIndex = i;
			}
			if (isdtstructureItem is SDTLevel)
			{
				return null;
			}
			if (lastIndex == array.Length - 1)
			{
				return stringBuilder.ToString();
			}
			return null;
		}
		
		public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}
		#endregion
		#region IGridVariableNode Members

		/// <summary>
		/// A new class type for Attribute_Grid is created on each read.
		/// </summary>
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme
		{
			get
			{
				return new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.FormDesignerPart.Model, "Attribute_Grid");
			}
		}

		/// <summary>
		/// As a grid item this node is visible at every screen size; the getters below are fixed
		/// values.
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
			get
			{
				return true;
			}
		}

		public bool ShowInSmall
		{
			get
			{
				return true;
			}
		}

		public bool ShowInMedium
		{
			get
			{
				return true;
			}
		}

		public bool ShowInLarge
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// There is no selected grid and no selection or key variable for this node, so these
		/// return false or null.
		/// </summary>
		public bool ShouldShowInSelectedGrid()
		{
			return false;
		}

		public string SelectedVariableName
		{
			get
			{
				return null;
			}
		}
		
		public string GridKeyVariableName
		{
			get
			{
				return null;
			}
		}
		
		/// <summary>
		/// Loading from an attribute needs an attribute-based BasedOn reference and the
		/// LoadFromAttribute flag together.
		/// </summary>
		public bool ShouldLoadFromAttribute()
		{
			return this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute;
		}

		public string VariableName
		{
			get
			{
				return GetVariableNameFromId("Variable");
			}
		}

		/// <summary>
		/// Data provider grids copy from the provider item, for example "&amp;Price =
		/// &amp;DPItem.Price", where DPItem stands for the grid's DataProviderSdtItem variable
		/// name. Otherwise an attribute-based variable is assigned from its attribute, for example
		/// "&amp;Price = Price". SDT sources emit nothing.
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && this.LoadFromDataProvider)
			{
				sb.AppendLine(string.Concat(new string[]
				{
					"&",
					GetVariableNameFromId("Variable"),
					" = &",
					gridNode.GetVariableNameFromId("DataProviderSdtItem"),
					".",
					GetVariableNameFromId("Variable")
				}));
				return;
			}
			if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
			{
				return;
			}
			// Slots without a BasedOn reference, such as attribute slots, load nothing here.
			if (this.BasedOn == null || this.BasedOn.BasedOn != BasedOnType.Attribute || !this.LoadFromAttribute || grid_type == BaseGridNode.GridType_Enum.DataProviderGrid)
			{
				return;
			}
			KBObjectReference kbobjectReference = new KBObjectReference(this.BasedOn.ObjKey);
			sb.AppendLine("&" + GetVariableNameFromId("Variable") + " = " + kbobjectReference.GetName(this.FormDesignerPart.Model));
		}
		
		#region IGridAttributeNode Members
		/// <summary>
		/// The data type comes from TypeInfo, so it depends on the same source reference resolving.
		/// </summary>
		public eDBType DataType
		{
			get
			{
				return this.TypeInfo.Type;
			}
		}

		/// <summary>
		/// Resolves the typed object per source: the referenced attribute, the BasedOn target, or
		/// the SDT item that FieldSpecifier names.
		/// </summary>
		public ITypedObject TypeInfo
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
				}
				if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return (ITypedObject)BasedOn.GetTypedObject(this.FormDesignerPart.Model);
				}
				return (ITypedObject)CommonHelpers.GetSDTItem(this.GetSDTFromReference(SDT), FieldSpecifier);
			}
		}

		/// <summary>
		/// An SDT outside a grid gives an empty expression; inside a grid it reads the current item
		/// of the grid's SDTVariable using only the item's own name, not the full specifier path.
		/// </summary>
		public string ValueExpression
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return (Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Name;
				}
				if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return "&" + VariableName;
				}
				SDTItem sdtitem = (SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
				BaseGridNode baseGridNode = GetParent<BaseGridNode>();
				if (baseGridNode == null)
				{
					return string.Empty;
				}
				return "&" + baseGridNode.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdtitem.Name;
			}
		}
		#endregion

		#region IGridSDTVariableNode Members
		/// <summary>
		/// SDT sources have no attribute or variable name of their own and return an empty string.
		/// </summary>
		public string EffectiveVarAttName
		{
			get
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						return (Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Name;
					case DynamicLayoutVariableSourceEnum.Variable:
						return VariableName;
					default:
						return string.Empty;
				}
			}
		}
		#endregion

		/// <summary>
		/// Grid columns built from layout slots are fixed read-only, with no aggregation variable
		/// and aggregation off.
		/// </summary>
		public bool Readonly
		{
			get
			{
				return true;
			}
		}
		
		public string AggregationVariableName
		{
			get
			{
				return null;
			}
		}

		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			return IncludeAggregation_Enum.Off;
		}
		
		public override int GetHelpPageId()
		{
			return 20899;
		}

		#endregion

		#region IGridItem Members

		/// <summary>
		/// Exposes the node's InternalName through the grid item interface.
		/// </summary>
		string IGridItem.InternalName
		{
			get
			{
				return InternalName;
			}
		}
		
		#endregion

		#region IValidateNode Members

		/// <summary>
		/// Forwards to the base node's validity check.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return base.IsValid();
		}
		#endregion
	}
}
