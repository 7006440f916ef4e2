/*
 * Represents one variable slot of a dynamic layout in the designer and binds that slot to an
 * attribute, a typed variable or a field of a structured data type, as chosen by Source. The
 * designer reads and writes the node's settings through GetPropertyValue/SetPropertyValue, and
 * asks IsVisibleProperty and GetDefaultValue which settings to show and what to fill in.
 * Generation then matches LayoutSlotName against the children of a LayoutDefinitionUIElementsNode.
 * ApplyTransformation, ApplyTransformationToHtmlForm and AddControlsToTransformationMap rewrite
 * the definition's placeholders to this node's real binding, and GetVariables yields the variables
 * to declare. When the node sits under a grid, the IGridItem members supply the expressions and
 * initialization code that the grid generation uses.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CoreArchitecture;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Entities;
using Artech.Udm.Framework;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using LanviRa.Resources;
using LanviRa.Utils.KBObjectUtils;
using Artech.Common.Helpers.Language;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared in these attributes ("Variable", "RowSelectionVariable",
	/// "SelectionSummaryVariable", "SDTControlName", "ColumnsFilterSection") are the ones looked up
	/// later through GetVariableNameFromId and GetControlNameFromId. Their names come from the
	/// {InternalName} templates.
	/// </summary>
	[ControlDef("SDTControlName", ControlType_Enum.ControlSDT, ControlVisibilityType_Enum.DontCare, "SDTLayoutVariable_{InternalName}", true)]
	[VariableDef("Variable", VariableVisibilityType_Enum.ITEM_BASEDON, "{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ITEM_BASEDON, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ITEM_BASEDON, "SelectionSummary_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.ControlSection, ControlVisibilityType_Enum.DontCare, "{InternalName}_ColumnsFilterSection", true)]
	[IconDef("InvisibleVar")]
	[IconDef("InvisibleAtt")]
	[NodeDefinition("LayoutVariableNode", false, "Variable", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "LayoutSlotName", ImageProperties = "Source:Include")]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		#region Properties

		/// <summary>
		/// Builds the tree caption from whatever identifies the current source. For example, with
		/// slot "Title", Variable source and internal name "CustomerName", the caption is "Title -
		/// CustomerName". Without a slot name, only the source part is shown.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string internalCaption = string.Empty;

				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.SDT:
						internalCaption = Field;
						break;
					case DynamicLayoutVariableSourceEnum.Attribute:
						internalCaption = (string)Attribute.GetName(this.Model);
						break;
					case DynamicLayoutVariableSourceEnum.Variable:
					default:
						internalCaption = this.InternalName;
						break;
				}

				if (!string.IsNullOrWhiteSpace(LayoutSlotName))
					 return (string.Concat(LayoutSlotName," - ", internalCaption));

				return internalCaption;
			}
		}

		/// <summary>
		/// Only SDT-sourced nodes keep one icon. The other sources switch to the "Invisible" icons
		/// declared by IconDef when the node will not be emitted or has no slot.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (this.WillBeIncluded() && !string.IsNullOrEmpty(LayoutSlotName))
							return "Attribute";
						else
							return "InvisibleAtt";
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDT";
					case DynamicLayoutVariableSourceEnum.Variable:
					default:
						if (this.WillBeIncluded() && !string.IsNullOrEmpty(LayoutSlotName))
							return "Variable";
						else
							return "InvisibleVar";
				}
			}
		}

		/// <summary>
		/// Defaults to true. Whether it can be unchecked depends on the slot definition being
		/// optional (see IsVisibleProperty).
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		public bool Include
		{
			get { return this.GetPropertyValue<bool>("Include"); }
			set { this.SetPropertyValue("Include", value); }
		}

		/// <summary>
		/// The default is recomputed when the parent changes and comes from the parent
		/// LayoutContentNode's DefaultSource.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Include")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return this.GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { this.SetPropertyValue("Source", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source:Include")]
		public BasedOnReference BasedOn
		{
			get { return this.GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { this.SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// Read-only and hidden. Its value is always the default resolved by GetParentSDTAndLevel,
		/// either the content's own SDT or the enclosing grid's SDT/BC.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(SDT))]
		[ReadOnly(true)]
		public KBObjectReference SDT
		{
			get { return this.GetPropertyValue<KBObjectReference>("SDT"); }
			set { this.SetPropertyValue("SDT", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source:Include")]
		public string Field
		{
			get { return this.GetPropertyValue<string>("Field"); }
			set { this.SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// Hidden and read-only, and derived from Field plus the parent grid's SDT level. For
		/// example, level "Items" with Field "Price" gives "Items.Price", and an empty level gives
		/// just "Price".
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[ReadOnly(true)]
		public string FieldSpecifier
		{
			get { return this.GetPropertyValue<string>("FieldSpecifier"); }
			set { this.SetPropertyValue("FieldSpecifier", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source:Include")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool LoadFromAttribute
		{
			get { return this.GetPropertyValue<bool>("LoadFromAttribute"); }
			set { this.SetPropertyValue("LoadFromAttribute", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source:Include")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool LoadFromDataProvider
		{
			get { return this.GetPropertyValue<bool>("LoadFromAttribute"); }
			set { this.SetPropertyValue("LoadFromAttribute", value); }
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[BaseDesignerNodeVisibleResolver("Source:Include")]
		public KBObjectReference Attribute
		{
			get { return this.GetPropertyValue<KBObjectReference>("Attribute"); }
			set { this.SetPropertyValue("Attribute", value); }
		}
		#endregion

		/// <summary>
		/// Returns an empty dictionary, so the grid control gets no extra properties from this
		/// node.
		/// </summary>
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// True only inside a grid that asks for row selection, and only when the item's data type
		/// supports selection. Reading DataType resolves TypeInfo, so the source reference must be
		/// set.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode grid = this.GetParent<BaseGridNode>();

				if (grid != null && grid.ShouldGenerateNewRowSelection())
				{
					return !EDBTypeHelper.IsSelectionUnsupportedDataType(this.DataType);
				}

				return false;
			}
		}

		/// <summary>
		/// Both names resolve from the VariableDef templates on the class, e.g. "S_{InternalName}"
		/// and "SelectionSummary_{InternalName}".
		/// </summary>
		public string GridRowSelectionVariableName => (string)this.GetVariableNameFromId("RowSelectionVariable");
		public string SelectionSummaryVariableName => (string)this.GetVariableNameFromId("SelectionSummaryVariable");


		[BaseDesignerNodeVisibleResolver("Include")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// The default is computed in GetDefaultValue from the related transaction's primary key.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Include")]
		[Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { this.SetPropertyValue("SelectedKey", value); }
		}

		/// <summary>
		/// Read-only link to the LayoutDefinitionVariableNode with the same InternalName. Every
		/// lookup in the definition's children below uses this name.
		/// </summary>
		[DefaultValue("")]
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[BaseDesignerNodeVisibleResolver("")]
		public string LayoutSlotName
		{
			get { return this.GetPropertyValue<string>("LayoutSlotName"); }
			set { this.SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Most settings appear only while Include is true, and the per-source settings appear only
		/// for the matching Source. SDT, LayoutSlotName and FieldSpecifier are always hidden, and
		/// names not listed here default to visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode parentGrid = this.GetParent<BaseGridNode>();

			switch (propertyName)
			{
				case "Description":
				case "Source":
					return this.Include;

				case "Include":
					// Assumes the parent is a LayoutContentNode. Include can be toggled only when
					// the slot definition is optional, and stays visible when no definition
					// matches or the parent has no UI elements.
					var uiElements = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements();
					LayoutDefinitionVariableNode definitionVariableNode = uiElements != null
						? (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName)
						: null;

					if (definitionVariableNode != null)
					{
						return definitionVariableNode.Optional;
					}
					return true;

				case "Attribute":
					return this.Source == DynamicLayoutVariableSourceEnum.Attribute && this.Include;

				case "Field":
					return this.Source == DynamicLayoutVariableSourceEnum.SDT && this.Include;

				case "SDT":
					return false;

				case "BasedOn":
				case "LoadFromAttribute":
				case "LoadFromDataProvider":
				case "VariableName":
					return this.Source == DynamicLayoutVariableSourceEnum.Variable && this.Include;

				case "SelectedKey":
					return parentGrid != null && this.Include;

				case "LayoutSlotName":
					return false;
				case "FieldSpecifier":
					return false;
				default:
					return true;
			}
		}

		/// <summary>
		/// Returns true only when a non-null default was produced. Unlisted names return false, and
		/// so do cases that leave value null, such as Description for an SDT source or SelectedKey
		/// for a non-key attribute.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			string parentSDT;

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
						default:
							break;
					}
					break;
				case "Source":
					value = (this.Parent as LayoutContentNode).DefaultSource;
					break;
				case "LoadFromAttribute":
				case "LoadFromDataProvider":
					// Both load flags default to true exactly when the enclosing grid has a data
					// provider. Outside a grid they default to false.
					BaseGridNode grid = this.GetParent<BaseGridNode>();
					value = grid != null && grid.DataProvider != null;
					break;
				case "SelectedKey":
					Jalnora.Genexus.Common.Objects.Attribute relatedAtt = this.GetRelatedAttribute();
					Transaction trn = this.GetRelatedTransaction();
					// The default is true only when the node's attribute (direct or via BasedOn)
					// appears by name in the root-level primary key of the grid's base
					// transaction. Otherwise value stays null and no default is reported.
					if (relatedAtt != null && trn != null && trn.Structure.Root.PrimaryKey.Find((TransactionAttribute trnAtt) => trnAtt.Name == relatedAtt.Name) != null)
						value = true;
					break;
				case "SDT":
					// The out level is ignored here. Only the SDT reference is the default.
					value = GetParentSDTAndLevel(this, out parentSDT);
					break;
				case "FieldSpecifier":
					GetParentSDTAndLevel(this, out parentSDT);
					// Prefixes Field with the SDT level when there is one, giving "Level.Field".
					value = string.IsNullOrEmpty(parentSDT) ? this.Field : $@"{parentSDT}.{this.Field}";
					break;
				default:
					return false;
			}

			return value != null;
		}


		/// <summary>
		/// Resolves the base transaction of the nearest LayoutGridNode ancestor. It returns null
		/// outside such a grid or when the grid has no base transaction.
		/// </summary>
		public Transaction GetRelatedTransaction()
		{
			LayoutGridNode gridNode = this.GetParent<LayoutGridNode>();

			if (gridNode != null && gridNode.BaseTrn != null)
				return gridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;

			return null;
		}

		/// <summary>
		/// Returns the attribute behind the node: the Attribute reference for the Attribute source,
		/// or the BasedOn attribute for the Variable source. SDT sources and domain-based variables
		/// yield null.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
		{
			DynamicLayoutVariableSourceEnum source = this.Source;

			if (source == DynamicLayoutVariableSourceEnum.Attribute)
			{
				KBObjectReference attRef = this.Attribute;
				if (attRef != null)
					return attRef.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				return null;
			}
			else if (source == DynamicLayoutVariableSourceEnum.Variable)
			{
				if (this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute)
					return KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}

			return null;
		}

		/// <summary>
		/// Reads from the supplied property bag rather than from the node's own properties, so the
		/// default follows the values being resolved. With no attribute, it falls back to the
		/// singular form of the internal name.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference attRef = properties.GetPropertyValue<KBObjectReference>("Attribute");

			if (attRef != null)
			{
				Jalnora.Genexus.Common.Objects.Attribute att = attRef.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				return Helpers.GetAttributeDescriptionExpression(this.GetRelatedTransaction(), att, true, false);
			}

			return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object description;
			// An attribute-based variable takes the attribute's description expression in the
			// context of the related transaction, which may be null outside a grid.
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey);
				description = Helpers.GetAttributeDescriptionExpression(this.GetRelatedTransaction(), att, true, false);
			}
			else if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				// Inserts a space wherever a lowercase letter is followed by an uppercase one, so
				// a singular "CustomerName" becomes "Customer Name". Runs of capitals such as
				// "HTTPCode" stay unchanged because no lowercase letter precedes an uppercase one.
				description = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
			}
			else
			{
				description = string.Empty;
			}

			return description;
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			return ValidateDataSource(output);
		}

		/// <summary>
		/// Included nodes are always checked. Excluded nodes are skipped when their slot is
		/// optional or has no definition, so only an excluded node in a required slot is still
		/// checked. Each failure adds a warning and returns false at the first problem found.
		/// </summary>
		private bool ValidateDataSource(OutputMessages output)
		{
			bool optional;

			if (this.Include)
			{
				optional = false;
			}
			else
			{
				var uiElements = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements();
				LayoutDefinitionVariableNode varDefinition = uiElements != null
					? (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName)
					: null;
				optional = varDefinition == null || varDefinition.Optional;
			}

			if (optional)
				return true;

			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (this.Attribute == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Warning, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					if (this.BasedOn == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Warning, new FormDesignerPosition(this)));
						return false;
					}
					// Accepts only ASCII letters, digits and underscores, and needs at least one
					// character. "My_Var1" passes; "My-Var" fails.
					if (!(Regex.IsMatch(this.VariableName, "^[A-Za-z0-9_]+$")))
					{
						output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Warning, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					if (string.IsNullOrEmpty(this.FieldSpecifier))
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Warning, new FormDesignerPosition(this)));
						return false;
					}
					break;
				default:
					break;
			}

			return true;
		}

		/// <summary>
		/// Rewrites the layout XML nodes that the slot's XPath selects so they bind to this node's
		/// source. Nodes without a slot are left alone. The slot is assumed to exist in layoutNode,
		/// because its definition is dereferenced without a check.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(this.LayoutSlotName))
				return;

			LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

			// An optional slot that is not included has its placeholder nodes deleted. They are
			// gathered into a list first so that removing them does not disturb the enumeration of
			// the selected node list.
			if (varDefinition.Optional && !this.Include)
			{
				List<XmlNode> nodesToRemove = new List<XmlNode>();
				foreach (XmlNode child in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					nodesToRemove.Add(child);
				}

				foreach (XmlNode child in nodesToRemove)
				{
					child.ParentNode.RemoveChild(child);
				}
				return;
			}

			foreach (XmlNode child in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
			{
				// Assumes every selected node already carries an "attribute" XML attribute. It is
				// overwritten with the expression from GetAttributeValue, such as "&CustomerName".
				child.Attributes["attribute"].Value = this.GetAttributeValue();

				// The label caption attribute is created when missing, so every bound node ends up
				// showing Description.
				if (child.Attributes["labelCaption"] == null)
				{
					XmlAttribute labelCaptionAttribute = xml.OwnerDocument.CreateAttribute("labelCaption");
					child.Attributes.Append(labelCaptionAttribute);
				}
				child.Attributes["labelCaption"].Value = this.Description;

				// A grandparent grid means the slot is rendered inside a grid row, and those cells
				// are set read-only.
				if (this.Parent.Parent is BaseGridNode)
					WebLayoutHelper.SetProperty(child, "readonly", true.ToString());

				if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					WebLayoutHelper.SetProperty(child, "controlName", this.GetControlNameFromId("SDTControlName"));

					// Inside a grid the field specifier is resolved against the SDT structure.
					// Elsewhere the stored FieldSpecifier is written unchanged.
					if (this.Parent.Parent is BaseGridNode)
						WebLayoutHelper.SetProperty(child, "fieldSpecifier", StructureObject.GetFieldSpecifier(this.GetStructuredObject(this.SDT), this.FieldSpecifier));
					else
						WebLayoutHelper.SetProperty(child, "fieldSpecifier", this.FieldSpecifier);
				}
			}
		}

		/// <summary>
		/// Does the same work as ApplyTransformation for the HTML form, but uses the slot's HTML
		/// XPath and the form's attribute names (AttID, ReadOnly, ControlName, FieldSpecifier). It
		/// sets no label caption.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(this.LayoutSlotName))
				return;

			LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

			if (varDefinition.Optional && !this.Include)
			{
				List<XmlNode> nodesToRemove = new List<XmlNode>();
				foreach (XmlNode child in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
				{
					nodesToRemove.Add(child);
				}

				foreach (XmlNode child in nodesToRemove)
				{
					child.ParentNode.RemoveChild(child);
				}
				return;
			}

			foreach (XmlNode child in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
			{
				child.Attributes["AttID"].Value = this.GetAttributeValue();

				if (this.Parent.Parent is BaseGridNode)
					WebLayoutHelper.SetProperty(child, "ReadOnly", "True");

				if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					WebLayoutHelper.SetProperty(child, "ControlName", this.GetControlNameFromId("SDTControlName"));

					if (this.Parent.Parent is BaseGridNode)
						WebLayoutHelper.SetProperty(child, "FieldSpecifier", StructureObject.GetFieldSpecifier(this.GetStructuredObject(this.SDT), this.FieldSpecifier));
					else
						WebLayoutHelper.SetProperty(child, "FieldSpecifier", this.FieldSpecifier);
				}
			}
		}		

		/// <summary>
		/// Gives the expression that replaces the slot placeholder: the attribute's name, "&amp;"
		/// plus the parent SDT variable, or "&amp;" plus this node's variable name. Any other
		/// Source throws.
		/// </summary>
		private string GetAttributeValue()
		{
			string attRelatedVariable;
			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					attRelatedVariable = (string)this.Attribute.GetName(this.FormDesignerPart.Model);
						break;
				case DynamicLayoutVariableSourceEnum.SDT:
					Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode baseDesignerNode = (Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)SDTHandlingHelper.GetParentSDTNode(this);

					attRelatedVariable = $@"&{GetVariableSDT(baseDesignerNode)}";
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					attRelatedVariable = $@"&{this.GetVariableNameFromId("Variable")}";
					break;
				default:
					throw new NotImplementedException(Messages.LayoutVariableSourceNotSupported);
			}

			return attRelatedVariable;
		}

		/// <summary>
		/// A grid supplies its SDT/BC variable name. Any other node is assumed to be a
		/// LayoutContentNode.
		/// </summary>
		public string GetVariableSDT(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode baseDesignerNode)
		{
			if (baseDesignerNode is BaseGridNode)
			{
				return (baseDesignerNode as BaseGridNode).SdtOrBcVariableName;
			}
			else
			{
				return (baseDesignerNode as LayoutContentNode).GetSDTVariableName();
			}
		}


		/// <summary>
		/// Maps the slot definition's own placeholder variable ("&amp;" plus its Variable name) to
		/// this node's real expression. Skipped slots add nothing. Dictionary.Add throws if two
		/// nodes map the same placeholder.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

				if ((varDefinition.Optional) && (!this.Include))
					return;

				if (this.Source == DynamicLayoutVariableSourceEnum.Variable ||
						this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					variableNameMap.Add($@"&{varDefinition.GetVariableNameFromId("Variable")}", this.GetAttributeValue());
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					BaseDesignerNode node = SDTHandlingHelper.GetParentSDTNode(this);
					string parentSdtAttribute = $@"&{GetVariableSDT(node)}";
					// Grid rows reach the field through the collection's current item. For
					// example, parent variable "Orders" with FieldSpecifier "Total" maps to
					// "&Orders.CurrentItem.Total"; outside a grid it maps to "&Orders.Total".
					if (this.Parent.Parent is BaseGridNode)
					{
						variableNameMap.Add($@"&{varDefinition.GetVariableNameFromId("Variable")}", $@"{parentSdtAttribute}.CurrentItem.{this.FieldSpecifier}");
					}
					else
					{
						variableNameMap.Add($@"&{varDefinition.GetVariableNameFromId("Variable")}", $@"{parentSdtAttribute}.{this.FieldSpecifier}");
					}

					// SDT-bound slots also record the generated SDT control name for the
					// placeholder, so the placeholder can be renamed as a control as well.
					varAsControlNameMap.Add($@"&{varDefinition.GetVariableNameFromId("Variable")}", this.GetControlNameFromId("SDTControlName"));
				}
			}
		}

		/// <summary>
		/// Lazily yields up to three variables and nothing when Include is false. Only the Variable
		/// source declares a main variable, since attributes and SDT fields already exist.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (!this.Include)
				yield break;

			if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Variable varAtt = new Variable(varPart);
				this.DefineVariableBasedOnBasedOnReference(varAtt);
				yield return new FormVariable(varAtt, "Variable");
			}

			// The row selection variable is typed like the item: from the attribute, from the
			// BasedOn reference, or from the SDT field's type.
			if (GenerateRowSelectionVariable)
			{
				Variable rowSelectionVar = new Variable(varPart);
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						rowSelectionVar.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
						break;
					case DynamicLayoutVariableSourceEnum.Variable:
						this.DefineVariableBasedOnBasedOnReference(rowSelectionVar);
						break;
					case DynamicLayoutVariableSourceEnum.SDT:
						this.DefineVariableBasedOnBasedOnSDTITem(rowSelectionVar);
						break;
					default:
						break;
				}
				yield return new FormVariable(rowSelectionVar, "RowSelectionVariable");
			}

			// A summary variable with the same typing is added only when the grid lists this item
			// in its selection summary.
			BaseGridNode grid = this.GetParent<BaseGridNode>();
			if (grid != null && grid.ContainsGridItemInSummary(this))
			{
				Variable summaryVar = new Variable(varPart);
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						summaryVar.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
						break;
					case DynamicLayoutVariableSourceEnum.Variable:
						this.DefineVariableBasedOnBasedOnReference(summaryVar);
						break;
					case DynamicLayoutVariableSourceEnum.SDT:
						this.DefineVariableBasedOnBasedOnSDTITem(summaryVar);
						break;
					default:
						break;
				}
				yield return new FormVariable(summaryVar, "SelectionSummaryVariable");
			}
		}

		/// <summary>
		/// Requires BasedOn to be set. A domain reference sets DomainBasedOn, and any other kind is
		/// treated as an attribute.
		/// </summary>
		public void DefineVariableBasedOnBasedOnReference(Variable var)
		{
			if (this.BasedOn.BasedOn == BasedOnType.Domain)
				var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
			else
				var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
		}

		/// <summary>
		/// Types the variable from the SDT field that FieldSpecifier addresses in the node's SDT.
		/// </summary>
		public void DefineVariableBasedOnBasedOnSDTITem(Variable var)
		{
			EDBTypeHelper.DefineVariable(var, StructureObject.GetFieldType(GetStructuredObject(SDT), FieldSpecifier));
		}

		/// <summary>
		/// Fills the node from a data source. The slot definition chooses an attribute, which
		/// becomes the candidate name and the source-specific binding, and a key attribute also
		/// sets SelectedKey. The load flags are then switched on according to what the enclosing
		/// grid provides.
		/// </summary>
		internal void InferPropertiesFromDatasource
		(
			List<AbstractAttribute> pkAtts,
			AbstractAttribute datt,
			AbstractAttribute iatt,
			List<AbstractAttribute> candidateAttributes,
			LayoutDefinitionVariableNode varDefinition
		)
		{

			AbstractAttribute selectedAttribute;
			bool isKey;

			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out selectedAttribute, out isKey);
			if (selectedAttribute != null)
			{

				this.CandidateInternalName = selectedAttribute.Name;

				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.SDT:
						this.Field = selectedAttribute.Name;
						break;
					case DynamicLayoutVariableSourceEnum.Variable:
						this.BasedOn = selectedAttribute.BasedOn;
						break;
					case DynamicLayoutVariableSourceEnum.Attribute:
						this.Attribute = new KBObjectReference(selectedAttribute.BasedOn.ObjKey);
						break;
				}

				if (isKey)
				{
					SelectedKey = true;
				}
			}

			BaseGridNode parent = this.GetParent<BaseGridNode>();

			if (parent != null)
			{
				if (parent.BaseTrn != null)
				{
					LoadFromAttribute = true;
				}

				if (parent.DataProvider != null)
				{
					LoadFromDataProvider = true;
				}
			}
		}
		
		public string GetColumnFiltersSectionControlName()
		{
			return (string)GetControlNameFromId("ColumnsFilterSection");
		}

		public string GetEffectiveVariableName()
		{
			return this.VariableName;
		}

		/// <summary>
		/// A node is emitted when Include is set or when its slot is not optional. The slot
		/// definition must exist here, since it is dereferenced without a check.
		/// </summary>
		private bool WillBeIncluded()
		{
			if (this.Include == true)
				return true;
			else
			{
				LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)((this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName));
				return varDefinition.Optional == false;
			}
		}

		/// <summary>
		/// Returns the SDT that this node's fields belong to. A content node based on an SDT wins,
		/// with an empty level. Otherwise the grandparent grid supplies its SDT/BC and level, and
		/// both are null when there is no such grid.
		/// </summary>
		internal Jalnora.Architecture.Common.Objects.KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if (node.Parent == null)
			{
				levelSDT = string.Empty;
				return null;
			}

			// Assumes the parent is a LayoutContentNode when a parent exists.
			LayoutContentNode contentNode = node.Parent as LayoutContentNode;
			if (contentNode.BasedOnSDT != null)
			{
				levelSDT = string.Empty;
				return (Jalnora.Architecture.Common.Objects.KBObjectReference)contentNode.BasedOnSDT;
			}

			BaseGridNode sdtLevelNode = node.Parent.Parent as BaseGridNode;
			levelSDT = sdtLevelNode?.SdtOrBcLevel;

			return sdtLevelNode?.SdtOrBC;
		}

		/// <summary>
		/// A null reference gives null instead of resolving against the model.
		/// </summary>
		public Jalnora.Architecture.Common.Objects.KBObject GetStructuredObject(Jalnora.Architecture.Common.Objects.KBObjectReference objref)
		{
			if (objref == null)
				return null;

			return objref.GetKBObject(this.FormDesignerPart.Model);
		}

		#region IGridItem Members

		/// <summary>
		/// Every layout grid item uses the "Attribute_Grid" class, is always visible at every
		/// screen size, and is never shown in the selected grid.
		/// </summary>
		public ClassType Theme
		{
			get { return new ClassType(this.FormDesignerPart.Model, "Attribute_Grid"); }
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

		public bool ShouldShowInSelectedGrid()
		{
			return false;
		}

		public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}

		/// <summary>
		/// Neither a selection variable nor a key variable is exposed through these members; row
		/// selection goes through GridRowSelectionVariableName instead.
		/// </summary>
		public string SelectedVariableName
		{
			get { return null; }
		}

		public string GridKeyVariableName
		{
			get { return null; }
		}

		string IGridItem.InternalName
		{
			get { return this.InternalName; }
		}

		public string VariableName
		{
			get { return (string)this.GetVariableNameFromId("Variable"); }
		}


		/// <summary>
		/// True only for a variable based on an attribute with LoadFromAttribute set.
		/// </summary>
		public bool ShouldLoadFromAttribute()
		{
			return this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute;
		}

		/// <summary>
		/// Data provider grids never load from the attribute. They use LoadFromDataProvider in
		/// AppendLoadEventInitializationCode instead.
		/// </summary>
		public bool EffectiveShouldLoadFromAttribute(BaseGridNode.GridType_Enum gridType)
		{
			return this.ShouldLoadFromAttribute() && gridType != BaseGridNode.GridType_Enum.DataProviderGrid;
		}

		/// <summary>
		/// Appends one line to the grid's load event for a variable source. In a table-based grid,
		/// a variable "CustomerName" based on attribute CustomerName gives "&amp;CustomerName =
		/// CustomerName". In a data provider grid it copies the same-named member of the provider's
		/// item variable.
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			bool initialized = false;

			switch (grid_type)
			{
				case BaseGridNode.GridType_Enum.WithBaseTable:
				case BaseGridNode.GridType_Enum.WithoutBaseTableForEachInfered:
					if (this.EffectiveShouldLoadFromAttribute(grid_type))
					{
						KBObjectReference attref = new KBObjectReference(this.BasedOn.ObjKey);
						sb.AppendLine($@"&{this.GetVariableNameFromId("Variable")} = {attref.GetName(this.FormDesignerPart.Model)}");
						initialized = true;
					}
					break;
				case BaseGridNode.GridType_Enum.DataProviderGrid:
					if (this.Source == DynamicLayoutVariableSourceEnum.Variable && this.LoadFromDataProvider)
					{
						sb.AppendLine($@"&{this.GetVariableNameFromId("Variable")} = &{gridNode.GetVariableNameFromId("DataProviderSdtItem")}.{this.GetVariableNameFromId("Variable")}");
						initialized = true;
					}
					break;
				case BaseGridNode.GridType_Enum.WithoutBaseTable:
				default:
					break;
			}

			// Variables not loaded from elsewhere are reset on every load: Booleans to False,
			// everything else through SetEmpty(). Attribute and SDT sources get no line.
			if (!initialized && this.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				if (this.DataType == Jalnora.Genexus.Common.eDBType.BOOLEAN)
					sb.AppendLine($@"&{this.GetVariableNameFromId("Variable")} = False");
				else
					sb.AppendLine($@"&{this.GetVariableNameFromId("Variable")}.SetEmpty()");
			}
		}

		public bool IsBasedOnAttribute()
		{
			return AttributeBasedOn() != null;
		}

		/// <summary>
		/// Returns the BasedOn key only for attribute-based references, so IsBasedOnAttribute is
		/// false for domains and for an unset BasedOn.
		/// </summary>
		public EntityKey AttributeBasedOn()
		{
			if (this.BasedOn == null || this.BasedOn.BasedOn != BasedOnType.Attribute) {
				return null;
			}
			
			return this.BasedOn.ObjKey;
		}

		public eDBType DataType => this.TypeInfo.Type;

		/// <summary>
		/// Resolves the type from the source: the attribute itself, the BasedOn reference, or the
		/// SDT field that FieldSpecifier names. The Attribute and Variable branches need their
		/// references set.
		/// </summary>
		public ITypedObject TypeInfo
		{
			get
			{

				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
					return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
					return this.BasedOn.GetTypedObject(this.FormDesignerPart.Model);
				else
					return StructureObject.GetFieldType(GetStructuredObject(SDT), FieldSpecifier);
			}
		}

		/// <summary>
		/// Gives the expression that reads the item's value: the attribute name, "&amp;" plus the
		/// variable name, or, for SDT sources, the grid collection's current item field. An SDT
		/// source outside a grid gives an empty string.
		/// </summary>
		public string ValueExpression
		{
			get
			{
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					Jalnora.Genexus.Common.Objects.Attribute attr = Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					return attr.Name;
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
					return ($@"&{this.VariableName}");

				BaseGridNode gridNode = this.GetParent<BaseGridNode>();
				if (gridNode != null)
					return ($@"&{gridNode.SdtOrBcVariableName}.CurrentItem.{this.Field}");
				return string.Empty;
			}
		}

		/// <summary>
		/// Like ValueExpression, but without the "&amp;" prefix, and empty for SDT sources.
		/// </summary>
		public string EffectiveVarAttName
		{
			get
			{
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					Jalnora.Genexus.Common.Objects.Attribute attr = Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					return attr.Name;
				}

				if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
					return $@"{this.VariableName}";
				else return string.Empty;
			}
		}
		#endregion

		#region IGridAttributeNode Members
		/// <summary>
		/// As a grid attribute the item is always read-only and takes part in no aggregation.
		/// </summary>
		public bool Readonly
		{
			get { return true; }
		}

		public string AggregationVariableName
		{
			get { return null; }
		}

		public string AggregationCollectionVariableName
		{
			get { return null; }
		}

		public string AggregationRelatedAttribute
		{
			get { return null; }
		}

		public IncludeAggregation_Enum IncludeAggregation
		{
			get { return IncludeAggregation_Enum.No; }
		}

		public Jalnora.Genexus.Common.Objects.Attribute GetEffectiveAggregateBy()
		{
			return null;
		}

		#endregion

		/// <summary>
		/// The explicit interface member forwards to the node's own IsValid.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return this.IsValid();
		}

		#region Help Management

		/// <summary>
		/// Returns the HelpPageId corresponding to Layout Variable.
		/// </summary>
		/// <returns>The HelpPageId</returns>
		public override int GetHelpPageId()
		{
			return 20899;
		}

		#endregion

	}
}
