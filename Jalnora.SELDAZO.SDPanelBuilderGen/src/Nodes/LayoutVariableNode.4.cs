/*
 * Defines a designer tree node that fills one variable slot of a layout definition, taking its
 * value from a plain variable, an attribute or a field of an SDT, as chosen by Source. Property
 * values live in the node's property bag, and IsVisibleProperty and GetDefaultValue resolve per
 * property name which ones are shown and what they default to. A node is tied to its slot by
 * matching LayoutSlotName against the InternalName of the children of the parent content node's
 * layout definition elements. At generation, AddControlsToTransformationMap maps the slot's
 * placeholder variable to this node's expression, ApplyTransformation rewrites or removes the
 * layout XML the slot's XPath selects, and GetVariables declares the form variable a variable
 * source needs. InferPropertiesFromDatasource fills the node from a data source using the slot's
 * preference flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.IO;
using Artech.Common.Properties;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Annotations;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Artech.Genexus.Common.Objects.Attributes;
using Artech.Genexus.Common.Parts.Form;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Pluralizer = Artech.Common.Helpers.Language.Pluralizer;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two icon keys declared here are the names ImageName returns when a variable or attribute
	/// slot is excluded.
	/// </summary>
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include", ImageProperties = "Source:Include", InternalNameVisible = true)]
	[VariableDef("Variable", VariableVisibilityType_Enum.NOT_INCLUDED, "{InternalName}", true)]

	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// The caption text depends on Source. A variable, or any unlisted source, shows
		/// InternalName. An attribute shows the attribute's name, or the literal "Attribute" while
		/// none is set. An SDT shows "SdtName.FieldSpecifier" when both parts are known, and the
		/// base caption otherwise. The slot name is then added in parentheses. For example,
		/// attribute CustomerName in slot "Title" gives "CustomerName (Title)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string s;
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Variable:
						s = this.InternalName;
						break;
					case DynamicLayoutVariableSourceEnum.Attribute:
						s = (Attribute != null) ? Attribute.GetName(FormDesignerPart.Model) : "Attribute";
						break;
					case DynamicLayoutVariableSourceEnum.SDT:
						if (SDT != null && !String.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !String.IsNullOrEmpty(FieldSpecifier))
						{
							s = String.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
						}
						else
						{
							s = base.InternalCaption;
						}
						break;

					default:
						s = this.InternalName;
						break;
				}

                // Exclusion replaces the text for every source, but the slot suffix is still
                // appended, so an excluded node reads "Not Included (Title)".
                if (!Include)
				{
					s = "Not Included";
				}

				if (String.IsNullOrEmpty(LayoutSlotName))
				{
					return s;
				} 
				else 
				{
					return s + " (" + LayoutSlotName + ")";
				}
			}
		}

		/// <summary>
		/// SDT slots always return the SDT icon whatever their inclusion. Variable and attribute
		/// slots switch to the not-included icons only when WillBeIncluded is false, that is, when
		/// the slot is optional and Include is off.
		/// </summary>
		public override string ImageName
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					if (WillBeIncluded())
					{
						return "Variable";
					}
					else
					{
						return "NOT_INCLUDED_VAR";
					}
				}
				else if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					return "SDTVariable";
				}
				else
				{
					if (WillBeIncluded())
					{
						return "Attribute";
					}
					else
					{
						return "NOT_INCLUDED_ATT";
					}
				}
			}
		}

		/// <summary>
		/// Read-only key that links this node to its LayoutDefinitionVariableNode. Every slot
		/// lookup in this class compares it with the definition children's InternalName.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>(); }
			set
			{
				this.SetPropertyValue("LayoutSlotName", value);
			}
		}

		/// <summary>
		/// Whether an optional slot is filled. IsVisibleProperty shows it only when the matching
		/// slot definition is optional, or when no definition is found.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[DefaultValue(true)]
		public bool Include
		{
			get { return GetPropertyValue<bool>(); }
			set
			{
				this.SetPropertyValue("Include", value);
			}
		}

		/// <summary>
		/// Its default comes from GetDefaultValue and depends on Source. ApplyTransformation writes
		/// it into each matched XML node as labelCaption.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get { return GetPropertyValue<string>(); }
			set
			{
				this.SetPropertyValue("Description", value);
			}
		}

		/// <summary>
		/// Its default is the parent content node's DefaultSource. It decides which property group
		/// IsVisibleProperty shows and how GetAttributeValue builds the slot expression.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>(); }
			set
			{
				this.SetPropertyValue("Source", value);
			}
		}

		/// <summary>
		/// InferPropertiesFromDatasource sets this to true when the slot prefers the primary key.
		/// It is visible only inside a grid.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Description("Include In Selection Key")]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		public bool SelectedKey
		{
			get
			{
				return GetPropertyValue<bool>();
			}
			set
			{
				this.SetPropertyValue("SelectedKey", value);
			}
		}
		
		/// <summary>
		/// Read-only. Its default comes from SDTHandlingHelper.GetSDTReference, based on where this
		/// node sits.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[Category("SDT Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>(); }
			set { this.SetPropertyValue("SDT", value); }
		}
		
		/// <summary>
		/// Field name of the SDT. It is the basis of FieldSpecifier's default.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[Category("SDT Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public string Field
		{
			get { return GetPropertyValue<string>(); }
			set { this.SetPropertyValue("Field", value); }
		}
		
		/// <summary>
		/// Defaults to "&lt;sdt variable&gt;.&lt;Field&gt;" when the helper finds an SDT variable
		/// name, else to Field alone. For example, variable "Customer" with Field "Name" gives
		/// "Customer.Name".
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[Category("SDT Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[ReadOnly(true)]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>(); }
			set { this.SetPropertyValue("FieldSpecifier", value); }
		}

		/// <summary>
		/// Used only for the Variable source. An attribute or a domain reference here decides which
		/// BasedOn slot GetVariables fills and whether LoadFromAttribute is offered.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Variable Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>(); }
			set { this.SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// Defaults to true when the enclosing grid has a base transaction. InitializeGridVariable
		/// reads it only for static grids.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Variable Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>(); }
			set { this.SetPropertyValue("LoadFromAttribute", value); }
		}

		/// <summary>
		/// Defaults to true when the enclosing grid has a data provider. InitializeGridVariable
		/// reads it only for data provider grids.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Variable Definition")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>(); }
			set { this.SetPropertyValue("LoadFromDataProvider", value); }
		}

		[NodePropertyDefinition]
		[Category("Attribute Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>(); }
			set { this.SetPropertyValue("Attribute", value); }
		}

		/// <summary>
		/// Resolves visibility per property name, and any name not listed is visible. BasedOn is
		/// read from the supplied property bag rather than from this node. LoadFromAttribute needs
		/// a grid without a data provider and LoadFromDataProvider needs one with a data provider,
		/// so the two are never shown together.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "VariableName":
					return this.Source == DynamicLayoutVariableSourceEnum.Variable;
				case "LoadFromAttribute":
					if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
					{
						BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
						return basedOn != null && basedOn.BasedOn == BasedOnType.Attribute && parentGrid != null && parentGrid.DataProvider == null;
					}
					return false;
				case "LoadFromDataProvider":
					return this.Source == DynamicLayoutVariableSourceEnum.Variable && parentGrid != null && parentGrid.DataProvider != null;
				case "BasedOn":
					return this.Source == DynamicLayoutVariableSourceEnum.Variable;
				case "SDT":
				case "Field":
				case "FieldSpecifier":
					return this.Source == DynamicLayoutVariableSourceEnum.SDT;
				case "Attribute":
					return this.Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "SelectedKey":
					// An "is" test on a possibly null reference is true just when a grid ancestor
					// exists.
					return parentGrid is BaseGridNode;
				case "Include":
					// Optional slots expose Include. A mandatory slot hides it, and a slot with no
					// matching definition leaves it visible.
					LayoutDefinitionVariableNode layoutDefinitionNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
					if (layoutDefinitionNode != null)
					{
						return layoutDefinitionNode.Optional;
					}
					return true;
			}
			return true;
		}

		/// <summary>
		/// Reports a default only when it computed a non-null value. An SDT source therefore gets
		/// no Description default, and the method returns false for it.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "FieldSpecifier":
					string sdtVariableName;
					KBObjectReference sdtReference;
					// The helper supplies both the SDT reference and the SDT variable name. Only
					// the name is used here, as a prefix before Field.
					SDTHandlingHelper.GetSDTReference(this, out sdtReference, out sdtVariableName);
					if (!string.IsNullOrEmpty(sdtVariableName))
					{
						value = sdtVariableName + "." + Field;
					}
					else
					{
						value = Field;
					}
					break;
				case "Description":
					var variableSource = Source;
					switch (variableSource)
					{
						case DynamicLayoutVariableSourceEnum.Variable:
							value = GetDefaultDescriptionForVariable(properties);
							break;
						case DynamicLayoutVariableSourceEnum.Attribute:
							value = GetDefaultDescriptionForAttribute(properties);
							break;
						default:
							break;
					}
					break;
				case "Source":
					// Each new node inherits the content node's default source.
					value = (this.Parent as LayoutContentNode).DefaultSource;
					break;
				case "LoadFromAttribute":
					{
						// A fresh grid lookup per case, since each case needs only one grid
						// property.
						BaseGridNode grid = this.GetParent<BaseGridNode>();
						value = (grid!=null && grid.BaseTrn != null);
					}
					break;
				case "LoadFromDataProvider":
					{
						BaseGridNode grid = this.GetParent<BaseGridNode>();
						value = (grid!=null && grid.DataProvider !=null);
					}
					break;
				case "SDT":
					KBObjectReference reference;
					// Reuses the sdtVariableName local declared in the FieldSpecifier case, which
					// C# scopes to the whole switch. The name is discarded here and only the
					// reference is kept.
					SDTHandlingHelper.GetSDTReference(this, out reference, out sdtVariableName);
					value = reference;
					break;
			}
			return (value != null);
		}

		/// <summary>
		/// Uses the attribute's contextual title when an attribute is set. Without one it falls
		/// back to the singular form of InternalName. Both values are read from the property bag
		/// passed in.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference attRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (attRef != null)
			{
				Jalnora.Genexus.Common.Objects.Attribute attribute = attRef.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				return attribute.ContextualTitleProperty;
			}
			else
			{
                return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
			}
		}

		/// <summary>
		/// An attribute-based variable takes that attribute's contextual title. A domain-based or
		/// unbased variable uses its name instead: empty when InternalName is empty, otherwise made
		/// singular and split at each lowercase-uppercase boundary. If ToSingular yields
		/// "CustomerName", the regex produces "Customer Name".
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
        {
		    object propertyValue;
		    if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null &&
		        properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn==BasedOnType.Attribute)
		    {
				propertyValue = ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
			}
			else if (String.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
				propertyValue = string.Empty;
            }
            else
            {
                propertyValue = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
            }
            return propertyValue;
        }

		/// <summary>
		/// Excluded optional slots skip all checks, but an excluded slot whose definition is
		/// mandatory is still validated. Only the first failure for the current source is reported:
		/// one error naming the slot and the parent caption. The method then returns false, and
		/// true otherwise.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool mustValidate = true;
			if (!Include)
			{
				LayoutDefinitionVariableNode layoutDefinitionNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
				mustValidate = !layoutDefinitionNode.Optional;
			}
			if (mustValidate)
			{
				string parentCaption;
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Variable:
						if (this.BasedOn == null)
						{
							parentCaption = (this.Parent as LayoutContentNode).InternalCaption;
							output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, parentCaption), MessageLevel.Error, new FormDesignerPosition(this)));
							return false;
						}
						// Only ASCII letters, digits and underscores are allowed, so "Cust_Id2"
						// passes and "Cust-Id" fails.
						if (!Regex.IsMatch(this.VariableName, "^[A-Za-z0-9_]+$"))
						{
							parentCaption = (this.Parent as LayoutContentNode).InternalCaption;
							output.Add(new OutputError(String.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, parentCaption), MessageLevel.Error, new FormDesignerPosition(this)));
							return false;
						}
						break;
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (this.Attribute == null)
						{
							parentCaption = (this.Parent as LayoutContentNode).InternalCaption;
							output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, parentCaption), MessageLevel.Error, new FormDesignerPosition(this)));
							return false;
						}
						break;
					case DynamicLayoutVariableSourceEnum.SDT:
						if (string.IsNullOrEmpty(this.FieldSpecifier))
						{
							parentCaption = (this.Parent as LayoutContentNode).InternalCaption;
							output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, parentCaption), MessageLevel.Error, new FormDesignerPosition(this)));
							return false;
						}
						break;
				}
			}
            return true;
		}

		/// <summary>
		/// The slot definition's XPath selects the placeholder nodes inside xml. An excluded
		/// optional slot deletes them. Every other case, including an excluded mandatory slot,
		/// rewrites them and records each rewritten node in modifiedNodes.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			LayoutDefinitionVariableNode layoutDefinitionNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
			if (layoutDefinitionNode.Optional && Include == false )
			{
				// Matches are gathered first so the document is not changed while the selected
				// node list is still being enumerated.
				List<XmlNode> xmlNodesToRemove = new List<XmlNode> ();
				foreach ( XmlNode xmlNode in xml.SelectNodes(layoutDefinitionNode.VariableXpathSearchExpression))
				{
					xmlNodesToRemove.Add(xmlNode);
				}
				foreach ( XmlNode xmlNode in xmlNodesToRemove)
				{
					xmlNode.ParentNode.RemoveChild(xmlNode);
				}
			}
			else
			{
				foreach (XmlNode xmlNode in xml.SelectNodes(layoutDefinitionNode.VariableXpathSearchExpression))
				{
					// Each placeholder node is pointed at this node's expression, and its label is
					// set from Description.
					xmlNode.Attributes["attribute"].Value = GetAttributeValue();
					SDLayoutHelper.SetProperty(xmlNode, "labelCaption", this.Description);

					// Only SDT slots get a fieldSpecifier property, resolved through the helper
					// from the SDT reference and FieldSpecifier.
					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{												
						SDLayoutHelper.SetProperty (xmlNode, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier ((FormDesignerPart as KBObjectPart).Model, this.SDT, this.FieldSpecifier));	
					}
					modifiedNodes.Add(xmlNode);
				}
			}
						
		}

		/// <summary>
		/// Finds the ancestor that defines the SDT and walks it through the helper to get the
		/// variable name. It throws when this node is not inside such a section, naming Field in
		/// the message.
		/// </summary>
		public string GetSDTVariableName()
		{
			BaseDesignerNode sdtDefinerNode = SDTHandlingHelper.GetSDTDefinerNode(this);
			if (sdtDefinerNode == null)
			{
				throw new SDPanelDesignerException(String.Format(Messages.VariableNodeMustExistWithinSDTSection, this.Field));
			}
			return SDTHandlingHelper.GetSDTVariableName_recursive(sdtDefinerNode);
		}


		/// <summary>
		/// Variables and SDTs are referenced with a leading "&amp;", while an attribute is
		/// referenced by its bare name. For example, a variable named "Price" gives "&amp;Price".
		/// Any other Source throws.
		/// </summary>
		private string GetAttributeValue()
		{
			switch (Source)
			{					
				case DynamicLayoutVariableSourceEnum.Variable:
					return "&" + this.GetVariableNameFromId("Variable");
				case DynamicLayoutVariableSourceEnum.Attribute:
					return this.Attribute.GetName(FormDesignerPart.Model);
				case DynamicLayoutVariableSourceEnum.SDT:
					return "&" + GetSDTVariableName();
			}
			throw new SDPanelDesignerException(String.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
		}
		
		/// <summary>
		/// The key is the slot definition's own placeholder variable with "&amp;", and the value is
		/// what that placeholder should be replaced by. Nothing is added for an excluded optional
		/// slot.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			LayoutDefinitionVariableNode layoutDefinitionNode = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionVariableNode;
			if (!(layoutDefinitionNode.Optional && !this.Include))
			{
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute || this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					variableNameMap ["&" + layoutDefinitionNode.GetVariableNameFromId("Variable")] = this.GetAttributeValue();
				}
				else
				{
					// When the grandparent is a grid, the SDT expression must address the current
					// collection item, so the helper builds it. Outside a grid the expression is
					// the SDT variable, a dot, and FieldSpecifier.
					if (this.Parent.Parent is BaseGridNode)
					{
						Jalnora.Genexus.Common.Objects.SDT sdt = this.SDT.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.SDT;						
						variableNameMap ["&" + layoutDefinitionNode.GetVariableNameFromId("Variable")] = SDTHandlingHelper.GetCurrentItemExpression (this.GetAttributeValue(), sdt, this.FieldSpecifier);
					}
					else
					{
						variableNameMap ["&" + layoutDefinitionNode.GetVariableNameFromId("Variable")] = this.GetAttributeValue() + "." + this.FieldSpecifier;
					}
				}
			}
		}

		/// <summary>
		/// An iterator, so none of this runs until the result is enumerated. It yields at most one
		/// variable, and only for the Variable source. A domain-based variable fills DomainBasedOn,
		/// and any other BasedOn kind is loaded as an attribute into AttributeBasedOn.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			LayoutVariableNode layoutVariableNode = this;
			if (layoutVariableNode.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				var formRuleVariable = new Jalnora.Genexus.Common.Variable(varPart);
				if (layoutVariableNode.BasedOn.BasedOn != BasedOnType.Domain)
				{
					formRuleVariable.AttributeBasedOn = ( KBObject.Get(layoutVariableNode.FormDesignerPart.Model, layoutVariableNode.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute);
				}
				else
				{
					formRuleVariable.DomainBasedOn = (KBObject.Get(layoutVariableNode.FormDesignerPart.Model, layoutVariableNode.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain);
				}
				yield return new FormVariable(formRuleVariable, "Variable");
			}
		}
		
		/// <summary>
		/// Tries the preference flags in fixed order: primary key, description attribute, image
		/// attribute, then domain matches. Each later step runs only while nothing has been found.
		/// SelectedKey is set as soon as the primary key is preferred, even if pkAtt is null and a
		/// later step wins.
		/// </summary>
		internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute foundAtt = null;
			if (varDefinition.PreferPrimaryKey)
			{
				foundAtt = pkAtt;
				SelectedKey = true;
			}
			if (foundAtt == null && varDefinition.PreferDescriptionAttribute)
			{
				foundAtt = datt;
			}
			if (foundAtt == null && varDefinition.PreferImageAttribute)
			{
				foundAtt = iatt;
			}
			// The first domain pass compares each candidate's BasedOn key directly with the
			// preferred domain key.
			if (foundAtt == null && varDefinition.PreferAttributesBasedOnDomain !=null)
			{
				foundAtt = candidateAttributes.FirstOrDefault(t => t.BasedOn != null && t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
			}
			// The second pass loads each candidate's BasedOn object and compares the domain that
			// object is itself based on.
			if (foundAtt == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				foundAtt = candidateAttributes.FirstOrDefault(t =>
				{
					Jalnora.Genexus.Common.IDomainTypedObject domainTypedObject = (t.BasedOn != null) ? KBObject.Get(FormDesignerPart.Model, t.BasedOn.ObjKey) as Jalnora.Genexus.Common.IDomainTypedObject : null;
					return domainTypedObject != null && domainTypedObject.DomainBasedOn != null && domainTypedObject.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
				});
			}

			// The chosen attribute supplies the candidate name, Field and BasedOn. Attribute is
			// built from the BasedOn key.
			if (foundAtt != null)
			{
				CandidateInternalName = foundAtt.Name;
				this.Field = foundAtt.Name;
				this.BasedOn = foundAtt.BasedOn;
				this.Attribute = new KBObjectReference(foundAtt.BasedOn.ObjKey);
				return;
			}

			// With no match the candidate name is the enum name of Source, for example "Variable".
			CandidateInternalName = Source.ToString();
		}

		/// <summary>
		/// True unless the slot definition is optional and Include is off. ImageName relies on
		/// this.
		/// </summary>
		private bool WillBeIncluded()
		{
			return (Include || ((this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode).Optional != true);
		}


		#region IGridVariableNode, IGridSDTVariableNode and IGridAttributeNode Members

		/// <summary>
		/// These grid interface members return fixed values, so this node never asks for a
		/// selection column or key variable.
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
		/// Generated from the id "Variable". GetAttributeValue uses the same id, and GetVariables
		/// registers its FormVariable under the same id string.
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
		/// Returns assignment lines for grid start-up. A static grid assigns from the attribute
		/// when the variable is attribute-based and LoadFromAttribute is on. A data provider grid
		/// copies the same-named member of the grid's item variable. For example, Price with item
		/// DPItem gives "&amp;Price = &amp;DPItem.Price". Other grid types return an empty string.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder globalMainInitializations = new StringBuilder();
			if (GridType == GridType_Enum.StaticGrid)
			{
				if (BasedOn.BasedOn == BasedOnType.Attribute)
				{
					if (this.LoadFromAttribute)
					{
						var attributeReference = new KBObjectReference(this.BasedOn.ObjKey);
						globalMainInitializations.AppendLine(String.Format("&{0} = {1}", VariableName, attributeReference.GetName(FormDesignerPart.Model)));
					}
                }
			}
			else if (GridType == GridType_Enum.DataProviderGrid)
			{
				if (this.LoadFromDataProvider)
				{
					globalMainInitializations.AppendLine(String.Format("&{0} = &{1}.{0}", VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
				}
			}
			return globalMainInitializations.ToString();
		}
		#endregion

		#region IValidateNode Members

		public override int GetHelpPageId()
		{
			return 20899;
		}

		/// <summary>
		/// The explicit interface member forwards to the IsValid defined on this node or its base.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return this.IsValid();
		}

		#endregion
	}
}
