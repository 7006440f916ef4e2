/*
 * Describes one designer node that fills a named variable slot of a layout with data from a
 * variable, an attribute or a field of an SDT, chosen by Source. Each property is stored in the
 * node's property bag, and the visibility and default-value callbacks decide, per Source, which
 * properties the designer shows and what it suggests. At generation time, ApplyTransformation and
 * ApplyTransformationToHtmlForm rewrite or remove the XML elements that match the slot definition.
 * AddControlsToTransformationMap records name replacements, and GetVariables yields the variables
 * the node needs. The slot definition is found among the parent LayoutContentNode's layout
 * definition elements by matching InternalName to LayoutSlotName. Grid members read the enclosing
 * BaseGridNode to build selection variables, load code and value expressions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Language;
using LanviRa.Utils.UI;
using System.Text.RegularExpressions;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Operations.Internal;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared here are the ones passed to GetVariableNameFromId and GetControlNameFromId
	/// below. Each template pairs an id with a name pattern, so for an InternalName of Price the
	/// RowSelectionVariable pattern S_{InternalName} reads as S_Price.
	/// </summary>
	[NodeDefinition("LayoutVariableNode", false,
		"LanviRa.Resources.Icons, Variable", typeof(Icons),
		CaptionProperties = "LayoutSlotName:InternalName",
		ImageProperties = "Source:Include",
		InternalNameVisible = true)]
	
		[VariableDef("Variable", VariableVisibilityType_Enum.Class, "{InternalName}", true)]
		[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Class, "SelectionSummary_{InternalName}", true)]
		[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Class, "S_{InternalName}", true)]
		[ControlDef("ColumnsFilterSection", ControlType_Enum.GridSection, ControlVisibilityType_Enum.Class, "{InternalName}_ColumnsFilterSection", true)]
		[ControlDef("SDTControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Class, "SDTLayoutVariable_{InternalName}", true)]
		[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
		[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		#region Captions and Images

		/// <summary>
		/// Builds the caption from a source-specific label followed by the slot name in
		/// parentheses, or by "(Invisible)" when no slot name is set.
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
						case DynamicLayoutVariableSourceEnum.SDT:
							// An SDT caption needs both a named SDT and a field specifier; if
							// either is missing, the base caption is used instead.
							if (this.SDT != null && !string.IsNullOrEmpty(this.SDT.GetName(this.FormDesignerPart.Model)) && !string.IsNullOrEmpty(this.FieldSpecifier))
							{
								caption = string.Format("{0}.{1}", this.SDT.GetName(this.FormDesignerPart.Model), this.FieldSpecifier);
							}
							else
							{
								caption = base.InternalCaption;
							}
							break;
						case DynamicLayoutVariableSourceEnum.Attribute:
							if (this.Attribute != null)
							{
								caption = this.Attribute.GetName(this.FormDesignerPart.Model);
							}
							else
							{
								// Fixed placeholder shown until an attribute is chosen.
								caption = "Attribute"; 
							}
							break;
						default:
							caption = this.InternalName;
							break;
					}
				}
				else
				{
					caption = "Not Included";
				}
				// Example: SDT Customer, FieldSpecifier Address.City and slot Street give
				// "Customer.Address.City (Street)"; an excluded node in the same slot gives "Not
				// Included (Street)".
				return (!string.IsNullOrEmpty(this.LayoutSlotName)) ? caption + " (" + this.LayoutSlotName + ")" : caption + " (Invisible)";
			}
		}

		/// <summary>
		/// An SDT source always shows the SDTVariable icon. Attribute and variable sources switch
		/// to the NOT_INCLUDED icons declared by IconDef when the slot would not be filled or has
		/// no slot name.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					case DynamicLayoutVariableSourceEnum.Attribute:
						// WillBeIncluded returns at once when Include is true; only for excluded
						// nodes does it look up the slot definition.
						if (this.WillBeIncluded() && !string.IsNullOrEmpty(this.LayoutSlotName))
						{
							return "Attribute";
						}
						return "NOT_INCLUDED_ATT";
					default:
						if (this.WillBeIncluded() && !string.IsNullOrEmpty(this.LayoutSlotName))
						{
							return "Variable";
						}
						return "NOT_INCLUDED_VAR";
				}
			}
		}
		
		#endregion
		
		#region Properties

		/// <summary>
		/// Links the node to the LayoutDefinitionVariableNode whose InternalName equals this value.
		/// When it is empty, both transformation methods and AddControlsToTransformationMap skip
		/// the node.
		/// </summary>
		[ReadOnly(true), DefaultValue(""), NodePropertyDefinition]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { this.SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Defaults to true. IsVisibleProperty shows it only when the matching slot definition is
		/// Optional.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("LayoutSlotName"), DefaultValue(true)]
		public bool Include
		{
			get { return GetPropertyValue<bool>("Include"); }
			set { this.SetPropertyValue("Include", value); }
		}

		/// <summary>
		/// The default comes from GetDefaultValue, for Attribute and Variable sources only.
		/// ApplyTransformation writes it into the labelCaption attribute.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// The default is the parent's DefaultSource. The value picks which of the SDT, Variable or
		/// Attribute definition groups is visible and used.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { this.SetPropertyValue("Source", value); }
		}
		
		/// <summary>
		/// Defaults to true only when the related attribute is in the related transaction's primary
		/// key; IsSelectedKey returns it.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver(""), System.ComponentModel.Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { this.SetPropertyValue("SelectedKey", value); }
		}

		#region SDT Definition

		/// <summary>
		/// The default is resolved by GetParentSDTAndLevel: the parent layout's BasedOnSDT if set,
		/// otherwise the grandparent grid's GridSDT.
		/// </summary>
		[ReadOnly(true), 
		 NodePropertyDefinition(NotNull = true), KBObjectReferenceSettings(typeof(SDT)), BaseDesignerNodeVisibleResolver("Source"),
		 BaseDesignerNodeDefaultValueResolver("OnParentChange"),
		  Category("SDT Definition")]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { this.SetPropertyValue("SDT", value); }
		}

		/// <summary>
		/// Name of an SDT item; the FieldSpecifier default is derived from it.
		/// </summary>
		[NodePropertyDefinition(NotNull = true), BaseDesignerNodeVisibleResolver("Source"), Category("SDT Definition")]
		public string Field
		{
			get { return GetPropertyValue<string>("Field"); }
			set { this.SetPropertyValue("Field", value); }
		}
		
		/// <summary>
		/// Dotted path of the item inside the SDT. For a grid level "Lines" and Field "Amount", the
		/// default becomes "Lines.Amount".
		/// </summary>
		[ReadOnly(true), NodePropertyDefinition(NotNull = true), BaseDesignerNodeDefaultValueResolver("Field"), BaseDesignerNodeVisibleResolver("Source"), Category("SDT Definition")]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { this.SetPropertyValue("FieldSpecifier", value); }
		}

		#endregion

		#region Variable Definition

		/// <summary>
		/// Type source for the Variable source. DefineVariableBasedOnBasedOnReference treats Domain
		/// as a domain and every other kind as an attribute.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("Source"), Category("Variable Definition")]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { this.SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// The default is true only inside a grid with a base transaction. ShouldLoadFromAttribute
		/// and AppendLoadEventInitializationCode read it.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("Source"), BaseDesignerNodeDefaultValueResolver("OnParentChange"), Category("Variable Definition")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { this.SetPropertyValue("LoadFromAttribute", value); }
		}

		/// <summary>
		/// The default is true only inside a grid that has a data provider. When set, a data
		/// provider grid copies the value from the provider's item.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("Source"), BaseDesignerNodeDefaultValueResolver("OnParentChange"), Category("Variable Definition")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { this.SetPropertyValue("LoadFromDataProvider", value); }
		}

		#endregion

		#region Attribute Definition

		/// <summary>
		/// Used only when Source is Attribute; the reference settings reject none and missing
		/// objects.
		/// </summary>
		[NodePropertyDefinition, KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false),  BaseDesignerNodeVisibleResolver("Source"), Category("Attribute Definition")]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { this.SetPropertyValue("Attribute", value); }
		}

		#endregion
		
		#endregion

		#region GetPropertiesForGridControl

		/// <summary>
		/// Returns a new empty dictionary on every call, so the node adds no extra grid control
		/// properties.
		/// </summary>
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			var props = new Dictionary<string, object>();
			return props;
		}

		#endregion

		#region IGridVariableNode Members

		/// <summary>
		/// All three must hold: an enclosing grid, a grid that asks for new row selection, and a
		/// data type that supports selection. DataType is evaluated last, so TypeInfo is resolved
		/// only when the first two conditions pass.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode gridNode = this.GetParent<BaseGridNode>();
				return (gridNode != null && gridNode.ShouldGenerateNewRowSelection() && !EDBTypeHelper.IsSelectionUnsupportedDataType(this.DataType));
			}
		}

		/// <summary>
		/// Name built from the S_{InternalName} template.
		/// </summary>
		public string GridRowSelectionVariableName
		{
			get { return GetVariableNameFromId("RowSelectionVariable"); }
		}

		/// <summary>
		/// Name built from the SelectionSummary_{InternalName} template.
		/// </summary>
		public string SelectionSummaryVariableName
		{
			get { return GetVariableNameFromId("SelectionSummaryVariable"); }
		}

		#endregion
		
		#region IPropertyVisible members

		/// <summary>
		/// Tells the property grid, per property name, whether to show it; the answer depends on
		/// Source, on grid membership and on the slot definition.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode gridNode = GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "Include":
					// Finds the slot definition among the parent layout's definition elements.
					// Include can be toggled only for optional slots.
					LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
					if (varDefinition != null)
					{
						return varDefinition.Optional;
					}
					//Layout slot not defined - let the validation code handle the error.
					break;
				// These four belong to the Variable source only.
				case "VariableName":
				case "BasedOn":
				case "LoadFromAttribute":
				case "LoadFromDataProvider":
					return this.Source == DynamicLayoutVariableSourceEnum.Variable;
				case "Attribute":
					return this.Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "SDT":
				case "Field":
				case "FieldSpecifier":
					return this.Source == DynamicLayoutVariableSourceEnum.SDT;
				// The selection key only makes sense inside a grid.
				case "SelectedKey":
					return gridNode != null;
			}
			// Any other property, and Include when no slot definition matches, is shown.
			return true;
		}

	#endregion

		#region IGetDefaultValue members

		/// <summary>
		/// Returns true only when it supplies a default in value; false leaves the property without
		/// a computed default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "Description":
					// The SDT source gets no description default, so value stays null and false is
					// returned.
					switch (this.Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							value = GetDefaultDescriptionForAttribute(properties);
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
							value = GetDefaultDescriptionForVariable(properties);
							break;
					}
					return value != null;
				case "Source":
					// Takes the parent LayoutContentNode's DefaultSource.
					value = (this.Parent as LayoutContentNode).DefaultSource;
					return value != null;
				
				case "FieldSpecifier":
					//Read default value from the SDT level
					string levelSDT = string.Empty;
					// Only the level output is used here; the SDT reference returned is ignored.
					GetParentSDTAndLevel(this, out levelSDT); 
					if (string.IsNullOrEmpty(levelSDT) == false)
					{
						// Example: level "Lines" and Field "Amount" give "Lines.Amount"; with no
						// level the plain Field is used, and a null Field reports no default.
						value = levelSDT + "." + Field;
					}
					else
					{
						value = Field;
					}
					return value != null;
					
				case "LoadFromAttribute":
					BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
					// The value is a boxed bool and never null, so a default is always reported;
					// it is true only inside a grid that has a base transaction.
					value = (parentGrid != null && parentGrid.BaseTrn != null);
					return value != null;
				case "LoadFromDataProvider":
					//Default value if the grid has a data provider
					BaseGridNode parentGrid2 = this.GetParent<BaseGridNode>();
					// As with LoadFromAttribute, the boxed bool is never null, so a default is
					// always reported.
					value = (parentGrid2 != null && parentGrid2.DataProvider != null);
					return value != null;
				case "SelectedKey":
					//Selected by default when the related attribute is part of the transaction primary key
					Jalnora.Genexus.Common.Objects.Attribute relatedAtt = GetRelatedAttribute();
					Jalnora.Genexus.Common.Objects.Transaction relatedTrn = GetRelatedTransaction();
					// Compares by attribute name against the primary key of the transaction's root
					// level only.
					if (relatedAtt != null && relatedTrn != null && ((TransactionLevel)relatedTrn.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
					{
						value = true;
					}
					// When the attribute is not a key, value stays null and no default is given,
					// rather than false.
					return value != null;
				case "SDT":
					string sdtLevel;
					// The default SDT is the inherited reference; the level output is discarded.
					value = GetParentSDTAndLevel(this, out sdtLevel); 
					return value != null;
			}
			// Every other property has no computed default.
			return false;
		}

		#endregion
		
		#region Related property methods

		/// <summary>
		/// Only a LayoutGridNode ancestor counts here. Its BaseTrn is resolved in the current
		/// model, and null is returned when there is no such grid or no base transaction.
		/// </summary>
		public Jalnora.Genexus.Common.Objects.Transaction GetRelatedTransaction()
		{
			LayoutGridNode parentGrid = this.GetParent<LayoutGridNode>();
			if (parentGrid != null && parentGrid.BaseTrn != null)
			{
				return parentGrid.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Transaction;
			}
			return null;
		}

		/// <summary>
		/// Attribute source resolves the chosen attribute. Variable source resolves the BasedOn key
		/// only when it is attribute-based. The SDT source and domain-based variables give null.
		/// </summary>
		Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
		{				
			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				case DynamicLayoutVariableSourceEnum.Variable:
					if (this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute)
					{
						return Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
					}
					break;
			}
			return null;
		}
		
		#region Default descriptions
		/// <summary>
		/// Get the default description for a node based on an attribute
		/// </summary>
		/// <param name="properties"></param>
		/// <returns></returns>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			// Reads from the supplied property bag rather than the node's getter, so the default
			// follows the values held in that bag.
			KBObjectReference attRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (attRef != null)
			{
				Jalnora.Genexus.Common.Objects.Attribute att = attRef.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				return DynamicDescriptionResolver.GetAttributeDescription(this.GetRelatedTransaction(), att, true);
			}
			// Without an attribute, the fallback is the singular form of the internal name.
			return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		/// <summary>
		/// Get the default description for a node based on a variable
		/// </summary>
		/// <param name="properties"></param>
		/// <returns></returns>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			// An attribute-based variable takes its description from the attribute, in the context
			// of the related transaction.
			BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
			if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute) //Variable based on attribute
			{
				Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, basedOn.ObjKey);
				return DynamicDescriptionResolver.GetAttributeDescription(this.GetRelatedTransaction(), att, true);
			}
			string internalName = properties.GetPropertyValue<string>("InternalName");
			if (!string.IsNullOrEmpty(internalName))
			{
				// Example: if ToSingular returns OrderLine, the regex puts a space wherever a
				// lowercase letter is followed by an uppercase one, giving "Order Line".
				return Regex.Replace(Pluralizer.ToSingular(internalName), "([a-z])([A-Z])", "$1 $2");
			}
			// An empty name gives an empty string, not null, so GetDefaultValue still reports a
			// default.
			return string.Empty;
		}
		#endregion
		#endregion

		#region IValidateNodeHandler Members

		/// <summary>
		/// Validates that the data source of the node is properly specified.
		/// </summary>
		/// <returns>Boolean with the result of the validation.</returns>
		protected override bool InternalValidateData(OutputMessages output)
		{
			// The only data check for this node is the source check below.
			return ValidateDataSource(output);
		}

		/// <summary>
		/// Adds one error for the first problem found and returns false; a node that passes adds
		/// nothing to output.
		/// </summary>
		private bool ValidateDataSource(OutputMessages output)
		{
			LayoutContentNode parentNode = this.Parent as LayoutContentNode;
			//If not included and optional is not required to be specified.
			bool mustValidate = this.Include || !((LayoutDefinitionVariableNode)parentNode.GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName)).Optional;
			// Include being true short-circuits the lookup. An excluded node is still checked when
			// its slot is required.
			if (mustValidate)
			{
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (this.Attribute != null)
						{
							return true;
						}
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, parentNode.InternalCaption), MessageLevel.Error,
								new FormDesignerPosition(this)));
						return false;
					case DynamicLayoutVariableSourceEnum.Variable:
						if (this.BasedOn == null)
						{
							output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, parentNode.InternalCaption), MessageLevel.Error,
								new FormDesignerPosition(this)));
							return false;
						}
						//Require a VariableName with no special characters aside from _
						if (!Regex.IsMatch(this.VariableName, @"^[A-Za-z0-9_]+$"))
						{
							// The name checked is the one generated from the Variable template. An
							// InternalName containing a space or a dash fails here.
							output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, parentNode.InternalCaption), MessageLevel.Error,
								new FormDesignerPosition(this)));
							return false;
						}
						return true;
					case DynamicLayoutVariableSourceEnum.SDT:
						// Only checks that a path is present; GetFieldSpecifier is the place that
						// throws when an item of the path is missing.
						if (string.IsNullOrEmpty(this.FieldSpecifier))
						{
							output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, parentNode.InternalCaption), MessageLevel.Error,
								new FormDesignerPosition(this)));
							return false;
						}
						return true;
				}
			}
			// Nodes that do not need validation, and any Source value not handled above, pass.
			return true;
		}

		#endregion

		#region IGenerator members implementation

		#region Related Helper methods

		/// <summary>
		/// Rewrites the native layout XML for this slot: it removes the slot's controls when they
		/// are excluded, or binds them to this node's data.
		/// </summary>
		public void ApplyTransformation(System.Xml.XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(LayoutSlotName))
			{
				return;
			}
			LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			// An optional slot the user excluded loses every matching element; a required slot is
			// always bound.
			if (varDefinition.Optional && !Include)
			{
				//Remove controls
				System.Collections.Generic.List<System.Xml.XmlNode> listCurrentNode = new System.Collections.Generic.List<System.Xml.XmlNode>();
				// The matches are copied into a list first, so the removals happen after the XPath
				// result has been fully read.
				foreach (System.Xml.XmlNode matchingNode in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					listCurrentNode.Add(matchingNode);
				}
				foreach (System.Xml.XmlNode xmlNode in listCurrentNode)
				{
					xmlNode.ParentNode.RemoveChild(xmlNode);
				}
			}
			else
			{
				foreach (System.Xml.XmlNode matchingNode in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					// Binds the control to &Variable, the attribute name, or &SDTVariable, as
					// built by GetAttributeValue.
					matchingNode.Attributes["attribute"].Value = this.GetAttributeValue();
					if (matchingNode.Attributes["labelCaption"] == null)
					{
						// labelCaption is created when missing so that the description can always
						// be written.
						var labelCaptionAttribute = xml.OwnerDocument.CreateAttribute("labelCaption");
						matchingNode.Attributes.Append(labelCaptionAttribute);
					}
					matchingNode.Attributes["labelCaption"].Value = this.Description;
					// Controls placed in a grid layout are made read-only.
					if (this.Parent.Parent is BaseGridNode)
					{
						WebLayoutHelper.SetProperty(matchingNode, "readonly", true.ToString());
					}
					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						// Inside a grid, the field specifier is rewritten with Item(0) steps for
						// collection levels; outside a grid, the stored path is used as is.
						WebLayoutHelper.SetProperty(matchingNode, "controlName", this.GetControlNameFromId("SDTControlName"));
						if (this.Parent.Parent is BaseGridNode)
						{
							WebLayoutHelper.SetProperty(matchingNode, "fieldSpecifier", this.GetFieldSpecifier());
						}
						else
						{
							WebLayoutHelper.SetProperty(matchingNode, "fieldSpecifier", this.FieldSpecifier);
						}
					}
				}
			}
		}

		/// <summary>
		/// Applies the transformation to html form, for compatibility with html layout and the base native-layout as base
		/// </summary>
		/// <param name="htmlForm">Xml.</param>
		public void ApplyTransformationToHtmlForm(System.Xml.XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Mirrors ApplyTransformation for the HTML form. It uses the HTML search expression,
			// the AttID attribute and capitalised property names, and sets no label caption.
			if (string.IsNullOrEmpty(LayoutSlotName))
			{
				return;
			}
			LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			if (varDefinition.Optional && !Include)
			{
				//Remove controls
				System.Collections.Generic.List<System.Xml.XmlNode> listCurrentNode = new System.Collections.Generic.List<System.Xml.XmlNode>();
				foreach (System.Xml.XmlNode matchingNode in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
				{
					listCurrentNode.Add(matchingNode);
				}
				foreach (System.Xml.XmlNode xmlNode in listCurrentNode)
				{
					xmlNode.ParentNode.RemoveChild(xmlNode);
				}
			}
			else
			{
				foreach (System.Xml.XmlNode matchingNode in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
				{
					// Same binding value as in the native layout.
					matchingNode.Attributes["AttID"].Value = this.GetAttributeValue();
					if (this.Parent.Parent is BaseGridNode)
					{
						WebLayoutHelper.SetProperty(matchingNode, "ReadOnly", "True");
					}
					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						WebLayoutHelper.SetProperty(matchingNode, "ControlName", this.GetControlNameFromId("SDTControlName"));
						if (this.Parent.Parent is BaseGridNode)
						{
							WebLayoutHelper.SetProperty(matchingNode, "FieldSpecifier", this.GetFieldSpecifier());
						}
						else
						{
							WebLayoutHelper.SetProperty(matchingNode, "FieldSpecifier", this.FieldSpecifier);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Gets the effective attribute/variable value to use in code and screen..
		/// </summary>
		/// <returns></returns>
		private string GetAttributeValue()
		{
			// Example: a Variable source whose generated name is Price gives "&Price"; an
			// attribute source gives the bare attribute name.
			string att = null;
			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					att = "&" + this.GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					att = this.Attribute.GetName(this.FormDesignerPart.Model);
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					// The nearest node owning the SDT supplies the variable name, whether that
					// node is a grid or a layout.
					BaseDesignerNode sdtNode = (BaseDesignerNode)CommonHelpers.GetParentSDTNode(this);
					att = "&" + GetVariableSDT(sdtNode);
					break;
				default:
					// Any other Source value throws.
					throw new NotImplementedException(Messages.LayoutVariableSourceNotSupported);
			}
			return att;
		}
		
		/// <summary>
		/// Returns variable SDTVariable used by the node layoutVariableNode.
		/// In Case of a BaseGridNode  the method executes grid GridSDTVariableName method .
		/// </summary>
		/// <param name="baseDesignerNode">BaseDesignerNode type</param>
		/// <returns>Returns SDT variable name used by node</returns>
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			// A grid provides its grid SDT variable; any other node is treated as a
			// LayoutContentNode.
			if (baseDesignerNode is BaseGridNode)
			{
				return (baseDesignerNode as BaseGridNode).GridSDTVariableName();
			}
			else
			{
				return (baseDesignerNode as LayoutContentNode).GetSDTVariableName();
			}
		}

		/// <summary>
		/// Add transformation mappings for controls
		/// </summary>
		/// <param name="controlNameMap">Map for regular controls</param>
		/// <param name="variableNameMap">Map for variable transformation in attributes</param>
		/// <param name="varAsControlNameMap">Map for variables embedded as sdt controls</param>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string,string> varAsControlNameMap)
		{
			// Maps the slot definition's own variable name to this node's effective expression.
			// Dictionary.Add throws if the same key is added twice.
			if (!string.IsNullOrEmpty(this.LayoutSlotName))
			{
				var varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				// Same inclusion rule as WillBeIncluded, but checked against the supplied layout
				// definition.
				if (varDefinition.Optional == false || this.Include == true)
				{
					switch (this.Source)
					{
						case DynamicLayoutVariableSourceEnum.Variable:
						case DynamicLayoutVariableSourceEnum.Attribute:
							variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), this.GetAttributeValue());
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							BaseDesignerNode sdtNode = (BaseDesignerNode)CommonHelpers.GetParentSDTNode(this);
							string sdtName = "&" + this.GetVariableSDT(sdtNode);
							if (this.Parent.Parent is BaseGridNode)
							{
								// Example: for the slot variable &Value, grid SDT variable &Lines
								// and FieldSpecifier Amount, the map gets "&Value" mapped to
								// "&Lines.CurrentItem.Amount"; outside a grid it gets
								// "&Lines.Amount".
								variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), sdtName + ".CurrentItem." + this.FieldSpecifier);
							}
							else
							{
								variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), sdtName + "." + this.FieldSpecifier);
							}

							// SDT slots also map the slot variable to the generated SDT control
							// name.
							varAsControlNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), this.GetControlNameFromId("SDTControlName"));
							break;
					}

				}
			}
		}

		#endregion

		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Lazy iterator that yields up to three variables, tagged with the ids used by the
		/// VariableDef templates.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			LayoutVariableNode node = this;
			if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				// Only the Variable source needs a variable of its own; attribute and SDT sources
				// bind to names that already exist.
				Jalnora.Genexus.Common.Variable var = new Jalnora.Genexus.Common.Variable(varPart);
				node.DefineVariableBasedOnBasedOnReference(var);
				yield return new FormVariable(var, "Variable");
			}

			// The row selection variable gets the same type as the source value.
			if (node.GenerateRowSelectionVariable)
			{
				Jalnora.Genexus.Common.Variable rowSelectionVariable = new Jalnora.Genexus.Common.Variable(varPart);
				if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					rowSelectionVariable.AttributeBasedOn = KBObject.Get(node.FormDesignerPart.Model, node.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					node.DefineVariableBasedOnBasedOnReference(rowSelectionVariable);
				}
				else if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					node.DefineVariableBasedOnBasedOnSDTITem(rowSelectionVariable);
				}

				yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
			}

			BaseGridNode parentGrid = node.GetParent<BaseGridNode>();
			// A summary variable is created only when the enclosing grid lists this node in its
			// selection summary.
			if (parentGrid != null && parentGrid.ContainsGridItemInSummary(node))
			{
				Jalnora.Genexus.Common.Variable sumSelectionVariable = new Jalnora.Genexus.Common.Variable(varPart);
				if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					sumSelectionVariable.AttributeBasedOn = KBObject.Get(node.FormDesignerPart.Model, node.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					node.DefineVariableBasedOnBasedOnReference(sumSelectionVariable);
				}
				else if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					node.DefineVariableBasedOnBasedOnSDTITem(sumSelectionVariable);
				}

				yield return new FormVariable(sumSelectionVariable, "SelectionSummaryVariable");
			}
		}

		/// <summary>
		/// Sets the BasedOn property depending on the BasedOn Property definition
		/// </summary>
		/// <param name="var"></param>
		public void DefineVariableBasedOnBasedOnReference(Variable var)
		{
			// Any kind other than Domain is resolved as an attribute; the as-cast leaves null when
			// the key is of another type.
			if (this.BasedOn.BasedOn != BasedOnType.Domain)
			{
				var.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}
			else
			{
				var.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
			}
		}
		public void DefineVariableBasedOnBasedOnSDTITem(Variable var)
		{
			// Resolves the item along FieldSpecifier in the referenced SDT and copies its type
			// onto the variable.
			SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);
			EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtItem);
		}

		#endregion

		#region Default definition inference
		/// <summary>
		/// Infers the properties of this layout based on a given set of candidate attributes
		/// </summary>
		/// <param name="pkAtts">Primary Key attributes for the Data Provider/Transaction</param>
		/// <param name="datt">Description attribute for buisness component</param>
		/// <param name="iatt">Image attribute for the buisness component</param>
		/// <param name="candidateAttributes"></param>
		/// <param name="varDefinition"></param>
		internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			// The slot definition chooses an attribute and tells whether it is a key; the node
			// then copies that choice into the properties of its current Source.
			AbstractAttribute selectedAtt;
			bool selectedKey;
			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out selectedAtt, out selectedKey);
			if (selectedAtt != null)
			{
				CandidateInternalName = selectedAtt.Name;
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.SDT:
						this.Field = selectedAtt.Name;
						break;
					case DynamicLayoutVariableSourceEnum.Variable:
						this.BasedOn = selectedAtt.BasedOn;
						break;
					case DynamicLayoutVariableSourceEnum.Attribute:
						this.Attribute = new KBObjectReference(selectedAtt.BasedOn.ObjKey);
						break;
				}
				// SelectedKey is only ever raised here, never cleared.
				if (selectedKey)
				{
					this.SelectedKey = true;
				}
			}
			// The grid load flags are set even when no attribute was selected.
			BaseGridNode parentGrid = GetParent<BaseGridNode>();
			if (parentGrid != null)
			{
				if (parentGrid.BaseTrn != null)
				{
					this.LoadFromAttribute = true;
				}
				if (parentGrid.DataProvider != null)
				{
					this.LoadFromDataProvider = true;
				}
			}
		}


		#endregion

		public string GetColumnFiltersSectionControlName()
		{
			// Name from the {InternalName}_ColumnsFilterSection template.
			return GetControlNameFromId("ColumnsFilterSection");
		}
		#region Helper methods
		public string GetEffectiveVariableName()
		{
			// Same as VariableName, the generated Variable name.
			return this.VariableName;
		}
		private bool WillBeIncluded()
		{
			// True when the user included the node or the slot is required.
			return this.Include || !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName)).Optional;
		}
		
		/// <summary>
		/// Returns object reference with sdt defined for node hierachy.
		/// In case of node belonging to SDT of a grid validates level of the nodes belongs to.
		/// </summary>
		/// <returns>KBObjectReference corresponding to SDT to use</returns>
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{	
			if (node.Parent != null)
			{
				LayoutContentNode layoutNode = node.Parent as LayoutContentNode;
				if (layoutNode.BasedOnSDT != null)
				{
					levelSDT = string.Empty;
					return layoutNode.BasedOnSDT;
				}
				BaseGridNode gridNode = node.Parent.Parent as BaseGridNode;
				// levelSDT becomes null, not empty, when the grandparent is not a grid.
				levelSDT = gridNode?.LevelGridSDT;
				if (gridNode != null)
				{
					return gridNode.GridSDT;
				}
				return null;
			} 	
			// A node with no parent has neither an SDT nor a level.
			levelSDT = string.Empty;
			return null;
		}


		/// <summary>
		/// Get SDT From reference of SDT reference for layoutVariableNode
		/// </summary>
		/// <param name="objref">KBObject SDT of layoutVariable</param>
		/// <returns>SDT KBObject referenced</returns>
		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			// Returns null when there is no reference or the object it points to is not an SDT.
			if (objref != null)
			{
				KBObject kbObject = objref.GetKBObject(this.FormDesignerPart.Model);
				if (kbObject != null && kbObject is SDT)
				{
					return kbObject as SDT;
				}
			}
			return null;
		}
	
		/// <summary>
		/// Walks FieldSpecifier through the SDT structure and inserts Item(0) after each collection
		/// level. With a plain root and a collection "Lines", "Lines.Amount" becomes
		/// "Lines.Item(0).Amount".
		/// </summary>
		private string GetFieldSpecifier()
		{
			SDT sdt = GetSDTFromReference(this.SDT);
			SDTStructurePart structure = sdt.Parts.Get<SDTStructurePart>();
			string[] hierarchy = this.FieldSpecifier.Split(new char[1] { '.' });
			StringBuilder specifierPath = new StringBuilder();
			int lastLevelIndex = 0;
			ISDTStructureItem item = structure.Root;

			// The loop stops early once it reaches a leaf item.
			for (int i = 0; i < hierarchy.Length && item is SDTLevel; i++)
			{
				SDTLevel level = item as SDTLevel;
				string itemToSearch = hierarchy[i];
				if (i > 0)
				{
					specifierPath.Append(".");
				}
				if (level.IsCollection)
				{
					specifierPath.Append("Item(0)." + itemToSearch);
				}
				else
				{
					specifierPath.Append(itemToSearch);
				}
				// Item names match without regard to case, and the first match wins.
				IEnumerable<IStructureItem> itemCandidates = ((StructureItem<SDTLevelEntity>)level).Items.Where(it => it.Name.ToLowerInvariant() == itemToSearch.ToLowerInvariant());
				if (itemCandidates.Count() > 0)
				{
					item = (ISDTStructureItem)itemCandidates.ElementAt(0);
				}
				else
				{
					// A missing step throws, naming the item and the SDT.
					throw new WebPanelDesignerException(string.Format(Messages.SDTItemIsNotDefined, itemToSearch, sdt.Name));
				}
				lastLevelIndex = i;
			}
			// A path that ends on a level, not a field, gives null.
			if (item is SDTLevel)
			{
				return null;
			}
			// A path that reaches a leaf too soon, such as "Amount.Extra", also gives null.
			return lastLevelIndex == hierarchy.Length - 1 ? specifierPath.ToString() : null;
		}

		#endregion

		#region IGridItem Members

		/// <summary>
		/// Indicates if the node is included in the selection key.
		/// </summary>
		public bool IsSelectedKey()
		{
			return SelectedKey;
		}


		#endregion

		#region IGridAttributeNode Members

		/// <summary>
		/// Grid cells of this node always use the Attribute_Grid class.
		/// </summary>
		public ClassType Theme => new ClassType(FormDesignerPart.Model, "Attribute_Grid");

		/// <summary>
		/// Visible for all screen sizes.
		/// </summary>
		public bool Visible => true;

		public bool ShowInExtraSmall => true;

		public bool ShowInSmall => true;

		public bool ShowInMedium => true;

		public bool ShowInLarge => true;

		#endregion

		public bool ShouldShowInSelectedGrid()
		{
			// This node never appears in the selected grid.
			return false;
		}

		public string SelectedVariableName => null;

        public string GridKeyVariableName => null;

		public bool ShouldLoadFromAttribute()
		{
			// Loading from an attribute requires an attribute-based BasedOn and the
			// LoadFromAttribute flag.
			return this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute;
		}
		public string VariableName => GetVariableNameFromId("Variable");

		/// <summary>
		/// Appends at most one assignment line for the grid's load event.
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb) {
	        if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && this.LoadFromDataProvider)
	        {
	            // Example: a variable Price in a data provider grid whose item variable is Item
	            // gives "&Price = &Item.Price".
	            sb.AppendLine("&" + GetVariableNameFromId("Variable") + " = &" + gridNode.GetVariableNameFromId("DataProviderSdtItem") + "." + GetVariableNameFromId("Variable"));
            }
            else if (this.Source != DynamicLayoutVariableSourceEnum.SDT && this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute)
            {
				//Variables used to map SDTs not handled here
				if (grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
				{
					// In other grid types, the attribute named by BasedOn is read directly, as in
					// "&Price = ProductPrice".
					var att = new KBObjectReference(this.BasedOn.ObjKey);
					sb.AppendLine("&" + GetVariableNameFromId("Variable") + " = " + att.GetName(this.FormDesignerPart.Model));
				}
            }
		}

		#region Grid item methods

		/// <summary>
		/// Derived from TypeInfo, so it depends on Source.
		/// </summary>
		public Jalnora.Genexus.Common.eDBType DataType  =>  this.TypeInfo.Type;

		public ITypedObject TypeInfo
		{ 
			get
			{
				// Attribute, BasedOn type, or the SDT item found along FieldSpecifier, in that
				// order by Source.
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						return Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					case DynamicLayoutVariableSourceEnum.Variable:
						return this.BasedOn.GetTypedObject(this.FormDesignerPart.Model);
					default:
						return (ITypedObject)CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);
				}
			}
		}

		public string ValueExpression
		{
			get
			{
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
					case DynamicLayoutVariableSourceEnum.Variable:
						return "&" + this.VariableName;
					default:
						// Only the item's own name is used after CurrentItem, not its full path;
						// outside a grid the expression is empty.
						SDTItem it = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);
						BaseGridNode parentGrid = GetParent<BaseGridNode>();
						if (parentGrid != null)
						{
							return "&" + parentGrid.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + it.Name;
						}
						return string.Empty;
				}
			}
		}

		public string EffectiveVarAttName
		{
			get
			{
				// The SDT source has no variable or attribute name of its own and gives an empty
				// string.
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						return (Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
					case DynamicLayoutVariableSourceEnum.Variable:
						return this.VariableName;
					default:
						return string.Empty;
				}
			}
		}

		/// <summary>
		/// Grid cells of this node are always read-only.
		/// </summary>
		public bool Readonly => true;
		#endregion

		#region IGridVariableNode members

		public string AggregationVariableName
		{
            // No aggregation variable is produced for this node.
            get { return null; }
		}

		public Jalnora.SELDAZO.Common.IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			// Always grouped.
			return IncludeAggregation_Enum.Group;
		}

		#endregion
		#region IGenerateNode Members
		public override int GetHelpPageId()
		{
			// Fixed help page id for this node type.
			return 20899;
		}
		#endregion

		#region IGridItem Members

		/// <summary>
		/// Explicit implementation that returns the node's InternalName to grid code.
		/// </summary>
		string IGridItem.InternalName
		{
			get
			{
				return this.InternalName;
			}
		}

		#endregion

		#region IValidateNode Members

		/// <summary>
		/// Forwards to the node's own IsValid.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return this.IsValid();
		}

		#endregion
	}
}
