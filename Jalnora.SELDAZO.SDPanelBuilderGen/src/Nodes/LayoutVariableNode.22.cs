/*
 * Represents one variable slot in a dynamic panel layout, filled by a variable, an attribute or a
 * structured data type (SDT) field depending on Source. Every property is stored in the node's
 * property bag. IsVisibleProperty and GetDefaultValue let the designer hide properties and suggest
 * defaults based on Source, any enclosing grid and the layout definition. Methods that need the
 * slot's definition find it by comparing LayoutSlotName with a definition child's InternalName.
 * AddControlsToTransformationMap records how the layout's placeholder maps to this node's
 * expression. ApplyTransformation then rewrites the matching XML nodes, or removes them for an
 * excluded optional slot.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Language;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Core.UI;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.GridNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Properties;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.DesignSystem.WebComponents.Elements;
using Genexus = Artech.Genexus.Common;
using LanviRa.Resources;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// These icon keys are the ones ImageName returns for attribute and variable slots that
	/// WillBeIncluded reports as excluded.
	/// </summary>
	[IconDef("NOT_INCLUDED_ATT", typeof(Icons), "InvisibleAtt")]
	[IconDef("NOT_INCLUDED_VAR", typeof(Icons), "InvisibleVar")]
	[VariableDef("Variable", VariableVisibilityType_Enum.ExportedToComponent, InternalName = "{InternalName}")]
	[NodeDefinition("LayoutVariableNode", false, typeof(Icons), "Variable", InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include", ImageProperties = "Source:Include")]
	internal class LayoutVariableNode: BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		#region Caption and Image
		/// <summary>
		/// Builds the tree caption. It first picks a text by inclusion and Source, then adds the
		/// slot name. For example, an included SDT slot with SDT "Customer", FieldSpecifier "Name"
		/// and LayoutSlotName "Title" gives "Customer.Name (Title)". An excluded slot gives "Not
		/// Included (Title)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string caption = string.Empty;

				if (!this.Include)
				{
					caption = "Not Included";
				}
				else
				{
					DynamicLayoutVariableSourceEnum source = this.Source;

					switch (source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							// Until an attribute is chosen, the caption shows the literal word
							// "Attribute".
							if (Attribute != null)
								caption = this.Attribute.GetName(FormDesignerPart.Model);
							else
								caption = "Attribute";
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							// The SDT.Field form is used only when both the SDT name and
							// FieldSpecifier are non-empty. Otherwise the caption falls back to
							// the base caption.
							if (this.SDT != null && !string.IsNullOrEmpty(SDT.GetName(this.FormDesignerPart.Model)) && !string.IsNullOrEmpty(this.FieldSpecifier))
								caption = string.Format("{0}.{1}", SDT.GetName(this.FormDesignerPart.Model), this.FieldSpecifier);
							else
								caption = base.InternalCaption;
							break;
						// Variable and any other source show the node's InternalName.
						default:
							caption = this.InternalName;
							break;
					}
				}

				if (!string.IsNullOrEmpty(this.LayoutSlotName))
					return string.Format("{0} ({1})", caption, LayoutSlotName);

				return caption;
			}
		}

		public override string ImageName
		{
			get
			{
				// SDT slots always get the SDT icon. Attribute and variable slots get the "not
				// included" icon when WillBeIncluded is false.
				switch (Source) {
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					case DynamicLayoutVariableSourceEnum.Attribute:
						return WillBeIncluded() ? "Attribute" : "NOT_INCLUDED_ATT";
					default:
						return WillBeIncluded() ? "Variable" : "NOT_INCLUDED_VAR";
				}
			}
		}
		#endregion
		#region Basic properties
		/// <summary>
		/// Links this node to its slot in the layout definition. Visibility, validation, inclusion
		/// and transformation all look the definition up by this name.
		/// </summary>
		[ReadOnly(true)]
		[NodePropertyDefinition()]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return base.GetPropertyValue<string>("LayoutSlotName"); }
			set { base.SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Include only has an effect when the slot's definition is optional. A mandatory slot
		/// counts as included even when this is false.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		public bool Include
		{
			get { return base.GetPropertyValue<bool>("Include"); }
			set { base.SetPropertyValue("Include", value); }
		}

		/// <summary>
		/// Written into the layout XML as the labelCaption property. Its default comes from
		/// GetDefaultValue according to Source.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get { return base.GetPropertyValue<string>("Description"); }
			set { base.SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Chooses which of the Variable, Attribute or SDT property groups is visible, validated
		/// and used to build the bound expression.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition()]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return base.GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { base.SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// Visible only inside a grid. InferPropertiesFromDatasource sets it when the definition
		/// prefers the primary key.
		/// </summary>
		[Description("Include In Selection Key")]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        [NodePropertyDefinition()]
		public bool SelectedKey
        {
			get { return base.GetPropertyValue<bool>("SelectedKey"); }
			set { base.SetPropertyValue("SelectedKey", value); }
        }
        #endregion

        #region SDT Fields Definition

		/// <summary>
		/// The default is resolved by SDTHandlingHelper.GetSDTReference from the node's
		/// surroundings, not typed by the user.
		/// </summary>
		[Category("SDT Definition")]
		[KBObjectReferenceSettings(typeof(SDT))]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[ReadOnly(true)]
		public KBObjectReference SDT
		{
			get { return base.GetPropertyValue<KBObjectReference>("SDT"); }
			set { base.SetPropertyValue("SDT", value); }
		}

		[Category("SDT Definition")]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		public string Field
		{
			get { return base.GetPropertyValue<string>("Field"); }
			set { base.SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// The default is Field, prefixed by the SDT package when one exists. For example, package
		/// "Sales" and Field "Total" give "Sales.Total".
		/// </summary>
		[Category("SDT Definition")]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[ReadOnly(true)] //This property is not modifiable by the designer, but is automatically constructed by the designer.
		public string FieldSpecifier
		{
			get { return base.GetPropertyValue<string>("FieldSpecifier"); }
			set { base.SetPropertyValue("FieldSpecifier", value); }
		}

		#endregion

		#region Variable Fields Definition
		[Category("Variable Definition")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Source")]
		public BasedOnReference BasedOn
		{
			get { return base.GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { base.SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// Read by InitializeGridVariable for transaction grids to copy the based-on attribute into
		/// the variable.
		/// </summary>
		[Category("Variable Definition")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool LoadFromAttribute
		{
			get { return base.GetPropertyValue<bool>("LoadFromAttribute"); }
			set { base.SetPropertyValue("LoadFromAttribute", value); }
		}

		/// <summary>
		/// Read by InitializeGridVariable for data provider grids to copy the field of the current
		/// provider item.
		/// </summary>
		[Category("Variable Definition")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool LoadFromDataProvider
		{
			get { return base.GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { base.SetPropertyValue("LoadFromDataProvider", value); }
		}

		[Category("Attribute Definition")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(Genexus.Objects.Attribute), AllowMissingObject = false, AllowNone = false)]
		public KBObjectReference Attribute
		{
			get { return base.GetPropertyValue<KBObjectReference>("Attribute"); }
			set { base.SetPropertyValue("Attribute", value); }
		}

        #endregion

        #region Interfaces implementation
        /// <summary>
        /// Any property name not listed here is visible. The enclosing grid, if any, is looked up
        /// once and shared by the grid-dependent cases.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode gridNode = this.GetParent<BaseGridNode>();

			switch (propertyName)
			{
				case "BasedOn":
				case "VariableName":
					return Source == DynamicLayoutVariableSourceEnum.Variable;

				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;

				// Visible only for a Variable slot based on an attribute, inside a grid that has
				// no DataProvider. BasedOn is read from the supplied property bag rather than from
				// the node.
				case "LoadFromAttribute":
					if (Source == DynamicLayoutVariableSourceEnum.Variable)
					{
						BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
						if (basedOn != null)
                        {
							if (basedOn.BasedOn == BasedOnType.Attribute)
							{
								if (gridNode != null)
								{
									return gridNode.DataProvider == null;
								}
								else
								{
									return false;
								}
							}
                        }
						return false; 
					}

					return false;

				// Visible only for a Variable slot inside a grid with a DataProvider. For
				// attribute-based variables it is therefore never visible together with
				// LoadFromAttribute.
				case "LoadFromDataProvider":
					if (Source == DynamicLayoutVariableSourceEnum.Variable)
					{
						if (gridNode != null)
						{
							return gridNode.DataProvider != null;
						}
						return false;
					}

					return false;

				case "Field":
				case "SDT":
				case "FieldSpecifier":
					return Source == DynamicLayoutVariableSourceEnum.SDT;

				case "Include":
					// The parent is cast to LayoutContentNode to reach the layout definition.
					LayoutDefinitionVariableNode varDefinition = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
					// A slot without a matching definition keeps Include visible. Otherwise
					// Include is shown only for optional slots.
					if (varDefinition == null)
						return true;
					return varDefinition.Optional;

				// Selection keys only make sense within a grid.
				case "SelectedKey":
					return gridNode != null;
			}

			return true;
		}
		#endregion




		#region INodeGetDefaultValue Members

		/// <summary>
		/// Fills value for the properties that have computed defaults and returns true only when
		/// value is non-null. Description for an SDT source yields null, so no default is reported.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			string package;
			KBObjectReference reference;
			BaseGridNode gridNode;
			DynamicLayoutVariableSourceEnum source;

			switch (propertyName)
			{
				case "Description":
					source = this.Source;

					if (source == DynamicLayoutVariableSourceEnum.Variable)
					{
						value = GetDefaultDescriptionForVariable(properties);
					}
					else if (source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						value = GetDefaultDescriptionForAttribute(properties);
					}
					else
					{
						value = null;
					}
					break;

				case "SDT":
					package = string.Empty;
					reference = null;
					// Only the SDT reference is used here. The package name is used by the
					// FieldSpecifier case below.
					SDTHandlingHelper.GetSDTReference(this, out reference, out package);
					value = reference;
					break;

				case "FieldSpecifier":
					SDTHandlingHelper.GetSDTReference(this, out reference, out package);
					// Without a package the specifier is just Field, for example "Total". With
					// package "Sales" it becomes "Sales.Total".
					if (string.IsNullOrEmpty(package))
					{
						value = this.Field;
					}
					else
					{
						value = string.Format("{0}.{1}", package, this.Field);
					}
					break;

				case "Source":
					// The parent must be a LayoutContentNode; the cast throws InvalidCastException
					// otherwise.
					value = ((LayoutContentNode)this.Parent).DefaultSource;
					break;

				case "LoadFromDataProvider":
					gridNode = this.GetParent<BaseGridNode>();

					value = (gridNode != null) && (gridNode.DataProvider != null);

					break;

				// Defaults to true only when the enclosing grid is based on a transaction (BaseTrn
				// set).
				case "LoadFromAttribute":
					gridNode = this.GetParent<BaseGridNode>();
					value = gridNode != null && gridNode.BaseTrn != null;
					break;

				default:
					value = null;
					break;
			}

			// The boolean cases box a non-null value, so they always report a default, even when
			// it is false.
			return value != null;
		}

		#endregion


		/// <summary>
		/// Uses the referenced attribute's contextual title. Without a reference, it uses the
		/// singular form of InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference reference = properties.GetPropertyValue<KBObjectReference>("Attribute");

			if (reference != null)
			{
				Genexus.Objects.Attribute att = reference.GetKBObject(this.FormDesignerPart.Model) as Genexus.Objects.Attribute;
				return att.ContextualTitleProperty;
			}
			else
				return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		/// <summary>
		/// An attribute-based variable takes the attribute's contextual title. A node with no
		/// InternalName gets an empty description. Any other name is singularized and split at
		/// lower-to-upper case changes, so "CustomerName" becomes "Customer Name".
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object description;

			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				Genexus.Objects.Attribute attribute = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey) as Genexus.Objects.Attribute;
				description = attribute.ContextualTitleProperty;
			}
			else if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				description = string.Empty;
			}
			else
			{
				// The regex puts a space only between a lowercase letter and the uppercase letter
				// after it. Digits and runs of capitals are left unsplit.
				description = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
			}

			return description;
		}

		#region IValidateData members
		/// <summary>
		/// An excluded optional slot skips every check and is valid. Otherwise each Source requires
		/// one value. The first missing value adds one error located at this node and returns
		/// false.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool variableInUse = true;
			if (this.Include == false)
			{
				//Include property is only visible when the variable is optional; otherwise, always include it in the layout.
				LayoutDefinitionVariableNode varDefinition = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
				variableInUse = !varDefinition.Optional;
			}

			if (!variableInUse)
				return true;

			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					if (this.BasedOn == null)
                    {
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}

					// Allows only ASCII letters, digits and underscore. "Order_2" passes and
					// "Order-2" fails.
					if (!Regex.IsMatch(this.VariableName, @"^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;

				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;

				case DynamicLayoutVariableSourceEnum.SDT:
					// SDT slots are checked only through FieldSpecifier, because it is what gets
					// written into the layout.
					if (string.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
			}

			return true;
		}
		#endregion

		/// <summary>
		/// Matches the slot's definition, then works on every XML node selected by the definition's
		/// XPath. It either deletes them for an excluded optional slot, or rebinds and records
		/// them.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			var varDefinition = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;

			if (varDefinition.Optional == true && this.Include == false)
			{
				//Delete the node
				var baseInfosToRemove = new List<XmlNode>();

				foreach (XmlNode modifiedBaseInfoNode in xml.SelectNodes(varDefinition.VariableXpathSearchExpression)) 
				{
					baseInfosToRemove.Add(modifiedBaseInfoNode);
				}
				foreach (XmlNode modifiedBaseInfoNode in baseInfosToRemove)
				{
					modifiedBaseInfoNode.ParentNode.RemoveChild(modifiedBaseInfoNode);
				}
			}
			else
			{
				// Each matched node gets its "attribute" rebound to this node's expression and its
				// label set from Description. It is then added to modifiedNodes for the caller.
				foreach (XmlNode modifiedBaseInfoNode in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					modifiedBaseInfoNode.Attributes["attribute"].Value = GetAttributeValue();
					SDLayoutHelper.SetProperty(modifiedBaseInfoNode, "labelCaption", this.Description);

					// Only SDT slots carry a fieldSpecifier property in the XML.
					if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						SDLayoutHelper.SetProperty(modifiedBaseInfoNode, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, this.SDT, this.FieldSpecifier));
					}

					modifiedNodes.Add(modifiedBaseInfoNode);
				}
			}
		}

		/// <summary>
		/// Throws SDPanelDesignerException when no enclosing SDT-defining node exists. Otherwise
		/// the variable name is resolved recursively from that node.
		/// </summary>
		public string GetSDTVariableName()
		{
			BaseDesignerNode sdtSectionNode = SDTHandlingHelper.GetSDTDefinerNode(this);

			if (sdtSectionNode == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.VariableNodeMustExistWithinSDTSection, this.Field));
			}

			return SDTHandlingHelper.GetSDTVariableName_recursive(sdtSectionNode);
		}

		/// <summary>
		/// Builds the expression the layout binds to. Variables and SDTs get an "&amp;" prefix, for
		/// example "&amp;Amount", while attributes use their bare name. Any other source throws.
		/// </summary>
		private string GetAttributeValue()
		{
			string s;
			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					s = "&" + this.GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					s = "&" + GetSDTVariableName();
					break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					s = this.Attribute.GetName(FormDesignerPart.Model);
					break;
				default:
					throw new SDPanelDesignerException(string.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
			}
			return s;
		}

		/// <summary>
		/// Adds an entry only when the slot is included or mandatory. The key is the definition's
		/// own variable with "&amp;" prefixed, and the value is this node's expression.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			var varDefinition = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;

			if (varDefinition.Optional == false || this.Include)
			{
				var variableNameLiteral = "&" + varDefinition.GetVariableNameFromId("Variable");
				// Attribute and variable slots map directly to their bound name.
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute || this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					variableNameMap[variableNameLiteral] = this.GetAttributeValue();
				}
				else if (this.Parent.Parent is BaseGridNode) //GridCell
				{
					SDT sdt = this.SDT.GetKBObject(base.Model) as SDT;
					variableNameMap[variableNameLiteral] = SDTHandlingHelper.GetCurrentItemExpression(this.GetAttributeValue(), sdt, this.FieldSpecifier);
				}
				else
				{
					// Outside a grid the field is appended to the SDT variable, for example
					// "&Customer" and "Name" give "&Customer.Name".
					variableNameMap[variableNameLiteral] = this.GetAttributeValue() + "." + this.FieldSpecifier;
				}

			}
		}

		#region IVariablesGenerator Members

		/// <summary>
		/// Yields at most one variable, and only for a Variable slot. Being an iterator, it does
		/// nothing until enumerated.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(Genexus.Parts.VariablesPart varPart)
		{
			if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
            {
				Genexus.Variable gxVariable = new Genexus.Variable(varPart);

				// A Domain base sets DomainBasedOn. Any other base type is treated as an attribute
				// and sets AttributeBasedOn.
				if (this.BasedOn.BasedOn == BasedOnType.Domain)
				{
					KBObject kbobj = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey);
					gxVariable.DomainBasedOn = kbobj as Genexus.Objects.Domain;
				}
				else
				{
					KBObject kbobj = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey);
					gxVariable.AttributeBasedOn = kbobj as Genexus.Objects.Attribute;
				}


				// Registered under the id "Variable", the same id VariableName and
				// GetAttributeValue resolve through GetVariableNameFromId.
				FormVariable variable = new FormVariable(gxVariable, "Variable");
				yield return variable;
			}
		}

		#endregion
		#region Dynamic Layout Default value for some of the properties

		/// <summary>
		/// This methods performs some complex inference logic in order to sugest defaults from the datasource-properies, 
		/// based on some flags defined in the layout definition.
		/// </summary>
		///
		internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			// Preferences are tried in a fixed order: primary key, description attribute, image
			// attribute, then domain matches. A later one is tried only while nothing has been
			// found.
			AbstractAttribute foundAttribute = null;

			if (varDefinition.PreferPrimaryKey)
			{
				foundAttribute = pkAtt;
				// SelectedKey is set whenever the definition prefers the primary key, even if
				// pkAtt is null and a later preference supplies the attribute.
				this.SelectedKey = true;
			}

			if (foundAttribute == null && varDefinition.PreferDescriptionAttribute)
			{
				foundAttribute = datt;
			}

			if (foundAttribute==null && varDefinition.PreferImageAttribute)
            {
				foundAttribute = iatt;
            }

			if (foundAttribute == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				// First pass: matches a candidate whose own BasedOn key equals the preferred
				// domain key.
				foundAttribute = candidateAttributes.FirstOrDefault(t =>
				{
					var ds = t.BasedOn?.ObjKey;
					return ds == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
				});
			}

			//Fallback. Look for attributes based on a domain.
			if (foundAttribute == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				// Second pass: loads the object each candidate is based on and compares that
				// object's DomainBasedOn key. This finds attributes tied to the domain through
				// another typed object.
				foundAttribute = candidateAttributes.FirstOrDefault(t =>
				{
					var typedObject = t.BasedOn != null ? KBObject.Get(this.FormDesignerPart.Model, t.BasedOn.ObjKey) as Genexus.IDomainTypedObject : null;
					var ds = typedObject?.DomainBasedOn;
					return ds != null && ds.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
				});
			}

			if (foundAttribute != null)
			{
				// A match sets the candidate name, Field, BasedOn and the Attribute reference.
				// Attribute is built from the match's BasedOn key.
				this.CandidateInternalName = foundAttribute.Name;
				this.Field = foundAttribute.Name;
				this.BasedOn = foundAttribute.BasedOn;
				this.Attribute = new KBObjectReference(foundAttribute.BasedOn.ObjKey);
			}
			else
			{
				//fallback. Well, set the candidate name...it may be used in the future
				this.CandidateInternalName = this.Source.ToString();
			}
		}
		#endregion


		/// <summary>
		/// This is useful if this node is optional so it does not stabilish a direct binding with a layout because it is filtered based on the value of "Include"
		/// </summary>
		private bool WillBeIncluded()
		{
			// True when Include is set or the slot's definition is not optional. This is the same
			// rule used by validation, ApplyTransformation and AddControlsToTransformationMap.
			bool variableInUse = this.Include || ((this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode).Optional == false;
			return variableInUse;
		}

		/// <summary>
		/// This node never appears in a selection grid and supplies no selection or grid key
		/// variable names.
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

		public string VariableName
		{
			// Resolves the name registered by GetVariables under the id "Variable".
			get { return this.GetVariableNameFromId("Variable"); }
		}

		/// <summary>
		/// Returns grid initialization code, or an empty string when no case applies. A transaction
		/// grid with LoadFromAttribute yields, for example, "&amp;Amount = InvoiceAmount". A data
		/// provider grid with LoadFromDataProvider yields "&amp;Amount = &amp;Item.Amount", where
		/// Item is the grid's DataProviderSdtItem variable.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder sb = new StringBuilder();

			if (GridType == GridType_Enum.TransactionGrid)
			{
				if (this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute)
				{
					KBObjectReference attributeReference = new KBObjectReference(this.BasedOn.ObjKey);
					sb.AppendLine(string.Format("&{0} = {1}", this.VariableName, attributeReference.GetName(this.FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid)
			{
				if (this.LoadFromDataProvider)
				{
					sb.AppendLine(string.Format("&{0} = &{1}.{0}", this.VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
				}
			}

			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 20899;
		}

		/// <summary>
		/// The explicit interface members simply forward to the base node's InternalName and
		/// IsValid.
		/// </summary>
		string IGridVariableNode.InternalName
		{
			get { return this.InternalName; }
		}

		bool IValidateNode.IsValid()
		{
			return base.IsValid();
		}
	}
}
