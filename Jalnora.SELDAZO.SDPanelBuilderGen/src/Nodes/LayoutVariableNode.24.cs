/*
 * Fills one named slot of a layout with a variable, an attribute or an SDT field, chosen by
 * Source. Its settings live in the base node's property bag. IsVisibleProperty and GetDefaultValue
 * decide which settings show and what they default to, based on Source and on any enclosing
 * BaseGridNode. During generation, ApplyTransformation rewrites the layout XML controls found by
 * the slot's XPath, or removes them when an optional slot is excluded.
 * AddControlsToTransformationMap records the variable-name substitution, GetVariables declares the
 * private variable, and InitializeGridVariable emits assignment code for grids. Several members
 * find the slot definition by matching LayoutSlotName against the children of the parent
 * LayoutContentNode's layout definition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Xml;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Helpers.Language;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Common.Controls;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// ImageName returns the two IconDef keys for excluded attribute and variable slots.
	/// VariableDef declares a private variable named from InternalName under the id "Variable", the
	/// id that GetVariables, VariableName and GetAttributeValue pass on.
	/// </summary>
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons),
					 InternalNameVisible = true, 
					 CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include",
					 ImageProperties = "Source:Include")]
	[VariableDef("Variable", VariableVisibilityType_Enum.Private, "{InternalName}", true)]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]

	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// Shows "Not Included" when Include is false. Otherwise it shows the attribute name,
		/// "SDTName.FieldSpecifier" or InternalName, depending on Source, and appends the slot name
		/// in parentheses when one is set. For example, Source=SDT, SDT "Customer", FieldSpecifier
		/// "Name" and slot "Title" give "Customer.Name (Title)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string caption;

				// Only the raw Include flag is checked here, whereas ImageName uses
				// WillBeIncluded, which also treats a mandatory slot as included.
				if (!Include)
					caption = "Not Included";
				else
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							caption = Attribute != null ? Attribute.GetName(FormDesignerPart.Model) : "Attribute";
							break;

						case DynamicLayoutVariableSourceEnum.SDT:
							// Falls back to the base caption when the SDT reference, its name or
							// the field specifier is missing.
							if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
								caption = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
							else
								caption = base.InternalCaption;
							break;

						default:
							caption = InternalName;
							break;
					}
				}

				return string.IsNullOrEmpty(LayoutSlotName) ? caption : caption + " (" + LayoutSlotName + ")";
			}
		}

		public override string ImageName
		{
			get
			{
				// SDT sources always get the SDT icon, whether or not they are included. Attribute
				// and variable sources switch to the NOT_INCLUDED keys when WillBeIncluded is
				// false.
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (!this.WillBeIncluded())
							return "NOT_INCLUDED_ATT";
						return "Attribute";
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					default:
						if (!this.WillBeIncluded())
							return "NOT_INCLUDED_VAR";
						return "Variable";
				}
			}
		}

		/// <summary>
		/// The slot in the layout associated with this node
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string LayoutSlotName
		{
			// This value is the key matched against the InternalName of the layout definition's
			// children to find this slot's definition.
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Whether the variable should be included in the generated UI
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		public bool Include
		{
			get { return GetPropertyValue<bool>("Include"); }
			set { SetPropertyValue("Include", value); }
		}


		/// <summary>
		/// Text description for the variable - for example, used for the label of the UI
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// The source being used for this entry: variable, attribute or SDT field
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// Whether this node should be used to search for a record in a GridCC contained in a DynamicFormCC.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Description("Include In Selection Key")]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		/// <summary>
		/// The SDT providing the requested data
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(SDT))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("SDT Definition")]
		[ReadOnly(true)]
		public KBObjectReference SDT
		{
			// When unset, the default comes from SDTHandlingHelper.GetSDTReference through
			// GetDefaultValue.
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		/// <summary>
		/// The field within the SDT
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		public string Field
		{
			get { return GetPropertyValue<string>("Field"); }
			set { SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// Actual field specifier - used if Source=SDT
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[ReadOnly(true)]
		[Category("SDT Definition")]
		public string FieldSpecifier
		{
			// The default is Field prefixed by the parent SDT path when there is one. For example,
			// parent "Items" and Field "Price" give "Items.Price".
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}

		/// <summary>
		/// Attribute or domain the variable is based on
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// Whether the value to show should be loaded from the attribute the variable is based on. 
		/// Not compatible with LoadFromDataProvider.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Variable Definition")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		/// <summary>
		/// Whether the value to show should be loaded from the DataProvider SDT item. Not compatible with LoadFromAttribute.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Variable Definition")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		/// <summary>
		/// Attribute used as the source when Source=Attribute. 
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone=false, AllowMissingObject = false)]
		[Category("Attribute Definition")]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		/// <summary>
		/// Determines whether a specific property should be visible in the property grid
		/// </summary>
		/// <param name="propertyName">Name of the property</param>
		/// <param name="propertyBag">Current value of all property values</param>
		/// <returns>True if the property should show, false if it should not</returns>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// gridNode is null when the node is not inside a grid. The grid-related cases below
			// then hide their properties.
			BaseGridNode gridNode = GetParent<BaseGridNode>();

			switch(propertyName)
			{
				case "VariableName":
				case "BasedOn":
					return Source == DynamicLayoutVariableSourceEnum.Variable;

				// Shown only for a Variable source based on an attribute, inside a grid that has
				// no data provider. BasedOn is read from the property bag so that the visibility
				// follows the value being edited.
				case ("LoadFromAttribute"):
					{
						if (Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							BasedOnReference basedOnTemp = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
							return basedOnTemp != null && basedOnTemp.BasedOn == BasedOnType.Attribute && gridNode != null && gridNode.DataProvider == null;
						}
						return false;
					}

				// Shown only inside a grid with a data provider. For the same grid it is therefore
				// never visible together with LoadFromAttribute.
				case ("LoadFromDataProvider"):
					{
						if (Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							return gridNode != null && gridNode.DataProvider != null;
						}
						return false;
					}

				case "SelectedKey":
					return gridNode != null;

				case "Attribute":
					{
						return Source == DynamicLayoutVariableSourceEnum.Attribute;
					}

				case "SDT":
				case "Field":
				case "FieldSpecifier":
					return Source == DynamicLayoutVariableSourceEnum.SDT;

				case "Include":
					{
						// Include can be toggled only for optional slots. When no definition
						// matches LayoutSlotName, the property is shown. The parent must be a
						// LayoutContentNode, or the member access fails.
						LayoutDefinitionVariableNode definition = (LayoutDefinitionVariableNode)(base.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
						if (definition == null)
							return true;

						return definition.Optional;
					}

				default:
					return true;
			}
		}

		/// <summary>
		/// Returns the default value for a specific property
		/// </summary>
		/// <param name="propertyName">Name of the property</param>
		/// <param name="properties">Value of all properties</param>
		/// <param name="value">Value to return back</param>
		/// <returns>True if value is overriden</returns>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The return value says whether a default was supplied. When none is supplied, value
			// stays null.
			value = null;

			switch(propertyName)
			{
				case ("Description"):
					// Only Attribute and Variable sources get a computed description. SDT falls to
					// null, so false is returned.
					switch(this.Source)
					{
						case (DynamicLayoutVariableSourceEnum.Attribute):
							value = GetDefaultDescriptionForAttribute(properties);
							break;

						case (DynamicLayoutVariableSourceEnum.Variable):
							value = GetDefaultDescriptionForVariable(properties);
							break;

						default:
							value = null;
							break;
					}
					return value != null;

				case ("Source"):
					value = (Parent as LayoutContentNode).DefaultSource;
					return value != null;

				case ("SDT"):
					// sdtReference and parentSDT are declared here but are in scope for the whole
					// switch block, which is why the FieldSpecifier case reuses them without
					// redeclaring.
					SDTHandlingHelper.GetSDTReference(this, out KBObjectReference sdtReference, out string parentSDT);
					value = sdtReference;
					return value != null;

				case ("FieldSpecifier"):
					SDTHandlingHelper.GetSDTReference(this, out sdtReference, out parentSDT);

					// For example, parentSDT "Order.Lines" and Field "Qty" give "Order.Lines.Qty".
					// Without a parent SDT, Field alone is used.
					if (!string.IsNullOrEmpty(parentSDT))
						value = parentSDT + "." + this.Field;
					else
						value = this.Field;
					return value != null;

				case ("LoadFromDataProvider"):
					{
						BaseGridNode gridNode = GetParent<BaseGridNode>();
						// value holds a boxed bool, which is never null, so this case always
						// reports a default. The default is true only inside a grid that has a
						// data provider.
						value = gridNode != null && gridNode.DataProvider != null;
						return value != null;
					}

				case ("LoadFromAttribute"):
					{
						BaseGridNode gridNode = GetParent<BaseGridNode>();
						// The default is true only when the enclosing grid has a base transaction.
						// As above, the case always returns true.
						value = gridNode != null && gridNode.BaseTrn != null;
						return value != null;
					}

				default:
					value = null;
					return false;
			}
		}

		/// <summary>
		/// Uses the referenced attribute's contextual title. Without a reference, it falls back to
		/// the singular form of InternalName from the property bag.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference attRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (attRef != null)
				return (attRef.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
			else
				return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		/// <summary>
		/// Priority: the title of the based-on attribute, then an empty string when there is no
		/// InternalName, then the singular InternalName split into words.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");

			if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
				return ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey)).ContextualTitleProperty;

			if (String.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
				return string.Empty;

			// A space is inserted only where a lowercase letter is followed by an uppercase one.
			// If singularising gives "CustomerName", the result is "Customer Name", while
			// "HTTPCode" stays unchanged.
			return Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), @"([a-z])([A-Z])", "$1 $2");
		}

		/// <summary>
		/// Validates the definition of this specific node
		/// </summary>
		/// <param name="output">Output messages generated while validating the node</param>
		/// <returns>True if node is valid</returns>
		protected override bool InternalValidateData(OutputMessages output)
		{
			// Validation is skipped for a slot that is optional and not included, because that
			// slot is removed from the layout. A slot with no definition for LayoutSlotName is
			// treated as optional.
			bool condition = this.Include || ((LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName))?.Optional == false;

			if (!condition)
				return true;

			// Each source has one required setting. The first missing one adds an error positioned
			// at this node and returns false, so later checks do not run.
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					// The name must be one or more ASCII letters, digits or underscores. For
					// example, "Cust_Id2" passes and "Cust-Id" fails.
					if (!Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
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
				case DynamicLayoutVariableSourceEnum.SDT:
					if (string.IsNullOrEmpty(this.FieldSpecifier))
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
			}

			return true;
		}

		/// <summary>
		/// Updates the UI definition with the ContentVariable
		/// </summary>
		/// <param name="xml">XML definition for the layout</param>
		/// <param name="s">Size of layout represented in xml</param>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			// The slot definition is looked up by LayoutSlotName, and the code below dereferences
			// it directly, so a matching definition is expected.
			LayoutDefinitionVariableNode definition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);


			if (definition.Optional && !this.Include)
			{
				// Eliminate all nodes that had this variable if Include=false and the variable is Optional.
				List<XmlNode> nodesToRemove = new List<XmlNode>();

				// Matches are copied into a list first, so that removing them does not disturb the
				// enumeration of the selected node list.
				foreach (XmlNode nodeToRemove in xml.SelectNodes(definition.VariableXpathSearchExpression))
				{
					nodesToRemove.Add(nodeToRemove);
				}
				foreach (XmlNode nodeToRemove in nodesToRemove)
				{
					nodeToRemove.ParentNode.RemoveChild(nodeToRemove);
				}
			}
			else
			{
				// Mandatory or included slots keep their controls. Each matched control gets its
				// attribute expression and label, plus the field specifier for SDT sources, and is
				// reported to the caller through modifiedNodes.
				foreach (XmlNode control in xml.SelectNodes(definition.VariableXpathSearchExpression))
				{
					// Each matched control must already carry an "attribute" XML attribute.
					// GetAttributeValue throws for a Source it does not handle.
					control.Attributes["attribute"].Value = this.GetAttributeValue();
					control.SetProperty("labelCaption", Description);

					if (Source == DynamicLayoutVariableSourceEnum.SDT)
						control.SetProperty("fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(base.FormDesignerPart.Model, this.SDT, this.FieldSpecifier));

					modifiedNodes.Add(control);
				}

			}

		}

		/// <summary>
		/// Gets the variable name of the SDT var if Source=DynamicLayoutVariableSourceEnum.SDT.
		/// </summary>
		/// <exception cref="SDPanelDesignerException">If no SDT definer node is found</exception>
		/// <returns>Variable name of the appropriate SDT</returns>
		public string GetSDTVariableName()
		{
			// Finds the node that defines the SDT in use. If none exists, an exception naming
			// Field is thrown, and otherwise that node's variable name is resolved.
			BaseDesignerNode node = SDTHandlingHelper.GetSDTDefinerNode(this);
			if (node == null)
				throw new SDPanelDesignerException(string.Format(Messages.VariableNodeMustExistWithinSDTSection, Field));

			return SDTHandlingHelper.GetSDTVariableName_recursive(node);
		}

		/// <summary>
		/// Gets the value of the attribute= attribute for this control
		/// </summary>
		/// <returns></returns>
		private string GetAttributeValue()
		{
			string attributeValue;

			// Variables and SDTs are written with a leading "&", while attributes are written by
			// bare name. For example, variable "Total" gives "&Total", and attribute "CustomerId"
			// gives "CustomerId".
			switch (Source)
			{
				case (DynamicLayoutVariableSourceEnum.Variable):
					attributeValue = "&" + GetVariableNameFromId("Variable");
					break;

				case (DynamicLayoutVariableSourceEnum.Attribute):

					attributeValue = this.Attribute.GetName(base.FormDesignerPart.Model);
					break;

				case (DynamicLayoutVariableSourceEnum.SDT):
					attributeValue = "&" + GetSDTVariableName();
					break;

				default:
					throw new SDPanelDesignerException(string.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));

			}

			return attributeValue;
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			// Maps the slot definition's own "Variable" name (with "&") to the expression this
			// node supplies, so references to the template variable can be replaced. The condition
			// matches WillBeIncluded.
			LayoutDefinitionVariableNode definition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

			if (!definition.Optional || Include)
			{

				// Set variable value
				if (Source == DynamicLayoutVariableSourceEnum.Variable || this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					variableNameMap["&" + definition.GetVariableNameFromId("Variable")] = this.GetAttributeValue();
					return;
				}


				// Inside a grid, the current item expression is needed.
				if (this.Parent.Parent is BaseGridNode)
				{
					SDT sdt  = (this.SDT.GetKBObject(base.Model) as SDT);
                    variableNameMap["&" + definition.GetVariableNameFromId("Variable")] = SDTHandlingHelper.GetCurrentItemExpression(GetAttributeValue(), sdt, this.FieldSpecifier);
				}
				else
					variableNameMap["&" + definition.GetVariableNameFromId("Variable")] = GetAttributeValue() + "." + this.FieldSpecifier;
			}
		}

		#region IVariablesGenerator members

		/// <summary>
		/// An iterator, so nothing runs until it is enumerated. Only a Variable source yields one
		/// FormVariable, under the id "Variable"; other sources yield nothing. BasedOn is
		/// dereferenced, so it must be set.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Variable v = new Variable(varPart);

				// A domain base sets DomainBasedOn, and any other base is treated as an attribute.
				// The "as" casts give null if the object is of another type.
				if (BasedOn.BasedOn == BasedOnType.Domain)
					v.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
				else
					v.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;

				yield return new FormVariable(v, "Variable");
			}
		}

		#endregion

		#region Utility methods

		internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			// Picks the first match in this order: primary key, description attribute, image
			// attribute, an attribute whose BasedOn key equals the preferred domain, then an
			// attribute whose based-on object itself uses that domain.
			AbstractAttribute candidate = null;

			if (varDefinition.PreferPrimaryKey)
			{
				candidate = pkAtt;
				// SelectedKey is set as soon as the primary key is preferred, even if pkAtt is
				// null and a later rule supplies the candidate.
				SelectedKey = true;
			}

			if (candidate == null && varDefinition.PreferDescriptionAttribute)
				candidate = datt;

			if (candidate == null && varDefinition.PreferImageAttribute)
				candidate = iatt;

			if (candidate == null && varDefinition.PreferAttributesBasedOnDomain != null)
				candidate = candidateAttributes.FirstOrDefault(t => t.BasedOn != null && t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);

			if (candidate == null && varDefinition.PreferAttributesBasedOnDomain != null)
				candidate = candidateAttributes.FirstOrDefault(t =>
				{
					IDomainTypedObject typedObject = t.BasedOn != null ? KBObject.Get(FormDesignerPart.Model, t.BasedOn.ObjKey) as IDomainTypedObject : null;
					if (typedObject == null || typedObject.DomainBasedOn == null)
						return false;

					return typedObject.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
				});

			// A chosen candidate supplies the internal name, Field and BasedOn. Without one, the
			// internal name becomes the Source name, for example "Variable".
			if (candidate != null)
			{
				this.CandidateInternalName = candidate.Name;
				this.Field = candidate.Name;
				this.BasedOn = candidate.BasedOn;
				this.Attribute = new KBObjectReference(candidate.BasedOn.ObjKey);
			}
			else
				this.CandidateInternalName = this.Source.ToString();
		}

		/// <summary>
		/// A slot counts as included when Include is true or its definition is not optional. Unlike
		/// IsVisibleProperty, there is no fallback when no definition matches.
		/// </summary>
		private bool WillBeIncluded()
		{
			return this.Include || !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName)).Optional;
		}
		#endregion

		#region IGridVariableNode Members

		string IGridVariableNode.InternalName
		{
			get { return InternalName; }
		}

		/// <summary>
		/// Grid members that this node does not support return fixed values: it is never shown in
		/// the selected grid and has no selected or key variable.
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
		/// The generated name of the variable declared by VariableDef. Validation checks it, and
		/// grid initialisation code uses it.
		/// </summary>
		public string VariableName
		{
			get { return GetVariableNameFromId("Variable"); }
		}

		/// <summary>
		/// Emits GeneXus-style assignment lines, or an empty string when no rule applies. For a
		/// transaction grid, it emits "&amp;Var = Att" only when the variable is based on an
		/// attribute and LoadFromAttribute is set.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder builder = new StringBuilder();

			if (GridType == GridType_Enum.TransactionGrid)
			{
				// BasedOn is dereferenced here, so a transaction grid requires it to be set.
				if (BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute)
				{
                    KBObjectReference attReference = new KBObjectReference(BasedOn.ObjKey);
                    builder.AppendLine($"&{this.VariableName} = {attReference.GetName(this.FormDesignerPart.Model)}");
				}
                return builder.ToString();
			}

			if (GridType == GridType_Enum.DataProviderGrid)
			{
				if (this.LoadFromDataProvider)
				{
					// Reads the data provider item's field with the same name as the variable. For
					// example, VariableName "Price" and item variable "Item" give "&Price =
					// &Item.Price" plus a newline.
					builder.AppendLine($"&{this.VariableName} = &{baseGridNode.GetVariableNameFromId("DataProviderSdtItem")}.{this.VariableName}");
					return builder.ToString();
				}

			}

			return builder.ToString();
		}

		#endregion

		/// <summary>
		/// The explicit interface member forwards to the IsValid method the node already exposes.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return IsValid();
		}

		public override int GetHelpPageId()
		{
			return 20899;
		}
	}
}
