/*
 * Represents one named variable slot of a layout definition and fills it with a plain variable, a
 * knowledge-base attribute or a field of an SDT, chosen by Source. Its settings live in the node's
 * property bag. IsVisibleProperty hides the settings that do not fit the current Source, and
 * GetDefaultValue derives defaults from the parent grid and the SDT context. During generation,
 * ApplyTransformation rewrites the layout XML nodes selected for the slot, and
 * AddControlsToTransformationMap maps the slot's placeholder variable to the concrete expression.
 * GetVariables declares a new variable only for the Variable source. Several members find the slot
 * definition by matching a definition child's InternalName against LayoutSlotName, and they rely
 * on the parent being a LayoutContentNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Language;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.FormDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Log;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;
using Artech.Architecture.Common.Helpers;
using System.Text.RegularExpressions;
using System.Text;
using Artech.Architecture.Common.Properties;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The caption is rebuilt from the listed properties. The two IconDef keys are the image names
	/// that ImageName returns for slots that will be left out.
	/// </summary>
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include",
		ImageProperties = "Source:Include")]
	[VariableDef("Variable", VariableVisibilityType_Enum.VisibleWithWorkingVariable, "{InternalName}", true)]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty,
		INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// Builds the tree caption from the Source. For example, SDT "Customer" with FieldSpecifier
		/// "Name" in slot "Title" gives "Customer.Name (Title)". An SDT without a resolvable name
		/// or field specifier falls back to the base caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string strCaption;
				// This checks only the Include flag, unlike ImageName and validation, which use
				// WillBeIncluded.
				if (!Include)
				{
					strCaption = "Not Included";
				}
				else
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.SDT:
							if (SDT == null || string.IsNullOrEmpty(SDT.GetName(this.FormDesignerPart.Model)) || string.IsNullOrEmpty(FieldSpecifier))
							{
								strCaption = base.InternalCaption;
							}
							else
							{
								strCaption = string.Format("{0}.{1}", SDT.GetName(this.FormDesignerPart.Model), FieldSpecifier);
							}
							break;
						case DynamicLayoutVariableSourceEnum.Attribute:
							if (Attribute == null)
							{
								strCaption = "Attribute";
							}
							else
							{
								strCaption = Attribute.GetName(this.FormDesignerPart.Model);
							}
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
							strCaption = InternalName;
							break;
						default:
							strCaption = InternalName;
							break;
					}
				}
				// Appends the slot name in parentheses only when it is non-empty, so unslotted
				// nodes show the bare caption.
				return string.IsNullOrEmpty(LayoutSlotName) ? strCaption : strCaption + " (" + LayoutSlotName + ")";
			}
		}

		/// <summary>
		/// SDT-sourced nodes always show the SDT icon, whether or not they are included. For the
		/// other sources, WillBeIncluded keeps the normal icon for mandatory slots even when
		/// Include is false.
		/// </summary>
		public override string ImageName
		{
			get
			{
				DynamicLayoutVariableSourceEnum source = Source;
				switch (source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (WillBeIncluded())
						{
							return "Attribute";
						}
						else
						{
							return "NOT_INCLUDED_ATT";
						}
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					default:
						if (!WillBeIncluded())
						{
							return "NOT_INCLUDED_VAR";
						}
						else
						{
							return "Variable";
						}
				}
			}
		}

		/// <summary>
		/// Read-only key that ties this node to the LayoutDefinitionVariableNode with the same
		/// InternalName. Every slot-definition lookup in this class matches on it.
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Defaults to true and is only offered to the user when the matching slot definition is
		/// Optional (see IsVisibleProperty).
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
		/// The default comes from the parent's DefaultSource, and this value drives the visibility
		/// of most other properties and the branches of generation and validation.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// InferPropertiesFromDatasource sets this to true when the slot prefers the primary key.
		/// The property is only shown inside a grid.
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

		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(SDT))]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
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
		/// The default is computed from Field, prefixed with the SDT name when one is found (see
		/// GetDefaultValue).
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("Field")]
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
			set { SetPropertyValue("BasedOn", value); }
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
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[Category("Attribute Definition")]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		/// <summary>
		/// Decides per property name whether the designer shows it. Names not handled here are
		/// always shown.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "SDT":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "BasedOn":
					return Source == DynamicLayoutVariableSourceEnum.Variable;
				case "Field":
				case "FieldSpecifier":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "LoadFromAttribute":
					// Shown only for a Variable based on an attribute inside a grid that has no
					// data provider. LoadFromDataProvider is offered in the opposite case, so at
					// most one of the two appears.
					if (Source == DynamicLayoutVariableSourceEnum.Variable)
					{
						// Reads BasedOn from the supplied property bag rather than from the stored
						// property, so the value being edited is the one that counts.
						BasedOnReference basedOnReference = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
						if (basedOnReference == null || basedOnReference.BasedOn != BasedOnType.VariableAttribute)
						{
							return false;
						}
						BaseGridNode node = GetParent<BaseGridNode>();
						return (node != null && node.DataProvider == null);
					}
					else
					{
						return false;
					}
				case "LoadFromDataProvider":
					if (Source == DynamicLayoutVariableSourceEnum.Variable)
					{
						BaseGridNode node = GetParent<BaseGridNode>();
						return (node != null && node.DataProvider != null);
					}
					else
					{
						return false;
					}
				case "VariableName":
					return Source == DynamicLayoutVariableSourceEnum.Variable;
				case "SelectedKey":
					{
						// SelectedKey is shown only when the node sits somewhere under a
						// BaseGridNode.
						var ht = GetParent<BaseGridNode>() != null;
						return ht;
					}
				case "Include":
					{
						// Include is shown only when the matching slot definition is optional. If
						// no definition matches the slot name, it stays visible.
						LayoutDefinitionVariableNode vd = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children
							.FirstOrDefault(n => n.InternalName == LayoutSlotName);
						if (vd != null)
						{
							return vd.Optional;
						}
						return true;
					}
				default:
					return true;
			}
		}

		/// <summary>
		/// Returns true only when a non-null default was computed, so the caller keeps its own
		/// default otherwise. The boolean cases are boxed and therefore always report true, while
		/// Description for an SDT source reports false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			string sdtName;
			KBObjectReference sdtRef;
			BaseGridNode gridParent;
			DynamicLayoutVariableSourceEnum source;

			switch (propertyName)
			{
				case "Description":
					source = Source;
					if (source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						value = GetDefaultDescriptionForAttribute(properties);
					}
					else if (source == DynamicLayoutVariableSourceEnum.Variable)
					{
						value = GetDefaultDescriptionForVariable(properties);
					}
					else
					{
						value = null;
					}
					break;
				case "Source":
					value = ((BaseDesignerNode)this.Parent as LayoutContentNode).DefaultSource;
					break;
				case "SDT":
					// The helper reports both the reference and the name; only the reference is
					// needed here.
					SDTHandlingHelper.GetSDTReference(this, out sdtRef, out sdtName);
					value = sdtRef;
					break;
				case "FieldSpecifier":
					SDTHandlingHelper.GetSDTReference(this, out sdtRef, out sdtName);
					// For example, SDT name "Customer" and Field "Name" give "Customer.Name". When
					// no SDT name is found, the result is just "Name".
					if (!string.IsNullOrEmpty(sdtName))
					{
						value = sdtName + "." + properties.GetPropertyValue<string>("Field");
					}
					else
					{
						value = properties.GetPropertyValue<string>("Field");
					}
					break;
				case "LoadFromAttribute":
					gridParent = GetParent<BaseGridNode>();
					if (gridParent != null)
					{
						// Inside a grid, loading from the attribute defaults to on exactly when
						// the grid has a base transaction.
						value = (gridParent.BaseTrn != null);
					}
					else
					{
						value = false;
					}
					break;
				case "LoadFromDataProvider":
					gridParent = GetParent<BaseGridNode>();
					if (gridParent != null)
					{
						// Inside a grid, loading from the data provider defaults to on exactly
						// when the grid has a data provider.
						value = (gridParent.DataProvider != null);
					}
					else
					{
						value = false;
					}
					break;
				default:
					value = null;
					break;
			}
			return (value != null);
		}

		/// <summary>
		/// Prefers the referenced attribute's contextual title. Without an attribute reference, it
		/// falls back to the singular form of the node's internal name.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference objRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (objRef != null)
			{
				Genexus.Common.Objects.Attribute att = objRef.GetKBObject(this.FormDesignerPart.Model) as Genexus.Common.Objects.Attribute;
				return att.ContextualTitleProperty;
			}
			var internalName = properties.GetPropertyValue<string>("InternalName");
			return Pluralizer.ToSingular(internalName);
		}

		/// <summary>
		/// For a variable based on an attribute, the attribute's contextual title is used.
		/// Otherwise the singular internal name is split at lower-to-upper case boundaries, so a
		/// singular form "CustomerName" becomes "Customer Name". An empty name gives an empty
		/// string.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			BasedOnReference basedOnRef = properties.GetPropertyValue<BasedOnReference>("BasedOn");
			if (basedOnRef != null && basedOnRef.BasedOn == BasedOnType.VariableAttribute)
			{
				return ((Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOnRef.ObjKey)).ContextualTitleProperty;
			}
			var internalName = properties.GetPropertyValue<string>("InternalName");
			if (!string.IsNullOrEmpty(internalName))
			{
				return Regex.Replace(Pluralizer.ToSingular(internalName), "([a-z])([A-Z])", "$1 $2");
			}
			return string.Empty;
		}

		/// <summary>
		/// Slots that will be left out always pass. Otherwise the node is checked against its
		/// Source, and the first failure adds one error, naming the slot and the parent caption,
		/// and returns false.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (!WillBeIncluded())
			{
				return true;
			}

			if (Source == DynamicLayoutVariableSourceEnum.Attribute &&
				Attribute == null)
			{
				output.Add(
					new OutputError(
						string.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption),
						MessageLevel.Error,
						new FormDesignerPosition(this)
					)
				);
				return false;
			}

			if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				if (BasedOn == null)
				{
					output.Add(
						new OutputError(
							string.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption),
							MessageLevel.Error,
							new FormDesignerPosition(this)
						)
					);
					return false;
				}
				// The generated variable name may hold only ASCII letters, digits and underscores,
				// and must not be empty. "Cust_Name1" passes, while "Cust-Name" fails.
				if (!System.Text.RegularExpressions.Regex.IsMatch(VariableName, @"^[A-Za-z0-9_]+$"))
				{
					output.Add(
						new OutputError(
							string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption),
							MessageLevel.Error,
							new FormDesignerPosition(this)
						)
					);
					return false;
				}
			}

			// An SDT-sourced slot needs a field specifier, since captions and the transformation
			// map both append it.
			if (Source == DynamicLayoutVariableSourceEnum.SDT)
			{
				if (string.IsNullOrEmpty(FieldSpecifier))
				{
					output.Add(
						new OutputError(
							string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption),
							MessageLevel.Error,
							new FormDesignerPosition(this)
						)
					);
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Rewrites the layout XML for this slot. An optional slot that is excluded has every node
		/// selected by the definition's XPath removed. Otherwise each selected node is bound to
		/// this node's value and caption, and added to modifiedNodes for the caller.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			LayoutDefinitionVariableNode vd = (LayoutDefinitionVariableNode)layoutNode.Children
				.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

			if (vd.Optional && !this.Include)
			{
				// The matches are copied into a list first, so the document is not changed while
				// the XPath selection is still being enumerated.
				List<XmlNode> nodesToRemove = new List<XmlNode>();
				foreach (XmlNode possibleParent in xml.SelectNodes(vd.VariableXpathSearchExpression))
				{
					nodesToRemove.Add(possibleParent);
				}

				foreach (XmlNode possibleParent in nodesToRemove)
				{
					possibleParent.ParentNode.RemoveChild(possibleParent);
				}
			}
			else
			{
				foreach (XmlNode possibleParent in xml.SelectNodes(vd.VariableXpathSearchExpression))
				{
					XmlNode varNode = possibleParent;
					// Each selected node must carry an XML attribute named "attribute". It
					// receives the value from GetAttributeValue, such as "&CustomerName" or a bare
					// attribute name.
					varNode.Attributes["attribute"].Value = GetAttributeValue();
					SDLayoutHelper.SetProperty(varNode, "labelCaption", this.Description);

					// Only SDT slots also get a fieldSpecifier property, resolved through the
					// helper from the SDT reference and FieldSpecifier.
					if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						SDLayoutHelper.SetProperty(varNode, "fieldSpecifier",
							SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, this.SDT, this.FieldSpecifier));
					}

					modifiedNodes.Add(varNode);
				}
			}
		}

		/// <summary>
		/// Walks up from the SDT definer node to find the SDT variable's name. It throws an
		/// SDPanelDesignerException naming Field when the helper finds no definer.
		/// </summary>
		public string GetSDTVariableName()
		{
			// Look for SDT definer node
			BaseDesignerNode sdtNode = SDTHandlingHelper.GetSDTDefinerNode(this);

			if (sdtNode == null)
			{
				throw new SDPanelDesignerException(
					string.Format(Messages.VariableNodeMustExistWithinSDTSection, this.Field));
			}

			return SDTHandlingHelper.GetSDTVariableName_recursive(sdtNode);
		}

		/// <summary>
		/// Variables and SDTs are emitted with a leading "&amp;". Attributes are emitted by their
		/// bare name. Any other Source throws.
		/// </summary>
		private string GetAttributeValue()
		{
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					return "&" + GetVariableNameFromId("Variable");
				case DynamicLayoutVariableSourceEnum.Attribute:
					return Attribute.GetName(this.FormDesignerPart.Model);
				case DynamicLayoutVariableSourceEnum.SDT:
					return "&" + GetSDTVariableName();
				default:
					throw new SDPanelDesignerException(
						string.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
			}
		}

		/// <summary>
		/// Records which concrete expression replaces the slot's placeholder variable. The key uses
		/// the definition node's variable name, not this node's. The inclusion test here is the
		/// same rule as WillBeIncluded.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			LayoutDefinitionVariableNode vd = (LayoutDefinitionVariableNode)layoutNode.Children
				.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

			if (!vd.Optional || this.Include)
			{
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute ||
					this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					variableNameMap["&" + vd.GetVariableNameFromId("Variable")] = GetAttributeValue();
				}
				else
				{
					// Under a grid, the SDT field is read through the collection's current item.
					// With SDT variable "&Customers" and FieldSpecifier "Name", the value is
					// "&Customers.CurrentItem.Name" here and "&Customers.Name" outside a grid.
					if (this.Parent.Parent is BaseGridNode)
					{
						variableNameMap["&" + vd.GetVariableNameFromId("Variable")] =
							string.Format("{0}.{1}.{2}", GetAttributeValue(), "CurrentItem", this.FieldSpecifier);
					}
					else
					{
						variableNameMap["&" + vd.GetVariableNameFromId("Variable")] =
							string.Format("{0}.{1}", GetAttributeValue(), this.FieldSpecifier);
					}
				}
			}
		}

		/// <summary>
		/// Declares at most one variable, and only for the Variable source. It types the variable
		/// from a domain or, for any other BasedOn kind, from an attribute. As an iterator, it does
		/// nothing until enumerated, and it needs BasedOn to be set at that point.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				var basedOnRef = this.BasedOn;
				Genexus.Common.Variable variable = new Genexus.Common.Variable(varPart);
				if (basedOnRef.BasedOn == BasedOnType.Domain)
				{
					variable.DomainBasedOn =
						KBObject.Get(this.FormDesignerPart.Model, basedOnRef.ObjKey) as Genexus.Common.Objects.Domain;
				}
				else
				{
					variable.AttributeBasedOn =
						KBObject.Get(this.FormDesignerPart.Model, basedOnRef.ObjKey) as Genexus.Common.Objects.Attribute;
				}
				yield return new FormVariable(variable, "Variable");
			}
		}

		/// <summary>
		/// A slot is generated when the user included it or when its definition is not optional.
		/// This needs a definition whose InternalName matches LayoutSlotName.
		/// </summary>
		private bool WillBeIncluded()
		{
			return this.Include ||
				((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children
				.FirstOrDefault(n => n.InternalName == LayoutSlotName)).Optional == false;
		}

		/// <summary>
		/// Picks an attribute for this slot from the data source, following the slot definition's
		/// preferences in a fixed order: primary key, description attribute, image attribute, then
		/// domain matches. Each later step runs only while no candidate has been found.
		/// </summary>
		internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt,
			List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute candidate = null;

			if (varDefinition.PreferPrimaryKey)
			{
				candidate = pkAtt;
				// SelectedKey is set as soon as the primary key is preferred, even if pkAtt is
				// null and a later preference supplies the candidate.
				SelectedKey = true;
			}

			if (candidate == null && varDefinition.PreferDescriptionAttribute)
				candidate = datt;

			if (candidate == null && varDefinition.PreferImageAttribute)
				candidate = iatt;

			// This first domain pass matches attributes whose BasedOn reference points directly at
			// the preferred domain.
			if (candidate == null && varDefinition.PreferAttributesBasedOnDomain != null)
				candidate = candidateAttributes
					.FirstOrDefault(t => t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);

			// The second domain pass resolves each attribute's BasedOn object and matches on the
			// domain that object is itself based on.
			if (candidate == null && varDefinition.PreferAttributesBasedOnDomain != null)
				candidate = candidateAttributes.FirstOrDefault(
					t =>
					{
						var tBasedOn = KBObject.Get(this.FormDesignerPart.Model, t.BasedOn.ObjKey) as IDomainTypedObject;
						return (tBasedOn != null && tBasedOn.DomainBasedOn != null && tBasedOn.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
					});

			// On a match, Field, BasedOn and Attribute all point at the same candidate. Without
			// one, only the candidate name is set, to the Source name such as "Variable".
			if (candidate != null)
			{
				CandidateInternalName = candidate.Name;
				Field = candidate.Name;
				BasedOn = candidate.BasedOn;
				Attribute = new KBObjectReference(candidate.BasedOn.ObjKey);
			}
			else
				CandidateInternalName = this.Source.ToString();
		}

		#region IGridVariableNode Members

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
		/// The generated name of this node's own variable, with id "Variable". Validation,
		/// GetAttributeValue and InitializeGridVariable all use it.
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
		/// Returns GeneXus assignment lines that load the variable per grid row. The result is
		/// empty when no loading option applies, including an unset BasedOn on the SDT grid
		/// path.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder commands = new StringBuilder();

			if (GridType == GridType_Enum.SDTGrid)
			{
				// An unset BasedOn, or one not based on an attribute, produces no line for an SDT
				// grid.
				if (BasedOn != null && BasedOn.BasedOn == BasedOnType.VariableAttribute)
				{
					if (this.LoadFromAttribute)
					{
						KBObjectReference attRef = new KBObjectReference(this.BasedOn.ObjKey);

						// Emits a line such as "&Price = ProductPrice", assigning the based-on
						// attribute to the variable.
						commands.AppendLine(string.Format("&{0} = {1}", this.VariableName, attRef.GetName(this.FormDesignerPart.Model)));
					}
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid)
			{
				if (this.LoadFromDataProvider)
				{
					// Copies the same-named field from the grid's data provider item variable,
					// giving a line such as "&Price = &DPItem.Price".
					commands.AppendLine(string.Format("&{0} = &{1}.{0}", this.VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
				}
			}

			return commands.ToString();
		}

		public override int GetHelpPageId()
		{
			return 20899;
		}
		#endregion

		#region IValidateNode Members

		/// <summary>
		/// The explicit interface member forwards to the IsValid that this class inherits.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return IsValid();
		}

		#endregion
	}
}
