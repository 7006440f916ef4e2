/*
 * Represents a designer node that fills one named slot of a layout definition with a value taken
 * from an attribute, a variable or a field of an SDT. Its settings live in the base node's
 * property bag. IsVisibleProperty and GetDefaultValue let the property grid show only the group
 * that matches Source and fill defaults from the parent content node or grid. At generation time,
 * the transformation methods find the slot definition whose InternalName equals LayoutSlotName.
 * They then either strip its XML nodes or rewrite them, and they record placeholder-to-expression
 * renamings. GetVariables and the grid members supply the variables, types, value expressions and
 * load code that the generated panel needs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Language;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared in these attributes ("Variable", "RowSelectionVariable",
	/// "SelectionSummaryVariable", "SDTControlName", "ColumnsFilterSection") are the same strings
	/// the code below passes to GetVariableNameFromId and GetControlNameFromId. Renaming one side
	/// without the other breaks those lookups.
	/// </summary>
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.RuntimeAndDesignTime, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.RuntimeAndDesignTime, "SelectionSummary_{InternalName}", true)]
	[NodeDefinitionAttribute("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include")]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDef("SDTControlName", ControlType_Enum.GX_THEME, ControlVisibilityType_Enum.DesignTimeAndCode, "SDTLayoutVariable_{InternalName}", true)]
	[VariableDef("Variable", VariableVisibilityType_Enum.RuntimeAndDesignTime, "{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.GX_EMPTYGROUP, ControlVisibilityType_Enum.DesignTimeAndCode, "{InternalName}_ColumnsFilterSection", true)]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode,
		IGridSDTVariableNode, IValidateNode
	{
		#region BaseDesignerNode properties

		/// <summary>
		/// Builds the tree caption from a source-specific name plus a slot suffix. For example, an
		/// included attribute source named CustomerName in slot "Title" gives "CustomerName
		/// (Title)". An excluded node with no slot gives "Not Included (Invisible)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string displayName;
				if (Include)
				{
					DynamicLayoutVariableSourceEnum source = Source;

					switch (source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							if (Attribute != null)
							{
								displayName = Attribute.GetName(FormDesignerPart.Model);
							}
							else
							{
								displayName = "Attribute";
							}
							break;

						case DynamicLayoutVariableSourceEnum.SDT:
							// The SDT caption needs all three of the reference, a non-empty SDT
							// name and a FieldSpecifier; otherwise it falls back to the base
							// caption. With SDT "Order" and FieldSpecifier "Lines.Price" it shows
							// "Order.Lines.Price".
							if (SDT == null || string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) || string.IsNullOrEmpty(FieldSpecifier))
							{
								displayName = base.InternalCaption;
							}
							else
							{
								displayName = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
							}
							break;

						// Variable sources, and any other value, show the node's InternalName.
						default:
							displayName = InternalName;
							break;
					}
				}
				else
				{
					displayName = "Not Included";
				}

				return string.IsNullOrEmpty(LayoutSlotName) ?
					displayName + " (Invisible)" :
					displayName + " (" + LayoutSlotName + ")";
			}
		}

		/// <summary>
		/// Attribute and variable sources use the greyed icons declared by the IconDef attributes
		/// when the node will not be emitted or has no slot. SDT sources always show the SDT icon
		/// whatever their inclusion state.
		/// </summary>
		public override string ImageName
		{
			get
			{
				DynamicLayoutVariableSourceEnum source = Source;
				switch (source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (WillBeIncluded() && !String.IsNullOrEmpty(LayoutSlotName))
						{
							return "Attribute";
						}
						return "NOT_INCLUDED_ATT";
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
				}

				if (WillBeIncluded() && !String.IsNullOrEmpty(LayoutSlotName))
				{
					return "Variable";
				}

				return "NOT_INCLUDED_VAR";
			}
		}

		/// <summary>
		/// Holds the InternalName of the layout slot definition this node fills. Every slot lookup
		/// in this class matches on it. When it is empty, the caption says "(Invisible)" and the
		/// transformation methods leave the output untouched.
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
		/// Only matters when the matched slot definition is Optional. WillBeIncluded treats a
		/// required slot as included even when this is false, and IsVisibleProperty hides the
		/// property in that case.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		public bool Include
		{
			get { return GetPropertyValue<bool>("Include"); }
			set { SetPropertyValue("Include", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Selects which property group applies: Attribute, or BasedOn and the load flags, or SDT,
		/// Field and FieldSpecifier. Its default comes from the parent content node's
		/// DefaultSource.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// Defaults to true only when the related attribute is part of the related transaction's
		/// primary key (see GetDefaultValue).
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[System.ComponentModel.Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("SDT Definition")]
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
		/// Dotted path of the SDT field. By default it is Field prefixed with the grid's SDT level.
		/// For example, level "Lines" and Field "Price" give "Lines.Price".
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

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Variable Definition")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Variable Definition")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject= false)]
		[Category("Attribute Definition")]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}
		#endregion

		#region IGridVariableNode Members

		/// <summary>
		/// No extra grid-control properties are contributed by this node.
		/// </summary>
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// Requires an enclosing grid that asks for new row selection and a data type that supports
		/// selection. Reading DataType resolves the source's referenced object through TypeInfo.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode grid = GetParent<BaseGridNode>();
				return grid != null && grid.ShouldGenerateNewRowSelection() && !EDBTypeHelper.IsSelectionUnsupportedDataType(DataType);
			}
		}

		/// <summary>
		/// Both names resolve through the ids declared in the VariableDef attributes on the class.
		/// </summary>
		public string GridRowSelectionVariableName { get { return GetVariableNameFromId("RowSelectionVariable"); } }
		public string SelectionSummaryVariableName { get { return GetVariableNameFromId("SelectionSummaryVariable"); } }

		#endregion

		#region INodeIsVisibleProperty and INodeGetDefaultValue Members
		/// <summary>
		/// Drives property-grid visibility from Source. Each property group is shown only for its
		/// own source, and properties not listed are always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			BaseGridNode grid = GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "Attribute":
					return (Source == DynamicLayoutVariableSourceEnum.Attribute);

				case "BasedOn":
				case "LoadFromAttribute":
				case "LoadFromDataProvider":
				case "VariableName":
					return (Source == DynamicLayoutVariableSourceEnum.Variable);

				case "Field":
				case "SDT":
				case "FieldSpecifier":
					return (Source == DynamicLayoutVariableSourceEnum.SDT);

				case "Include":
					// Looks up the slot definition under the parent content node by
					// LayoutSlotName. Include is offered only for optional slots, and it stays
					// visible when no definition matches. The cast assumes the parent is a
					// LayoutContentNode.
					LayoutDefinitionVariableNode node = (LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => (n as BaseDesignerNode).InternalName == LayoutSlotName);
					if (node != null)
						return node.Optional;
					else
						return true;

				// Selection keys only make sense inside a grid, so the property is hidden
				// elsewhere.
				case "SelectedKey":
					return grid != null;
			}
			return true;
		}

		/// <summary>
		/// Returns true with a value when a default can be computed and false with null otherwise.
		/// Each case reads the state it needs: the passed property bag, the parent content node or
		/// the enclosing grid.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			value = null;

			switch (propertyName)
			{
				case "Description":
					{
						DynamicLayoutVariableSourceEnum source = Source;
						// SDT sources get no default Description, so the method returns false for
						// them.
						if (source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							value = GetDefaultDescriptionForAttribute(properties);
						}
						else if (source == DynamicLayoutVariableSourceEnum.Variable)
						{
							value = GetDefaultDescriptionForVariable(properties);
						}
						return value != null;
					}

				case "SDT":
					{
						string nameInMoreImmediateLevel;
						// The SDT default is the parent content node's BasedOnSDT if it has one;
						// otherwise it is the grid's SDT.
						value = GetParentSDTAndLevel(this, out nameInMoreImmediateLevel);
						return value != null;
					}

				case "LoadFromDataProvider":
				case "LoadFromAttribute":
					{
						BaseGridNode grid = GetParent<BaseGridNode>();
						// The value is a boxed bool, so this case always reports a default. Both
						// load flags default to true only when the enclosing grid has a
						// DataProvider.
						value = grid != null && grid.DataProvider != null;
						return value != null;
					}

				case "SelectedKey":
					{
						Jalnora.Genexus.Common.Objects.Attribute relatedAtt = GetRelatedAttribute();
						Jalnora.Genexus.Common.Objects.Transaction trn = GetRelatedTransaction();
						if (relatedAtt != null && trn != null)
						{
							// Matches by attribute name against the primary key of the
							// transaction's root level only.
							TransactionAttribute trnAtt = trn.Structure.Root.PrimaryKey.Find(att => att.Name == relatedAtt.Name);
							if (trnAtt != null)
							{
								value = true;
							}
						}
						return value != null;
					}

				case "Source":
					value = (Parent as LayoutContentNode).DefaultSource;
					return value != null;

				case "FieldSpecifier":
					{
						string levelSDT;
						GetParentSDTAndLevel(this, out levelSDT);
						if (!string.IsNullOrEmpty(levelSDT))
						{
							// Example: grid level "Lines" and Field "Price" produce "Lines.Price".
							// Without a level, Field is used as is.
							value = levelSDT + "." + Field;
						}
						else
						{
							value = Field;
						}
						return value != null;
					}
			}
			return value != null;
		}
		#endregion
		#region Helper type API
		/// <summary>
		/// Uses the nearest LayoutGridNode ancestor's BaseTrn. Returns null when there is no such
		/// grid, no BaseTrn, or the object is not a Transaction.
		/// </summary>
		public Jalnora.Genexus.Common.Objects.Transaction GetRelatedTransaction()
		{
			LayoutGridNode layoutGrid = GetParent<LayoutGridNode>();
			if (layoutGrid != null && layoutGrid.BaseTrn != null)
				return layoutGrid.BaseTrn.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Transaction;
			return null;
		}

		/// <summary>
		/// Finds the attribute behind the node: the referenced attribute for an attribute source,
		/// or the BasedOn attribute for a variable source. SDT sources and domain-based variables
		/// yield null.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
		{
			if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				return Attribute != null ? Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute : null;

			else if (this.Source == DynamicLayoutVariableSourceEnum.Variable && BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
			{
				KBObject kbObject = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey);
				return kbObject as Jalnora.Genexus.Common.Objects.Attribute;
			}
			return null;
		}

		/// <summary>
		/// Reads Attribute and InternalName from the given property bag, not from this node's
		/// accessors. Without an attribute, the singular form of InternalName is the fallback.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(Jalnora.Common.Properties.IPropertyBag properties)
		{
			KBObjectReference attReference = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (attReference != null)
			{
				Jalnora.Genexus.Common.Objects.Attribute att = attReference.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				return DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), att, true);
			}
			else
			{
				string internalName = properties.GetPropertyValue<string>("InternalName");
				return Pluralizer.ToSingular(internalName);
			}
		}

		/// <summary>
		/// An attribute-based BasedOn uses the attribute's description in the context of the
		/// related transaction. An empty InternalName gives an empty string. Otherwise the name is
		/// singularised and split at case changes.
		/// </summary>
		private object GetDefaultDescriptionForVariable(Jalnora.Common.Properties.IPropertyBag properties)
		{
			object value;
			string internalName = properties.GetPropertyValue<string>("InternalName");
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey);
				value = DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), att, true);
			}
			else if (String.IsNullOrEmpty(internalName))
			{
				value = String.Empty;
			}
			else
			{
				// The regex inserts a space between each lowercase letter and the following
				// uppercase letter. For example, if ToSingular returns "OrderLine", the result is
				// "Order Line".
				value = Regex.Replace(Pluralizer.ToSingular(internalName), "([a-z])([A-Z])", "$1 $2");
			}
			return value;
		}

		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			return ValidateDataSource(output);
		}

		/// <summary>
		/// Reports at most one error per node: the first failed check for the current Source. Nodes
		/// that will not be emitted always pass.
		/// </summary>
		private bool ValidateDataSource(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			if (!WillBeIncluded())
			{
				return true;
			}

			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute == null)
					{
						output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn == null)
					{
						output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					// Only letters, digits and underscores are accepted. "Total_2" passes, while
					// "Total-2" or an empty name fails.
					if (!Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(String.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					if (String.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
			}
			return true;
		}
		#endregion
		#region Transformation management API
		/// <summary>
		/// Rewrites the web layout XML for this node's slot. It finds the slot definition, then
		/// matches the definition's XPath against the given XML. An optional slot that is excluded
		/// has all its matches deleted. Otherwise each match gets the source expression, the
		/// Description as label caption, read-only when placed inside a grid, and SDT control
		/// settings.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				var varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => (n as BaseDesignerNode).InternalName == LayoutSlotName);

				if (varDefinition.Optional && !Include)
				{
					// Matches are collected first and removed afterwards, so the node list
					// returned by SelectNodes is not changed while it is being enumerated.
					List<XmlNode> nodesToRemove = new List<XmlNode>();
					foreach (XmlNode oldNode in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
					{
						nodesToRemove.Add(oldNode);
					}
					foreach (XmlNode oldNode in nodesToRemove)
					{
						oldNode.ParentNode.RemoveChild(oldNode);
					}
					return;
				}
				foreach (XmlNode node in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					// The "attribute" XML attribute must already exist on matched nodes.
					// "labelCaption" is created when it is missing, so the assignment below always
					// has a target.
					node.Attributes["attribute"].Value = GetAttributeValue();
					if (node.Attributes["labelCaption"] == null)
					{
						XmlAttribute labelCaption = xml.OwnerDocument.CreateAttribute("labelCaption");
						node.Attributes.Append(labelCaption);
					}
					node.Attributes["labelCaption"].Value = Description;

					// The grandparent check means the node's content container sits directly
					// inside a grid. Grid cells are forced read-only.
					if (((BaseDesignerNode)this.Parent).Parent is BaseGridNode)
					{
						WebLayoutHelper.SetProperty(node, "readonly", true.ToString());
					}
					if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						WebLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("SDTControlName"));
						if (((BaseDesignerNode)this.Parent).Parent is BaseGridNode)
						{
							// Inside a grid, the field path is rebuilt with "Item(0)." at
							// collection levels (see GetFieldSpecifier). Outside a grid, the
							// stored FieldSpecifier is written unchanged.
							WebLayoutHelper.SetProperty(node, "fieldSpecifier", GetFieldSpecifier());
						}
						else
						{
							WebLayoutHelper.SetProperty(node, "fieldSpecifier", FieldSpecifier);
						}
					}
				}
			}
		}
		/// <summary>
		/// The same rewrite as ApplyTransformation, applied to the HTML form. It uses the
		/// definition's HTML XPath and the HTML attribute names (AttID, ReadOnly, ControlName,
		/// FieldSpecifier), and it sets no label caption.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				var varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => (n as BaseDesignerNode).InternalName == LayoutSlotName);
				if (varDefinition.Optional && !Include)
				{
					List<XmlNode> nodesToRemove = new List<XmlNode>();
					foreach (XmlNode oldNode in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
					{
						nodesToRemove.Add(oldNode);
					}
					foreach (XmlNode oldNode in nodesToRemove)
					{
						oldNode.ParentNode.RemoveChild(oldNode);
					}
					return;
				}
				foreach (XmlNode node in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
				{
					node.Attributes["AttID"].Value = GetAttributeValue();
					if (((BaseDesignerNode)this.Parent).Parent is BaseGridNode)
					{
						WebLayoutHelper.SetProperty(node, "ReadOnly", "True");
					}
					if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						WebLayoutHelper.SetProperty(node, "ControlName", GetControlNameFromId("SDTControlName"));
						if (((BaseDesignerNode)this.Parent).Parent is BaseGridNode)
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
		/// Produces the generator expression for the source. An SDT source gives "&amp;" plus the
		/// nearest SDT container's variable, and a variable source gives "&amp;" plus this node's
		/// own variable. An attribute source gives the bare attribute name. Any other Source throws
		/// NotImplementedException.
		/// </summary>
		private string GetAttributeValue()
		{
			string attribute;
			if (Source == DynamicLayoutVariableSourceEnum.SDT)
			{
				BaseDesignerNode baseDesignerNode = CommonHelpers.GetParentSDTNode(this);
				attribute = "&" + GetVariableSDT(baseDesignerNode);
			}
			else if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				attribute = "&" + GetVariableNameFromId("Variable");
			}
			else if (Source == DynamicLayoutVariableSourceEnum.Attribute)
			{
				attribute = Attribute.GetName(FormDesignerPart.Model);
			}
			else
			{
				throw new NotImplementedException(Messages.LayoutVariableSourceNotSupported);
			}
			return attribute;
		}
		/// <summary>
		/// A grid supplies its grid SDT variable. Any other node is treated as a LayoutContentNode.
		/// </summary>
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			if (baseDesignerNode is BaseGridNode)
				return (baseDesignerNode as BaseGridNode).GridSDTVariableName();
			else
			{
				return (baseDesignerNode as LayoutContentNode).GetSDTVariableName();
			}
		}

		/// <summary>
		/// Maps the slot definition's placeholder variable ("&amp;" plus the definition's
		/// "Variable" name) to this node's real expression. Nothing is added for an excluded
		/// optional slot. Dictionary.Add throws when a key already exists, so each placeholder must
		/// be mapped once.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				var varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => (n as BaseDesignerNode).InternalName == LayoutSlotName);
				if (!varDefinition.Optional || Include)
				{
					if (Source == DynamicLayoutVariableSourceEnum.Variable || Source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), GetAttributeValue());
						return;
					}
					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						BaseDesignerNode sdtNode = CommonHelpers.GetParentSDTNode(this);
						string sdtVariable = "&" + GetVariableSDT(sdtNode);
						if (((BaseDesignerNode)this.Parent).Parent is BaseGridNode)
						{
							// Inside a grid the SDT field is read from the current row. For
							// example, "&GridSdt" and "Price" give "&GridSdt.CurrentItem.Price",
							// while outside a grid the result is "&GridSdt.Price".
							variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), sdtVariable + ".CurrentItem." + FieldSpecifier);
						}
						else
						{
							variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), sdtVariable + "." + FieldSpecifier);
						}
						// Only SDT sources also map the placeholder to this node's SDT control
						// name.
						varAsControlNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), GetControlNameFromId("SDTControlName"));
					}
				}
			}
		}

		#endregion

		#region Variables generation API
		/// <summary>
		/// Lazily yields up to three variables, each tagged with its declared id. The node's own
		/// variable exists only for variable sources. The row-selection variable is added when
		/// GenerateRowSelectionVariable holds, and the summary variable when the grid lists this
		/// item in its summary. The last two take their type from the source.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varPart);
				DefineVariableBasedOnBasedOnReference(variable);
				yield return new FormVariable(variable, "Variable");
			}

			if (GenerateRowSelectionVariable)
			{
				Jalnora.Genexus.Common.Variable rowSelectionVariable = new Jalnora.Genexus.Common.Variable(varPart);
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					rowSelectionVariable.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					DefineVariableBasedOnBasedOnReference(rowSelectionVariable);
				}
				else if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					DefineVariableBasedOnBasedOnSDTITem(rowSelectionVariable);
				}
				yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
			}

			BaseGridNode grid = GetParent<BaseGridNode>();
			if (grid != null && grid.ContainsGridItemInSummary(this))
			{
				Jalnora.Genexus.Common.Variable summaryVariable = new Jalnora.Genexus.Common.Variable(varPart);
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
		}

		/// <summary>
		/// A Domain BasedOn sets the domain. Any other BasedOn type is treated as an attribute key.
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

		/// <summary>
		/// Resolves the SDT item by the dotted FieldSpecifier in the referenced SDT and copies its
		/// type onto the variable.
		/// </summary>
		public void DefineVariableBasedOnBasedOnSDTITem(Jalnora.Genexus.Common.Variable var)
		{
			SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
			EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtItem);
		}

		/// <summary>
		/// Lets the slot definition pick an attribute from the candidates, then stores that choice
		/// in the property that fits the current Source. SelectedKey and the two load flags are
		/// only ever set to true here, never cleared.
		/// </summary>
		internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute selectedAttribute;
			bool isKey;
			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out selectedAttribute, out isKey);
			if (selectedAttribute != null)
			{
				CandidateInternalName = selectedAttribute.Name;
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.SDT:
						Field = selectedAttribute.Name;
						break;
					case DynamicLayoutVariableSourceEnum.Variable:
						BasedOn = selectedAttribute.BasedOn;
						break;
					case DynamicLayoutVariableSourceEnum.Attribute:
						Attribute = new KBObjectReference(selectedAttribute.BasedOn.ObjKey);
						break;
				}
				if (isKey)
				{
					SelectedKey = true;
				}
			}
			BaseGridNode grid = GetParent<BaseGridNode>();
			if (grid != null)
			{
				if (grid.BaseTrn != null)
				{
					LoadFromAttribute = true;
				}
				if (grid.DataProvider != null)
				{
					LoadFromDataProvider = true;
				}
			}
		}

		public string GetColumnFiltersSectionControlName()
		{
			return GetControlNameFromId("ColumnsFilterSection");
		}

		public string GetEffectiveVariableName()
		{
			return VariableName;
		}

		/// <summary>
		/// A node is emitted when Include is set or its slot definition is not optional. A matching
		/// slot definition must exist under the parent content node.
		/// </summary>
		private bool WillBeIncluded()
		{
			return Include || !((LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => (n as BaseDesignerNode).InternalName == LayoutSlotName)).Optional;
		}

		/// <summary>
		/// With no parent, returns null and an empty level. A parent content node based on an SDT
		/// wins with an empty level. Otherwise the grandparent is taken as the grid and supplies
		/// its SDT and level path.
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
			BaseGridNode grid = node.Parent.Parent as BaseGridNode;
			levelSDT = grid.LevelGridSDT;
			return grid.GridSDT;
		}

		public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
		{
			if (objref == null)
			{
				return null;
			}
			return objref.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
		}

		/// <summary>
		/// Walks the SDT structure along the dotted FieldSpecifier, prefixing "Item(0)." to each
		/// segment that sits inside a collection level. For example, with a non-collection root and
		/// a collection level "Lines", "Lines.Price" becomes "Lines.Item(0).Price".
		/// </summary>
		private string GetFieldSpecifier()
		{
			Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(SDT);
			SDTStructurePart structure = sdt.Parts.Get<SDTStructurePart>();
			string[] fields = FieldSpecifier.Split(new char[] { '.' });
			StringBuilder fieldSpecifier = new StringBuilder();
			int lastIndex = 0;
			ISDTStructureItem item = structure.Root;
			for (int index = 0; index < fields.Length && item is SDTLevel; index++)
			{
				SDTLevel level = item as SDTLevel;
				string field = fields[index];
				if (index > 0)
				{
					fieldSpecifier.Append(".");
				}
				if (level.IsCollection)
				{
					fieldSpecifier.Append("Item(0)." + field);
				}
				else
				{
					fieldSpecifier.Append(field);
				}
				IEnumerable<IStructureItem> matchingItems = ((StructureItem<SDTLevelEntity>)level).Items.Where(it => it.Name.ToLowerInvariant() == field.ToLowerInvariant());
				// Segment names are compared case-insensitively. A segment absent from its level
				// throws WebPanelDesignerException naming the field and the SDT.
				if (matchingItems.Count() <= 0)
				{
					throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(Messages.SDTItemIsNotDefined, field, sdt.Name));
				}
				item = (ISDTStructureItem)matchingItems.ElementAt(0);
				lastIndex = index;
			}
			// Returns null when the path stops on a level rather than a leaf. It also returns null
			// when a leaf is reached before the last segment; for example, "Price.X" with Price a
			// leaf stops at index 0, so lastIndex 0 differs from 1.
			if (item is SDTLevel || lastIndex != fields.Length - 1)
			{
				return null;
			}
			return fieldSpecifier.ToString();
		}
		#endregion

		#region IGridItem and IGridAttributeNode Members
		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		/// <summary>
		/// Grid columns from this node always use the "Attribute_Grid" theme class.
		/// </summary>
		public ClassType Theme
		{
			get { return new ClassType(FormDesignerPart.Model, "Attribute_Grid"); }
		}

		/// <summary>
		/// Columns are always visible at every screen size, are never shown in the selected grid,
		/// and expose no selected or key variable.
		/// </summary>
		public bool Visible { get { return true; } }
		public bool ShowInExtraSmall { get { return true; } }
		public bool ShowInSmall { get { return true; } }
		public bool ShowInMedium { get { return true; } }
		public bool ShowInLarge { get { return true; } }

		public bool ShouldShowInSelectedGrid()
		{
			return false;
		}

		public string SelectedVariableName { get { return null; } }
		public string GridKeyVariableName { get { return null; } }

		/// <summary>
		/// True only for a variable based on an attribute with LoadFromAttribute set.
		/// </summary>
		public bool ShouldLoadFromAttribute()
		{
			return BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute;
		}

		public string VariableName
		{
			get { return GetVariableNameFromId("Variable"); }
		}

		/// <summary>
		/// For a data-provider grid with LoadFromDataProvider, emits a copy from the provider's
		/// item; for example, variable "Total" and item "DPItem" give "&amp;Total =
		/// &amp;DPItem.Total". A data-provider grid without the flag falls through, and SDT sources
		/// get no load code at all.
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && LoadFromDataProvider)
			{
				sb.AppendLine(string.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), gridNode.GetVariableNameFromId("DataProviderSdtItem")));
				return;
			}
			if (Source == DynamicLayoutVariableSourceEnum.SDT)
			{
				return;
			}
			// Only a source with an attribute-based BasedOn gets load code here; sources without
			// a BasedOn, such as attribute sources, get none.
			if (BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute && grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
			{
				KBObjectReference attReference = new KBObjectReference(BasedOn.ObjKey);
				// Starts with a line break instead of ending with one, for example "\r\n&Total =
				// OrderTotal".
				sb.AppendFormat("\r\n&{0} = {1}", GetVariableNameFromId("Variable"), attReference.GetName(FormDesignerPart.Model));
			}
		}

		public eDBType DataType
		{
			get { return TypeInfo.Type; }
		}

		/// <summary>
		/// Resolves the type from the referenced attribute, from the BasedOn reference, or
		/// otherwise from the SDT item at FieldSpecifier.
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
		/// An attribute source gives its name, and a variable source gives "&amp;" plus its
		/// variable. An SDT source gives the grid's SDT variable with ".CurrentItem." and only the
		/// item's own name, not the full path; outside a grid it is empty.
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
				SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
				BaseGridNode grid = GetParent<BaseGridNode>();
				if (grid == null)
				{
					return string.Empty;
				}
				return "&" + grid.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdtItem.Name;
			}
		}

		/// <summary>
		/// SDT sources have no variable or attribute name of their own, so they give an empty
		/// string.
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
				return string.Empty;
			}
		}

		/// <summary>
		/// Columns are always read-only and carry no aggregation variable.
		/// </summary>
		public bool Readonly { get { return true; } }

		public string AggregationVariableName { get { return null; } }

		/// <summary>
		/// No aggregation is chosen, so the enum's default value is returned.
		/// </summary>
		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			return default(IncludeAggregation_Enum);
		}

		public override int GetHelpPageId()
		{
			return 20899;
		}

		/// <summary>
		/// Explicit interface mappings that forward to the base node's InternalName and IsValid.
		/// </summary>
		string IGridItem.InternalName
		{
			get { return InternalName; }
		}

		bool IValidateNode.IsValid()
		{
			return IsValid();
		}
		#endregion
	}
}
