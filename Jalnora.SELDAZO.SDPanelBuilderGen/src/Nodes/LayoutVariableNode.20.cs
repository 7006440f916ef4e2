/*
 * A designer node that fills one named slot of a dynamic layout with a variable, an attribute or
 * an SDT field, chosen by Source. Every property is kept in the base property bag.
 * IsVisibleProperty and GetDefaultValue show only the properties that fit the current Source, and
 * derive defaults from the enclosing BaseGridNode and the parent LayoutContentNode. The slot's
 * definition is found by matching LayoutSlotName against the InternalName of the children of the
 * parent's layout definition elements. That definition's Optional flag decides whether an excluded
 * node is validated, drawn as not included, or removed from the layout XML. ApplyTransformation,
 * AddControlsToTransformationMap, GetVariables and InitializeGridVariable then turn the node into
 * layout XML edits, name mappings, a form variable and assignment code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Services;
using Jalnora.Common.Properties;
using Jalnora.Common.UI.Controls.Design;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Common.Helpers.Language;
using AST = Jalnora.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Location;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// ImageName returns the NOT_INCLUDED_VAR and NOT_INCLUDED_ATT icon keys registered here; the
	/// "Variable" key of VariableDef is the same id passed to GetVariableNameFromId and
	/// FormVariable below.
	/// </summary>
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[VariableDef("Variable", VariableVisibilityType_Enum.System | VariableVisibilityType_Enum.Protected, "{InternalName}", true)]
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include", ImageProperties = "Source:Include")]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		#region Overrides BaseDesignerNode
		/// <summary>
		/// An excluded node reads "Not Included". An attribute falls back to the literal
		/// "Attribute" when none is set. An SDT shows "Sdt.FieldSpecifier" only when both parts are
		/// non-empty. A non-empty slot name is then appended, e.g. "Customer.Name (Title)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string caption;
				if (this.Include)
				{
					switch (this.Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							caption = this.Attribute != null ? this.Attribute.GetName(FormDesignerPart.Model) : "Attribute";
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							caption = this.SDT != null && !string.IsNullOrEmpty(this.SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(this.FieldSpecifier) ?
									  string.Format("{0}.{1}", this.SDT.GetName(FormDesignerPart.Model), this.FieldSpecifier) :
									  base.InternalCaption;
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
						default:
							caption = base.InternalName;
							break;
					}
				}
				else
					caption = "Not Included";

				if (string.IsNullOrEmpty(LayoutSlotName))
					return caption;
				else
					return caption + " (" + LayoutSlotName + ")";
			}
		}

		public override string ImageName
		{
			get
			{
				// The SDT source always gets the same icon; the other sources use WillBeIncluded,
				// so a required slot keeps its normal icon even when Include is false.
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (WillBeIncluded()) return "Attribute";
						return "NOT_INCLUDED_ATT";
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					case DynamicLayoutVariableSourceEnum.Variable:
					default:
						if (WillBeIncluded()) return "Variable";
						return "NOT_INCLUDED_VAR";
				}
			}
		}
		#endregion


		#region Properties displayed in designer view

		/// <summary>
		/// This is the key used to find the slot definition among the layout definition children;
		/// when empty, InternalCaption adds no suffix.
		/// </summary>
		[DefaultValue("")]
		[ReadOnly(true)]
		[NodePropertyDefinition]
		public string LayoutSlotName
		{
			get { return base.GetPropertyValue<string>("LayoutSlotName"); }
			set { this.SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// IsVisibleProperty hides this property when the matched slot definition is not optional;
		/// when no definition matches, it stays visible.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool Include
		{
			get { return base.GetPropertyValue<bool>("Include"); }
			set { this.SetPropertyValue("Include", value); }
		}

		/// <summary>
		/// GetDefaultValue supplies this default: for the Variable and Attribute sources it uses
		/// the helper methods below, and for the SDT source it gives null.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get { return base.GetPropertyValue<string>("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Defaults to the DefaultSource of the parent LayoutContentNode.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return base.GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { this.SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// InferPropertiesFromDatasource sets this to true when the slot prefers the primary key;
		/// it is visible only inside a BaseGridNode.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Include In Selection Key")]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[DefaultValue(false)]
		public bool SelectedKey
		{
			get { return base.GetPropertyValue<bool>("SelectedKey"); }
			set { this.SetPropertyValue("SelectedKey", value); }
		}
		#endregion

		#region Properties displayed in the property grid

		#region Based on SDT

		/// <summary>
		/// Its default comes from SDTHandlingHelper.GetSDTReference through GetDefaultValue.
		/// </summary>
		[KBObjectReferenceSettings(typeof(AST.Objects.SDT))]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("SDT Definition")]
		[ReadOnly(true)]
		public KBObjectReference SDT 
		{ 
			get { return base.GetPropertyValue<KBObjectReference>("SDT"); }
			set { this.SetPropertyValue("SDT", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		public string Field 
		{ 
			get { return base.GetPropertyValue<string>("Field"); }
			set { this.SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// The default is the SDT internal name, a dot, and Field; e.g. "Items" and "Price" give
		/// "Items.Price", and with no internal name it is just Field. Validation requires it to be
		/// non-empty for the SDT source.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[Category("SDT Definition")]
		public string FieldSpecifier
		{
			get { return base.GetPropertyValue<string>("FieldSpecifier"); }
			set { this.SetPropertyValue("FieldSpecifier", value); }
		}

		#endregion

		#region Variable

		/// <summary>
		/// Validation requires this for the Variable source; GetVariables and
		/// InitializeGridVariable read BasedOn.BasedOn from it.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition]
		[Category("Variable Definition")]
		public BasedOnReference BasedOn
		{
			get { return base.GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { this.SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// Defaults to true only when the enclosing grid has a BaseTrn; it is shown only when
		/// BasedOn is an attribute and the grid has no DataProvider.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Variable Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool LoadFromAttribute
		{
			get { return base.GetPropertyValue<bool>("LoadFromAttribute"); }
			set { this.SetPropertyValue("LoadFromAttribute", value); }
		}

		/// <summary>
		/// Defaults to, and is shown only when, the enclosing grid has a DataProvider and the
		/// source is Variable.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Variable Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool LoadFromDataProvider
		{
			get { return base.GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { this.SetPropertyValue("LoadFromDataProvider", value); }
		}
		#endregion

		#region Attribute
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(AST.Objects.Attribute), AllowMissingObject=false, AllowNone=false)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Attribute Definition")]
		public KBObjectReference Attribute
		{
			get { return base.GetPropertyValue<KBObjectReference>("Attribute"); }
			set { this.SetPropertyValue("Attribute", value); }
		}
		#endregion

		#endregion

		#region IsVisible

		/// <summary>
		/// LoadFromAttribute reads BasedOn from the supplied property bag, so it follows values
		/// still being edited; the other cases use this node's own Source.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode parentBaseGridNode = GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "BasedOn":
				case "VariableName":
					return this.Source == DynamicLayoutVariableSourceEnum.Variable;
				case "LoadFromDataProvider":
					return this.Source == DynamicLayoutVariableSourceEnum.Variable && parentBaseGridNode != null && parentBaseGridNode.DataProvider != null;
				case "LoadFromAttribute":
					return this.Source == DynamicLayoutVariableSourceEnum.Variable && 
						propertyBag.GetPropertyValue<BasedOnReference>("BasedOn") != null && 
						propertyBag.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute &&
						parentBaseGridNode != null && parentBaseGridNode.DataProvider == null;
				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "SDT":
				case "FieldSpecifier":
				case "Field":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "Include":
					// The Parent cast to LayoutContentNode is used directly; the first child whose
					// InternalName equals the slot name is the definition.
					LayoutDefinitionVariableNode defVar = (LayoutDefinitionVariableNode)((this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements()).Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
					return defVar != null ? defVar.Optional : true;
				case "SelectedKey":
					return parentBaseGridNode != null;
				default:
					return true;
			}
		}
		#endregion

		#region GetDefaultValue

		/// <summary>
		/// Returns true only when a non-null value was produced. The two boolean cases box their
		/// result, so they report a default even when it is false; Description for the SDT source
		/// yields null and reports none.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			string internalName;
			KBObjectReference sdtReference;
			BaseGridNode parentBaseGridNode = GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "Description":
					DynamicLayoutVariableSourceEnum source = this.Source;
					if (source == DynamicLayoutVariableSourceEnum.Variable)
						value = GetDefaultDescriptionForVariable(properties);
					else if (source == DynamicLayoutVariableSourceEnum.Attribute)
						value = GetDefaultDescriptionForAttribute(properties);
					else
						value = null;
					break;

				case "FieldSpecifier":
					// Only the internal name from the helper is used here; the SDT reference
					// output is ignored.
					SDTHandlingHelper.GetSDTReference(this, out sdtReference, out internalName);
					if (!string.IsNullOrEmpty(internalName))
						value = internalName + "." + Field;
					else
						value = Field;
					break;

				case "LoadFromAttribute":
					value = parentBaseGridNode != null && parentBaseGridNode.BaseTrn != null;
					break;

				case "LoadFromDataProvider":
					value = parentBaseGridNode != null && parentBaseGridNode.DataProvider != null;
					break;

				case "Source":
					value = (this.Parent as LayoutContentNode).DefaultSource;
					break;

				case "SDT":
					SDTHandlingHelper.GetSDTReference(this, out sdtReference, out internalName);
					value = sdtReference;
					break;

				default:
					value = null;
					break;
			}
			return value != null;
		}
		#endregion GetDefaultValue

		#region Internal methods
		/// <summary>
		/// Uses the referenced attribute's contextual title, or else the singular form of the
		/// node's InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference attribute = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (attribute != null)
				return (attribute.GetKBObject(FormDesignerPart.Model) as AST.Objects.Attribute).ContextualTitleProperty;
			else
				return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		/// <summary>
		/// An attribute-based variable takes that attribute's contextual title. Otherwise the
		/// singular InternalName gets a space at each lowercase-to-uppercase boundary, so
		/// "CustomerName" becomes "Customer Name". An empty name gives an empty string, which
		/// GetDefaultValue still counts as a value.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object value;
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				value = ((AST.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
			}
			else
			{
				if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
				{
					value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
				}
				else
				{
					value = string.Empty;
				}
			}
			return value;
		}
		#endregion

		#region IValidateNode Members

		/// <summary>
		/// An excluded node is skipped only when its slot is optional; an excluded required slot is
		/// still checked. Each source adds at most one error and returns false on its first failed
		/// check.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool mustBeValidated = true;
			if (!Include)
				mustBeValidated = !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName)).Optional;

			if (!mustBeValidated)
				return true;

			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					if (this.BasedOn == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption),
							MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					else if(!Regex.IsMatch(VariableName, @"^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption),
							MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (this.Attribute == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption),
							MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					if (string.IsNullOrEmpty(this.FieldSpecifier))
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption),
							MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
			}
			return true;
		}

		bool IValidateNode.IsValid()
		{
			return base.IsValid();
		}

		#endregion

		#region IDynamicLayoutContentNode Members 

		/// <summary>
		/// For an optional, excluded slot, every element matched by the definition's XPath is
		/// removed. Otherwise each match is rewritten and added to modifiedNodes. A required slot
		/// with Include false goes through the rewrite branch.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			LayoutDefinitionVariableNode defVar = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

			#region Remove extra controls from the layout
			if (defVar.Optional && !this.Include)
			{
				// Matches are gathered first so that removal starts only after the query's
				// enumeration is complete.
				List<XmlNode> elementsToDelete = new List<XmlNode>();

				foreach (XmlNode variableNode in xml.SelectNodes(defVar.VariableXpathSearchExpression))
				{
					elementsToDelete.Add(variableNode);
				}

				foreach (XmlNode elementToDelete in elementsToDelete)
					elementToDelete.ParentNode.RemoveChild(elementToDelete);
			}
			#endregion

			else
			{
				#region attribute
				foreach (XmlNode variableNode in xml.SelectNodes(defVar.VariableXpathSearchExpression))
				{
					// Each matched element must already have an "attribute" XML attribute; only
					// its value is replaced.
					variableNode.Attributes["attribute"].Value = GetAttributeValue();
					SDLayoutHelper.SetProperty(variableNode, "labelCaption", this.Description);

					if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
						SDLayoutHelper.SetProperty(variableNode, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, SDT, FieldSpecifier));

					modifiedNodes.Add(variableNode);
				}
				#endregion attribute
			}
		}
		#endregion

		#region IGridSDTVariableNode
		/// <summary>
		/// Finds the node that defines the enclosing SDT and builds the variable name recursively
		/// from it; with no such node it throws, naming Field in the message.
		/// </summary>
		public string GetSDTVariableName()
		{
			BaseDesignerNode variable = SDTHandlingHelper.GetSDTDefinerNode(this);

			if (variable == null)
			{
				throw new Exception.SDPanelDesignerException(string.Format(Messages.VariableNodeMustExistWithinSDTSection, Field));
			}
			return SDTHandlingHelper.GetSDTVariableName_recursive(variable);
		}

		#endregion

		#region Internal Methods
		/// <summary>
		/// Gives the attribute defined for the variable node
		/// </summary>
		private string GetAttributeValue()
		{
			string result;
			// Variable and SDT sources give a reference prefixed with "&", e.g. "&CustomerId"; the
			// attribute source gives the bare attribute name.
			if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
				result = "&" + this.GetVariableNameFromId("Variable");
			else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				result = "&" + GetSDTVariableName();
			else if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				result = Attribute.GetName(FormDesignerPart.Model);
			else
				throw new Exception.SDPanelDesignerException(string.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));

			return result;
		}
		#endregion

		#region IGridSystemNode

		/// <summary>
		/// Maps the slot's own variable, named from the definition and not from this node, to the
		/// value this node provides. Nothing is added for an optional slot that is excluded.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			LayoutDefinitionVariableNode defVar = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
			// This condition reduces to "slot is required or Include is true".
			if (!defVar.Optional || (defVar.Optional && this.Include))
			{
				if (this.Source == DynamicLayoutVariableSourceEnum.Variable || this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					variableNameMap["&" + defVar.GetVariableNameFromId("Variable")] = GetAttributeValue();
				}
				else
				{
					// An SDT field whose grandparent is a grid is mapped to a current-item
					// expression; elsewhere it becomes "&Sdt.FieldSpecifier".
					if (this.Parent.Parent is BaseGridNode)
					{
						AST.Objects.SDT currentSDT = this.SDT.GetKBObject(Model) as AST.Objects.SDT;
						variableNameMap["&" + defVar.GetVariableNameFromId("Variable")] = SDTHandlingHelper.GetCurrentItemExpression(GetAttributeValue(), currentSDT, this.FieldSpecifier);
					}
					else
					{
						variableNameMap["&" + defVar.GetVariableNameFromId("Variable")] = string.Format("{0}.{1}", this.GetAttributeValue(), this.FieldSpecifier);
					}
				}
			}
		}

		/// <summary>
		/// This is an iterator, so nothing runs until it is enumerated; it yields one variable for
		/// the Variable source and none otherwise.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(AST.Parts.VariablesPart varPart)
		{
			if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				AST.Variable variable = new AST.Variable(varPart);
				// Any BasedOn type other than Domain is treated as an attribute; the "as" cast
				// leaves the property null if the object is not an Attribute.
				if (this.BasedOn.BasedOn == BasedOnType.Domain)
					variable.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as AST.Objects.Domain;
				else
					variable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as AST.Objects.Attribute;

				yield return new FormVariable(variable, "Variable");
			}
		}
		#endregion

		#region IGridVariableNode

		string IGridVariableNode.InternalName
		{
			get { return base.InternalName; }
		}
		#endregion

		#region InferPropertiesFromDatasource

		/// <summary>
		/// Picks an attribute by the definition's preferences in order: primary key, description
		/// attribute, image attribute, then candidates tied to the preferred domain. The first
		/// non-null choice wins. Its name, BasedOn and an Attribute reference built from
		/// BasedOn.ObjKey are copied onto the node.
		/// </summary>
		internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt,
			AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute selectedAttribtue = null;

			if (varDefinition.PreferPrimaryKey)
			{
				selectedAttribtue = pkAtt;
				// SelectedKey is set whenever the primary key is preferred, even when pkAtt is
				// null and a later preference supplies the attribute.
				this.SelectedKey = true;
			}

			if (selectedAttribtue == null && varDefinition.PreferDescriptionAttribute)
				selectedAttribtue = datt;

			if (selectedAttribtue == null && varDefinition.PreferImageAttribute)
				selectedAttribtue = iatt;

			#region preferAttribute based on
			if (selectedAttribtue == null && varDefinition.PreferAttributesBasedOnDomain != null)
				selectedAttribtue = candidateAttributes.FirstOrDefault(t => (t.BasedOn == null ? null : t.BasedOn.ObjKey) == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
			#endregion

			// This second pass loads each candidate's BasedOn object and compares that object's
			// own DomainBasedOn key, which matches a domain reached one level further away.
			if (selectedAttribtue == null && varDefinition.PreferAttributesBasedOnDomain != null)
				selectedAttribtue = candidateAttributes.FirstOrDefault(t =>
				{
					AST.IDomainTypedObject domainTyped = t.BasedOn != null ? KBObject.Get(FormDesignerPart.Model, t.BasedOn.ObjKey) as AST.IDomainTypedObject : null;
					return domainTyped != null && domainTyped.DomainBasedOn != null
						&& domainTyped.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
				});

			if (selectedAttribtue != null)
			{
				this.CandidateInternalName = selectedAttribtue.Name;
				this.Field = selectedAttribtue.Name;
				this.BasedOn = selectedAttribtue.BasedOn;
				this.Attribute = new KBObjectReference(selectedAttribtue.BasedOn.ObjKey);
			}
			else
			{
				// With no match, the candidate name is the source's enum name, such as "Variable".
				this.CandidateInternalName = this.Source.ToString();
			}
		}
		#endregion

		/// <summary>
		/// True when Include is set or the matched slot definition is not optional.
		/// </summary>
		private bool WillBeIncluded()
		{
			return this.Include || ((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements()
				.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName)).Optional == false;
		}

		#region IGridVariableNode

		/// <summary>
		/// These three members give fixed answers: never shown in the selected grid and no selected
		/// or key variable name.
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
			get { return this.GetVariableNameFromId("Variable"); }
		}

		/// <summary>
		/// A transaction grid copies the attribute into the variable, e.g. "&amp;Price = Price",
		/// only when BasedOn is an attribute and LoadFromAttribute is set. A data provider grid
		/// copies from the item variable. Any other grid type, or an unmet condition, returns an
		/// empty string.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder initializationCode = new StringBuilder();
			if (GridType == GridType_Enum.TransactionGrid)
			{
				if (this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute)
				{
					KBObjectReference attRef = new KBObjectReference(this.BasedOn.ObjKey);
					initializationCode.AppendLine(string.Format("&{0} = {1}", this.VariableName, attRef.GetName(FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid)
			{
				if (this.LoadFromDataProvider)
					initializationCode.AppendLine(string.Format("&{0} = &{1}.{0}", this.VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}
			return initializationCode.ToString();
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 20899;
		}
	}
}
