/*
 * Fills one variable slot of a layout template with an attribute, a variable or a field of a
 * structured data type (SDT), chosen by the Source property. Every property is stored in the base
 * node's property bag, and IsVisibleProperty and GetDefaultValue decide, by property name, when
 * each property is shown and what it defaults to. At generation time the node rewrites the
 * matching slots in the layout XML and in the HTML form, records variable renames in the
 * transformation maps, declares the variables it needs and appends load-event assignment code.
 * Many members find the matching LayoutDefinitionVariableNode by comparing each layout definition
 * child's InternalName with LayoutSlotName. That definition's Optional flag, together with
 * Include, decides whether a slot is filled or removed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The VariableDef and ControlDef attributes register ids such as "Variable",
	/// "RowSelectionVariable" and "SDTControlName", each with a name template built from
	/// InternalName. The ids passed to GetVariableNameFromId and GetControlNameFromId further down
	/// use these same strings.
	/// </summary>
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.OnlyInternal, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.OnlyInternal, "SelectionSummary_{InternalName}", true)]
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(Icons),
		ImageProperties = "Source:Include",
		InternalNameVisible = true,
		CaptionProperties = "LayoutSlotName:InternalName")]
	[VariableDef("Variable", VariableVisibilityType_Enum.OnlyInternal, "{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Panel, ControlVisibilityType_Enum.OnlyInternal,
		"{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("SDTControlName", ControlType_Enum.Edit, ControlVisibilityType_Enum.OnlyInternal,
		"SDTLayoutVariable_{InternalName}", true)]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// The caption is a source-dependent name followed by the slot. For example, attribute
		/// CustomerId in slot "Name" gives "CustomerId (Name)", and the same node with no slot
		/// gives "CustomerId (Invisible)". When Include is false the name becomes "Not Included",
		/// but the slot suffix is still appended.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string name;
				if ( (this.Include == false))
				{
					name = "Not Included";
				}
				else
				{
					switch (this.Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							if ( (this.Attribute == null))
							{
								name = "Attribute";
							}
							else
							{
								name = (this.Attribute.GetName(this.FormDesignerPart.Model));
							}
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
							name = (this.InternalName);
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							// Falls back to the base caption when the SDT reference, its name or
							// FieldSpecifier is missing. Otherwise the caption reads
							// "SdtName.FieldSpecifier".
							if ((this.SDT == null) || (string.IsNullOrEmpty(this.SDT.GetName(this.FormDesignerPart.Model))) || (string.IsNullOrEmpty(this.FieldSpecifier)))
							{
								name = (base.InternalCaption);
							}
							else
							{
								name = string.Format("{0}.{1}", this.SDT.GetName(this.FormDesignerPart.Model), this.FieldSpecifier);
							}
							break;
						default:
							name = (this.InternalName);
							break;
					}
				}
				if ( (string.IsNullOrEmpty(this.LayoutSlotName)))
				{
					return (name + " (Invisible)");
				}
				return (string.Concat(name, " (", this.LayoutSlotName, ")"));
			}
		}

		/// <summary>
		/// The returned keys match the IconDef names declared on the class. SDT sources always get
		/// the same icon, whether or not they are included.
		/// </summary>
		public override string ImageName
		{
			get
			{
				DynamicLayoutVariableSourceEnum source = this.Source;
				switch (source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						// WillBeIncluded is evaluated before the slot-name test, so it searches
						// the layout definition even when LayoutSlotName is empty.
						if ( (this.WillBeIncluded() == false) || (string.IsNullOrEmpty(this.LayoutSlotName)))
						{
							return "NOT_INCLUDED_ATT";
						}
						else
						{
							return "Attribute";
						}
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					default:
						if ( (this.WillBeIncluded() == false) || (string.IsNullOrEmpty(this.LayoutSlotName)))
						{
							return "NOT_INCLUDED_VAR";
						}
						else
						{
							return "Variable";
						}
				}
			}
		}

		#region IDynamicLayoutContentNode Members

		/// <summary>
		/// Read-only link to the layout definition child whose InternalName equals this value. An
		/// empty value means the node fills no slot, and both ApplyTransformation methods then
		/// leave the document untouched.
		/// </summary>
		[NodePropertyDefinition(), ReadOnly(true), DefaultValue("")]
		public string LayoutSlotName
		{
			get { return this.GetPropertyValue<String>("LayoutSlotName"); }
			set { this.SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Defaults to true. IsVisibleProperty shows it only when the matching definition slot is
		/// Optional, or when no matching definition is found.
		/// </summary>
		[NodePropertyDefinition(), DefaultValue(true), BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		public bool Include
		{
			get { return this.GetPropertyValue<bool>("Include"); }
			set { this.SetPropertyValue("Include", value); }
		}
		#endregion

		/// <summary>
		/// Its default comes from GetDefaultValue, which builds it from the attribute or the
		/// BasedOn reference, depending on Source.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get { return this.GetPropertyValue<String>("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Its default is the parent LayoutContentNode's DefaultSource, supplied through
		/// GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return this.GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { this.SetPropertyValue("Source", value); }
		}

		#region IGridAttributeItem Members

		/// <summary>
		/// GetDefaultValue sets this to true only when the related attribute is in the primary key
		/// of the related transaction's root level. IsVisibleProperty shows it only inside a grid.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get
			{
				return GetPropertyValue<bool>("SelectedKey");
			}
			set
			{
				SetPropertyValue("SelectedKey", value);
			}
		}
		#endregion

		/// <summary>
		/// Read-only. GetDefaultValue fills it from GetParentSDTAndLevel, that is, the parent
		/// layout's SDT or the enclosing grid's SDT.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(SDT))]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		public KBObjectReference SDT
		{
			get { return this.GetPropertyValue<KBObjectReference>("SDT"); }
			set { this.SetPropertyValue("SDT", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		public string Field
		{
			get { return this.GetPropertyValue<String>("Field"); }
			set { this.SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// Its default is Field prefixed with the grid's SDT level. For example, level "Lines" with
		/// Field "Price" gives "Lines.Price", and with no level it is just "Price".
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[ReadOnly(true)]
		[Category("SDT Definition")]
		public string FieldSpecifier
		{
			get { return this.GetPropertyValue<String>("FieldSpecifier"); }
			set { this.SetPropertyValue("FieldSpecifier", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		public BasedOnReference BasedOn
		{
			get { return this.GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { this.SetPropertyValue("BasedOn", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Variable Definition")]
		public bool LoadFromAttribute
		{
			get { return this.GetPropertyValue<Boolean>("LoadFromAttribute"); }
			set { this.SetPropertyValue("LoadFromAttribute", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Variable Definition")]
		public bool LoadFromDataProvider
		{
			get { return this.GetPropertyValue<Boolean>("LoadFromDataProvider"); }
			set { this.SetPropertyValue("LoadFromDataProvider", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[Category("Attribute Definition")]
		public KBObjectReference Attribute
		{
			get { return this.GetPropertyValue<KBObjectReference>("Attribute"); }
			set { this.SetPropertyValue("Attribute", value); }
		}

		/// <summary>
		/// No extra grid control properties are contributed, so callers always receive an empty
		/// dictionary.
		/// </summary>
		public Dictionary<String, Object> GetPropertiesForGridControl()
		{
			return new Dictionary<string, object>();
		}

		#region IGridVariableNode Members

		/// <summary>
		/// True only inside a grid that asks for the new row selection and when the data type
		/// supports selection. Reading DataType resolves TypeInfo, so the source-specific object is
		/// looked up every time.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode parentGrid;

				parentGrid = this.GetParent<BaseGridNode>();
				if (parentGrid != null && parentGrid.ShouldGenerateNewRowSelection())
				{
					return !EDBTypeHelper.IsSelectionUnsupportedDataType(this.DataType);
				}
				return false;
			}
		}

		public string GridRowSelectionVariableName
		{
			get { return (string)this.GetVariableNameFromId("RowSelectionVariable"); }
		}

		public string SelectionSummaryVariableName
		{
			get { return (string)this.GetVariableNameFromId("SelectionSummaryVariable"); }
		}
		#endregion

		/// <summary>
		/// Shows each source-specific property only for its own source, shows Include only for
		/// optional slots and shows SelectedKey only inside a grid. All other properties are always
		/// visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode parentGrid;
			LayoutDefinitionVariableNode definitionNode;

			parentGrid = this.GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "VariableName":
				case "BasedOn":
				case "LoadFromAttribute":
				case "LoadFromDataProvider":
					return (this.Source == DynamicLayoutVariableSourceEnum.Variable);
				case "SDT":
				case "Field":
				case "FieldSpecifier":
					return (this.Source == DynamicLayoutVariableSourceEnum.SDT);
				case "Attribute":
					return (this.Source == DynamicLayoutVariableSourceEnum.Attribute);
				case "Include":
					// A mandatory slot is always filled, so Include is offered only when the
					// definition marks the slot Optional.
					definitionNode = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == this.LayoutSlotName);
					if (definitionNode == null)
						return true;
					return definitionNode.Optional;
				case "SelectedKey":
					return (parentGrid != null);
				default:
					return true;
			}
		}

		/// <summary>
		/// Returns true when a default value was produced. LoadFromAttribute and
		/// LoadFromDataProvider always yield a boxed bool, so they always report a default, which
		/// is false outside a grid. SelectedKey reports a default only when the key match succeeds.
		/// Description reports none for SDT sources.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			BaseGridNode parentGrid;
			string levelSDT;
			Jalnora.Genexus.Common.Objects.Attribute relatedAtt;
			Transaction relatedTrn;

			value = null;
			switch (propertyName)
			{
				case "SDT":
					// Only the SDT reference is used here; the level output is discarded.
					value = this.GetParentSDTAndLevel(this, out levelSDT);
					return ( value != null);
				case "LoadFromAttribute":
					parentGrid = ( this.GetParent<BaseGridNode>() );
					value = (parentGrid != null && parentGrid.BaseTrn != null);
					return ( value != null);
				case "FieldSpecifier":
					// levelSDT is reassigned by the out parameter; it decides whether Field is
					// prefixed with "level.".
					levelSDT = string.Empty;
					this.GetParentSDTAndLevel(this, out levelSDT);
					if (!string.IsNullOrEmpty(levelSDT))
					{
						value = string.Concat(levelSDT, ".", this.Field);
					}
					else
					{
						value = this.Field;
					}
					return ( value != null);
				case "LoadFromDataProvider":
					parentGrid = ( this.GetParent<BaseGridNode>() );
					value = (parentGrid != null && parentGrid.DataProvider != null);
					return ( value != null);
				case "SelectedKey":
					relatedAtt = this.GetRelatedAttribute();
					relatedTrn = this.GetRelatedTransaction();
					if ((relatedAtt != null) && (relatedTrn != null))
					{
						// Matches primary key attributes by name only, within the root level of
						// the transaction structure.
						TransactionAttribute keyAtt = relatedTrn.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name);
						if (keyAtt != null)
						{
							value = true;
						}
					}
					return ( value != null);
				case "Source":
					value = (this.Parent as LayoutContentNode).DefaultSource;
					return ( value != null);
				case "Description":
					// The branch follows this node's current Source, while the attribute or
					// BasedOn value is read from the property bag passed in.
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							value = this.GetDefaultDescriptionForAttribute(properties);
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
							value = GetDefaultDescriptionForVariable(properties);
							break;
					}
					return ( value != null);
				default:
					return value != null;
			}
		}

		/// <summary>
		/// Only a LayoutGridNode ancestor that has a BaseTrn provides a transaction. Any other
		/// placement gives null, which also affects the SelectedKey default and the attribute
		/// descriptions.
		/// </summary>
		public Transaction GetRelatedTransaction()
		{
			LayoutGridNode parentGridNode;

			parentGridNode = base.GetParent<LayoutGridNode>();
			if ((parentGridNode != null) && (parentGridNode.BaseTrn != null))
			{
				return parentGridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;
			}
			return null;
		}

		/// <summary>
		/// An attribute source resolves its Attribute reference, and a variable source resolves its
		/// BasedOn only when that is attribute-based. Domain-based variables and SDT sources give
		/// null.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
		{
			DynamicLayoutVariableSourceEnum source = this.Source;
			if (source == DynamicLayoutVariableSourceEnum.Attribute)
			{
				return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			}
			else if (source == DynamicLayoutVariableSourceEnum.Variable)
			{
				if ((this.BasedOn != null) && (this.BasedOn.BasedOn == BasedOnType.Attribute))
				{
					return KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
			}
			return null;
		}

		/// <summary>
		/// With an attribute reference, the description is resolved against the related
		/// transaction, which may be null. Without one, the singular form of InternalName is used.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference attref = properties.GetPropertyValue<KBObjectReference>("Attribute");
			Jalnora.Genexus.Common.Objects.Attribute att = null;
			if ((attref != null))
			{
				att = attref.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			}

			if ((attref != null))
			{
				return LanviRa.Utils.DynamicDescriptionResolver.GetAttributeDescription(this.GetRelatedTransaction(), att, true);
			}
			return Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<String>("InternalName"));
		}

		/// <summary>
		/// Attribute-based variables take the attribute description. Other variables derive a
		/// readable name from InternalName, and an empty InternalName gives an empty string.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object value = null;
			Jalnora.Genexus.Common.Objects.Attribute att = null;

			if ((properties.GetPropertyValue<BasedOnReference>("BasedOn") != null)
				&& (properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute))
			{
				att = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey);
				value = LanviRa.Utils.DynamicDescriptionResolver.GetAttributeDescription(this.GetRelatedTransaction(), att, true);
			}
			else if ((string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName"))) == false)
			{
				value = Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
				// Inserts a space wherever a lowercase letter is directly followed by an uppercase
				// one. "CustomerName" becomes "Customer Name", while "URLValue" stays unchanged
				// because no such pair occurs in it.
				value = System.Text.RegularExpressions.Regex.Replace(value as String, "([a-z])([A-Z])", "$1 $2");
			}
			else
			{
				value = string.Empty;
			}
			return value;
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			return this.ValidateDataSource(output);
		}

		/// <summary>
		/// Skips all checks for a non-included optional slot. Otherwise it reports at most one
		/// problem for the current source, adding a Warning-level message and returning false at
		/// the first failure.
		/// </summary>
		private bool ValidateDataSource(OutputMessages output)
		{
			OutputMessages validationMessages = output;
			bool mustValidate;
			string parentCaption;

			mustValidate = true;
			if (this.Include == false)
			{
				mustValidate = (((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == this.LayoutSlotName)).Optional == false);
			}
			if (mustValidate == false)
			{
				return true;
			}

			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					if (this.BasedOn == null)
					{
						parentCaption = (this.Parent as LayoutContentNode).InternalCaption;
						validationMessages.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, parentCaption), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
						return false;
					}
					// VariableName is the name resolved from the "Variable" id. For example,
					// "Total_2" passes and "Total-2" fails because of the hyphen.
					if (System.Text.RegularExpressions.Regex.IsMatch(this.VariableName, "^[A-Za-z0-9_]+$") == false)
					{
						parentCaption = (this.Parent as LayoutContentNode).InternalCaption;
						validationMessages.Add(new OutputError(String.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, parentCaption), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (this.Attribute == null)
					{
						parentCaption = (this.Parent as LayoutContentNode).InternalCaption;
						validationMessages.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, parentCaption), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					if (String.IsNullOrEmpty(this.FieldSpecifier))
					{
						parentCaption = (this.Parent as LayoutContentNode).InternalCaption;
						validationMessages.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, parentCaption), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
						return false;
					}
					break;
				default:
					break;
			}
			return true;
		}

		/// <summary>
		/// Fills every layout XML element matched by the slot definition's XPath, or removes them
		/// when the slot is optional and not included. An empty LayoutSlotName leaves the XML as it
		/// is.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionVariableNode layoutDefinitionNode;
			List<XmlNode> nodesToRemove;

			if (string.IsNullOrEmpty(this.LayoutSlotName))
			{
				return;
			}

			layoutDefinitionNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == this.LayoutSlotName);

			if ((layoutDefinitionNode.Optional == false) || (this.Include == true))
			{
				foreach (XmlNode slot in xml.SelectNodes(layoutDefinitionNode.VariableXpathSearchExpression))
				{
					// Matched elements must already carry an "attribute" attribute, because its
					// value is assigned directly. "labelCaption" is created first when absent.
					slot.Attributes["attribute"].Value = this.GetAttributeValue();
					if (slot.Attributes["labelCaption"] == null)
					{
						XmlAttribute captionAttr = xml.OwnerDocument.CreateAttribute("labelCaption");
						slot.Attributes.Append(captionAttr);
					}
					slot.Attributes["labelCaption"].Value = this.Description;
					if (this.Parent is BaseGridNode)
					{
						// Grid cells are rendered read-only.
						WebLayoutHelper.SetProperty(slot, "readonly", true.ToString());
					}
					if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						WebLayoutHelper.SetProperty(slot, "controlName", this.GetControlNameFromId("SDTControlName"));
						// Inside a grid the field path comes from GetFieldSpecifier, with
						// "Item(0)" inserted for collection levels. Elsewhere the stored
						// FieldSpecifier is used as is.
						if (this.Parent is BaseGridNode)
						{
							WebLayoutHelper.SetProperty(slot, "fieldSpecifier", this.GetFieldSpecifier());
						}
						else
						{
							WebLayoutHelper.SetProperty(slot, "fieldSpecifier", this.FieldSpecifier);
						}
					}
				}
			}
			else
			{
				// Matches are collected first and removed afterwards, so the document is not
				// modified while the selected node list is still being enumerated.
				nodesToRemove = new List<XmlNode>();
				foreach (XmlNode slot in xml.SelectNodes(layoutDefinitionNode.VariableXpathSearchExpression))
				{
					nodesToRemove.Add(slot);
				}
				foreach (XmlNode slot in nodesToRemove)
				{
					slot.ParentNode.RemoveChild(slot);
				}
			}
		}


		/// <summary>
		/// HTML form counterpart of ApplyTransformation. It uses the HTML XPath, writes "AttID"
		/// instead of "attribute" and sets no label caption. Its property names are capitalized and
		/// the read-only value is the literal "True".
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionVariableNode layoutDefinitionNode;
			List<XmlNode> nodesToRemove;

			if (string.IsNullOrEmpty(this.LayoutSlotName))
			{
				return;
			}

			layoutDefinitionNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == this.LayoutSlotName);

			if ((layoutDefinitionNode.Optional == false) || (this.Include == true))
			{
				foreach (XmlNode slot in htmlForm.SelectNodes(layoutDefinitionNode.VariableHTMLXpathSearchExpression))
				{
					slot.Attributes["AttID"].Value = this.GetAttributeValue();
					if (this.Parent is BaseGridNode)
					{
						WebLayoutHelper.SetProperty(slot, "ReadOnly", "True");
					}
					if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						WebLayoutHelper.SetProperty(slot, "ControlName", this.GetControlNameFromId("SDTControlName"));
						if (this.Parent is BaseGridNode)
						{
							WebLayoutHelper.SetProperty(slot, "FieldSpecifier", this.GetFieldSpecifier());
						}
						else
						{
							WebLayoutHelper.SetProperty(slot, "FieldSpecifier", this.FieldSpecifier);
						}
					}
				}
			}
			else
			{
				nodesToRemove = new List<XmlNode>();
				foreach (XmlNode slot in htmlForm.SelectNodes(layoutDefinitionNode.VariableHTMLXpathSearchExpression))
				{
					nodesToRemove.Add(slot);
				}
				foreach (XmlNode slot in nodesToRemove)
				{
					slot.ParentNode.RemoveChild(slot);
				}
			}
		}

		/// <summary>
		/// Expression placed in the slot. For example, an Attribute source gives "CustomerId", a
		/// Variable source gives "&amp;CustomerId", and an SDT source gives "&amp;" plus the SDT
		/// variable of the nearest SDT parent. Any other source throws NotImplementedException.
		/// </summary>
		private string GetAttributeValue()
		{
			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					return (string)(this.Attribute.GetName(this.FormDesignerPart.Model));
				case DynamicLayoutVariableSourceEnum.Variable:
					return (string)(String.Concat("&", this.GetVariableNameFromId("Variable")));
				case DynamicLayoutVariableSourceEnum.SDT:
					BaseDesignerNode parentNode = CommonHelpers.GetParentSDTNode(this);
					return (string)(String.Concat("&", this.GetVariableSDT(parentNode)));
				default:
					throw new NotImplementedException(Messages.LayoutVariableSourceNotSupported);
			}
		}

		/// <summary>
		/// Grid parents supply their grid SDT variable name. Any other node is treated as a
		/// LayoutContentNode.
		/// </summary>
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			if (baseDesignerNode is BaseGridNode)
				return (string)((baseDesignerNode as BaseGridNode).GridSDTVariableName());
			else
                return (string)((baseDesignerNode as LayoutContentNode).GetSDTVariableName());
		}

		/// <summary>
		/// Maps the template's placeholder variable, the definition's "Variable" name prefixed with
		/// "&amp;", to this node's expression. Dictionary.Add throws when a key is already present,
		/// so each placeholder must be mapped only once.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionVariableNode layoutDefinitionNode;

			if (!string.IsNullOrEmpty(this.LayoutSlotName))
			{
				layoutDefinitionNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == this.LayoutSlotName);
				if ((layoutDefinitionNode.Optional == false) || (this.Include == true))
				{
					if ((this.Source == DynamicLayoutVariableSourceEnum.Variable) || (this.Source == DynamicLayoutVariableSourceEnum.Attribute))
					{
						variableNameMap.Add("&" + layoutDefinitionNode.GetVariableNameFromId("Variable"), this.GetAttributeValue());
					}
					else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						var groupNode = CommonHelpers.GetParentSDTNode(this);
						var variable = "&" + GetVariableSDT(groupNode);
						// The grandparent is checked here. For example, placeholder "&Value" with
						// SDT variable "Orders" and FieldSpecifier "Total" maps to
						// "&Orders.CurrentItem.Total" inside a grid, and to "&Orders.Total"
						// otherwise.
						var parent = this.Parent.Parent as BaseGridNode;
						if (parent != null)
						{
							variableNameMap.Add(("&" + layoutDefinitionNode.GetVariableNameFromId("Variable")), (variable + ".CurrentItem." + FieldSpecifier));
						}
						else
						{
							variableNameMap.Add(("&" + layoutDefinitionNode.GetVariableNameFromId("Variable")), (variable + "." + FieldSpecifier));
						}
						// Only SDT sources also record a control name, tying the placeholder to
						// the SDTControlName control.
						varAsControlNameMap.Add(("&" + layoutDefinitionNode.GetVariableNameFromId("Variable")), this.GetControlNameFromId("SDTControlName"));
					}
				}
			}
		}

		#region IVariablesGenerator Members

		/// <summary>
		/// Lazy iterator, so every condition is evaluated only when the result is enumerated. It
		/// yields up to three variables: the main variable, only for Variable sources; a
		/// row-selection variable; and a selection-summary variable when the parent grid includes
		/// this item in its summary. Each is typed from the node's source.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			BaseGridNode baseGridParent;
			Jalnora.Genexus.Common.Variable variable;

			if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				variable = new Jalnora.Genexus.Common.Variable(varPart);
				this.DefineVariableBasedOnBasedOnReference(variable);
				yield return new FormVariable(variable, "Variable");
			}

			if (GenerateRowSelectionVariable)
			{
				variable = new Jalnora.Genexus.Common.Variable(varPart);
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						// Attribute sources type the extra variables from the referenced
						// attribute, looked up by its EntityKey.
						variable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
						break;
					case DynamicLayoutVariableSourceEnum.Variable:
						this.DefineVariableBasedOnBasedOnReference(variable);
						break;
					case DynamicLayoutVariableSourceEnum.SDT:
						this.DefineVariableBasedOnBasedOnSDTITem(variable);
						break;
				}
				yield return new FormVariable(variable, "RowSelectionVariable");
			}

			baseGridParent = this.GetParent<BaseGridNode>();
			if ((baseGridParent != null) && baseGridParent.ContainsGridItemInSummary(this))
			{
				Jalnora.Genexus.Common.Variable selectionSummaryVariable = new Jalnora.Genexus.Common.Variable(varPart);
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						selectionSummaryVariable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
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
		/// Every BasedOn kind other than Domain is resolved as an attribute; a Domain sets
		/// DomainBasedOn instead.
		/// </summary>
		public void DefineVariableBasedOnBasedOnReference(Jalnora.Genexus.Common.Variable var)
		{
			if (this.BasedOn.BasedOn != BasedOnType.Domain)
			{
				var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}
			else
			{
				var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
			}
		}

		/// <summary>
		/// Resolves the SDT item named by FieldSpecifier and copies its type onto the variable.
		/// </summary>
		public void DefineVariableBasedOnBasedOnSDTITem(Jalnora.Genexus.Common.Variable var)
		{
			Jalnora.Genexus.Common.Parts.SDT.SDTItem item = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(SDT), FieldSpecifier);
			EDBTypeHelper.DefineVariableBasedOnSDTITem(var, item);
		}
		#endregion


		/// <summary>
		/// Lets the slot definition choose an attribute from the data source candidates. The chosen
		/// attribute then names the node and fills the source-specific property. Grid flags are
		/// only ever switched on here, never cleared.
		/// </summary>
		internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute selectedAtt;
			bool fromKey;

			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out selectedAtt, out fromKey);
			if (selectedAtt != null)
			{
				this.CandidateInternalName = selectedAtt.Name;

				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.SDT:
						this.Field = selectedAtt.Name;
						break;
					case DynamicLayoutVariableSourceEnum.Variable:
						this.BasedOn = selectedAtt.BasedOn;
						break;
					case DynamicLayoutVariableSourceEnum.Attribute:
						this.Attribute = new KBObjectReference(selectedAtt.BasedOn.ObjKey);
						break;
				}

				// fromKey marks the chosen attribute as coming from the key, so the node joins the
				// selection key.
				if ( (fromKey))
				{
					this.SelectedKey = true;
				}
			}

			BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
			if (parentGrid != null)
			{
				if (parentGrid.BaseTrn != null)
				{
					this.LoadFromAttribute = true;
				}
				if (parentGrid.DataProvider != null)
				{
					this.LoadFromDataProvider = true;
				}
			}
		}

		public String GetColumnFiltersSectionControlName()
		{
			return (String)this.GetControlNameFromId("ColumnsFilterSection");
		}

		public String GetEffectiveVariableName()
		{
			return this.VariableName;
		}

		/// <summary>
		/// A slot is filled when Include is true or when its definition is not Optional, the same
		/// rule both transformations use.
		/// </summary>
		private bool WillBeIncluded()
		{
			return ((this.Include == true) || (((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == this.LayoutSlotName)).Optional == false));
		}

		#region IGridAttributeNode Members

		/// <summary>
		/// A parent layout based on an SDT gives that SDT and an empty level. Otherwise the
		/// grandparent grid supplies its GridSDT and LevelGridSDT. A node without a parent gets
		/// null and an empty level.
		/// </summary>
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			LayoutContentNode layout = null;
			BaseGridNode grid;
			if (node.Parent != null)
			{
				layout = node.Parent as LayoutContentNode;
				if (layout.BasedOnSDT != null)
				{
					levelSDT = String.Empty;
					return layout.BasedOnSDT;
				}
				else
				{
					grid = node.Parent.Parent as BaseGridNode;
					levelSDT = grid.LevelGridSDT;
					return grid.GridSDT;
				}
			}

			levelSDT = String.Empty;
			return null;
		}

		/// <summary>
		/// Gives null when the reference is null or resolves to something other than an SDT.
		/// </summary>
		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			KBObject kbobject;
			if (objref != null)
			{
				kbobject = objref.GetKBObject(this.FormDesignerPart.Model);
				if (kbobject is SDT)
					return kbobject as SDT;
			}
			return null;
		}

		/// <summary>
		/// Walks the SDT structure along FieldSpecifier and inserts "Item(0)." before every name
		/// read inside a collection level. For example, "Lines.Price" under a plain root, where
		/// Lines is a collection, becomes "Lines.Item(0).Price".
		/// </summary>
		private string GetFieldSpecifier()
		{
			SDT sdt;
			SDTStructurePart structuredata;
			string[] fldnames;
			ISDTStructureItem item;
			int levelcount;
			int i;

			sdt = this.GetSDTFromReference(this.SDT);
			structuredata = sdt.Parts.Get<SDTStructurePart>();
			fldnames = this.FieldSpecifier.Split(new char[] { '.' });
			StringBuilder fieldspecifier = new StringBuilder();
			levelcount = 0;
			item = structuredata.Root;

			for (i = 0; i < fldnames.Length; i++)
			{
				if (!(item is SDTLevel))
				{
					break;
				}

				SDTLevel level = item as SDTLevel;
				String name = fldnames[i];

				if (i > 0)
				{
					fieldspecifier.Append(".");
				}

				if (level.IsCollection)
				{
					fieldspecifier.Append("Item(0)." + name);
				}
				else
				{
					fieldspecifier.Append(name);
				}

				// Names are compared case-insensitively. A name missing from the current level
				// throws WebPanelDesignerException naming the field and the SDT.
				IEnumerable<IStructureItem> children = level.Items.Where(it => it.Name.ToLowerInvariant() == name.ToLowerInvariant());

				if (children.Count() <= 0)
				{
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.SDTItemIsNotDefined, name, sdt.Name));
				}

				item = children.ElementAt(0) as ISDTStructureItem;
				levelcount = i;
			}
			// Null when the path ends on a level rather than a field, or when a field was reached
			// before every name was consumed.
			if (item is SDTLevel)
			{
				return null;
			}
			else if (levelcount == fldnames.Length - 1)
			{
				return fieldspecifier.ToString();
			}
			return null;
		}
		#endregion

		public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}

		/// <summary>
		/// A new class reference is built on each read, always for the "Attribute_Grid" class.
		/// </summary>
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme
		{
			get { return new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.FormDesignerPart.Model, "Attribute_Grid"); }
		}

		#region IGridItem Members

		/// <summary>
		/// Grid columns from this node are always visible at every screen size.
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

		string IGridItem.InternalName
		{
			get
			{
				return (string)(this.InternalName);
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
		#endregion

		#region IGridAttributeNode Members

		/// <summary>
		/// True only for attribute-based variables with LoadFromAttribute set.
		/// AppendLoadEventInitializationCode applies the same test.
		/// </summary>
		public bool ShouldLoadFromAttribute()
		{
			return ((this.BasedOn != null) && (this.BasedOn.BasedOn == BasedOnType.Attribute) && (this.LoadFromAttribute == true));
		}

		public string VariableName
		{
			get { return (string)(this.GetVariableNameFromId("Variable")); }
		}

		#endregion

		#region IGridItem Members

		/// <summary>
		/// In a data provider grid with LoadFromDataProvider set, it emits one assignment and
		/// stops. For example, variable "Price" and provider item "Item" give "&amp;Price =
		/// &amp;Item.Price". SDT sources emit nothing. Attribute-based variables in other grids
		/// emit "&amp;Price = AttName" on a new line.
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode ,StringBuilder sb)
		{
			Jalnora.Architecture.Common.Objects.KBObjectReference verybasedon;

			if ( (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && this.LoadFromDataProvider == true) )
			{
				sb.AppendLine(String.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), gridNode.GetVariableNameFromId("DataProviderSdtItem")));
				return;
			}
			if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
			{
				return;
			}
			if ((this.BasedOn != null) && (this.BasedOn.BasedOn == BasedOnType.Attribute) && (this.LoadFromAttribute) && (grid_type != BaseGridNode.GridType_Enum.DataProviderGrid))
			{
				verybasedon = new Jalnora.Architecture.Common.Objects.KBObjectReference(this.BasedOn.ObjKey);
				sb.AppendFormat("\r\n&{0} = {1}", this.GetVariableNameFromId("Variable"), verybasedon.GetName(this.FormDesignerPart.Model));
			}
		}
		#endregion

		#region IGridVariableNode Members

		/// <summary>
		/// Derived from TypeInfo, so it depends on the current Source.
		/// </summary>
		public eDBType DataType
		{
			get
			{
				return this.TypeInfo.Type;
			}
		}
		#endregion

		#region IGridSDTVariableNode Members

		/// <summary>
		/// Typed object for the current source: the referenced attribute, the BasedOn target, or
		/// the SDT item named by FieldSpecifier. Any source other than Attribute or Variable falls
		/// to the SDT branch.
		/// </summary>
		public Jalnora.Genexus.Common.ITypedObject TypeInfo
		{
			get
			{
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return (Jalnora.Genexus.Common.ITypedObject)this.BasedOn.GetTypedObject(this.FormDesignerPart.Model);
				}
				else
				{
					return (Jalnora.Genexus.Common.ITypedObject)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
				}
			}
		}

		/// <summary>
		/// Inside a grid, the SDT branch gives, for example, "&amp;Orders.CurrentItem.Total", using
		/// the grid's "SDTVariable" name and only the item's own name. Outside a grid it gives an
		/// empty string.
		/// </summary>
		public string ValueExpression
		{
			get
			{
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
					case DynamicLayoutVariableSourceEnum.Variable:
						return "&" + this.VariableName;
					default:
						SDTItem item = (SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
						BaseGridNode gridNode = this.GetParent<BaseGridNode>();
						if (gridNode != null)
						{
							return "&" + gridNode.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + item.Name;
						}
						else
						{
							return string.Empty;
						}
				}
			}
		}

		/// <summary>
		/// Attribute sources give the attribute name and Variable sources the bare variable name
		/// without "&amp;". Any other source gives an empty string.
		/// </summary>
		public string EffectiveVarAttName
		{
			get
			{
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
					case DynamicLayoutVariableSourceEnum.Variable:
						return VariableName;
				}
				return string.Empty;
			}
		}
		#endregion

		#region IGridAttributeNode Members

		/// <summary>
		/// Grid columns from this node are always read-only, matching the readonly property set
		/// during transformation.
		/// </summary>
		public bool Readonly
		{
			get { return true; }
		}
		#endregion

		#region IGridVariableNode Members

		/// <summary>
		/// This node never contributes aggregation: there is no aggregation variable and the
		/// include mode is always None.
		/// </summary>
		public string AggregationVariableName
		{
			get { return null; }
		}

		public Jalnora.SELDAZO.Common.IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			return Jalnora.SELDAZO.Common.IncludeAggregation_Enum.None;
		}
		#endregion

		#region IGridItem Members

		public override int GetHelpPageId()
		{
			return 20899;
		}
		#endregion

		#region IValidateNode Members

		/// <summary>
		/// Explicit interface member that forwards to the base node's IsValid.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return base.IsValid();
		}
		#endregion
	}
}
