/*
 * Represents one slot of a dynamic layout, bound to an attribute, a variable or a field of an SDT
 * according to Source. The slot's definition is found by matching LayoutSlotName against the
 * InternalName of the children of the parent content node's layout definition. That definition
 * drives property visibility, validation and transformation. ApplyTransformation and
 * ApplyTransformationToHtmlForm rewrite the layout XML and the HTML form nodes that the
 * definition's XPath selects: they remove those nodes when an optional slot is excluded, and
 * otherwise bind them to this node's attribute, variable or SDT expression.
 * AddControlsToTransformationMap records how the definition's placeholder variable maps to the
 * real binding, and GetVariables yields the form variables that the slot needs inside or outside a
 * grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using EDBTypeHelpers = Jalnora.SELDAZO.ObjectDesigner.EDBTypeHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The VariableDef and ControlDef attributes declare the ids Variable, RowSelectionVariable,
	/// SelectionSummaryVariable and SDTControlName, with name patterns built from InternalName;
	/// GetVariableNameFromId and GetControlNameFromId resolve names through these ids. The IconDef
	/// ids are the names that ImageName returns for excluded slots.
	/// </summary>
	[NodeDefinition("LayoutVariableNode", false, typeof(LanviRa.Resources.Icons), "Variable", CaptionProperties = "LayoutSlotName:InternalName", InternalNameVisible = true, ImageProperties = "Source:Include")]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Public, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Public, "SelectionSummary_{InternalName}", true)]
	[VariableDef("Variable", VariableVisibilityType_Enum.Public, "{InternalName}", true)]
	[ControlDef("SDTControlName", ControlType_Enum.Gam, ControlVisibilityType_Enum.Public, "SDTLayoutVariable_{InternalName}", true)]
	[IconDef("NOT_INCLUDED_ATT", typeof(LanviRa.Resources.Icons), "InvisibleAtt")]
	[IconDef("NOT_INCLUDED_VAR", typeof(LanviRa.Resources.Icons), "InvisibleVar")]
	internal class LayoutVariableNode : BaseDesignerNode
		, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue
		, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		#region Public properties

		/// <summary>
		/// Builds the tree caption in two steps: first the bound name chosen by Include and Source,
		/// then a suffix with the slot name, or " (Invisible)" when there is no slot. For example,
		/// an included attribute CustomerName in slot Title reads "CustomerName (Title)", and an
		/// excluded node in that slot reads "Not Included (Title)".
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
							if (Attribute == null)
								caption = "Attribute";
							else
								caption = (string)Attribute.GetName((KBModel)FormDesignerPart.Model);
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							// An SDT caption needs a reference, a resolvable SDT name and a field
							// specifier; otherwise it falls back to the base caption. SDT Order
							// with FieldSpecifier Lines.Qty gives "Order.Lines.Qty".
							if (SDT == null
								|| string.IsNullOrEmpty(SDT.GetName((KBModel)FormDesignerPart.Model))
								|| string.IsNullOrEmpty(FieldSpecifier))
								caption = (string)base.InternalCaption;
							else
								caption = string.Format("{0}.{1}", SDT.GetName((KBModel)FormDesignerPart.Model), FieldSpecifier);
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
						default:
							caption = (string)InternalName;
							break;
					}
				}

				if (!string.IsNullOrEmpty((string)LayoutSlotName))
				{
					return caption + " (" + LayoutSlotName + ")";
				}

				return caption + " (Invisible)";
			}
		}

		/// <summary>
		/// Attribute and variable sources show the not-included icon when the node won't be
		/// included or has no slot. An SDT source always shows the SDT icon, whatever its inclusion
		/// state.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Variable:
					default:
						// WillBeIncluded runs first and looks up the slot definition, so the slot
						// name check only decides the icon once inclusion is known.
						if (WillBeIncluded() && !string.IsNullOrEmpty(LayoutSlotName))
							return "Variable";
						else
							return "NOT_INCLUDED_VAR";

					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";

					case DynamicLayoutVariableSourceEnum.Attribute:
						if (!WillBeIncluded() || string.IsNullOrEmpty(LayoutSlotName))
							return "NOT_INCLUDED_ATT";
						else
							return "Attribute";
				}
			}
		}

		/// <summary>
		/// Read-only key that ties this node to its layout definition slot. Every lookup compares
		/// it with the definition children's InternalName, and an empty value makes the
		/// transformation methods skip the node.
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
		/// Shown only when the matching slot definition is optional (see IsVisibleProperty); a
		/// mandatory slot is always treated as included.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[NodePropertyDefinition]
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
		/// Selects which property group is visible and decides how validation, captions, variables
		/// and XML bindings are produced.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// Its default comes from GetDefaultValue, which sets true when the related attribute
		/// belongs to the primary key of the grid's base transaction root level.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Include In Selection Key")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		/// <summary>
		/// Defaults to the SDT that GetParentSDTAndLevel finds: the parent content's BasedOnSDT, or
		/// else the enclosing grid's GridSDT.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[ReadOnly(true)]
		[Category("SDT Definition")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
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
		/// Defaults to Field, prefixed with the grid's SDT level when there is one, so Field Qty
		/// under level Lines gives Lines.Qty.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[ReadOnly(true)]
		[Category("SDT Definition")]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}

		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition]
		[Category("Variable Definition")]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}


		[BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[NodePropertyDefinition]
		[Category("Attribute Definition")]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		#endregion

		#region Grid Item members

		/// <summary>
		/// This grid item adds no extra control properties, so the dictionary is always empty.
		/// </summary>
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return new Dictionary<string, object>();
		}

		#endregion

		#region IGridVariableNode members

		/// <summary>
		/// True only inside a grid that asks for new row selection, when the node's data type
		/// supports selection and the grid reports multirow; the three out values are read and
		/// discarded.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			get
			{
				// DataType is evaluated only after the grid checks pass, because of the && short
				// circuit.
				BaseGridNode pGridNode = GetParent<BaseGridNode>();
				if (pGridNode != null
					&& pGridNode.ShouldGenerateNewRowSelection()
					&& !EDBTypeHelpers.IsSelectionUnsupportedDataType(DataType))
				{
					bool hasUnlimitedSelection, hasSelectionOnClick, hasOwnerControl;
					return pGridNode.HasMultirrow(out hasUnlimitedSelection, out hasSelectionOnClick, out hasOwnerControl);
				}
				else
				{
					return false;
				}
			}
		}

		public string GridRowSelectionVariableName
		{
			get
			{
				return (string)this.GetVariableNameFromId("RowSelectionVariable");
			}
		}
		public string SelectionSummaryVariableName
		{
			get
			{
				return (string)this.GetVariableNameFromId("SelectionSummaryVariable");
			}
		}

		#endregion

		#region INodeIsVisibleProperty members

		/// <summary>
		/// Maps each property name to its source group, so only the properties of the current
		/// Source show; names that aren't listed stay visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			BaseGridNode parentGrid = GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "Attribute": return Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "BasedOn":
				case "LoadFromAttribute":
				case "LoadFromDataProvider":
				case "VariableName": return Source == DynamicLayoutVariableSourceEnum.Variable;
				case "SDT":
				case "Field":
				case "FieldSpecifier": return Source == DynamicLayoutVariableSourceEnum.SDT;

				case "Include":
					{
						// Include is visible only for optional slots; when no definition matches
						// LayoutSlotName it stays visible.
						LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
						if (varDefinition != null)
							return varDefinition.Optional;
						return true;
					}
				case "SelectedKey":
					// SelectedKey is only meaningful inside a grid.
					return parentGrid != null;

				default:
					return true;
			}
		}

		#endregion
		#region INodeGetDefaultValue members

		/// <summary>
		/// Fills value for each property by name. The bool returned is value == null for
		/// Description, Source and unlisted names, and value != null for the other cases.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "Description":
					// An SDT source has no derived description, so value stays null.
					if (Source == DynamicLayoutVariableSourceEnum.Attribute)
						value = GetDefaultDescriptionForAttribute(properties);
					else if (Source == DynamicLayoutVariableSourceEnum.Variable)
						value = GetDefaultDescriptionForVariable(properties);
					return value == null;

				case "Source":
					// The source default comes from the parent content node, so nodes under the
					// same content share a starting source.
					value = (Parent as LayoutContentNode).DefaultSource;
					return value == null;

				case "LoadFromAttribute":
					{
						BaseGridNode gridContainer = GetParent<BaseGridNode>();
						// The value is a boxed bool: true when inside a grid that has a base
						// transaction.
						value = gridContainer != null && gridContainer.BaseTrn != null;
						return value != null;
					}

				case "LoadFromDataProvider":
					{
						BaseGridNode gridContainer = GetParent<BaseGridNode>();
						value = gridContainer != null && gridContainer.DataProvider != null;
						return value != null;
					}

				case "SDT":
					{
						string levelSDT;
						value = GetParentSDTAndLevel(this, out levelSDT);
						return value != null;
					}

				case "SelectedKey":
					{
						LayoutGridNode gridNode = GetParent<LayoutGridNode>();
						Jalnora.Genexus.Common.Objects.Attribute relatedAtt = GetRelatedAttribute();
						// Primary key attributes are matched by name on the root level of the
						// grid's base transaction. For example, a variable based on CustomerId in
						// a grid over a transaction keyed by CustomerId defaults SelectedKey to
						// true.
						if (relatedAtt != null && gridNode != null && gridNode.BaseTrn != null
							&& ((TransactionLevel)(gridNode.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction).Structure.Root).PrimaryKey.Find(trnAtt => (trnAtt.Name == relatedAtt.Name)) != null)
							value = true;
						return value != null;
					}

				case "FieldSpecifier":
					{
						// The level from GetParentSDTAndLevel prefixes Field: level Lines with
						// Field Qty gives Lines.Qty, and an empty level leaves Qty alone.
						string levelSDT = string.Empty;
						GetParentSDTAndLevel(this, out levelSDT);
						if (!string.IsNullOrEmpty(levelSDT))
							value = levelSDT + "." + Field;
						else
							value = Field;
						return value != null;
					}

				default:
					return value == null;
			}
		}

		/// <summary>
		/// Resolves the attribute behind the binding: the Attribute reference itself, or a
		/// variable's attribute-based BasedOn. SDT sources and domain-based variables give null.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
		{
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					return Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
						return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
					break;
			}
			return null;
		}

		/// <summary>
		/// Reads from the property bag being edited rather than from the node's stored values, so
		/// the default follows unsaved changes. It uses the attribute's contextual title, or else
		/// the singular form of InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(Jalnora.Common.Properties.IPropertyBag properties)
		{
			KBObjectReference refAttRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (refAttRef != null)
				return (refAttRef.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
			return
				Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		/// <summary>
		/// Uses the attribute's contextual title for attribute-based variables, else a readable
		/// form of InternalName, else an empty string.
		/// </summary>
		private object GetDefaultDescriptionForVariable(Jalnora.Common.Properties.IPropertyBag properties)
		{
			object value;
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null
				&& properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				value = ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
			}
			else if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				// After singularising, the regex puts a space between a lowercase letter and a
				// following uppercase one, so a singular name CustomerName becomes "Customer
				// Name".
				value = Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
			}
			else
			{
				value = string.Empty;
			}
			return value;
		}

		#endregion

		#region IValidateNode members
		/// <summary>
		/// Validation for this node is entirely the data source check below.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			return ValidateDataSource(output);
		}
		#endregion

		#region Validation resolvers

		// returns true if valid
		private bool ValidateDataSource(OutputMessages output)
		{
			bool mustBeValid = true;

			if (!Include)
			{
				// An excluded node still has to be valid when its slot is mandatory; an optional
				// slot that is excluded passes at once.
				mustBeValid = !((LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName)).Optional;
			}

			if (!mustBeValid)
				return true;

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute == null)
					{
						// Each failure adds one Information-level message positioned at this node
						// and stops at the first problem found.
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption),
							MessageLevel.Information, new[] { new FormDesignerPosition(this) }));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption),
							MessageLevel.Information, new[] { new FormDesignerPosition(this) }));
						return false;
					}
					// Variable names may hold only ASCII letters, digits and underscores: Total_2
					// passes, while Total-2 or a name with spaces fails.
					if (!Regex.IsMatch(VariableName, @"^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers,
								LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Information, new[] { new FormDesignerPosition(this) }));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					if (string.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier,
							LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Information, new[] { new FormDesignerPosition(this) }));
						return false;
					}
					break;
			}

			return true;
		}
		#endregion
		#region IDynamicLayoutNode implementation

		/// <summary>
		/// Rewrites the web layout XML for this slot. Nodes that the definition's XPath selects are
		/// deleted when the slot is optional and excluded; otherwise they are bound to this node's
		/// value, caption and flags. Nodes without a slot name are ignored.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(LayoutSlotName))
				return;

			LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

			if (varDefinition.Optional && !Include)
			{
				// The matches are copied into a list first, so removing nodes from the document
				// doesn't change what is still being enumerated.
				XmlNodeList xmlNodes = xml.SelectNodes(varDefinition.VariableXpathSearchExpression);
				List<XmlNode> nodesList = new List<XmlNode>();
				foreach (XmlNode xmlNode in xmlNodes)
				{
					nodesList.Add(xmlNode);
				}
				foreach (XmlNode matchingXmlNode in nodesList)
				{
					matchingXmlNode.ParentNode.RemoveChild(matchingXmlNode);
				}
			}
			else
			{
				foreach (XmlNode matchingXmlNode in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					// GetAttributeValue gives the bound name, such as an attribute name or
					// &VarName for a variable source.
					matchingXmlNode.Attributes["attribute"].Value = GetAttributeValue();
					if (matchingXmlNode.Attributes["labelCaption"] == null)
					{
						// Creates labelCaption when it is missing, so the assignment below always
						// has an attribute to set.
						XmlAttribute labelCaption = xml.OwnerDocument.CreateAttribute("labelCaption");
						matchingXmlNode.Attributes.Append(labelCaption);
					}
					matchingXmlNode.Attributes["labelCaption"].Value = Description;

					// Content two levels under a grid is rendered read-only.
					if (Parent.Parent is BaseGridNode)
					{
						WebLayoutHelper.SetProperty(matchingXmlNode, "readonly", true.ToString());
					}

					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						// SDT controls get the SDTControlName control. Inside a grid the field
						// specifier goes through GetFieldSpecifier, which adds Item(0) for
						// collection levels; outside a grid the stored FieldSpecifier is used as
						// is.
						WebLayoutHelper.SetProperty(matchingXmlNode, "controlName", GetControlNameFromId("SDTControlName"));
						if (Parent.Parent is BaseGridNode)
							WebLayoutHelper.SetProperty(matchingXmlNode, "fieldSpecifier", GetFieldSpecifier());
						else
							WebLayoutHelper.SetProperty(matchingXmlNode, "fieldSpecifier", FieldSpecifier);
					}
				}
			}
		}

		/// <summary>
		/// The same logic as ApplyTransformation, applied to the HTML form. It uses the
		/// definition's HTML XPath, the AttID attribute and capitalised property names, and sets no
		/// label caption.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(LayoutSlotName))
				return;

			LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

			if (varDefinition.Optional && !Include)
			{
				XmlNodeList xmlNodes = htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression);
				List<XmlNode> nodesList = new List<XmlNode>();
				foreach (XmlNode xmlNode in xmlNodes)
				{
					nodesList.Add(xmlNode);
				}
				foreach (XmlNode matchingXmlNode in nodesList)
				{
					matchingXmlNode.ParentNode.RemoveChild(matchingXmlNode);
				}
			}
			else
			{
				foreach (XmlNode matchingXmlNode in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
				{
					matchingXmlNode.Attributes["AttID"].Value = GetAttributeValue();

					if (Parent.Parent is BaseGridNode)
					{
						WebLayoutHelper.SetProperty(matchingXmlNode, "ReadOnly", "True");
					}

					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						WebLayoutHelper.SetProperty(matchingXmlNode, "ControlName", GetControlNameFromId("SDTControlName"));
						if (Parent.Parent is BaseGridNode)
							WebLayoutHelper.SetProperty(matchingXmlNode, "FieldSpecifier", GetFieldSpecifier());
						else
							WebLayoutHelper.SetProperty(matchingXmlNode, "FieldSpecifier", FieldSpecifier);
					}
				}
			}
		}

		/// <summary>
		/// Builds the name that the layout binds to: the attribute name, &amp;VariableName, or
		/// &amp;SdtVariable of the nearest SDT parent. Any other source throws.
		/// </summary>
		private string GetAttributeValue()
		{
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					return (string)Attribute.GetName((KBModel)FormDesignerPart.Model);
				case DynamicLayoutVariableSourceEnum.Variable:
					return "&" + this.GetVariableNameFromId("Variable");
				case DynamicLayoutVariableSourceEnum.SDT:
					{
						BaseDesignerNode sdtNode = CommonHelpers.GetParentSDTNode(this);
						return "&" + GetVariableSDT(sdtNode);
					}
				default:
					throw new NotImplementedException(Messages.LayoutVariableSourceNotSupported);
			}
		}

		/// <summary>
		/// A grid parent provides its grid SDT variable name; any other node is treated as a
		/// LayoutContentNode.
		/// </summary>
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			if (baseDesignerNode is BaseGridNode)
				return (baseDesignerNode as BaseGridNode).GridSDTVariableName();
			return (baseDesignerNode as LayoutContentNode).GetSDTVariableName();
		}

		/// <summary>
		/// Maps the slot definition's placeholder variable (&amp;Name from the definition, not from
		/// this node) to the real binding. Dictionary.Add throws on a repeated key, so each
		/// placeholder can be added only once per map.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

				if (!varDefinition.Optional || Include)
				{
					if (Source == DynamicLayoutVariableSourceEnum.Variable || Source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), GetAttributeValue()); //We use the bound attribute or variable
					}
					else if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						BaseDesignerNode sdtNode = CommonHelpers.GetParentSDTNode(this);
						string sdtVariable = "&" + GetVariableSDT(sdtNode);
						if (Parent.Parent is BaseGridNode)
						{
							// Inside a grid the SDT field is reached through the current item: SDT
							// variable Orders with FieldSpecifier Qty maps to
							// &Orders.CurrentItem.Qty, while outside a grid it maps to
							// &Orders.Qty.
							variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), sdtVariable + ".CurrentItem." + FieldSpecifier);
						}
						else
						{
							variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), sdtVariable + "." + FieldSpecifier);
						}
						// SDT bindings also record which control stands in for the placeholder
						// variable.
						varAsControlNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), GetControlNameFromId("SDTControlName"));
					}
				}
			}
		}

		#endregion
		#region GetVariables

		/// <summary>
		/// A lazy iterator that yields up to three variables: the slot variable (variable source
		/// only), the row selection variable, and the selection summary variable. Each is typed
		/// from the node's source.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Jalnora.Genexus.Common.Variable var = new Jalnora.Genexus.Common.Variable(varPart);
				// Needs BasedOn to be set, which ValidateDataSource requires for a variable
				// source.
				DefineVariableBasedOnBasedOnReference(var);
				yield return new FormVariable(var, "Variable");
			}

			if (GenerateRowSelectionVariable)
			{
				Jalnora.Genexus.Common.Variable selectionVar = new Jalnora.Genexus.Common.Variable(varPart);
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
					selectionVar.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
					DefineVariableBasedOnBasedOnReference(selectionVar);
				else if (Source == DynamicLayoutVariableSourceEnum.SDT)
					DefineVariableBasedOnBasedOnSDTITem(selectionVar);
				yield return new FormVariable(selectionVar, "RowSelectionVariable");
			}

			// The summary variable exists only when the enclosing grid lists this node in its
			// summary.
			BaseGridNode gridNode = GetParent<BaseGridNode>();
			if (gridNode != null && gridNode.ContainsGridItemInSummary(this))
			{
				Jalnora.Genexus.Common.Variable genvar = new Jalnora.Genexus.Common.Variable(varPart);
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
					genvar.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
					DefineVariableBasedOnBasedOnReference(genvar);
				else if (Source == DynamicLayoutVariableSourceEnum.SDT)
					DefineVariableBasedOnBasedOnSDTITem(genvar);
				yield return new FormVariable(genvar, "SelectionSummaryVariable");
			}
		}

		/// <summary>
		/// Any BasedOn type other than Domain is resolved as an attribute; the object key is looked
		/// up in the form's model.
		/// </summary>
		public void DefineVariableBasedOnBasedOnReference(Jalnora.Genexus.Common.Variable var)
		{
			if (BasedOn.BasedOn != BasedOnType.Domain)
			{
				var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}
			else
			{
				var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
			}
		}

		#endregion

		/// <summary>
		/// Finds the SDT item at the FieldSpecifier path and copies its type onto the variable.
		/// </summary>
		public void DefineVariableBasedOnBasedOnSDTITem(Jalnora.Genexus.Common.Variable var)
		{
			SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
			EDBTypeHelpers.DefineVariableBasedOnSDTITem(var, sdtItem);
		}

		/// <summary>
		/// The slot definition picks a descriptor attribute from the data source candidates. Its
		/// name, BasedOn and key are copied into the name, field and attribute properties, and a
		/// special match marks the node as a selection key. The grid load flags are only ever set
		/// to true here, never cleared.
		/// </summary>
		internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes,
			LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute descriptor;
			bool foundSpecial;
			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out descriptor, out foundSpecial);

			if (descriptor != null)
			{
				CandidateInternalName = descriptor.Name;
				Field = descriptor.Name;
				BasedOn = descriptor.BasedOn;
				Attribute = new KBObjectReference(descriptor.BasedOn.ObjKey);
				if (foundSpecial)
				{
					SelectedKey = true;
				}
			}

			BaseGridNode gridContainer = GetParent<BaseGridNode>();
			if (gridContainer != null)
			{
				if (gridContainer.BaseTrn != null)
				{
					LoadFromAttribute = true;
				}
				if (gridContainer.DataProvider != null)
				{
					LoadFromDataProvider = true;
				}
			}
		}

		public string GetEffectiveVariableName()
		{
			return VariableName;
		}

		#region Non-Visible
		/// <summary>
		/// A node is included when Include is set or when its slot definition is mandatory.
		/// </summary>
		private bool WillBeIncluded()
		{
			return Include || !((LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName)).Optional;
		}

		/// <summary>
		/// Searches in order: no parent gives null; a parent content with BasedOnSDT returns that
		/// SDT with an empty level; otherwise the grandparent grid's GridSDT and LevelGridSDT are
		/// returned, or null with an empty level when there is no grid.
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
			levelSDT = gridNode != null ? gridNode.LevelGridSDT : string.Empty;
			return gridNode != null ? gridNode.GridSDT : null;
		}

		/// <summary>
		/// Returns null both for a null reference and for a reference that resolves to something
		/// other than an SDT.
		/// </summary>
		public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
		{
			if (objref != null)
			{
				KBObject obj = objref.GetKBObject(FormDesignerPart.Model);
				if (obj != null && obj is Jalnora.Genexus.Common.Objects.SDT)
					return (Jalnora.Genexus.Common.Objects.SDT)obj;
			}
			return null;
		}

		/// <summary>
		/// Walks the dotted FieldSpecifier through the SDT structure, adding "Item(0)." before any
		/// field inside a collection level. For example, with a plain root and Lines a collection,
		/// Lines.Qty becomes Lines.Item(0).Qty. It returns null when the path ends on a level or
		/// stops before its last segment.
		/// </summary>
		private string GetFieldSpecifier()
		{
			Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(SDT);
			SDTStructurePart structure = sdt.Parts.Get<SDTStructurePart>();
			string[] fields = FieldSpecifier.Split(new char[] { '.' });
			StringBuilder sb = new StringBuilder();
			int lastIndex = 0;
			ISDTStructureItem item = (ISDTStructureItem)structure.Root;

			for (int i = 0; i < fields.Length; i++)
			{
				// Reaching a leaf item before the path ends stops the walk; lastIndex then shows
				// that segments remain.
				if (!(item is SDTLevel))
					break;

				SDTLevel level = item as SDTLevel;
				string field = fields[i];
				if (i > 0)
					sb.Append(".");
				if (level.IsCollection)
					sb.Append("Item(0)." + field);
				else
					sb.Append(field);

				// Field names are matched case-insensitively, and the first match is taken.
				IEnumerable<IStructureItem> matches = ((StructureItem<SDTLevelEntity>)level).Items.Where(it => it.Name.ToLowerInvariant() == field.ToLowerInvariant());
				if (matches.Count() <= 0)
					throw new WebPanelDesignerException(string.Format(Messages.SDTItemIsNotDefined, field, sdt.Name));

				item = (ISDTStructureItem)matches.ElementAt(0);
				lastIndex = i;
			}

			// A path that ends on a level names a group rather than a field.
			if (item is SDTLevel)
				return null;

			if (lastIndex == fields.Length - 1)
				return sb.ToString();

			return null;
		}

		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		/// <summary>
		/// Grid items for this node always use the Attribute_Grid theme class.
		/// </summary>
		public ClassType Theme
		{
			get { return new ClassType((KBModel)FormDesignerPart.Model, "Attribute_Grid"); }
		}

		/// <summary>
		/// The visibility and breakpoint flags are constant true, so the node shows at every size.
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

		/// <summary>
		/// Loading from the attribute needs an attribute-based BasedOn and the LoadFromAttribute
		/// flag.
		/// </summary>
		public bool ShouldLoadFromAttribute()
		{
			return BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute;
		}

		public string VariableName
		{
			get
			{
				return (string)this.GetVariableNameFromId("Variable");
			}
		}
		/// <summary>
		/// Emits grid load code. In a data provider grid with LoadFromDataProvider, the variable
		/// takes the same-named field of the grid's data provider item, giving &amp;Price =
		/// &amp;Item.Price. Otherwise a non-SDT, attribute-based variable with LoadFromAttribute is
		/// assigned from that attribute, preceded by a CRLF.
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && LoadFromDataProvider)
			{
				sb.AppendLine(string.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), gridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}
			else if (Source != DynamicLayoutVariableSourceEnum.SDT
				&& BasedOn != null
				&& BasedOn.BasedOn == BasedOnType.Attribute
				&& LoadFromAttribute
				&& grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
			{
				KBObjectReference attribute = new Jalnora.Architecture.Common.Objects.KBObjectReference(BasedOn.ObjKey);
				sb.AppendFormat("\r\n&{0} = {1}", this.GetVariableNameFromId("Variable"), attribute.GetName((KBModel)FormDesignerPart.Model));
			}
		}

		/// <summary>
		/// The type comes from the attribute, from the BasedOn typed object, or from the SDT item
		/// at FieldSpecifier.
		/// </summary>
		public eDBType DataType
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
					return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
					return ((ITypedObject)BasedOn.GetTypedObject(FormDesignerPart.Model)).Type;
				else
					return ((SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier)).Type;
			}
		}

		/// <summary>
		/// An attribute gives its name and a variable gives &amp;VariableName. An SDT field inside
		/// a grid gives the grid's SDTVariable with .CurrentItem. and the item's own name, so only
		/// the last path segment is used; outside a grid it is empty.
		/// </summary>
		public string ValueExpression
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return "&" + VariableName;
				}
				else
				{
					SDTItem item = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);

					BaseGridNode gridNode = GetParent<BaseGridNode>();
					if (gridNode != null)
						return "&" + gridNode.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + item.Name;

					return string.Empty;
				}
			}
		}

		/// <summary>
		/// SDT sources have no single variable or attribute name, so they return an empty string.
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
		/// Grid cells for this node are always read-only.
		/// </summary>
		public bool Readonly
		{
			get
			{
				return true;
			}
		}

		public override int GetHelpPageId()
		{
			return 20899;
		}

		/// <summary>
		/// Explicit implementation that exposes the base InternalName as a string.
		/// </summary>
		string IGridItem.InternalName
		{
			get { return (string)this.InternalName; }
		}

		/// <summary>
		/// Forwards the interface call to the base IsValid.
		/// </summary>
		bool Jalnora.SELDAZO.ObjectDesigner.Interop.IValidateNode.IsValid()
		{
			return this.IsValid();
		}

		#endregion
	}
}
