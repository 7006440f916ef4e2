/*
 * Binds one named slot of a layout definition to a variable, an SDT field or an attribute, and
 * applies that binding when the layout is generated. Settings live in the node's property bag;
 * which of them are shown, and their default values, follow Source and whether a parent grid or
 * data provider exists. Most members find the slot's LayoutDefinitionVariableNode by matching
 * LayoutSlotName against the definition children's InternalName. ApplyTransformation rewrites or
 * removes the XML nodes that slot matches. AddControlsToTransformationMap records which expression
 * replaces the slot's variable. GetVariables declares the variable when Source is Variable.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Language;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Metadata;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.GridNodes.CodeGenerator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

#endregion

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two IconDef entries register the NOT_INCLUDED_ATT and NOT_INCLUDED_VAR keys that
	/// ImageName returns for excluded slots, and CaptionProperties lists the properties that feed
	/// InternalCaption. The VariableDef id "Variable" is the same id passed to
	/// GetVariableNameFromId and FormVariable further down.
	/// </summary>
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include",
        ImageProperties = "Source:Include", InternalNameVisible=true)]
	[VariableDef("Variable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Always, "{InternalName}", true)]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode,
		IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		#region Properties

		/// <summary>
		/// An excluded node shows "Not Included" whatever its source. Any other node is named after
		/// its attribute, its SDT field or its internal name, and a non-empty slot name is appended
		/// in parentheses. For example, attribute CustomerName in slot Title gives "CustomerName
		/// (Title)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string caption;
				if (!Include)
				{
					caption = "Not Included";
				}
				else
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							if(Attribute != null)
							{
								caption = (string)Attribute.GetName(FormDesignerPart.Model);
							}
							else
							{
								caption = "Attribute";
							}
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							// Both the SDT name and FieldSpecifier must be non-empty to build
							// "Sdt.Field"; otherwise the base caption is used. For example, SDT
							// Product with FieldSpecifier Price gives "Product.Price".
							if (SDT != null && !string.IsNullOrEmpty((string)SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
							{
								caption = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
							}
							else
							{
								caption = base.InternalCaption;
							}
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
						default:
							caption = (string)InternalName;
							break;
					}
				}
				if (string.IsNullOrEmpty(LayoutSlotName))
					return caption;
                return (string)(caption + " (" + LayoutSlotName + ")");
			}
		}

		/// <summary>
		/// Attribute and variable sources switch to the not-included icons when WillBeIncluded is
		/// false. The SDT icon never changes, and an unlisted source falls through to the variable
		/// images.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (!WillBeIncluded())
							return "NOT_INCLUDED_ATT";
						return "Attribute";
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					case DynamicLayoutVariableSourceEnum.Variable:
						break;
					default:
                        break;
				}
				if (!WillBeIncluded())
					return "NOT_INCLUDED_VAR";
				return "Variable";
            }
		}

		/// <summary>
		/// This name is the key that every slot-definition lookup in this class matches against
		/// InternalName, so it must match a child of the parent's layout definition.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Include only takes effect for slots whose definition is Optional. For a required slot,
		/// WillBeIncluded and ApplyTransformation treat the node as included even when this is
		/// false.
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

		/// <summary>
		/// The default comes from GetDefaultValue, which copies the parent LayoutContentNode's
		/// DefaultSource.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// Shown only when the node sits inside a grid. InferPropertiesFromDatasource sets it to
		/// true when the slot prefers the primary key.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		#region SDT		

		/// <summary>
		/// The default is resolved by SDTHandlingHelper.GetSDTReference in GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition(NotNull=true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[ReadOnly(true)]
		[KBObjectReferenceSettings(typeof (SDT))] [Category("SDT Definition")]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		[NodePropertyDefinition(NotNull=true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		public string Field
		{
			get { return GetPropertyValue<string>("Field"); }
			set { SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// The default is derived from Field by GetDefaultValue. With SDT variable name Items and
		/// Field Price it becomes "Items.Price"; without a variable name it is just "Price".
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[ReadOnly(true)]
		[Category("SDT Definition")]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}
		#endregion

		#region Variable

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// Used by InitializeGridVariable in ordinary grids, where it emits an assignment from the
		/// attribute the variable is based on.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		/// <summary>
		/// Used by InitializeGridVariable in data provider grids, where it copies the value from
		/// the data provider's SDT item.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		#endregion 

		#region Attribute

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[Category("Attribute Definition")]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		#endregion

		#endregion

		#region Interop

		/// <summary>
		/// Decides property visibility from Source and the surrounding grid. Names not listed stay
		/// visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "SelectedKey":
					{
						BaseGridNode grid = GetParent<BaseGridNode>();
						return grid != null;
					}
				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "SDT":
				case "FieldSpecifier":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "VariableName":
				case "BasedOn":
					return Source == DynamicLayoutVariableSourceEnum.Variable;
				case "Include":
					// Include is offered only for optional slots. If no slot definition matches
					// LayoutSlotName, it stays visible.
					LayoutDefinitionVariableNode varNode = (LayoutDefinitionVariableNode) (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
					if (varNode == null)
						return true;
					return varNode.Optional;
				case "Field":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				// This property and LoadFromAttribute are shown in opposite cases.
				// LoadFromDataProvider needs a grid that has a DataProvider. LoadFromAttribute
				// needs a grid with no DataProvider and a variable based on an attribute.
				case "LoadFromDataProvider":
					if (Source == DynamicLayoutVariableSourceEnum.Variable)
					{
						BaseGridNode parentGridNode = GetParent<BaseGridNode>();
						if (parentGridNode != null)
						{
							return parentGridNode.DataProvider != null;
						}
						return false;
					}
					return false;
				case "LoadFromAttribute":
					if (Source == DynamicLayoutVariableSourceEnum.Variable)
					{
						// BasedOn is read from the incoming property bag rather than from this
						// node, so visibility follows values the bag holds that may not yet be
						// stored on the node.
						BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
						if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
						{
							BaseGridNode parentGridNode = GetParent<BaseGridNode>();
							return parentGridNode != null && parentGridNode.DataProvider == null;
						}
					}
					return false;
				default:
					return true;
			}
		}

		/// <summary>
		/// Returns true only when a non-null default was produced. For Description with the SDT
		/// source, value is null, so the result is false. The two Load* cases box a bool, so they
		/// return true even when that bool is false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Description":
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
				case "FieldSpecifier":
					string sdtVariableName;
					KBObjectReference sdt;
					
					// GetSDTReference produces both the SDT reference and the variable name. The
					// FieldSpecifier case uses only the name, and the SDT case only the reference.
					SDTHandlingHelper.GetSDTReference(this, out sdt, out sdtVariableName);
					if (!string.IsNullOrEmpty(sdtVariableName))
					{
						value = sdtVariableName + "." + Field;
					}
					else
					{
						value = Field;
					}
					break;
				case "SDT":
					SDTHandlingHelper.GetSDTReference(this, out sdt, out sdtVariableName);
					value = sdt;
					break;
				case "Source":
					value = (Parent as LayoutContentNode).DefaultSource;
					break;
				case "LoadFromAttribute":
					{
						BaseGridNode grid = GetParent<BaseGridNode>();
						value = grid != null && grid.BaseTrn != null;
						break;
					}
				case "LoadFromDataProvider":
					{
						BaseGridNode grid = GetParent<BaseGridNode>();
						value = grid != null && grid.DataProvider != null;
						break;
					}
				default:
					value = null;
					return false;
			}
			return value != null;
		}

		/// <summary>
		/// A variable based on an attribute takes that attribute's contextual title. Otherwise the
		/// internal name is singularized and split at lower-to-upper case boundaries, so a singular
		/// form of "CustomerName" becomes "Customer Name". "ABCode" is left unchanged because no
		/// lowercase letter precedes an uppercase one. With no internal name the result is an empty
		/// string.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object ret;
			
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null &&
			    properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				ret = ((Jalnora.Genexus.Common.Objects.Attribute) KBObject.Get(FormDesignerPart.Model,
				                     	properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
			}
			else if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				ret = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
			}
			else
			{
				ret = string.Empty;
			}
			return
				ret;
		}

		/// <summary>
		/// Unlike the variable case, the fallback singularizes the internal name without splitting
		/// camel case.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference attribute = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (attribute != null)
			{
				return (attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
			}
			return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		/// <summary>
		/// An excluded slot whose definition is optional skips every check. An excluded required
		/// slot is still validated. Each source has one mandatory setting. The first failure adds
		/// an error naming the slot and the parent's caption, positioned at this node, and returns
		/// false.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (!Include)
			{
				LayoutDefinitionVariableNode varDefitionNode =
					(LayoutDefinitionVariableNode) (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				if (varDefitionNode.Optional)
				{
					return true;
				}
			}

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn == null)
					{
						output.Add(
							new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption),
							                MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					// Only ASCII letters, digits and underscores are accepted. "Total_2" passes,
					// while "Total-2" or an empty name fails.
					if (!Regex.IsMatch(VariableName, @"^[A-Za-z0-9_]+$"))
					{
						output.Add(
							new OutputError(
								string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName,
								              (Parent as LayoutContentNode).InternalCaption),
								MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;

				case DynamicLayoutVariableSourceEnum.SDT:
					if (string.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(
							new OutputError(
								string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName,
								              (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute == null)
					{
						output.Add(
							new OutputError(
								string.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName,
								              (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
			}

			return true;
		}

		/// <summary>
		/// Applies this node to the generated layout XML. The slot definition's XPath selects the
		/// nodes to change, and the node list only receives nodes that were rewritten.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			LayoutDefinitionVariableNode varDefinition =
				(LayoutDefinitionVariableNode) layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

			if(varDefinition.Optional && !Include)
			{
				// The matches are copied into a list first, so the removal loop runs after the
				// search has finished.
				var varNodes = new List<XmlNode>();
				foreach (XmlNode node in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					varNodes.Add(node);
				}
				foreach (XmlNode varNode in varNodes)
				{
					varNode.ParentNode.RemoveChild(varNode);	
				}
				//It's an optional variable which the designer has explicitly excluded, just remove it.
				return;
			}

			// Each matched node gets its "attribute" value from GetAttributeValue and its label
			// from Description. That node must already carry an "attribute" attribute.
			foreach (XmlNode varNode in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
			{
				varNode.Attributes["attribute"].Value = GetAttributeValue();
				SDLayoutHelper.SetProperty(varNode, "labelCaption", Description);
				//Set the field specifier property only in case of using an SDT variable.
				if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					SDLayoutHelper.SetProperty(varNode, "fieldSpecifier",
					                           SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, SDT, FieldSpecifier));
				}

				modifiedNodes.Add(varNode);
			}
		}

		/// <summary>
		/// Get the final name of the SDT variable
		/// </summary>
		public string GetSDTVariableName()
		{
			// Throws SDPanelDesignerException when no node in the hierarchy defines the SDT.
			// Otherwise the name is resolved recursively starting from that defining node.
			BaseDesignerNode sdtNode = (BaseDesignerNode) SDTHandlingHelper.GetSDTDefinerNode(this);
			if (null == sdtNode)
				throw new SDPanelDesignerException(string.Format(Messages.VariableNodeMustExistWithinSDTSection, this.Field));
			return (string) SDTHandlingHelper.GetSDTVariableName_recursive(sdtNode);
		}

		/// <summary>
		/// Variables and SDTs are prefixed with "&amp;", while attributes use their bare name. A
		/// variable named Total gives "&amp;Total", and attribute Price gives "Price". Any other
		/// source throws.
		/// </summary>
		private string GetAttributeValue()
		{
			String retVal;
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.SDT:
					retVal = "&" + GetSDTVariableName();
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					retVal = "&" + GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					retVal = (string) Attribute.GetName(FormDesignerPart.Model);
					break;
				default:
					throw new SDPanelDesignerException(String.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
			}
			return retVal;
		}

		/// <summary>
		/// The map key is "&amp;" plus the variable name that the slot definition generates, and
		/// the value is the expression that replaces it. Excluded optional slots add nothing.
		/// Because the indexer is used, a later entry with the same key overwrites an earlier one.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			LayoutDefinitionVariableNode varDefinition =
				(LayoutDefinitionVariableNode) layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

			if (!varDefinition.Optional || Include)
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
					case DynamicLayoutVariableSourceEnum.Variable:
						variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = GetAttributeValue();
						break;
					default:
						// When the grandparent is a grid, the SDT expression must address the
						// grid's current item, so SDTHandlingHelper builds it. Outside a grid it
						// is the plain "&Var.FieldSpecifier", for example "&Customer.Name".
						if (base.Parent.Parent is BaseGridNode)
						{
							var sdt = SDT.GetKBObject(Model) as SDT;
							variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] =
								SDTHandlingHelper.GetCurrentItemExpression(GetAttributeValue(), sdt, FieldSpecifier);
						}
						else
						{
							variableNameMap["&" + varDefinition.GetVariableNameFromId("Variable")] = GetAttributeValue() + "." + FieldSpecifier;
						}
						break;
				}
			}
		}

		/// <summary>
		/// Yields one variable with id "Variable", and only for the Variable source. BasedOn must
		/// be set, which InternalValidateData requires.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if(Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Jalnora.Genexus.Common.Variable var = new Jalnora.Genexus.Common.Variable(varPart);

				// Any BasedOn type other than Domain is treated as an attribute. If the object is
				// not an Attribute, the "as" cast leaves AttributeBasedOn null.
				if (this.BasedOn.BasedOn == BasedOnType.Domain)
				{
					var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
				}
				else
				{
					var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				yield return new FormVariable(var, "Variable");
			}
		}

		/// <summary>
		/// Picks one attribute from the data source using the slot's preferences, in this order:
		/// primary key, description attribute, image attribute, attribute with the preferred
		/// domain, then attribute whose BasedOn object uses that domain. Each step runs only while
		/// nothing has been chosen yet.
		/// </summary>
		internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute selectedAtt = null;
			if(varDefinition.PreferPrimaryKey)
			{
				selectedAtt = pkAtt;
				// SelectedKey is set as soon as the primary key is preferred, even when pkAtt is
				// null and a later preference supplies the attribute.
				this.SelectedKey = true;
			}
			if (selectedAtt == null && varDefinition.PreferDescriptionAttribute)
			{
				selectedAtt = datt;
			}
			if (selectedAtt == null && varDefinition.PreferImageAttribute)
			{
				selectedAtt = iatt;
			}
			if (selectedAtt == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				selectedAtt = candidateAttributes.FirstOrDefault(t => (t.BasedOn != null ? t.BasedOn.ObjKey : null) == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
			}
			if (selectedAtt == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				// This second domain pass loads each candidate's BasedOn object and compares its
				// DomainBasedOn key. It catches attributes that reach the domain through another
				// typed object rather than directly.
				selectedAtt = candidateAttributes.FirstOrDefault(t =>
				{
					Jalnora.Genexus.Common.IDomainTypedObject typedObject = t.BasedOn != null
						? KBObject.Get(this.FormDesignerPart.Model, t.BasedOn.ObjKey) as Jalnora.Genexus.Common.IDomainTypedObject
						: null;
					return typedObject != null && typedObject.DomainBasedOn != null &&
					       typedObject.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
				});
			}

			if(selectedAtt != null)
			{
				this.CandidateInternalName = selectedAtt.Name;
				this.Field = selectedAtt.Name;
				this.BasedOn = selectedAtt.BasedOn;
				// The attribute reference is built from the selected attribute's BasedOn key, only
				// when that BasedOn refers to an attribute.
				if (selectedAtt.BasedOn != null && selectedAtt.BasedOn.BasedOn == BasedOnType.Attribute)
					this.Attribute = new KBObjectReference(selectedAtt.BasedOn.ObjKey);
			}
			else
			{
				// When nothing matched, the candidate name falls back to the source's enum name,
				// for example "Variable".
				this.CandidateInternalName = this.Source.ToString();
			}
		}

		/// <summary>
		/// True when Include is set or when the slot is not optional.
		/// </summary>
		private bool WillBeIncluded()
		{
			if(Include)
			{
				return true;
			}
			LayoutDefinitionVariableNode varDefitionNode =
				(LayoutDefinitionVariableNode) (Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			return !varDefitionNode.Optional;
		}

		#endregion


		#region Variable Grid Interop  

		/// <summary>
		/// The node takes no part in grid selection, so it reports no selected-grid flag and no
		/// selected or key variable names.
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
			get
			{
				return null;
			}
		}

		public string VariableName
		{
			get { return GetVariableNameFromId("Variable"); }
		}

		/// <summary>
		/// Returns the grid-initialization code for this variable, which is an empty string when
		/// nothing applies. For the default grid type with LoadFromAttribute, variable Price based
		/// on attribute ProductPrice gives "&amp;Price = ProductPrice". For a data provider grid it
		/// gives "&amp;Price = &amp;Item.Price", where Item is the grid's DataProviderSdtItem
		/// variable name.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder builder = new StringBuilder();
			if (GridType == default(GridType_Enum))
			{
				// BasedOn is dereferenced without a null check, so this branch needs a BasedOn
				// value.
				if (BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute)
				{
					KBObjectReference attRef = new KBObjectReference(BasedOn.ObjKey);
					builder.AppendLine(string.Format("&{0} = {1}", VariableName, attRef.GetName(FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid)
			{
				if (LoadFromDataProvider)
				{
					builder.AppendLine(string.Format("&{0} = &{1}.{0}", VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// Explicit implementation that exposes the base node's InternalName to the grid interface
		/// as a string.
		/// </summary>
		string IGridVariableNode.InternalName
		{
			get { return (string) base.InternalName; }
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 20899;
		}

		/// <summary>
		/// The explicit interface member forwards to the IsValid that BaseDesignerNode defines.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return((BaseDesignerNode)this).IsValid();
		}
	}
}
