/*
 * Defines a designer node that fills one named variable slot of a layout definition, binding it to
 * a plain variable, an attribute or a field of an SDT according to Source. Its properties read and
 * write the node's property bag, while IsVisibleProperty and GetDefaultValue decide which
 * properties show and what they default to, based on Source, the based-on reference and any
 * enclosing BaseGridNode. Most members find the matching LayoutDefinitionVariableNode by comparing
 * its InternalName with LayoutSlotName, so that slot is expected to exist in the parent
 * LayoutContentNode's layout definition. ApplyTransformation rewrites or removes the slot's XML
 * nodes and AddControlsToTransformationMap records variable renames. GetVariables and
 * InitializeGridVariable emit the variable and its grid load code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Design;
using Artech.Common.Helpers.Structure;
using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Udm.Framework;
using Artech.Udm.Framework.UI;
using Artech.Genexus.Common;
using Artech.Common.Properties;
using Artech.Common.Framework;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Io;
using Artech.Common.Helpers.Xml;
using Artech.Udm.Framework.References;
using Artech.Genexus.Common.Collections.SourceCode;
using Artech.Common.Helpers.Structure.TreeNodes;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Location;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.FormDesign.Refactor;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Types;

using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

using LanviRa.Utils.CustomPatterns.VariableNaming;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The two IconDef keys are the image names ImageName returns for left-out attributes and
	/// variables. VariableDef declares the private variable with id "Variable" and name pattern
	/// {InternalName}, which GetVariableNameFromId("Variable") and GetVariables refer to.
	/// </summary>
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include", ImageProperties = "Source:Include")]
	[VariableDef("Variable", VariableVisibilityType_Enum.Private, "{InternalName}", true)]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// Builds the tree caption from Source. SDT gives SDTName.FieldSpecifier when both are
		/// known, otherwise the base caption. Attribute gives the attribute's name, or the literal
		/// "Attribute" when none is set. Any other source gives InternalName. A non-empty
		/// LayoutSlotName is appended in parentheses, so attribute CustomerName in slot Title
		/// yields "CustomerName (Title)".
		/// </summary>
		public override string InternalCaption
		{ 
		    get
		    { 
		        string str = string.Empty;
                // Include is tested directly here, so an excluded mandatory slot still reads "Not
                // Included". ImageName instead uses WillBeIncluded.
                if (this.Include)
    			{
	    			DynamicLayoutVariableSourceEnum source = this.Source;
		    		switch (source)
			    	{
				    	case DynamicLayoutVariableSourceEnum.SDT:
					    	if (this.SDT != null && !string.IsNullOrEmpty(this.SDT.GetName(this.FormDesignerPart.Model)) && !string.IsNullOrEmpty(this.FieldSpecifier))
						    {
							    str = string.Format("{0}.{1}", this.SDT.GetName(this.FormDesignerPart.Model), this.FieldSpecifier);
						    }
                            else
                            {
                                str = base.InternalCaption;
                            }
						    break;
					    case DynamicLayoutVariableSourceEnum.Attribute:
						    if (this.Attribute != null)
						    {
							    str = this.Attribute.GetName(this.FormDesignerPart.Model);
						    }
                            else
                            {
                                str = "Attribute";
                            }
						    break;
					    default:
						    str = this.InternalName;
						    break;
				    }
    			}
                else
                {
    			    str = "Not Included";
                }

            	if (string.IsNullOrEmpty(this.LayoutSlotName))
            	    return str;
            		
    		    return str + " (" + this.LayoutSlotName + ")";
    	    }
		}

        /// <summary>
        /// SDT sources always use the SDT variable icon. For attributes and variables, the
        /// not-included icons appear only when WillBeIncluded is false, that is, when Include is
        /// off and the slot is optional.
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
                        return this.WillBeIncluded() ? "Attribute" : "NOT_INCLUDED_ATT";
                }

                return this.WillBeIncluded() ? "Variable" : "NOT_INCLUDED_VAR";
            }
        }

        /// <summary>
        /// Names the layout-definition slot this node fills. Every lookup of the
        /// LayoutDefinitionVariableNode compares this value with that node's InternalName.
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
		/// Shown only for optional slots or slots without a definition (see IsVisibleProperty).
		/// Turning it off removes the slot's XML only when the slot is optional.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		[DefaultValue(true)]
		public bool Include
		{ 
		    get { return GetPropertyValue<bool>("Include"); } 
		    set { SetPropertyValue("Include", value); }
		}

		/// <summary>
		/// Written as the labelCaption of each matched XML node in ApplyTransformation. Its default
		/// comes from GetDefaultValue and is produced only for Attribute and Variable sources.
		/// </summary>
		[NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{ 
		    get { return GetPropertyValue<string>("Description"); } 
		    set { SetPropertyValue("Description", value); }
		}

        /// <summary>
        /// Selects which of the SDT, Attribute and Variable property groups apply. Defaults to the
        /// parent LayoutContentNode's DefaultSource.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{ 
		    get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); } 
		    set { SetPropertyValue("Source", value); }
		}

        /// <summary>
        /// Visible only inside a grid. InferPropertiesFromDatasource sets it when the slot
        /// definition prefers the primary key.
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
		
        /// <summary>
        /// Defaults to the reference SDTHandlingHelper.GetSDTReference resolves for this node, and
        /// is read-only in the property grid.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeVisibleResolver("Source")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
        [ReadOnly(true)]
	    [Category("SDT Definition")]
        public KBObjectReference SDT
		{ 
		    get { return GetPropertyValue<KBObjectReference>("SDT"); } 
			set { SetPropertyValue("SDT", value); }
		}

		/// <summary>
		/// Name of the field within the SDT. FieldSpecifier's default is built from it.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		public string Field
		{ 
		    get { return GetPropertyValue<string>("Field"); } 
		    set { SetPropertyValue("Field", value); }
		}

        /// <summary>
        /// Defaults to Field prefixed with the text GetSDTReference returns. For example, text
        /// Items and field Name give "Items.Name"; with empty text it equals Field.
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
		
		/// <summary>
		/// For a Variable source, this types the generated variable in GetVariables: a domain when
		/// BasedOn is a domain, an attribute otherwise. InitializeGridVariable also uses it to load
		/// the variable from the attribute.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition")]
		public BasedOnReference BasedOn
		{ 
		    get { return GetPropertyValue<BasedOnReference>("BasedOn"); } 
		    set { SetPropertyValue("BasedOn", value); }
		}
		

		/// <summary>
		/// When true, in a grid of the default type, InitializeGridVariable assigns the based-on
		/// attribute to the variable. Defaults to whether the enclosing grid has a BaseTrn.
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
		/// When true, in a data provider grid, InitializeGridVariable copies the same-named member
		/// of the grid's DataProviderSdtItem variable. Defaults to whether the enclosing grid has a
		/// DataProvider.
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

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        [Category("Attribute Definition")]
		public KBObjectReference Attribute
		{ 
		    get { return GetPropertyValue<KBObjectReference>("Attribute"); } 
		    set { SetPropertyValue("Attribute", value); }
		}

		/// <summary>
		/// Decides property-grid visibility from Source and the enclosing grid. The two load
		/// options never show together. LoadFromAttribute shows only for an attribute-based
		/// Variable in a grid without a DataProvider. LoadFromDataProvider shows only for a
		/// Variable in a grid with one. Both are hidden outside a grid.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode baseGridNode = base.GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "SDT":
				case "Field":
				case "FieldSpecifier":
					return this.Source == DynamicLayoutVariableSourceEnum.SDT;
				case "Attribute":
					return this.Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "BasedOn":
				case "VariableName":
					return this.Source == DynamicLayoutVariableSourceEnum.Variable;
				case "LoadFromAttribute":
					{
						if (this.Source != DynamicLayoutVariableSourceEnum.Variable)
						{
							return false;
						}
						// BasedOn is taken from the passed propertyBag, while Source is read from
						// this node itself.
						BasedOnReference basedOnReference = propertyBag.GetPropertyValue<BasedOnReference>("BasedOn");
						if (basedOnReference == null)
						{
							return false;
						}
						if (basedOnReference.BasedOn != BasedOnType.Attribute)
						{
							return false;
						}
						if (baseGridNode != null)
						{
							return baseGridNode.DataProvider == null;
						}
						return false;
					}
				case "LoadFromDataProvider":
					{
						if (this.Source != DynamicLayoutVariableSourceEnum.Variable)
						{
							return false;
						}
						if (baseGridNode != null)
						{
							return baseGridNode.DataProvider != null;
						}
						return false;
					}
				case "Include":
					{
						// When no slot definition matches LayoutSlotName, Include stays visible.
						// Otherwise it shows only for optional slots.
						LayoutDefinitionVariableNode layoutDefinitionVariableNode = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(delegate(BaseDesignerNode n)
						{
							return n.InternalName == this.LayoutSlotName;
						});
						if (layoutDefinitionVariableNode == null)
						{
							return true;
						}
						return layoutDefinitionVariableNode.Optional;
					}
				case "SelectedKey":
					return baseGridNode != null;
				default:
					return true;
			}
		}

		/// <summary>
		/// Supplies defaults for the properties that carry default resolvers. It returns true only
		/// when a non-null value was produced, so Description for an SDT source, or any unlisted
		/// property name, reports no default. The boolean defaults are boxed and therefore always
		/// count as produced.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			KBObjectReference sDTObjRef;
			string text;
			value = null;
			if (propertyName == "Description")
			{
				DynamicLayoutVariableSourceEnum source = this.Source;
				if (source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					value = this.GetDefaultDescriptionForAttribute(properties);
				}
				else if (source == DynamicLayoutVariableSourceEnum.Variable)
				{
					value = this.GetDefaultDescriptionForVariable(properties);
				}
			}
			else if (propertyName == "Source")
			{
				value = (this.Parent as LayoutContentNode).DefaultSource;
			}
			else if (propertyName == "SDT")
			{
				SDTHandlingHelper.GetSDTReference(this, out sDTObjRef, out text);
				value = sDTObjRef;
			}
			else if (propertyName == "FieldSpecifier")
			{
				SDTHandlingHelper.GetSDTReference(this, out sDTObjRef, out text);
				if (string.IsNullOrEmpty(text))
				{
					value = this.Field;
				}
				else
				{
					value = text + "." + this.Field;
				}
			}
			else if (propertyName == "LoadFromDataProvider")
			{
				BaseGridNode baseGridNode2 = base.GetParent<BaseGridNode>();
				value = (baseGridNode2 != null && baseGridNode2.DataProvider != null);
			}
			else if (propertyName == "LoadFromAttribute")
			{
				BaseGridNode baseGridNode3 = base.GetParent<BaseGridNode>();
				value = (baseGridNode3 != null && baseGridNode3.BaseTrn != null);
			}
			return value != null;
		}

		/// <summary>
		/// Uses the referenced attribute's contextual title when an attribute is set. Otherwise it
		/// falls back to the singular form of InternalName as Pluralizer.ToSingular produces it.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference propertyValue = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (propertyValue != null)
			{
				return (propertyValue.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
			}
			return Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		/// <summary>
		/// An attribute-based variable takes that attribute's contextual title. An empty
		/// InternalName gives an empty description. Otherwise InternalName is singularized and then
		/// split into words.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object result;
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				result = ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(this.FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
			}
			else if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				result = string.Empty;
			}
			else
			{
				// A space is inserted only where a lowercase letter is followed by an uppercase
				// one. "CustomerName" becomes "Customer Name", while "HTMLText" has no such pair
				// and stays unchanged.
				result = System.Text.RegularExpressions.Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
			}
			return result;
		}

        /// <summary>
        /// Source-specific checks run unless the node is excluded from an optional slot. A Variable
        /// needs BasedOn and a name of letters, digits and underscores. An Attribute needs an
        /// attribute. An SDT needs a FieldSpecifier. Each failure adds one error positioned on this
        /// node and returns false at once, so later checks are skipped.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            bool mustValidate = true;
            if (!this.Include)
            {
                // An excluded node is still validated when its slot is mandatory. The slot
                // definition is read without a null check, so it must exist.
                mustValidate = !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((t) => (t.InternalName == this.LayoutSlotName))).Optional;
            }

            if (mustValidate)
            {
                DynamicLayoutVariableSourceEnum variableSource = this.Source;
                switch (variableSource)
                {
                    case DynamicLayoutVariableSourceEnum.Variable:
                        if (((this.BasedOn) == null))
                        {
                            output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                            return (false);
                        }

                        // The pattern is anchored at both ends, so "Cust_Id2" passes, while
                        // "Cust-Id", a name with spaces or an empty name fails.
                        if ((!(Regex.IsMatch(this.VariableName, @"^[A-Za-z0-9_]+$"))))
                        {
                            output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                            return (false);
                        }

                        break;
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        if ((this.Attribute == null))
                        {
                            output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                            return (false);
                        }

                        break;
                    case DynamicLayoutVariableSourceEnum.SDT:
                        if (string.IsNullOrEmpty(this.FieldSpecifier))
                        {
                            output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
                            return (false);
                        }

                        break;
                }
            }

            return (true);
        }


        /// <summary>
        /// Works on the slot's XML nodes found by the definition's VariableXpathSearchExpression.
        /// An excluded optional slot has its nodes removed. Otherwise each node gets its attribute
        /// value, its labelCaption and, for SDT sources, a fieldSpecifier, and is added to
        /// modifiedNodes for the caller.
        /// </summary>
        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode,
            List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            LayoutDefinitionVariableNode layoutDefinitionVariableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault((t) => (t.InternalName == this.LayoutSlotName));

            if (layoutDefinitionVariableNode.Optional && !this.Include)
            {
               // Matches are collected first and removed afterwards, so no removal happens while
               // the SelectNodes result is being iterated.
               List<XmlNode> aux = new List<XmlNode>();
	           foreach (XmlNode vNode in  xml.SelectNodes(layoutDefinitionVariableNode.VariableXpathSearchExpression))
               aux.Add(vNode);
               foreach (XmlNode vNode in aux)
               {
                 vNode.ParentNode.RemoveChild(vNode);
               }   
            }
            else 
            {
                foreach (XmlNode vNode in xml.SelectNodes(layoutDefinitionVariableNode.VariableXpathSearchExpression))
                {
                    // Each matched node must carry an XML attribute named attribute. It receives
                    // the attribute name, or the &-prefixed variable name, from GetAttributeValue.
                    vNode.Attributes["attribute"].Value = this.GetAttributeValue();

                    SDLayoutHelper.SetProperty(vNode, "labelCaption", this.Description);
                    if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                    {
                        SDLayoutHelper.SetProperty(vNode, "fieldSpecifier", SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, this.SDT, this.FieldSpecifier));
                    }

                    modifiedNodes.Add(vNode);
                }
            }
        }

        /// <summary>
        /// Finds the node that defines the enclosing SDT and asks the helper for its variable name.
        /// A node outside any SDT section raises SDPanelDesignerException, with Field in the
        /// message.
        /// </summary>
        public string GetSDTVariableName()
        {
            BaseDesignerNode node = SDTHandlingHelper.GetSDTDefinerNode(this);

            if (node == null)
                throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.VariableNodeMustExistWithinSDTSection, this.Field));

            return SDTHandlingHelper.GetSDTVariableName_recursive(node);
        }

        /// <summary>
        /// Maps Source to the reference text placed in the layout. An attribute's name is used as
        /// is; a variable name is prefixed with &amp;, so a generated variable CustomerName yields
        /// "&amp;CustomerName". Any other source throws.
        /// </summary>
        private string GetAttributeValue()
        {
            string attribute;

            switch (Source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    attribute = this.Attribute.GetName(this.FormDesignerPart.Model);
                    break;
                case DynamicLayoutVariableSourceEnum.SDT:
                    attribute = "&" + this.GetSDTVariableName();
                    break;
                case DynamicLayoutVariableSourceEnum.Variable:
                    attribute = "&" + this.GetVariableNameFromId("Variable");
                    break;
                default:
                    throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.ErrorUnsupportedSourceForLayoutVariable, this.Name));
            }

            return attribute;
        }

        /// <summary>
        /// Maps the slot definition's own placeholder variable (its "Variable", prefixed with
        /// &amp;) to what this node supplies. An excluded optional slot adds nothing, and
        /// controlNameMap is never touched. An existing key is overwritten. Attribute and Variable
        /// sources map straight to GetAttributeValue.
        /// </summary>
        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            LayoutDefinitionVariableNode layoutDefinitionVariableNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault((t) => (t.InternalName == this.LayoutSlotName));
            if (layoutDefinitionVariableNode.Optional && !this.Include)
            {
                return;
            }
            if ((this.Source == DynamicLayoutVariableSourceEnum.Attribute) || (this.Source == DynamicLayoutVariableSourceEnum.Variable))
            {
                variableNameMap["&" + layoutDefinitionVariableNode.GetVariableNameFromId("Variable")] = this.GetAttributeValue();
            }
            else
            {
                // Only the grandparent is tested for a grid here. Inside a grid, the SDT reference
                // becomes the helper's current-item expression. Otherwise it is the variable plus
                // FieldSpecifier, so "&Data" and "Items.Name" give "&Data.Items.Name".
                if (this.Parent.Parent is BaseGridNode)
                {
                    Jalnora.Genexus.Common.Objects.SDT sdt = this.SDT.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.SDT;
                    variableNameMap["&" + layoutDefinitionVariableNode.GetVariableNameFromId("Variable")] =
                        SDTHandlingHelper.GetCurrentItemExpression(this.GetAttributeValue(), sdt, this.FieldSpecifier);
                }
                else
                {
                    variableNameMap["&" + layoutDefinitionVariableNode.GetVariableNameFromId("Variable")] = this.GetAttributeValue() + "." + this.FieldSpecifier;
                }
            }

        }

        /// <summary>
        /// Yields one variable with id "Variable", and only for a Variable source. Other sources
        /// yield nothing. As an iterator, nothing runs until the result is enumerated.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varPart);
                if (this.BasedOn.BasedOn == BasedOnType.Domain)
                {
                    variable.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
                }
                else
                {
                    variable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
                }
                yield return new FormVariable(variable, "Variable");
            }
        }
			
		
		/// <summary>
		/// Picks the attribute that defines this slot, trying in order the primary key, description
		/// and image attributes as the definition prefers them. It then tries the first candidate
		/// based directly on the preferred domain, and finally one whose based-on object is itself
		/// based on that domain. The first non-null pick wins. With no pick, the candidate name is
		/// the Source name, for example "Attribute".
		/// </summary>
		internal void InferPropertiesFromDatasource(
			Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute pkAtt,
			Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute datt,
			Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute iatt,
			List<Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute> candidateAttributes,
			Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute definingAttribute = null;
			
			if ((varDefinition.PreferPrimaryKey))
			{
				// SelectedKey is set as soon as the primary key is preferred, even when pkAtt is
				// null and a later preference supplies the attribute.
				definingAttribute = pkAtt;
				this.SelectedKey = true;
			}
			
			if (((definingAttribute == null) && (varDefinition.PreferDescriptionAttribute)))
			{
				definingAttribute = datt;
			}

			if (((definingAttribute == null) && varDefinition.PreferImageAttribute))
			{
				definingAttribute = iatt;
			}

			if (((definingAttribute == null) && (varDefinition.PreferAttributesBasedOnDomain != null)))
			{
				definingAttribute = candidateAttributes.FirstOrDefault((t) => ((t.BasedOn != null) && (t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey)));
			}
			
			if (((definingAttribute == null) && (varDefinition.PreferAttributesBasedOnDomain != null)))
			{
				// The second pass goes one level deeper: it loads each candidate's based-on object
				// and compares that object's own DomainBasedOn key with the preferred domain.
				definingAttribute = candidateAttributes.FirstOrDefault((t) =>
				{
					IDomainTypedObject domainTypedObject = (t.BasedOn != null) ? KBObject.Get(this.FormDesignerPart.Model, t.BasedOn.ObjKey) as IDomainTypedObject : null;
					return ((domainTypedObject != null) && (domainTypedObject.DomainBasedOn != null) && (domainTypedObject.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey));
				});
			}
			
			if ((definingAttribute != null))
			{
				this.CandidateInternalName = definingAttribute.Name;
                this.Field = definingAttribute.Name;
				this.BasedOn = definingAttribute.BasedOn;
				// The picked attribute's BasedOn is dereferenced here, so it must be non-null. Its
				// key also becomes the Attribute reference.
				this.Attribute = new KBObjectReference(definingAttribute.BasedOn.ObjKey);
			}
			else
			{
                this.CandidateInternalName = this.Source.ToString();
			}
		}
		
		/// <summary>
		/// True when Include is set or the slot is mandatory. This is the same inclusion rule that
		/// validation and ApplyTransformation apply.
		/// </summary>
		private bool WillBeIncluded()
		{
			return this.Include || !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((t) => (t.InternalName == this.LayoutSlotName))).Optional;
		}

	#region IGridVariableNode Members

		/// <summary>
		/// This node never adds itself to the selected grid, and it exposes no selected or key
		/// variable name.
		/// </summary>
		public bool ShowInSelectedGrid
		{
			get
			{
				return false;										
			}
		}

		public string SelectedVariableName
		{
			get
			{ 
				return null; 
			}
		}

		public string GridKeyVariableName
		{
			get
			{
				return null;
			}
		}

		string IGridVariableNode.InternalName
		{
			get { return this.InternalName; }
		}

		/// <summary>
		/// Name of the variable declared with id "Variable", as resolved by GetVariableNameFromId.
		/// </summary>
		public string VariableName
		{
			get
			{
				return this.GetVariableNameFromId("Variable");
			}
		}

		/// <summary>
		/// Returns grid load code, or an empty string. In a data provider grid with
		/// LoadFromDataProvider, it copies the same-named member, e.g. "&amp;Name =
		/// &amp;Item.Name". In a grid of the default type, for an attribute-based variable with
		/// LoadFromAttribute, it assigns the attribute, e.g. "&amp;Name = CustomerName". Each line
		/// ends with AppendLine's newline.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder sb = new StringBuilder();

			if (GridType == GridType_Enum.DataProviderGrid)
			{
				if (LoadFromDataProvider)
				{
					sb.AppendLine(string.Format("&{0} = &{1}.{0}", this.VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
				}
			}
			else if (GridType == default(GridType_Enum) && BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
			{
				if (LoadFromAttribute)
				{
					KBObjectReference objectReference = new KBObjectReference(BasedOn.ObjKey);
					sb.AppendLine(string.Format("&{0} = {1}", this.VariableName, objectReference.GetName(FormDesignerPart.Model)));
				}
			}			

			return sb.ToString();
		}

	#endregion

		/// <summary>
		/// Forwards the interface call to the node's own IsValid.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return this.IsValid();
		}
	
		public override int GetHelpPageId()
		{
			return 20899;
		}
	}
}
