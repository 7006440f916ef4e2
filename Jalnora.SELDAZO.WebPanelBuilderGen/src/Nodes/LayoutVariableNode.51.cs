/*
 * Represents one variable slot of a dynamic layout and chooses where its value comes from: a plain
 * variable, a knowledge-base attribute or a field of an SDT, selected by Source. The node's
 * properties feed three outputs: the XML layout and HTML form rewrites in ApplyTransformation and
 * ApplyTransformationToHtmlForm, the name maps filled by AddControlsToTransformationMap, and the
 * variables yielded by GetVariables. Each of these first finds the slot definition whose
 * InternalName equals LayoutSlotName among the layout definition's children. An optional slot
 * whose Include is false is removed or skipped rather than filled. Under a grid, the node also
 * serves the grid through the grid item interfaces, supplying value expressions, row selection and
 * summary variables, and load code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Linq;
using System.Text;
using Artech.Genexus.Common.Objects;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Definition;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.SDT.Collections;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Common.Helpers.Language;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The VariableDef and ControlDef attributes declare the ids Variable,
	/// SelectionSummaryVariable, RowSelectionVariable and SDTControlName that GetVariableNameFromId
	/// and GetControlNameFromId look up below, each with a name template such as S_{InternalName}
	/// built from InternalName.
	/// </summary>
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible=true, CaptionProperties="LayoutSlotName:InternalName", ImageProperties="Source:Include")]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[VariableDef("Variable", VariableVisibilityType_Enum.Hidden, "{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Hidden, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Hidden, "S_{InternalName}", true)]
	[ControlDef("SDTControlName", ControlType_Enum.TextBox, ControlVisibilityType_Enum.Hidden, "SDTLayoutVariable_{InternalName}", true)]
	class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{

		/// <summary>
		/// Builds the tree caption from the data source and appends the slot in parentheses. For an
		/// included SDT source with SDT name Customer, FieldSpecifier Name and slot Title, the
		/// result is "Customer.Name (Title)". An excluded node shows "Not Included (Title)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string internalCaption=string.Empty;
				
				if (!this.Include)
					internalCaption="Not Included";
				else
				{
					switch(Source)
					{
						case DynamicLayoutVariableSourceEnum.SDT:
							// An SDT reference without a name, or an empty FieldSpecifier, falls
							// back to the base caption instead of producing a dangling dot.
							if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(this.FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
							{
								internalCaption = string.Format( "{0}.{1}", SDT.GetName(this.FormDesignerPart.Model), this.FieldSpecifier);
							}
							else
							{
								internalCaption = base.InternalCaption;
							}
						break;
						case DynamicLayoutVariableSourceEnum.Attribute:
							// A missing attribute reference shows the fixed word Attribute instead
							// of resolving a name through a null reference.
							if (Attribute != null)
								internalCaption = this.Attribute.GetName(this.FormDesignerPart.Model);
							else 
								internalCaption="Attribute";
						break;
						default:
							internalCaption = this.InternalName;
						break;
					}
				}
				// An empty slot name means the node fills no slot, and the caption marks it as
				// invisible.
				if (string.IsNullOrEmpty( LayoutSlotName))
				{
					return internalCaption + " (Invisible)";
				}
				return internalCaption + " (" + LayoutSlotName + ")";
			}
		}

		/// <summary>
		/// SDT sources always get the SDT image whatever their inclusion. The attribute and
		/// variable sources show the hidden icon when the slot is excluded or the node has no slot
		/// name.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch(Source)
				{
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";

					case DynamicLayoutVariableSourceEnum.Attribute:
						if (WillBeIncluded() && !string.IsNullOrEmpty(LayoutSlotName))
							return "Attribute";
						else
							return "NOT_INCLUDED_ATT";	
				}
				// Reached for the Variable source and for any other Source value.
				if (WillBeIncluded() && !string.IsNullOrEmpty(LayoutSlotName))
					return "Variable";
				else 
					return "NOT_INCLUDED_VAR";
			}
		}

		/// <summary>
		/// Name of the layout definition slot this node fills. Every slot lookup below compares it
		/// with the definition children's InternalName, and the designer shows it as read-only.
		/// </summary>
		[ReadOnly(true)]
		[NodePropertyDefinition]
		[DefaultValue("")]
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
		/// False drops the node only when its slot is optional. For a required slot, WillBeIncluded
		/// and ValidateDataSource still treat the node as included.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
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
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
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
		/// Selects which of the property groups below is used. IsVisibleProperty shows only the
		/// group matching this value, and most behaviour in the file switches on it.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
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
		/// When no explicit value is set, GetDefaultValue makes this true if the related attribute
		/// is in the base transaction's primary key. IsVisibleProperty shows it only under a grid.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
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

		/// <summary>
		/// When unset, GetDefaultValue takes it from the parent's BasedOnSDT or, failing that, from
		/// the grandparent grid's GridSDT.
		/// </summary>
		[Category("SDT Definition")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[NodePropertyDefinition(NotNull=true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[ReadOnly(true)]
		public Jalnora.Architecture.Common.Objects.KBObjectReference SDT
		{
			get
			{
				return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("SDT");
			}
			set
			{
				SetPropertyValue("SDT", value);
			}
		}

		[Category("SDT Definition")]
		[NodePropertyDefinition(NotNull=true)]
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
		/// Dot-separated path of the field inside the SDT, defaulted from the grid level and Field;
		/// for example, level Items and Field Price give Items.Price. GetFieldSpecifier and
		/// CommonHelpers.GetSDTItem resolve it against the SDT structure.
		/// </summary>
		[Category("SDT Definition")]
		[NodePropertyDefinition(NotNull=true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[BaseDesignerNodeVisibleResolver("Source")]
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
		/// <summary>
		/// Type source for a Variable source. DefineVariableBasedOnBasedOnReference treats Domain
		/// as a domain and every other kind as an attribute key.
		/// </summary>
		[Category("Variable Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition]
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
		/// Combined with an attribute-based BasedOn, this emits an assignment from the attribute in
		/// the grid load code. Its default is true only when an ancestor grid has a data provider.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Variable Definition")]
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

		[Category("Variable Definition")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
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
		
		[Category("Attribute Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone=false, AllowMissingObject=false)]
		public Jalnora.Architecture.Common.Objects.KBObjectReference Attribute
		{
			get
			{
				return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("Attribute");
			}
			set
			{
				SetPropertyValue("Attribute", value);
			}
		}
	
		/// <summary>
		/// Returns a new empty dictionary on every call, so this node contributes no extra grid
		/// control properties.
		/// </summary>
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			var properties = new Dictionary<string, object>();
			return properties;
		}

		#region IGridVariableNode Members

        /// <summary>
        /// A row selection variable is needed only under a grid that uses the new row selection,
        /// for a data type that selection supports, and when HasMultirrow reports a multi-row grid.
        /// The header, pager and selection-system flags it returns are discarded.
        /// </summary>
        public bool GenerateRowSelectionVariable
        {
            get
            {
                BaseGridNode grid = GetParent<BaseGridNode>();

                // DataType resolves TypeInfo, so the source's attribute, BasedOn or SDT item must
                // be resolvable whenever a grid using the new selection is present.
                if(grid != null && grid.ShouldGenerateNewRowSelection() && !EDBTypeHelper.IsSelectionUnsupportedDataType(DataType))
                {
                    bool hasHeader;
                    bool hasPager;
                    bool canUseNewSelectionSytem;

                    return grid.HasMultirrow(out hasHeader, out hasPager, out canUseNewSelectionSytem);
                }
                return false;
            }
        }

		/// <summary>
		/// Name produced from the RowSelectionVariable definition declared on the class.
		/// </summary>
		public string GridRowSelectionVariableName
		{
			get
			{
				return  GetVariableNameFromId("RowSelectionVariable");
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
		/// Properties visibility (GeneXus-like)
		/// </summary>
		/// <param name="propertyName"></param>
		/// <param name="propertyBag"></param>
		/// <returns></returns>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch(propertyName)
			{
				case "VariableName":
				case "LoadFromDataProvider":
				case "LoadFromAttribute":
				case "BasedOn":
					return Source == DynamicLayoutVariableSourceEnum.Variable;

				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;

				case "SDT":
				case "Field":
				case "FieldSpecifier":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
					
				// Include is shown only when the matching slot is optional. If no definition
				// matches LayoutSlotName, the case breaks out and the property stays visible.
				case "Include":
					//Depends on Parent Optional = LayoutSlotName presence
                    {
                        var slotDefinition = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
                        if (slotDefinition != null)
                            return slotDefinition.Optional;
                    }
                    break;
                case "SelectedKey":
                    {
                        // Hidden when the node has no BaseGridNode ancestor.
                        BaseGridNode node = GetParent<BaseGridNode>();
						return node != null;
                    }
				}

				// Every other property, including Include when its slot is not found, stays
				// visible.
				return true;
		}

		/// <summary>
		/// Supplies defaults for the properties that declare default value resolvers. The out value
		/// carries the default, and the early-returning cases report true when value is non-null.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			switch(propertyName)
			{
			case "Source":
			{
				// Source follows the parent layout content node's DefaultSource.
				value = (this.Parent as LayoutContentNode).DefaultSource;
			}
			break;
			case "LoadFromDataProvider":
			case "LoadFromAttribute":
			{
				BaseGridNode grid = GetParent<BaseGridNode>();
				// value is a boxed bool and is never null, so this case always reports true. The
				// default itself is true only when an ancestor grid has a data provider.
				value = grid != null && grid.DataProvider != null;
				return value != null;
			}
			case "SelectedKey":
			{
				LayoutGridNode layoutGrid = GetParent<LayoutGridNode>();
				Jalnora.Genexus.Common.Objects.Attribute relatedAtt = GetRelatedAttribute();
				// The default becomes true only when the related attribute appears by name in the
				// primary key of the root level of the grid's base transaction; otherwise value
				// stays null and false is returned.
				if (relatedAtt != null && layoutGrid != null && layoutGrid.BaseTrn != null)
				{
					Transaction baseTrn = layoutGrid.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;
					if (((TransactionLevel)baseTrn.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
						value = true;
				}
				return value != null;
			}
			case "SDT":
			{
				// The level out value is unused here; only the SDT reference matters.
				value = GetParentSDTAndLevel(this, out string levelEntity);
				return value != null;
			}
			case "FieldSpecifier":
			{
				string levelSDT = string.Empty;
				GetParentSDTAndLevel(this, out levelSDT);

				// A grid level prefix makes the specifier relative to the SDT root. Level Items
				// with Field Price gives Items.Price, and no level gives Field alone.
				if(!string.IsNullOrEmpty(levelSDT))
					value = levelSDT + "." + Field;
				else
					value = Field;
				return value != null;
			}
			case "Description":
			{
				// Only Attribute and Variable sources get a generated description; an SDT source
				// leaves value null.
				DynamicLayoutVariableSourceEnum source = Source;
				
				switch(source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						value = GetDefaultDescriptionForAttribute(properties);
					break;
					case DynamicLayoutVariableSourceEnum.Variable:
						value = GetDefaultDescriptionForVariable(properties);
					break;
					default:
					break;
				}
			}
			break;
			}	
		
			// Source, Description and any unlisted property name end here, where the result is
			// true only while value is still null.
			return value == null;
		}

		/// <summary>
		/// Finds the attribute behind the value: the Attribute reference for an Attribute source,
		/// or the BasedOn attribute for a Variable source. SDT sources and domain-based variables
		/// give null.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
		{
			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
						return KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
					break;
			}
			return null;
		}

		/// <summary>
		/// Reads the supplied property bag rather than this node's properties. It prefers the
		/// attribute's contextual title and otherwise uses the singular form of InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			Jalnora.Architecture.Common.Objects.KBObjectReference attribute = properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("Attribute");
			if (attribute != null)
				return (attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
			return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object returnValue;

			// Variables based on an attribute take that attribute's contextual title.
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				returnValue = ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
			}
			else
			{
				if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
				{
					// The regex inserts a space between each lowercase letter and the uppercase
					// letter that follows it, so a singular name CustomerName becomes "Customer
					// Name".
					returnValue = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
				}
				else
				{
					// An empty InternalName gives an empty description rather than a pluralizer
					// result.
					returnValue = string.Empty;
				}
			}

			return returnValue;
			
		}

		
		#region IValidateNode Members

		protected override bool InternalValidateData(OutputMessages output)
		{
			return ValidateDataSource(output);
		}

		/// <summary>
		/// Validates only nodes that will be emitted; an excluded node in an optional slot is valid
		/// as it stands. Otherwise each source needs its own data: an attribute, a field specifier,
		/// or a BasedOn together with a well-formed variable name. Every failure adds an error
		/// positioned at this node and clears the result, so all problems are reported in one pass.
		/// </summary>
		private bool ValidateDataSource(OutputMessages output)
		{
			bool isValid = true;
			bool willBeIncluded = true;

			if (!Include)
			{
				// A required slot keeps the node included even when Include is false.
				LayoutDefinitionVariableNode slotDefinition = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				willBeIncluded = !slotDefinition.Optional;
			}

			if (!willBeIncluded)
				return isValid;

			switch(this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (this.Attribute == null)
					{
						// Each message takes the slot name and the parent's caption as its format
						// arguments.
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption),
							MessageLevel.Error, new FormDesignerPosition(this)));
						isValid = false;									
					}
				break;
				case DynamicLayoutVariableSourceEnum.SDT:

					if (string.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption),
							MessageLevel.Error, new FormDesignerPosition(this)));
						isValid = false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					if(this.BasedOn != null)
					{
						// The name must be one or more ASCII letters, digits or underscores. For
						// example, Total_2 passes and "Unit Price" fails on the space.
						if (!Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
						{
							output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption),
								MessageLevel.Error, new FormDesignerPosition(this)));
							isValid = false;
						}
					}
					else
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption),
							MessageLevel.Error, new FormDesignerPosition(this)));
						isValid= false;
					}

					break;

			}

			return isValid;
		}

		/// <summary>
		/// The explicit interface member forwards to the node's own IsValid.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return this.IsValid();
		}

		#endregion

		

		#region IDynamicLayoutContentNode Members

		/// <summary>
		/// Rewrites the layout XML for this slot. An excluded optional slot has every element
		/// matched by the slot's XPath removed, and any other slot has each match bound to this
		/// node's value and label. A node with no slot name leaves the XML untouched.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!string.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionVariableNode slotDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
	
				if (slotDefinition.Optional && !Include)
				{
					//We have to remove matched elements in the Xml that matches this variable
					List<XmlNode> nodesToRemove = new List<XmlNode>();

                    // Matches are collected first so that removal does not change the tree while
                    // the XPath selection is still being enumerated.
                    foreach (XmlNode nodeToRemove in xml.SelectNodes(slotDefinition.VariableXpathSearchExpression))
                    {
                        nodesToRemove.Add(nodeToRemove);
                    }

                    foreach (XmlNode node in nodesToRemove)
					{
						node.ParentNode.RemoveChild(node);
					}
				}
				else
				{
					//We have to set readonly = true matched elements in the Xml that matches this variable , and add references to the variable

					foreach (XmlNode node in xml.SelectNodes(slotDefinition.VariableXpathSearchExpression))
					{
						// Matched elements must already carry an attribute named attribute, unlike
						// labelCaption, which is created when absent. The value is the bare
						// attribute name or an & expression from GetAttributeValue.
						node.Attributes["attribute"].Value = this.GetAttributeValue();

						if (node.Attributes["labelCaption"] != null)
							node.Attributes["labelCaption"].Value = this.Description;
						else
						{
							XmlAttribute labelCaptionAttribute = xml.OwnerDocument.CreateAttribute("labelCaption");
							node.Attributes.Append(labelCaptionAttribute);
							labelCaptionAttribute.Value = this.Description;
						}
						// Grid columns are always marked read-only.
						if (this.Parent is BaseGridNode)
							WebLayoutHelper.SetProperty(node, "readonly", true.ToString());

						if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							WebLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("SDTControlName"));
							// Inside a grid, GetFieldSpecifier rewrites the specifier with
							// collection indexes; elsewhere the stored FieldSpecifier is used as
							// is.
							if (this.Parent is BaseGridNode)
								WebLayoutHelper.SetProperty(node, "fieldSpecifier", this.GetFieldSpecifier());
							else
								WebLayoutHelper.SetProperty(node, "fieldSpecifier", this.FieldSpecifier);
						}
					}
				}
			}
		}

		/// <summary>
		/// Applies the same slot rules to the HTML form, using the slot's HTML XPath and the
		/// property names AttID, ReadOnly, ControlName and FieldSpecifier. No label caption is
		/// written here.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!string.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionVariableNode slotDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				
				if (slotDefinition.Optional && !Include)
				{
					//We have to remove matched elements in the Xml that matches this variable
					List<XmlNode> nodesToRemove = new List<XmlNode>();

					// Collected before removal for the same reason as in ApplyTransformation.
					foreach (XmlNode nodeToRemove in htmlForm.SelectNodes(slotDefinition.VariableHTMLXpathSearchExpression))
					{
						nodesToRemove.Add(nodeToRemove);
					}

					foreach (XmlNode node in nodesToRemove)
					{
						node.ParentNode.RemoveChild(node);
					}
				}
				else
				{
					//We have to set readonly = true matched elements in the Xml that matches this variable , and add references to the variable

					foreach (XmlNode node in htmlForm.SelectNodes(slotDefinition.VariableHTMLXpathSearchExpression))
					{
						node.Attributes["AttID"].Value = this.GetAttributeValue();

						if (this.Parent is BaseGridNode)
							WebLayoutHelper.SetProperty(node, "ReadOnly", "True");

						if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							WebLayoutHelper.SetProperty(node, "ControlName", this.GetControlNameFromId("SDTControlName"));
							if (this.Parent is BaseGridNode)
								WebLayoutHelper.SetProperty(node, "FieldSpecifier", this.GetFieldSpecifier());
							else
								WebLayoutHelper.SetProperty(node, "FieldSpecifier", this.FieldSpecifier);
						}
					}
				}
			}
		}


		/// <summary>
		/// Builds the reference written into layouts and name maps. It is &amp; plus the SDT
		/// variable of the nearest SDT parent, &amp; plus this node's variable name, or the bare
		/// attribute name. For an SDT source, the field is not included.
		/// </summary>
		private string GetAttributeValue()
		{
			string value = string.Empty;
			switch(this.Source)
			{
				case DynamicLayoutVariableSourceEnum.SDT:
					BaseDesignerNode sdtParent = CommonHelpers.GetParentSDTNode(this);
					value = "&" + this.GetVariableSDT(sdtParent);
					break;

				case DynamicLayoutVariableSourceEnum.Variable:
					value = "&" + this.GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					value = this.Attribute.GetName(this.FormDesignerPart.Model);
					break;
				default:
					// Any other Source value throws, which stops both layout transformations and
					// the name map.
					throw new NotImplementedException(LanviRa.Resources.Messages.LayoutVariableSourceNotSupported);
			}

			return value;
		}


		/// <summary>
		/// A grid parent supplies its grid SDT variable name. Any other node is cast to
		/// LayoutContentNode, so the argument must be one of these two kinds.
		/// </summary>
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			if(baseDesignerNode is BaseGridNode)
				return ((BaseGridNode)baseDesignerNode).GridSDTVariableName();
			else
				return ((LayoutContentNode)baseDesignerNode).GetSDTVariableName();
		}

		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Maps the slot definition's placeholder, &amp; plus its Variable name, to the expression
		/// this node provides. For example, a slot variable Value and a Variable source named Price
		/// give &amp;Value mapped to &amp;Price. Dictionary.Add throws on a key already present, so
		/// each slot may be added only once per map.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionVariableNode slotDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

				if (slotDefinition.Optional && !Include)
					return;//No node should be generated for this elements.

				if (this.Source == DynamicLayoutVariableSourceEnum.Variable || this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					variableNameMap.Add("&" + slotDefinition.GetVariableNameFromId("Variable"), this.GetAttributeValue());
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					BaseDesignerNode sdtParentSdtNode = CommonHelpers.GetParentSDTNode(this);
					string sdtVariableName = "&" + this.GetVariableSDT(sdtParentSdtNode);

					// Inside a grid the SDT field is read from the current collection item, such
					// as &Orders.CurrentItem.Total; otherwise it is read directly, such as
					// &Orders.Total.
					if (this.Parent.Parent is BaseGridNode)
						variableNameMap.Add("&" + slotDefinition.GetVariableNameFromId("Variable"), sdtVariableName + ".CurrentItem." + this.FieldSpecifier);
					else
						variableNameMap.Add("&" + slotDefinition.GetVariableNameFromId("Variable"), sdtVariableName + "." + this.FieldSpecifier);


					// SDT slots also map the same placeholder to the hidden control named by the
					// SDTControlName definition.
					varAsControlNameMap.Add("&" + slotDefinition.GetVariableNameFromId("Variable"), GetControlNameFromId("SDTControlName"));
				}
			}
		}

		/// <summary>
		/// Lazily yields up to three variables, each tagged with the id that names it. The main
		/// variable comes only for a Variable source, the row selection variable when
		/// GenerateRowSelectionVariable holds, and the selection summary variable when the ancestor
		/// grid lists this item in its summary. The last two copy their type from the attribute,
		/// the BasedOn reference or the SDT item, according to Source.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				//Main variable
				Jalnora.Genexus.Common.Variable varMainSource = new Jalnora.Genexus.Common.Variable(varPart);
				this.DefineVariableBasedOnBasedOnReference(varMainSource);
				yield return new FormVariable(varMainSource, "Variable");
			}

			if (this.GenerateRowSelectionVariable)
			{
				Jalnora.Genexus.Common.Variable varRowSelection = new Jalnora.Genexus.Common.Variable(varPart);
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						// Attribute sources type the variable directly from the referenced
						// attribute, looked up by its entity key.
						varRowSelection.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
						break;
					case DynamicLayoutVariableSourceEnum.Variable:
						this.DefineVariableBasedOnBasedOnReference(varRowSelection);
						break;
					case DynamicLayoutVariableSourceEnum.SDT:
						this.DefineVariableBasedOnBasedOnSDTITem(varRowSelection);
						break;
				}
				yield return new FormVariable(varRowSelection, "RowSelectionVariable");
			}

			BaseGridNode grid = this.GetParent<BaseGridNode>();

			if (grid != null && grid.ContainsGridItemInSummary(this))
			{
				Jalnora.Genexus.Common.Variable varSelectionSummary = new Jalnora.Genexus.Common.Variable(varPart);
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						varSelectionSummary.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
						break;
					case DynamicLayoutVariableSourceEnum.Variable:
						this.DefineVariableBasedOnBasedOnReference(varSelectionSummary);
						break;
					case DynamicLayoutVariableSourceEnum.SDT:
						this.DefineVariableBasedOnBasedOnSDTITem(varSelectionSummary);
						break;
				}
				yield return new FormVariable(varSelectionSummary, "SelectionSummaryVariable");
			}
		}

		/// <summary>
		/// Domain references set DomainBasedOn, and every other BasedOn kind is looked up as an
		/// attribute. BasedOn must be set before this is called.
		/// </summary>
		public void DefineVariableBasedOnBasedOnReference(Jalnora.Genexus.Common.Variable var)
		{
			if (this.BasedOn.BasedOn == BasedOnType.Domain)
			{
				var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
			}
			else
			{
				var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}
		}

		/// <summary>
		/// Resolves the SDT item at FieldSpecifier and lets EDBTypeHelper copy that item's type
		/// onto the variable.
		/// </summary>
		public void DefineVariableBasedOnBasedOnSDTITem(Jalnora.Genexus.Common.Variable var)
		{
			Jalnora.Genexus.Common.Parts.SDT.SDTItem itemSDT = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
			EDBTypeHelper.DefineVariableBasedOnSDTITem(var, itemSDT);
		}

		#endregion

		/// <summary>
		/// Fills the node from the attribute that the slot definition selects out of the key and
		/// candidate attributes. A chosen attribute sets the candidate name, Field, BasedOn and
		/// Attribute, and when the out flag is also set, SelectedKey is turned on. Separately, a
		/// grid ancestor with a base transaction turns on LoadFromAttribute, and one with a data
		/// provider turns on LoadFromDataProvider.
		/// </summary>
		internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute att;
			bool war;
			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out att, out war);
			if (att != null)
			{
				this.CandidateInternalName = att.Name;
				this.Field = att.Name;
				this.BasedOn = att.BasedOn;
				this.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
				if (war)
					this.SelectedKey = true;
			}
			BaseGridNode gridNode = this.GetParent<BaseGridNode>();
			if (gridNode != null)
			{
				if (gridNode.BaseTrn!=null)
					this.LoadFromAttribute = true;
				if (gridNode.DataProvider != null)
					this.LoadFromDataProvider = true;
			}
		}

		/// <summary>
		/// Type code of the resolved TypeInfo, which GenerateRowSelectionVariable checks for
		/// selection support.
		/// </summary>
		public Genexus.Common.eDBType DataType
		{
			get { return this.TypeInfo.Type; }
		}

		/// <summary>
		/// Resolves the typed object by Source: the attribute, the BasedOn typed object, or the SDT
		/// item at FieldSpecifier, which is used for SDT and any other value.
		/// </summary>
		public Jalnora.Genexus.Common.ITypedObject TypeInfo
		{
			get
			{
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
					return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
					return this.BasedOn.GetTypedObject(this.FormDesignerPart.Model);
				return (Jalnora.Genexus.Common.ITypedObject)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
			}
		}

		public string GetEffectiveVariableName()
		{
			return this.VariableName;
		}

		/// <summary>
		/// True when Include is set or the slot is required, so an excluded node counts as absent
		/// only in an optional slot.
		/// </summary>
		private bool WillBeIncluded()
		{
			if (this.Include || !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName)).Optional)
			{
				return true;
			}
			return false;
		}



		/// <summary>
		/// Finds the SDT that owns the field of the given node. It tries the parent's BasedOnSDT
		/// first, with an empty level, and then the grandparent grid's GridSDT with its
		/// LevelGridSDT. A node without a parent gets null and an empty level.
		/// </summary>
		internal Jalnora.Architecture.Common.Objects.KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if ((node.Parent != null))
			{
				LayoutContentNode layoutContentNode = node.Parent as LayoutContentNode;
				if (layoutContentNode.BasedOnSDT != null)
				{
					//Simple search, the parent is a Variable or a Attribute
					levelSDT = string.Empty;
					return layoutContentNode.BasedOnSDT;
				}
				else//Search in the grandparent if is "Grid"
				{
					BaseGridNode baseGridNode = node.Parent.Parent as BaseGridNode;

					levelSDT = baseGridNode.LevelGridSDT;
					return baseGridNode.GridSDT;
				}
			}
			levelSDT = string.Empty;
			return null;
		}

		/// <summary>
		/// Returns null for a null reference, an object that cannot be resolved, or an object that
		/// is not an SDT.
		/// </summary>
		public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
		{
			KBObject sdtObject = null;
			if (objref != null)
			{
				sdtObject = objref.GetKBObject(this.FormDesignerPart.Model);
			}
			if (sdtObject != null)
			{
				if (sdtObject is Jalnora.Genexus.Common.Objects.SDT)
					return (Jalnora.Genexus.Common.Objects.SDT)sdtObject;
			}
			return null;
		}

		/// <summary>
		/// Rewrites FieldSpecifier into an access path that puts Item(0). before each field read
		/// from a collection level. For Orders.Total, with a non-collection root and Orders a
		/// collection, the loop appends Orders and then .Item(0).Total, giving
		/// Orders.Item(0).Total.
		/// </summary>
		private string GetFieldSpecifier()
		{
			Jalnora.Genexus.Common.Objects.SDT sdt = this.GetSDTFromReference(this.SDT);

			SDTStructurePart structure = sdt.Parts.Get<SDTStructurePart>();
		
			string[] levels = this.FieldSpecifier.Split(new char[] { '.' });

			StringBuilder builder = new StringBuilder();
			int lastLevelIndex = 0;
			Genexus.Common.Parts.SDT.ISDTStructureItem item = structure.Root;

			int i;
			// The walk stops as soon as it reaches a plain item, even if parts of the path remain.
			for (i = 0; i < levels.Length && (item is Genexus.Common.Parts.SDT.SDTLevel); i++)
			{
				Genexus.Common.Parts.SDT.SDTLevel level = item as Genexus.Common.Parts.SDT.SDTLevel;
				string field = levels[i];

				if (i > 0)
					builder.Append(".");

				if (level.IsCollection)
					builder.Append(string.Concat("Item(0).", field));
				else
					builder.Append(field);

				// Names match case-insensitively, and an unknown part throws with the part name
				// and the SDT name.
				var matchingItems = level.Items.Where(it => it.Name.ToLowerInvariant() == field.ToLowerInvariant());
				if (matchingItems.Count() <= 0)
					throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.SDTItemIsNotDefined, field, sdt.Name));

				item = (Genexus.Common.Parts.SDT.ISDTStructureItem)matchingItems.ElementAt(0);
				lastLevelIndex = i;
			}

			// A path that ends on a level rather than a field gives null.
			if (item is Genexus.Common.Parts.SDT.SDTLevel)
				return null;

			// Also null when the walk ended early. For Total.Extra, Total is a plain item, so
			// lastLevelIndex stays 0 while the path has two parts.
			if (lastLevelIndex != levels.Length - 1)
				return null;

			return builder.ToString();
		}

		public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}

		#region IGridItem Members

		string IGridItem.InternalName
		{
			get 
			{ 
				return this.InternalName; 
			}
		}

		/// <summary>
		/// Items of this kind always use the Attribute_Grid class.
		/// </summary>
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme
		{
			get
			{
				return new ClassType(this.FormDesignerPart.Model, "Attribute_Grid");
			}
		}

		/// <summary>
		/// The visibility and screen-size flags below are fixed, so this item shows at every size
		/// and is always read-only.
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

        public bool Readonly
		{
			get { return true; }
		}

		/// <summary>
		/// Attribute sources give the attribute's name and Variable sources the variable name; SDT
		/// sources give an empty string.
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
						return this.VariableName;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// This node supplies neither a selected-variable name nor a grid key variable name; both
		/// return null.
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
		/// Expression for the value in generated code. It is the attribute name, or &amp; plus the
		/// variable name, or, for an SDT under a grid, &amp; plus the grid's SDTVariable name,
		/// .CurrentItem. and the item name, such as &amp;Orders.CurrentItem.Total. An SDT source
		/// outside a grid gives an empty string.
		/// </summary>
		public string ValueExpression
		{
			get 
			{

				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
				}
				else if(this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return "&" + this.VariableName;
				}
				else
				{
					Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem = (Genexus.Common.Parts.SDT.SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);

					BaseGridNode grid = this.GetParent<BaseGridNode>();

					if (grid != null)
					{
						return "&" + grid.GetVariableNameFromId("SDTVariable") + ".CurrentItem."+sdtItem.Name;
					}
				}

				return string.Empty;
			}
		}

		#endregion

		#region IGridAttributeNode Members


		/// <summary>
		/// True only for a variable based on an attribute with LoadFromAttribute set, the same test
		/// the load code below applies.
		/// </summary>
		public bool ShouldLoadFromAttribute()
		{
			return this.BasedOn != null && 
				   this.BasedOn.BasedOn == BasedOnType.Attribute && 
				   this.LoadFromAttribute;							  
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 20899;
		}

		/// <summary>
		/// Name from the Variable definition, shared by the main variable in GetVariables,
		/// EffectiveVarAttName and ValueExpression.
		/// </summary>
		public string VariableName
		{
			get
			{
				return GetVariableNameFromId("Variable");
			}
		}

		/// <summary>
		/// Writes the load code for the variable. Data provider grids copy the value from the
		/// provider's SDT item, for example "&amp;Price = &amp;Item.Price". Other grids assign the
		/// based-on attribute when LoadFromAttribute is set. A null BasedOn skips that second
		/// branch.
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type,BaseGridNode gridNode, StringBuilder sb)
		{
			if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && this.LoadFromDataProvider)
			{
				// The same name serves as both the variable and the member read from the grid's
				// DataProviderSdtItem variable, so that item must have a member with the
				// variable's name.
				sb.AppendLine(string.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), gridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}
			else if (this.Source != DynamicLayoutVariableSourceEnum.SDT && this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute && grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
			{
				// A reference rebuilt from the BasedOn key supplies the attribute's name. Unlike
				// the first branch, which ends its line, this one puts the line break before the
				// statement.
				KBObjectReference basedOnReference = new KBObjectReference(this.BasedOn.ObjKey);
				//Example &State = State
				sb.AppendFormat("\r\n&{0} = {1}", this.GetVariableNameFromId("Variable"), basedOnReference.GetName(this.FormDesignerPart.Model));
			}
		}
	}
}
