/*
 * Fills one variable slot of a layout definition with a value drawn from an attribute, a declared
 * variable or a field of an SDT. Its properties live in the node's property bag and drive the tree
 * caption and icon, which properties show, their defaults and validation. During generation it
 * rewrites the web layout XML and the HTML form for its slot, adds entries to the name maps that
 * rename the slot's placeholder variable, and yields the variables it needs. Inside a grid it also
 * supplies the column's type, value expression and load code. Most lookups find the slot
 * definition by matching its InternalName to LayoutSlotName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using System.Collections;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Utils;
using Jalnora.SELDAZO;
using Artech.Common.Helpers.Language;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common;
using Artech.Common.Properties;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each definition pairs an id with a name pattern over {InternalName}, for example
	/// S_{InternalName} for the row selection variable. The ids are the keys later passed to
	/// GetVariableNameFromId and GetControlNameFromId.
	/// </summary>
	[VariableDef("Variable", VariableVisibilityType_Enum.Cosmetic, "{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Cosmetic, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Cosmetic, "S_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Grid, ControlVisibilityType_Enum.Cosmetic, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("SDTControlName", ControlType_Enum.SDT, ControlVisibilityType_Enum.Cosmetic, "SDTLayoutVariable_{InternalName}", true)]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include", InternalNameVisible=true)]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		#region Node Display

		/// <summary>
		/// Builds the caption from the source, then appends the slot in parentheses. For example,
		/// an included attribute CustomerName in slot Name gives "CustomerName (Name)", and an
		/// empty LayoutSlotName gives "CustomerName (Invisible)".
		/// </summary>
		public override string InternalCaption
		{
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
							// An SDT caption needs both the SDT name and the FieldSpecifier. If
							// either is missing, it falls back to the base caption rather than
							// showing a partial "Sdt." path.
							if (SDT == null || String.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) || String.IsNullOrEmpty(FieldSpecifier))
							{
								caption = base.InternalCaption;
							}
							else
							{
								caption = String.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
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
		/// SDT sources always get the SDT icon. The other sources switch to the NOT_INCLUDED icons
		/// registered by the IconDef attributes when the slot is empty or WillBeIncluded is false.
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
					default:
						if (!WillBeIncluded() || String.IsNullOrEmpty(LayoutSlotName))
						{
							return "NOT_INCLUDED_VAR";
						}
						return "Variable";
				}
			}
		}

		#endregion

		#region Designer Properties

		/// <summary>
		/// Names the layout definition slot this node fills. Rendering, mapping and validation all
		/// use it as the key for finding the slot among the definition's children.
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { this.SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// When false and the slot is optional, generation removes the slot's elements and skips
		/// its name-map entries. For a required slot it has no effect there, and validation still
		/// checks the source.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		public bool Include
		{
			get { return GetPropertyValue<bool>("Include"); }
			set { this.SetPropertyValue("Include", value); }
		}

		/// <summary>
		/// Its default comes from GetDefaultValue, and ApplyTransformation writes it into the
		/// element's labelCaption.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Its default is the parent content node's DefaultSource. The value selects which group of
		/// definition properties is shown and which branch every generation method takes.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { this.SetPropertyValue("Source", value); }
		}

		[NodePropertyDefinition]
		[System.ComponentModel.Description("Include In Selection Key")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { this.SetPropertyValue("SelectedKey", value); }
		}

		#endregion

		#region SDT Definition Properties

		/// <summary>
		/// Its default is the SDT of the nearest content node or grid, found by
		/// GetParentSDTAndLevel.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(SDT))]
		[ReadOnly(true)]
		[Category("SDT Definition")]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { this.SetPropertyValue("SDT", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		public string Field
		{
			get { return GetPropertyValue<string>("Field"); }
			set { this.SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// Its default is Field prefixed by the parent grid's SDT level. This dotted path is what
		/// GetFieldSpecifier and CommonHelpers.GetSDTItem walk.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[Category("SDT Definition")]
		[ReadOnly(true)]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { this.SetPropertyValue("FieldSpecifier", value); }
		}

		#endregion

		#region Variable Definition Properties

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { this.SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// Its default is true whenever a grid ancestor has a base transaction.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Variable Definition")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { this.SetPropertyValue("LoadFromAttribute", value); }
		}

		/// <summary>
		/// Its default is true whenever a grid ancestor has a data provider.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Variable Definition")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { this.SetPropertyValue("LoadFromDataProvider", value); }
		}

		#endregion

		#region Attribute Definition Properties

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[Category("Attribute Definition")]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { this.SetPropertyValue("Attribute", value); }
		}

		#endregion

		#region GENERAL METHODS

		/// <summary>
		/// Returns a new, empty dictionary on every call, so this node adds no extra grid control
		/// properties.
		/// </summary>
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// Requires a grid ancestor that asks for the new row selection and a data type that
		/// supports selection. Because of short-circuiting, DataType is only evaluated when such a
		/// grid exists.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode gridNode = this.GetParent<BaseGridNode>() as BaseGridNode;
				return gridNode != null && gridNode.ShouldGenerateNewRowSelection() && !EDBTypeHelper.IsSelectionUnsupportedDataType(DataType);
			}
		}

		public string GridRowSelectionVariableName
		{
			get { return this.GetVariableNameFromId("RowSelectionVariable"); }
		}

		public string SelectionSummaryVariableName
		{
			get { return this.GetVariableNameFromId("SelectionSummaryVariable"); }
		}

		#endregion

		#region Conditional Property Display Methods

		/// <summary>
		/// Any property not named in the switch stays visible. Source-specific properties show only
		/// for their own source.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode gridNode = GetParent<BaseGridNode>();

			switch (propertyName)
			{
				case "SelectedKey":
					return gridNode != null;
				case "VariableName":
				case "LoadFromDataProvider":
				case "BasedOn":
				case "LoadFromAttribute":
					return Source == DynamicLayoutVariableSourceEnum.Variable;
				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "SDT":
				case "FieldSpecifier":
				case "Field":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "Include":
					// Include is offered only when the slot is missing from the layout definition
					// or marked optional, since required slots are rendered regardless of it.
					LayoutDefinitionVariableNode var = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
					return var == null || var.Optional;
			}

			return true;
		}
		
		#endregion

		#region Default Value Methods

		/// <summary>
		/// Returns true when this resolver supplied the value. For property names not handled here,
		/// value stays null and the method returns false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The boolean cases box a bool, which is never null, so they return true even when the
			// supplied default is false.
			value = null;
			BaseGridNode gridNode;
			string parentSDTlevel;

			switch (propertyName)
			{
				// An SDT source leaves value null here, so the method returns false for
				// Description.
				case "Description":
					if (Source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						value = GetDefaultDescriptionForAttribute(properties);
					}
					else if (Source == DynamicLayoutVariableSourceEnum.Variable)
					{
						value = GetDefaultDescriptionForVariable(properties);
					}
					break;
				case "Source":
					value = (Parent as LayoutContentNode).DefaultSource;
					break;
				case "LoadFromDataProvider":
					gridNode = GetParent<BaseGridNode>();
					value = (gridNode != null && gridNode.DataProvider != null);
					return value != null;
				case "SelectedKey":
					LayoutGridNode layoutGridNode = GetParent<LayoutGridNode>();
					Jalnora.Genexus.Common.Objects.Attribute relatedAtt = GetRelatedAttribute();
					// Defaults to true only when the related attribute is in the primary key of
					// the grid's base transaction root level. Otherwise value stays null and the
					// method returns false.
					if (relatedAtt != null && layoutGridNode != null && layoutGridNode.BaseTrn != null)
					{
						Transaction trn = layoutGridNode.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;
						if (((TransactionLevel)trn.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
						{
							value = true;
						}
					}
					return value != null;
				case "SDT":
					// GetParentSDTAndLevel returns null when the node has no parent, and then no
					// default is supplied.
					value = GetParentSDTAndLevel(this, out parentSDTlevel);
					return value != null;
				case "LoadFromAttribute":
					gridNode = GetParent<BaseGridNode>();
					value = (gridNode != null && gridNode.BaseTrn != null);
					return value != null;
				// For example, parent level "Lines" with Field "Price" gives "Lines.Price". Under
				// a content node based directly on an SDT the level is empty, so the result is
				// just "Price".
				case "FieldSpecifier":
					GetParentSDTAndLevel(this, out parentSDTlevel);
					if (string.IsNullOrEmpty(parentSDTlevel))
					{
						value = Field;
						return value != null;
					}
					else
					{
						value = parentSDTlevel + "." + Field;
						return value != null;
					}
			}
			return value != null;
		}

		/// <summary>
		/// Returns the attribute itself for an attribute source, or the attribute that a variable
		/// is based on. SDT sources and domain-based variables yield null.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
		{
			if (Source == DynamicLayoutVariableSourceEnum.Attribute)
			{
				return Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			}
			else if (Source == DynamicLayoutVariableSourceEnum.Variable && BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
			{
				return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}
			return null;
		}

		/// <summary>
		/// Reads the attribute from the incoming property bag rather than from this node. Without
		/// one, it falls back to the singular of InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference attributeRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (attributeRef != null)
			{
				return (attributeRef.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
			}
			else
			{
				return Pluralizer.ToSingular(properties.GetPropertyValue<string>(
					"InternalName"));
			}
		}

		/// <summary>
		/// For example, if ToSingular returns "OrderLine", the regex inserts a space at each
		/// lower-to-upper change, giving "Order Line". An empty InternalName yields an empty
		/// description.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object description;

			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null
				&& properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				description = ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model,
					properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
			}
			else if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				// Default case, based on InternalName
				description = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>(
						"InternalName")),
					"([a-z])([A-Z])", "$1 $2");
			}
			else
			{
				description = string.Empty;
			}
			return description;
		}

		#endregion

		#region Validation Methods

		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			return ValidateDataSource(output);
		}

		/// <summary>
		/// An excluded node is checked only when its slot exists in the definition and is required.
		/// An excluded node in a missing or optional slot is always valid. Checking stops at the
		/// first failure, which adds one error positioned at this node.
		/// </summary>
		private bool ValidateDataSource(OutputMessages output)
		{
			bool isRequired = true;

			if (!Include)
			{
				LayoutDefinitionVariableNode node = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
				isRequired = node != null && !node.Optional;
			}

			if (!isRequired)
			{
				return true;
			}

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute == null)
					{
						output.Add(new OutputError(String.Format(
							Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName,
								(Parent as LayoutContentNode).InternalCaption),
								MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn == null)
					{
						output.Add(new OutputError(String.Format(
							Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName,
								(Parent as LayoutContentNode).InternalCaption),
								MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					// VariableName is resolved from the "Variable" id and may hold only ASCII
					// letters, digits and underscores. For example, "Order Date" fails because of
					// the space.
					if (!Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(String.Format(
							Messages.VariableNamesCanOnlyContainCharactersAndNumbers,
								LayoutSlotName,
								(Parent as LayoutContentNode).InternalCaption),
								MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					// For SDT sources only FieldSpecifier is checked here; the SDT reference
					// itself is not.
					if (String.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new OutputError(String.Format(
							Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName,
								(Parent as LayoutContentNode).InternalCaption),
								MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
			}
			return true;
		}

		#endregion

		#region LayoutDefinition Rendering Methods

		/// <summary>
		/// Applies the needed transformation to the web layout
		/// </summary>
		/// <param name="xml">The xml node containing the web layout</param>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// A node with no slot has nothing to map to in the layout, so it leaves the XML
			// untouched.
			if (String.IsNullOrEmpty(LayoutSlotName))
			{
				return;
			}

			LayoutDefinitionVariableNode variableNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;

			if (variableNode.Optional && !Include)
			{
				// Matches are collected into a list first and removed afterwards, so the tree is
				// not changed while the selection is still being enumerated.
				List<XmlNode> nodeList = new List<XmlNode>();
				IEnumerator nodes = xml.SelectNodes(variableNode.VariableXpathSearchExpression).GetEnumerator();
				while (nodes.MoveNext())
				{
					XmlNode node = (XmlNode)nodes.Current;
					nodeList.Add(node);
				}
				foreach (XmlNode node in nodeList)
				{
					node.ParentNode.RemoveChild(node);
				}
				return;
			}

			IEnumerator xmlnodes = xml.SelectNodes(variableNode.VariableXpathSearchExpression).GetEnumerator();
			while (xmlnodes.MoveNext())
			{
				XmlNode node = (XmlNode)xmlnodes.Current;
				// The "attribute" XML attribute must already exist on each matched element.
				// labelCaption, in contrast, is created when it is missing.
				node.Attributes["attribute"].Value = GetAttributeValue();

				if (node.Attributes["labelCaption"] == null)
				{
					XmlAttribute xmlAttribute = xml.OwnerDocument.CreateAttribute("labelCaption");
					node.Attributes.Append(xmlAttribute);
				}
				node.Attributes["labelCaption"].Value = Description;

				// The grandparent is a grid when this node sits in a grid's content node, and such
				// cells are rendered read-only.
				if (Parent.Parent is BaseGridNode)
				{
					WebLayoutHelper.SetProperty(node, "readonly", true.ToString());
				}
				if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					WebLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("SDTControlName"));
					// Inside a grid, the field path gets "Item(0)." steps for collection levels
					// from GetFieldSpecifier. Outside a grid, FieldSpecifier is used as written.
					if (Parent.Parent is BaseGridNode)
					{
						WebLayoutHelper.SetProperty(node, "fieldSpecifier", GetFieldSpecifier());
					}
					else
					{
						WebLayoutHelper.SetProperty(node, "fieldSpecifier", FieldSpecifier);
					}
				}
			}
		}

		/// <summary>
		/// Does the same work as ApplyTransformation for the HTML form, using the HTML XPath and
		/// the AttID, ReadOnly, ControlName and FieldSpecifier properties. It sets no label
		/// caption.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			IEnumerator embeddedNodes;

			if (String.IsNullOrEmpty(LayoutSlotName))
			{
				return;
			}

			LayoutDefinitionVariableNode layoutDefinitionVariableNode =
				layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as 
				LayoutDefinitionVariableNode;

			if (layoutDefinitionVariableNode.Optional && Include == false)
			{
				List<XmlNode> nodeList = new List<XmlNode>();
				embeddedNodes = htmlForm.SelectNodes(
					layoutDefinitionVariableNode.VariableHTMLXpathSearchExpression).GetEnumerator();

				while (embeddedNodes.MoveNext())
				{
					XmlNode node = (XmlNode)embeddedNodes.Current;
					nodeList.Add(node);
				}
				foreach (XmlNode node in nodeList)
				{
					node.ParentNode.RemoveChild(node);
				}
			}
			else
			{
				embeddedNodes = htmlForm.SelectNodes(
					layoutDefinitionVariableNode.VariableHTMLXpathSearchExpression).GetEnumerator();

				while (embeddedNodes.MoveNext())
				{
					XmlNode node = (XmlNode)embeddedNodes.Current;
					node.Attributes["AttID"].Value = GetAttributeValue();
					if (Parent.Parent is BaseGridNode)
					{
						WebLayoutHelper.SetProperty(node, "ReadOnly", "True");
					}
					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						WebLayoutHelper.SetProperty(node, "ControlName", GetControlNameFromId("SDTControlName"));
						if (Parent.Parent is BaseGridNode)
						{
							WebLayoutHelper.SetProperty(node, "FieldSpecifier", GetFieldSpecifier());
						}
						else
						{
							WebLayoutHelper.SetProperty(node, "FieldSpecifier", FieldSpecifier);
						}
					}
				}
			}	
		}

		/// <summary>
		/// Examples: an attribute source gives the attribute name; a variable source gives "&amp;"
		/// plus the generated variable name; an SDT source gives "&amp;" plus the SDT variable of
		/// the nearest SDT-holding ancestor. Any other Source value throws NotImplementedException.
		/// </summary>
		private string GetAttributeValue()
		{
			string attributeValue;

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					attributeValue = Attribute.GetName(FormDesignerPart.Model);
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					attributeValue = "&" + this.GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					BaseDesignerNode parentSDTNode = CommonHelpers.GetParentSDTNode(this);
					attributeValue = "&" + GetVariableSDT(parentSDTNode);
					break;
				default:
					throw new NotImplementedException(Messages.LayoutVariableSourceNotSupported);
			}
			return attributeValue;
		}


		/// <summary>
		/// A grid supplies its grid SDT variable; any other node is cast to LayoutContentNode and
		/// asked for its SDT variable.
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
		/// Keys are the slot definition's own placeholder variable (its "Variable" id), and values
		/// are this node's real expression. Dictionary.Add throws on a duplicate key, so each slot
		/// may be added once per map.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!String.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode node = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
				bool isOptional = node.Optional;

				if (Include == false && isOptional)
				{
					return;
				}

				if (Source == DynamicLayoutVariableSourceEnum.Variable || Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					variableNameMap.Add("&" + node.GetVariableNameFromId("Variable"), GetAttributeValue());
				}
				else if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{

					BaseDesignerNode sdtVariableNode = CommonHelpers.GetParentSDTNode(this);
					String sdtVariableName = "&" + GetVariableSDT(sdtVariableNode);
					// For example, with SDT variable "Orders" and FieldSpecifier "Customer.Name",
					// a grid gives "&Orders.CurrentItem.Customer.Name", while elsewhere the result
					// is "&Orders.Customer.Name".
					if (this.Parent.Parent is BaseGridNode)
					{
						variableNameMap.Add("&" + node.GetVariableNameFromId("Variable"), sdtVariableName + ".CurrentItem." + FieldSpecifier);
					}
					else
					{
						variableNameMap.Add("&" + node.GetVariableNameFromId("Variable"), sdtVariableName + "." + FieldSpecifier);
					}
					// SDT slots also map the placeholder variable to this node's SDT control name,
					// so the caller can rename it as a control.
					varAsControlNameMap.Add("&" + node.GetVariableNameFromId("Variable"), GetControlNameFromId("SDTControlName"));
				}
			}
		}

		#endregion // END Web Layout Rendering

		#region Variable Declaration Methods

		/// <summary>
		/// Yields lazily, and each result is tagged with an id declared on the class. The form
		/// variable comes only from a variable source. The row selection variable comes when
		/// GenerateRowSelectionVariable holds. The summary variable comes when the grid lists this
		/// item in its summary.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Jalnora.Genexus.Common.Variable formVariable;
			Jalnora.Genexus.Common.Variable selectionVariable;
			Jalnora.Genexus.Common.Variable summaryVariable;

			if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				formVariable = new Jalnora.Genexus.Common.Variable(varPart);
				DefineVariableBasedOnBasedOnReference(formVariable);
				yield return new FormVariable(formVariable, "Variable");
			}

			if (GenerateRowSelectionVariable)
			{
				selectionVariable = new Jalnora.Genexus.Common.Variable(varPart);
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					// The selection variable takes the same type as the source: the attribute's
					// type, the BasedOn reference, or the SDT item at FieldSpecifier.
					selectionVariable.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					DefineVariableBasedOnBasedOnReference(selectionVariable);
				}
				else if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					DefineVariableBasedOnBasedOnSDTITem(selectionVariable);
				}
				yield return new FormVariable(selectionVariable, "RowSelectionVariable");
			}

			BaseGridNode gridNode = this.GetParent<BaseGridNode>();
			if (gridNode == null || !gridNode.ContainsGridItemInSummary(this))
			{
				yield break;
			}

			summaryVariable = new Jalnora.Genexus.Common.Variable(varPart);
			if (Source == DynamicLayoutVariableSourceEnum.Attribute)
			{
				summaryVariable.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}
			else if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				DefineVariableBasedOnBasedOnReference(summaryVariable);
			}
			else if (Source == DynamicLayoutVariableSourceEnum.SDT)
			{
				DefineVariableBasedOnBasedOnSDTITem(summaryVariable);
			}
			yield return new FormVariable(summaryVariable, "SelectionSummaryVariable");
		}

		/// <summary>
		/// A domain reference sets DomainBasedOn and returns. Every other kind falls through to
		/// AttributeBasedOn, where the cast yields null if the key is not an attribute.
		/// </summary>
		public void DefineVariableBasedOnBasedOnReference(Jalnora.Genexus.Common.Variable var)
		{
			if (BasedOn != null && BasedOn.BasedOn == BasedOnType.Domain)
			{
				var.DomainBasedOn = (
					KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain);
				return;
			}

			var.AttributeBasedOn = 
				KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
		}

		/// <summary>
		/// Resolves the SDT item at FieldSpecifier and lets EDBTypeHelper copy its type onto the
		/// variable.
		/// </summary>
		public void DefineVariableBasedOnBasedOnSDTITem(Jalnora.Genexus.Common.Variable var)
		{
			SDT sdt = this.GetSDTFromReference(SDT);
			SDTItem sdtItem = (SDTItem)(CommonHelpers.GetSDTItem(sdt, FieldSpecifier));
			EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtItem);
		}

		#endregion

		/// <summary>
		/// The slot definition chooses an attribute from the key, candidate and other supplied
		/// attributes. A chosen attribute sets the candidate name, Field, BasedOn and Attribute
		/// together, and SelectedKey is set only when the definition asks for it.
		/// </summary>
		internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, 
		                                            List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute att; bool needsSelectedKey;
			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out att, out needsSelectedKey);

			if (att != null)
			{
				this.CandidateInternalName = att.Name;
				this.Field = att.Name;
				this.BasedOn = att.BasedOn;
				this.Attribute = new KBObjectReference(att.BasedOn.ObjKey);

				if (needsSelectedKey)
				{
					SelectedKey = true;
				}
				
			}

			// The load flags are only switched on here, never cleared. A grid ancestor with a base
			// transaction or a data provider turns on the matching flag.
			BaseGridNode parentNode = GetParent<BaseGridNode>() as BaseGridNode;
			if (parentNode != null)
			{
				if (parentNode.BaseTrn != null)
				{
					LoadFromAttribute = true;
				}
				
				if (parentNode.DataProvider != null)
				{
					LoadFromDataProvider = true;
				}
			}
		}

		#region LayoutDefinition Rendering Methods

		public string GetColumnFiltersSectionControlName()
		{
			return GetControlNameFromId("ColumnsFilterSection");
		}

		public string GetEffectiveVariableName()
		{
			return VariableName;
		}

		/// <summary>
		/// True when Include is set, or when the slot exists and is required, since required slots
		/// are always rendered.
		/// </summary>
		private bool WillBeIncluded()
		{
			LayoutDefinitionVariableNode node = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
			return Include || (node != null && !node.Optional);
		}

		/// <summary>
		/// A parent content node based on an SDT gives that SDT with an empty level. Otherwise the
		/// grandparent must be a grid, which supplies GridSDT and LevelGridSDT. A node without a
		/// parent yields null and an empty level.
		/// </summary>
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if (node.Parent == null)
			{
				levelSDT = string.Empty;
				return null;
			}

			LayoutContentNode contentNode = node.Parent as LayoutContentNode;
			if (contentNode.BasedOnSDT != null)
			{
				levelSDT = string.Empty;
				return contentNode.BasedOnSDT;
			}

			BaseGridNode gridNode = node.Parent.Parent as BaseGridNode;
			levelSDT = gridNode.LevelGridSDT;
			return gridNode.GridSDT;
		}

		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			if (objref != null)
			{
				KBObject obj = objref.GetKBObject(FormDesignerPart.Model);
				if (obj != null && obj is SDT)
				{
					return (SDT)obj;
				}
			}
			return null;
		}

		/// <summary>
		/// Walks the FieldSpecifier parts down the SDT structure, matching names
		/// case-insensitively, and prefixes "Item(0)." at each collection level. An unknown part
		/// throws WebPanelDesignerException.
		/// </summary>
		private string GetFieldSpecifier()
		{
			SDT sdt = GetSDTFromReference(SDT);
			SDTStructurePart structurePart = sdt.Parts.Get<SDTStructurePart>();
			string[] fields = FieldSpecifier.Split(new char[] { '.' });
			StringBuilder sb = new StringBuilder();
			int lastIndex = 0;
			ISDTStructureItem item = structurePart.Root;

			// Example: a root that is not a collection and a collection level "Lines" containing
			// "Price". For "Lines.Price", step 0 appends "Lines", and step 1, at the collection,
			// appends ".Item(0).Price", giving "Lines.Item(0).Price".
			for (int i = 0; i < fields.Length && item is SDTLevel; i++)
			{
				SDTLevel level = item as SDTLevel;
				string field = fields[i];

				if (i > 0)
				{
					sb.Append(".");
				}
				if (level.IsCollection)
				{
					sb.Append("Item(0)." + field);
				}
				else
				{
					sb.Append(field);
				}

				IEnumerable<IStructureItem> items = ((StructureItem<SDTLevelEntity>)level).Items.Where(it => it.Name.ToLowerInvariant() == field.ToLowerInvariant());
				if (items.Count() <= 0)
				{
					throw new WebPanelDesignerException(String.Format(Messages.SDTItemIsNotDefined, field, sdt.Name));
				}
				item = (ISDTStructureItem)items.ElementAt(0);
				lastIndex = i;
			}

			// Returns null when the path ends on a level, or when a plain item was reached before
			// the last part. For example, "Price.Extra" stops after "Price" with lastIndex 0.
			if (item is SDTLevel || lastIndex != fields.Length - 1)
			{
				return null;
			}
			return sb.ToString();
		}

		/// <summary>
		/// Derived from TypeInfo, so it resolves the attribute, BasedOn reference or SDT item on
		/// every call.
		/// </summary>
		public Jalnora.Genexus.Common.eDBType DataType
		{
			get 
			{ 
				return TypeInfo.Type; 
			}
		}

		/// <summary>
		/// The attribute and variable branches use their own references. Any other source is
		/// treated as an SDT field and resolved through FieldSpecifier.
		/// </summary>
		public ITypedObject TypeInfo
		{
			get 
			{ 
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return Attribute.GetKBObject(FormDesignerPart.Model) as ITypedObject;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return (ITypedObject)BasedOn.GetTypedObject(FormDesignerPart.Model);
				}
				return (ITypedObject)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
			}
		}

		/// <summary>
		/// An SDT source yields a value only inside a grid, otherwise it stays empty. It uses just
		/// the resolved item's name, as in "&amp;GridSdt.CurrentItem.Price", not the full
		/// FieldSpecifier path.
		/// </summary>
		public string ValueExpression 
		{
			get 
			{ 
				string ret = string.Empty;
				
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					ret = Attribute.GetKBObject(FormDesignerPart.Model).Name;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					ret = "&" + this.VariableName;
				}
				else
				{
					SDTItem sdtItem = (SDTItem)(CommonHelpers
						.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier));

					// Get Parent Grid
					BaseGridNode gridNode = GetParent<BaseGridNode>() as BaseGridNode;
					
					if (gridNode != null)
					{
						ret = "&" + gridNode.GetVariableNameFromId("SDTVariable")
							+ ".CurrentItem." + sdtItem.Name;
					}
				}

				return ret;
			}

		}

		/// <summary>
		/// SDT sources have no variable or attribute name and return an empty string.
		/// </summary>
		public string EffectiveVarAttName
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return Attribute.GetKBObject(FormDesignerPart.Model).Name;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return VariableName;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// The grid item members from here on return fixed values: read-only, no aggregation,
		/// visible at every screen size, and not shown in the selected grid.
		/// </summary>
		public bool Readonly
		{
			get { return true; }
		}

		public string AggregationVariableName
		{
			get { return null; }
		}

		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			return IncludeAggregation_Enum.None;
		}

		public override int GetHelpPageId()
		{
			return 20899;
		}

		#region ThemeClassDefinition implementation

		public ClassType Theme
		{
			// Every read builds a new ClassType for the "Attribute_Grid" class of the current
			// model.
			get { return new ClassType(FormDesignerPart.Model, "Attribute_Grid"); }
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

		public string SelectedVariableName
		{
			get { return null; }
		}

		public string GridKeyVariableName
		{
			get { return null; }
		}

		/// <summary>
		/// True only for a variable based on an attribute with LoadFromAttribute set. Domain-based
		/// variables and the other sources return false.
		/// </summary>
		public bool ShouldLoadFromAttribute()
		{
			return BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute;
		}

		public string VariableName
		{
			get { return this.GetVariableNameFromId("Variable"); }
		}

		#endregion

		#region SummaryGridRowGeneration

		/// <summary>
		/// In a data provider grid with LoadFromDataProvider set, it emits, for example,
		/// "&amp;Price = &amp;DPItem.Price", using the same name on both sides. The line ends with
		/// a newline, and the method returns without adding attribute code.
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && LoadFromDataProvider)
			{
				sb.AppendLine(String.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), gridNode.GetVariableNameFromId("DataProviderSdtItem")));
				return;
			}

			// In other grids, an attribute-based variable with LoadFromAttribute emits "&Var =
			// AttName" preceded by a CRLF. SDT sources are skipped even when the other conditions
			// hold.
			if (Source != DynamicLayoutVariableSourceEnum.SDT && BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute
				&& grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
			{
				Jalnora.Architecture.Common.Objects.KBObjectReference relatedAtt = new KBObjectReference(BasedOn.ObjKey);
				sb.AppendFormat("\r\n&{0} = {1}", this.GetVariableNameFromId("Variable"), relatedAtt.GetName(FormDesignerPart.Model));
			}
		}


		#endregion

		#endregion

		/// <summary>
		/// Explicit interface member that forwards to the node's InternalName.
		/// </summary>
		string IGridItem.InternalName
		{
			get { return InternalName; }
		}

		/// <summary>
		/// Explicit interface member that forwards to the node's own IsValid.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return IsValid();
		}
	}
}
