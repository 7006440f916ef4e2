/*
 * Represents one variable slot of a dynamic layout, filled from a plain variable, an attribute or
 * an SDT field as chosen by Source. Property attributes connect each property to resolver methods:
 * IsVisibleProperty hides what does not fit the current source, and GetDefaultValue derives
 * defaults from the parent content node, the enclosing grid or the SDT helper. During generation,
 * AddControlsToTransformationMap maps the slot's template variable name to this node's reference,
 * and ApplyTransformation rewrites or removes the matching XML elements. Several methods find the
 * slot's definition by matching LayoutSlotName against the InternalName of the layout definition's
 * children, so those two values must stay equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using System.ComponentModel;
using Artech.Architecture.Common;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.Xml;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Common.Helpers.Language;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes 
{
	/// <summary>
	/// The two IconDef names are the not-included values that ImageName returns for attribute and
	/// variable slots that will be left out.
	/// </summary>
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable",
		typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true,
		CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include",
		ImageProperties = "Source:Include")]
	[VariableDef("Variable", VariableVisibilityType_Enum.Visible, "{InternalName}", true)]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator
		, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode
		, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// Checks are ordered, so an excluded slot always reads "Not Included" whatever its source;
		/// an attribute slot with no reference falls back to the word "Attribute". For example, SDT
		/// "Customer" with FieldSpecifier "Items.Name" in slot "Title" gives "Customer.Items.Name
		/// (Title)", and an empty slot name drops the parenthesised suffix.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string caption;

				if (!Include)
					caption = "Not Included";
				else if (Source == DynamicLayoutVariableSourceEnum.Attribute && Attribute == null)
					caption = "Attribute";
				else if (Source == DynamicLayoutVariableSourceEnum.Attribute)
					caption = Attribute.GetName(FormDesignerPart.Model);
				else if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					if (SDT != null && !String.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !String.IsNullOrEmpty(FieldSpecifier))
						caption = String.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
					else
						caption = base.InternalCaption;
				}
				else
					caption = InternalName;

				if (String.IsNullOrEmpty(LayoutSlotName))
					return caption;
				
				return caption + " (" + LayoutSlotName + ")";
			}
		}

		/// <summary>
		/// SDT slots keep one icon whether or not they are included; the other sources switch to
		/// the not-included icons when WillBeIncluded is false.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						return WillBeIncluded() ? "Attribute" : "NOT_INCLUDED_ATT";
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					default:
						return WillBeIncluded() ? "Variable" : "NOT_INCLUDED_VAR";
				}
			}
		}

		#region Properties

		/// <summary>
		/// Key that ties this node to the layout definition child with the same InternalName; it is
		/// read-only because every definition lookup depends on it.
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnly(true), DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Defaults to true; IsVisibleProperty shows it only when the matching definition is
		/// optional or no definition matches.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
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
		/// InferPropertiesFromDatasource sets this to true when the definition prefers the primary
		/// key; IsVisibleProperty shows it only inside a grid.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[DefaultValue(false)]
		[Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		/// <summary>
		/// Its default comes from SDTHandlingHelper.GetSDTReference through the "SDT" case of
		/// GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("SDT Definition")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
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
		/// Default is the helper's prefix joined to Field, so prefix "Items" and Field "Name" give
		/// "Items.Name"; an empty prefix gives just "Name".
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		[ReadOnly(true)]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set {  SetPropertyValue("BasedOn", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Variable Definition")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Variable Definition")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Attribute Definition")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute),
			AllowNone=false, AllowMissingObject=false)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		#endregion
		#region Kbase Logic public methods (IGeneration and description methods)

		/// <summary>
		/// The enclosing grid is looked up once and shared by the cases that depend on it; any
		/// property not listed stays visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode parent = this.GetParent<BaseGridNode>();

			switch (propertyName)
			{
				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;
				// Shown only for a Variable based on an attribute inside a grid without a data
				// provider; BasedOn is read from the bag, so the pending value counts.
				case "LoadFromAttribute":
				{
					if (Source != DynamicLayoutVariableSourceEnum.Variable)
						return false;
					var value = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
					if (value == null || value.BasedOn != BasedOnType.Attribute)
						return false;
					return parent != null && parent.DataProvider == null;
				}
				case "SDT":
				case "Field":
				case "FieldSpecifier":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "VariableName":
				case "BasedOn":
				{
					return Source == DynamicLayoutVariableSourceEnum.Variable;
				}
				// Mirrors the LoadFromAttribute case: it needs a grid that has a data provider.
				case "LoadFromDataProvider":
				{
					if (Source != DynamicLayoutVariableSourceEnum.Variable)
						return false;
					return parent != null && parent.DataProvider != null;
				}
				case "SelectedKey":
				{
					return parent != null;
				}
				// A slot with no matching definition is treated as optional, so Include stays
				// editable.
				case "Include":
				{
					LayoutDefinitionVariableNode optionalDefinition =
						(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.
						FirstOrDefault((n => (n.InternalName == LayoutSlotName)))
						as LayoutDefinitionVariableNode;

					return optionalDefinition == null || optionalDefinition.Optional;
				}
				default:
					return true;
			}
		}
		/// <summary>
		/// Returns true only when a non-null value was produced; the two Load cases always box a
		/// bool, so they always report a default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			Jalnora.Architecture.Common.Objects.KBObjectReference sdtReference = null;
			string fieldSpecifier;
			switch (propertyName)
			{

				// Source defaults to whatever the parent content node declares as its default.
				case "Source":
					LayoutContentNode nd = Parent as LayoutContentNode;
					value = nd.DefaultSource;
					break;
				// The SDT source gets no default description because the value stays null.
				case "Description":
					DynamicLayoutVariableSourceEnum source = Source;
					if (source == DynamicLayoutVariableSourceEnum.Attribute)
						value = GetDefaultDescriptionForAttribute(properties);
					else if (source == DynamicLayoutVariableSourceEnum.Variable)
						value = GetDefaultDescriptionForVariable(properties);
					else
						value = null;
					break;
				case "FieldSpecifier":
				{
					SDTHandlingHelper.GetSDTReference(this, out sdtReference, out fieldSpecifier);
					if (!String.IsNullOrEmpty(fieldSpecifier))
						value = fieldSpecifier + "." + properties.GetPropertyValue<string>("Field");
					else
						value = properties.GetPropertyValue<string>("Field");
					break;
				}
				case "SDT":
				{
					SDTHandlingHelper.GetSDTReference(this, out sdtReference, out fieldSpecifier);
					value = sdtReference;
					break;
				}
				// Each flag defaults to true only inside a grid with a data provider, or with a
				// base transaction, respectively.
				case "LoadFromDataProvider":
					BaseGridNode parent = this.GetParent<BaseGridNode>();
					value = (parent != null && parent.DataProvider != null);
					break;
				case "LoadFromAttribute":
					parent = this.GetParent<BaseGridNode>();
					value = (parent != null && parent.BaseTrn != null);
					break;
					
				default:
					value = null;
					break;
			}

			return value != null;
		}

		/// <summary>
		/// With a referenced attribute, its contextual title is used; without one, the singular
		/// form of InternalName is used.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			Jalnora.Architecture.Common.Objects.KBObjectReference attRef = properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("Attribute");
			if (attRef != null)
			{
				return (attRef.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
			}
			else
			{
				return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
			}
		}

		/// <summary>
		/// Priority is attribute title, then empty text for an empty name, then the singular name
		/// split before each capital that follows a lowercase letter, e.g. "CustomerName" becomes
		/// "Customer Name", while "URLText" is not split between L and T.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object value;
			if ((properties.GetPropertyValue<BasedOnReference>("BasedOn")) != null && (properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute))
			{
				value = ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
			}
			else if (String.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				value = String.Empty;
			}
			else
			{
				value = System.Text.RegularExpressions.Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
			}
			return value;
		}

		/// <summary>
		/// Each failing check adds one error and returns at once, so a single call reports at most
		/// one message for the node.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool mustValidate = true;
			// An excluded slot is validated only when its definition is not optional, so an
			// optional slot that was switched off never reports errors. A slot with no
			// definition counts as optional, as in IsVisibleProperty.
			if (!Include)
			{
				LayoutDefinitionVariableNode optionalVariableDefinition =
					(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.
					FirstOrDefault(n => (n.InternalName == LayoutSlotName)) as LayoutDefinitionVariableNode;

				mustValidate = optionalVariableDefinition != null && !optionalVariableDefinition.Optional;
			}

			if (!mustValidate)
				return true;

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					// An empty VariableName fails this pattern too, since the pattern needs at
					// least one letter, digit or underscore.
					if (BasedOn == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption),MessageLevel.Error,new FormDesignerPosition (this)));
						return false;
					}
					else if (!System.Text.RegularExpressions.Regex.IsMatch(VariableName,"^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption),MessageLevel.Error,new FormDesignerPosition (this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption),MessageLevel.Error,new FormDesignerPosition (this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					if (String.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption),MessageLevel.Error,new FormDesignerPosition (this)));
						return false;
					}
					break;
				default:
					break;
			}

			return true;
		}

		/// <summary>
		/// Assumes a definition exists for LayoutSlotName in layoutNode; the XPath expression on
		/// that definition selects the template elements this slot owns.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			LayoutDefinitionVariableNode optionalVariableDefinition =
				layoutNode.Children.FirstOrDefault(n => (n.InternalName == LayoutSlotName)) as LayoutDefinitionVariableNode;

			if (optionalVariableDefinition.Optional && !Include)
			{
				// Matches are copied into a list before removal so that deleting nodes does not
				// disturb the node list while it is being enumerated.
				List<XmlNode> variables = new List<XmlNode>();
				foreach (XmlNode variable in xml.SelectNodes(optionalVariableDefinition.VariableXpathSearchExpression))
				{
					variables.Add(variable);
				}

				foreach (XmlNode variable in variables)
				{
					variable.ParentNode.RemoveChild(variable);
				}
				
				return;
			}
			
			// Each match gets this node's reference in its "attribute" XML attribute and the
			// Description as its label; SDT slots also get the resolved field specifier. Touched
			// nodes are appended to modifiedNodes for the caller.
			foreach (XmlNode variable in xml.SelectNodes(optionalVariableDefinition.VariableXpathSearchExpression))
			{
				variable.Attributes["attribute"].Value = GetAttributeValue();

				SDLayoutHelper.SetProperty(variable, "labelCaption", Description);

				if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					SDLayoutHelper.SetProperty(variable, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(((KBObjectPart)FormDesignerPart).Model, this.SDT, this.FieldSpecifier));
				}

				modifiedNodes.Add(variable);
			}
		}
		/// <summary>
		/// Throws when no enclosing node defines an SDT; otherwise the helper builds the name from
		/// that defining node.
		/// </summary>
		public string GetSDTVariableName()
		{
			BaseDesignerNode sdtDefiner = SDTHandlingHelper.GetSDTDefinerNode(this);
			if(sdtDefiner == null)
			{
				throw new SDPanelDesignerException(String.Format(Messages.VariableNodeMustExistWithinSDTSection, Field));
			} 
			return SDTHandlingHelper.GetSDTVariableName_recursive(sdtDefiner);
		}

		/// <summary>
		/// Variables and SDTs are returned with an "&amp;" prefix, while attributes are returned as
		/// a bare name. For example, a variable slot whose generated name is Title yields
		/// "&amp;Title".
		/// </summary>
		private string GetAttributeValue()
		{
			string s;

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.SDT:
					s = "&" + GetSDTVariableName();
					break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					s = Attribute.GetName(this.FormDesignerPart.Model);
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					s = "&" + GetVariableNameFromId("Variable");
					break;
				default:
					throw new SDPanelDesignerException(string.Format(Messages.ErrorUnsupportedSourceForLayoutVariable,this.Name));
			}

			return s;
		}
		/// <summary>
		/// Uses the same inclusion rule as WillBeIncluded. The key is the definition's template
		/// variable name with "&amp;", and the indexer overwrites, so a second node with the same
		/// key replaces the first.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			LayoutDefinitionVariableNode optionalVariableDefinition =
				layoutNode.Children.FirstOrDefault(n => (n.InternalName == LayoutSlotName)) as LayoutDefinitionVariableNode;

			if ((optionalVariableDefinition.Optional == false || Include))
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute || Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					variableNameMap["&" + optionalVariableDefinition.GetVariableNameFromId("Variable")] = GetAttributeValue();
				}
				else
				{
					// When the grandparent is a grid, the SDT value is reached through
					// CurrentItem, e.g. "&Customers.CurrentItem.Name" instead of
					// "&Customers.Name".
					if (this.Parent.Parent is BaseGridNode)
					{
						variableNameMap["&" + optionalVariableDefinition.GetVariableNameFromId("Variable")] = this.GetAttributeValue() + ".CurrentItem." + this.FieldSpecifier;
					}
					else
					{
						variableNameMap["&" + optionalVariableDefinition.GetVariableNameFromId("Variable")] = this.GetAttributeValue() + "." + this.FieldSpecifier;
					}
				}
			}
		}

		/// <summary>
		/// Lazy iterator that yields nothing for non-Variable sources and one FormVariable with id
		/// "Variable" otherwise.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (Source != DynamicLayoutVariableSourceEnum.Variable)
				yield break;

			Variable variable = new Variable(varPart);
			// Any BasedOn kind other than Domain is treated as an attribute; the "as" casts leave
			// the property null when the key resolves to another type.
			if (BasedOn.BasedOn == BasedOnType.Domain)
				variable.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
			else
				variable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;

			yield return new FormVariable(variable, "Variable");
		}

		#endregion
		#region Kbase Logic methods (manipulation inside IDE only)

		/// <summary>
		/// Tries, in order, the primary key, the description attribute, the image attribute and two
		/// domain matches; each step runs only if the earlier ones chose nothing. SelectedKey is
		/// set as soon as the primary key is preferred, even when pkAtt is null.
		/// </summary>
		internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute chosenAttribute = null;
			if (varDefinition.PreferPrimaryKey)
			{
				chosenAttribute = pkAtt;
				SelectedKey = true;
			}
			if (chosenAttribute == null && varDefinition.PreferDescriptionAttribute)
				chosenAttribute = datt;
			if (chosenAttribute == null && varDefinition.PreferImageAttribute)
				chosenAttribute = iatt;
			if (chosenAttribute == null && varDefinition.PreferAttributesBasedOnDomain != null)
				chosenAttribute = candidateAttributes.FirstOrDefault(t => t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
			// The second domain pass loads each candidate's BasedOn object and compares that
			// object's own domain, so it also matches attributes based on something that is itself
			// based on the preferred domain.
			if (chosenAttribute == null && varDefinition.PreferAttributesBasedOnDomain != null)
				chosenAttribute = candidateAttributes.FirstOrDefault(t =>
				{
					IDomainTypedObject domainTypedObj = (KBObject.Get(this.FormDesignerPart.Model, t.BasedOn.ObjKey) as IDomainTypedObject);
					if (domainTypedObj == null || domainTypedObj.DomainBasedOn == null)
						return false;
					return domainTypedObj.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
				});
			
			if (chosenAttribute != null)
			{
				// A chosen attribute fills the name, Field, BasedOn and Attribute together;
				// without one, the name falls back to the source's enum name, such as "Variable".
				CandidateInternalName = chosenAttribute.Name;
				Field = chosenAttribute.Name;
				BasedOn = chosenAttribute.BasedOn;
				Attribute = new KBObjectReference(chosenAttribute.BasedOn.ObjKey);
			}
			else
			{
				CandidateInternalName = Source.ToString();
			}
		}

		#endregion
		/// <summary>
		/// A slot is left out only when Include is false and its definition is optional; a required
		/// slot counts as included either way.
		/// </summary>
		private bool WillBeIncluded()
		{
			LayoutDefinitionVariableNode optionalVariableDefinition =
				(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.
				FirstOrDefault(n => (n.InternalName == LayoutSlotName)) as LayoutDefinitionVariableNode;

			return Include || !optionalVariableDefinition.Optional;
		}
		
		#region IGridVariableNode Members
		
		/// <summary>
		/// These members are fixed constants: the slot is never shown in a selected grid and
		/// supplies no selected-variable or key-variable names.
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
		
		#endregion
		#region IGridAttributeNode Members

		/// <summary>
		/// Uses the same "Variable" id as GetVariables and GetAttributeValue, so validation,
		/// declaration and references all use one name.
		/// </summary>
		public string VariableName
		{
			get { return GetVariableNameFromId("Variable"); }
		}
		
		string IGridVariableNode.InternalName
		{
			get { return InternalName; }
		}
		
		/// <summary>
		/// Used from grid to generate the var initialization code, it can be used to return more than 
		/// one line, like in domains and SDTs implementations
		/// </summary>
		/// <returns>the code to initialize the variable</returns>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			// A transaction grid emits "&Var = AttName" only for attribute-based variables with
			// LoadFromAttribute. A data provider grid emits, for VariableName "Price" and item
			// variable "DPItem", "&Price = &DPItem.Price". Any other case returns an empty string.
			StringBuilder initCode = new StringBuilder();

			if (GridType == GridType_Enum.TransactionGrid)
			{
				if (BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
				{
					KBObjectReference variableObjRef = new KBObjectReference(BasedOn.ObjKey);
					initCode.AppendLine(String.Format("&{0} = {1}", VariableName, variableObjRef.GetName(this.FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid && LoadFromDataProvider)
			{
				initCode.AppendLine(String.Format("&{0} = &{1}.{0}", VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}

			return initCode.ToString();
		}

		#endregion
		/// <summary>
		/// Return HelpPage Id.
		/// </summary>
		/// <returns>an Int32 with the Id of the help page</returns>
		public override Int32 GetHelpPageId()
		{
			return 20899;
		}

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
