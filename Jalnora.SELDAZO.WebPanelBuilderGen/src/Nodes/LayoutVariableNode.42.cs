/*
 * Binds one slot of a layout definition to a data source: a KB attribute, a typed variable or a
 * field of an SDT. It then rewrites the layout's XML and HTML form so that slot points at that
 * source. Each property is stored in the node's property bag. IsVisibleProperty shows only the
 * properties that match Source, and GetDefaultValue fills in defaults taken from the parent
 * LayoutContentNode, the enclosing grid and its SDT or transaction. At generation time,
 * GetVariables yields the variables to declare and AddControlsToTransformationMap records
 * placeholder-to-value substitutions. ApplyTransformation and ApplyTransformationToHtmlForm then
 * edit the elements found by the slot's XPath expressions. The slot definition is always located
 * by matching LayoutSlotName against the InternalName of the layout definition's children.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using System.Xml;
using System.Text;
using System.ComponentModel;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.FormDesigner;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Common.Properties;
using Artech.Common.Helpers.Language;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Helpers.IO;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Dialogs;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The name templates are built from InternalName. For InternalName Price, the main variable is
	/// Price, the SDT control is SDTLayoutVariable_Price, the row selection variable is S_Price and
	/// the summary variable is SelectionSummary_Price. These ids are what GetVariableNameFromId and
	/// GetControlNameFromId resolve below. The two NOT_INCLUDED icons are the ones ImageName
	/// returns for slots that are left out.
	/// </summary>
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include")]
	[VariableDef("Variable", VariableVisibilityType_Enum.ReadWrite, "{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Panel, ControlVisibilityType_Enum.ReadWrite, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("SDTControlName", ControlType_Enum.SDTControl, ControlVisibilityType_Enum.ReadWrite, "SDTLayoutVariable_{InternalName}", true), VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ReadWrite, "S_{InternalName}", true), VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ReadWrite, "SelectionSummary_{InternalName}", true)]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IValidateNode, IGridAttributeNode, IGridSDTVariableNode
	{
		#region Nodes Properties
		/// <summary>
		/// Builds the tree caption from the source, then appends the slot in parentheses. An
		/// attribute CustomerName in slot Name gives "CustomerName (Name)". An excluded node in
		/// slot Name gives "Not Included (Name)". A node with no slot gets the suffix "
		/// (Invisible)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string result;

				if (!Include)
				{
					result = "Not Included";
				}
				else
				{
					DynamicLayoutVariableSourceEnum source = Source;
					if (source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						if (Attribute == (KBObjectReference)null)
						{
							result = "Attribute";
						}
						else
						{
							result = Attribute.GetName(base.FormDesignerPart.Model);
						}
					}
					else if (source == DynamicLayoutVariableSourceEnum.SDT)
					{
						// Falls back to the base caption when the SDT reference, its resolved name
						// or FieldSpecifier is missing. Otherwise it shows the SDT name joined to
						// the dotted field path, such as "Order.Lines.Qty".
						if (SDT == (KBObjectReference)null
							|| string.IsNullOrEmpty(SDT.GetName(base.FormDesignerPart.Model))
							|| string.IsNullOrEmpty(FieldSpecifier))
						{
							result = base.InternalCaption;
						}
						else
						{
							result = string.Format("{0}.{1}", SDT.GetName(base.FormDesignerPart.Model), FieldSpecifier);
						}
					}
					else
					{
						result = InternalName;
					}
				}

				if (string.IsNullOrEmpty(LayoutSlotName))
				{
					return result + " (Invisible)";
				}
				return result + " (" + this.LayoutSlotName + ")";
			}
		}

		/// <summary>
		/// Attribute and variable sources show the greyed icon unless the node sits in a slot and
		/// WillBeIncluded holds. The SDT source uses the same icon whatever its inclusion state.
		/// </summary>
		public override string ImageName
		{
			get
			{
				DynamicLayoutVariableSourceEnum source = Source;
				if (source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					if (WillBeIncluded() && !string.IsNullOrEmpty(LayoutSlotName))
					{
						return "Attribute";
					}
					return "NOT_INCLUDED_ATT";
				}
				else if (source == DynamicLayoutVariableSourceEnum.SDT)
				{
					return "SDTVariable";
				}
				else
				{
					if (WillBeIncluded() && !string.IsNullOrEmpty(LayoutSlotName))
					{
						return "Variable";
					}
					return "NOT_INCLUDED_VAR";
				}
			}
		}

		/// <summary>
		/// Resolved again when the parent changes; GetDefaultValue takes it from the parent
		/// LayoutContentNode's DefaultSource.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// Marks this item as part of the grid's selection key. IsVisibleProperty shows it only
		/// under a BaseGridNode, and GetDefaultValue proposes true when the related attribute is in
		/// the root primary key of the grid's base transaction.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get
			{
				return this.GetPropertyValue<bool>("SelectedKey");
			}
			set
			{
				base.SetPropertyValue("SelectedKey", value);
			}
		}
		/// <summary>
		/// Read-only and defaulted from the parent through GetParentSDTAndLevel. That gives the
		/// content node's own BasedOnSDT or, failing that, the grid's GridSDT.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("SDT Definition")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[ReadOnly(true)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		[NodePropertyDefinition]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Variable Definition")]
		[NodePropertyDefinition]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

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
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowMissingObject = false, AllowNone = false)]
		public KBObjectReference Attribute
		{
			get { return this.GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		[NodePropertyDefinition(NotNull = true)]
		public string Field
		{
			get { return GetPropertyValue<string>("Field"); }
			set { SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// Defaulted from Field. GetDefaultValue prefixes the parent grid's SDT level when there is
		/// one, so level "Lines" and Field "Qty" give "Lines.Qty". Without a level it is just
		/// Field.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[NodePropertyDefinition(NotNull = true)]
		[Category("SDT Definition")]
		[ReadOnly(true)]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}

		/// <summary>
		/// IsVisibleProperty shows this only when the matching slot definition is Optional, or when
		/// no definition matches. Excluding a mandatory slot has no effect on generation.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[NodePropertyDefinition()]
		[DefaultValue(true)]
		public bool Include
		{
			get { return GetPropertyValue<bool>("Include"); }
			set { SetPropertyValue("Include", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Links the node to a LayoutDefinitionVariableNode by that node's InternalName. An empty
		/// value means the node fills no slot, and both transformations and the name map skip it.
		/// </summary>
		[ReadOnly(true)]
		[DefaultValue("")]
		[NodePropertyDefinition]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<String>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}
		#endregion

		/// <summary>
		/// No extra grid control properties are contributed.
		/// </summary>
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// True only under a grid whose ShouldGenerateNewRowSelection is true, and only if the data
		/// type is not one EDBTypeHelper rejects for selection. Reading DataType resolves TypeInfo,
		/// so the source reference must be resolvable here.
		/// </summary>
		public bool GenerateRowSelectionVariable 
			{ 
				get
				{
					BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
					if (parentGrid != null && parentGrid.ShouldGenerateNewRowSelection())
					{	
						return !EDBTypeHelper.IsSelectionUnsupportedDataType(DataType);
					}
					return false;
				} 
			}
		/// <summary>
		/// Both names come from the VariableDef templates on the class, e.g. S_Price and
		/// SelectionSummary_Price for InternalName Price.
		/// </summary>
		public string GridRowSelectionVariableName { get { return (string)this.GetVariableNameFromId("RowSelectionVariable"); } }
		public string SelectionSummaryVariableName { get { return (string)this.GetVariableNameFromId("SelectionSummaryVariable"); } }

		#region IVariableNode implementation
		/// <summary>
		/// Each source-specific property is visible only for its own Source. Include depends on the
		/// slot definition's Optional flag, and SelectedKey appears only inside a grid.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "SDT":
				case "Field":
				case "FieldSpecifier":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "VariableName":
				case "BasedOn":
				case "LoadFromDataProvider":
				case "LoadFromAttribute":
					return Source == DynamicLayoutVariableSourceEnum.Variable;
				case "Include":
					{
						// Looks up the slot definition among the layout definition's children by
						// LayoutSlotName. When nothing matches, Include stays visible.
						LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault<BaseDesignerNode>(n => n.InternalName == LayoutSlotName);
						if (varDefinition != null)
						{
							return varDefinition.Optional;
						}
						return true;
					}
				case "SelectedKey":
					{
						BaseGridNode parentGrid = GetParent<BaseGridNode>();
						return parentGrid != null;
					}
				default:
					return true;
			}
		}
		#endregion

		#region INodeGetDefaultValue Members
		/// <summary>
		/// Returns whether a non-null default was produced in value. A Description asked for under
		/// the SDT source therefore yields no default and returns false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			BaseGridNode parentGrid;

			switch (propertyName)
			{
				case "Source":
					value = (this.Parent as LayoutContentNode).DefaultSource;
					break;
				case "Description":
					{
						DynamicLayoutVariableSourceEnum source = Source;
						if (source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							value = GetDefaultDescriptionForAttribute(properties);
						}
						else if (source == DynamicLayoutVariableSourceEnum.Variable)
						{
							value = GetDefaultDescriptionForVariable(properties);
						}
					}
					break;
				case "SDT":
					{
						string sdtLevel;
						// The level string is not needed here. A node with no parent gets a null
						// reference and returns false.
						value = GetParentSDTAndLevel(this, out sdtLevel);
						return value != null;
					}
				case "FieldSpecifier":
					{
						// Only the level prefix is used. Level "Lines" with Field "Qty" gives
						// "Lines.Qty", and an empty level gives "Qty".
						string prefixSdt = string.Empty;
						GetParentSDTAndLevel(this, out prefixSdt);

						if (!string.IsNullOrEmpty(prefixSdt))
						{
							value = prefixSdt + "." + Field;
						}
						else
						{
							value = Field;
						}
						return value != null;
					}
				case "LoadFromAttribute":
					parentGrid = this.GetParent<BaseGridNode>();
					// The result is a boxed bool, so a value is produced even when it is false. It
					// is true only when the enclosing grid has a base transaction, as with
					// LoadFromDataProvider below for a data provider.
					value = (parentGrid != null && parentGrid.BaseTrn != null) ? true : false;
					return value != null;
				case "LoadFromDataProvider":
					parentGrid = this.GetParent<BaseGridNode>();
					value = (parentGrid != null && parentGrid.DataProvider != null) ? true : false;
					return value != null;
				case "SelectedKey":
					{
						// Proposes true only when all three are present: the related attribute, a
						// LayoutGridNode ancestor and its base transaction. The attribute must
						// also be found by name among the primary key of the transaction's root
						// level. In every other case value stays null and false is returned.
						LayoutGridNode layoutGridNode = GetParent<LayoutGridNode>();
						Jalnora.Genexus.Common.Objects.Attribute relatedAtt = GetRelatedAttribute();
						if (relatedAtt != null && layoutGridNode != null && layoutGridNode.BaseTrn != null)
						{
							Genexus.Common.Parts.TransactionLevel trnLevel = (Genexus.Common.Parts.TransactionLevel)(layoutGridNode.BaseTrn.GetKBObject(base.FormDesignerPart.Model) as Genexus.Common.Objects.Transaction).Structure.Root;
							if (trnLevel.PrimaryKey.Find((trnAtt) => trnAtt.Name == relatedAtt.Name) != null)
							{
								value = true;
							}
						}
						return value != null;
					}
				default:
					break;
			}

			return value != null;
		}

		/// <summary>
		/// The related attribute is the Attribute reference for the attribute source, or the
		/// BasedOn object when a variable is based on an attribute. Any other case, including the
		/// SDT source, gives null.
		/// </summary>
		private Genexus.Common.Objects.Attribute GetRelatedAttribute()
		{
			if (Source == DynamicLayoutVariableSourceEnum.Attribute && Attribute != null)
			{
				return Attribute.GetKBObject(base.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			}
			else if (Source == DynamicLayoutVariableSourceEnum.Variable && BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
			{
				return KBObject.Get(base.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}
			return null;
		}

		/// <summary>
		/// Reads from the property bag passed in rather than from the node's own properties, so the
		/// default follows the values being edited. It prefers the attribute's contextual title and
		/// otherwise uses the singular of InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference attRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (attRef != null)
			{
				return (attRef.GetKBObject(base.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
			}
			return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		/// <summary>
		/// An attribute-based variable takes the attribute's contextual title. Otherwise it uses
		/// the singular of InternalName with words split, or an empty string when there is no
		/// InternalName.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object value;
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null
				&& properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				value = ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(base.FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
			}
			else if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				// The regex inserts a space wherever a lowercase letter is followed by an
				// uppercase one. If ToSingular returns "CustomerName", the result is "Customer
				// Name"; "ID" is left unchanged because no lowercase letter precedes an uppercase
				// one.
				value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
			}
			else
			{
				value = string.Empty;
			}
			return value;
		}
		#endregion

		#region IValidateNode implementation

		protected override bool InternalValidateData(OutputMessages output)
		{
			return ValidateDataSource(output);
		}

		/// <summary>
		/// A slot is checked when Include is true, or when it is excluded but its definition is not
		/// Optional. Only the first failing rule is reported, with the slot and parent caption, and
		/// the method then returns false.
		/// </summary>
		private bool ValidateDataSource(OutputMessages output)
		{
			bool isMandatory = true;
			if (!Include)
			{
				isMandatory = !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault<BaseDesignerNode>(n => n.InternalName == LayoutSlotName)).Optional;
			}

			if (isMandatory)
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (Attribute == null)
						{
							output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
							return false;
						}
						break;
					case DynamicLayoutVariableSourceEnum.Variable:
						if (BasedOn == null)
						{
							output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
							return false;
						}
						// The name must be one or more ASCII letters, digits or underscores.
						// "Unit_Price2" passes, while "Unit-Price" or an empty name fails.
						if (!Regex.IsMatch(VariableName, @"^[A-Za-z0-9_]+$"))
						{
							output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
							return false;
						}
						break;
					case DynamicLayoutVariableSourceEnum.SDT:
						if (String.IsNullOrEmpty(FieldSpecifier))
						{
							output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
							return false;
						}
						break;
				}
			}
			return true;
		}


		#endregion

		#region IDynamicLayoutContentNode implementation
		/// <summary>
		/// Does nothing for a node without a slot. An optional slot that is excluded has every
		/// element matched by its XPath removed. Otherwise each match is repointed at this node's
		/// source, given its description as label, and made read-only inside a grid. SDT sources
		/// also get the control name and field specifier.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(this.LayoutSlotName))
			{
				return;
			}

			LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault<BaseDesignerNode>(n => n.InternalName == this.LayoutSlotName);
			if (varDefinition.Optional && !Include)
			{
				// Matches are copied into a list first, so the document is not modified while the
				// SelectNodes result is still being enumerated.
				List<XmlNode> nodesToRemove = new List<XmlNode>();
				foreach (XmlNode node in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					nodesToRemove.Add(node);
				}
				foreach (XmlNode node in nodesToRemove)
				{
					node.ParentNode.RemoveChild(node);
				}
				return;
			}

			foreach (XmlNode node in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
			{
				// The value is "&Name" for a variable, the attribute's name for an attribute, or
				// "&SdtVariable" for an SDT. For an SDT, the field is selected separately through
				// fieldSpecifier.
				node.Attributes["attribute"].Value = this.GetAttributeValue();

				// The labelCaption attribute is created when missing, because the indexer returns
				// null for an absent attribute and setting Value on it would fail.
				if (node.Attributes["labelCaption"] == null)
				{
					XmlAttribute varLabelAttr = xml.OwnerDocument.CreateAttribute("labelCaption");
					node.Attributes.Append(varLabelAttr);
				}
				node.Attributes["labelCaption"].Value = Description;

				// A grandparent grid means this node's content node is a grid row, so the cell is
				// marked read-only.
				if (this.Parent.Parent is BaseGridNode)
				{
					WebLayoutHelper.SetProperty(node, "readonly", (true).ToString());
				}

				if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					WebLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("SDTControlName"));

					// Inside a grid, GetFieldSpecifier expands collection levels. A root
					// collection with FieldSpecifier "Qty" becomes "Item(0).Qty".
					if (this.Parent.Parent is BaseGridNode)
						WebLayoutHelper.SetProperty(node, "fieldSpecifier", GetFieldSpecifier());
					else
						WebLayoutHelper.SetProperty(node, "fieldSpecifier", FieldSpecifier);
				}
			}
		}

		/// <summary>
		/// Applies the same rules to the HTML form. It uses the slot's HTML XPath expression, sets
		/// AttID and capitalised property names, and sets no label caption.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(this.LayoutSlotName))
			{
				return;
			}

			LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault<BaseDesignerNode>(n => n.InternalName == this.LayoutSlotName);
			if (varDefinition.Optional && !Include)
			{
				List<XmlNode> nodesToRemove = new List<XmlNode>();
				foreach (XmlNode node in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
				{
					nodesToRemove.Add(node);
				}
				foreach (XmlNode node in nodesToRemove)
				{
					node.ParentNode.RemoveChild(node);
				}
				return;
			}

			foreach (XmlNode node in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
			{
				node.Attributes["AttID"].Value = GetAttributeValue();

				if (this.Parent.Parent is BaseGridNode)
				{
					WebLayoutHelper.SetProperty(node, "ReadOnly", "True");
				}

				if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					WebLayoutHelper.SetProperty(node, "ControlName", this.GetControlNameFromId("SDTControlName"));

					if (this.Parent.Parent is BaseGridNode)
						WebLayoutHelper.SetProperty(node, "FieldSpecifier", GetFieldSpecifier());
					else
						WebLayoutHelper.SetProperty(node, "FieldSpecifier", FieldSpecifier);
				}
			}
		}

		/// <summary>
		/// Gives the reference written into the layout for this source. A variable named Price
		/// gives "&amp;Price". Any source value not handled here throws NotImplementedException.
		/// </summary>
		private string GetAttributeValue()
		{
			DynamicLayoutVariableSourceEnum varSource = this.Source;
			switch (varSource)
			{
				case DynamicLayoutVariableSourceEnum.SDT:
					// For an SDT source, the whole SDT variable of the nearest SDT-bearing
					// ancestor is referenced.
					BaseDesignerNode baseDesignerNode = (BaseDesignerNode)CommonHelpers.GetParentSDTNode(this);
					return "&" + GetVariableSDT(baseDesignerNode);
				case DynamicLayoutVariableSourceEnum.Variable:
					return "&" + this.GetVariableNameFromId("Variable");
				case DynamicLayoutVariableSourceEnum.Attribute:
					return Attribute.GetName(base.FormDesignerPart.Model);
				default:
					throw new NotImplementedException(LanviRa.Resources.Messages.LayoutVariableSourceNotSupported);
			}
		}

		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			// A grid ancestor supplies its grid SDT variable; any other ancestor is treated as a
			// LayoutContentNode.
			return baseDesignerNode is BaseGridNode ? (baseDesignerNode as BaseGridNode).GridSDTVariableName() : (baseDesignerNode as LayoutContentNode).GetSDTVariableName();
		}

		/// <summary>
		/// Maps the slot definition's placeholder variable "&amp;X" to this node's actual value, so
		/// generated code can be rewritten. Excluded optional slots and nodes without a slot add
		/// nothing. Dictionary.Add throws on a duplicate key, so each placeholder can be mapped
		/// only once per map.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!String.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault<BaseDesignerNode>(n => n.InternalName == LayoutSlotName);
				if (!varDefinition.Optional || Include)
				{
					if (Source == DynamicLayoutVariableSourceEnum.Variable || Source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), GetAttributeValue());
						return;
					}
					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						BaseDesignerNode parentSDTContentNode = CommonHelpers.GetParentSDTNode(this);
						var sdtVariableName = "&" + GetVariableSDT(parentSDTContentNode);

						// Inside a grid, the placeholder becomes "&Sdt.CurrentItem.Lines.Qty".
						// Elsewhere it becomes "&Sdt.Lines.Qty", and the placeholder is also
						// mapped to the SDT control name.
						if (this.Parent.Parent is BaseGridNode)
							variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), sdtVariableName + ".CurrentItem." + FieldSpecifier);
						else
							variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), sdtVariableName + "." + FieldSpecifier);

						varAsControlNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), this.GetControlNameFromId("SDTControlName"));
					}
				}
			}
		}

		/// <summary>
		/// Lazily yields up to three variables, typed to match the source. The main variable is
		/// yielded only for the Variable source. The row selection variable follows when
		/// GenerateRowSelectionVariable holds, and the summary variable when the grid includes this
		/// item in its selection summary.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Variable var = new Variable(varPart);
				DefineVariableBasedOnBasedOnReference(var);
				yield return new FormVariable(var, "Variable");
			}

			if (GenerateRowSelectionVariable)
			{
				var rowSelectionVar = new Variable(varPart);
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					// An attribute source types the variable on the attribute found by the
					// reference's entity key.
					rowSelectionVar.AttributeBasedOn = KBObject.Get(base.FormDesignerPart.Model, this.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					DefineVariableBasedOnBasedOnReference(rowSelectionVar);
				}
				else if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					DefineVariableBasedOnBasedOnSDTITem(rowSelectionVar);
				}
				yield return new FormVariable(rowSelectionVar, "RowSelectionVariable");
			}

			BaseGridNode parent = GetParent<BaseGridNode>();
			if (parent != null && parent.ContainsGridItemInSummary(this))
			{
				var selectionSummaryVar = new Variable(varPart);
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					selectionSummaryVar.AttributeBasedOn = KBObject.Get(base.FormDesignerPart.Model, this.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					DefineVariableBasedOnBasedOnReference(selectionSummaryVar);
				}
				else if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					DefineVariableBasedOnBasedOnSDTITem(selectionSummaryVar);
				}
				yield return new FormVariable(selectionSummaryVar, "SelectionSummaryVariable");
			}
		}

		/// <summary>
		/// Any BasedOn kind other than Domain is treated as an attribute. The as-cast leaves the
		/// type unset when the key resolves to another kind of object.
		/// </summary>
		public void DefineVariableBasedOnBasedOnReference(Variable var)
		{
			if (BasedOn.BasedOn != BasedOnType.Domain)
			{
				var.AttributeBasedOn = KBObject.Get(base.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}
			else
			{
				var.DomainBasedOn = KBObject.Get(base.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
			}
		}

		/// <summary>
		/// The SDT item is located by walking FieldSpecifier inside the referenced SDT, and its
		/// type is then copied onto the variable.
		/// </summary>
		public void DefineVariableBasedOnBasedOnSDTITem(Variable var)
		{
			var sdtItem = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), FieldSpecifier);
			EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtItem);
		}

		/// <summary>
		/// Asks the slot definition to choose an attribute from the primary keys, the description
		/// and image attributes, and the candidates. A match copies its name into
		/// CandidateInternalName and Field, and sets BasedOn and the Attribute reference from it. A
		/// match on the internal name also marks SelectedKey.
		/// </summary>
		internal void InferPropertiesFromDatasource(
			List<Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute> pkAtts, 
			AbstractAttribute datt,
			AbstractAttribute iatt, 
			List<AbstractAttribute> candidateAttributes,
			LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute attFound = null;
			bool matchesInternalName = false;
			
			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out attFound, out matchesInternalName);

			if (attFound != null)
			{
				CandidateInternalName = attFound.Name;
				Field = attFound.Name;
				BasedOn = attFound.BasedOn;
				Attribute = new KBObjectReference(attFound.BasedOn.ObjKey);

				if (matchesInternalName)
				{
					SelectedKey = true;						
				}
			}

			// The load flags are only ever switched on here. A grid with a base transaction
			// enables LoadFromAttribute, and one with a data provider enables
			// LoadFromDataProvider.
			BaseGridNode parentGrid = GetParent<BaseGridNode>();
			if (parentGrid != null)
			{
				if (parentGrid.BaseTrn != default(KBObjectReference))
				{
					LoadFromAttribute = true;
				}
				if (parentGrid.DataProvider != default(KBObjectReference))
				{	
					LoadFromDataProvider = true;
				}
			}
		}
		#endregion

		public string GetColumnFiltersSectionControlName()
		{
			return ((string)this.GetControlNameFromId("ColumnsFilterSection"));
		}

		public string GetEffectiveVariableName()
		{
			return VariableName;
		}

		/// <summary>
		/// Included when Include is set, or when the slot definition is mandatory regardless of
		/// Include.
		/// </summary>
		private bool WillBeIncluded()
		{
			return Include || !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault<BaseDesignerNode>(n => n.InternalName == LayoutSlotName)).Optional;
		}

		#region Methods to get information about Attributes/Datatypes
		/// <summary>
		/// The parent content node's own BasedOnSDT wins, with an empty level. Otherwise the
		/// grandparent grid's GridSDT and LevelGridSDT are used. This assumes the parent is a
		/// LayoutContentNode and, without BasedOnSDT, that the grandparent is a grid.
		/// </summary>
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if (node.Parent == null)
			{
				levelSDT = String.Empty;
				return null;
			}
			LayoutContentNode parentNode = node.Parent as LayoutContentNode;
			if (parentNode.BasedOnSDT != null)
			{
				levelSDT = String.Empty;
				return parentNode.BasedOnSDT;
			}
			BaseGridNode parentGrid = node.Parent.Parent as BaseGridNode;
			levelSDT = parentGrid.LevelGridSDT;
			return parentGrid.GridSDT;
		}

		/// <summary>
		/// Returns null when the reference is null, does not resolve, or resolves to something
		/// other than an SDT.
		/// </summary>
		public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
		{
			if (objref == null)
				return null;

			KBObject sdt = objref.GetKBObject(base.FormDesignerPart.Model);
			if (sdt == null)
				return null;
			if (sdt is Jalnora.Genexus.Common.Objects.SDT)
				return (Jalnora.Genexus.Common.Objects.SDT)sdt;
			return null;
		}

		/// <summary>
		/// Walks the dotted FieldSpecifier from the SDT root, matching each segment by name without
		/// regard to case. Every collection level passed through adds "Item(0).". For example, a
		/// collection root holding collection level Lines with item Qty turns "Lines.Qty" into
		/// "Item(0).Lines.Item(0).Qty". A segment with no match throws WebPanelDesignerException.
		/// </summary>
		private string GetFieldSpecifier()
		{
			Jalnora.Genexus.Common.Objects.SDT structure = this.GetSDTFromReference(SDT);

			var parts = structure.Parts.Get<SDTStructurePart>();

			string[] groupPair = FieldSpecifier.Split( new char[] { '.' });
			StringBuilder stb = new StringBuilder();
			int lastLevelIndex = 0;
			ISDTStructureItem sdTLevel = (ISDTStructureItem)parts.Root;
			for (int i = 0; i < groupPair.Length; i++)
			{
				// Reaching a plain item while segments remain stops the walk, and lastLevelIndex
				// then records the last segment consumed.
				if (!(sdTLevel is Genexus.Common.Parts.SDT.SDTLevel))
				{
					break;
				}

				Genexus.Common.Parts.SDT.SDTLevel currentSdtLevel = sdTLevel as Genexus.Common.Parts.SDT.SDTLevel;
				string field = groupPair[i];

				if (i > 0)
				{
					stb.Append(".");
				}

				if (currentSdtLevel.IsCollection)
				{
					stb.Append("Item(0)." + field);
				}
				else
				{
					stb.Append(field);
				}

				IEnumerable<IStructureItem> matchingItems = currentSdtLevel.Items.Where(it => it.Name.ToLowerInvariant() == field.ToLowerInvariant());
				if (matchingItems.Count() <= 0)
				{
					throw new WebPanelDesignerException(String.Format(global::LanviRa.Resources.Messages.SDTItemIsNotDefined, field, structure.Name));
				}
				sdTLevel = (ISDTStructureItem)matchingItems.ElementAt(0);
				lastLevelIndex = i;
			}

			// Ending on a level means the specifier names a group rather than a field, so there is
			// no usable path.
			if (sdTLevel is Genexus.Common.Parts.SDT.SDTLevel)
			{
				return null;
			}
			// The path is returned only if every segment was consumed. "Qty.Extra", where Qty is a
			// plain item, stops early and gives null.
			if (lastLevelIndex == groupPair.Length - 1)
			{
				return stb.ToString();
			}
			return null;
		}
		#endregion

		#region IGridItem properties
		public bool IsSelectedKey()
		{ 
			return SelectedKey;
		}

		string IGridItem.InternalName { get { return this.InternalName; } }
		/// <summary>
		/// Grid cells for this item always use the Attribute_Grid class.
		/// </summary>
		public ClassType Theme { get { return new ClassType(base.FormDesignerPart.Model, "Attribute_Grid"); } }

		/// <summary>
		/// The item is always visible at every screen size and has no selected-row or key variable
		/// of its own.
		/// </summary>
		public bool Visible { get { return true; } }
		public bool ShowInExtraSmall { get { return true; } }
		public bool ShowInSmall { get { return true; } }
		public bool ShowInMedium { get { return true; } }
		public bool ShowInLarge { get { return true; } }
		public bool ShouldShowInSelectedGrid() { return false;} 
		public string SelectedVariableName { get { return null; } }
		public string GridKeyVariableName { get { return null; } }
		public bool ShouldLoadFromAttribute() 
		{
			// Loading from an attribute needs both an attribute-based BasedOn and the
			// LoadFromAttribute flag.
			return BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute&& this.LoadFromAttribute;
		}
		public string VariableName { get { return (string)this.GetVariableNameFromId("Variable"); } }

		/// <summary>
		/// In a data provider grid with LoadFromDataProvider on a variable source, it emits
		/// "&amp;Price = &amp;Item.Price". The {0} placeholder is reused, so the SDT item field
		/// must share the variable's name. In any other grid type it emits "&amp;Price = PriceAtt"
		/// on a new line, for a non-SDT source based on an attribute with LoadFromAttribute set.
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && LoadFromDataProvider && Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				sb.AppendLine(string.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), gridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}
			else if (Source != DynamicLayoutVariableSourceEnum.SDT
				&& BasedOn != null
				&& BasedOn.BasedOn == BasedOnType.Attribute
				&& LoadFromAttribute
				&& grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
			{
				KBObjectReference attRef = new KBObjectReference(BasedOn.ObjKey);
				sb.AppendFormat("\r\n&{0} = {1}", this.GetVariableNameFromId("Variable"), attRef.GetName(base.FormDesignerPart.Model));
			}
		}
		#endregion

		#region IGridAttributeNode Members

		/// <summary>
		/// The type comes from TypeInfo, so it follows the same per-source resolution.
		/// </summary>
		public eDBType DataType 
		{
			get
			{
				return TypeInfo.Type;
			} 
		}

		/// <summary>
		/// Resolves to the attribute, the BasedOn object, or the SDT item named by FieldSpecifier,
		/// depending on Source.
		/// </summary>
		public ITypedObject TypeInfo
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
					return Attribute.GetKBObject(base.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
					return BasedOn.GetTypedObject(base.FormDesignerPart.Model);
				else
					return (ITypedObject)CommonHelpers.GetSDTItem(this.GetSDTFromReference(SDT), FieldSpecifier);
			}
		}

		/// <summary>
		/// Gives the attribute's name, or "&amp;Var" for a variable. For an SDT source under a grid
		/// it gives "&amp;GridSdt.CurrentItem.ItemName", using only the item's own name rather than
		/// the full dotted path. An SDT source outside a grid gives an empty string.
		/// </summary>
		public string ValueExpression
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return (this.Attribute.GetKBObject(base.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return "&" + VariableName;
				}
				else
				{
					Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(SDT), FieldSpecifier);
					BaseGridNode gridNode = GetParent<BaseGridNode>();
					if (gridNode != null)
						return "&" + gridNode.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdtItem.Name;
					return string.Empty;
				}
			}
		}

		/// <summary>
		/// Empty for an SDT source, since there is no single variable or attribute name.
		/// </summary>
		public string EffectiveVarAttName
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
					return ((Jalnora.Genexus.Common.Objects.Attribute)this.Attribute.GetKBObject(base.FormDesignerPart.Model)).Name;
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
					return VariableName;
				else
					return string.Empty;
			}
		}

		/// <summary>
		/// Grid cells bound to this node are always read-only and never aggregated.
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
			return IncludeAggregation_Enum.NotSet;
		}
		#endregion

		/// <summary>
		/// The explicit interface member forwards to the base IsValid.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return IsValid();
		}

		public override int GetHelpPageId()
		{
			return 20899;
		}
	}
}
