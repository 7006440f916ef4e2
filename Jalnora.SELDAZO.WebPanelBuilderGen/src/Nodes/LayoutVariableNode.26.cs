/*
 * Represents one variable slot of a dynamic layout in the designer tree and turns it into
 * generated form content, backed by a variable typed through BasedOn, an attribute, or a field of
 * an SDT, as chosen by Source. Property defaults and visibility are resolved on demand by
 * GetDefaultValue and IsVisibleProperty, which read the parent LayoutContentNode and, when
 * present, the enclosing BaseGridNode. During generation, ApplyTransformation and
 * ApplyTransformationToHtmlForm either delete the slot's nodes from the layout XML (optional slot
 * not included) or rewrite their attribute, caption and SDT properties, while
 * AddControlsToTransformationMap records the same substitutions as name maps. GetVariables yields
 * up to three form variables whose ids match the VariableDefAttribute declarations on the class.
 * Each lookup of the slot definition matches LayoutSlotName against the InternalName of the layout
 * definition's children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Helpers;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.ComponentModel.Design;
using LanviRa.Resources;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controls;
using Artech.Architecture.Common.Collections;
using LanviRa.Utils;
using Artech.Common.Helpers.Language;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{	
   /// <summary>
   /// The Variable, RowSelectionVariable and SelectionSummaryVariable ids declared here are the
   /// keys later passed to GetVariableNameFromId and FormVariable, and their name patterns are
   /// built from {InternalName}, so the three variables of one node differ only by the S_ and
   /// SelectionSummary_ prefixes.
   /// </summary>
   [NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), 
	InternalNameVisible = true,
	CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include")
	]

    [VariableDefAttribute("SelectionSummaryVariable", VariableVisibilityType_Enum.Internal, "SelectionSummary_{InternalName}", true)]
    [VariableDefAttribute("Variable", VariableVisibilityType_Enum.Internal, "{InternalName}", true)]
    [VariableDefAttribute("RowSelectionVariable", VariableVisibilityType_Enum.Internal, "S_{InternalName}", true)]
	[ControlDefAttribute("SDTControlName", ControlType_Enum.DataItem, ControlVisibilityType_Enum.Internal, "SDTLayoutVariable_{InternalName}",true)]																					
	[IconDefAttribute("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDefAttribute("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDefAttribute("ColumnsFilterSection", ControlType_Enum.DiscardableContainer, ControlVisibilityType_Enum.Internal, "{InternalName}_ColumnsFilterSection", true)]
	
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
    {
		/// <summary>
		/// Builds the tree caption from two parts: a source-dependent name when Include is set, or
		/// 'Not Included', followed by the slot name in parentheses, or '(Invisible)' when the node
		/// fills no slot. For example, an included Attribute source bound to CustomerName in slot
		/// Name reads 'CustomerName (Name)'.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string ret;
				if (this.Include)
				{
					switch (this.Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							if (this.Attribute != null)
							{
								ret = this.Attribute.GetName((this.FormDesignerPart).Model);
							}
							else
							{
								ret = "Attribute";
							}
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							// Both the SDT name and FieldSpecifier must be non-empty; otherwise
							// the base caption is used. SDT Customer with FieldSpecifier
							// Address.City gives 'Customer.Address.City'.
							if (this.SDT != null && !string.IsNullOrEmpty(this.SDT.GetName((this.FormDesignerPart).Model)) && !string.IsNullOrEmpty(this.FieldSpecifier))
							{
								ret = string.Format("{0}.{1}", this.SDT.GetName(this.FormDesignerPart.Model), this.FieldSpecifier);
							}
							else
							{
								ret = base.InternalCaption;
							}
							break;
						default:
							ret = this.InternalName;
							break;
					}
				}
				else
				{
					ret = "Not Included";
				}

				if (!string.IsNullOrEmpty(this.LayoutSlotName))
				{
					return ret + " (" + this.LayoutSlotName + ")";
				}

				return ret + " (Invisible)";
			}

		}

		
		/// <summary>
		/// Chooses one of the icon keys declared on the class. Attribute and Variable sources get
		/// their 'not included' icon both when the node will be left out and when it has no slot
		/// name, while SDT sources always show 'SDTVariable' regardless of inclusion.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch(this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (WillBeIncluded())
						{
							if (string.IsNullOrEmpty(this.LayoutSlotName))
								return "NOT_INCLUDED_ATT";
							return "Attribute";							
						}
						return "NOT_INCLUDED_ATT";
					case DynamicLayoutVariableSourceEnum.Variable:
					// Variable and any unlisted source share this branch; its break falls through
					// to the final return of the variable's 'not included' icon.
					default:
						if (WillBeIncluded())
						{
							if (string.IsNullOrEmpty(this.LayoutSlotName))
								return "NOT_INCLUDED_VAR";
							return "Variable";						
						}
						break;
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
				}
				return "NOT_INCLUDED_VAR";
			}
		}
		

		/// <summary>
		/// Name of the layout definition slot this node fills; every lookup into the layout
		/// definition compares it with the children's InternalName, and an empty value makes the
		/// transformation and map methods skip the node entirely.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string LayoutSlotName
		{
			get { return this.GetPropertyValue<string>("LayoutSlotName"); }
			set { this.SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Only optional slots honour false here: WillBeIncluded and both transformations treat a
		/// mandatory slot as present whatever this flag holds, and IsVisibleProperty hides the flag
		/// for such slots.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolverAttribute("LayoutSlotName")]
		public bool Include
		{
			get { return this.GetPropertyValue<bool>("Include"); }
			set { this.SetPropertyValue("Include", value); }
		}
		
		/// <summary>
		/// Written to the labelCaption of the layout XML; when unset, GetDefaultValue derives it
		/// from the variable or attribute, while SDT sources get no default.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get { return this.GetPropertyValue<string>("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Selects the active definition group (SDT, Variable or Attribute); IsVisibleProperty
		/// shows only the matching group and most members below switch on it. Its default comes
		/// from the parent LayoutContentNode's DefaultSource.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return this.GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { this.SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// Defaults to true only when the related attribute belongs to the related transaction's
		/// primary key; shown only when the node sits under a grid.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Include In Selection Key")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool SelectedKey
		{
			get { return this.GetPropertyValue<bool>("SelectedKey"); }
			set { this.SetPropertyValue("SelectedKey", value); }
		}


		/// <summary>
		/// Read-only; its default is the SDT found by GetParentSDTAndLevel, either the parent
		/// layout's BasedOnSDT or the enclosing grid's GridSDT.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[Category("SDT Definition")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[ReadOnly(true)]
		public KBObjectReference SDT
		{
			get { return this.GetPropertyValue<KBObjectReference>("SDT"); }
			set { this.SetPropertyValue("SDT", value); }
		}


		/// <summary>
		/// Name of the SDT item at the grid's level; FieldSpecifier's default is derived from it.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[Category("SDT Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public string Field
		{
			get { return this.GetPropertyValue<string>("Field"); }
			set { this.SetPropertyValue("Field", value); }
		}


		/// <summary>
		/// Dotted path to the SDT item, defaulting to the grid's level prefix plus Field: level
		/// 'Orders' and Field 'Total' give 'Orders.Total', and without a level it equals Field.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[Category("SDT Definition")]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[ReadOnly(true)]
		public string FieldSpecifier
		{
			get { return this.GetPropertyValue<string>("FieldSpecifier"); }
			set { this.SetPropertyValue("FieldSpecifier", value); }
		}


		/// <summary>
		/// Type source of the generated variable when Source is Variable;
		/// DefineVariableBasedOnBasedOnReference reads it as either a domain or an attribute.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Variable Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public BasedOnReference BasedOn
		{
			get { return this.GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { this.SetPropertyValue("BasedOn", value); }
		}


		/// <summary>
		/// Defaults to true only under a grid that has a data provider, the same rule as
		/// LoadFromDataProvider; together with an attribute-based BasedOn it makes the load event
		/// assign the attribute to the variable.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Variable Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool LoadFromAttribute
		{
			get { return this.GetPropertyValue<bool>("LoadFromAttribute"); }
			set { this.SetPropertyValue("LoadFromAttribute", value); }
		}

		/// <summary>
		/// In a data-provider grid this makes AppendLoadEventInitializationCode copy the value from
		/// the provider's current SDT item.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Variable Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool LoadFromDataProvider
		{
			get { return this.GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { this.SetPropertyValue("LoadFromDataProvider", value); }
		}

		/// <summary>
		/// Bound directly when Source is Attribute; ValidateDataSource requires it for a node that
		/// will be included.
		/// </summary>
		[NodePropertyDefinition()]		
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[Category("Attribute Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public KBObjectReference Attribute
		{
			get { return this.GetPropertyValue<KBObjectReference>("Attribute"); }
			set { this.SetPropertyValue("Attribute", value); }
		}

		
		/// <summary>
		/// Contributes no extra grid control properties; the returned dictionary is always empty.
		/// </summary>
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			Dictionary<string, object> ret = new Dictionary<string, object>();
			return ret;
		}

		/// <summary>
		/// True only under a grid whose ShouldGenerateNewRowSelection holds and whose column data
		/// type supports selection; GetVariables then yields the RowSelectionVariable.
		/// </summary>
		public bool GenerateRowSelectionVariable
        {
            get
            {
				BaseGridNode gridNode = this.GetParent<BaseGridNode>();

				if (gridNode != null)
				{
					if (gridNode.ShouldGenerateNewRowSelection())
					{
						return !EDBTypeHelper.IsSelectionUnsupportedDataType(this.DataType);
					}
				}

				return false;                
            }
        }

		/// <summary>
		/// Name produced from the RowSelectionVariable id declared on the class.
		/// </summary>
		public string GridRowSelectionVariableName
        {
            get
            {
				return this.GetVariableNameFromId("RowSelectionVariable");
            }
        }

		/// <summary>
		/// Name produced from the SelectionSummaryVariable id declared on the class.
		/// </summary>
		public string SelectionSummaryVariableName
        {
            get
            {
				return this.GetVariableNameFromId("SelectionSummaryVariable");
            }
        }

		/// <summary>
		/// Decides per property name whether the property grid shows it: the three definition
		/// groups follow Source, Include follows the slot's Optional flag, SelectedKey needs a grid
		/// ancestor, and every other name is visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            if (propertyName == "Field" || propertyName == "SDT" || propertyName == "FieldSpecifier")
            {
				bool ret = false;
				if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					ret = true;
				}
				return ret;
			}
			else if (propertyName == "BasedOn" || propertyName == "VariableName")
			{
				bool ret = false;
				if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					ret = true;
				}
				return ret;
			}
			else if (propertyName == "Attribute")
            {
				bool ret = false;
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					ret = true;
				}
				return ret;
			}
			else if (propertyName == "Include")
			{
				// Expects the parent to be a LayoutContentNode. When no definition matches the
				// slot name, Include stays visible; otherwise it is shown only for optional slots.
				LayoutDefinitionVariableNode varNode = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
				if (varNode == null)
				{
					return true;
				}
				else
				{
					return varNode.Optional;
				}
			}
			else if (propertyName == "LoadFromAttribute" || propertyName == "LoadFromDataProvider")
			{
				return this.Source == DynamicLayoutVariableSourceEnum.Variable;
			}
			else if (propertyName == "SelectedKey")
			{
				BaseGridNode grid = this.GetParent<BaseGridNode>();
				return grid != null;
			}
			return true;
        }

		/// <summary>
		/// Supplies defaults for the properties whose resolver attributes point here; the return
		/// value reports whether a default exists, which is exactly when value is non-null.
		/// SelectedKey therefore has no default at all, rather than false, when its attribute is
		/// not a key member.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "FieldSpecifier")
            {
				string levelSDT;
				// Only the level prefix matters here; the returned SDT reference is discarded.
				GetParentSDTAndLevel(this, out levelSDT);
				if (string.IsNullOrEmpty(levelSDT))
				{
					value = this.Field;
				}
				else
				{
					value = levelSDT + "." + this.Field;
				}
			}
			else if (propertyName == "LoadFromAttribute" || propertyName == "LoadFromDataProvider")
			{
				BaseGridNode gridNode = this.GetParent<BaseGridNode>();
				// A boxed false is still non-null, so outside a data-provider grid both flags get
				// a real default of false.
				value = gridNode != null && gridNode.DataProvider != null;
			}			
			else if (propertyName == "SDT")
			{
				string levelSDT;
				value = this.GetParentSDTAndLevel(this, out levelSDT);
			}
			else if (propertyName == "Source")
			{
				// Expects the parent to be a LayoutContentNode.
				value = (this.Parent as LayoutContentNode).DefaultSource;
			}
			else if (propertyName == "Description")
			{
				// SDT sources fall to the default case, leaving value null and so reporting no
				// default.
				switch(this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Variable:
						value = this.GetDefaultDescriptionForVariable(properties);
						break;
					case DynamicLayoutVariableSourceEnum.Attribute:
						value = this.GetDefaultDescriptionForAttribute(properties);
						break;
					default:
						value = null;
						break;
				}				
			}
			else if (propertyName == "SelectedKey")
			{
				Jalnora.Genexus.Common.Objects.Attribute relatedAtt = this.GetRelatedAttribute();
				Transaction trnRelated = this.GetRelatedTransaction();
				value = null;
				if (relatedAtt != null && trnRelated != null)
				{
					// Key members are matched by name; a variable based on a key attribute
					// qualifies too, because GetRelatedAttribute resolves its BasedOn.
					if (trnRelated.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
					{
						value = true;
					}
				}
			}
			else
			{
				value = null;
			}		

			return value != null;
		}

		/// <summary>
		/// Resolves the BaseTrn of the nearest LayoutGridNode ancestor; null when there is no such
		/// grid, no BaseTrn, or the object is not a Transaction.
		/// </summary>
		public Transaction GetRelatedTransaction()
		{
			LayoutGridNode parent = this.GetParent<LayoutGridNode>();
			if (parent != null)
			{
				if (parent.BaseTrn != null)
				{
					return parent.BaseTrn.GetKBObject((this.FormDesignerPart).Model) as Transaction;
				}
			}

			return null;
		}

		/// <summary>
		/// Attribute that the node displays: the bound attribute for Attribute sources, the BasedOn
		/// attribute for variables based on one, and null for domains, SDT sources or a missing
		/// BasedOn.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
		{
			if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
			{
				return this.Attribute.GetKBObject((this.FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.Attribute;
			}
			else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				if (this.BasedOn != null)
				{
					if (this.BasedOn.BasedOn == BasedOnType.Attribute)
					{
						return KBObject.Get((this.FormDesignerPart).Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Reads the attribute from the property bag being resolved rather than from this node's
		/// stored properties; with no attribute it falls back to InternalName passed through
		/// ToSingular.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference attRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
			Jalnora.Genexus.Common.Objects.Attribute gxAtt = null;
			if (attRef != null)
			{
				gxAtt = attRef.GetKBObject((this.FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.Attribute;
				// The related transaction passed here is null outside a LayoutGridNode.
				return LanviRa.Utils.DynamicDescriptionResolver.GetAttributeDescription(this.GetRelatedTransaction(), gxAtt, true);
			}

			return properties.GetPropertyValue<string>("InternalName").ToSingular();
		}

		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object ret;
			// if 'BasedOn' was set, then get default description based on attribute that references Attribute from BasedOn
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				// The BasedOn type was checked to be Attribute just above, so the key is expected
				// to resolve to an attribute for this cast.
				Jalnora.Genexus.Common.Objects.Attribute gxAtt = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get((this.FormDesignerPart).Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey);
				ret = LanviRa.Utils.DynamicDescriptionResolver.GetAttributeDescription(this.GetRelatedTransaction(), gxAtt, true);
			}
			else if(!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				// Inserts a space at each lowercase-to-uppercase boundary, so 'OrderDate' becomes
				// 'Order Date' when ToSingular leaves it unchanged; runs of capitals such as
				// 'ABCDef' are not split.
				ret = Regex.Replace(properties.GetPropertyValue<string>("InternalName").ToSingular(), "([a-z])([A-Z])", "$1 $2");
			}
			else
			{
				ret = string.Empty;
			}
			return ret;
		}

		#region Validations

		/// <summary>
		/// Validation of this node consists solely of the data source checks below.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			return this.ValidateDataSource(output);
		}

		/// <summary>
		/// Nodes that will not be included pass without checks. Otherwise each source requires its
		/// own definition: BasedOn and a name of letters, digits and underscores for variables, an
		/// Attribute for attributes, and a non-empty FieldSpecifier for SDT items. The first
		/// failure adds one error positioned at this node and returns false, so a node reports at
		/// most one message.
		/// </summary>
		private bool ValidateDataSource(OutputMessages output)
		{
			if (!WillBeIncluded())
			{
				return true;
			}

			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					
					if(this.BasedOn == null)
					{			
						output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error,									
							new FormDesignerPosition(this)
						));
						return false;
					}

					// The pattern is anchored at both ends, so a single space or punctuation mark
					// anywhere fails: 'Unit_Price' passes, 'Unit Price' does not.
					if (!Regex.IsMatch(this.VariableName, "^[A-Za-z0-9_]+$"))
					{
						output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error,									
							new FormDesignerPosition(this)
						));
						return false;
					}

					break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					
					if(this.Attribute == null)
					{						
						output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error,									
							new FormDesignerPosition(this)
						));
						return false;
					}

					break;
				
				case DynamicLayoutVariableSourceEnum.SDT:
					if(string.IsNullOrEmpty(this.FieldSpecifier))
					{
						output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error,									
							new FormDesignerPosition(this)
						));
						return false;
					}
					break;
			}

			return true;
		}

		#endregion

		/// <summary>
		/// Edits the layout XML for this slot, selecting nodes with the definition's
		/// VariableXpathSearchExpression. An optional slot the user excluded loses all its nodes;
		/// otherwise each node gets its attribute reference, label caption, a read-only flag inside
		/// grids and, for SDT sources, control name and field specifier. A definition named after
		/// the slot is expected to exist once LayoutSlotName is set.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

				if (varDefinition.Optional && !this.Include)
				{
					// when the optional dynamic layout variable wasn't added to the form layout
					// the xsl map transformations have to be removed from the form
					XmlNodeList xmlNodeList = xml.SelectNodes(varDefinition.VariableXpathSearchExpression);
					// nodes are copied to a list because elements are removed from the collection
					System.Collections.Generic.List<XmlNode> toremoveList = new System.Collections.Generic.List<XmlNode>();
					foreach (XmlNode node in xmlNodeList)
					{
						toremoveList.Add(node);
					}
					foreach (XmlNode node in toremoveList)
						node.ParentNode.RemoveChild(node);
				}
				else
				{
					//Attribute
					foreach (XmlNode n in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
					{
						// Each matched node must already carry an 'attribute' attribute; it
						// receives the text built by GetAttributeValue, such as '&OrderDate' or a
						// plain attribute name.
						n.Attributes["attribute"].Value = this.GetAttributeValue();
						// labelCaption is created when absent so that Description can always be
						// assigned.
						if (n.Attributes["labelCaption"] == null)
						{
							XmlAttribute att = xml.OwnerDocument.CreateAttribute("labelCaption");
							n.Attributes.Append(att);
						}
						n.Attributes["labelCaption"].Value = this.Description;

						// A grandparent grid means the slot is a grid column, which is always
						// rendered read-only.
						if (this.Parent.Parent as BaseGridNode != null)
						{
							WebLayoutHelper.SetProperty(n, "readonly", true.ToString());
						}

						if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							WebLayoutHelper.SetProperty(n, "controlName", this.GetControlNameFromId("SDTControlName"));

							// In grid columns the path comes from GetFieldSpecifier, which steps
							// into collection levels through Item(0); outside grids the raw
							// FieldSpecifier is written.
							if (this.Parent.Parent as BaseGridNode != null)
							{
								WebLayoutHelper.SetProperty(n, "fieldSpecifier", this.GetFieldSpecifier());
							}
							else
							{
								WebLayoutHelper.SetProperty(n, "fieldSpecifier", this.FieldSpecifier);
							}
						}
					}
				}
			}
        }

		/// <summary>
		/// Same steps as ApplyTransformation, applied to the HTML form through
		/// VariableHTMLXpathSearchExpression, the AttID attribute and capitalised property names;
		/// no label caption is written here.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

				if (varDefinition.Optional && !this.Include)
				{
					XmlNodeList xmlNodeList = htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression);
					List<XmlNode> toremoveList = new List<XmlNode>();
					foreach (XmlNode node in xmlNodeList)
					{
						toremoveList.Add(node);
					}

					foreach (XmlNode node in toremoveList)
						node.ParentNode.RemoveChild(node);
				}
				else
				{
					//Attribute
					foreach (XmlNode n in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
					{
						n.Attributes["AttID"].Value = this.GetAttributeValue();

						if (this.Parent.Parent as BaseGridNode != null)
						{
							WebLayoutHelper.SetProperty(n, "ReadOnly", "True");
						}

						if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							WebLayoutHelper.SetProperty(n, "ControlName", this.GetControlNameFromId("SDTControlName"));

							if (this.Parent.Parent as BaseGridNode != null)
								WebLayoutHelper.SetProperty(n, "FieldSpecifier", this.GetFieldSpecifier());
							else
								WebLayoutHelper.SetProperty(n, "FieldSpecifier", this.FieldSpecifier);
						}
					}
				}
			}
		}

		/// <summary>
		/// Text written wherever the slot's value is referenced: the attribute name for Attribute
		/// sources, '&amp;' plus the parent SDT variable for SDT sources, and '&amp;' plus this
		/// node's variable name for Variable sources, so a variable named OrderDate yields
		/// '&amp;OrderDate'. Any other source throws NotImplementedException.
		/// </summary>
		private string GetAttributeValue()
		{
			string attValue;
			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					attValue = this.Attribute.GetName((this.FormDesignerPart).Model);
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					BaseDesignerNode node = CommonHelpers.GetParentSDTNode(this);
					// Only the SDT variable itself is returned; the field path is written
					// separately as the field specifier.
					attValue = '&' + GetVariableSDT(node);
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					attValue = '&' + GetVariableNameFromId("Variable");
					break;
				default:
					throw new NotImplementedException(Messages.LayoutVariableSourceNotSupported);
			}

			return attValue;
		}

        /// <summary>
        /// Grid parents supply their grid SDT variable name; any other node is cast to
        /// LayoutContentNode and asked for its SDT variable.
        /// </summary>
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            if (baseDesignerNode is BaseGridNode)
                return (baseDesignerNode as BaseGridNode).GridSDTVariableName();
            return (baseDesignerNode as LayoutContentNode).GetSDTVariableName();
        }

		/// <summary>
		/// Maps the layout definition's placeholder variable, '&amp;' plus the definition's own
		/// Variable name, to this node's value expression; excluded optional slots add nothing.
		/// Dictionary.Add throws ArgumentException on a repeated key, so each placeholder can be
		/// entered only once per map.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if(!string.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
				// Equivalent to 'not optional, or included'.
				if 
				(
					(!varDefinition.Optional ||
					(varDefinition.Optional && this.Include))
				)
				{
					switch(this.Source)
					{
						case DynamicLayoutVariableSourceEnum.Variable:
						case DynamicLayoutVariableSourceEnum.Attribute:
							variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), this.GetAttributeValue());
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode sdtNode = CommonHelpers.GetParentSDTNode(this);
							string sdtVariable = "&" + this.GetVariableSDT(sdtNode);
							if (this.Parent.Parent as BaseGridNode != null)
							{
								// Inside a grid the SDT variable is read through CurrentItem:
								// '&Orders' with FieldSpecifier 'Total' maps to
								// '&Orders.CurrentItem.Total', while outside a grid it maps to
								// '&Orders.Total'.
								variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), sdtVariable + ".CurrentItem." + this.FieldSpecifier);
							}
                            else
                            {
								variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), sdtVariable + "." + this.FieldSpecifier);
							}
							// SDT slots additionally map the placeholder variable to the control
							// name declared by SDTControlName.
							varAsControlNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), GetControlNameFromId("SDTControlName"));
							break;
					}
				}
			}
		}

		/// <summary>
		/// Lazily yields the variables this node needs: the value variable only for Variable
		/// sources, the row selection variable when GenerateRowSelectionVariable holds, and the
		/// selection summary variable when the grid lists this item in its summary. Each typed
		/// variable copies its type from the attribute, BasedOn reference or SDT item behind the
		/// node, and each FormVariable carries an id declared on the class. Nothing runs until the
		/// caller enumerates the result.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			LayoutVariableNode node = this;

			if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Jalnora.Genexus.Common.Variable variableNode = new Jalnora.Genexus.Common.Variable(varPart);
				node.DefineVariableBasedOnBasedOnReference(variableNode);
				yield return new FormVariable(variableNode, "Variable");
			}

			if (node.GenerateRowSelectionVariable)
			{
				Jalnora.Genexus.Common.Variable variableRowSelection = new Jalnora.Genexus.Common.Variable(varPart);

				if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					// Attribute sources type the selection variable on the bound attribute, looked
					// up through its EntityKey.
					variableRowSelection.AttributeBasedOn = KBObject.Get(node.FormDesignerPart.Model, node.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					node.DefineVariableBasedOnBasedOnReference(variableRowSelection);
				}
				else if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					node.DefineVariableBasedOnBasedOnSDTITem(variableRowSelection);
				}

				yield return new FormVariable(variableRowSelection, "RowSelectionVariable");
			}

			BaseGridNode gridNode = node.GetParent<BaseGridNode>();
			if (gridNode != null && gridNode.ContainsGridItemInSummary(node))
			{
				Jalnora.Genexus.Common.Variable variableSelectionSummary = new Jalnora.Genexus.Common.Variable(varPart);

				if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					variableSelectionSummary.AttributeBasedOn = KBObject.Get(node.FormDesignerPart.Model, node.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					node.DefineVariableBasedOnBasedOnReference(variableSelectionSummary);
				}
				else if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					node.DefineVariableBasedOnBasedOnSDTITem(variableSelectionSummary);
				}

				yield return new FormVariable(variableSelectionSummary, "SelectionSummaryVariable");
			}
		}

		/// <summary>
		/// Types a variable from BasedOn, which must be set: a domain when BasedOn is a domain,
		/// otherwise the key is read as an attribute. The 'as' casts leave the property null when
		/// the key resolves to another kind of object.
		/// </summary>
		public void DefineVariableBasedOnBasedOnReference(Jalnora.Genexus.Common.Variable var)
		{
			if (this.BasedOn.BasedOn == BasedOnType.Domain)
			{
				var.DomainBasedOn = KBObject.Get((this.FormDesignerPart).Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
			}
			else
			{
				var.AttributeBasedOn = KBObject.Get((this.FormDesignerPart).Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}
		}

		/// <summary>
		/// Uses the SDT item that FieldSpecifier names within this node's SDT; the typing itself is
		/// delegated to EDBTypeHelper.
		/// </summary>
		public void DefineVariableBasedOnBasedOnSDTITem(Jalnora.Genexus.Common.Variable var)
		{			
			Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
			EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtItem);
		}


		#region IGridVariableNode Implementation

		/// <summary>
		/// Fills a node from its data source: the slot definition picks the best match from pkAtts,
		/// datt, iatt and the candidates, and that match supplies CandidateInternalName plus,
		/// depending on Source, the SDT Field, the BasedOn reference or the bound Attribute. A key
		/// match also sets SelectedKey. Flags are only ever switched on here, never cleared.
		/// </summary>
		internal void InferPropertiesFromDatasource(List<AbstractAttribute>pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
        {
			AbstractAttribute bestMatch = null;
			bool isKey;

			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out bestMatch, out isKey);

			if (bestMatch != null)
			{
				this.CandidateInternalName = bestMatch.Name;
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.SDT:
						this.Field = bestMatch.Name;
						break;
					case DynamicLayoutVariableSourceEnum.Variable:
						this.BasedOn = bestMatch.BasedOn;
						break;
					case DynamicLayoutVariableSourceEnum.Attribute:
						this.Attribute = new KBObjectReference(bestMatch.BasedOn.ObjKey);
						break;
				}

				if (isKey)
				{
					this.SelectedKey = true;
				}
			}

			// Grid-based flags are applied even when no attribute matched.
			BaseGridNode gridNode = this.GetParent<BaseGridNode>();
			if (gridNode != null)
			{
				if (gridNode.BaseTrn != null)
				{
					this.LoadFromAttribute = true;
				}

				if (gridNode.DataProvider != null)
				{
					this.LoadFromDataProvider = true;
				}
			}
		}
		#endregion

		public string GetColumnFiltersSectionControlName()
        {
			return this.GetControlNameFromId("ColumnsFilterSection");
        }


        #region IGridItem implementation

        public string GetEffectiveVariableName()
        {
            return this.VariableName;
        }

		string IGridItem.InternalName
        {
			get
            {
				return this.InternalName;
            }
        }

		/// <summary>
		/// A node is left out only when Include is false and its slot definition exists and is
		/// optional; a slot name that matches no definition counts as included.
		/// </summary>
		private bool WillBeIncluded()
        {
			if (this.Include)
			{
				return true;
			}

			// Expects the parent to be a LayoutContentNode.
			LayoutDefinitionVariableNode varNode = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

			return !(varNode != null && varNode.Optional);
		}
        #endregion


        #region Layout SDT

        /// <summary>
        /// Gets parent's SDT as reference in order to be able to access it when current node is not part of the
        /// unified model yet
        /// </summary>
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            // Looks at most two levels up: a parent layout based on an SDT wins with an empty
            // level; otherwise the grandparent grid's GridSDT and LevelGridSDT are returned, and
            // with no grid both results are null.
            if (node.Parent == null)
            {
                levelSDT = string.Empty;
                return null;
            }

            LayoutContentNode parent = node.Parent as LayoutContentNode;

            if (parent.BasedOnSDT != null)
            {
                levelSDT = string.Empty;
                return (KBObjectReference)parent.BasedOnSDT;
            }

            var parentNode = node.Parent.Parent as BaseGridNode;

            // levelSDT is null rather than empty when no grid encloses the parent; callers test it
            // with IsNullOrEmpty.
            levelSDT = parentNode?.LevelGridSDT;
            if (parentNode != null)
            {
                return parentNode.GridSDT;
            }

            return null;
        }


        /// <summary>
        /// Resolves the reference in the current model and returns it only when it is an SDT; a
        /// null reference or another kind of object gives null.
        /// </summary>
        public SDT GetSDTFromReference(KBObjectReference objref)
        {
            if (objref != null)
            {
                KBObject kbObject = objref.GetKBObject((this.FormDesignerPart).Model);

                if (kbObject is Jalnora.Genexus.Common.Objects.SDT)
                {
                    return (Jalnora.Genexus.Common.Objects.SDT)kbObject;
                }
            }

            return null;
        }

        #endregion

        #region HelpPage
        /// <summary>
        /// Rewrites FieldSpecifier as an access path that steps into collection levels through
        /// their first element. Walking the SDT structure from its root, each segment is matched
        /// against the current level's items, and 'Item(0).' is prefixed when that level is a
        /// collection. With a collection root and a collection level Lines, 'Lines.Amount' becomes
        /// 'Item(0).Lines.Item(0).Amount'. Returns null when the path passes a non-level item
        /// before its end or ends on a level, and throws WebPanelDesignerException when a segment
        /// is not found.
        /// </summary>
        private string GetFieldSpecifier()
        {
            SDT sdt;
            SDTStructurePart structurePart;
            string[] fields = this.FieldSpecifier.Split('.');
            int start = 0;
            System.Text.StringBuilder builder = new System.Text.StringBuilder();

            sdt = this.GetSDTFromReference(this.SDT);
            structurePart = sdt.Parts.Get<SDTStructurePart>();

            ISDTStructureItem node = (ISDTStructureItem)structurePart.Root;
            for (int i = 0; i < fields.Length; i++)
            {
                if (node is SDTLevel)
                {
                    SDTLevel level = node as SDTLevel;
                    string field = fields[i];

                    if (i > 0)
                        builder.Append(".");
                    if (level.IsCollection)
                    {
                        builder.Append("Item(0)." + field);
                    }
                    else
                    {
                        builder.Append(field);
                    }
                    // Matching ignores case, but the builder keeps the casing typed in
                    // FieldSpecifier.
                    var entities = level.Items.Where(it => it.Name.ToLowerInvariant() == field.ToLowerInvariant());
                    if (entities.Count() <= 0)
                        throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(String.Format(Messages.SDTItemIsNotDefined, field, sdt.Name));

                    node = (ISDTStructureItem)entities.ElementAt(0);
                    start = i;
                }
                else
                {
                    return null;
                }
            }

            if (node is SDTLevel)
                return null;

            if (start != fields.Length -1)
                return null;

            return builder.ToString();
        }

        public bool IsSelectedKey()
        {
            return this.SelectedKey;
        }

		#endregion

		#region IGridAttributeNode Implementation
		/// <summary>
		/// Grid columns built from this node use the fixed 'Attribute_Grid' theme class.
		/// </summary>
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme
		{
			get
			{
				return new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.FormDesignerPart.Model, "Attribute_Grid");
			}
		}

		/// <summary>
		/// This node is visible at every screen size; it has no per-size visibility settings.
		/// </summary>
		public bool Visible
        {
			get
            {
				return true;
            }
        }

		public bool ShowInExtraSmall
        {
			get
            {
				return true;
            }
        }

		public bool ShowInSmall
        {
			get
            {
				return true;
            }
        }

		public bool ShowInMedium
        {
			get
            {
				return true;
            }
        }

		public bool ShowInLarge
        {
			get
            {
				return true;
            }
        }

		/// <summary>
		/// Never appears in the selected-items grid and exposes no selected or key variable names.
		/// </summary>
		public bool ShouldShowInSelectedGrid()
        {
			return false;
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
		/// Needs all three: a BasedOn, one that points to an attribute, and the LoadFromAttribute
		/// flag; a domain-based variable returns false.
		/// </summary>
		public bool ShouldLoadFromAttribute()
        {
			return this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute;
		}

		#endregion

		#region IGridSDTVariableNode Implementation

		public string VariableName
        {
			get { return GetVariableNameFromId("Variable"); }
        }

		/// <summary>
		/// Appends the grid load-event assignment for this column's variable. In a data-provider
		/// grid with LoadFromDataProvider it copies the same-named member of the provider's SDT
		/// item; SDT sources get no line; otherwise an attribute-based variable with
		/// LoadFromAttribute in a non-provider grid is assigned from its attribute, e.g.
		/// '&amp;Total = OrderTotal'.
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && LoadFromDataProvider)
			{
				// {0} appears twice, so the variable and the provider item member share one name,
				// e.g. '&Total = &Item.Total'.
				sb.AppendLine(string.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), gridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}
			else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
			{
				return;
			}
			else if (this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute && grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
			{
				KBObjectReference attRef = new KBObjectReference(this.BasedOn.ObjKey);
				// This line is preceded by CRLF, whereas the data-provider line is terminated by a
				// newline.
				sb.AppendFormat("\r\n" + "&{0} = {1}", GetVariableNameFromId("Variable"), attRef.GetName((this.FormDesignerPart).Model));
			}
		}

		/// <summary>
		/// Delegates to TypeInfo, so it resolves the type the same source-dependent way.
		/// </summary>
		public Jalnora.Genexus.Common.eDBType DataType
        {
			get { return this.TypeInfo.Type; }
        }

		/// <summary>
		/// Typed object behind the node: the bound attribute, the BasedOn's typed object, or, for
		/// SDT and any other source, the SDT item named by FieldSpecifier.
		/// </summary>
		public Jalnora.Genexus.Common.ITypedObject TypeInfo
		{
            get
            {
				if(this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
					return this.Attribute.GetKBObject((this.FormDesignerPart).Model) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else if(this.Source == DynamicLayoutVariableSourceEnum.Variable)
                {
					return this.BasedOn.GetTypedObject((this.FormDesignerPart).Model);
				}
				else
                {
					Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
					return sdtItem;
				}
			}
		}

		/// <summary>
		/// Expression that reads the node's value: the attribute name, '&amp;' plus the variable
		/// name, or for SDT items '&amp;' plus the grid's SDTVariable, '.CurrentItem.' and the item
		/// name, e.g. '&amp;Orders.CurrentItem.Total'. An SDT item outside a grid gives an empty
		/// string.
		/// </summary>
		public string ValueExpression
		{
			get
			{
				Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtitem = null;				
				switch(this.Source)
                {
					case DynamicLayoutVariableSourceEnum.Attribute:
						return this.Attribute.GetKBObject((this.FormDesignerPart).Model).Name;
					case DynamicLayoutVariableSourceEnum.Variable:
						return "&" + this.VariableName;
					default:
						sdtitem = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
						break;
                }
				BaseGridNode node = this.GetParent<BaseGridNode>();
				if(node != null)
				{
					return "&" + node.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdtitem.Name;
				}
				else
				{
					return string.Empty;
				}
			}
		}

		/// <summary>
		/// Bare name of the attribute or variable, without '&amp;'; SDT sources give an empty
		/// string.
		/// </summary>
		public string EffectiveVarAttName
        {
			get
            {
				switch(this.Source)
                {
					case DynamicLayoutVariableSourceEnum.Attribute:
						Jalnora.Genexus.Common.Objects.Attribute attr = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
						return attr.Name;
					case DynamicLayoutVariableSourceEnum.Variable:
						return this.VariableName;
					default:
						return string.Empty;
                }
            }
        }

		/// <summary>
		/// Always read-only, matching the readonly property set in ApplyTransformation for grid
		/// columns.
		/// </summary>
		public bool Readonly
        {
			get { return true; }
        }

		/// <summary>
		/// No aggregation: there is no aggregation variable and the effective setting is
		/// INCLUDE_NONE.
		/// </summary>
		public string AggregationVariableName
        {
			get
            {
				return null;
            }
        }

		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
        {
			return IncludeAggregation_Enum.INCLUDE_NONE;
        }
        #endregion

        public override int GetHelpPageId()
		{
			return 20899;
		}

		/// <summary>
		/// Explicit interface member that forwards to the base class's IsValid.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return base.IsValid();
		}
	}
}
