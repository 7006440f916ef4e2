/*
 * Binds one slot of a dynamic layout to a value source, which is a variable, an attribute or a
 * field of an SDT. It exposes designer properties whose visibility and defaults depend on Source
 * and on the node's parents. During generation, ApplyTransformation and
 * ApplyTransformationToHtmlForm either rewrite or remove the XML elements that the slot
 * definition's XPath finds, and AddControlsToTransformationMap records the variable renames for
 * the same slot. GetVariables yields the form variables the node needs, adding row-selection and
 * selection-summary variables when an enclosing grid asks for them. Several members find the slot
 * definition among the layout definition children whose InternalName equals LayoutSlotName. That
 * definition's Optional flag, together with Include, decides whether the slot is filled or
 * dropped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;

using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Language;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Declares the variables and controls this node owns, each under an id that
	/// GetVariableNameFromId and GetControlNameFromId look up below; every name is a template
	/// containing {InternalName}.
	/// </summary>
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Public, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Public, "SelectionSummary_{InternalName}", true)]
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include")]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[ControlDef("SDTControlName", ControlType_Enum.RuntimeControl, ControlVisibilityType_Enum.Public, "SDTLayoutVariable_{InternalName}", true)]
	[VariableDef("Variable", VariableVisibilityType_Enum.Public, "{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.BusinessComponentInvisible, ControlVisibilityType_Enum.Public, "{InternalName}_ColumnsFilterSection", true)]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// Builds the tree caption from Include and Source, then appends the slot. For example, an
		/// included SDT source with SDT "Customer", FieldSpecifier "Address.City" and slot "Line1"
		/// gives "Customer.Address.City (Line1)". With no slot it gives "Customer.Address.City
		/// (Invisible)", and an excluded node in slot "Line1" gives "Not Included (Line1)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				String caption;

				if (!Include)
				{
					caption = "Not Included";
				}
				else
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							if (Attribute != null)
							{
								caption = Attribute.GetName(FormDesignerPart.Model);
							}
							else
							{
								caption = "Attribute";
							}
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							// The dotted form is used only when both the SDT name and
							// FieldSpecifier are non-empty; otherwise the base caption is kept.
							if (SDT != null && !String.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !String.IsNullOrEmpty(FieldSpecifier))
							{
								caption = String.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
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

				if (String.IsNullOrEmpty(LayoutSlotName))
				{
					return caption + " (Invisible)";
				}

				return caption + " (" + LayoutSlotName + ")";
			}
		}
		/// <summary>
		/// An SDT source always shows the SDT icon. Attribute and variable sources switch to the
		/// hidden-icon ids declared by IconDef when the node will not be included or has no slot.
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
						if (!WillBeIncluded() || String.IsNullOrEmpty(LayoutSlotName))
						{
							return "NOT_INCLUDED_ATT";
						}
						return "Attribute";
					case DynamicLayoutVariableSourceEnum.Variable:
					default:
						if (!WillBeIncluded() || String.IsNullOrEmpty(LayoutSlotName))
						{
							return "NOT_INCLUDED_VAR";
						}
						return "Variable";
				}
			}
		}
		/// <summary>
		/// Names the slot of the layout definition that this node fills. When it is empty, the
		/// caption says "(Invisible)" and all three transformation methods return without doing
		/// anything.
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
		/// Whether this flag is offered in the designer is answered by the Include case of
		/// IsVisibleProperty. Include only matters for optional slots, because mandatory slots are
		/// filled either way.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		public bool Include
		{
			get { return GetPropertyValue<bool>("Include"); }
			set { SetPropertyValue("Include", value); }
		}
		/// <summary>
		/// The default comes from GetDefaultValue, which derives it from the attribute or the
		/// variable. An SDT source gets no default.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}
		/// <summary>
		/// Defaults to the parent LayoutContentNode's DefaultSource. Most other properties are
		/// visible or meaningful only for one Source value.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}
		/// <summary>
		/// Defaults to true when the related attribute belongs to the primary key of the related
		/// transaction. It is only shown inside a grid.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}
		#region GeneXus
		/// <summary>
		/// Read-only. Its default is the grid's SDT when the node sits in a grid whose content node
		/// is SDT-based, and otherwise the content node's BasedOnSDT.
		/// </summary>
		[Category("SDT Definition")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[BaseDesignerNodeVisibleResolver("Source")]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull = true)]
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
		/// Defaults to Field prefixed by the grid's SDT level. For example, level "Orders" and
		/// Field "Total" give "Orders.Total", while an empty level gives just "Total".
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}
		/// <summary>
		/// Types the node's variable when Source is Variable. DefineVariableBasedOnBasedOnReference
		/// treats a Domain as a domain and any other BasedOn kind as an attribute.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition]
		[Category("Variable Definition")]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}
		/// <summary>
		/// Defaults to true when the enclosing grid has a BaseTrn. It is read by
		/// ShouldLoadFromAttribute and AppendLoadEventInitializationCode.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Variable Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}
		/// <summary>
		/// Defaults to true when the enclosing grid has a DataProvider. For data provider grids,
		/// this makes the load code copy the value from the provider's item.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Variable Definition")]
		[NodePropertyDefinition]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}
		[Category("Attribute Definition")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[BaseDesignerNodeVisibleResolver("Source")]
		public KBObjectReference Attribute
        {
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}
		#endregion

		/// <summary>
		/// Returns a new empty dictionary on every call, so this node adds no extra grid control
		/// properties.
		/// </summary>
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return new Dictionary<string, object>();
		}
		/// <summary>
		/// Is true only inside a BaseGridNode that asks for a new row selection, and only when the
		/// data type supports selection. Reading DataType resolves TypeInfo for the current Source.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode parent = GetParent<BaseGridNode>();
				if (parent != null && parent.ShouldGenerateNewRowSelection())
				{
					return !EDBTypeHelper.IsSelectionUnsupportedDataType(this.DataType);
				}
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
		public string SelectionSummaryVariableName
		{
			get
			{
				return GetVariableNameFromId("SelectionSummaryVariable");
			}
		}

		/// <summary>
		/// Properties not listed here stay visible. SelectedKey is shown only when the node has a
		/// BaseGridNode ancestor.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode gridNode = GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "SDT":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "VariableName":
					return Source == DynamicLayoutVariableSourceEnum.Variable;
				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "Field":
				case "FieldSpecifier":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "BasedOn":
				case "LoadFromAttribute":
				case "LoadFromDataProvider":
					return Source == DynamicLayoutVariableSourceEnum.Variable;
				case "SelectedKey":
					return gridNode != null;
				// Include is shown when no slot definition matches, or when the matching one is
				// optional, so a mandatory slot cannot be switched off here.
				case "Include":

					LayoutDefinitionVariableNode layoutDefinitionVariable =
						(LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
					return layoutDefinitionVariable == null ? true : layoutDefinitionVariable.Optional;
				default:
					return true;
			}
		}

		/// <summary>
		/// Returns true only when a non-null value was produced. Description for an SDT source, a
		/// SelectedKey that is not a key, and unknown names therefore report no default.
		/// LoadFromAttribute and LoadFromDataProvider always produce a boxed bool, so they always
		/// report a default, even when it is false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			string levelSDT;
			switch (propertyName)
			{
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
				case "Source":
					value = (Parent as LayoutContentNode).DefaultSource;
					break;
				case "SDT":
					value = GetParentSDTAndLevel(this, out levelSDT);
					break;
				case "FieldSpecifier":
					// Called here only for its level output; the returned reference is ignored.
					GetParentSDTAndLevel(this, out levelSDT);
					if (String.IsNullOrEmpty(levelSDT))
					{
						value = Field;
					}
					else
					{
						value = levelSDT + "." + Field;
					}
					break;
				case "LoadFromAttribute":
					BaseGridNode parent = GetParent<BaseGridNode>();
					value = (parent != null && parent.BaseTrn != null);
					break;
				case "LoadFromDataProvider":

					BaseGridNode gridNode = GetParent<BaseGridNode>();
					value = (gridNode != null && gridNode.DataProvider != null);
					break;
				case "SelectedKey":
					Jalnora.Genexus.Common.Objects.Attribute relatedAtt = GetRelatedAttribute();
					Transaction transaction = GetRelatedTransaction();
					if (relatedAtt != null && transaction != null)
					{
						// Compares by name against the primary key of the transaction's root level
						// only.
						if (((TransactionLevel)transaction.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
						{
							value = true;
						}
					}
					break;
				default:
					value = null;
					break;
			}
			return value != null;
		}

		/// <summary>
		/// Resolves the transaction only through the nearest LayoutGridNode ancestor's BaseTrn. It
		/// returns null without such a grid, without a BaseTrn, or when the object is not a
		/// Transaction.
		/// </summary>
		public Transaction GetRelatedTransaction()
		{
			LayoutGridNode gridNode = GetParent<LayoutGridNode>();
			if (gridNode != null && gridNode.BaseTrn != null)
			{
				return gridNode.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;
			}
			return null;
		}

		/// <summary>
		/// Attribute source gives the referenced attribute, and Variable source gives the attribute
		/// its BasedOn points to. SDT sources and other BasedOn kinds give null.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
		{
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					return Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn != null && BasedOn.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute)
					{
						return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
					}
					break;
			}
			return null;
		}
		/// <summary>
		/// Reads from the property bag being edited rather than from the node's stored values.
		/// Without an attribute it falls back to the singular form of InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			Jalnora.Architecture.Common.Objects.KBObjectReference attReference = properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("Attribute");
			if (attReference != null)
			{
				Jalnora.Genexus.Common.Objects.Attribute att = attReference.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				return DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), att, true);
			}
			return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		/// <summary>
		/// Attribute-based variables take the attribute's description. Otherwise the singular
		/// InternalName is split at each lowercase-uppercase boundary, so if ToSingular returns
		/// "CustomerName", the result is "Customer Name". An empty InternalName yields an empty
		/// string.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object value;
			BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");

			if (basedOn != null && basedOn.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute)
			{
				Jalnora.Genexus.Common.Objects.Attribute variableAtts =
					(Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey);
				value = DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), variableAtts, true);
			}
			else if (String.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
				value = String.Empty;
			else
				value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), @"([a-z])([A-Z])", "$1 $2");

			return value;
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			return ValidateDataSource(output);
		}

		/// <summary>
		/// An excluded node is validated only when its slot definition exists and is mandatory. An
		/// excluded node in an optional slot, or in an unmatched slot, passes. Checks stop at the
		/// first error, which is reported against this node's position.
		/// </summary>
		private bool ValidateDataSource(OutputMessages output)
		{
			bool shouldValidate = true;
			if (!Include)
			{
				LayoutDefinitionVariableNode layoutDefinitionVariable =
					(LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				shouldValidate = layoutDefinitionVariable != null && !layoutDefinitionVariable.Optional;
			}

			if (!shouldValidate)
			{
				return true;
			}

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.SDT:
					if (string.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, ((LayoutContentNode)Parent).InternalCaption),
							MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;

				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn == null)
					{
						output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, ((LayoutContentNode)Parent).InternalCaption),
							MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					// The whole name must consist of letters, digits and underscores, so
					// "Unit_Price2" passes and "Unit Price" fails.
					if (!Regex.IsMatch(VariableName, @"^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(String.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, ((LayoutContentNode)Parent).InternalCaption),
							MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute == null)
					{
						output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, ((LayoutContentNode)Parent).InternalCaption),
							MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
			}

			return true;
		}

		#region Web Code Generation

		/// <summary>
		/// For a mandatory or included slot, each element matched by the definition's XPath gets
		/// its attribute value, its label caption and, where it applies, read-only and SDT
		/// properties. For an excluded optional slot, the matched elements are removed from the
		/// layout.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (String.IsNullOrEmpty(LayoutSlotName))
			{
				return;
			}

			LayoutDefinitionVariableNode layoutNodeDef = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			if (!layoutNodeDef.Optional || Include)
			{
				foreach (XmlNode xmlNode in xml.SelectNodes(layoutNodeDef.VariableXpathSearchExpression))
				{
					xmlNode.Attributes["attribute"].Value = GetAttributeValue();
					if (xmlNode.Attributes["labelCaption"] == null)
					{
						// The attribute has to be created through the owning document before it
						// can be appended, and it is created only when missing so an existing
						// caption is overwritten rather than duplicated.
						XmlAttribute labelCaption = xml.OwnerDocument.CreateAttribute("labelCaption");
						xmlNode.Attributes.Append(labelCaption);
					}
					xmlNode.Attributes["labelCaption"].Value = Description;

					// The grandparent is tested because this node sits under a LayoutContentNode.
					// When that content node is directly inside a grid, the cell is forced
					// read-only.
					if (Parent.Parent is BaseGridNode)
					{
						WebLayoutHelper.SetProperty(xmlNode, "readonly", true.ToString());
					}

					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						WebLayoutHelper.SetProperty(xmlNode, "controlName", GetControlNameFromId("SDTControlName"));
						if (!(Parent.Parent is BaseGridNode))
						{
							WebLayoutHelper.SetProperty(xmlNode, "fieldSpecifier", FieldSpecifier);
						}
						else
						{
							// Inside a grid, the field specifier is rewritten through
							// GetFieldSpecifier, which routes collection levels through Item(0).
							WebLayoutHelper.SetProperty(xmlNode, "fieldSpecifier", GetFieldSpecifier());
						}
					}
				}
			}
			else
			{
				// Matches are copied into a list before removal so the tree is not changed while
				// the XPath result is being enumerated.
				List<XmlNode> children = new List<XmlNode>();
				foreach (XmlNode item in xml.SelectNodes(layoutNodeDef.VariableXpathSearchExpression))
				{
					children.Add(item);
				}

				foreach (XmlNode child in children)
				{
					child.ParentNode.RemoveChild(child);
				}
			}
		}

		#endregion

		#region HTML generation

		/// <summary>
		/// Mirrors ApplyTransformation for the HTML form, using the HTML XPath expression, the
		/// AttID attribute and capitalised property names. No label caption is written here.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (String.IsNullOrEmpty(LayoutSlotName))
			{
				return;
			}

			LayoutDefinitionVariableNode layoutNodeDef = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			if (!layoutNodeDef.Optional || Include)
			{
				foreach (XmlNode xmlNode in htmlForm.SelectNodes(layoutNodeDef.VariableHTMLXpathSearchExpression))
				{
					xmlNode.Attributes["AttID"].Value = GetAttributeValue();

					if (Parent.Parent is BaseGridNode)
					{
						WebLayoutHelper.SetProperty(xmlNode, "ReadOnly", "True");
					}

					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						WebLayoutHelper.SetProperty(xmlNode, "ControlName", this.GetControlNameFromId("SDTControlName"));
						if (!(Parent.Parent is BaseGridNode))
						{
							WebLayoutHelper.SetProperty(xmlNode, "FieldSpecifier", FieldSpecifier);
						}
						else
						{
							WebLayoutHelper.SetProperty(xmlNode, "FieldSpecifier", GetFieldSpecifier());
						}
					}
				}
			}
			else
			{
				List<XmlNode> children = new List<XmlNode>();
				foreach (XmlNode item in htmlForm.SelectNodes(layoutNodeDef.VariableHTMLXpathSearchExpression))
				{
					children.Add(item);
				}

				foreach (XmlNode child in children)
				{
					child.ParentNode.RemoveChild(child);
				}
			}
		}
		#endregion

		#region Aux

		/// <summary>
		/// Variable source gives "&amp;" plus its variable name, Attribute source gives the bare
		/// attribute name, and SDT source gives "&amp;" plus the SDT variable of the nearest SDT
		/// ancestor. Any other Source value throws.
		/// </summary>
		private string GetAttributeValue()
		{
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					return "&" + GetVariableNameFromId("Variable");
				case DynamicLayoutVariableSourceEnum.Attribute:
					return Attribute.GetName(FormDesignerPart.Model);
				case DynamicLayoutVariableSourceEnum.SDT:
					BaseDesignerNode parentSDTNode = CommonHelpers.GetParentSDTNode(this);
					return "&" + GetVariableSDT(parentSDTNode);
			}
			throw new NotImplementedException(Messages.LayoutVariableSourceNotSupported);
		}

		/// <summary>
		/// A grid supplies its grid SDT variable. Any other node is cast to LayoutContentNode for
		/// its SDT variable.
		/// </summary>
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			if (baseDesignerNode is BaseGridNode)
				return (baseDesignerNode as BaseGridNode).GridSDTVariableName();
			else
				return (baseDesignerNode as LayoutContentNode).GetSDTVariableName();
		}

		/// <summary>
		/// Maps the slot definition's own variable to what this node supplies. For example,
		/// definition variable "Value" with a Variable source named "Price" maps "&amp;Value" to
		/// "&amp;Price". An SDT field "Total" inside a grid whose SDT variable is "GridSdt" maps
		/// "&amp;Value" to "&amp;GridSdt.CurrentItem.Total". Dictionary.Add throws when a key is
		/// already present. controlNameMap is not written.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap,
				Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				var layoutDefinitionVariable =
					(LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

				if (!layoutDefinitionVariable.Optional || Include)
				{
					if (Source == DynamicLayoutVariableSourceEnum.Variable || Source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						variableNameMap.Add("&" + layoutDefinitionVariable.GetVariableNameFromId("Variable"), GetAttributeValue());
					}
					else if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						BaseDesignerNode sdtNode = CommonHelpers.GetParentSDTNode(this);
						string parentSdt = "&" + GetVariableSDT(sdtNode);

						if (this.Parent.Parent is BaseGridNode)
						{
							variableNameMap.Add("&" + layoutDefinitionVariable.GetVariableNameFromId("Variable"), parentSdt + ".CurrentItem." + FieldSpecifier);
						}
						else
						{
							variableNameMap.Add("&" + layoutDefinitionVariable.GetVariableNameFromId("Variable"), parentSdt + "." + FieldSpecifier);
						}
						// Only SDT sources also record the runtime control name that stands in for
						// the slot variable.
						varAsControlNameMap.Add("&" + layoutDefinitionVariable.GetVariableNameFromId("Variable"), this.GetControlNameFromId("SDTControlName"));
					}
				}
			}
		}

		#endregion

		#region VariableDefinition

		/// <summary>
		/// Lazy iterator, so nothing runs until it is enumerated. It yields at most three
		/// variables, each tagged with its declared id. The main variable is yielded only for a
		/// Variable source, while the selection variables are typed like the node's source.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Variable variable = new Variable(varPart);

				DefineVariableBasedOnBasedOnReference(variable);

				yield return new FormVariable(variable, "Variable");
			}

			if (this.GenerateRowSelectionVariable)
			{
				Variable varRows = new Variable(varPart);

				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					// Uses the reference's EntityKey, whereas
					// DefineVariableBasedOnBasedOnReference uses BasedOn.ObjKey.
					varRows.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					DefineVariableBasedOnBasedOnReference(varRows);
				}
				else if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					DefineVariableBasedOnBasedOnSDTITem(varRows);
				}

				yield return new FormVariable(varRows, "RowSelectionVariable");
			}

			BaseGridNode gridNode = GetParent<BaseGridNode>();
			if (gridNode != null && gridNode.ContainsGridItemInSummary(this))
			{
				Variable selSummary = new Variable(varPart);

				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					selSummary.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					DefineVariableBasedOnBasedOnReference(selSummary);
				}
				else if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					DefineVariableBasedOnBasedOnSDTITem(selSummary);
				}

				yield return new FormVariable(selSummary, "SelectionSummaryVariable");
			}
		}

		/// <summary>
		/// A Domain sets DomainBasedOn, and any other kind sets AttributeBasedOn. The as cast
		/// leaves null when the object is not of the expected type.
		/// </summary>
		public void DefineVariableBasedOnBasedOnReference(Variable var)
		{
			if (BasedOn.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Domain)
			{
				var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
			}
			else
			{
				var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}
		}

		/// <summary>
		/// Finds the SDT item that FieldSpecifier designates and lets the type helper copy its type
		/// onto the variable.
		/// </summary>
		public void DefineVariableBasedOnBasedOnSDTITem(Variable var)
		{
			SDTItem item = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);

			EDBTypeHelper.DefineVariableBasedOnSDTITem(var, item);
		}

		#endregion

		/// <summary>
		/// The slot definition picks an attribute and a key flag from the data-source candidates,
		/// and the node copies that attribute into the property that matches its Source.
		/// SelectedKey and both load flags are only ever set to true here and never cleared.
		/// </summary>
		internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute attribute;
			bool selectedKey;
			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out attribute, out selectedKey);

			if (attribute != null)
			{
				CandidateInternalName = attribute.Name;
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.SDT:
						Field = attribute.Name;
						break;
					case DynamicLayoutVariableSourceEnum.Variable:
						BasedOn = attribute.BasedOn;
						break;
					case DynamicLayoutVariableSourceEnum.Attribute:
						Attribute = new KBObjectReference(attribute.BasedOn.ObjKey);
						break;
				}
				if (selectedKey)
				{
					SelectedKey = true;
				}
			}
			
			BaseGridNode gridNode = this.GetParent<BaseGridNode>();
			if (gridNode != null)
			{
				if (gridNode.BaseTrn != (KBObjectReference)null)
				{
					LoadFromAttribute = true;
				}
				if (gridNode.DataProvider != (KBObjectReference)null)
				{
					LoadFromDataProvider = true;
				}
			}
		}

		#region GetIds

		public String GetColumnFiltersSectionControlName()
		{
			return GetControlNameFromId("ColumnsFilterSection");
		}
		#endregion

		public string GetEffectiveVariableName()
		{
			return this.VariableName;
		}

		/// <summary>
		/// The node is included unless Include is false and its slot definition is optional.
		/// </summary>
		private bool WillBeIncluded()
		{
			return Include || !((LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName)).Optional;
		}

		/// <summary>
		/// Assumes the node sits under a LayoutContentNode. An SDT-based content node directly
		/// inside a grid yields the grid's SDT and level. Any other case yields the content node's
		/// BasedOnSDT, which may be null, with an empty level. A node without a parent yields null.
		/// </summary>
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out String levelSDT)
		{
			if (node.Parent != null)
			{
				LayoutContentNode parent = node.Parent as LayoutContentNode;
				if (parent.BasedOnSDT != null)
				{
					BaseGridNode grid = node.Parent.Parent as BaseGridNode;

					if (grid != null)
					{
						levelSDT = grid.LevelGridSDT;
						return grid.GridSDT;
					}
				}

				levelSDT = String.Empty;
				return parent.BasedOnSDT;
			}

			levelSDT = String.Empty;
			return null;
		}

		/// <summary>
		/// Returns null for a null reference, an unresolved reference, or an object that is not an
		/// SDT.
		/// </summary>
		public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
		{
			if (objref != null)
			{
				KBObject sdt = (KBObject)objref.GetKBObject(FormDesignerPart.Model);
				if (sdt != null && sdt is Jalnora.Genexus.Common.Objects.SDT)
				{
					return (Jalnora.Genexus.Common.Objects.SDT)sdt;
				}
			}

			return null;
		}

		/// <summary>
		/// Walks the SDT structure along the dot-separated FieldSpecifier, matching names
		/// case-insensitively. For "Lines.Total", where the root is not a collection but Lines is,
		/// step 0 appends "Lines" and step 1 appends ".Item(0).Total", giving
		/// "Lines.Item(0).Total". A missing name throws WebPanelDesignerException.
		/// </summary>
		private string GetFieldSpecifier()
		{
			Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(this.SDT);
			SDTStructurePart structure = sdt.Parts.Get<SDTStructurePart>();

			string[] splitFieldSpecifier = FieldSpecifier.Split('.');
			int index = 0;
			StringBuilder builder = new StringBuilder();

			ISDTStructureItem defItem = structure.Root;
			for (int i = 0; i < splitFieldSpecifier.Length && defItem is SDTLevel; i++)
			{
				SDTLevel level = defItem as SDTLevel;
				string field = splitFieldSpecifier[i];
				if (i > 0)
					builder.Append(".");
				// When the level holding this field is a collection, the path goes through Item(0)
				// before the field name.
				if (level.IsCollection)
				{
					builder.Append("Item(0)." + field);
				}
				else
				{
					builder.Append(field);
				}

				var item = level.Items.Where(it => it.Name.ToLowerInvariant() == field.ToLowerInvariant());
				if (item.Count() > 0)
				{
					defItem = item.ElementAt(0) as ISDTStructureItem;
				}
				else
				{
					throw new WebPanelDesignerException(String.Format(Messages.SDTItemIsNotDefined, field, sdt.Name));
				}
				index = i;
			}

			// The result is null when the path ends on a level instead of a field.
			if (defItem is SDTLevel)
			{
				return null;
			}

			// The result is also null when the walk reached a plain item before using every
			// segment, since index then stops short of the last position.
			if (index != splitFieldSpecifier.Length - 1)
			{
				return null;
			}

			return builder.ToString();
		}

		#region IGridVariableNode

		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		public ClassType Theme
		{
			get { return new ClassType(FormDesignerPart.Model, "Attribute_Grid"); }
		}
		#endregion

		#region IGridItem
		/// <summary>
		/// These IGridItem members are constants: the column shows at every screen size and never
		/// appears in the selected grid.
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
		#endregion

		/// <summary>
		/// This node declares no selected or key variable for the grid, so both names are null.
		/// </summary>
		public string SelectedVariableName
		{
			get { return null; }
		}

		public string GridKeyVariableName
		{
			get { return null; }
		}

		/// <summary>
		/// Does not check Source, unlike the attribute branch of AppendLoadEventInitializationCode.
		/// </summary>
		public bool ShouldLoadFromAttribute()
		{
			return (BasedOn != null && BasedOn.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute && LoadFromAttribute);
		}

		public string VariableName
		{
			get { return GetVariableNameFromId("Variable"); }
		}

		/// <summary>
		/// For a data provider grid with LoadFromDataProvider set, the variable and the item field
		/// share a name. For example, variable "Price" and item variable "GridItem" give
		/// "&amp;Price = &amp;GridItem.Price", and the method returns without emitting the
		/// attribute load.
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && LoadFromDataProvider)
			{
				sb.AppendLine(String.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), gridNode.GetVariableNameFromId("DataProviderSdtItem")));
				return;
			}

			// An attribute load is emitted only for non-SDT sources based on an attribute with
			// LoadFromAttribute set. It is skipped when BasedOn is null.
			if (Source != DynamicLayoutVariableSourceEnum.SDT
				&& BasedOn != null
				&& BasedOn.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute
				&& LoadFromAttribute
				&& grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
			{
				KBObjectReference attReference = new KBObjectReference(BasedOn.ObjKey);
				// This line starts with CRLF instead of ending with one, unlike the AppendLine
				// used above.
				sb.AppendFormat("\r\n&{0} = {1}", GetVariableNameFromId("Variable"), attReference.GetName(FormDesignerPart.Model));
			}
		}

		public eDBType DataType
		{
			get { return TypeInfo.Type; }
		}

		/// <summary>
		/// Attribute source gives the attribute, and Variable source gives BasedOn's typed object.
		/// Any other source is resolved as the SDT item at FieldSpecifier.
		/// </summary>
		public ITypedObject TypeInfo
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return (ITypedObject)BasedOn.GetTypedObject(FormDesignerPart.Model);
				}
				return (ITypedObject)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
			}
		}

		/// <summary>
		/// Attribute source gives the bare attribute name, and Variable source gives "&amp;" plus
		/// the variable name. An SDT source uses only the item's own name, so FieldSpecifier
		/// "Total" under grid SDT variable "Orders" gives "&amp;Orders.CurrentItem.Total". Outside
		/// a grid it gives an empty string.
		/// </summary>
		public string ValueExpression
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
				}
				if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return "&" + VariableName;
				}

				SDTItem item = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
				BaseGridNode gridNode = GetParent<BaseGridNode>();
				if (gridNode == null)
				{
					return String.Empty;
				}
				return "&" + gridNode.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + item.Name;
			}
		}

		/// <summary>
		/// SDT sources have no variable or attribute name here and give an empty string.
		/// </summary>
		public string EffectiveVarAttName
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
				}
				if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return VariableName;
				}
				return String.Empty;
			}
		}

		/// <summary>
		/// Grid cells for this node are always read-only and carry no aggregation.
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

		public override int GetHelpPageId()
		{
			return 20899;
		}

		/// <summary>
		/// Explicit interface implementations that forward to the members inherited from the base
		/// node.
		/// </summary>
		string IGridItem.InternalName
		{
			get
			{
				return InternalName;
			}
		}

		bool IValidateNode.IsValid()
		{
			return IsValid();
		}
	}
}
