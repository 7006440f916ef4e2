/*
 * Binds one slot of a layout definition to a variable, an attribute or a field of a structured
 * data type, chosen by Source. Its properties live in the node's property bag, and
 * IsVisibleProperty and GetDefaultValue switch on Source and on the enclosing grid to decide which
 * properties show and how unset ones default. Validation, ApplyTransformation and
 * AddControlsToTransformationMap each look up the matching slot definition by comparing its
 * InternalName with LayoutSlotName. They then combine that definition's Optional flag with Include
 * to decide whether the slot is dropped or filled. GetAttributeValue builds the text that goes
 * into the layout XML and into the variable rename map, and GetVariables contributes a form
 * variable only for the Variable source.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Text;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.LayoutDesignerGenerator;
using Artech.Common.Location;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Utils;
using Artech.Common.Helpers.Language;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two icon keys declared here are the names ImageName returns for attribute and variable
	/// slots that will not be included.
	/// </summary>
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include", ImageProperties = "Source:Include")]
	[VariableDef("Variable", VariableVisibilityType_Enum.ReadOnly, "{InternalName}", true)]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		#region Properties


		/// <summary>
		/// Name of the slot this node fills; every lookup of the slot definition matches on it, and
		/// InternalCaption appends it in parentheses when it is set.
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName{ get => GetPropertyValue<string>("LayoutSlotName"); set => SetPropertyValue("LayoutSlotName", value);}

		/// <summary>
		/// Only takes effect when the matching slot definition is Optional. An optional slot with
		/// Include false has its XML nodes removed, is skipped by validation and is left out of the
		/// rename map. A mandatory slot is always filled.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[DefaultValue(true)]
		public bool Include { get => GetPropertyValue<bool>("Include"); set => SetPropertyValue("Include", value);}

		/// <summary>
		/// Defaults by Source through GetDefaultValue, and ApplyTransformation writes it into each
		/// slot node as labelCaption.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description { get => GetPropertyValue<string>("Description"); set => SetPropertyValue("Description", value);}

		/// <summary>
		/// Selects which of the SDT, Variable and Attribute property groups applies; its default is
		/// the parent LayoutContentNode's DefaultSource.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source { get => GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); set => SetPropertyValue("Source", value);}

		/// <summary>
		/// InferPropertiesFromDatasource sets this to true when the slot prefers the primary key;
		/// IsVisibleProperty shows it only under a grid.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Include In Selection Key")]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		public bool SelectedKey { get => GetPropertyValue<bool>("SelectedKey"); set => SetPropertyValue("SelectedKey", value);}

		#region "SDT"

		[Category("SDT Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[ReadOnly(true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		public KBObjectReference SDT
		{
			get => GetPropertyValue<KBObjectReference>("SDT"); 
			set => SetPropertyValue("SDT", value);
		}

		[Category("SDT Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition(NotNull = true)]
		public string Field { get => GetPropertyValue<string>("Field"); set => SetPropertyValue("Field", value);}

		/// <summary>
		/// The default is built in GetDefaultValue as the SDT name, a dot, then Field, or just
		/// Field when no SDT name is found.
		/// </summary>
		[Category("SDT Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[ReadOnly(true)]
		public string FieldSpecifier { get => GetPropertyValue<string>("FieldSpecifier"); set => SetPropertyValue("FieldSpecifier", value);}

		#endregion

		#region "Variable"

		[Category("Variable Definition")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference BasedOn { get => GetPropertyValue<BasedOnReference>("BasedOn"); set => SetPropertyValue("BasedOn", value);}

		/// <summary>
		/// When the grid type is the default one, InitializeGridVariable uses this to emit an
		/// assignment from the based-on attribute.
		/// </summary>
		[Category("Variable Definition")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool LoadFromAttribute { get => GetPropertyValue<bool>("LoadFromAttribute"); set => SetPropertyValue("LoadFromAttribute", value);}

		/// <summary>
		/// In a data provider grid, InitializeGridVariable uses this to emit an assignment from the
		/// data provider item.
		/// </summary>
		[Category("Variable Definition")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool LoadFromDataProvider { get => GetPropertyValue<bool>("LoadFromDataProvider"); set => SetPropertyValue("LoadFromDataProvider", value);}

		#endregion

		#region "Attribute"

		/// <summary>
		/// Used when Source is Attribute; its name becomes the slot's attribute value, and
		/// validation fails when it is null.
		/// </summary>
		[Category("Attribute Definition")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[BaseDesignerNodeVisibleResolver("Source")]
		public KBObjectReference Attribute { get => GetPropertyValue<KBObjectReference>("Attribute"); set => SetPropertyValue("Attribute", value);}

		#endregion

		#endregion

		#region Overrides

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations")]
		public override string InternalCaption
		{
			// Example: with Source SDT, an SDT named Order, FieldSpecifier Qty and slot Main, the
			// caption is "Order.Qty (Main)"; an excluded node gives "Not Included (Main)" whatever
			// its Source.
			get
			{
				string caption="";
				if(!Include)
				{
					caption = "Not Included";
				}
				else
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.SDT:
							// Falls back to the base caption when the SDT reference, its name or
							// the field specifier is missing.
							if (SDT == null || string.IsNullOrEmpty((string)SDT.GetName(FormDesignerPart.Model)) || string.IsNullOrEmpty(FieldSpecifier))
								caption = base.InternalCaption;
							else
								caption = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
							break;
						case DynamicLayoutVariableSourceEnum.Attribute:
							if (Attribute != null)
								caption = (string)Attribute.GetName(FormDesignerPart.Model);
							else
								caption = "Attribute";
							break;
						default:
							caption = this.InternalName;
							break;
					}
				}
				if (!string.IsNullOrEmpty(LayoutSlotName))
				{
					return caption + " (" + LayoutSlotName + ")";
				}
				else
				{
					return caption;
				}
			}
		}

		
		public override string ImageName
		{
			get
			{
				// SDT slots always show the same icon; the other sources switch to the
				// not-included icon when WillBeIncluded is false.
				switch (Source) 
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (!WillBeIncluded())
							return "NOT_INCLUDED_ATT";
						else
							return "Attribute";
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					case DynamicLayoutVariableSourceEnum.Variable:
					default:
						if (!WillBeIncluded())
							return "NOT_INCLUDED_VAR";
						else
							return "Variable";
				}
			}
		}

		#endregion



		#region INodeIsVisibleProperty and INodeGetDefaultValue implementation

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Null when the node is not inside a grid, which hides SelectedKey, LoadFromAttribute
			// and LoadFromDataProvider.
			BaseGridNode grid = GetParent<BaseGridNode>();

			switch (propertyName)
			{
				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "SDT":
				case "Field":
				case "FieldSpecifier":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "VariableName":
				case "BasedOn":
					return Source == DynamicLayoutVariableSourceEnum.Variable;
				// Offered only for a variable based on an attribute inside a grid with no data
				// provider, while LoadFromDataProvider needs a data provider, so the two are never
				// visible together.
				case "LoadFromAttribute":
					if (Source == DynamicLayoutVariableSourceEnum.Variable)
					{
						// Reads BasedOn from the supplied bag rather than from this node's own
						// property.
						BasedOnReference basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
						if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
							return grid != null && grid.DataProvider == null;
						else
							return false;
					}
					else
						return false;
				case "LoadFromDataProvider":
					if (Source == DynamicLayoutVariableSourceEnum.Variable)
						return grid != null && grid.DataProvider != null;
					else
						return false;
				// Include shows only for an optional slot; if no slot definition matches
				// LayoutSlotName, the property stays visible.
				case "Include":
					{
						LayoutDefinitionVariableNode layoutVar = (LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(
							n => n.InternalName == LayoutSlotName);

						if (layoutVar != null)
							return layoutVar.Optional;
						else
							return true;
					}
				case "SelectedKey":
					return grid!=null; 
				default:
					return true;
			}
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Returns true only when a non-null default was produced; property names not listed
			// leave value null and return false.
			value = null;
			switch (propertyName)
			{
				// Only the Attribute and Variable sources get a default description; SDT returns
				// false.
				case "Description":
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							value = GetDefaultDescriptionForAttribute(properties);
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
							value = GetDefaultDescriptionForVariable(properties);
							break;
					}
					return value != null;
				}
				case "Source":
				{
					LayoutContentNode layoutContentNode = this.Parent as LayoutContentNode;
					value = layoutContentNode.DefaultSource;
					return value != null;
				}
				case "SDT":
				{
					string sdtName;
					KBObjectReference sdtRef;
					SDTHandlingHelper.GetSDTReference(this, out sdtRef, out sdtName);

					value = sdtRef;
					return value != null;
				}
				case "FieldSpecifier":
				{
					string sdtName;
					KBObjectReference sdtRef;
					SDTHandlingHelper.GetSDTReference(this, out sdtRef, out sdtName);

					if(!String.IsNullOrEmpty(sdtName))
						value = $"{sdtName}.{properties.GetPropertyValue<string>("Field")}";
					else					
						value = properties.GetPropertyValue<string>("Field");
					return value != null;
				}
				case "LoadFromDataProvider":
				{
					BaseGridNode grid = GetParent<BaseGridNode>();
					// The boxed bool is never null, so this returns true with a value of false
					// when there is no grid or no data provider.
					value = grid!=null && grid.DataProvider!=null;
					return value!=null;
				}
				case "LoadFromAttribute":
				{
					BaseGridNode grid = GetParent<BaseGridNode>();
					// Defaults to true when the enclosing grid has a base transaction.
					value = grid!=null && grid.BaseTrn!=null;
					return value!=null;
				}
			}
			return value != null;
		}

		
		/// <summary>
		/// Uses the attribute's contextual title when an attribute is set, otherwise the singular
		/// form of InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			var att = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (att != null)
			{
				return (att.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Attribute).ContextualTitleProperty;
			}
			else
				return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		/// <summary>
		/// A variable based on an attribute takes that attribute's contextual title. Otherwise it
		/// takes a readable form of InternalName, or an empty string when InternalName is empty.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object value;
			BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
			if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
			{
				value = ((Genexus.Common.Objects.Attribute)FormDesignerPart.Model.Get(basedOn.ObjKey)).ContextualTitleProperty;
			}
			else if (!String.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				// The regex inserts a space at each lowercase-to-uppercase boundary, so a singular
				// name such as CustomerName becomes "Customer Name"; runs of capitals are not
				// split.
				value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
			}
			else
				value = string.Empty;

			return value;
		}

		#endregion

		#region IValidateNode implementation

		protected override bool InternalValidateData(OutputMessages output)
		{
			// Validation is skipped only when Include is false and the slot is optional; an
			// excluded mandatory slot is still checked.
			bool mustValidate = true;
			if (!Include)
			{
				mustValidate = ! (((LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.
					FirstOrDefault(n => n.InternalName == LayoutSlotName))).Optional;
			}
			if (!mustValidate)
				return true;

			// Each check adds one error naming the slot and the parent's caption, positioned at
			// this node, and stops at the first failure.
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn==null)
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName,((BaseDesignerNode)(this.Parent as LayoutContentNode)).InternalCaption), Jalnora.Common.Diagnostics.MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
						return false;
					}
					// The name must be one or more letters, digits or underscores: "Order_2"
					// passes, while "Order-2" and the empty string fail.
					if(!Regex.IsMatch(VariableName,@"^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName,((BaseDesignerNode)(this.Parent as LayoutContentNode)).InternalCaption), Jalnora.Common.Diagnostics.MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
						return false;
					}
					return true;
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute==null)
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName,((BaseDesignerNode)(this.Parent as LayoutContentNode)).InternalCaption), Jalnora.Common.Diagnostics.MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
						return false;
					}
					return true;
				case DynamicLayoutVariableSourceEnum.SDT:
					if(string.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName,((BaseDesignerNode)(this.Parent as LayoutContentNode)).InternalCaption), Jalnora.Common.Diagnostics.MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this) }));
						return false;
					}
					return true;
				default:
					return true;
			}
		}

		/// <summary>
		/// The interface member simply forwards to the base implementation.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return base.IsValid();
		}

		#endregion






		#region Public methods
	
		/// <summary>
		/// Finds the slot definition by LayoutSlotName and applies its XPath expression to the
		/// layout XML. The matched nodes are then either removed or rewritten.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			LayoutDefinitionVariableNode layoutVar = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				if (layoutVar.Optional && !Include)
				{
					// Matches are collected first so nodes are not removed while the SelectNodes
					// result is still being enumerated.
					List<XmlNode> nodesToRemove = new List<XmlNode>();

					foreach (XmlNode e in xml.SelectNodes(layoutVar.VariableXpathSearchExpression))
					{
						nodesToRemove.Add(e);
					}
					foreach (XmlNode e in nodesToRemove)
						e.ParentNode.RemoveChild(e);
				}
				else
				{
					// Each matched node gets its "attribute" value replaced and its label caption
					// set. SDT slots also get a field specifier. Each node is added to
					// modifiedNodes for the caller.
					foreach (XmlNode e in xml.SelectNodes(layoutVar.VariableXpathSearchExpression))
					{
						e.Attributes["attribute"].Value = GetAttributeValue();
						SDLayoutHelper.SetProperty(e, "labelCaption", Description);

						if (Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							SDLayoutHelper.SetProperty(e, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, SDT, FieldSpecifier));
						}

						modifiedNodes.Add(e);
					}
				}
		}

		/// <summary>
		/// Throws SDPanelDesignerException naming Field when no SDT-defining node is found for this
		/// node.
		/// </summary>
		public string GetSDTVariableName()
		{
			var sdtNode = SDTHandlingHelper.GetSDTDefinerNode(this);
			if(sdtNode == null)
				throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.VariableNodeMustExistWithinSDTSection, this.Field));
			return (string)SDTHandlingHelper.GetSDTVariableName_recursive(sdtNode);
		}

		/// <summary>
		/// Example: an attribute named CustomerId yields "CustomerId", a variable named Price
		/// yields "&amp;Price", and an SDT variable Orders yields "&amp;Orders"; any other Source
		/// throws.
		/// </summary>
		private string GetAttributeValue()
		{
			string attValue;
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					attValue= (string)Attribute.GetName(FormDesignerPart.Model);
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					attValue = "&" + GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					attValue = "&" + GetSDTVariableName();
					break;
				default:
					throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
			}
			return attValue;
		}

		

		/// <summary>
		/// Keys are "&amp;" plus the slot definition's own variable name, and values are the text
		/// that replaces it. Because entries are set through the indexer, a repeated key keeps only
		/// the last value. Excluded optional slots add nothing, matching the removal in
		/// ApplyTransformation.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			LayoutDefinitionVariableNode layoutVar = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			if (!layoutVar.Optional || Include)
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute || this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					// Variable that need to be regenerated, need to specify the new output value (after the transformation was applied).
					variableNameMap["&" + layoutVar.GetVariableNameFromId("Variable")] = GetAttributeValue();
				}
				else
				{
					// Example: slot variable Item, SDT variable Orders and FieldSpecifier Qty map
					// "&Item" to "&Orders.CurrentItem.Qty" when the grandparent is a grid, and to
					// "&Orders.Qty" otherwise.
					if (this.Parent.Parent is BaseGridNode/*Array line or Dynamic grid line*/)
						variableNameMap["&" + layoutVar.GetVariableNameFromId("Variable")] = GetAttributeValue() + ".CurrentItem." + FieldSpecifier;
					else/*Repeater line*/
						variableNameMap["&" + layoutVar.GetVariableNameFromId("Variable")] = GetAttributeValue() + "." + FieldSpecifier;
				}
			}
		}

		/// <summary>
		/// As an iterator, this runs only when enumerated and yields at most one variable, under
		/// the id "Variable". The variable is typed by a domain when BasedOn is a domain, and by an
		/// attribute otherwise.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Variable var = new Variable(varPart);
				if (BasedOn.BasedOn == BasedOnType.Domain)
					var.DomainBasedOn = this.FormDesignerPart.Model.Get(BasedOn.ObjKey) as Domain;
				else
					var.AttributeBasedOn = this.FormDesignerPart.Model.Get(BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				yield return new FormVariable(var, "Variable");
			}
		}



		

		/// <summary>
		/// Preferences are tried in a fixed order, and the first non-null match wins: primary key,
		/// description attribute, image attribute, then two domain-based searches of the
		/// candidates. SelectedKey is set whenever the slot prefers the primary key, even if pkAtt
		/// is null and a later preference supplies the attribute.
		/// </summary>
		internal void InferPropertiesFromDatasource(AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt, 
			List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute availableAttribute = null;
			if (varDefinition.PreferPrimaryKey)
			{
				availableAttribute = pkAtt;
				this.SelectedKey = true;
			}
			if (availableAttribute == null && varDefinition.PreferDescriptionAttribute)
				availableAttribute = datt;
			if (availableAttribute == null && varDefinition.PreferImageAttribute)
				availableAttribute = iatt;
			if (availableAttribute == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				availableAttribute = candidateAttributes.FirstOrDefault(
					t => t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
			}
			if (availableAttribute == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				availableAttribute = candidateAttributes.FirstOrDefault(
					t =>
					{
						// Second pass: it matches an attribute when the object it is based on has
						// its own DomainBasedOn equal to the preferred domain, which is one step
						// further than the direct key comparison above.
						var dto = this.FormDesignerPart.Model.Get(t.BasedOn.ObjKey) as IDomainTypedObject;
						if (dto != null && dto.DomainBasedOn != null)
							return dto.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey;
						else
							return false;
					});
			}
			// On a match, the candidate name, field, BasedOn and Attribute all come from the
			// chosen attribute. Otherwise the candidate name is the Source enum name, for example
			// "Variable".
			if (availableAttribute != null)
			{
				this.CandidateInternalName = availableAttribute.Name;
				this.Field = availableAttribute.Name;
				this.BasedOn = availableAttribute.BasedOn;
				this.Attribute = new KBObjectReference(availableAttribute.BasedOn.ObjKey);
			}
			else
			{
				this.CandidateInternalName = this.Source.ToString();
			}
		}



		#endregion

		/// <summary>
		/// Same inclusion rule as ApplyTransformation and AddControlsToTransformationMap: true when
		/// Include is set or the slot definition is not optional.
		/// </summary>
		private bool WillBeIncluded()
		{
			if (Include)
				return true;
			else
			{
				LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(
								n => n.InternalName == LayoutSlotName);
				return !varDefinition.Optional;
			}
		}
		/// <summary>
		///  For IGridAttributeNode
		/// </summary>
		public bool ShowInSelectedGrid
		{
			get
			{
				return false;
			}
		}
		/// <summary>
		///  For IGridAttributeNode
		/// </summary>
		public string SelectedVariableName
		{
			get
			{
				return null;
			}
		}
		/// <summary>
		/// For IGridVariableNode
		/// </summary>
		public string GridKeyVariableName
		{
			get
			{
				return null;
			}
		}
		/// <summary>
		/// For IGridVariableNode
		/// </summary>
		public string VariableName
		{
			get
			{
				// Uses the same "Variable" id as GetAttributeValue and GetVariables, so
				// validation, grid initialisation and the layout all refer to one name.
				return (string)GetVariableNameFromId("Variable");
			}
		}
		/// <summary>
		/// IGridVariableNode
		/// </summary>
		string IGridVariableNode.InternalName
		{
			get
			{
				return this.InternalName;
			}
		}
		/// <summary>
		/// IGridVariableNode
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			// For the default grid type with LoadFromAttribute, a variable Price based on
			// attribute ProductPrice yields "&Price = ProductPrice". Any other grid type yields an
			// empty string.
			StringBuilder sb = new StringBuilder();
			if (GridType == default(GridType_Enum))
			{
				if (this.BasedOn.BasedOn==BasedOnType.Attribute && this.LoadFromAttribute)
				{
					KBObjectReference objRef = new KBObjectReference(this.BasedOn.ObjKey);
					sb.AppendLine(string.Format("&{0} = {1}", this.VariableName, objRef.GetName(this.FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid)
			{
				// Example: VariableName Price and a data provider item variable Item give "&Price
				// = &Item.Price", followed by a line break.
				if (this.LoadFromDataProvider)
					sb.AppendLine(string.Format("&{0} = &{1}.{0}", this.VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}
			return sb.ToString();
		}
		
		public override int GetHelpPageId()
		{
			return 20899;
		}
	}
}
