/*
 * Fills one named variable slot of a layout template with a value taken from a plain variable, an
 * attribute or a field of a structured data type, chosen by Source. Every property reads and
 * writes the node's property bag. IsVisibleProperty and GetDefaultValue decide which properties
 * appear and what they start as, based on the source and any enclosing grid. When the layout is
 * expanded, ApplyTransformation rewrites or removes the template XML matched by the slot's
 * definition, and AddControlsToTransformationMap records what the slot's template variable is
 * renamed to. GetVariables and InitializeGridVariable supply the variable declaration and grid
 * load lines.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Artech.Common.Helpers.Language;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.SDPanelBuilderGen.Editors;
using Jalnora.SELDAZO.SDPanelBuilderGen.Layout;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using System.Text.RegularExpressions;
using Artech.Common.Diagnostics;
using Artech.Common.Location;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	[VariableDef("Variable", VariableVisibilityType_Enum.Free, "{InternalName}", true)]
	[NodeDefinition("LayoutVariableNode", false,
		"LanviRa.Resources.Icons, Variable", typeof(Icons),
		InternalNameVisible = true,
		CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include",
		ImageProperties = "Source:Include")]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// Excluded nodes read "Not Included"; otherwise the text depends on Source, and a slot
		/// name is appended in parentheses. For example, an SDT named Customer with FieldSpecifier
		/// Name in slot Title gives "Customer.Name (Title)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string caption;
				if (Include == false)
				{
					caption = "Not Included";
				}
				else
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							if (Attribute == null)
							{
								caption = "Attribute";
							}
							else
							{
								caption = Attribute.GetName(this.FormDesignerPart.Model);
							}
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							// A missing or unnamed SDT, or an empty field specifier, falls back to
							// the base caption.
							if (SDT == null || String.IsNullOrEmpty(SDT.GetName(this.FormDesignerPart.Model)))
							{
								caption = base.InternalCaption;
							}
							else
							{
								if (String.IsNullOrEmpty(FieldSpecifier))
								{
									caption = base.InternalCaption;
								}
								else
								{
									caption = String.Format("{0}.{1}", SDT.GetName(this.FormDesignerPart.Model), FieldSpecifier);
								}
							}
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
						// Variable and any unlisted source show the node's internal name.
						default:
							caption = this.InternalName;
							break;
					}
				}

				if (String.IsNullOrEmpty(LayoutSlotName))
				{
					return caption;
				}

				return caption + " (" + LayoutSlotName + ")";
			}
		}

		/// <summary>
		/// Attribute and Variable sources switch to the not-included icons declared on the class
		/// when WillBeIncluded is false; the SDT source shows the same icon either way.
		/// </summary>
		public override string ImageName
		{
			get
			{
				DynamicLayoutVariableSourceEnum source = this.Source;
				switch (source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (WillBeIncluded())
							return "Attribute";
						else
							return "NOT_INCLUDED_ATT";
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
				}

				if (WillBeIncluded())
					return "Variable";
				else
					return "NOT_INCLUDED_VAR";
			}
		}

		/// <summary>
		/// Key used to find this node's slot definition: several members match it against the
		/// internal names of the template's children.
		/// </summary>
		[NodePropertyDefinition, DefaultValue(""), ReadOnly(true)]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { this.SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// IsVisibleProperty shows this only for optional slots, or for slots with no matching
		/// definition.
		/// </summary>
		[NodePropertyDefinition, DefaultValue(true), BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		public bool Include
		{
			get { return GetPropertyValue<bool>("Include"); }
			set { this.SetPropertyValue("Include", value); }
		}


		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { this.SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// InferPropertiesFromDatasource sets this when the slot prefers the primary key;
		/// IsVisibleProperty shows it only inside a grid.
		/// </summary>
		[Description("Include In Selection Key"), DefaultValue(false), BaseDesignerNodeVisibleResolver("LayoutSlotName"), NodePropertyDefinition]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { this.SetPropertyValue("SelectedKey", value); }
		}

		#region SDT

		[KBObjectReferenceSettings(typeof(SDT)), BaseDesignerNodeDefaultValueResolver("OnParentChange"), ReadOnly(true), BaseDesignerNodeVisibleResolver("Source"), Category("SDT Definition"), NodePropertyDefinition(NotNull = true)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { this.SetPropertyValue("SDT", value); }
		}

		[NodePropertyDefinition(NotNull = true), Category("SDT Definition"), BaseDesignerNodeVisibleResolver("Source")]
		public string Field
		{
			get { return GetPropertyValue<string>("Field"); }
			set { this.SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// GetDefaultValue derives this from Field, prefixed by the SDT module name when there is
		/// one: module Sales and Field Total give "Sales.Total"; with no module the result is just
		/// "Total".
		/// </summary>
		[NodePropertyDefinition(NotNull = true), ReadOnly(true), Category("SDT Definition"), BaseDesignerNodeVisibleResolver("Source"), BaseDesignerNodeDefaultValueResolver("Field")]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { this.SetPropertyValue("FieldSpecifier", value); }
		}


		#endregion SDT

		#region Variable

		[Category("Variable Definition")]
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("Source")]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { this.SetPropertyValue("BasedOn", value); }
		}

		[Category("Variable Definition"), NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseDesignerNodeVisibleResolver("Source")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { this.SetPropertyValue("LoadFromAttribute", value); }
		}

		[Category("Variable Definition"), NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseDesignerNodeVisibleResolver("Source")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { this.SetPropertyValue("LoadFromDataProvider", value); }
		}



		#endregion Variable

		#region Attribute

		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowMissingObject = false, AllowNone = false), Category("Attribute Definition"), BaseDesignerNodeVisibleResolver("Source"), NodePropertyDefinition]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { this.SetPropertyValue("Attribute", value); }
		}


		#endregion Attribute



		/// <summary>
		/// gridNode is the nearest grid ancestor, or null outside a grid. Source-specific
		/// properties appear only for their own source.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode gridNode = this.GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "Attribute":
				{
					return this.Source == DynamicLayoutVariableSourceEnum.Attribute;
				}
				// Shown only for a Variable source based on an attribute inside a grid with no
				// data provider. This makes it the opposite of LoadFromDataProvider for any given
				// grid.
				case "LoadFromAttribute":
				{
					if (Source == DynamicLayoutVariableSourceEnum.Variable)
					{
						BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
						if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute && gridNode != null)
						{
							return gridNode.DataProvider == null;
						}
					}
					return false;
				}
				case "LoadFromDataProvider":
				{
					if (Source == DynamicLayoutVariableSourceEnum.Variable)
					{
						if (gridNode != null && gridNode.DataProvider != null)
						{
							return true;
						}
					}
					return false;
				}
				case "Field":
				case "FieldSpecifier":
				case "SDT":
				{
					return this.Source == DynamicLayoutVariableSourceEnum.SDT;
				}
				case "BasedOn":
				case "VariableName":
				{
					return this.Source == DynamicLayoutVariableSourceEnum.Variable;
				}
				case "SelectedKey":
					return (gridNode != null);
				// The slot definition is found by name; a slot with no definition is treated as
				// optional, so Include stays visible.
				case "Include":
				{
					LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
					if (varDefinition != null)
					{
						return varDefinition.Optional;
					}
					return true;
				}
				default:
				{
					return true;
				}
			}
		}

		/// <summary>
		/// Returns true only when a value was produced. A Description for an SDT source and any
		/// unlisted property give null and false. The two Load flags always produce a boxed bool,
		/// so they report true even when the value is false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			string sdtModuleName = string.Empty;
			KBObjectReference refSDT = null;
			BaseGridNode gridNode;
			switch (propertyName)
			{
				case "Description":
					switch (this.Source)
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
					// The starting source comes from the parent layout content node.
					value = ((this.Parent as LayoutContentNode).DefaultSource);
					break;
				case "SDT":
					SDTHandlingHelper.GetSDTReference(this, out refSDT, out sdtModuleName);
					value = refSDT;
					break;
				case "FieldSpecifier":
					SDTHandlingHelper.GetSDTReference(this, out refSDT, out sdtModuleName);
					if (!string.IsNullOrEmpty(sdtModuleName))
						value = sdtModuleName + "." + properties.GetPropertyValue<string>("Field");
					else
						value = properties.GetPropertyValue<string>("Field");
					break;
				case "LoadFromDataProvider":
					gridNode = this.GetParent<BaseGridNode>();
					value = (gridNode != null && gridNode.DataProvider != null);
					break;
				case "LoadFromAttribute":
					gridNode = this.GetParent<BaseGridNode>();
					value = (gridNode != null && gridNode.BaseTrn != null);
					break;
			}
			return (value != null);
		}

		/// <summary>
		/// Uses the referenced attribute's contextual title; with no attribute, it uses the
		/// singular form of the internal name.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference refAtt = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (refAtt != null)
			{
				return (refAtt.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
			}
			else
			{
				return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
			}
		}

		/// <summary>
		/// A variable based on an attribute takes that attribute's title. Otherwise the singular
		/// internal name gets a space at each lowercase-to-uppercase break. If "CustomerNames"
		/// singularizes to "CustomerName", the result is "Customer Name".
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object defaultDescription;

			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
				defaultDescription = ((Jalnora.Genexus.Common.Objects.Attribute)Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
			else if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
				defaultDescription = string.Empty;
			else
				defaultDescription = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), @"([a-z])([A-Z])", "$1 $2");

			return defaultDescription;
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			// Starts true so that included nodes are always validated; only excluded nodes are
			// checked against the slot definition.
			bool slotIncluded = true;

			if (!Include)
			{
				// When no child of the template has LayoutSlotName as its internal name, the
				// slot counts as optional, as in IsVisibleProperty.
				LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				slotIncluded = varDefinition != null && !varDefinition.Optional;
			}

			// An excluded optional slot has nothing to validate.
			if (slotIncluded == false)
			{
				return true;
			}

			// Each source has one required piece. The first missing piece adds a single error
			// pointing at this node and returns false.
			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					if (this.BasedOn == null)
					{
						output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
						return false;
					}
					// The name must be one or more ASCII letters, digits or underscores: "Total_1"
					// passes, "Total-1" fails.
					if (!System.Text.RegularExpressions.Regex.IsMatch(this.VariableName, @"^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(String.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute == null)
					{
						output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					if (String.IsNullOrEmpty(this.FieldSpecifier))
					{
						output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
						return false;
					}
					break;
			}
			// Unlisted sources, and sources whose checks passed, are valid.
			return true;
		}

		#region IDynamicLayoutQueryPartNode Members

		/// <summary>
		/// The slot definition supplies the XPath that finds the template nodes for this slot. An
		/// optional slot that is excluded has its nodes removed; otherwise each matched node is
		/// filled in and appended to modifiedNodes.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

			if (varDefinition.Optional && !Include)
			{
				// Matches are collected before any removal so that the node list being enumerated
				// is not changed during the loop.
				List<XmlNode> nodesToRemove = new List<XmlNode>();
				foreach (XmlNode varNode in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					nodesToRemove.Add(varNode);
				}

				foreach (XmlNode varNode in nodesToRemove)
				{
					varNode.ParentNode.RemoveChild(varNode);
				}
			}
			else
			{
				foreach (XmlNode varNode in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					// The attribute value takes the form GetAttributeValue builds, and the label
					// becomes this node's Description.
					varNode.Attributes["attribute"].Value = this.GetAttributeValue();
					varNode.SetProperty("labelCaption", this.Description);

					if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						varNode.SetProperty("fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, this.SDT, this.FieldSpecifier));
					}
					modifiedNodes.Add(varNode);
				}
			}
		}

		/// <summary>
		/// Finds the enclosing node that defines the SDT and resolves its variable name through it.
		/// Throws if the node does not sit within such a section.
		/// </summary>
		public string GetSDTVariableName()
		{
			BaseDesignerNode sdtDefiner = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);
			if (sdtDefiner == null)
			{
				throw new SDPanelDesignerException(String.Format(Messages.VariableNodeMustExistWithinSDTSection, this.Field));
			}
			return SDTHandlingHelper.GetSDTVariableName_recursive(sdtDefiner);
		}

		/// <summary>
		/// Gives the name the template should reference. A variable named Total gives "&amp;Total",
		/// an attribute gives its bare name, and an SDT gives "&amp;" plus the SDT variable name.
		/// </summary>
		private string GetAttributeValue()
		{
			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					return "&" + GetVariableNameFromId("Variable");
				case DynamicLayoutVariableSourceEnum.Attribute:
					return Attribute.GetName(this.FormDesignerPart.Model);
				case DynamicLayoutVariableSourceEnum.SDT:
					return "&" + GetSDTVariableName();
				default:
					throw new SDPanelDesignerException(String.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
			}
		}

		/// <summary>
		/// Maps the template's own slot variable, as "&amp;name", to this node's replacement.
		/// Optional excluded slots add no entry. An existing key is overwritten rather than
		/// duplicated.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

			if (varDefinition.Optional && !this.Include)
				return;

			if (this.Source == DynamicLayoutVariableSourceEnum.Attribute || this.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = GetAttributeValue();
			}
			else if (this.Parent.Parent is BaseGridNode)
			{
				variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = GetAttributeValue() + ".CurrentItem." + FieldSpecifier;
			}
			else
			{
				variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = GetAttributeValue() + "." + FieldSpecifier;
			}
		}

		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Lazy iterator: nothing runs until it is enumerated. Only a Variable source yields
		/// anything, and then exactly one FormVariable keyed "Variable".
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			LayoutVariableNode varNode = this;

			if (varNode.Source != DynamicLayoutVariableSourceEnum.Variable)
			{
				yield break;
			}

			// Any BasedOn type other than Domain is resolved as an attribute; the as cast gives
			// null if the object is of a different kind.
			if ((varNode.BasedOn.BasedOn != BasedOnType.Domain))
			{
				Jalnora.Genexus.Common.Variable var = new Jalnora.Genexus.Common.Variable(varPart);
				var.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(varNode.FormDesignerPart.Model, (varNode.BasedOn.ObjKey)) as Jalnora.Genexus.Common.Objects.Attribute;
				yield return (new FormVariable(var, "Variable"));
			}
			else
			{
				Jalnora.Genexus.Common.Variable var = new Jalnora.Genexus.Common.Variable(varPart);
				var.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(varNode.FormDesignerPart.Model, (varNode.BasedOn.ObjKey)) as Jalnora.Genexus.Common.Objects.Domain;
				yield return (new FormVariable(var, "Variable"));
			}
		}

		#endregion

		#region Private

		/// <summary>
		/// Chooses an attribute in a fixed order of preference. The primary key comes first, then
		/// the description attribute, then the image attribute, then an attribute based directly on
		/// the preferred domain, then one whose referenced object is itself based on that domain.
		/// </summary>
		internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute candidateAtt = null;
			if (varDefinition.PreferPrimaryKey)
			{
				candidateAtt = pkAtt;
				// Set whenever the primary key is preferred, even if pkAtt is null and a later
				// preference supplies the attribute.
				this.SelectedKey = true;
			}

			if (candidateAtt == null && varDefinition.PreferDescriptionAttribute)
			{
				candidateAtt = datt;
			}

			if (candidateAtt == null && varDefinition.PreferImageAttribute)
			{
				candidateAtt = iatt;
			}

			if (candidateAtt == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				// First candidate whose BasedOn key equals the preferred domain's key.
				candidateAtt = candidateAttributes.FirstOrDefault(t => t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
			}

			if (candidateAtt == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				//Check if based on domain
				candidateAtt = candidateAttributes.FirstOrDefault(t => { var refObj = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, t.BasedOn.ObjKey) as IDomainTypedObject; return refObj != null && refObj.DomainBasedOn != null && refObj.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey; });
			}


			// The chosen attribute fills the candidate name, Field, BasedOn and an Attribute
			// reference built from the same BasedOn key.
			if (candidateAtt != null)
			{
				this.CandidateInternalName = candidateAtt.Name;
				this.Field = candidateAtt.Name;
				this.BasedOn = candidateAtt.BasedOn;
				this.Attribute = new KBObjectReference(candidateAtt.BasedOn.ObjKey);
			}
			else
			{
				// With no candidate, the source name such as "Attribute" becomes the candidate
				// internal name.
				this.CandidateInternalName = this.Source.ToString();
			}
		}

		/// <summary>
		/// True when included, or when the matching slot is not optional and so cannot be left out.
		/// </summary>
		private bool WillBeIncluded()
		{
			return Include || ((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName)).Optional == false;
		}

		#endregion
		#region IGridAttributeNode Members

		/// <summary>
		/// This node never contributes a selected-grid column or selection variable; both grid
		/// interfaces get constant answers.
		/// </summary>
		public bool ShowInSelectedGrid
		{
			get { return false; }
		}

		public string SelectedVariableName
		{
			get { return null; }
		}

		#endregion

		#region IGridVariableNode Members

		public string GridKeyVariableName
		{
			get { return null; }
		}

		/// <summary>
		/// Name assigned to the node's "Variable" id. It is checked in validation and used in the
		/// grid load lines.
		/// </summary>
		public string VariableName
		{
			get { return this.GetVariableNameFromId("Variable"); }
		}

		string IGridVariableNode.InternalName
		{
			get { return this.InternalName; }
		}

		/// <summary>
		/// Returns assignment lines for loading this variable in a grid, or an empty string for
		/// other grid types and unmet conditions. A flat grid based on an attribute gives
		/// "&amp;Total = CustomerTotal". A data provider grid gives "&amp;Total = &amp;Item.Total",
		/// where Item is the grid's data provider item variable.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder completedTable = new StringBuilder();
			switch (GridType)
			{
				case GridType_Enum.FlatGrid:
					if (BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
					{
						Jalnora.Architecture.Common.Objects.KBObjectReference att = new Jalnora.Architecture.Common.Objects.KBObjectReference(BasedOn.ObjKey);
						completedTable.AppendLine(String.Format("&{0} = {1}", this.VariableName, att.GetName(this.FormDesignerPart.Model)));
					}
					break;
				case GridType_Enum.DataProviderGrid:
					if (LoadFromDataProvider)
					{
						completedTable.AppendLine(String.Format("&{0} = &{1}.{0}", this.VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
					}
					break;
			}

			return completedTable.ToString();

		}


		#endregion

		#region IValidateNode Members

		/// <summary>
		/// Routes the interface check to the base class's validity check.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return base.IsValid();
		}

		#endregion

		#region IHelpableNode Members

		public override int GetHelpPageId()
		{
			return 20899;
		}

		#endregion

	}
}
