/*
 * Represents one variable slot of a layout in the panel designer. The slot's value can come from a
 * plain variable, a knowledge-base attribute or an SDT field, and every property is kept in the
 * node's property bag. InferPropertiesFromDatasource fills the initial values from a datasource.
 * IsVisibleProperty and GetDefaultValue then drive the property grid, and InternalValidateData
 * checks the result. During generation, ApplyTransformation rewrites the layout XML nodes that the
 * slot's XPath matches, and AddControlsToTransformationMap records variable-name replacements.
 * Several methods find the slot definition the same way: the parent layout definition child whose
 * InternalName equals LayoutSlotName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Language;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using LanviRa.Utils;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using System.Collections;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two IconDef keys declared here are the image names that ImageName returns for an
	/// excluded variable or attribute. CaptionProperties and ImageProperties list the properties
	/// whose changes affect the caption and the icon.
	/// </summary>
	[VariableDef("Variable", VariableVisibilityType_Enum.Private, "{InternalName}", true)]
	[IconDefAttribute("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDefAttribute("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include", ImageProperties = "Source:Include" )]
	class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		#region Composite properties

		/// <summary>
		/// The caption depends on Source. SDT gives "SdtName.FieldSpecifier" when both parts are
		/// present, Attribute gives the attribute's name, and any other source gives InternalName.
		/// An excluded node shows "Not Included" whatever its source. A non-empty slot name is then
		/// appended, so an SDT Customer with field Name in slot Title reads "Customer.Name
		/// (Title)".
		/// </summary>
		public override string InternalCaption
		{
			get 
			{
				string str = null;

				if (!Include)
				{
					str = "Not Included";
				}
				else
				{
					DynamicLayoutVariableSourceEnum varType = Source;

					if (varType == DynamicLayoutVariableSourceEnum.SDT)
					{
						// If either the SDT name or the field specifier is empty, the caption
						// falls back to the base caption rather than showing a partial dotted
						// path.
						if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
						{
							str = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
						}
						else
						{
							str = base.InternalCaption;
						}
					}
					else if (varType == DynamicLayoutVariableSourceEnum.Attribute)
					{
						if (Attribute != null)
						{
							str = Attribute.GetName(FormDesignerPart.Model);
						}
						else
						{
							str = "Attribute";
						}
					}
					else
					{
						str = InternalName;
					}
				}

				if (string.IsNullOrEmpty(LayoutSlotName))
				{
					return str;
				}
				
				return str + string.Format(" ({0})", LayoutSlotName);
			}
		}
		
		/// <summary>
		/// An SDT source always uses the SDT icon, whether or not the node is included. Attribute
		/// and Variable sources switch to their NOT_INCLUDED key when WillBeIncluded is false.
		/// </summary>
		public override string ImageName
		{
			get
			{
				DynamicLayoutVariableSourceEnum source = Source;
				
				switch (source) 
				{
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (WillBeIncluded())
						{
							return "Attribute";
						}
						return "NOT_INCLUDED_ATT";
				}

				if (WillBeIncluded())
				{
					return "Variable";
				}
				
				return "NOT_INCLUDED_VAR";
			}
		}
		#endregion
		
		#region Properties
		/// <summary>
		/// Read-only in the grid. It links the node to its slot definition by InternalName, and
		/// that lookup is used by the caption, inclusion, visibility and transformation code.
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName");  }
			set { SetPropertyValue("LayoutSlotName", value);  }
		}

		/// <summary>
		/// Shown only when the matching slot definition is optional, or when no definition is found
		/// (see IsVisibleProperty). A mandatory slot is treated as included even when this is
		/// false.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[DefaultValue(true)]
		public bool Include
		{
			get { return GetPropertyValue<bool>("Include"); }
			set { this.SetPropertyValue("Include", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description");  }
			set { SetPropertyValue("Description", value);  }
		}

		/// <summary>
		/// Its default is the parent layout content node's DefaultSource, supplied by
		/// GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// InferPropertiesFromDatasource sets this to true whenever the slot prefers the primary
		/// key. The property is visible only when the node sits under a grid.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Include In Selection Key")]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { this.SetPropertyValue("SelectedKey", value); }
		}
		#endregion

		#region SDT Properties
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition( NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[Category("SDT Definition")]
		public KBObjectReference SDT 
		{ 
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		[NodePropertyDefinition( NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		public string Field
		{
			get { return GetPropertyValue<string>("Field"); }
			set { SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// Derived from Field by GetDefaultValue. When the enclosing SDT has a field path such as
		/// "Items", Field "Name" becomes "Items.Name".
		/// </summary>
		[ReadOnly(true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[NodePropertyDefinition( NotNull = true)]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}
		#endregion

		#region Attribute Properties
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { this.SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// Read by InitializeGridVariable for SDT grids. It defaults to true when the parent grid
		/// has a base transaction.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Variable Definition")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { this.SetPropertyValue("LoadFromAttribute", value); }
		}

		/// <summary>
		/// Read by InitializeGridVariable for data provider grids. It defaults to true when the
		/// parent grid has a data provider.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Variable Definition")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { this.SetPropertyValue("LoadFromDataProvider", value); }
		}

		[NodePropertyDefinition]
		[Category("Attribute Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { this.SetPropertyValue("Attribute", value); }
		}

		#endregion

		#region IVariablesGenerator members

		/// <summary>
		/// Yields a variable only for the Variable source; other sources yield nothing. The
		/// variable is typed from BasedOn: a Datatype reference sets a domain and anything else
		/// sets an attribute. Each `as` cast leaves the field null when the object has a different
		/// type. The id "Variable" is the same one VariableName and GetAttributeValue resolve.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				var variable = new Variable(varPart);

				if (BasedOn.BasedOn == BasedOnType.Datatype)
				{
					variable.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
				}
				else
				{
					variable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
				}

				yield return new FormVariable(variable, "Variable");
			}
		}
		#endregion

		#region IDynamicLayoutContentNode Members

		/// <summary>
		/// Picks one attribute in a fixed priority order: primary key, description attribute, image
		/// attribute, then candidates tied to the preferred domain. Each later step runs only if
		/// every earlier step found nothing, and it is enabled by the slot definition's Prefer
		/// flags.
		/// </summary>
		internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute candidateAttribute = null;
			if (varDefinition.PreferPrimaryKey)
			{
				candidateAttribute = pkAtt;
				this.SelectedKey = true;
			}

			if (candidateAttribute == null && varDefinition.PreferDescriptionAttribute)
			{
				candidateAttribute = datt;
			}

			if (candidateAttribute == null && varDefinition.PreferImageAttribute)
			{
				candidateAttribute = iatt;
			}

			// First domain pass: the candidate's own BasedOn key equals the preferred domain key.
			if (candidateAttribute == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				candidateAttribute = candidateAttributes.FirstOrDefault(t =>
				{
					return t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
				});
			}

			// Second domain pass: load the object the candidate is based on and compare that
			// object's domain with the preferred domain. This catches attributes typed through
			// another attribute.
			if (candidateAttribute == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				candidateAttribute = candidateAttributes.FirstOrDefault(t =>
				{
					var tObject = KBObject.Get(this.FormDesignerPart.Model, t.BasedOn.ObjKey) as IDomainTypedObject;
					if (tObject != null && tObject.DomainBasedOn != null)
						return tObject.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;

					return false;
				});
			}

			// The chosen attribute supplies the name, Field and BasedOn. Attribute is set only
			// when BasedOn points to an attribute. Without a match, the candidate name is the
			// Source enum's name, for example "Variable".
			if (candidateAttribute != null)
			{
				this.CandidateInternalName = candidateAttribute.Name;
				this.Field = candidateAttribute.Name;
				this.BasedOn = candidateAttribute.BasedOn;
				if (candidateAttribute.BasedOn.BasedOn == BasedOnType.Attribute)
				{
					this.Attribute = new KBObjectReference(candidateAttribute.BasedOn.ObjKey);
				}
			}
			else
			{
				this.CandidateInternalName = this.Source.ToString();
			}
		}

		/// <summary>
		/// Include is checked first, so the slot lookup only happens for excluded nodes. Those
		/// count as included again when their slot is not optional.
		/// </summary>
		private bool WillBeIncluded()
		{
			return this.Include || !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName)).Optional;
		}

		#endregion

		#region IGridVariableNode Members
		/// <summary>
		/// These grid members are fixed: the node never shows in a selected grid and supplies no
		/// selected or key variable name.
		/// </summary>
		public bool ShowInSelectedGrid => false;

		public string SelectedVariableName => null;
		public string GridKeyVariableName => null;
		public string VariableName
		{
			get
			{
				return (string)GetVariableNameFromId("Variable");
			}
		}
		/// <summary>
		/// Returns GeneXus assignment text for the grid's load code. In an SDT grid, a variable
		/// based on attribute CustomerName with LoadFromAttribute set gives "&amp;Var =
		/// CustomerName". In a data provider grid with LoadFromDataProvider, and an item variable
		/// named Item, it gives "&amp;Var = &amp;Item.Var". Other grid types give an empty string.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{  
			StringBuilder variableInitialization = new StringBuilder();

			if (GridType == GridType_Enum.SDTGrid)
			{
				if (this.BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
				{
					KBObjectReference asKb = new KBObjectReference(this.BasedOn.ObjKey);
					variableInitialization.AppendLine(string.Format("&{0} = {1}", this.VariableName, asKb.GetName(this.FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid && (LoadFromDataProvider))
			{
				variableInitialization.AppendLine(string.Format("&{0} = &{1}.{0}", this.VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}

			return variableInitialization.ToString();
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 20899;
		}

		#region IGridVariableNode Members
		string IGridVariableNode.InternalName => this.InternalName; 
		#endregion

		#region INodeIsVisibleProperty Members

		/// <summary>
		/// Controls property-grid visibility from the current Source and the node's position in the
		/// tree. Any property name not listed here stays visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "SDT":
				case "Field":
				case "FieldSpecifier":
					return Source == DynamicLayoutVariableSourceEnum.SDT;

				// A missing slot definition leaves Include visible instead of failing on the cast
				// result.
				case "Include":
					{
						var n = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(node => node.InternalName == LayoutSlotName);
						if (n != null)
						{
							return n.Optional;
						} else
						{
							return true;
						}
					}

				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;

				case "SelectedKey":
					{
						var n = GetParent<BaseGridNode>();
						return n != null;
					}

				case "VariableName":
				case "BasedOn":
					return Source == DynamicLayoutVariableSourceEnum.Variable;

				// Shown only for a Variable source based on an attribute, inside a grid that has
				// no data provider. It reads BasedOn from the property bag being edited, not from
				// the stored node value.
				case "LoadFromAttribute":
					{
						if (Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							var propertyValue = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
							if (propertyValue != null && propertyValue.BasedOn == BasedOnType.Attribute)
							{
								var n = GetParent<BaseGridNode>();
								if (n != null)
								{
									return n.DataProvider == null;
								}
							}
						}
						return false;
					}


				// The counterpart of LoadFromAttribute: shown for a Variable source inside a grid
				// that does have a data provider, so at most one of the two is visible.
				case "LoadFromDataProvider":
					{
						if (Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							var n = GetParent<BaseGridNode>();
							if (n != null)
							{
								return n.DataProvider != null;
							}
						}

						return false;
					}

				default: // All other unknown values
					break;
			}

			return true;
		}

		#endregion

		#region INodeGetDefaultValue Members

		/// <summary>
		/// Supplies default values for the properties whose resolvers point here. The result is
		/// true only when a non-null value was produced. Unlisted properties and an SDT source's
		/// Description therefore report no default. The two LoadFrom cases always produce a boxed
		/// bool, so they always report one.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			string sdtFieldPath = string.Empty;
			KBObjectReference sdtReference = null;
			BaseGridNode baseGridParent;

			value = null;

			switch (propertyName)
			{
				case "Description":
					{
						DynamicLayoutVariableSourceEnum source = this.Source;
						if (source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							value = GetDefaultDescriptionForAttribute(properties);
						}
						else if (source == DynamicLayoutVariableSourceEnum.Variable)
						{
							value = this.GetDefaultDescriptionForVariable(properties);
						}
						break;
					}
				case "Source":
					value = (this.Parent as LayoutContentNode).DefaultSource;
					break;
				case "SDT":
					// The helper locates the enclosing SDT reference and its field path; only the
					// reference is used here.
					SDTHandlingHelper.GetSDTReference(this, out sdtReference, out sdtFieldPath);
					value = sdtReference;
					break;
				case "FieldSpecifier":
					SDTHandlingHelper.GetSDTReference(this, out sdtReference, out sdtFieldPath);
					if (!string.IsNullOrEmpty(sdtFieldPath))
					{
						// For example, path "Items" and Field "Name" give "Items.Name". With no
						// path, the bare Field value is used.
						value = sdtFieldPath + "." + properties.GetPropertyValue<string>("Field");
					}
					else
					{
						value = properties.GetPropertyValue<string>("Field");
					}
					break;
				case "LoadFromDataProvider":
					baseGridParent = this.GetParent<BaseGridNode>();
					value = (baseGridParent != null && baseGridParent.DataProvider != null);
					break;
				case "LoadFromAttribute":
					baseGridParent = this.GetParent<BaseGridNode>();
					value = (baseGridParent != null && baseGridParent.BaseTrn != null);
					break;
			}
			return value != null;
		}

		/// <summary>
		/// Uses the attribute's contextual title when an attribute is set. Otherwise it uses the
		/// singular form of InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference candidateAttributeReference = properties.GetPropertyValue<KBObjectReference>("Attribute");

			if (candidateAttributeReference != null)
			{
				var candidateAttribute = candidateAttributeReference.GetKBObject(this.FormDesignerPart.Model) as Attribute;
				return candidateAttribute.ContextualTitleProperty;
			} else { 
				return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
			}
		}

		/// <summary>
		/// An attribute-based variable takes that attribute's contextual title, and an empty
		/// InternalName gives an empty description. Otherwise the singularized name is split at
		/// each lower-to-upper case change, so "CustomerName" becomes "Customer Name".
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object defaultDescription;
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null &&
				 properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				var a = (Attribute)KBObject.Get(this.FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey);
				defaultDescription = a.ContextualTitleProperty;
			}
			else if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				defaultDescription = string.Empty;
			}
			else
			{
				defaultDescription = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
			}
			return defaultDescription;
		}
		#endregion

		#region IValidateNode Members

		bool IValidateNode.IsValid()
		{
			return base.IsValid();
		}

		/// <summary>
		/// Nodes that will not be included skip validation. Each source has one required setting,
		/// and the first failing check adds an error positioned at this node and returns false. For
		/// the Variable source, the name must consist only of ASCII letters, digits and
		/// underscores, so a name containing a space or an accent fails.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			const string found = @"^[A-Za-z0-9_]+$";

			if (!WillBeIncluded())
			{
				return true;
			}

			DynamicLayoutVariableSourceEnum sourceKind = this.Source;

			switch (sourceKind)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute == null)
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn == null)
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
						return false;
					}
					if (!Regex.IsMatch(this.VariableName, found))
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					if (string.IsNullOrEmpty(this.FieldSpecifier))
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
						return false;
					}
					break;
			}
			return true;
		}

		#endregion
		
		#region IDynamicLayoutContentNode Members

		/// <summary>
		/// When the slot is optional and excluded, every XML node matched by the slot's XPath is
		/// removed. In every other case, each matched node is rewritten. It gets the value
		/// reference in its "attribute" attribute and the Description as its label caption, plus
		/// the resolved field specifier for an SDT source. Each rewritten node is added to
		/// modifiedNodes.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)(layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName));
			
			if (varDefinition.Optional && !Include)
			{
				// Matches are collected first, so nodes are removed only after the SelectNodes
				// list has been fully enumerated.
				List<XmlNode> nodesToRemove = new List<XmlNode>();
				foreach (XmlNode node in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					nodesToRemove.Add(node);
				}

				foreach (XmlNode node in nodesToRemove)
				{
					node.ParentNode.RemoveChild(node);
				}
				
			} else {
				// Copy variable nodes
				foreach (XmlNode node in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					node.Attributes["attribute"].Value = this.GetAttributeValue();
					SDLayoutHelper.SetProperty(node, "labelCaption", this.Description);
					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						SDLayoutHelper.SetProperty(node, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, SDT, FieldSpecifier));
					}
					modifiedNodes.Add(node);
				}
			}
		}

		/// <summary>
		/// Searches for the Name of the SDT Variable. This is necessary to calculate the value of the text and image fields
		/// This method will throw an exception if none of the ancestors is a SDT.
		/// </summary>
		/// <returns>Name of the SDT Variable</returns>
		public string GetSDTVariableName()
		{
			BaseDesignerNode n = SDTHandlingHelper.GetSDTDefinerNode(this);
			
			if (n == null)
			{
				throw new Exception.SDPanelDesignerException(string.Format(Messages.VariableNodeMustExistWithinSDTSection, Field));				
			}
			return SDTHandlingHelper.GetSDTVariableName_recursive(n);
		}

		/// <summary>
		/// Builds the reference written into the layout. A variable gives "&amp;" plus its
		/// generated name, an attribute gives its plain name with no ampersand, and an SDT gives
		/// "&amp;" plus the enclosing SDT variable's name. Any other source throws.
		/// </summary>
		private string GetAttributeValue()
		{
			String attribute;
			String variableInternalName;
			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					variableInternalName = "Variable";
					attribute = "&" + this.GetVariableNameFromId(variableInternalName);
					break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					attribute = this.Attribute.GetName(this.FormDesignerPart.Model);
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					attribute = "&" + GetSDTVariableName();
					break;
				default:
					throw new Exception.SDPanelDesignerException(string.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));					
			}
			return attribute;
		}
		#endregion
		#region IGridNode Members

		/// <summary>
		/// Uses the same inclusion rule as ApplyTransformation: optional slots that are excluded
		/// add nothing. The key is "&amp;" plus the slot definition's own variable name, and an
		/// existing entry for that key is overwritten.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			var varDefinition = (LayoutDefinitionVariableNode)(layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName));

			if (!varDefinition.Optional || Include)
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute || Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = GetAttributeValue();
				}
				else
				{
					// An SDT inside a grid is read through its current item. With SDT variable
					// &Items and field Name, this gives "&Items.CurrentItem.Name" in a grid and
					// "&Items.Name" elsewhere.
					if (this.Parent.Parent is BaseGridNode)
					{
						variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = GetAttributeValue() + ".CurrentItem." + FieldSpecifier;
					}
					else
					{
						variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = GetAttributeValue() + "." + FieldSpecifier;
					}
				}
			}

		}

		#endregion
	}
}
