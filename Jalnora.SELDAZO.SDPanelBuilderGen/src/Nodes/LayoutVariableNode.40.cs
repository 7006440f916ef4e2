/*
 * Represents one variable slot of a layout definition inside a layout content node in a panel
 * designer. Source chooses whether the slot is filled by a variable, an attribute or a field of an
 * SDT. The node finds its slot by matching LayoutSlotName against the InternalName of the parent's
 * layout definition elements. IsVisibleProperty and GetDefaultValue decide which properties show
 * and what they default to, and validation checks only the members that the chosen source needs.
 * ApplyTransformation and AddControlsToTransformationMap then rewrite the layout XML and fill the
 * variable name map, GetVariables declares the backing variable, and InferPropertiesFromDatasource
 * picks an attribute from the slot's preferences.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Xml;

using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Core.UI.Framework.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Framework;
using Jalnora.Common.Helpers;
using Jalnora.Common.Location;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Utils;
using System.Linq;
using System.Xml.XPath;
using Jalnora.Common.Enums;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors.Manager;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Controls.TypeConverter;
using Jalnora.Common;
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The icon keys declared here are the ones ImageName returns for excluded slots, and
	/// CaptionProperties lists the properties whose changes affect InternalCaption.
	/// </summary>
	[VariableDef("Variable", VariableVisibilityType_Enum.InOutVar, "{InternalName}", true)]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include", ImageProperties = "Source:Include")]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// Builds the tree caption from the source, then appends the slot in parentheses. For
		/// example, a variable named CustomerName in slot Title shows "CustomerName (Title)". This
		/// checks Include alone, so the caption reads "Not Included" even for a required slot.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string stringval;
				if (!Include)
				{
					stringval = "Not Included";
				}
				else
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							{
								if (Attribute != null)
									stringval = Attribute.GetName(((KBObjectPart)FormDesignerPart).Model);
								else
									stringval = "Attribute";
								break;
							}
						case DynamicLayoutVariableSourceEnum.SDT:
							{
								// Shows "SdtName.FieldSpecifier" only when the SDT resolves to a
								// non-empty name and a field specifier is set, for example
								// "Customer.Name". Otherwise it falls back to the base caption.
								if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(((KBObjectPart)FormDesignerPart).Model)) && !string.IsNullOrEmpty(FieldSpecifier))
									stringval = string.Format("{0}.{1}", SDT.GetName(((KBObjectPart)FormDesignerPart).Model), FieldSpecifier);
								else
									stringval = base.InternalCaption;
								break;
							}
						case DynamicLayoutVariableSourceEnum.Variable:
						// Unrecognised sources are captioned the same way as variables.
						default:
							{
								stringval = InternalName;
								break;
							}
					}
				}
				if (string.IsNullOrEmpty(LayoutSlotName))
					return stringval;
				return stringval + " (" + LayoutSlotName + ")";
			}
		}

		/// <summary>
		/// Unlike InternalCaption, this uses WillBeIncluded, so a required slot never gets a "not
		/// included" icon. SDT slots always get the same icon whatever their inclusion.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Variable:
						{
							return WillBeIncluded() ? "Variable" : "NOT_INCLUDED_VAR";
						}
					case DynamicLayoutVariableSourceEnum.Attribute:
						{
							return WillBeIncluded() ? "Attribute" : "NOT_INCLUDED_ATT";
						}
					case DynamicLayoutVariableSourceEnum.SDT:
						{
							return "SDTVariable";
						}
				}
				return WillBeIncluded() ? "Variable" : "NOT_INCLUDED_VAR";
			}
		}

		/// <summary>
		/// Links this node to the layout definition element whose InternalName equals this value.
		/// Every lookup of the slot definition in this class depends on it.
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnly(true), DefaultValue("")]
		public string LayoutSlotName
		{
			get
			{
				return GetPropertyValue<string>("LayoutSlotName");
			}
			set
			{
				SetPropertyValue("LayoutSlotName", value);
			}
		}

		/// <summary>
		/// IsVisibleProperty shows this only when the matching slot is optional, or when no slot
		/// matches.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[DefaultValue(true)]
		public bool Include
		{
			get
			{
				return GetPropertyValue<bool>("Include");
			}
			set
			{
				SetPropertyValue("Include", value);
			}
		}

		/// <summary>
		/// The default comes from GetDefaultValue and depends on Source. For SDT sources no default
		/// is produced.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get
			{
				return GetPropertyValue<string>("Description");
			}
			set
			{
				SetPropertyValue("Description", value);
			}
		}

		/// <summary>
		/// Defaults to the parent layout content node's DefaultSource.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get
			{
				return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source");
			}
			set
			{
				SetPropertyValue("Source", value);
			}
		}

		[NodePropertyDefinition]
		[Description("Include In Selection Key"), DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		public bool SelectedKey
		{
			get
			{
				return GetPropertyValue<bool>("SelectedKey");
			}
			set
			{
				SetPropertyValue("SelectedKey", value);
			}
		}

		/// <summary>
		/// Visible only for SDT sources. Its default is the reference that
		/// SDTHandlingHelper.GetSDTReference resolves for this node.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.SDT))]
		[Category("SDT Definition")]
		[ReadOnly(true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		public KBObjectReference SDT
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("SDT");
			}
			set
			{
				SetPropertyValue("SDT", value);
			}
		}

		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		public string Field
		{
			get
			{
				return GetPropertyValue<string>("Field");
			}
			set
			{
				SetPropertyValue("Field", value);
			}
		}

		/// <summary>
		/// Defaults to Field, prefixed with the SDT part path when there is one; see
		/// GetDefaultValue.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		[NodePropertyDefinition(NotNull = true)]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		public string FieldSpecifier
		{
			get
			{
				return GetPropertyValue<string>("FieldSpecifier");
			}
			set
			{
				SetPropertyValue("FieldSpecifier", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition]
		[Category("Variable Definition")]
		public BasedOnReference BasedOn
		{
			get
			{
				return GetPropertyValue<BasedOnReference>("BasedOn");
			}
			set
			{
				SetPropertyValue("BasedOn", value);
			}
		}

		/// <summary>
		/// Turns on the "&amp;Var = Attribute" line that InitializeGridVariable writes for selected
		/// business component grids.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		[NodePropertyDefinition]
		public bool LoadFromAttribute
		{
			get
			{
				return GetPropertyValue<bool>("LoadFromAttribute");
			}
			set
			{
				SetPropertyValue("LoadFromAttribute", value);
			}
		}

		/// <summary>
		/// Turns on the line that copies the value from the data provider item in
		/// InitializeGridVariable.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		public bool LoadFromDataProvider
		{
			get
			{
				return GetPropertyValue<bool>("LoadFromDataProvider");
			}
			set
			{
				SetPropertyValue("LoadFromDataProvider", value);
			}
		}

		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Attribute Definition")]
		public KBObjectReference Attribute
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("Attribute");
			}
			set
			{
				SetPropertyValue("Attribute", value);
			}
		}

		/// <summary>
		/// Source is read from the node itself, but BasedOn is read from the property bag, so an
		/// edit that is still pending is taken into account. Property names not listed here are
		/// always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode grid = GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "BasedOn":
				case "VariableName":
					{
						return Source == DynamicLayoutVariableSourceEnum.Variable;
					}
				case "Attribute":
					{
						return Source == DynamicLayoutVariableSourceEnum.Attribute;
					}
				case "Field":
				case "SDT":
				case "FieldSpecifier":
					{
						return Source == DynamicLayoutVariableSourceEnum.SDT;
					}
				case "Include":
					{
						// Include is offered only for optional slots. If no slot element has this
						// slot name, it stays visible.
						LayoutDefinitionVariableNode layoutDefinitionVariableNode = (LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == LayoutSlotName);
						if (layoutDefinitionVariableNode == null)
							return true;
						return layoutDefinitionVariableNode.Optional;
					}
				case "SelectedKey":
					{
						return grid != null;
					}
				// LoadFromAttribute and LoadFromDataProvider are never visible together: the first
				// needs a grid without a data provider and the second needs one with it. Both
				// require a variable source, and LoadFromAttribute also needs a basis on an
				// attribute.
				case "LoadFromAttribute":
					{
						if (Source != DynamicLayoutVariableSourceEnum.Variable)
							return false;
						BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
						if (basedOn == null || basedOn.BasedOn != BasedOnType.Attribute)
							return false;
						if (grid == null)
							return false;
						return grid.DataProvider == null;
					}
				case "LoadFromDataProvider":
					{
						if (Source != DynamicLayoutVariableSourceEnum.Variable)
							return false;
						if (grid == null)
							return false;
						return grid.DataProvider != null;
					}
			}
			return true;
		}


		/// <summary>
		/// Returns true only when a default was produced. The value stays null, and the result is
		/// false, for unlisted properties and for Description when Source is SDT. The two Load
		/// cases always box a bool, so they always return true.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "Description":
					{
						switch (Source)
						{
							case DynamicLayoutVariableSourceEnum.Variable:
								{
									value = GetDefaultDescriptionForVariable(properties);
									break;
								}
							case DynamicLayoutVariableSourceEnum.Attribute:
								{
									value = GetDefaultDescriptionForAttribute(properties);
									break;
								}
						}
						break;
					}
				case "Source":
					{
						value = (Parent as LayoutContentNode).DefaultSource;
						break;
					}
				case "SDT":
					{
						KBObjectReference sdtref;
						string sdtpart;

						SDTHandlingHelper.GetSDTReference(this, out sdtref, out sdtpart);

						value = sdtref;
						break;
					}
				case "FieldSpecifier":
					{
						KBObjectReference sdtref;
						string sdtpart;

						SDTHandlingHelper.GetSDTReference(this, out sdtref, out sdtpart);

						// For example, an SDT part of "Items" and a Field of "Name" give
						// "Items.Name". With no part, Field is used as is.
						if (!string.IsNullOrEmpty(sdtpart))
						{
							value = sdtpart + "." + properties.GetPropertyValue<string>("Field");
						}
						else
						{
							value = properties.GetPropertyValue<string>("Field");
						}
						break;
					}
				case "LoadFromDataProvider":
					{
						BaseGridNode grid = GetParent<BaseGridNode>();
						value = (grid != null && grid.DataProvider != null);
						break;
					}
				case "LoadFromAttribute":
					{
						BaseGridNode grid = GetParent<BaseGridNode>();
						// This default depends on whether the grid has a base transaction, not on
						// whether BasedOn is an attribute.
						value = (grid != null && grid.BaseTrn != null);
						break;
					}
			}

			return value != null;
		}

		/// <summary>
		/// Uses the attribute's contextual title when an Attribute is set. Otherwise it uses the
		/// singular form of InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference attRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (attRef != null)
			{
				return (attRef.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model) as Genexus.Common.Objects.Attribute).ContextualTitleProperty;
			}
			else
			{
				return Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
			}
		}

		/// <summary>
		/// A variable based on an attribute takes that attribute's contextual title. Otherwise the
		/// singular InternalName is split at each lowercase-to-uppercase boundary, and an empty
		/// name gives an empty string.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object value;
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null
				&& properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				// In this case the description should be based on the attribute
				value = ((Genexus.Common.Objects.Attribute)KBObject.Get(((KBObjectPart)FormDesignerPart).Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
			}
			else if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				// The regex puts a space between a lowercase letter and the uppercase letter after
				// it, so "CustomerName" becomes "Customer Name".
				value = System.Text.RegularExpressions.Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
			}
			else
			{
				value = string.Empty;
			}
			return value;
		}

		/// <summary>
		/// Slots that will not be included pass without any checks. Each source reports at most one
		/// error and stops at the first failure, and every message names the slot and the parent's
		/// caption.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (!WillBeIncluded())
			{
				return true;
			}

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					{
						if (Attribute == null)
						{
							output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error,
								new IPosition[] { new FormDesignerPosition(this) }));
							return false;
						}
						break;
					}
				case DynamicLayoutVariableSourceEnum.SDT:
					{
						if (string.IsNullOrEmpty(FieldSpecifier))
						{
							output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error,
								new IPosition[] { new FormDesignerPosition(this) }));
							return false;
						}
						break;
					}
				case DynamicLayoutVariableSourceEnum.Variable:
					{
						if (BasedOn == null)
						{
							output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error,
							new IPosition[] { new FormDesignerPosition(this) }));
							return false;
						}

						// Accepts only ASCII letters, digits and underscores, so "Customer_Name1"
						// passes but "Customer-Name" or an empty name fails.
						if (!System.Text.RegularExpressions.Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
						{
							output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error,
							new IPosition[] { new FormDesignerPosition(this) }));
							return false;
						}
						break;
					}
			}

			return true;
		}

		/// <summary>
		/// Finds the slot definition by LayoutSlotName and then edits every XML node that its XPath
		/// expression matches. An optional slot that is excluded has its nodes removed. Otherwise
		/// each matched node is filled in and added to modifiedNodes.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			LayoutDefinitionVariableNode layoutNodeVariable = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == LayoutSlotName);

			if (layoutNodeVariable.Optional && !Include)
			{
				// The matches are collected first, so the document is not altered while the
				// SelectNodes results are still being enumerated.
				List<XmlNode> nodesToRemove = new List<XmlNode>();
				foreach (XmlNode variableNode in xml.SelectNodes(layoutNodeVariable.VariableXpathSearchExpression))
				{
					nodesToRemove.Add(variableNode);
				}
				foreach (XmlNode variableNode in nodesToRemove)
				{
					variableNode.ParentNode.RemoveChild(variableNode);
				}
			}
			else
			{
				foreach (XmlNode variableNode in xml.SelectNodes(layoutNodeVariable.VariableXpathSearchExpression))
				{
					// Overwrites the existing "attribute" XML attribute with the attribute name or
					// the &-prefixed variable name from GetAttributeValue.
					variableNode.Attributes["attribute"].Value = GetAttributeValue();

					SDLayoutHelper.SetProperty(variableNode, "labelCaption", this.Description);

					if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						// Only SDT sources need a field specifier, resolved from the SDT reference
						// and the FieldSpecifier path.
						SDLayoutHelper.SetProperty(variableNode, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(((KBObjectPart)this.FormDesignerPart).Model, this.SDT, this.FieldSpecifier));
					}
					modifiedNodes.Add(variableNode);
				}
			}
		}

		/// <summary>
		/// Finds the node that defines the enclosing SDT and builds the variable name from it.
		/// Throws, quoting Field, when this node is not inside an SDT section.
		/// </summary>
		public string GetSDTVariableName()
		{
			Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode sdtDefinerNode = Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDTHandlingHelper.GetSDTDefinerNode(this);
			if (sdtDefinerNode == null)
			{
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.VariableNodeMustExistWithinSDTSection, Field));
			}

			return Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDTHandlingHelper.GetSDTVariableName_recursive(sdtDefinerNode);
		}

		/// <summary>
		/// Attributes are written by bare name, while variable and SDT sources get the "&amp;"
		/// prefix, for example "&amp;CustomerName". Any other source throws.
		/// </summary>
		private string GetAttributeValue()
		{
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					{
						return Attribute.GetName(((KBObjectPart)FormDesignerPart).Model);
					}
				case DynamicLayoutVariableSourceEnum.Variable:
					{
						return "&" + this.GetVariableNameFromId("Variable");
					}
				case DynamicLayoutVariableSourceEnum.SDT:
					{
						return "&" + this.GetSDTVariableName();
					}
			}
			throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
		}

		/// <summary>
		/// Maps the slot's placeholder variable ("&amp;" plus the slot's own Variable id name) to
		/// the expression this node supplies. Excluded optional slots add no entry, and the indexer
		/// overwrites an existing key.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			LayoutDefinitionVariableNode layoutNodeVariable = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == LayoutSlotName);

			if (!(layoutNodeVariable.Optional && !Include))
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Variable:
					case DynamicLayoutVariableSourceEnum.Attribute:
						{
							variableNameMap["&" + layoutNodeVariable.GetVariableNameFromId("Variable")] = GetAttributeValue();
							break;
						}
					default:
						{
							if (this.Parent.Parent is BaseGridNode)
							{
								// SDTs under a grid are reached through the current item, for
								// example "&Customers.CurrentItem.Name". Outside a grid the form
								// is "&Customer.Name".
								variableNameMap["&" + layoutNodeVariable.GetVariableNameFromId("Variable")] = GetAttributeValue() + ".CurrentItem." + this.FieldSpecifier;
							}
							else
							{
								variableNameMap["&" + layoutNodeVariable.GetVariableNameFromId("Variable")] = GetAttributeValue() + "." + this.FieldSpecifier;
							}
							break;
						}
				}
			}
		}

		/// <summary>
		/// Yields one variable for variable sources and nothing for the others. Since this is an
		/// iterator, the body runs only when the result is enumerated.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Variable definition = new Variable(varPart);
				// An excluded optional slot may have no BasedOn (validation skips it); its variable
				// is then declared untyped. Any based-on type other than Domain is treated as an
				// attribute.
				switch (BasedOn?.BasedOn)
				{
					case null:
						break;
					case BasedOnType.Domain:
						{
							definition.DomainBasedOn = KBObject.Get(((KBObjectPart)this.FormDesignerPart).Model, BasedOn.ObjKey) as Genexus.Common.Objects.Domain;
							break;
						}
					default:
						{
							definition.AttributeBasedOn = KBObject.Get(((KBObjectPart)this.FormDesignerPart).Model, BasedOn.ObjKey) as Genexus.Common.Objects.Attribute;
							break;
						}
				}
				// Named "Variable", the same id string that VariableName and GetAttributeValue
				// pass to GetVariableNameFromId.
				FormVariable variable = new FormVariable(definition, "Variable");
				yield return variable;
			}
		}

		/// <summary>
		/// Tries the slot's preferences in a fixed order: primary key, description attribute, image
		/// attribute, then a domain. The domain is first matched directly on the candidate's basis
		/// and then through the domain of the object the candidate is based on. The first non-null
		/// pick sets the candidate name, Field, BasedOn and Attribute. If nothing is picked, the
		/// candidate name becomes the Source name, for example "Attribute".
		/// </summary>
		internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute chosen = null;
			if (varDefinition.PreferPrimaryKey)
			{
				chosen = pkAtt;
				// SelectedKey is set as soon as the slot prefers the primary key, even if pkAtt is
				// null and a later preference supplies the attribute.
				SelectedKey = true;
			}

			if (chosen == null && varDefinition.PreferDescriptionAttribute)
			{
				chosen = datt;
			}

			if (chosen == null && varDefinition.PreferImageAttribute)
			{
				chosen = iatt;
			}

			if (chosen == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				chosen = candidateAttributes.FirstOrDefault(t => (t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey));
			}

			if (chosen == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				chosen = candidateAttributes.FirstOrDefault(t =>
				{
					// The second domain pass follows each candidate's basis to its object and
					// compares that object's own domain with the preferred one.
					Genexus.Common.IDomainTypedObject typedObject = KBObject.Get(((KBObjectPart)this.FormDesignerPart).Model, t.BasedOn.ObjKey) as Genexus.Common.IDomainTypedObject;
					return typedObject != null && typedObject.DomainBasedOn != null && typedObject.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
				});
			}

			if (chosen != null)
			{
				this.CandidateInternalName = chosen.Name;
				this.Field = chosen.Name;
				this.BasedOn = chosen.BasedOn;
				this.Attribute = new KBObjectReference(chosen.BasedOn.ObjKey);
			}
			else
			{
				this.CandidateInternalName = this.Source.ToString();
			}
		}

		/// <summary>
		/// A slot is included when Include is set or when its definition is not optional. For
		/// example, a required slot with Include false is still included.
		/// </summary>
		private bool WillBeIncluded()
		{
			return (this.Include
				|| (!((Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((BaseDesignerNode n) => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode).Optional));
		}

		/// <summary>
		/// Constant answers for the grid interfaces: this node is never shown in a selected grid
		/// and supplies no selection or key variable name.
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
		/// The generated name of the variable declared under the "Variable" id in GetVariables.
		/// </summary>
		public string VariableName
		{
			get { return GetVariableNameFromId("Variable"); }
		}

		/// <summary>
		/// Returns GeneXus-style assignment lines. The result is empty unless the grid type and the
		/// matching Load flag agree. For example, with variable CustomerName and data provider item
		/// Item it returns "&amp;CustomerName = &amp;Item.CustomerName". The same placeholder is
		/// used for the item field, so that field must share the variable's name.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder sb = new StringBuilder();

			if (GridType == GridType_Enum.DataProviderGrid)
			{
				if (LoadFromDataProvider)
				{
					sb.AppendLine(string.Format("&{0} = &{1}.{0}",
						VariableName,
						baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
				}
			}
			else
			{
				if (GridType == GridType_Enum.SelectedBCGrid)
				{
					KBObjectReference attRef;
					// Only selected business component grids load from the attribute, writing for
					// example "&CustomerName = CustomerName" from the attribute the variable is
					// based on.
					if (LoadFromAttribute && BasedOn.BasedOn == BasedOnType.Attribute)
					{
						attRef = new KBObjectReference(BasedOn.ObjKey);
						sb.AppendLine(string.Format("&{0} = {1}",
							VariableName,
							attRef.GetName(((KBObjectPart)FormDesignerPart).Model)));
					}
				}
			}

			return sb.ToString();
		}

		public override int GetHelpPageId()
		{
			return 20899;
		}

		/// <summary>
		/// Explicit implementation of the grid interface member, forwarding to the node's own
		/// InternalName.
		/// </summary>
		string IGridVariableNode.InternalName
		{
			get { return InternalName; }
		}

		/// <summary>
		/// Exposes the base IsValid through IValidateNode.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return IsValid();
		}
	}
}
