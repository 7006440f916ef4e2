/*
 * Defines a layout-designer node that fills one named variable slot of a layout definition and
 * binds it to an attribute, a plain variable or an SDT field, as chosen by Source. Every property
 * value is kept in the node's property bag through GetPropertyValue and SetPropertyValue. The
 * resolver attributes route visibility to IsVisibleProperty and defaults to GetDefaultValue.
 * Validation and generation look up the slot by LayoutSlotName in the parent's layout definition,
 * and Include together with the slot's Optional flag decides whether the slot is emitted. At
 * generation time ApplyTransformation rewrites the slot's XML, AddControlsToTransformationMap maps
 * the slot variable to this node's expression, and GetVariables and InitializeGridVariable supply
 * the variable definition and its load statements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Text.RegularExpressions;

using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(Icons),
        CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include",
        ImageProperties = "Source:Include",
        InternalNameVisible = true
    )]
	[VariableDef("Variable", VariableVisibilityType_Enum.InGridScreen, "{InternalName}", true)]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	internal class LayoutVariableNode :
		BaseDesignerNode,
		IDynamicLayoutContentNode,
		IVariablesGenerator,
		INodeIsVisibleProperty,
		INodeGetDefaultValue,
		IGridVariableNode,
		IGridAttributeNode,
		IGridSDTVariableNode,
		IValidateNode
	{
		#region Node Overrides

		/// <summary>
		/// Builds the tree caption from the source. For example, an SDT named Customers with
		/// FieldSpecifier "Item.Name" in slot "Title" gives "Customers.Item.Name (Title)", and an
		/// excluded node gives "Not Included (Title)".
		/// </summary>
		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				string variablesValue = null;

				// Include is checked first, so a node whose Include is false shows the same
				// caption whatever its source.
				if (!Include)
				{
					variablesValue = "Not Included";
				}
				else
				{
					DynamicLayoutVariableSourceEnum sourceValue = Source;

					switch (sourceValue)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							if (Attribute != null)
							{
								variablesValue = (string)(Attribute.GetName(this.FormDesignerPart.Model));
							}
							else
							{
								variablesValue = "Attribute";
							}
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							// If the SDT reference, its resolved name or the field specifier is
							// missing, the base caption is used instead of a half-built "Name."
							// form.
							if (SDT == null || string.IsNullOrEmpty(SDT.GetName(this.FormDesignerPart.Model)) || string.IsNullOrEmpty(this.FieldSpecifier))
							{
								variablesValue = base.InternalCaption;
							}
							else
							{
								variablesValue = string.Format("{0}.{1}", SDT.GetName(this.FormDesignerPart.Model), this.FieldSpecifier);
							}

							break;
						case DynamicLayoutVariableSourceEnum.Variable:
						default:
							variablesValue = (string)(this.InternalName);
							break;
					}
				}

                // The slot suffix is added in every branch, including the "Not Included" one, and
                // is skipped only when LayoutSlotName is null or empty.
                variablesValue = string.IsNullOrEmpty(LayoutSlotName) ? variablesValue : variablesValue + " (" + LayoutSlotName + ")";

                return variablesValue;
			}
		}

		/// <summary>
		/// SDT nodes always get the SDT icon; attribute and variable nodes switch to the
		/// NOT_INCLUDED_* icons declared on the class when WillBeIncluded is false.
		/// </summary>
		public override string ImageName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				DynamicLayoutVariableSourceEnum source = this.Source;
				switch (source)
				{
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (WillBeIncluded())
						{
							return "Attribute";
						}
						else
						{
							return "NOT_INCLUDED_ATT";
						}
					case DynamicLayoutVariableSourceEnum.Variable:
					default:
						if (WillBeIncluded())
						{
							return "Variable";
						}
						else
						{
							return "NOT_INCLUDED_VAR";
						}
				}
			}
		}

		/// <summary>
		/// Key used to find the matching LayoutDefinitionVariableNode among the layout definition's
		/// children; the visibility, validation and generation lookups all compare it with
		/// InternalName.
		/// </summary>
		[System.ComponentModel.ReadOnly(true)]
		[NodePropertyDefinition]
		[System.ComponentModel.DefaultValue("")]
		public string LayoutSlotName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<String>("LayoutSlotName"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set	{ this.SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Defaults to true, and the code reads it only together with the slot's Optional flag: a
		/// non-optional slot is treated as included even when Include is false.
		/// </summary>
		[NodePropertyDefinition]		
		[System.ComponentModel.DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("LayoutSlotName")]
        public Boolean Include
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<Boolean>("Include"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("Include", value); }
		}

		/// <summary>
		/// The default comes from GetDefaultValue, which uses the attribute's title or the variable
		/// name; ApplyTransformation writes it as the labelCaption property.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public String Description
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<String>("Description"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Selects which definition group (SDT, Variable or Attribute) applies; the default is the
		/// parent LayoutContentNode's DefaultSource.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public DynamicLayoutVariableSourceEnum Source
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("Source", value); }
		}

		#region SDT Definition

		/// <summary>
		/// Visible only when the node sits under a BaseGridNode; InferPropertiesFromDatasource sets
		/// it to true whenever the slot prefers the primary key.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[System.ComponentModel.Description("Include In Selection Key")]
		[System.ComponentModel.DefaultValue(false)]
        [NodePropertyDefinition]
		public Boolean SelectedKey
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<Boolean>("SelectedKey"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("SelectedKey", value); }
		}

		/// <summary>
		/// Read-only; its default is computed by SDTHandlingHelper.GetSDTReference from the node's
		/// place in the tree.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[System.ComponentModel.Category("SDT Definition")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[System.ComponentModel.ReadOnly(true)]
		public Jalnora.Architecture.Common.Objects.KBObjectReference SDT
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("SDT"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("SDT", value); }
		}

		/// <summary>
		/// The bare field name; FieldSpecifier joins it to the prefix returned by the SDT helper.
		/// </summary>
		[System.ComponentModel.Category("SDT Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition(NotNull = true)]
		public String Field
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<String>("Field"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// Derived from Field: with helper prefix "Item" and Field "Name" the default is
		/// "Item.Name", and with no prefix it is just "Name". Validation requires it to be
		/// non-empty for SDT sources.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[NodePropertyDefinition(NotNull = true)]
		[System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.Category("SDT Definition")]
		public String FieldSpecifier
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<String>("FieldSpecifier"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("FieldSpecifier", value); }
		}

		#endregion	//SDT Definition

		#region Variable Definition

		/// <summary>
		/// Attribute or domain the generated variable is typed from; validation requires it when
		/// Source is Variable, and GetVariables and InitializeGridVariable read it directly.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Source")]
		[System.ComponentModel.Category("Variable Definition")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		public BasedOnReference BasedOn
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<BasedOnReference>("BasedOn"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// Defaults to true when the parent grid has a base transaction; shown only for
		/// attribute-based variables in grids without a data provider.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[System.ComponentModel.Category("Variable Definition")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		public Boolean LoadFromAttribute
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<Boolean>("LoadFromAttribute"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("LoadFromAttribute", value); }
		}

		/// <summary>
		/// Defaults to true when the parent grid has a data provider; used by
		/// InitializeGridVariable for data-provider grids.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[System.ComponentModel.Category("Variable Definition")]
		[NodePropertyDefinition]
		public Boolean LoadFromDataProvider
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<Boolean>("LoadFromDataProvider"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("LoadFromDataProvider", value); }
		}
		#endregion // Variable Definition

		#region Attribute Definition
		/// <summary>
		/// Required by InternalValidateData when Source is Attribute; InternalCaption and
		/// GetAttributeValue read its name from the model.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Source")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone=false, AllowMissingObject = false), System.ComponentModel.Category("Attribute Definition")]
		public KBObjectReference Attribute
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetPropertyValue<KBObjectReference>("Attribute"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("Attribute", value); }
		}
		#endregion
		#endregion

		#region IPropertyVisibilityProvider Members
		/// <summary>
		/// The parent grid is looked up once because several properties are shown only inside a
		/// grid or depend on the grid's data provider.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Boolean IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode parent = GetParent<BaseGridNode>();

            switch (propertyName)
            {
                case "Attribute":
                    return Source == DynamicLayoutVariableSourceEnum.Attribute;
                case "SelectedKey":
                    return parent != null;
                case "LoadFromDataProvider":
                    return Source == DynamicLayoutVariableSourceEnum.Variable && parent != null && parent.DataProvider != null;

                case "SDT":
                case "FieldSpecifier":
                case "Field":
                    return Source == DynamicLayoutVariableSourceEnum.SDT;

				case "LoadFromAttribute":
					{
						if (Source != DynamicLayoutVariableSourceEnum.Variable)
						{
							return false;
						}
						var basedOn = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
						// BasedOn is read from the supplied bag instead of this node's property.
						// This rule needs DataProvider to be null and the LoadFromDataProvider
						// rule needs it non-null, so the two are never visible together.
						return basedOn != null && basedOn.BasedOn == BasedOnType.Attribute && parent != null && parent.DataProvider == null;
					}
				case "BasedOn":
				case "VariableName":
					return Source == DynamicLayoutVariableSourceEnum.Variable;
                case "Include":
					{
						// Include is shown only for optional slots, or when no slot with this
						// LayoutSlotName exists in the definition.
						var layoutVariableNode = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode)
							.GetLayoutDefinitionUIElements()
							.Children
							.FirstOrDefault(n => n.InternalName == LayoutSlotName);
						return layoutVariableNode == null || layoutVariableNode.Optional;
					}
                // Every property not listed here stays visible.
                default:
					return true;
			}
		}
		#endregion

		#region IDefaultValueProvider Members

		/// <summary>
		/// Returns true only when a value was produced. Boolean results are boxed and so never
		/// null, which means a false default still counts as provided; Description for an SDT
		/// source leaves value null and returns false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Boolean GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			String fieldName = string.Empty;
			KBObjectReference attributeSDT = null;
			BaseGridNode parentGrid = null;
			DynamicLayoutVariableSourceEnum source;

			value = null;

			switch (propertyName)
			{
				case "Source":
					value = (Parent as LayoutContentNode).DefaultSource;
					break;
				case "SDT":
					// The helper returns the SDT reference and a field-name prefix through out
					// parameters; this case keeps only the reference.
					Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDTHandlingHelper.GetSDTReference(this, out attributeSDT, out fieldName);
					value = attributeSDT;
					break;
				case "FieldSpecifier":
					Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDTHandlingHelper.GetSDTReference(this, out attributeSDT, out fieldName);

					if (!string.IsNullOrEmpty(fieldName))
					{
						// The prefix and Field are joined with a dot, for example "Item" and
						// "Name" give "Item.Name".
						value = String.Concat(fieldName, ".", Field);
					}
					else
					{
						value = Field;
					}

					break;
				case "Description":
                    source = Source;

					switch(source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							// Attribute sources take the attribute's title, falling back to the
							// singular of InternalName.
							value = this.GetDefaultDescriptionForAttribute(properties);
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
							// Variable sources derive the description from BasedOn or from the
							// name; SDT and other sources fall through with no value.
							value = this.GetDefaultDescriptionForVariable(properties);
							break;
					}
					break;
				case "LoadFromDataProvider":
					parentGrid = this.GetParent<BaseGridNode>();
					value = parentGrid != null && parentGrid.DataProvider != null;
					break;
				case "LoadFromAttribute":
					parentGrid = this.GetParent<BaseGridNode>();
					// True only inside a grid that has a base transaction.
					value = parentGrid != null && parentGrid.BaseTrn != null;
					break;
			}

            return value != null;
		}

		/// <summary>
		/// Reads the Attribute reference from the bag being edited, so it sees pending values
		/// rather than only the stored ones.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			var attributeReference = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (attributeReference != null)
			{
				return (attributeReference.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
			}

			return Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		/// <summary>
		/// Attribute-based variables take the attribute's contextual title. Otherwise InternalName
		/// is singularized and a space is put between each lowercase letter and a following
		/// capital, so "CustomerName" becomes "Customer Name". An empty name gives an empty string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			Object description = null;

			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null
				&& properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				// Domain-based BasedOn values do not reach this branch and take the name-based
				// path below.
				description = ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model,
					properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey))
					.ContextualTitleProperty;
			}
			else if (!String.IsNullOrEmpty(properties.GetPropertyValue<String>("InternalName")))
			{
				description = Regex.Replace(
					Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")),
					"([a-z])([A-Z])",
					"$1 $2");

			}
			else
			{
				description = string.Empty;
			}

			return description;
		}

		#endregion

		#region BaseDesignerNode Overrides

		/// <summary>
		/// Returns false at the first failed check, so each node reports at most one error. Every
		/// message is formatted with the slot name and the parent's caption and is positioned on
		/// this node.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool willBeIncluded = true;

			if (!Include)
			{
				// When Include is false, the node is still checked if its slot is not optional,
				// because such a slot is generated anyway.
				willBeIncluded = !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode)
					.GetLayoutDefinitionUIElements()
					.Children
					.FirstOrDefault(n => n.InternalName == LayoutSlotName)).Optional;
			}

			// Optional slots that are excluded skip every source check, so they can be left with
			// no attribute or BasedOn.
			if (!willBeIncluded)
			{
				return true;
			}

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute==null)
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					if (string.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn == null)
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}

					// Only ASCII letters, digits and underscores are accepted, so "Cust_Name1"
					// passes and "Cust Name" fails.
					if (!Regex.IsMatch(this.VariableName, "^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
			}

			return true;
		}
		#endregion


        #region LayoutBaseNode methods called from generator

        /// <summary>
        /// The slot's XPath expression selects its XML nodes in the layout. An optional slot that
        /// is excluded has those nodes removed; otherwise each node is rewritten with this node's
        /// binding and recorded in modifiedNodes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
            Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode variableNode 
                = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName)
                    as Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode;
            
            if (variableNode.Optional && !Include)
            {
                // Matches are copied to a list first, so the document is not changed while the
                // selection is still being walked.
                List<XmlNode> nodesToRemove = new List<XmlNode>();
                XmlNodeList matchingNodeList = xml.SelectNodes(variableNode.VariableXpathSearchExpression);
                foreach (XmlNode varXmlNode in matchingNodeList)
                {
					nodesToRemove.Add(varXmlNode);
				}
                foreach (var nodeToRemove in nodesToRemove)
                {
                    // Each match is detached from its own parent, so matches at different depths
                    // are all removed.
                    nodeToRemove.ParentNode.RemoveChild(nodeToRemove);
                }
            }
            else
            {
                XmlNodeList matchingNodeList = xml.SelectNodes(variableNode.VariableXpathSearchExpression);
                foreach (XmlNode varXmlNode in matchingNodeList)
                {

                    // Writes the value from GetAttributeValue, for example "&CustomerName" for a
                    // variable source, into the node's attribute field.
                    varXmlNode.Attributes["attribute"].Value = GetAttributeValue();
				    SDLayoutHelper.SetProperty(varXmlNode, "labelCaption", Description);
				    if (Source == DynamicLayoutVariableSourceEnum.SDT)
				    {
					    // Only SDT sources get a fieldSpecifier property; the helper resolves it
					    // from the SDT and FieldSpecifier.
					    SDLayoutHelper.SetProperty(varXmlNode, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, this.SDT, this.FieldSpecifier));
				    }

				    modifiedNodes.Add(varXmlNode);
			    }
			}

        }

		/// <summary>
		/// Finds the node that defines the SDT and resolves its variable name recursively through
		/// the helper; throws SDPanelDesignerException, citing Field, when there is no such node.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetSDTVariableName()
		{
			BaseDesignerNode dt = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);

			if (dt == null)
			{
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.VariableNodeMustExistWithinSDTSection, this.Field));
			}

			return SDTHandlingHelper.GetSDTVariableName_recursive(dt);
		}

		/// <summary>
		/// Produces the expression that binds the slot: an attribute's plain name, or "&amp;" plus
		/// a variable name. For example, a variable source whose "Variable" id resolves to Price
		/// gives "&amp;Price". Any other source value throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetAttributeValue()
		{
			string attributeValue = null;
			DynamicLayoutVariableSourceEnum source = this.Source;

			switch (source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					attributeValue = (string)(this.Attribute.GetName(this.FormDesignerPart.Model));
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					attributeValue = (string)("&" + this.GetVariableNameFromId("Variable"));
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					attributeValue = (string)("&" + this.GetSDTVariableName());
					break;
				default:
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
			}

			return attributeValue;
		}

		/// <summary>
		/// Maps the slot's own placeholder variable, taken from the layout definition node, to this
		/// node's real expression. An optional slot that is excluded adds nothing, and this method
		/// never writes to controlNameMap.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode variableNode = (Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault((n) => n.InternalName == LayoutSlotName);

			if (!variableNode.Optional || Include)
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute || Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					// Attribute and variable sources map straight to the GetAttributeValue result,
					// for example "&Price" or an attribute name.
					variableNameMap["&" + variableNode.GetVariableNameFromId("Variable")] = this.GetAttributeValue();
				}
				else
				{
					// The grandparent is checked because the layout content node sits between this
					// node and the grid.
					BaseGridNode parentGrid = this.Parent.Parent as BaseGridNode;
					if (parentGrid != null)
                    {
						var sdtDefinition = this.SDT.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.SDT;
						// Inside a grid the helper builds a current-item expression from the SDT
						// variable, the SDT definition and the field specifier.
						variableNameMap["&" + variableNode.GetVariableNameFromId("Variable")] = Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDTHandlingHelper.GetCurrentItemExpression(this.GetAttributeValue(), sdtDefinition, this.FieldSpecifier);
					}
					else
					{
                        // Outside a grid the path is joined directly, so "&Customers" and
                        // "Item.Name" give "&Customers.Item.Name".
                        variableNameMap["&" + variableNode.GetVariableNameFromId("Variable")] = this.GetAttributeValue() + "." + this.FieldSpecifier;
                    }
				}
			}
		}

		#endregion // LayoutBaseNode methods called from generator

		#region IVariablesGenerator Members

		/// <summary>
		/// Yields at most one variable, and only for the Variable source. It is registered under
		/// the id "Variable", the same id that VariableName and GetAttributeValue resolve.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
            if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Variable variable = new Variable(varPart);

				// Every BasedOn type other than Domain is loaded as an attribute; the "as" cast
				// leaves the reference null if the key resolves to another kind of object.
				if (this.BasedOn.BasedOn != BasedOnType.Domain)
				{
					variable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else
				{
					variable.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
				}
				yield return new FormVariable(variable, "Variable");
			}

			yield break;
		}

		#endregion


		/// <summary>
		/// Tries the slot's preferences in a fixed order: primary key, description attribute, image
		/// attribute, a direct domain match, then a domain match through the attribute's BasedOn
		/// object. Each later step runs only if no attribute has been found yet. The
		/// PreferPrimaryKey step sets SelectedKey to true even when pkAtt is null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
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

			if (foundAtt == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				// Direct match: the candidate's own BasedOn key equals the preferred domain's key.
				foundAtt = candidateAttributes.FirstOrDefault((t) => t.BasedOn?.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
			}

			if (foundAtt == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				// Second pass: loads the object the candidate is based on and compares that
				// object's DomainBasedOn key with the preferred domain.
				foundAtt = candidateAttributes.FirstOrDefault((t) =>
				{
					IDomainTypedObject att = t.BasedOn != null ? (Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, t.BasedOn.ObjKey) as IDomainTypedObject) : null;
					return (att != null && att.DomainBasedOn != null && att.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
				});
			}

			if (foundAtt != null)
			{
				// A found attribute supplies the candidate name, Field, BasedOn and an Attribute
				// reference built from its BasedOn key.
				this.CandidateInternalName = foundAtt.Name;
				this.Field = foundAtt.Name;
				this.BasedOn = foundAtt.BasedOn;
				this.Attribute = new KBObjectReference(foundAtt.BasedOn.ObjKey);
			}
			else
			{
				// With no match the candidate name falls back to the source's enum name, for
				// example "Variable".
				this.CandidateInternalName = this.Source.ToString();
			}
		}

		/// <summary>
		/// Applies the rule used throughout the class: the node counts as included if Include is
		/// set or if its slot is not optional.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Boolean WillBeIncluded()
		{
			return this.Include || !((LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName)).Optional;
		}

        #region IGridVariableNode impl

        /// <summary>
        /// Fixed false; this node never appears in a selection grid.
        /// </summary>
        public bool ShowInSelectedGrid
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                return false;
            }
        }
        public string SelectedVariableName
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                return null;
            }
        }

        public string GridKeyVariableName
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                return null;
            }
        }

        /// <summary>
        /// Resolves the name registered under the "Variable" id, the same id used by GetVariables
        /// and by the class's VariableDef attribute.
        /// </summary>
        public string VariableName
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
				return this.GetVariableNameFromId("Variable");
			}
        }

		/// <summary>
		/// Returns the statement that loads the variable for each grid row, or an empty string. For
		/// the default grid type with an attribute-based variable and LoadFromAttribute, it gives
		/// "&amp;Price = PriceAtt". For a data-provider grid with LoadFromDataProvider and item
		/// variable SdtItem, it gives "&amp;Price = &amp;SdtItem.Price".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
        {
			StringBuilder builder = new StringBuilder();
			KBObjectReference attributeSDT;

			// The default grid type is the enum's zero value.
			if (GridType == default(GridType_Enum))
			{
				if (BasedOn.BasedOn == BasedOnType.Attribute)
				{
					if (LoadFromAttribute)
					{
						attributeSDT = new KBObjectReference(this.BasedOn.ObjKey);
						builder.AppendLine(String.Format("&{0} = {1}", this.VariableName, attributeSDT.GetName(FormDesignerPart.Model)));
					}
                }
			}
			else if (GridType == GridType_Enum.DataProviderGrid)
			{
				if (LoadFromDataProvider)
				{
					builder.AppendLine(String.Format("&{0} = &{1}.{0}", this.VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
                }
			}

			return builder.ToString();
        }

		#endregion

		/// <summary>
		/// Returns a fixed help page identifier.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 20899;
		}

		#region IGridVariableNode Members

		/// <summary>
		/// The explicit interface member returns the node's own InternalName.
		/// </summary>
		string IGridVariableNode.InternalName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (string)(this.InternalName);
			}
		}

		#endregion

		/// <summary>
		/// The explicit IValidateNode member delegates to the base class's IsValid.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool IValidateNode.IsValid()
		{
			return base.IsValid();
		}

	}
}
