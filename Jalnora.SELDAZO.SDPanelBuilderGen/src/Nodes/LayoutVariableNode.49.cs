/*
 * Defines a designer node that fills one variable slot of a dynamic layout with a variable, an
 * attribute or an SDT field, chosen by Source. All of its settings live in the node's property
 * bag. IsVisibleProperty and GetDefaultValue decide which properties the designer shows and what
 * they default to, often by finding the slot definition under the parent LayoutContentNode whose
 * InternalName equals LayoutSlotName. During generation, GetVariables declares the backing
 * variable and AddControlsToTransformationMap records how the slot's placeholder variable is
 * renamed. ApplyTransformation then rewrites or removes the matching layout XML nodes. An optional
 * slot with Include cleared is skipped by validation and its XML is removed, while a required slot
 * is processed whatever Include says.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Configuration;
using Jalnora.SELDAZO.ObjectDesigner.FormLayout.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// CaptionProperties and ImageProperties list the properties that InternalCaption and ImageName
	/// read. The two IconDef keys are the names ImageName returns for excluded attribute and
	/// variable slots.
	/// </summary>
	[VariableDef("Variable", VariableVisibilityType_Enum.NotVisibleInGrid, "{InternalName}", true)]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include", ImageProperties = "Source:Include")]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IValidateNode
	{
		/// <summary>
		/// Builds the tree caption from the source: the variable's InternalName, the attribute's
		/// name (or "Attribute" when none is set), or "SdtName.FieldSpecifier". The SDT case falls
		/// back to the base caption when the SDT name or the specifier is empty. For example,
		/// Include true, Source Variable, InternalName "Price" and LayoutSlotName "Title" give
		/// "Price (Title)"; with Include false the same node shows "Not Included (Title)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string result = null;

				if (Include)
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Variable:
							{
								result = InternalName;
								break;
							}
						case DynamicLayoutVariableSourceEnum.Attribute:
							if (Attribute != null)
								result = Attribute.GetName(FormDesignerPart.Model);
							else
								result = "Attribute";
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							{
								if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
								{
									result = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
								}
								else
								{
									result = base.InternalCaption;
								}
							}
							break;
						default:
							result = InternalName;
							break;
					}
				}
				else
				{
					result = "Not Included";
				}

				if (!string.IsNullOrEmpty(LayoutSlotName))
				{
					result = result + " (" + LayoutSlotName + ")";
				}

				return result;
			}
		}

		/// <summary>
		/// SDT sources always get "SDTVariable", whatever Include says. Attribute and variable
		/// sources switch to their NOT_INCLUDED icons only when WillBeIncluded is false.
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
						return WillBeIncluded() ? "Attribute" : "NOT_INCLUDED_ATT";
					case DynamicLayoutVariableSourceEnum.Variable:
					// Default is variable, just to make sure the ImageName is updated to some value when new variable node is added.
					default:
						return WillBeIncluded() ? "Variable" : "NOT_INCLUDED_VAR";
				}
			}
		}

		/// <summary>
		/// Name of the slot definition this node fills. Every lookup of the slot definition
		/// compares it with the definition's InternalName, and a non-empty value is appended to the
		/// caption in parentheses.
		/// </summary>
		[NodePropertyDefinition]
		[System.ComponentModel.ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			// Every property is stored in the base property bag under its own name, the same
			// string IsVisibleProperty and GetDefaultValue switch on.
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Matters only on optional slots: there a false value makes ApplyTransformation remove the
		/// slot's XML and InternalValidateData skip the node. On a required slot the node is still
		/// validated and generated, and IsVisibleProperty hides this property.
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
		/// Shown only when the node sits inside a grid. InferPropertiesFromDatasource sets it
		/// whenever the slot definition prefers the primary key.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Include In Selection Key")]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		/// <summary>
		/// Defaulted from SDTHandlingHelper.GetSDTReference; its name, together with
		/// FieldSpecifier, forms the SDT caption.
		/// </summary>
		[System.ComponentModel.ReadOnly(true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[Category("SDT Definition")]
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
		/// Defaulted from Field, prefixed with the attribute name found by SDTHandlingHelper when
		/// there is one. Validation requires it to be non-empty for SDT sources.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		[System.ComponentModel.ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[NodePropertyDefinition(NotNull = true)]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}

		/// <summary>
		/// Validation requires it for variable sources. Its BasedOn kind (Attribute or Domain)
		/// decides how GetVariables types the variable and whether LoadFromAttribute applies.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		[NodePropertyDefinition]
		public Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference BasedOn
		{
			get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// Read by InitializeGridVariable for transaction grids. IsVisibleProperty shows it only
		/// when the grid has no DataProvider, so it and LoadFromDataProvider are never shown
		/// together.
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

		[Category("Variable Definition")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		/// <summary>
		/// GetAttributeValue dereferences it without a check; InternalValidateData reports an error
		/// when it is null on an included attribute slot.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Attribute Definition")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		/// <summary>
		/// Answers the designer's visibility question for each property name. Most properties
		/// follow Source, the grid-related ones depend on the nearest BaseGridNode ancestor, and
		/// unknown names stay visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode parentLayoutGridNode = GetParent<BaseGridNode>();

			switch (propertyName)
			{
				case "VariableName":
					{
						return this.Source == DynamicLayoutVariableSourceEnum.Variable;
					}
				case "BasedOn":
					{
						return this.Source == DynamicLayoutVariableSourceEnum.Variable;
					}
				case "LoadFromAttribute":
					{
						// LoadFromAttribute needs all four conditions: a variable source, a
						// BasedOn of kind Attribute, an enclosing grid, and no DataProvider on
						// that grid.
						if (this.Source != DynamicLayoutVariableSourceEnum.Variable)
							return false;

						Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference basedOn = propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn");

						if (basedOn == null || basedOn.BasedOn != Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute)
							return false;

						if (parentLayoutGridNode == null)
							return false;

						return parentLayoutGridNode.DataProvider == null;
					}
				case "FieldSpecifier":
				case "Field":
					{
						return this.Source == DynamicLayoutVariableSourceEnum.SDT;
					}
				// Outside a grid there is no selection, so the key flag is hidden.
				case "SelectedKey":
					return parentLayoutGridNode != null;
				case "Attribute":
					{
						return this.Source == DynamicLayoutVariableSourceEnum.Attribute;
					}
				case "LoadFromDataProvider":
					{
						if (this.Source != DynamicLayoutVariableSourceEnum.Variable)
							return false;

						if (parentLayoutGridNode == null)
							return false;

						return parentLayoutGridNode.DataProvider != null;
					}
				case "SDT":
					{
						return this.Source == DynamicLayoutVariableSourceEnum.SDT;
					}
				case "Include":
					{
						// Expects the parent to be a LayoutContentNode. Include is shown when no
						// slot definition matches or when the matching one is optional.
						Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode layoutDefinition = (Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

						if (layoutDefinition == null)
							return true;

						return layoutDefinition.Optional;
					}
				default:
					{
						return true;
					}
			}
		}

		/// <summary>
		/// Reports a default only when value ends up non-null. Description on an SDT source, or any
		/// name not handled here, therefore returns false. The two boolean cases box a bool, so
		/// they report true even when the default is false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			switch (propertyName)
			{
				case "Source":
					{
						LayoutContentNode parent = this.Parent as LayoutContentNode;
						// Expects the parent to be a LayoutContentNode and copies its
						// DefaultSource.
						value = parent.DefaultSource;
						break;
					}
				case "SDT":
					{
						string attName;
						Jalnora.Architecture.Common.Objects.KBObjectReference sdt;
						SDTHandlingHelper.GetSDTReference(this, out sdt, out attName);
						value = sdt;
						break;
					}
				case "FieldSpecifier":
					{
						string attName;
						Jalnora.Architecture.Common.Objects.KBObjectReference sdt;
						SDTHandlingHelper.GetSDTReference(this, out sdt, out attName);

						// For example, helper attribute name "Items" and Field "Name" give
						// "Items.Name"; with no attribute name the default is just "Name".
						if (!string.IsNullOrEmpty(attName))
							value = attName + "." + properties.GetPropertyValue<string>("Field");
						else
							value = properties.GetPropertyValue<string>("Field");
						break;
					}
				case "Description":
					{
						switch (Source)
						{
							case DynamicLayoutVariableSourceEnum.Attribute:
								{
									value = GetDefaultDescriptionForAttribute(properties);
									break;
								}
							case DynamicLayoutVariableSourceEnum.Variable:
								{
									value = GetDefaultDescriptionForVariable(properties);
									break;
								}
						}
						
						break;
					}
				case "LoadFromDataProvider":
					{
						BaseGridNode gridNode = GetParent<BaseGridNode>();

						// True only inside a grid whose DataProvider is set, matching when
						// IsVisibleProperty shows the property.
						value = (gridNode != null && gridNode.DataProvider != null);
						break;
					}

				case "LoadFromAttribute":
					{
						// default value for LoadFromAttribute is true only for grids based on a transaction
						BaseGridNode gridNode = GetParent<BaseGridNode>();

						value = (gridNode != null && gridNode.BaseTrn != null);
						break;
					}
			}

			return value != null;
		}

		/// <summary>
		/// Uses the chosen attribute's ContextualTitleProperty. Without one it uses the singular
		/// form of InternalName as it stands, with no spaces added between words.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			Jalnora.Architecture.Common.Objects.KBObjectReference attRef = properties.GetPropertyValue<KBObjectReference>("Attribute");

			if (attRef != null)
			{
				return (attRef.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
			}
			else
			{
				// use the internal name as description
				return Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
			}
		}

		/// <summary>
		/// A BasedOn attribute supplies its ContextualTitleProperty. Otherwise the singular
		/// InternalName is split at each lower-to-upper case change: a singular form "CustomerName"
		/// becomes "Customer Name", while digits and runs of capitals get no space. An empty name
		/// gives an empty description.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object descriptionForAttribute;

			if (properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn").BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute)
			{
				descriptionForAttribute = ((Jalnora.Genexus.Common.Objects.Attribute)Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
			}
			else if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				// use the variable name as description
				descriptionForAttribute = System.Text.RegularExpressions.Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
			}
			else
			{
				descriptionForAttribute = string.Empty;
			}

			return descriptionForAttribute;
		}

		/// <summary>
		/// Adds at most one error, located at this node, and returns false at the first failing
		/// check. Each message is formatted with the slot name and the parent's caption.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool willBeIncluded = true;
			LayoutVariableNode variableNode = this;

			if (!this.Include)
			{
				// A variable excluded from an optional slot needs no further validation
				Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode layoutDefinition = (Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode)(variableNode.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
				// When no slot definition matches LayoutSlotName the slot counts as optional, as
				// in IsVisibleProperty.
				willBeIncluded = layoutDefinition != null && !layoutDefinition.Optional;
			}

			// Excluded optional slots (or slots with no matching definition) pass at once, because
			// their XML will be removed.
			if (!willBeIncluded)
				return true;

			string parentCaption;

			switch (variableNode.Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					{
						if (variableNode.Attribute == null)
						{
							parentCaption = (variableNode.Parent as LayoutContentNode).InternalCaption;
							output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, parentCaption), MessageLevel.Error, new FormDesignerPosition(this)));
							return false;
						}
						break;
					}
				// Needs a BasedOn and a VariableName of one or more letters, digits or
				// underscores; an empty name fails the pattern.
				case DynamicLayoutVariableSourceEnum.Variable:
					{
						if (variableNode.BasedOn == null)
						{
							parentCaption = (variableNode.Parent as LayoutContentNode).InternalCaption;
							output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, parentCaption), MessageLevel.Error, new FormDesignerPosition(this)));
							return false;
						}

						// Makes sure that the name of the variables contains only characters and numbers (A-Z,a-z,0-9)
						if (!System.Text.RegularExpressions.Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
						{
							parentCaption = (variableNode.Parent as LayoutContentNode).InternalCaption;
							output.Add(new OutputError(String.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, parentCaption), MessageLevel.Error, new FormDesignerPosition(this)));
							return false;
						}
						break;
					}
				// Only the specifier is checked here; a missing SDT surfaces later, when
				// GetSDTVariableName throws.
				case DynamicLayoutVariableSourceEnum.SDT:
					{
						if (string.IsNullOrEmpty(variableNode.FieldSpecifier))
						{
							parentCaption = (variableNode.Parent as LayoutContentNode).InternalCaption;
							output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, parentCaption), MessageLevel.Error, new FormDesignerPosition(this)));
							return false;
						}
						break;
					}
			}

			return true;
		}

		/// <summary>
		/// Expects a slot definition whose InternalName equals LayoutSlotName, and uses its XPath
		/// expression to find this slot's nodes in the layout XML.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode layoutDefinition = (Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

			if (layoutDefinition.Optional && !this.Include)
			{
				// Remove the corresponding slot from the layout
				List<XmlNode> nodesToRemove = new List<XmlNode>();

				// Matches are collected first so the document is not changed while the XPath
				// result is still being enumerated.
				foreach (XmlNode node in xml.SelectNodes(layoutDefinition.VariableXpathSearchExpression))
				{
					nodesToRemove.Add(node);
				}

				foreach (XmlNode node in nodesToRemove)
				{
					node.ParentNode.RemoveChild(node);
				}
			}
			else
			{
				foreach (XmlNode node in xml.SelectNodes(layoutDefinition.VariableXpathSearchExpression))
				{
					// Each matched node must carry an "attribute" XML attribute; it receives the
					// generated name from GetAttributeValue, and labelCaption receives
					// Description.
					node.Attributes["attribute"].Value = GetAttributeValue();
					SDLayoutHelper.SetProperty(node, "labelCaption", this.Description);

					if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						SDLayoutHelper.SetProperty(node, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier((KBModel)base.FormDesignerPart.Model, this.SDT, this.FieldSpecifier));
					}

					// Collects every node this slot rewrote into the caller's list; removed nodes
					// are not added.
					modifiedNodes.Add(node);
				}
			}
		}

		/// <summary>
		/// Throws SDPanelDesignerException, naming Field, when no SDT definer node is found above
		/// this node.
		/// </summary>
		public string GetSDTVariableName()
		{
			BaseDesignerNode sdtVariableNode = Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDTHandlingHelper.GetSDTDefinerNode(this);
			if (sdtVariableNode == null)
				throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(Messages.VariableNodeMustExistWithinSDTSection, this.Field));

			return Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDTHandlingHelper.GetSDTVariableName_recursive(sdtVariableNode);
		}

		/// <summary>
		/// Attribute sources give the bare attribute name, while variables and SDTs get a leading
		/// "&amp;". For example, a variable slot whose variable is named "Price" yields
		/// "&amp;Price". Any other Source throws.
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
					value = "&" + GetSDTVariableName();
					break;
				default:
					throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(string.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
			}
			return value;
		}

		/// <summary>
		/// Maps the slot definition's own placeholder variable to this node's generated value.
		/// Excluded optional slots add nothing, and repeated keys are overwritten.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			LayoutDefinitionVariableNode layoutDefinitionNode = (Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(node => node.InternalName == this.LayoutSlotName);
			if (layoutDefinitionNode.Optional && !this.Include)
				return;

			if (this.Source == DynamicLayoutVariableSourceEnum.Variable || this.Source == DynamicLayoutVariableSourceEnum.Attribute)
			{
				variableNameMap["&" + layoutDefinitionNode.GetVariableNameFromId("Variable")] = GetAttributeValue();
			}
			else
			{
				// Inside a grid the SDT is a collection, so its current item is used. For example,
				// SDT variable "Items" with specifier "Name" maps to "&Items.CurrentItem.Name" in
				// a grid and to "&Items.Name" elsewhere.
				if (this.Parent.Parent is BaseGridNode)
				{
					variableNameMap["&" + layoutDefinitionNode.GetVariableNameFromId("Variable")] = GetAttributeValue() + ".CurrentItem." + this.FieldSpecifier;
				}
				else
				{
					variableNameMap["&" + layoutDefinitionNode.GetVariableNameFromId("Variable")] = GetAttributeValue() + "." + this.FieldSpecifier;
				}
			}
		}

		/// <summary>
		/// Lazy iterator that yields one FormVariable only for variable sources. The "Variable" id
		/// matches the one VariableName and GetAttributeValue resolve, so the declared variable and
		/// the generated references agree.
		/// </summary>
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varPart)
		{
			var variableNode = this;

			// Generate the variable only if the "Variable" slot is active
			if (variableNode.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				// An excluded optional slot, which validation skips, may have no BasedOn; its
				// variable is then left untyped.
				if (variableNode.BasedOn?.BasedOn != Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Domain)
				{
					Jalnora.Genexus.Common.Variable varReference = new Jalnora.Genexus.Common.Variable(varPart);

					if (variableNode.BasedOn != null)
						varReference.AttributeBasedOn = (Jalnora.Architecture.Common.Objects.KBObject.Get(variableNode.FormDesignerPart.Model, variableNode.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute);

					yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(varReference, "Variable");
				}
				else // it's a domain!
				{
					Jalnora.Genexus.Common.Variable varReference = new Jalnora.Genexus.Common.Variable(varPart);

					// Types the variable by the domain that BasedOn points to instead of by an
					// attribute.
					varReference.DomainBasedOn = (Jalnora.Architecture.Common.Objects.KBObject.Get(variableNode.FormDesignerPart.Model, variableNode.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain);

					yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(varReference, "Variable");
				}
			}
		}

		/// <summary>
		/// Picks one attribute by the slot definition's preferences, in this order: primary key,
		/// description attribute, image attribute, an attribute based on the preferred domain, then
		/// one whose domain derives from it. The first non-null candidate wins.
		/// </summary>
		internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute candidateAttribute = null;

			if (varDefinition.PreferPrimaryKey)
			{
				candidateAttribute = pkAtt;
				// SelectedKey is set even when pkAtt is null; the search then goes on to the next
				// preference.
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

			if (candidateAttribute == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				// select the first attribute based on domain the Variable's definition prefers
				candidateAttribute = candidateAttributes.FirstOrDefault(t => t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
			}

			if (candidateAttribute == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				// Get an attribute based based on a domain that domainBasedOn derivates from
				candidateAttribute = candidateAttributes.FirstOrDefault(a => {
					// An attribute counts when its BasedOn object is domain-typed and its own
					// DomainBasedOn key equals the preferred domain key.
					IDomainTypedObject domainTypedObject = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, a.BasedOn.ObjKey) as IDomainTypedObject;

					if (domainTypedObject == null || domainTypedObject.DomainBasedOn == null)
						return false;

					return domainTypedObject.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
				});
			}

			if (candidateAttribute != null)
			{
				// The chosen attribute fills the name, Field, BasedOn and Attribute, so whichever
				// source is later chosen has a value to use.
				this.CandidateInternalName = candidateAttribute.Name;
				this.Field = candidateAttribute.Name;
				this.BasedOn = candidateAttribute.BasedOn;
				this.Attribute = new Jalnora.Architecture.Common.Objects.KBObjectReference(candidateAttribute.BasedOn.ObjKey);
			}
			else
			{
				// With no candidate the name falls back to the Source name, for example
				// "Variable".
				this.CandidateInternalName = this.Source.ToString();
			}
		}

		/// <summary>
		/// True unless Include is cleared on an optional slot.
		/// </summary>
		private bool WillBeIncluded()
		{
			return (Include || !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName)).Optional);
		}

		#region IGridVariableNode

		/// <summary>
		/// These members return no selection or key variable for this node.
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
		/// Resolves the generated name of the "Variable" id that GetVariables declares.
		/// </summary>
		public string VariableName
		{
			get
			{
				return GetVariableNameFromId("Variable");
			}
		}

		/// <summary>
		/// Returns one assignment line, ending in a newline, or an empty string. For example, a
		/// variable "Price" in a data provider grid whose item variable is "Item" gives "&amp;Price
		/// = &amp;Item.Price". In a transaction grid with an attribute BasedOn the line assigns
		/// that attribute's name instead.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			System.Text.StringBuilder sb = new StringBuilder();
			if (GridType == GridType_Enum.DataProviderGrid)
			{
				if (LoadFromDataProvider)
				{
					sb.AppendLine(string.Format("&{0} = &{1}.{0}", VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
				}
			}
			else if (GridType == GridType_Enum.TransactionGrid && this.BasedOn != null && this.BasedOn.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute)
			{
				if (LoadFromAttribute)
				{
					Jalnora.Architecture.Common.Objects.KBObjectReference attribute = new Jalnora.Architecture.Common.Objects.KBObjectReference(this.BasedOn.ObjKey);
					sb.AppendLine(string.Format("&{0} = {1}", VariableName, attribute.GetName(FormDesignerPart.Model)));
				}
			}

			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 20899;
		}

		#endregion // IGridVariableNode

		#region IGridAttributeNode

		/// <summary>
		/// Exposes the base InternalName under IGridVariableNode.
		/// </summary>
		string IGridVariableNode.InternalName { get { return this.InternalName; } }

		#endregion // IGridAttributeNode

		/// <summary>
		/// Forwards the interface's IsValid to the node's own IsValid.
		/// </summary>
		bool Jalnora.SELDAZO.ObjectDesigner.Interop.IValidateNode.IsValid()
		{
			return this.IsValid();
		}
	}
}
