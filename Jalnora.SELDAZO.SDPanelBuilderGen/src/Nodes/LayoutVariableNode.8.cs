/*
 * Represents one variable slot of a dynamic layout in the designer, filled from an attribute, a
 * variable of its own, or an SDT field. Every property is kept in the base node's property bag
 * through GetPropertyValue and SetPropertyValue, and Source decides which group of properties is
 * shown, defaulted, validated and emitted. The node finds its slot definition by matching
 * LayoutSlotName against the InternalName of the children of the layout definition UI elements.
 * ApplyTransformation and AddControlsToTransformationMap use that definition to rewrite or remove
 * layout XML and to map slot variables to real names. GetVariables declares the node's own
 * variable, and InitializeGridVariable writes the code that loads it in grids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Variable = Artech.Genexus.Common.Variable;
using Artech.Common.Location;
using Artech.Genexus.Common;
using System.Text;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Artech.Common.Helpers.Language;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// NOT_INCLUDED_VAR and NOT_INCLUDED_ATT are the icon keys that ImageName returns for slots
	/// that will be left out. The VariableDef below declares the private variable with id
	/// "Variable", which VariableName and GetAttributeValue look up.
	/// </summary>
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include", ImageProperties = "Source:Include")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Variable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "{InternalName}", true)]
	internal class LayoutVariableNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, IDynamicLayoutContentNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IValidateNode
	{
		/// <summary>
		/// Builds the tree caption from Source, and appends the slot name in parentheses when there
		/// is one. Example: with Include true, Source SDT, SDT name "Customer", FieldSpecifier
		/// "Address.City" and slot "Title", the caption is "Customer.Address.City (Title)".
		/// </summary>
		public override string InternalCaption
		{

			get
			{
				string text = null;
				// An excluded node gets "Not Included" whatever its Source, but it still receives
				// the slot suffix below.
				if (this.Include)
				{
					switch (this.Source)
					{
					case DynamicLayoutVariableSourceEnum.Attribute:

						// The generic word is used until an attribute is picked, so the caption is
						// never empty.
						if (!(this.Attribute != null))
						{
							text = "Attribute";
						}
						else
						{
							text = this.Attribute.GetName(((Jalnora.Architecture.Common.Objects.KBObjectPart)((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this).FormDesignerPart).Model);
						}
						break;
					case DynamicLayoutVariableSourceEnum.SDT:
						// Both the SDT name and FieldSpecifier must be non-empty for the dotted
						// form; otherwise the base caption is used.
						if (this.SDT != null && !string.IsNullOrEmpty(this.SDT.GetName(((Jalnora.Architecture.Common.Objects.KBObjectPart)((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this).FormDesignerPart).Model)) && !string.IsNullOrEmpty(this.FieldSpecifier))
						{
							text = string.Format("{0}.{1}", this.SDT.GetName(((Jalnora.Architecture.Common.Objects.KBObjectPart)((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this).FormDesignerPart).Model), this.FieldSpecifier);
						}
						else
						{
							text = base.InternalCaption;
						}
						break;
					case DynamicLayoutVariableSourceEnum.Variable:
					// Any unknown Source value falls back to the node's internal name, the same as
					// Variable.
					default:
						text = base.InternalName;
						break;
					}
				}
				else
				{
					text = "Not Included";
				}

				if (!string.IsNullOrEmpty(this.LayoutSlotName))
				{
					return text + " (" + this.LayoutSlotName + ")";
				}
				return text;
			}
		}

		/// <summary>
		/// Chooses the icon key for the tree. For Attribute and Variable sources, the key changes
		/// to a "not included" icon when WillBeIncluded is false. SDT nodes keep the same icon
		/// whether or not they are included.
		/// </summary>
		public override string ImageName
		{

			get
			{
				switch (this.Source)
				{
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (!this.WillBeIncluded())
					{
						return "NOT_INCLUDED_ATT";
					}
					return "Attribute";
				case DynamicLayoutVariableSourceEnum.SDT:
					return "SDTVariable";
				case DynamicLayoutVariableSourceEnum.Variable:
				default:
					if (!this.WillBeIncluded())
					{
						return "NOT_INCLUDED_VAR";
					}
					return "Variable";
				}
			}
		}

		/// <summary>
		/// Links this node to the slot definition child with the same InternalName. Every slot
		/// lookup in this class matches on this value, so it must equal a definition's
		/// InternalName.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.ReadOnly(true)]
		public string LayoutSlotName
		{
			get
			{
				return base.GetPropertyValue<string>("LayoutSlotName");
			}
			set
			{
				base.SetPropertyValue("LayoutSlotName", value);
			}
		}

		/// <summary>
		/// Defaults to true. When it is false and the slot is optional, ApplyTransformation deletes
		/// the slot's XML and validation skips the node. IsVisibleProperty shows this property only
		/// for optional slots.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[System.ComponentModel.DefaultValue(true)]
		public bool Include
		{
			get
			{
				return base.GetPropertyValue<bool>("Include");
			}
			set
			{
				((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this).SetPropertyValue("Include", value);
			}
		}

		/// <summary>
		/// Becomes the labelCaption of the layout XML. GetDefaultValue derives its default from the
		/// attribute title or the variable name.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get
			{
				return base.GetPropertyValue<string>("Description");
			}
			set
			{
				((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this).SetPropertyValue("Description", value);
			}
		}

		/// <summary>
		/// Chooses the property group in use. IsVisibleProperty, GetDefaultValue,
		/// InternalValidateData, GetAttributeValue and GetVariables all branch on it. Its default
		/// is the parent content node's DefaultSource.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		public DynamicLayoutVariableSourceEnum Source
		{
			get
			{
				return base.GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source");
			}
			set
			{
				((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this).SetPropertyValue("Source", value);
			}
		}

		/// <summary>
		/// Visible only inside a grid. InferPropertiesFromDatasource sets it when the slot
		/// definition prefers the primary key.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[System.ComponentModel.Description("Include In Selection Key")]
		[System.ComponentModel.DefaultValue(false)]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		public bool SelectedKey
		{
			get
			{
				return base.GetPropertyValue<bool>("SelectedKey");
			}
			set
			{
				((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this).SetPropertyValue("SelectedKey", value);
			}
		}

		/// <summary>
		/// Used only when Source is SDT. Its default comes from SDTHandlingHelper.GetSDTReference,
		/// and its name appears in the caption.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Source")]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[System.ComponentModel.Category("SDT Definition")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(NotNull = true)]
		[System.ComponentModel.ReadOnly(true)]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public Jalnora.Architecture.Common.Objects.KBObjectReference SDT
		{
			get
			{
				return base.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("SDT");
			}
			set
			{
				((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this).SetPropertyValue("SDT", value);
			}
		}

		/// <summary>
		/// The bare field name. FieldSpecifier's default is built from it, and the SDT error
		/// message reports it.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Source")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(NotNull = true)]
		[System.ComponentModel.Category("SDT Definition")]
		public string Field
		{
			get
			{
				return base.GetPropertyValue<string>("Field");
			}
			set
			{
				((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this).SetPropertyValue("Field", value);
			}
		}

		/// <summary>
		/// Dotted path of the SDT field, defaulting to the SDT path prefix joined to Field. It is
		/// required for the SDT source and is appended to the SDT variable in the variable map.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Source")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("Field")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(NotNull = true)]
		[System.ComponentModel.Category("SDT Definition")]
		[System.ComponentModel.ReadOnly(true)]
		public string FieldSpecifier
		{
			get
			{
				return base.GetPropertyValue<string>("FieldSpecifier");
			}
			set
			{
				((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this).SetPropertyValue("FieldSpecifier", value);
			}
		}

		/// <summary>
		/// Required when Source is Variable. GetVariables and InitializeGridVariable read
		/// BasedOn.BasedOn and ObjKey from it without a null check, so validation must pass before
		/// they run.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Source")]
		[System.ComponentModel.Category("Variable Definition")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		public Jalnora.SELDAZO.Common.Types.BasedOnReference BasedOn
		{
			get
			{
				return base.GetPropertyValue<BasedOnReference>("BasedOn");
			}
			set
			{
				((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this).SetPropertyValue("BasedOn", value);
			}
		}

		/// <summary>
		/// Only takes effect in transaction grids, where InitializeGridVariable emits an assignment
		/// from the based-on attribute.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Source")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[System.ComponentModel.Category("Variable Definition")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		public bool LoadFromAttribute
		{
			get
			{
				return base.GetPropertyValue<bool>("LoadFromAttribute");
			}
			set
			{
				((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this).SetPropertyValue("LoadFromAttribute", value);
			}
		}

		/// <summary>
		/// Only takes effect in data provider grids, where InitializeGridVariable copies the value
		/// from the data provider item variable.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Source")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[System.ComponentModel.Category("Variable Definition")]
		public bool LoadFromDataProvider
		{
			get
			{
				return base.GetPropertyValue<bool>("LoadFromDataProvider");
			}
			set
			{
				((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this).SetPropertyValue("LoadFromDataProvider", value);
			}
		}

		/// <summary>
		/// Its name is written into the layout XML "attribute" value when Source is Attribute.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Source")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[System.ComponentModel.Category("Attribute Definition")]
		[Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public Jalnora.Architecture.Common.Objects.KBObjectReference Attribute
		{
			get
			{
				return base.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("Attribute");
			}
			set
			{
				((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this).SetPropertyValue("Attribute", value);
			}
		}

		/// <summary>
		/// Hides properties that do not apply to the current Source or to the enclosing grid. Names
		/// not listed here are always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// This is null when the node is not inside a grid, which hides the grid-only
			// properties below.
			BaseGridNode parent = base.GetParent<BaseGridNode>();
			switch (propertyName)
			{
			case "SDT":
			case "Field":
			case "FieldSpecifier":
				return this.Source == DynamicLayoutVariableSourceEnum.SDT;
			case "Attribute":
				return this.Source == DynamicLayoutVariableSourceEnum.Attribute;
			case "BasedOn":
			case "VariableName":
				return this.Source == DynamicLayoutVariableSourceEnum.Variable;
			// Shown only for a variable based on an attribute, inside a grid without a data
			// provider. BasedOn is read from the property bag, so the check follows the value
			// being edited.
			case "LoadFromAttribute":
			{
				if (this.Source != DynamicLayoutVariableSourceEnum.Variable)
				{
					return false;
				}
				BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
				if (basedOn == null || basedOn.BasedOn != BasedOnType.Attribute)
				{
					return false;
				}
				return parent != null && parent.DataProvider == null;
			}
			// The mirror case: shown only when the enclosing grid has a data provider.
			case "LoadFromDataProvider":
				if (this.Source != DynamicLayoutVariableSourceEnum.Variable)
				{
					return false;
				}
				return parent != null && parent.DataProvider != null;
			case "SelectedKey":
				return parent != null;
			// Include can only be switched off for optional slots. If no definition matches
			// LayoutSlotName, the property stays visible.
			case "Include":
			{
				Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode layoutDefinitionVariableNode = (Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode)(base.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode n) => n.InternalName == this.LayoutSlotName);
				if (layoutDefinitionVariableNode != null)
				{
					return layoutDefinitionVariableNode.Optional;
				}
				return true;
			}
			default:
				return true;
			}
		}

		/// <summary>
		/// Returns true and sets value when a default exists for the named property, and returns
		/// false otherwise. The Description case yields null for SDT sources, so no default is
		/// given there.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
			case "Description":
				switch (this.Source)
				{
				case DynamicLayoutVariableSourceEnum.Attribute:
					value = this.GetDefaultDescriptionForAttribute(properties);
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					value = this.GetDefaultDescriptionForVariable(properties);
					break;
				}
				return value != null;
			case "Source":
				// Taken from the parent content node, so nodes in the same content share a
				// starting Source.
				value = (base.Parent as LayoutContentNode).DefaultSource;
				return value != null;
			case "SDT":
			{
				Jalnora.Architecture.Common.Objects.KBObjectReference kbobjectReference;
				string value2;
				SDTHandlingHelper.GetSDTReference(this, out kbobjectReference, out value2);
				value = kbobjectReference;
				return value != null;
			}
			// Example: a path prefix of "Items" and Field "Name" give "Items.Name"; an empty
			// prefix gives just "Name". If Field is null and there is no prefix, no default is
			// reported.
			case "FieldSpecifier":
			{
				Jalnora.Architecture.Common.Objects.KBObjectReference kbobjectReference;
				string value2;
				SDTHandlingHelper.GetSDTReference(this, out kbobjectReference, out value2);
				if (!string.IsNullOrEmpty(value2))
				{
					value = value2 + "." + this.Field;
				}
				else
				{
					value = this.Field;
				}
				return value != null;
			}
			case "LoadFromDataProvider":
			{
				BaseGridNode parent = base.GetParent<BaseGridNode>();
				// The boxed bool is never null, so this case always reports a default, which is
				// false outside a grid with a data provider.
				value = (parent != null && parent.DataProvider != null);
				return value != null;
			}
			case "LoadFromAttribute":
			{
				BaseGridNode parent = base.GetParent<BaseGridNode>();
				// Defaults to true only inside a grid that has a base transaction.
				value = (parent != null && parent.BaseTrn != null);
				return value != null;
			}
			}
			return value != null;
		}

		/// <summary>
		/// Uses the selected attribute's contextual title. Without an attribute, it singularizes
		/// InternalName instead.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			Jalnora.Architecture.Common.Objects.KBObjectReference propertyValue = properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("Attribute");
			if (propertyValue != null)
			{
				// The reference is resolved against the form designer part's model, and the result
				// is cast to an attribute before its title is read.
				return (propertyValue.GetKBObject(((Jalnora.Architecture.Common.Objects.KBObjectPart)((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this).FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
			}
			return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		/// <summary>
		/// Prefers the title of the attribute that BasedOn points to, then a spaced form of the
		/// singular InternalName, then an empty string.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object obj;
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				obj = ((Jalnora.Genexus.Common.Objects.Attribute)Jalnora.Architecture.Common.Objects.KBObject.Get(((Jalnora.Architecture.Common.Objects.KBObjectPart)((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this).FormDesignerPart).Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
			}
			else if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				// The regex puts a space between each lowercase letter and the uppercase letter
				// after it. If ToSingular yields "CustomerName", the result is "Customer Name".
				obj = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
			}
			else
			{
				obj = string.Empty;
			}
			return obj;
		}

		/// <summary>
		/// Reports at most one error for each node and returns false on the first one. Each message
		/// includes the slot name and the parent content caption, and points at this node.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool result = true;
			// An excluded node is checked only when its slot is not optional. For an optional
			// slot, result becomes false and the checks are skipped, because the slot will be
			// removed.
			if (!this.Include)
			{
				Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode layoutDefinitionVariableNode = (Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode)(base.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode n) => n.InternalName == this.LayoutSlotName);
				result = !layoutDefinitionVariableNode.Optional;
			}
			if (!result)
			{
				return true;
			}
			string parentCaption;
			switch (this.Source)
			{
			case DynamicLayoutVariableSourceEnum.Attribute:
				if (this.Attribute == null)
				{
					parentCaption = (base.Parent as LayoutContentNode).InternalCaption;
					output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, parentCaption), MessageLevel.Error, new Jalnora.Common.Location.IPosition[]
					{
						new FormDesignerPosition(this)
					}));
					return false;
				}
				break;
			case DynamicLayoutVariableSourceEnum.Variable:
				if (this.BasedOn == null)
				{
					parentCaption = (base.Parent as LayoutContentNode).InternalCaption;
					output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, parentCaption), MessageLevel.Error, new Jalnora.Common.Location.IPosition[]
					{
						new FormDesignerPosition(this)
					}));
					return false;
				}
				// Example: "Customer_Id2" passes, while "Customer Id" or "Total$" fails, since
				// only letters, digits and underscores are allowed.
				if (!Regex.IsMatch(this.VariableName, "^[A-Za-z0-9_]+$"))
				{
					parentCaption = (base.Parent as LayoutContentNode).InternalCaption;
					output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, parentCaption), MessageLevel.Error, new Jalnora.Common.Location.IPosition[]
					{
						new FormDesignerPosition(this)
					}));
					return false;
				}
				break;
			case DynamicLayoutVariableSourceEnum.SDT:
				if (string.IsNullOrEmpty(this.FieldSpecifier))
				{
					parentCaption = (base.Parent as LayoutContentNode).InternalCaption;
					output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, parentCaption), MessageLevel.Error, new Jalnora.Common.Location.IPosition[]
					{
						new FormDesignerPosition(this)
					}));
					return false;
				}
				break;
			}
			return true;
		}

		/// <summary>
		/// Edits the layout XML for this slot. It either deletes every node the slot's XPath
		/// matches, or rewrites each match and records it in modifiedNodes.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode layoutDefinitionVariableNode = (Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode n) => n.InternalName == this.LayoutSlotName);
			// Only optional slots can be removed; a required slot is rewritten even when Include
			// is false.
			if (layoutDefinitionVariableNode.Optional && !this.Include)
			{
				// The matches are copied first so that deleting them does not disturb the
				// enumeration of the selected set.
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
				// Each matched node must already carry an "attribute" attribute, because only its
				// value is replaced.
				xmlNode3.Attributes["attribute"].Value = this.GetAttributeValue();
				SDLayoutHelper.SetProperty(xmlNode3, "labelCaption", this.Description);
				if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					// Only SDT sources also get a fieldSpecifier, resolved from the SDT reference
					// and FieldSpecifier.
					SDLayoutHelper.SetProperty(xmlNode3, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(((Jalnora.Architecture.Common.Objects.KBObjectPart)((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this).FormDesignerPart).Model, this.SDT, this.FieldSpecifier));
				}
				modifiedNodes.Add(xmlNode3);
			}
		}

		/// <summary>
		/// Finds the node that defines the enclosing SDT and returns its variable name from the
		/// recursive helper. It throws when the node is not inside such a section.
		/// </summary>
		public string GetSDTVariableName()
		{
			Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode sdtdefinerNode = SDTHandlingHelper.GetSDTDefinerNode(this);
			if (sdtdefinerNode == null)
			{
				throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(Messages.VariableNodeMustExistWithinSDTSection, this.Field));
			}
			return SDTHandlingHelper.GetSDTVariableName_recursive(sdtdefinerNode);
		}

		/// <summary>
		/// Gives the expression bound to the slot: the attribute name, or a variable name prefixed
		/// with "&amp;". Example: own variable "CustomerName" gives "&amp;CustomerName".
		/// </summary>
		private string GetAttributeValue()
		{
			string result;
			switch (this.Source)
			{
			case DynamicLayoutVariableSourceEnum.Attribute:
				result = this.Attribute.GetName(((Jalnora.Architecture.Common.Objects.KBObjectPart)((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this).FormDesignerPart).Model);
				break;
			case DynamicLayoutVariableSourceEnum.Variable:
				result = "&" + base.GetVariableNameFromId("Variable");
				break;
			case DynamicLayoutVariableSourceEnum.SDT:
				result = "&" + this.GetSDTVariableName();
				break;
			default:
				// An unrecognized Source throws with the node's name instead of producing an empty
				// binding.
				throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this).Name));
			}
			return result;
		}

		/// <summary>
		/// Maps the slot definition's placeholder variable, prefixed with "&amp;", to the
		/// expression this node supplies. Excluded optional slots add nothing, and an existing key
		/// is overwritten.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode layoutDefinitionVariableNode = (Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode n) => n.InternalName == this.LayoutSlotName);
			if (!layoutDefinitionVariableNode.Optional || this.Include)
			{
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute || this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					variableNameMap["&" + layoutDefinitionVariableNode.GetVariableNameFromId("Variable")] = this.GetAttributeValue();
					return;
				}
				// When the grandparent is a grid, the SDT field is read through the helper's
				// current-item expression rather than a plain dotted path.
				if (((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this).Parent.Parent is BaseGridNode)
				{
					Jalnora.Genexus.Common.Objects.SDT sdt = this.SDT.GetKBObject(base.Model) as Jalnora.Genexus.Common.Objects.SDT;
					variableNameMap["&" + layoutDefinitionVariableNode.GetVariableNameFromId("Variable")] = SDTHandlingHelper.GetCurrentItemExpression(this.GetAttributeValue(), sdt, this.FieldSpecifier);
					return;
				}
				// Outside a grid, the SDT variable and FieldSpecifier are joined directly.
				// Example: "&Customer" and "Address.City" give "&Customer.Address.City".
				variableNameMap["&" + layoutDefinitionVariableNode.GetVariableNameFromId("Variable")] = this.GetAttributeValue() + "." + this.FieldSpecifier;
			}
		}

		/// <summary>
		/// The iterator runs lazily. It yields one FormVariable with id "Variable", matching the
		/// VariableDef, and only when Source is Variable.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Variable variable = new Variable(varPart);
				// A domain-based reference sets DomainBasedOn. Every other BasedOn kind is treated
				// as an attribute reference.
				if (this.BasedOn.BasedOn == BasedOnType.Domain)
				{
					variable.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(((Jalnora.Architecture.Common.Objects.KBObjectPart)((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this).FormDesignerPart).Model, this.BasedOn.ObjKey) as Domain;
				}
				else
				{
					variable.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(((Jalnora.Architecture.Common.Objects.KBObjectPart)((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this).FormDesignerPart).Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				yield return new FormVariable(variable, "Variable");
			}
		}

		/// <summary>
		/// Picks a datasource attribute for the slot in the definition's preference order: primary
		/// key, description attribute, image attribute, then an attribute tied to the preferred
		/// domain. The fields are then copied from that attribute.
		/// </summary>
		internal void InferPropertiesFromDatasource(Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute pkAtt, Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute datt, Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute iatt, List<Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute> candidateAttributes, Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode varDefinition)
		{
			Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute abstractAttribute = null;
			if (varDefinition.PreferPrimaryKey)
			{
				abstractAttribute = pkAtt;
				// SelectedKey is set whenever the primary key is preferred, even if pkAtt is null
				// and a later preference supplies the attribute.
				this.SelectedKey = true;
			}
			if (abstractAttribute == null && varDefinition.PreferDescriptionAttribute)
			{
				abstractAttribute = datt;
			}
			if (abstractAttribute == null && varDefinition.PreferImageAttribute)
			{
				abstractAttribute = iatt;
			}
			// The first domain pass compares each candidate's BasedOn key directly with the
			// preferred domain key.
			if (abstractAttribute == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				abstractAttribute = candidateAttributes.FirstOrDefault((Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute t) => (t.BasedOn != null ? t.BasedOn.ObjKey : null) == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
			}
			// The second pass loads each candidate's BasedOn object and compares that object's
			// domain key instead.
			if (abstractAttribute == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				abstractAttribute = candidateAttributes.FirstOrDefault(delegate(Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute t)
				{
					Jalnora.Genexus.Common.IDomainTypedObject domainTypedObject;
					if (t.BasedOn == null)
					{
						domainTypedObject = null;
					}
					else
					{
						domainTypedObject = (Jalnora.Architecture.Common.Objects.KBObject.Get(((Jalnora.Architecture.Common.Objects.KBObjectPart)((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this).FormDesignerPart).Model, t.BasedOn.ObjKey) as Jalnora.Genexus.Common.IDomainTypedObject);
					}
					Jalnora.Genexus.Common.IDomainTypedObject domainTypedObject2 = domainTypedObject;
					return domainTypedObject2 != null && domainTypedObject2.DomainBasedOn != null && domainTypedObject2.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
				});
			}
			if (abstractAttribute != null)
			{
				// The chosen attribute names the node and the field, and it must have a BasedOn,
				// because the Attribute reference is built from BasedOn.ObjKey.
				this.CandidateInternalName = abstractAttribute.Name;
				this.Field = abstractAttribute.Name;
				this.BasedOn = abstractAttribute.BasedOn;
				this.Attribute = new Jalnora.Architecture.Common.Objects.KBObjectReference(abstractAttribute.BasedOn.ObjKey);
				return;
			}
			// With no match, the node is named after its Source, for example "Variable".
			this.CandidateInternalName = this.Source.ToString();
		}

		/// <summary>
		/// True when the node is included or its slot is required. Example: Include false with a
		/// non-optional slot still yields true.
		/// </summary>
		private bool WillBeIncluded()
		{
			return this.Include || !((Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode)(base.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode n) => n.InternalName == this.LayoutSlotName)).Optional;
		}

		/// <summary>
		/// This node never asks to be shown in the selected grid, and it exposes no selected or
		/// grid key variable names.
		/// </summary>
		public bool ShowInSelectedGrid
		{

			get
			{
				return false;
			}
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
		/// The generated name of the variable declared with id "Variable".
		/// </summary>
		public string VariableName
		{
			get
			{
				return base.GetVariableNameFromId("Variable");
			}
		}

		/// <summary>
		/// Returns the assignment that loads this variable in a grid, ending with a newline, or an
		/// empty string when no load applies.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder stringBuilder = new StringBuilder();
			if (GridType == GridType_Enum.TransactionGrid)
			{
				// Example: a variable "CustomerName" based on the attribute "CustomerName" gives
				// "&CustomerName = CustomerName".
				if (this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute)
				{
					Jalnora.Architecture.Common.Objects.KBObjectReference kbobjectReference = new Jalnora.Architecture.Common.Objects.KBObjectReference(this.BasedOn.ObjKey);
					stringBuilder.AppendLine(string.Format("&{0} = {1}", this.VariableName, kbobjectReference.GetName(((Jalnora.Architecture.Common.Objects.KBObjectPart)((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this).FormDesignerPart).Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid && this.LoadFromDataProvider)
			{
				// Example: variable "Name" with data provider item variable "Item" gives "&Name =
				// &Item.Name".
				stringBuilder.AppendLine(string.Format("&{0} = &{1}.{0}", this.VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}
			return stringBuilder.ToString();
		}

		public override int GetHelpPageId()
		{
			return 20899;
		}

		/// <summary>
		/// The explicit interface members forward to the base node's InternalName and IsValid.
		/// </summary>
		string IGridVariableNode.InternalName
		{

			get
			{
				return ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this).InternalName;
			}
		}

		bool Jalnora.SELDAZO.ObjectDesigner.Interop.IValidateNode.IsValid()
		{
			return ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this).IsValid();
		}
	}
}
