/*
 * Binds one slot of a layout template to a value taken from an attribute, a variable or an SDT
 * item, depending on Source. Its settings live in the designer property bag behind string keys,
 * and the resolver attributes and GetDefaultValue fill in defaults and hide fields that don't
 * apply to the current Source. LayoutSlotName ties the node to a LayoutDefinitionVariableNode in
 * the parent LayoutContentNode's layout definition. That slot supplies the XPath expressions, its
 * own variable name and its Optional flag, and Optional combined with Include decides whether the
 * slot's markup is kept or removed. During generation, ApplyTransformation and
 * ApplyTransformationToHtmlForm rewrite the template XML, AddControlsToTransformationMap records
 * name substitutions, and GetVariables and AppendLoadEventInitializationCode emit variables and
 * load code for the enclosing grid.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using LanviRa.Resources;
using Jalnora.Common.Helpers.Structure;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.Common.Helpers.Language;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids in these VariableDef and ControlDef attributes ("Variable", "RowSelectionVariable",
	/// "SelectionSummaryVariable", "SDTControlName", "ColumnsFilterSection") are the strings later
	/// passed to GetVariableNameFromId and GetControlNameFromId, so renaming one here requires
	/// renaming it at every call. The IconDef keys are the names ImageName returns for excluded
	/// nodes.
	/// </summary>
	[VariableDef("Variable", VariableVisibilityType_Enum.ReadOnly, "{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Panel, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ReadOnly, "S_{InternalName}", true)]
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include")]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ReadOnly, "SelectionSummary_{InternalName}", true)]
	[ControlDef("SDTControlName", ControlType_Enum.SDT, ControlVisibilityType_Enum.ReadOnly, "SDTLayoutVariable_{InternalName}", true)]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode

	{
		/// <summary>
		/// Builds the tree caption in two steps: a base name chosen by Include and Source, then a
		/// suffix with the slot name. For example, an attribute named CustomerName in slot "Title"
		/// gives "CustomerName (Title)", while Include false with no slot gives "Not Included
		/// (Invisible)". This check uses only Include and ignores whether the slot is optional,
		/// unlike ImageName.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				#region Nametag name
				string name = null;
				//If Node is not included
				if (!Include)
				{
					name = "Not Included";
				}
				else
				{
					switch (Source)
					{
						//If Node's source is attribute
						case DynamicLayoutVariableSourceEnum.Attribute:
							{
								//If an attribute is selected, name is set as {name of selected attribute}
								if (Attribute != null)
								{
									name = Attribute.GetName(FormDesignerPart.Model);
								}
								else
								{
									//No attribute is selected, name is set as "Attribute"
									name = "Attribute";
								}
							}
							break;
						//If Node's source is SDT
						case DynamicLayoutVariableSourceEnum.SDT:
							{
								// The dotted form is used only when the SDT has a name and
								// FieldSpecifier is set. For example, SDT "Order" with
								// FieldSpecifier "Customer.Name" gives "Order.Customer.Name";
								// otherwise the base caption is used.
								if (SDT != null && !String.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !String.IsNullOrEmpty(FieldSpecifier))
								{
									String generalSDTName = SDT.GetName(FormDesignerPart.Model);
									string itemName = FieldSpecifier;
									name = string.Format("{0}.{1}", generalSDTName, itemName);
								}
								else
								{
									name = base.InternalCaption;
								}
								break;
							}
						//If Node's source is variable
						case DynamicLayoutVariableSourceEnum.Variable:
						// Unknown source values are treated like Variable and show the node's
						// InternalName.
						default:
							{
								name = InternalName;
								break;
							}
					}
				}

				//Add Slot name and invisible verification
				if (String.IsNullOrEmpty(LayoutSlotName))
				{
					return name + " (Invisible)";
				}

				return name + " (" + LayoutSlotName + ")";
				#endregion
			}
		}

		/// <summary>
		/// Returns an icon key. The SDT source always shows "SDTVariable", whereas attribute and
		/// variable sources switch to the NOT_INCLUDED icons when the slot has no name or
		/// WillBeIncluded is false.
		/// </summary>
		public override string ImageName
		{
			get
			{
				DynamicLayoutVariableSourceEnum source = Source;

				switch (source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (!WillBeIncluded() || string.IsNullOrEmpty(LayoutSlotName))
						{
							return "NOT_INCLUDED_ATT";
						}
						return "Attribute";
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					case DynamicLayoutVariableSourceEnum.Variable:
					default:
						if (!WillBeIncluded() || string.IsNullOrEmpty(LayoutSlotName))
						{
							return "NOT_INCLUDED_VAR";
						}
						return "Variable";
				}
			}
		}

		#region LayoutVariableNode properties

		/// <summary>
		/// Key that must equal the InternalName of a LayoutDefinitionVariableNode among the layout
		/// definition's children; every slot lookup in this class searches by it.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string LayoutSlotName
		{
			get
			{
				return GetPropertyValue<string>("LayoutSlotName");
			}
			set
			{
				SetPropertyValue("LayoutSlotName", value);
			}
		}

		/// <summary>
		/// Takes effect only for optional slots: a required slot is still rendered and validated
		/// when this is false (see WillBeIncluded and ApplyTransformation).
		/// </summary>
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool Include
		{
			get
			{
				return GetPropertyValue<bool>("Include");
			}
			set
			{
				SetPropertyValue("Include", value);
			}
		}

		/// <summary>
		/// The default comes from GetDefaultValue: an attribute's contextual title or a spaced
		/// singular of InternalName. ApplyTransformation writes this value into labelCaption.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get
			{
				return GetPropertyValue<string>("Description");
			}
			set
			{
				SetPropertyValue("Description", value);
			}
		}

		/// <summary>
		/// Selects which property group (SDT, Variable or Attribute definition) is shown and used
		/// by generation. The default is the parent LayoutContentNode's DefaultSource.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get
			{
				return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source");
			}
			set
			{
				SetPropertyValue("Source", value);
			}
		}

		/// <summary>
		/// Defaults to true when the related attribute is part of the primary key of the grid's
		/// base transaction; otherwise no default is produced.
		/// </summary>
		[NodePropertyDefinition]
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

		#region  SDT definition properties

		/// <summary>
		/// The default comes from GetParentSDTAndLevel: the layout content's own SDT when it has
		/// one, otherwise the grid's SDT.
		/// </summary>
		[Category("SDT Definition")]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[ReadOnly(true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		public KBObjectReference SDT
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("SDT");
			}
			set
			{
				SetPropertyValue("SDT", value);
			}
		}

		[NodePropertyDefinition(NotNull = true)]
		[Category("SDT Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public string Field
		{
			get
			{
				return GetPropertyValue<string>("Field");
			}
			set
			{
				SetPropertyValue("Field", value);
			}
		}

		/// <summary>
		/// Dotted path of the item inside the SDT. The default prefixes Field with the grid's SDT
		/// level, so level "Lines" and Field "Qty" give "Lines.Qty".
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[Category("SDT Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[ReadOnly(true)]
		public string FieldSpecifier
		{
			get
			{
				return GetPropertyValue<string>("FieldSpecifier");
			}
			set
			{
				SetPropertyValue("FieldSpecifier", value);
			}
		}
		#endregion

		#region  Variable definition properties

		/// <summary>
		/// Domain or attribute the generated variable is typed from. Validation requires it for the
		/// Variable source, and DefineVariableBasedOnBasedOnReference reads it without a null
		/// check.
		/// </summary>
		[Category("Variable Definition")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		public BasedOnReference BasedOn
		{
			get
			{
				return GetPropertyValue<BasedOnReference>("BasedOn");
			}
			set
			{
				SetPropertyValue("BasedOn", value);
			}
		}

		/// <summary>
		/// The default is true only when the node sits inside a grid that has a DataProvider, the
		/// same rule used for LoadFromDataProvider.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Variable Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool LoadFromAttribute
		{
			get
			{
				return GetPropertyValue<bool>("LoadFromAttribute");
			}
			set
			{
				SetPropertyValue("LoadFromAttribute", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Variable Definition")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public bool LoadFromDataProvider
		{
			get
			{
				return GetPropertyValue<bool>("LoadFromDataProvider");
			}
			set
			{
				SetPropertyValue("LoadFromDataProvider", value);
			}
		}
		#endregion

		#region  Attribute definition properties

		[Category("Attribute Definition")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("Attribute");
			}
			set
			{
				SetPropertyValue("Attribute", value);
			}
		}

		#endregion
		#region IGridVariableNode Members

		/// <summary>
		/// This node adds no grid control properties, so each call returns a new empty dictionary.
		/// </summary>
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// True only inside a grid that asks for a new row selection and when the resolved data
		/// type is not one EDBTypeHelper marks as unsupported. Reading DataType resolves TypeInfo
		/// for the current Source.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode grid = GetParent<BaseGridNode>();
				if (grid != null)
				{
					if (grid.ShouldGenerateNewRowSelection())
					{
						return !EDBTypeHelper.IsSelectionUnsupportedDataType(DataType);
					}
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

		#endregion

		/// <summary>
		/// Shows each source-specific property only for its matching Source, and SelectedKey only
		/// under a grid. Include is visible only for optional slots, and also when no slot matches
		/// LayoutSlotName.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			//Get parent grid
			BaseGridNode grid = GetParent<BaseGridNode>();

			switch (propertyName)
			{
				case "VariableName":
				case "LoadFromAttribute":
				case "BasedOn":
				case "LoadFromDataProvider":
					return Source == DynamicLayoutVariableSourceEnum.Variable;
				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "SDT":
				case "Field":
				case "FieldSpecifier":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "SelectedKey":
					//The selected key property is visible only inside a grid node
					return grid != null;
				case "Include":
					{
						//Include is only visible when the slot is optional
						LayoutDefinitionVariableNode slot = (LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == LayoutSlotName);
						if (slot != null)
						{
							return slot.Optional;
						}
						else
						{
							return true;
						}
					}
				default:
					return true;
			}
		}

		/// <summary>
		/// The return value reports whether a value was produced. Cases that break ("Source",
		/// "Description") fall through to the same "value != null" check.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			BaseGridNode gridNode;

			switch (propertyName)
			{
				case "SDT":
					{
						//Obtains the parent SDT & level of the node takes place
						string level;
						// The level output is discarded here; only the SDT reference is used as
						// the default.
						value = GetParentSDTAndLevel(this, out level);
						return value != null;
					}
				case "LoadFromAttribute":
					gridNode = GetParent<BaseGridNode>();
					// A boxed bool is never null, so this case always reports a default: true
					// inside a grid with a DataProvider, and false otherwise.
					value = (gridNode != null && gridNode.DataProvider != null);
					return value != null;
				case "FieldSpecifier":
					{
						//Calculate field specifier from the level of the parent SDT
						string sdtNameInFormDesigner = string.Empty;
						// The level output alone is used. An empty level (SDT taken from the
						// layout content) leaves Field unprefixed, e.g. "Qty"; level "Lines" gives
						// "Lines.Qty".
						GetParentSDTAndLevel(this, out sdtNameInFormDesigner);
						if (string.IsNullOrEmpty(sdtNameInFormDesigner))
						{
							value = Field;
						}
						else
						{
							value = sdtNameInFormDesigner + "." + Field;
						}
						return value != null;
					}
				case "Source":
					value = (Parent as LayoutContentNode).DefaultSource;
					break;
				case "Description":
					{
						// The SDT source leaves value null, so no Description default is reported
						// for it.
						DynamicLayoutVariableSourceEnum source = Source;
						if (source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							value = GetDefaultDescriptionForAttribute(properties);
						}
						else if (source == DynamicLayoutVariableSourceEnum.Variable)
						{
							value = GetDefaultDescriptionForVariable(properties);
						}
						break;
					}
				case "LoadFromDataProvider":
					gridNode = GetParent<BaseGridNode>();
					value = (gridNode != null && gridNode.DataProvider != null);
					return value != null;
				case "SelectedKey":
					{
						//Selected by default when the related attribute belongs to the primary key of the grid's transaction
						LayoutGridNode layoutGrid = GetParent<LayoutGridNode>();
						Jalnora.Genexus.Common.Objects.Attribute relatedAtt = GetRelatedAttribute();
						if (relatedAtt != null && layoutGrid != null && layoutGrid.BaseTrn != null)
						{
							Transaction trn = layoutGrid.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;
							TransactionLevel rootLevel = (TransactionLevel)trn.Structure.Root;
							if (rootLevel.PrimaryKey.Find((TransactionAttribute trnAtt) => trnAtt.Name == relatedAtt.Name) != null)
							{
								value = true;
							}
						}
						return value != null;
					}
			}
			return value != null;
		}

		#region GetDefaultValue auxiliar methods
		/// <summary>
		/// Finds the attribute behind this node: the selected attribute for the Attribute source,
		/// or the BasedOn attribute for the Variable source. It returns null for SDT items and for
		/// variables based on a domain.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
		{
			DynamicLayoutVariableSourceEnum attType = Source;

			//Treatment for attribute type
			if (attType == DynamicLayoutVariableSourceEnum.Attribute)
			{
				return Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			}
			else if (attType == DynamicLayoutVariableSourceEnum.Variable)
			{
				//Treatment for the variable types based attribute
				if (BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
				{
					return KBObject.Get(FormDesignerPart.Model, (EntityKey)BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}

				return null;
			}
			else
			{
				// no related attribute is considered for a sdt item
				return null;
			}
		}

		/// <summary>
		/// Reads from the property bag being evaluated rather than from this node's stored values.
		/// Without an attribute, it falls back to the singular form of InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference attRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (attRef != null)
			{
				return (attRef.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
			}
			else
			{
				string name = properties.GetPropertyValue<string>("InternalName");

				return Pluralizer.ToSingular(name);
			}
		}

		/// <summary>
		/// Uses the attribute's contextual title when BasedOn points to an attribute. Otherwise it
		/// singularizes InternalName and splits it at lowercase-to-uppercase boundaries; an empty
		/// name yields an empty string.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object description;
			BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
			if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
			{
				description = ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, (EntityKey)basedOn.ObjKey)).ContextualTitleProperty;
			}
			else
			{
				var name = properties.GetPropertyValue<string>("InternalName");
				if (string.IsNullOrEmpty(name))
				{
					description = string.Empty;
				}
				else
				{
					// The pattern inserts a space at each lowercase-to-uppercase boundary, so if
					// ToSingular returns "OrderLine", the description becomes "Order Line".
					description = Regex.Replace(Pluralizer.ToSingular(name), "([a-z])([A-Z])", "$1 $2");
				}
			}
			return description;
		}
		#endregion
		#region Validation

		protected override bool InternalValidateData(OutputMessages output)
		{
			return this.ValidateDataSource(output);
		}

		/// <summary>
		/// Reports only the first failing rule for the current Source and then returns false. An
		/// optional slot with Include false is skipped entirely and counts as valid.
		/// </summary>
		private bool ValidateDataSource(OutputMessages output)
		{
			bool validSlot = true;
			if (!Include)
			{
				// validSlot becomes false only when the node is excluded and the matching slot is
				// optional; a required slot is validated even if Include is false.
				validSlot = !((LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == LayoutSlotName)).Optional;
			}
			//A slot that will not be included is not validated
			if (!validSlot)
			{
				return true;
			}

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.SDT:
					if (String.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					// The generated name may contain only ASCII letters, digits and underscores,
					// so "Order_Total1" passes and "Order-Total" fails.
					if (!Regex.IsMatch(VariableName, @"^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
			}
			return true;
		}

		#endregion

		#region Layout template actions

		/// <summary>
		/// Rewrites the template nodes selected by the slot's VariableXpathSearchExpression. An
		/// excluded optional slot has its nodes removed; otherwise each node is pointed at this
		/// node's value, labelled with Description, and given SDT control details when needed.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(LayoutSlotName))
			{
				return;
			}

			LayoutDefinitionVariableNode slot = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == LayoutSlotName);
			XmlNodeList result = xml.SelectNodes(slot.VariableXpathSearchExpression);

			if (slot.Optional && !Include)
			{
				// Matches are copied to a list first so the XPath node list is not enumerated
				// while nodes are being detached from the document.
				List<XmlNode> forRemoval = new List<XmlNode>();

				foreach (XmlNode entry in result)
				{
					forRemoval.Add(entry);
				}

				foreach (XmlNode node in forRemoval)
				{
					node.ParentNode.RemoveChild(node);
				}
			}
			else
			{
				foreach (XmlNode node in result)
				{
					// Expects every matched node to already carry an "attribute" XML attribute;
					// labelCaption, by contrast, is created when missing.
					node.Attributes["attribute"].Value = GetAttributeValue();

					if (node.Attributes["labelCaption"] == null)
					{
						XmlAttribute attribute = xml.OwnerDocument.CreateAttribute("labelCaption");
						node.Attributes.Append(attribute);
					}
					node.Attributes["labelCaption"].Value = this.Description;

					// A grandparent grid means the node renders a grid column, and those columns
					// are marked read-only.
					if (this.Parent.Parent is BaseGridNode)
					{
						WebLayoutHelper.SetProperty(node, "readonly", true.ToString());
					}

					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						WebLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("SDTControlName"));

						// Inside a grid the path comes from GetFieldSpecifier, which inserts
						// "Item(0)." at collection levels; outside a grid the stored
						// FieldSpecifier is used unchanged.
						if (this.Parent.Parent is BaseGridNode)
						{
							WebLayoutHelper.SetProperty(node, "fieldSpecifier", GetFieldSpecifier());
						}
						else
						{
							WebLayoutHelper.SetProperty(node, "fieldSpecifier", this.FieldSpecifier);
						}
					}
				}
			}
		}

		/// <summary>
		/// Same flow as ApplyTransformation, applied to the HTML form with that form's XPath
		/// expression and property names (AttID, ReadOnly, ControlName, FieldSpecifier). No label
		/// is written here.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(LayoutSlotName))
			{
				return;
			}

			LayoutDefinitionVariableNode slot = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == LayoutSlotName);
			XmlNodeList result = htmlForm.SelectNodes(slot.VariableHTMLXpathSearchExpression);

			if (slot.Optional && !Include)
			{
				List<XmlNode> forRemoval = new List<XmlNode>();

				foreach (XmlNode entry in result)
				{
					forRemoval.Add(entry);
				}

				foreach (XmlNode node in forRemoval)
				{
					node.ParentNode.RemoveChild(node);
				}
			}
			else
			{
				foreach (XmlNode node in result)
				{
					node.Attributes["AttID"].Value = this.GetAttributeValue();

					if (this.Parent.Parent is BaseGridNode)
					{
						WebLayoutHelper.SetProperty(node, "ReadOnly", "True");
					}

					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						WebLayoutHelper.SetProperty(node, "ControlName", this.GetControlNameFromId("SDTControlName"));

						if (this.Parent.Parent is BaseGridNode)
						{
							WebLayoutHelper.SetProperty(node, "FieldSpecifier", GetFieldSpecifier());
						}
						else
						{
							WebLayoutHelper.SetProperty(node, "FieldSpecifier", this.FieldSpecifier);
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the expression a template placeholder should reference: the attribute name,
		/// "&amp;" plus the generated variable name (e.g. "&amp;Price"), or "&amp;" plus the SDT
		/// variable of the enclosing grid or layout content. Any other source throws
		/// NotImplementedException.
		/// </summary>
		private string GetAttributeValue()
		{
			string value;
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					value = this.Attribute.GetName(FormDesignerPart.Model);
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					value = "&" + GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					BaseDesignerNode parentSdtNode = CommonHelpers.GetParentSDTNode(this);
					value = "&" + GetVariableSDT(parentSdtNode);
					break;
				default:
					throw new NotImplementedException(Messages.LayoutVariableSourceNotSupported);
			}
			return value;
		}

		/// <summary>
		/// A grid supplies its grid SDT variable; any other node is cast to LayoutContentNode.
		/// </summary>
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{

			if (baseDesignerNode is BaseGridNode)
			{
				return ((BaseGridNode)(baseDesignerNode)).GridSDTVariableName();
			}
			return ((LayoutContentNode)(baseDesignerNode)).GetSDTVariableName();
		}

		/// <summary>
		/// Maps the slot's own placeholder variable ("&amp;" plus the slot's generated name) to
		/// this node's expression. Dictionary.Add throws if the same slot variable is added twice
		/// to a map. For example, SDT variable "OrderSdt" with FieldSpecifier "Name" maps to
		/// "&amp;OrderSdt.CurrentItem.Name" inside a grid and to "&amp;OrderSdt.Name" outside one.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!String.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode slot = (LayoutDefinitionVariableNode)(layoutNode.Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == LayoutSlotName));

				if (!slot.Optional || Include)
				{

					if (Source == DynamicLayoutVariableSourceEnum.Variable || Source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						variableNameMap.Add("&" + slot.GetVariableNameFromId("Variable"),
							GetAttributeValue());
					}
					else if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						BaseDesignerNode parentSDTNode = CommonHelpers.GetParentSDTNode(this);
						string varAttString = "&" + GetVariableSDT(parentSDTNode);

						if (this.Parent.Parent is BaseGridNode)
						{
							variableNameMap.Add("&" + slot.GetVariableNameFromId("Variable"),
								varAttString + ".CurrentItem." + FieldSpecifier);
						}
						else
						{
							variableNameMap.Add("&" + slot.GetVariableNameFromId("Variable"),
								varAttString + "." + FieldSpecifier);
						}

						// Only SDT-sourced slots register a control name, so the placeholder
						// variable can be rendered through the generated SDT control.
						varAsControlNameMap.Add("&" + slot.GetVariableNameFromId("Variable"),
							GetControlNameFromId("SDTControlName"));
					}
				}
			}
		}
		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Lazy iterator that yields up to three variables in a fixed order: the main variable
		/// (Variable source only), the row selection variable, and the selection summary variable.
		/// Each is typed from the same source as the node.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Variable variable = new Variable(varPart);
				DefineVariableBasedOnBasedOnReference(variable);
				yield return new FormVariable(variable, "Variable");
			}

			if (GenerateRowSelectionVariable)
			{
				Variable rowSelectionVariable = new Variable(varPart);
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
			// The summary variable is produced only when the parent grid lists this node in its
			// selection summary.
			if (grid == null || !grid.ContainsGridItemInSummary(this))
			{
				yield break;
			}

			Variable selectionSummaryVariable = new Variable(varPart);
			if (Source == DynamicLayoutVariableSourceEnum.Attribute)
			{
				selectionSummaryVariable.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}
			else if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				DefineVariableBasedOnBasedOnReference(selectionSummaryVariable);
			}
			else if (Source == DynamicLayoutVariableSourceEnum.SDT)
			{
				DefineVariableBasedOnBasedOnSDTITem(selectionSummaryVariable);
			}
			yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
		}

		#endregion

		/// <summary>
		/// A domain BasedOn sets DomainBasedOn; any other kind is looked up as an attribute, and
		/// the `as` cast leaves null if the object is not an attribute.
		/// </summary>
		public void DefineVariableBasedOnBasedOnReference(Variable var)
		{
			if (BasedOn.BasedOn == BasedOnType.Domain)
			{
				var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, (EntityKey)BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
			}
			else
			{
				var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, (EntityKey)BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}
		}

		/// <summary>
		/// Resolves the SDT item at FieldSpecifier and lets EDBTypeHelper copy its type onto the
		/// variable.
		/// </summary>
		public void DefineVariableBasedOnBasedOnSDTITem(Variable var)
		{
			SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);
			EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtItem);
		}

		/// <summary>
		/// Applies the attribute chosen by the slot's inference to the name, Field, BasedOn and
		/// Attribute properties together, so every source group is pre-filled whichever Source is
		/// active. A primary key pick also sets SelectedKey. The grid then turns on loading from an
		/// attribute when it has a base transaction, and from the data provider when it has a
		/// DataProvider.
		/// </summary>
		internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute inferedAtt;
			bool isPk;

			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out inferedAtt, out isPk);

			if (inferedAtt != null)
			{
				this.CandidateInternalName = inferedAtt.Name;
				this.Field = inferedAtt.Name;
				this.BasedOn = inferedAtt.BasedOn;
				this.Attribute = new KBObjectReference(inferedAtt.BasedOn.ObjKey);

				if (isPk)
				{
					this.SelectedKey = true;
				}
			}

			BaseGridNode grid = this.GetParent<BaseGridNode>();

			if (grid != null)
			{
				if (grid.BaseTrn != null)
				{
					LoadFromAttribute = true;
				}
				if (grid.DataProvider != null)
				{
					this.LoadFromDataProvider = true;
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

		#region Auxiliary Methods

		/// <summary>
		/// A node is rendered when it is included or when its slot is required; this lookup assumes
		/// a matching slot exists.
		/// </summary>
		private bool WillBeIncluded()
		{
			return Include || !((LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == LayoutSlotName)).Optional;
		}

		#endregion

		#region GetDefaultValues methods auxiliars
		/// <summary>
		/// Get the sdt that it takes place in the gridnode
		/// </summary>
		/// <param name="node"></param>
		/// <param name="levelSDT"></param>
		/// <returns></returns>
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			BaseGridNode grid;
			LayoutContentNode layoutContentNode;

			if (node.Parent == null)
			{
				levelSDT = string.Empty;
				return null;
			}

			//obtain layout content node the element takes place
			layoutContentNode = node.Parent as LayoutContentNode;
			//if the layout content has a sdt, take it, level not defined
			if (layoutContentNode.BasedOnSDT != null)
			{
				levelSDT = string.Empty;
				return layoutContentNode.BasedOnSDT;
			}

			//get grid
			grid = node.Parent.Parent as BaseGridNode;
			levelSDT = grid.LevelGridSDT;

			//if the layout content has no sdt, get grid sdt & level
			return grid.GridSDT;
		}

		/// <summary>
		/// Returns null when the reference is null, does not resolve, or resolves to something
		/// other than an SDT.
		/// </summary>
		public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
		{
			if (objref != null)
			{
				Jalnora.Architecture.Common.Objects.KBObject baseDesignerNodeSDT = objref.GetKBObject(FormDesignerPart.Model);
				if (baseDesignerNodeSDT != null)
				{
					if (baseDesignerNodeSDT is Jalnora.Genexus.Common.Objects.SDT)
					{
						return (Jalnora.Genexus.Common.Objects.SDT)baseDesignerNodeSDT;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Walks the SDT structure along the dotted FieldSpecifier and rebuilds the path, adding
		/// "Item(0)." wherever the current level is a collection. For example, "Lines.Qty" with a
		/// collection level Lines becomes "Lines.Item(0).Qty". It returns null when the path ends
		/// on a level or stops early, and throws when a segment is not found.
		/// </summary>
		private string GetFieldSpecifier()
		{
			int i;
			Jalnora.Genexus.Common.Objects.SDT sdt;
			SDTStructurePart structuree;
			string[] sdtItemsName;
			StringBuilder stringBuilder;
			int idLastItem;

			sdt = GetSDTFromReference(SDT);
			structuree = sdt.Parts.Get<SDTStructurePart>();
			sdtItemsName = FieldSpecifier.Split(new char[] { '.' });
			stringBuilder = new StringBuilder();
			idLastItem = 0;
			ISDTStructureItem sdtItem = structuree.Root;

			i = 0;
			while (i < sdtItemsName.Length && sdtItem is SDTLevel)
			{
				SDTLevel level = sdtItem as SDTLevel;
				string variable = sdtItemsName[i];

				if (i > 0)
				{
					stringBuilder.Append(".");
				}

				//Collections are accessed through their first item
				if (level.IsCollection)
				{
					stringBuilder.Append("Item(0)." + variable);
				}
				else
				{
					stringBuilder.Append(variable);
				}

				// Names are compared case-insensitively, and the first match is taken when several
				// items share a name.
				var items = level.Items.Where(it => it.Name.ToLowerInvariant() == variable.ToLowerInvariant());
				if (items.Count() <= 0)
				{
					throw new WebPanelDesignerException(string.Format(Messages.SDTItemIsNotDefined, variable, sdt.Name));
				}
				sdtItem = (ISDTStructureItem)items.ElementAt(0);
				idLastItem = i;
				i++;
			}

			//The field specifier must end in an item, not in a level
			if (sdtItem is SDTLevel)
			{
				return null;
			}
			// A mismatch here means the walk reached a plain item before the path ended, e.g.
			// "Name.Extra" where Name is not a level: idLastItem stays 0 while the path has length
			// 2.
			if (idLastItem != sdtItemsName.Length - 1)
			{
				return null;
			}
			return stringBuilder.ToString();
		}
		#endregion

		#region IGritem members
		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		#endregion
		#region IGridAttributeNode members
		/// <summary>
		/// Grid columns from this node always use the "Attribute_Grid" theme class.
		/// </summary>
		public ClassType Theme
		{
			get
			{
				return new ClassType(FormDesignerPart.Model, "Attribute_Grid");
			}
		}

		/// <summary>
		/// These grid-column members return constants: visible at every breakpoint, never shown in
		/// the selected grid, and without selected or key variable names.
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

		public bool ShowInMedium { get { return true; } }

		public bool ShowInLarge { get { return true; } }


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
		/// Requires all three conditions: a BasedOn set, pointing to an attribute, and
		/// LoadFromAttribute enabled.
		/// </summary>
		public bool ShouldLoadFromAttribute()
		{
			return BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute;
		}
		#endregion

		#region IGridVariableNode Members
		/// <summary>
		/// The generated name for the "Variable" id; ValidateDataSource checks this value against
		/// its character pattern.
		/// </summary>
		public string VariableName
		{
			get
			{
				return GetVariableNameFromId("Variable");
			}
		}

		/// <summary>
		/// Emits Load event code with three cases in order. A data provider grid with
		/// LoadFromDataProvider copies the same-named member, e.g. "&amp;Price = &amp;Item.Price"
		/// when the provider item variable is Item. The SDT source emits nothing. Otherwise an
		/// attribute-based variable gets "&amp;Price = ProductPrice".
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			//Read value from the data provider item
			if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && LoadFromDataProvider)
			{
				// Assumes the data provider item has a member with the same name as this node's
				// generated variable.
				sb.AppendLine(string.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), gridNode.GetVariableNameFromId("DataProviderSdtItem")));
				return;
			}

			if (Source == DynamicLayoutVariableSourceEnum.SDT)
			{
				return;
			}

			//Read value from attribute
			if (BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute && grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
			{
				KBObjectReference attRef = new KBObjectReference((EntityKey)BasedOn.ObjKey);
				// This line starts with a newline, whereas the data provider line ends with one,
				// so callers see both layouts.
				sb.AppendFormat("\r\n&{0} = {1}", GetVariableNameFromId("Variable"), attRef.GetName(FormDesignerPart.Model));
			}
		}

		#endregion

		/// <summary>
		/// Resolved through TypeInfo on every read, so it depends on Source and on the referenced
		/// object.
		/// </summary>
		public Jalnora.Genexus.Common.eDBType DataType
		{
			get
			{
				return this.TypeInfo.Type;
			}
		}

		/// <summary>
		/// Returns the typed object for the current Source: the attribute, the object BasedOn
		/// points to, or the SDT item found at FieldSpecifier.
		/// </summary>
		public Jalnora.Genexus.Common.ITypedObject TypeInfo
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return (Jalnora.Genexus.Common.ITypedObject)this.BasedOn.GetTypedObject(FormDesignerPart.Model);
				}
				else
				{
					return (Jalnora.Genexus.Common.ITypedObject)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), FieldSpecifier);
				}
			}
		}

		/// <summary>
		/// For SDT items this uses only the item's own name, not the full FieldSpecifier path, and
		/// yields an expression only inside a grid, e.g. "&amp;GridSdt.CurrentItem.Qty". Outside a
		/// grid it returns an empty string.
		/// </summary>
		public string ValueExpression
		{
			get
			{
				Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem;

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
					sdtItem = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);

					//Get the grid the element takes place
					BaseGridNode grid;
					grid = GetParent<BaseGridNode>();

					//a variable that is inside a base grid node
					if (grid != null)
					{
						return "&" + grid.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdtItem.Name;
					}
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Gives the attribute's name or the generated variable name; SDT sources return an empty
		/// string.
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
					return this.VariableName;
				}
				else
				{
					// SDT not supported in select group
					return string.Empty;
				}
			}
		}

		/// <summary>
		/// Always read-only, which matches the readonly property ApplyTransformation writes for
		/// grid columns.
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

		/// <summary>
		/// Columns from this node never aggregate, which matches the null AggregationVariableName
		/// above.
		/// </summary>
		public Jalnora.SELDAZO.Common.IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			return Jalnora.SELDAZO.Common.IncludeAggregation_Enum.NoAggregation;
		}
		public override int GetHelpPageId() { return 20899; }
		#region IGridItem Members

		/// <summary>
		/// Explicit implementation that exposes the designer's InternalName through IGridItem.
		/// </summary>
		string IGridItem.InternalName { get { return InternalName; } }

		#endregion
		/// <summary>
		/// Explicit IValidateNode implementation that forwards to the node's own IsValid.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return this.IsValid();
		}
	}
}
