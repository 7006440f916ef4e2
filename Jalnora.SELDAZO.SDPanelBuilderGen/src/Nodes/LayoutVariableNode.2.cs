/*
 * Models one variable slot of a dynamic layout, whose value comes from an attribute, a plain
 * variable or an SDT field as chosen by Source. The property grid calls IsVisibleProperty and
 * GetDefaultValue to decide which settings are shown and what they start as. InternalValidateData
 * checks them before generation. Generation then uses GetVariables to declare the variable,
 * ApplyTransformation to rewrite the layout template XML, and AddControlsToTransformationMap to
 * map the slot's template variable to this node's expression. Most members find their slot by
 * matching LayoutSlotName against the layout definition held by the parent, which the code expects
 * to be a LayoutContentNode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Properties;
using System.Xml;
using System.ComponentModel;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutVariableNode", false, "Variable", CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include", ImageProperties = "Source:Include", InternalNameVisible=true)]
    [IconDef("SDT")]
    [IconDef("InvisibleAtt")]
    [IconDef("InvisibleVar")]
    [VariableDef("Variable", VariableVisibilityType_Enum.Public, "{InternalName}", true)]
    internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		#region Properties
		/// <summary>
		/// Builds the tree caption: "Not Included" when excluded, otherwise one chosen by Source,
		/// with the slot name appended in parentheses, e.g. "CustomerName (Title)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string newCaption = null;

				if (Include == false)
				{
					newCaption = "Not Included";
				}
				else
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							newCaption = Attribute != null ? Attribute.GetName(FormDesignerPart.Model) : "Attribute";
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
						{
							// Falls back to the base caption unless both the SDT name and
							// FieldSpecifier are present; otherwise gives e.g.
							// "Order.Customer.Name".
							if (SDT == null || string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) || string.IsNullOrEmpty(FieldSpecifier))
							{
								newCaption = base.InternalCaption;
							}
							else 
							{
								newCaption = SDT.GetName(FormDesignerPart.Model) + "." + FieldSpecifier;
							}
						} break;
						default:
							newCaption = InternalName;
							break;
					}
				}

				if (!string.IsNullOrEmpty(LayoutSlotName))
				{
					newCaption = newCaption + " (" + LayoutSlotName + ")";
				}

				return newCaption;
			}
		}

		/// <summary>
		/// The names returned match the IconDef attributes on the class. Attribute and variable
		/// nodes show an invisible icon when WillBeIncluded is false, but SDT nodes show "SDT"
		/// whether included or not.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
					{
						return WillBeIncluded() ? "Attribute" : "InvisibleAtt";
					}

					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDT";

					default:
					{
						return WillBeIncluded() ? "Variable" : "InvisibleVar";
					}
				}
			}
		}

		#endregion
		#region Generated Properties

		/// <summary>
		/// Key that links this node to its LayoutDefinitionVariableNode; every slot lookup in this
		/// class compares it with the definition child's InternalName.
		/// </summary>
		[NodePropertyDefinition()]
		[ReadOnly(true)]
		[DefaultValue("")]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value);}
        }

		/// <summary>
		/// Only shown when the matching slot is optional (see IsVisibleProperty); an excluded
		/// optional slot is stripped from the layout.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[DefaultValue(true)]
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

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public DynamicLayoutVariableSourceEnum Source
        {
            get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
            set { SetPropertyValue("Source", value); }
        }

		/// <summary>
		/// Set to true by InferPropertiesFromDatasource when the slot prefers the primary key; only
		/// shown inside a grid.
		/// </summary>
		[NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[Description("Include In Selection Key")]
		[DefaultValue(false)]
        public bool SelectedKey
        {
            get { return GetPropertyValue<bool>("SelectedKey"); }
            set { SetPropertyValue("SelectedKey", value); }
        }

        #region SDT-Specific Properties

        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(SDT))]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Source")]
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
		/// Default is recomputed when Field changes; GetDefaultValue prefixes Field with the path
		/// found by the SDT helper.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
        [BaseDesignerNodeVisibleResolver("Source")]
        [ReadOnly(true)]
		[Category("SDT Definition")]
        public string FieldSpecifier
        {
            get { return GetPropertyValue<string>("FieldSpecifier"); }
            set { SetPropertyValue("FieldSpecifier", value); }
        }

        #endregion

        #region Attribute-Based Properties
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Source")]
        [Category("Attribute Definition")]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone=false, AllowMissingObject=false)]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }

		[NodePropertyDefinition]
		[Category("Variable Definition")]
        [BaseDesignerNodeVisibleResolver("Source")]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }

		}

        /// <summary>
        /// Read by InitializeGridVariable to emit a row assignment from the attribute in referenced
        /// grids.
        /// </summary>
        [NodePropertyDefinition]
		[Category("Variable Definition")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Source")]
        public bool LoadFromAttribute
        {
            get { return GetPropertyValue<bool>("LoadFromAttribute"); }
            set { SetPropertyValue("LoadFromAttribute", value); }
        }

        [NodePropertyDefinition]
		[Category("Variable Definition")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Source")]
        public bool LoadFromDataProvider
        {
            get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
            set { SetPropertyValue("LoadFromDataProvider", value); }
        }

        #endregion

        #endregion

        #region Core

        /// <summary>
        /// Names not listed, and an Include slot that cannot be found, fall through to true, so
        /// they stay visible.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode baseGridNode = GetParent<BaseGridNode>();

			switch (propertyName)
			{
                case "Include":
                {
                    // Include is shown only for optional slots; the lookup matches the definition
                    // child whose InternalName equals LayoutSlotName.
                    var layoutDefNode = (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;

                    if (layoutDefNode != null)
                        return layoutDefNode.Optional;
                }
                    break;

                case "LoadFromDataProvider":
                    // Only plain variables inside a grid that has a data provider can load from
                    // it.
                    return Source == DynamicLayoutVariableSourceEnum.Variable && baseGridNode?.DataProvider != null;

                case "SDT":
                case "Field":
                    return Source == DynamicLayoutVariableSourceEnum.SDT;

                case "FieldSpecifier":
					return Source == DynamicLayoutVariableSourceEnum.SDT;

                case "Attribute":
                    return Source == DynamicLayoutVariableSourceEnum.Attribute;

                case "SelectedKey":
                    return baseGridNode != null;

                case "VariableName":
                case "BasedOn":
                    return Source == DynamicLayoutVariableSourceEnum.Variable;

				// Reads BasedOn from the property bag rather than the property, so a value being
				// edited counts. Visible only for attribute-based variables in a grid without a
				// data provider.
				case "LoadFromAttribute":
				{
					if (Source != DynamicLayoutVariableSourceEnum.Variable)
						return false;

                    BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");

                    if (basedOn == null || basedOn.BasedOn != BasedOnType.Attribute)
                        return false;

					return baseGridNode != null && baseGridNode.DataProvider == null;
				}
            }

			return true;
		}

		/// <summary>
		/// Returns true only when a value was produced. Description yields nothing for SDT sources,
		/// so the method returns false there, while the LoadFrom cases box a bool and always return
		/// true.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			switch (propertyName)
			{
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

				case "Source":
				{
					// The parent layout content decides which source new variable nodes start
					// with.
					value = (Parent as LayoutContentNode).DefaultSource;
				}
				break;

				case "SDT":
				{
                        KBObjectReference baseTrn;
						string fieldSpecifier;

						// Only the SDT reference is used here; the field specifier path is
						// ignored.
						SDTHandlingHelper.GetSDTReference(this, out baseTrn, out fieldSpecifier);

						value = baseTrn;
				}
				break;

				case "FieldSpecifier":
				{
                    KBObjectReference baseTrn;
					string fieldSpecifier;

					SDTHandlingHelper.GetSDTReference(this,out baseTrn, out fieldSpecifier);

					// Example: the helper gives "Items" and Field is "Name", so the default is
					// "Items.Name"; with no path it is just "Name".
					if (string.IsNullOrEmpty(fieldSpecifier))
					{
						value = Field;
					}
					else
					{
						value = fieldSpecifier + "." + Field;
					}                        
				}
				break;

				case "LoadFromDataProvider":
				{
					BaseGridNode baseGridNode = GetParent<BaseGridNode>();

					value = baseGridNode != null && baseGridNode.DataProvider != null;
				}
				break;

				case "LoadFromAttribute":
				{
					BaseGridNode baseGridNode = GetParent<BaseGridNode>();

					value = baseGridNode != null && baseGridNode.BaseTrn != null;
				}
				break;
			}

			return value != null;
		}

		/// <summary>
		/// Uses the referenced attribute's contextual title, or the singular of InternalName when
		/// no attribute is set.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference attribute = properties.GetPropertyValue<KBObjectReference>("Attribute");
			
			if (attribute != null)
			{
				return (attribute.GetKBObject(FormDesignerPart.Model) as Attribute).ContextualTitleProperty;
			}

			return Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object description;

			BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");

			// For a variable based on an attribute, the description is that attribute's contextual
			// title.
			if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
			{
                description = (KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey) as Attribute).ContextualTitleProperty;                    
			}
			else if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				description = string.Empty;
			}
			else
			{
				// Singularizes InternalName and then puts a space at every lowercase-to-uppercase
				// boundary, e.g. a singular "CustomerName" becomes "Customer Name".
				description = Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
			}

			return description;
		}


		#endregion

		#region GenerationCode
		/// <summary>
		/// When the slot is optional and excluded, isValid becomes false and the method returns
		/// true early, so the source checks below are skipped. Excluded slots that are not optional
		/// are still checked.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool isValid = true;

			if (!Include)
			{
				isValid = !(((Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode)?.Optional == true);
			}

			if (!isValid)
				return true;

			switch(Source)
			{
				// Each source needs its own defining value; the first missing one adds an error
				// located at this node and fails validation.
				case DynamicLayoutVariableSourceEnum.SDT:
					if(string.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error,new FormDesignerPosition(this)));
						return false;
					}
				break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					if(Attribute == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
				break;
				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					// The variable name may hold only letters, digits and underscores:
					// "Customer_Name1" passes, "Customer Name" fails.
					if (!Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
			}

			return true;
		}

		/// <summary>
		/// Apply layout building logic. This method is called for variable and attribute definition in layout.
		/// Based on inherited definition, translate xml layout node template to be generic.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			// Assumes the slot exists in the layout definition, because Optional and the XPath
			// expression are read from it without a null check.
			var layoutDefNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;

			// Excluded optional slot: every XML node matched by the slot's XPath is removed. They
			// are collected into a list first so the matched set is not changed while it is being
			// enumerated.
			if (layoutDefNode.Optional && Include == false)
			{
				List<XmlNode> xmlNodesToRemove = new List<XmlNode>();

				foreach (XmlNode node in xml.SelectNodes(layoutDefNode.VariableXpathSearchExpression))
				{
					xmlNodesToRemove.Add(node);
				}

				foreach (var node in xmlNodesToRemove)
				{
					node.ParentNode.RemoveChild(node);
				}
			}
			else
			{
				// Otherwise each matched node gets this node's expression in its "attribute" XML
				// attribute and its description as labelCaption, and is recorded in modifiedNodes
				// for the caller.
				foreach (XmlNode node in xml.SelectNodes(layoutDefNode.VariableXpathSearchExpression))
				{
					node.Attributes["attribute"].Value = GetAttributeValue();
					SDLayoutHelper.SetProperty(node, "labelCaption", Description);

					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						// SDT nodes also need the field specifier resolved against the SDT
						// structure.
						SDLayoutHelper.SetProperty(node, "fieldSpecifier", LanviRa.Utils.KBObjectUtils.StructureObject.GetFieldSpecifier(SDTHandlingHelper.GetSDTFromReference(this.FormDesignerPart.Model, SDT), FieldSpecifier));
					}

					modifiedNodes.Add(node);
				}
			}
		}

		/// <summary>
		/// The SDT variable belongs to an enclosing node that defines the SDT; without one the slot
		/// cannot be generated, so an exception naming Field is thrown.
		/// </summary>
		public string GetSDTVariableName()
		{
			var sdtDefNode = SDTHandlingHelper.GetSDTDefinerNode(this) as BaseDesignerNode;

			if (sdtDefNode == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.VariableNodeMustExistWithinSDTSection, Field));
			}

			return SDTHandlingHelper.GetSDTVariableName_recursive(sdtDefNode);
		}

		/// <summary>
		/// Attributes are referenced by bare name, and variables and SDTs by "&amp;" plus the
		/// variable name, e.g. "&amp;Customer". Any other source throws.
		/// </summary>
		private string GetAttributeValue()
		{
			string returnValue;

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
				{
					returnValue = Attribute.GetName(FormDesignerPart.Model);
					break;
				}
				case DynamicLayoutVariableSourceEnum.Variable:
				{
					returnValue = "&" + GetVariableNameFromId("Variable");
					break;
				}
				case DynamicLayoutVariableSourceEnum.SDT:
				{
					returnValue = "&" + GetSDTVariableName();
					break;
				}
				default:
				{
					throw new SDPanelDesignerException(string.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, InternalName));
				}
			}
			return returnValue;
		}

		/// <summary>
		/// Uses the negation of ApplyTransformation's removal condition, so removed slots get no
		/// map entry. The key is the layout definition's own variable ("&amp;" + its name), and the
		/// value is this node's expression; assigning through the indexer overwrites an earlier
		/// entry for the same key.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			var layoutDefNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;

			if (!layoutDefNode.Optional || Include)
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute || Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					variableNameMap["&" + layoutDefNode.GetVariableNameFromId("Variable")] = GetAttributeValue();
				}
				else
				{
					// In a grid, where the grandparent is a BaseGridNode, the helper builds an
					// expression for the current SDT item. Outside a grid the field path is
					// appended directly, e.g. "&Order" plus "Customer.Name" gives
					// "&Order.Customer.Name".
					if(Parent.Parent is BaseGridNode)
					{
						var sdt = SDT.GetKBObject(Model) as SDT;
						variableNameMap["&" + layoutDefNode.GetVariableNameFromId("Variable")] = SDTHandlingHelper.GetCurrentItemExpression(GetAttributeValue(), sdt, FieldSpecifier);
					}
					else
						variableNameMap["&" + layoutDefNode.GetVariableNameFromId("Variable")] = GetAttributeValue() +"."+FieldSpecifier;
				}
			}
		}

		/// <summary>
		/// Declares one variable only for the Variable source. It is based on a domain when BasedOn
		/// says so and on an attribute in every other case. Its id "Variable" is the same one
		/// VariableName and GetAttributeValue resolve.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
		  if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				var domainNode = new Variable(varPart);

				if (BasedOn.BasedOn == BasedOnType.Domain)
				{
					domainNode.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
				}
				else
				{
					domainNode.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
				}

				yield return new FormVariable(domainNode, "Variable");
			}
		}

		/// <summary>
		/// Picks an attribute by the slot's preferences in a fixed order: primary key, description
		/// attribute, image attribute, then the two domain matches. Each later check runs only
		/// while nothing has been chosen. SelectedKey is set whenever the primary key is preferred,
		/// even if pkAtt is null.
		/// </summary>
		internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute attributeToUse = null;
			
			if (varDefinition.PreferPrimaryKey is true)
			{
				attributeToUse = pkAtt;

				this.SelectedKey = true;
			} 

			if (attributeToUse == null && varDefinition.PreferDescriptionAttribute)
			{
				attributeToUse = datt;
			}

			if (attributeToUse == null && varDefinition.PreferImageAttribute)
			{
				attributeToUse = iatt;
			}

			if (attributeToUse == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				// First domain pass: the candidate's own BasedOn key must equal the preferred
				// domain key.
				attributeToUse = candidateAttributes.FirstOrDefault(t => t.BasedOn?.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
			}

			if (attributeToUse == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				// Second domain pass: loads the object the candidate is based on and compares that
				// object's DomainBasedOn key, which finds attributes typed by the domain through
				// another object.
				attributeToUse = candidateAttributes.FirstOrDefault(t =>
				{
					var domainTyped = t.BasedOn != null ? KBObject.Get(this.FormDesignerPart.Model, t.BasedOn.ObjKey) as IDomainTypedObject : null;

					return domainTyped?.DomainBasedOn != null && domainTyped.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
				});
			}

            // The chosen attribute supplies the candidate name, Field and BasedOn. Attribute is
            // set only when BasedOn points to an attribute. With no match, the candidate name is
            // the source name, e.g. "Variable".
            if (attributeToUse != null)
			{
				this.CandidateInternalName = attributeToUse.Name;
				this.Field = attributeToUse.Name;

				//the unique way to set it right is setting basedon here, because changing Attribute will change basedon in the change trigger
				this.BasedOn = attributeToUse.BasedOn;

				if (attributeToUse.BasedOn != null && attributeToUse.BasedOn.BasedOn == BasedOnType.Attribute)
					this.Attribute = new KBObjectReference(attributeToUse.BasedOn.ObjKey);
			}
			else
			{
				this.CandidateInternalName = Source.ToString();
			}
		}
		#endregion

		#region Auxiliar Methods

		/// <summary>
		/// True when Include is set or the slot is mandatory; the matching slot must exist, because
		/// its Optional flag is read directly.
		/// </summary>
		private bool WillBeIncluded()
		{
			return Include || !((Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode).Optional;
		}
#endregion

#region IGridVariableNode Members

		string IGridVariableNode.InternalName
		{
			get { return InternalName; }
		}

		/// <summary>
		/// These grid members are fixed: the node is never shown in the selected grid and exposes
		/// no selected or key variable names.
		/// </summary>
		public bool ShowInSelectedGrid
		{
			get { return false; }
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
        /// Resolves the name generated for the "Variable" id declared by GetVariables.
        /// </summary>
        public string VariableName
        {
            get { return GetVariableNameFromId("Variable"); }
        }

        /// <summary>
        /// Emits the row-initialization code for grids. In a referenced grid with an
        /// attribute-based variable and LoadFromAttribute it gives e.g. "&amp;Price =
        /// ProductPrice". In a data-provider grid with LoadFromDataProvider it gives e.g.
        /// "&amp;Price = &amp;Item.Price". Any other combination returns an empty string.
        /// </summary>
        public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
            StringBuilder rowInitialization = new StringBuilder();

            if (GridType == GridType_Enum.ReferencedGrid && BasedOn.BasedOn == BasedOnType.Attribute)
            {
                if (LoadFromAttribute)
                {
                    KBObjectReference attribute = new KBObjectReference(BasedOn.ObjKey);

                    rowInitialization.AppendLine(string.Format("&{0} = {1}", VariableName, attribute.GetName(this.FormDesignerPart.Model)));
                }
            }
            else if (GridType == GridType_Enum.DataProviderGrid)
            {
                if (LoadFromDataProvider)
                {
                    rowInitialization.AppendLine(string.Format("&{0} = &{1}.{0}", VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
                }
            }

            return rowInitialization.ToString();
        }

        #endregion

        public override int GetHelpPageId() => 20899;

        /// <summary>
        /// Forwards to the base node's validation through a BaseDesignerNode-typed reference.
        /// </summary>
        bool IValidateNode.IsValid() => (this as BaseDesignerNode).IsValid();
    }
}
