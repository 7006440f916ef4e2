/*
 * Ties one slot of a layout definition to a data source for a panel layout: a plain variable, a
 * field of an SDT, or an attribute. Every setting is kept in the node's property bag under its own
 * name. The designer calls IsVisibleProperty, GetDefaultValue and InternalValidateData to drive
 * the property grid, and those string keys must match the ones used by the resolver attributes.
 * The node is joined to its slot by LayoutSlotName, which is matched against InternalName among
 * the parent LayoutContentNode's layout-definition children. At generation time,
 * ApplyTransformation rewrites the layout XML, AddControlsToTransformationMap records the name
 * mappings, GetVariables declares the backing variable, and InitializeGridVariable emits
 * assignment code for grids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.ComponentModel;

using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Common.Helpers.Language;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// Represents a Variable within the layout definition.
	/// </summary>
	[ObjectDesigner.Generator.VariableDef("Variable", ObjectDesigner.Generator.VariableVisibilityType_Enum.Internal, "{InternalName}", true)]
	[ObjectDesigner.Generator.IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[ObjectDesigner.Generator.IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[ObjectDesigner.Interop.NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons),
		InternalNameVisible=true,
		CaptionProperties="LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include",
		ImageProperties="Source:Include")]
	internal class LayoutVariableNode : ObjectDesigner.UDM.BaseDesignerNode, IDynamicLayoutContentNode, ObjectDesigner.Interop.IVariablesGenerator,
	ObjectDesigner.Interop.INodeIsVisibleProperty, ObjectDesigner.Interop.INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode,
	IGridSDTVariableNode, ObjectDesigner.Interop.IValidateNode
	{
		/// <summary>
		/// Builds the tree caption in two steps: a base text chosen by Include and then by Source,
		/// followed by the slot name in parentheses. For example, SDT name "Customer",
		/// FieldSpecifier "Item.Name" and slot "Title" give "Customer.Item.Name (Title)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string caption = String.Empty;

				// An excluded node reads "Not Included" whatever its source is, but it still gets
				// the slot suffix below.
				if (!Include)
				{
					caption = "Not Included";
				}
				else
				{
					DynamicLayoutVariableSourceEnum linkedTo = Source;
					switch (linkedTo)
					{
						case DynamicLayoutVariableSourceEnum.SDT:
						{
							// The SDT name and the field specifier must both be non-empty to build
							// "Sdt.Field"; if either is missing, the caption falls back to the
							// base caption.
							if (this.SDT != null && !string.IsNullOrEmpty(this.SDT.GetName(this.FormDesignerPart.Model)) && !string.IsNullOrEmpty(this.FieldSpecifier))
							{
								// Add the SDT Name on the front
								caption = String.Format("{0}.{1}", this.SDT.GetName(this.FormDesignerPart.Model), this.FieldSpecifier);
							}
							else
							{
								caption = base.InternalCaption;
							}

							break;
						}

						case DynamicLayoutVariableSourceEnum.Attribute:
						{
							if (this.Attribute != null)
							{
								caption = Attribute.GetName(this.FormDesignerPart.Model);
							}
							else
							{
								// Placeholder text shown until an attribute is picked.
								caption = "Attribute";
							}
							break;
						}

						// Fall-through is intentional.
						case DynamicLayoutVariableSourceEnum.Variable:
						// Variable sources, and any other enum value, show the node's own
						// InternalName.
						default:
						{
							caption = InternalName;
							break;
						}
					}
				}

				// With no slot name the caption is returned bare, so "Not Included" stays as it
				// is.
				if (!string.IsNullOrEmpty(LayoutSlotName))
				{
					return caption + " (" + LayoutSlotName + ")";
				}

				return caption;
			}
		}

		/// <summary>
		/// Returns an icon key. The two NOT_INCLUDED_ keys match the IconDef attributes on the
		/// class. The SDT source always gets the same icon, whether or not it is included.
		/// </summary>
		public override string ImageName
		{
			get
			{
				DynamicLayoutVariableSourceEnum linkedTo;

				linkedTo = this.Source;

				switch (linkedTo)
				{
					case DynamicLayoutVariableSourceEnum.SDT:
					{
						return "SDTVariable";
					}

					case DynamicLayoutVariableSourceEnum.Attribute:
					{
						return WillBeIncluded() ? "Attribute" : "NOT_INCLUDED_ATT";
					}

						// Fall-through is intentional.
					case DynamicLayoutVariableSourceEnum.Variable:
					default:
					{
						return WillBeIncluded() ? "Variable" : "NOT_INCLUDED_VAR";
					}
				}
			}
		}

		/// <summary>
		/// SD Panel Name for the variable this node represents.
		/// </summary>
		[ObjectDesigner.Interop.NodePropertyDefinition]
		[ReadOnlyAttribute(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			// Reads and writes go through the node's property bag, keyed by the property name.
			// Renaming a property also means updating the matching case labels in
			// IsVisibleProperty and GetDefaultValue.
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Whether to include this variable in the layout or not.
		/// </summary>
		[ObjectDesigner.Interop.NodePropertyDefinition]
		[ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[DefaultValue(true)]
		public bool Include
		{
			// Editable only when the slot is optional or has no definition; see the "Include" case
			// in IsVisibleProperty.
			get { return GetPropertyValue<bool>("Include"); }
			set { SetPropertyValue("Include", value); }
		}

		/// <summary>
		/// Description to use for this variable in the layout.
		/// </summary>
		[ObjectDesigner.Interop.NodePropertyDefinition]
		[ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			// When no value has been set, the default comes from GetDefaultValue and depends on
			// Source: attribute title, a name-derived text, or none for SDT.
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Get or set the source from which the value of this variable must be pulled when rendering the layout.
		/// </summary>
		[ObjectDesigner.Interop.NodePropertyDefinition]
		[ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			// The default is taken from the parent LayoutContentNode's DefaultSource.
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether to fill the SelectedKey property.
		/// </summary>
		[ObjectDesigner.Interop.NodePropertyDefinition]
		[DefaultValue(false)]
		[ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[System.ComponentModel.Description("Include In Selection Key")]
		public bool SelectedKey
		{
			// InferPropertiesFromDatasource sets this whenever the slot prefers the primary key.
			// It is shown only when the node sits inside a grid.
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		[ObjectDesigner.Interop.NodePropertyDefinition(NotNull=true)]
		[KBObjectReferenceSettings(typeof(SDT))]
		[ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Source")]
		[ReadOnly(true)]
		[ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("SDT Definition")]
		public KBObjectReference SDT
		{
			// Read-only in the grid; its default is resolved through
			// SDTHandlingHelper.GetSDTReference from the enclosing SDT context.
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		[ObjectDesigner.Interop.NodePropertyDefinition(NotNull=true)]
		[ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		public string Field
		{
			// The raw field name. FieldSpecifier's default is built from it, which is why
			// FieldSpecifier declares Field as its default resolver.
			get { return GetPropertyValue<string>("Field"); }
			set { SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// Get the field specifier of the variable within the SDT.
		/// </summary>
		[ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Source")]
		[ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("Field")]
		[Category("SDT Definition")]
		[ReadOnly(true)]
		[ObjectDesigner.Interop.NodePropertyDefinition(NotNull=true)]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}

		/// <summary>
		/// Get the attribute or domain the variable is based on.
		/// </summary>
		[ObjectDesigner.Interop.NodePropertyDefinition]
		[ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		public BasedOnReference BasedOn
		{
			// Tells whether the backing variable is based on an attribute or a domain.
			// GetVariables, InitializeGridVariable and validation all read it.
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// Get or set whether this variable loads its value from the attribute it is based on.
		/// </summary>
		[ObjectDesigner.Interop.NodePropertyDefinition]
		[ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		public bool LoadFromAttribute
		{
			// Defaults to true inside a grid that has a base transaction. It is only shown for
			// attribute-based variables in grids without a data provider.
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		/// <summary>
		/// Get or set whether this variable load its initial value from the data provider,
		/// apart from what is in the grid.
		/// </summary>
		[ObjectDesigner.Interop.NodePropertyDefinition]
		[ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		public bool LoadFromDataProvider
		{
			// Defaults to true inside a grid that has a data provider, so it and LoadFromAttribute
			// are never shown together.
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		[ObjectDesigner.Interop.NodePropertyDefinition]
		[ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Source")]
		[Category("Attribute Definition")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone=false, AllowMissingObject=false)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		#region Visibility

		/// <summary>
		/// Get whether a node property will be visible.
		/// </summary>
		/// <param name="propertyName">Property identifier.</param>
		/// <param name="propertyBag">Container of current values for the node's properties.</param>
		/// <returns>true-yes, false-no.</returns>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Null when the node is not nested in a grid; the SelectedKey and Load* cases depend
			// on this.
			BaseGridNode gridNode = GetParent<BaseGridNode>();

            switch (propertyName)
            {
			    case "SDT":
			    case "Field":
			    case "FieldSpecifier":
			    {
				    // These cases test the node's stored Source, not the value pending in
				    // propertyBag.
				    return (Source == DynamicLayoutVariableSourceEnum.SDT);
			    }

			    case "Attribute":
			    {
				    return (Source == DynamicLayoutVariableSourceEnum.Attribute);
			    }

			    case "BasedOn":
			    case "VariableName":
			    {
				    return (Source == DynamicLayoutVariableSourceEnum.Variable);
                }

			    case "SelectedKey":
			    {
				    return gridNode != null;
			    }

			    case "Include":
			    {
				    // Looks up the slot's definition by name. Include may be edited when no
				    // definition matches or the slot is optional, so a required slot cannot be
				    // turned off.
				    LayoutDefinitionVariableNode varNode = (LayoutDefinitionVariableNode)(from n in (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children where n.InternalName == this.LayoutSlotName select n).FirstOrDefault();
				    return varNode == null || varNode.Optional;
			    }

			    case "LoadFromAttribute":
			    {
				    // Shown only for a variable source that is based on an attribute, inside a
				    // grid with no data provider.
				    if (this.Source != DynamicLayoutVariableSourceEnum.Variable)
				    {
					    return false;
				    }

				    // BasedOn is read from the bag of pending values, so the visibility follows an
				    // edit before it is saved.
				    BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
				    return (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute && gridNode != null && gridNode.DataProvider == null);
			    }

                case "LoadFromDataProvider":
			    {
				    return Source == DynamicLayoutVariableSourceEnum.Variable && gridNode != null && gridNode.DataProvider != null;
			    }

			    default:
			    {
				    // Any property not listed is always visible.
				    return true;
			    }
		    }
		}
		#endregion

		#region Default values

		/// <summary>
		/// Get the default value for a node's property.
		/// </summary>
		/// <param name="propertyName">Property Identifier.</param>
		/// <param name="properties">Container of current values for the node's properties.</param>
		/// <param name="value">Value</param>
		/// <returns>true on success, false otherwise.</returns>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Need to resolve different default values depending on many things.")]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Each case sets value. The method returns true only when value is non-null, so null
			// means "no default". Boxed booleans are never null, so the two Load* cases always
			// report a default.
			string sdtVarName;
			KBObjectReference sdtReference;

			switch (propertyName)
			{
				case "SDT":
				{
					// The helper returns the SDT reference and the SDT variable name as out
					// parameters; this case uses only the reference.
					SDTHandlingHelper.GetSDTReference(this, out sdtReference, out sdtVarName);
					value = sdtReference;
					break;
				}

				case "FieldSpecifier":
				{
					SDTHandlingHelper.GetSDTReference(this, out sdtReference, out sdtVarName);
					if (!string.IsNullOrEmpty(sdtVarName))
					{
						// Prefixes the field with the SDT variable name when there is one:
						// variable "Item" and Field "Name" give "Item.Name". Without one, the
						// field is used alone.
						value = sdtVarName + "." + properties.GetPropertyValue<string>("Field");
					}
					else
					{
						value = properties.GetPropertyValue<string>("Field");
					}
					break;
				}

				case "LoadFromAttribute":
				{
					BaseGridNode baseGridNode = this.GetParent<BaseGridNode>();
					// True only inside a grid whose BaseTrn is set.
					value = baseGridNode != null && baseGridNode.BaseTrn != null;
					break;
				}

				case "LoadFromDataProvider":
				{
					BaseGridNode gridNode = base.GetParent<BaseGridNode>();
					value = (gridNode != null && gridNode.DataProvider != null);
					break;
				}

				case "Description":
				{
					// SDT sources get null here, so no default Description is offered for them.
					if (Source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						value = GetDefaultDescriptionForAttribute(properties);
					}
					else if (Source == DynamicLayoutVariableSourceEnum.Variable)
					{
						value = GetDefaultDescriptionForVariable(properties);
					}
					else
					{
						value = null;
					}
					break;
				}

				case "Source":
				{
					// Comes from the parent's DefaultSource, so a node's default source follows
					// its container.
					value = (this.Parent as LayoutContentNode).DefaultSource;
					break;
				}

				default:
				{
					value = null;
					break;
				}
			}

			return (value != null);
		}

		/// <summary>
		/// Uses the selected attribute's contextual title. With no attribute selected, it falls
		/// back to the singular form of the node's InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference attributeReference;
			attributeReference = properties.GetPropertyValue<KBObjectReference>("Attribute");

			if (attributeReference != null)
			{
				var att = attributeReference.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Attribute;
				return att.ContextualTitleProperty;
			}
            else
            {
                return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
            }
		}

		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object candidateDescription;
			BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
			// Only attribute-based variables take a title from the model. Domain-based variables,
			// or variables with no BasedOn, fall through to the name-based text.
			if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
			{
				var attribute = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey);
				candidateDescription = attribute.ContextualTitleProperty;
			}
			else if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				// An empty string is non-null, so GetDefaultValue still reports a default here.
				candidateDescription = string.Empty;
			}
			else
			{
                // Makes the name singular, then puts a space at each lower-to-upper case change: a
                // singular "CustomerName" becomes "Customer Name".
                candidateDescription = System.Text.RegularExpressions.Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
			}

			return candidateDescription;
		}
		#endregion

		#region Validation

		/// <summary>
		/// Validate current node context data.
		/// </summary>
		/// <param name="output">Validation for error messages.</param>
		/// <returns>true on success, false otherwise.</returns>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Need to resolve different default values depending on many things.")]
		protected override bool InternalValidateData(OutputMessages output)
		{
			// Validation is skipped only for a node that is excluded from an optional slot. An
			// excluded node in a required slot is still checked.
			bool mustValidate = true;

			if (!Include)
			{
				LayoutDefinitionVariableNode varNode = (LayoutDefinitionVariableNode)(from n in (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children where n.InternalName == this.LayoutSlotName select n).FirstOrDefault();
				mustValidate = !varNode.Optional;
			}

			if (!mustValidate)
			{
				return true;
			}

			DynamicLayoutVariableSourceEnum source = Source;

			// Each check stops at the first problem, so at most one error is added per call. The
			// message names the slot and the parent's caption.
			switch (source)
			{
				case DynamicLayoutVariableSourceEnum.SDT:
					// An SDT source needs a field specifier to bind to.
					if (String.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption),
							MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
						return false;
                    }
					break;

                case DynamicLayoutVariableSourceEnum.Variable:
                    // A variable source needs a BasedOn before the name is checked.
                    if (this.BasedOn == null)
                    {
                        output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption),
							MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
						return false;
                    }

					// Variable name should only contain chars and numbers
					if (!System.Text.RegularExpressions.Regex.IsMatch(this.VariableName, "^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption),
							MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
						return false;
					}
                    break;

				case DynamicLayoutVariableSourceEnum.Attribute:
					// An attribute source needs a selected attribute.
					if (Attribute == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption),
							MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
						return false;
					}
				break;
			}

			return true;
		}

		#endregion



		/// <summary>
		/// Finds this node's slot definition and applies its XPath to the layout XML. If the slot
		/// is optional and this node is excluded, every match is removed. Otherwise each match is
		/// rebound to this node's source and label.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			LayoutDefinitionVariableNode varNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
			if (varNode.Optional && !this.Include)
			{
				// The matches are gathered into a list first, so removing nodes does not change
				// the list while it is being enumerated.
				List<XmlNode> toRemove = new List<XmlNode>();
				foreach (XmlNode n in xml.SelectNodes(varNode.VariableXpathSearchExpression))
				{
					toRemove.Add(n);
				}

				foreach (XmlNode n in toRemove)
				{
					n.ParentNode.RemoveChild(n);
				}
			}
			else
			{
				foreach (XmlNode n in xml.SelectNodes(varNode.VariableXpathSearchExpression))
				{
					// Overwrites the XML "attribute" value with the binding from
					// GetAttributeValue, for example "&Name" for a variable or the bare attribute
					// name for an attribute.
					n.Attributes["attribute"].Value = this.GetAttributeValue();

					SDLayoutHelper.SetProperty(n, "labelCaption", this.Description);

					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						// Only SDT sources get a fieldSpecifier property, resolved through the
						// helper from the SDT reference and FieldSpecifier.
						SDLayoutHelper.SetProperty(n, "fieldSpecifier", Helpers.SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, this.SDT, this.FieldSpecifier));
					}
					// Records each rewritten node so the caller knows which ones were touched.
					modifiedNodes.Add(n);
				}
			}
		}

		/// <summary>
		/// Finds the ancestor that defines the SDT and builds the variable name from it
		/// recursively. It throws when the node is not inside such a section.
		/// </summary>
		public string GetSDTVariableName()
		{
			BaseDesignerNode sdtDefinerNode = SDTHandlingHelper.GetSDTDefinerNode(this);

			if (sdtDefinerNode == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.VariableNodeMustExistWithinSDTSection, this.Field));
			}
			return SDTHandlingHelper.GetSDTVariableName_recursive(sdtDefinerNode);
		}

		/// <summary>
		/// Maps Source to the binding text. Variable gives "&amp;" plus the variable name for id
		/// "Variable". SDT gives "&amp;" plus the SDT variable name. Attribute gives the attribute
		/// name with no prefix. Any other value throws.
		/// </summary>
		private string GetAttributeValue()
		{
			string attributeValue;
			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
				{
					attributeValue = "&" + this.GetVariableNameFromId("Variable");
					break;
				}

				case DynamicLayoutVariableSourceEnum.SDT:
				{
					attributeValue = "&" + this.GetSDTVariableName();
					break;
				}

				case DynamicLayoutVariableSourceEnum.Attribute:
				{
					attributeValue = this.Attribute.GetName(this.FormDesignerPart.Model);
					break;
				}
				default:
				{
					throw new SDPanelDesignerException(string.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
				}
			}

			return attributeValue;
		}

		/// <summary>
		/// Maps the slot definition's own variable ("&amp;" plus its "Variable" name) to this
		/// node's binding. Nothing is added for an excluded optional slot.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			LayoutDefinitionVariableNode varNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;

			if (varNode.Optional && !this.Include)
			{
				return;
			}

			if (Source == DynamicLayoutVariableSourceEnum.Attribute || Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				// Attribute and variable sources map straight to the binding text.
				variableNameMap["&" + varNode.GetVariableNameFromId("Variable")] = this.GetAttributeValue();
			}
			else
			{
				if (base.Parent.Parent is BaseGridNode)
				{
					// When the grandparent is a grid, an SDT field goes through the current item.
					// For example "&Items" with field "Name" maps to "&Items.CurrentItem.Name" in
					// a grid and "&Items.Name" outside one.
					variableNameMap["&" + varNode.GetVariableNameFromId("Variable")] = this.GetAttributeValue() + ".CurrentItem." + FieldSpecifier;
				}
				else
				{
					variableNameMap["&" + varNode.GetVariableNameFromId("Variable")] = this.GetAttributeValue() + "." + FieldSpecifier;
				}
			}
		}

		/// <summary>
		/// An iterator, so its body runs only when the caller enumerates it. It yields at most one
		/// variable, and only for a variable source with a BasedOn.
		/// </summary>
		public IEnumerable<ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varPart)
		{
			var node = this as LayoutVariableNode;

			if (node.Source == DynamicLayoutVariableSourceEnum.Variable && node.BasedOn != null)
			{
				Variable var = new Variable(varPart);
				// Any BasedOn kind other than Domain is loaded as an attribute.
				if (node.BasedOn.BasedOn != BasedOnType.Domain)
				{
					var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, node.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else	// Domain
				{
					var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, node.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
                }
                yield return new ObjectDesigner.Generator.FormVariable(var, "Variable");
            }
        }

        /// <summary>
        /// True when Include is set or the slot is required; the result picks the normal or the
        /// not-included icon.
        /// </summary>
        private bool WillBeIncluded()
        {
            return (Include || !((LayoutDefinitionVariableNode)(from n in (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children where n.InternalName == this.LayoutSlotName 
                                    select n).FirstOrDefault()).Optional);
        }

		/// <summary>
		/// Chooses one attribute in priority order: primary key, description attribute, image
		/// attribute, a candidate based directly on the preferred domain, then a candidate whose
		/// based-on object uses that domain.
		/// </summary>
		internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute att = null;
			if (varDefinition.PreferPrimaryKey)
			{
				att = pkAtt;
				// Set whenever the slot prefers the primary key, even if pkAtt is null and a later
				// rule picks the attribute.
				this.SelectedKey = true;
			}

			if (att == null && varDefinition.PreferDescriptionAttribute)
			{
				att = datt;
			}

			if (att == null && varDefinition.PreferImageAttribute)
			{
				att = iatt;
			}

			if (att == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				// First domain pass: compares each candidate's BasedOn key directly with the
				// preferred domain.
				att = candidateAttributes.FirstOrDefault(t => t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
			}

			if (att == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				// Second domain pass: loads the object each candidate is based on, and matches
				// when that object is domain-typed with the preferred domain.
				att = candidateAttributes.FirstOrDefault(t =>
				{
					var typedObject = KBObject.Get(FormDesignerPart.Model, t.BasedOn.ObjKey) as IDomainTypedObject;
					return typedObject != null && typedObject.DomainBasedOn != null
						&& typedObject.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
				});
			}

			if (att != null)
			{
				// The chosen attribute's name becomes the candidate name and the Field, and its
				// BasedOn is copied to this node.
				this.CandidateInternalName = att.Name;
				Field = att.Name;
				this.BasedOn = att.BasedOn;
				Attribute = new KBObjectReference(att.BasedOn.ObjKey);
			}
			else
			{
				// With no match, the candidate name is the Source enum's text, for example
				// "Variable".
				this.CandidateInternalName = Source.ToString();
			}
		}

		#region IGridVariableNode Members

        /// <summary>
        /// Constant values: this node never shows in the selected grid and defines no selection or
        /// key variable.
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
		/// Resolved from the same "Variable" id that GetAttributeValue and GetVariables use, so all
		/// three refer to one variable.
		/// </summary>
		public string VariableName
		{
			get { return this.GetVariableNameFromId("Variable"); }
		}

		/// <summary>
		/// Returns generated assignment lines, or an empty string when nothing applies. A
		/// transaction grid with an attribute-based variable and LoadFromAttribute gives "&amp;Name
		/// = CustomerName". A data provider grid with LoadFromDataProvider gives "&amp;Name =
		/// &amp;SdtItem.Name", where SdtItem is the grid's "DataProviderSdtItem" variable.
		/// </summary>
		public string InitializeGridVariable(
            GridType_Enum GridType, 
            BaseGridNode baseGridNode)
		{
			var sb = new System.Text.StringBuilder();

			if (GridType == GridType_Enum.TransactionGrid)
			{
				if (BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute)
				{
					var att = new KBObjectReference(BasedOn.ObjKey);
					sb.AppendLine(string.Format("&{0} = {1}", VariableName, att.GetName(FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid)
			{
				if (this.LoadFromDataProvider)
				{
					sb.AppendLine(string.Format("&{0} = &{1}.{0}", VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
				}
			}

			return sb.ToString();
		}

		#endregion

		#region HELP

		/// <summary>
		/// Return the page for the given variable.
		/// </summary>
		/// <returns>A number representing the HELP topic page of the node.</returns>
		public override int GetHelpPageId()
		{
			return 20899;
		}

		#endregion

		#region IGridAttributeNode Members

		/// <summary>
		/// Explicit interface member that returns the node's InternalName.
		/// </summary>
		string IGridVariableNode.InternalName
		{
			get { return this.InternalName; }
		}

		#endregion

		#region IValidateNode Members

		/// <summary>
		/// Explicit interface member that forwards to the node's own IsValid.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return this.IsValid();
		}

		#endregion
    }
}
