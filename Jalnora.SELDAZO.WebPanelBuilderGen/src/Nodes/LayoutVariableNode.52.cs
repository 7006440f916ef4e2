/*
 * Represents one slot of a dynamic web layout, filled from one of three sources chosen by Source:
 * an attribute, a field of a structured data type (SDT), or a generated variable. Property values
 * live in the node's property bag, and IsVisibleProperty and GetDefaultValue decide which of them
 * the designer shows and what they start as. Before generation, the node validates its source. It
 * then rewrites the layout XML and the HTML form XML at the nodes that the matching
 * LayoutDefinitionVariableNode selects, or removes those nodes when the slot is optional and
 * excluded. It also records placeholder-to-expression mappings, yields the variables to declare,
 * and writes grid load code. Every lookup of the slot definition matches LayoutSlotName against
 * the definition children's InternalName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;

using Jalnora.Architecture.Common.Attributes;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Attributes;
using Jalnora.Common.Broker;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.XmlSchema;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.Common.Services;
using Jalnora.Core.UI.Services;
using Jalnora.SELDAZO.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Macros;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Macros;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Udm.Framework;
using Jalnora.Common.Framework.Expressions;
using System.ComponentModel;

using LanviRa.Resources;
using LanviRa.Resources.VisualLib;
using Jalnora.SELDAZO.ObjectDesigner.X;
using GxObjects = Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Attributes;
using Jalnora.SELDAZO.Common.Forms;
using Jalnora.SELDAZO.Common.Helpers.Xsd;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.Common.Templates;
using Jalnora.SELDAZO.Common.Traits;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Plugin;
using Jalnora.SELDAZO.ObjectDesigner.Rules;
using Jalnora.SELDAZO.ObjectDesigner.X.Consolidation;
using Jalnora.SELDAZO.ObjectDesigner.X.Consolidation.Serialization;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The Variable, RowSelectionVariable and SelectionSummaryVariable definitions and the
	/// SDTControlName control definition declare the ids that GetVariableNameFromId and
	/// GetControlNameFromId resolve below, with name patterns built from InternalName (for example
	/// S_{InternalName} for row selection). The NOT_INCLUDED_ATT and NOT_INCLUDED_VAR icon keys are
	/// the names ImageName returns for slots that won't be rendered.
	/// </summary>
	[IconDefAttribute("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[VariableDefAttribute("Variable", VariableVisibilityType_Enum.ALWAYS, "{InternalName}", true)]
	[IconDefAttribute("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	[VariableDefAttribute("SelectionSummaryVariable", VariableVisibilityType_Enum.ALWAYS, "SelectionSummary_{InternalName}", true)]
	[VariableDefAttribute("RowSelectionVariable", VariableVisibilityType_Enum.ALWAYS, "S_{InternalName}", true)]
	[ControlDef("SDTControlName", ControlType_Enum.READONLY, ControlVisibilityType_Enum.ALWAYS, "SDTLayoutVariable_{InternalName}", true)]
	[NodeDefinitionAttribute("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, CaptionProperties = @"LayoutSlotName:InternalName", ImageProperties = @"Source:Include")]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// The tree caption is built in two parts: a source-dependent label, then the slot name in
		/// parentheses. For example, an attribute CustomerName in slot Title gives "CustomerName
		/// (Title)", and an excluded node with no slot gives "Not Included (Invisible)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string caption = "";

				if (!Include)
					caption = "Not Included";
				else
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							caption = (Attribute != (KBObjectReference)null) ? Attribute.GetName(this.FormDesignerPart.Model) : "Attribute";
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							// The SDT caption falls back to the base caption unless there is an
							// SDT reference with a non-empty name and a FieldSpecifier. Otherwise
							// it reads "SdtName.Field.Path".
							if (SDT == (KBObjectReference)null || string.IsNullOrEmpty(SDT.GetName(this.FormDesignerPart.Model)) || string.IsNullOrEmpty(FieldSpecifier))
								caption = base.InternalCaption;
							else
								caption = string.Format("{0}.{1}", SDT.GetName(this.FormDesignerPart.Model), FieldSpecifier);
							break;
						default:
							// Variable sources and any other value show the node's InternalName.
							caption = InternalName;
							break;
					}
				}

				if (string.IsNullOrEmpty(LayoutSlotName))
					return caption + " (Invisible)";
				else
					return caption + " (" + LayoutSlotName + ")";
			}
		}
		
		/// <summary>
		/// Returns keys declared by the IconDef attributes on the class, or icon names for included
		/// sources. SDT sources always get the SDTVariable icon. Attribute and variable sources get
		/// the not-included icon when WillBeIncluded is false or no slot is assigned.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (Source)
				{
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        if (WillBeIncluded())
                        {
                            if (!string.IsNullOrEmpty(LayoutSlotName))
                                return "Attribute";
                            else
                                return "NOT_INCLUDED_ATT";
                        }
                        else
                            return "NOT_INCLUDED_ATT";
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					case DynamicLayoutVariableSourceEnum.Variable:
					default:
						if (WillBeIncluded())
						{
							if (!string.IsNullOrEmpty(LayoutSlotName))
								return "Variable";
							else
								return "NOT_INCLUDED_VAR";
						}
						else
							return "NOT_INCLUDED_VAR";
				}
			}
		}

		#region Properties
		/// <summary>
		/// Names the LayoutDefinitionVariableNode this node fills. It is matched with
		/// String.Equals, which is ordinal and case-sensitive. When empty, both transformations and
		/// the transformation map skip the node, and the caption shows "(Invisible)".
		/// </summary>
		[ReadOnly(true)]
		[NodePropertyDefinitionAttribute()]
		[DefaultValue("")]
		public string LayoutSlotName { get { return GetPropertyValue<string>("LayoutSlotName"); } set { SetPropertyValue("LayoutSlotName", value); } }

		/// <summary>
		/// Only matters when the slot definition is Optional. A mandatory slot is rendered and
		/// validated even if Include is false.
		/// </summary>
		[DefaultValue(true)]
		[NodePropertyDefinitionAttribute()]
		[BaseDesignerNodeVisibleResolverAttribute("LayoutSlotName")]
		public bool Include { get { return GetPropertyValue<bool>("Include"); } set { SetPropertyValue("Include", value); } }

		/// <summary>
		/// Becomes the labelCaption written into the layout XML. Its default comes from
		/// GetDefaultValue, based on the attribute title or the variable name.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[NodePropertyDefinitionAttribute()]
		public string Description { get { return GetPropertyValue<string>("Description"); } set { SetPropertyValue("Description", value); } }

		/// <summary>
		/// Selects which property group applies and how every generated name, expression and
		/// variable is built. Its default is the parent LayoutContentNode's DefaultSource.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[NodePropertyDefinitionAttribute()]
		public DynamicLayoutVariableSourceEnum Source { get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); } set { SetPropertyValue("Source", value); } }

		/// <summary>
		/// Visible only under a grid. It defaults to true when the related attribute is part of the
		/// grid base transaction's primary key, and InferPropertiesFromDatasource can also set it.
		/// </summary>
		[Description("Include In Selection Key")]
		[BaseDesignerNodeDefaultValueResolverAttribute("")]
		[NodePropertyDefinitionAttribute()]
		public bool SelectedKey { get { return GetPropertyValue<bool>("SelectedKey"); } set { SetPropertyValue("SelectedKey", value); } }
		#endregion

		#region SDT Properties
		/// <summary>
		/// Read-only. Its default comes from GetParentSDTAndLevel: the content node's BasedOnSDT,
		/// or else the enclosing grid's GridSDT.
		/// </summary>
		[BaseDesignerNodeVisibleResolverAttribute("Source")]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[NodePropertyDefinitionAttribute(NotNull = true)]
		[CategoryAttribute("SDT Definition")]
		[ReadOnly(true)]
		[KBObjectReferenceSettingsAttribute(typeof(GxObjects.SDT))]
		public KBObjectReference SDT { get { return GetPropertyValue<KBObjectReference>("SDT"); } set { SetPropertyValue("SDT", value); } }

		/// <summary>
		/// The SDT item name that the FieldSpecifier default is built from.
		/// </summary>
		[BaseDesignerNodeVisibleResolverAttribute("Source")]
		[CategoryAttribute("SDT Definition")]
		[NodePropertyDefinitionAttribute(NotNull = true)]
		public string Field { get { return GetPropertyValue<string>("Field"); } set { SetPropertyValue("Field", value); } }

		/// <summary>
		/// Dotted path of the item inside the SDT. It defaults to the grid level plus Field, so
		/// level Orders with Field Amount gives "Orders.Amount". With no level, it is just Field.
		/// </summary>
		[BaseDesignerNodeVisibleResolverAttribute("Source")]
		[BaseDesignerNodeDefaultValueResolverAttribute("Field")]
		[CategoryAttribute("SDT Definition")]
		[ReadOnlyAttribute(true)]
		[NodePropertyDefinitionAttribute(NotNull = true)]
		public string FieldSpecifier { get { return GetPropertyValue<string>("FieldSpecifier"); } set { SetPropertyValue("FieldSpecifier", value); } }
		#endregion
		
		#region Variable Properties
		/// <summary>
		/// Types the generated variables. A Domain kind sets DomainBasedOn, and any other kind is
		/// resolved as an attribute by ObjKey.
		/// </summary>
		[BaseDesignerNodeVisibleResolverAttribute("Source")]
		[CategoryAttribute("Variable Definition")]
		[NodePropertyDefinitionAttribute()]
		public BasedOnReference BasedOn { get { return GetPropertyValue<BasedOnReference>("BasedOn"); } set { SetPropertyValue("BasedOn", value); } }

		/// <summary>
		/// Along with an attribute-based BasedOn, this makes AppendLoadEventInitializationCode
		/// assign the attribute's value outside DataProvider grids.
		/// </summary>
		[BaseDesignerNodeVisibleResolverAttribute("Source")]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[CategoryAttribute("Variable Definition")]
		[NodePropertyDefinitionAttribute()]
		public bool LoadFromAttribute { get { return GetPropertyValue<bool>("LoadFromAttribute"); } set { SetPropertyValue("LoadFromAttribute", value); } }

		/// <summary>
		/// In a DataProvider grid, this makes the load code copy the value from the data provider's
		/// item variable.
		/// </summary>
		[BaseDesignerNodeVisibleResolverAttribute("Source")]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[CategoryAttribute("Variable Definition")]
		[NodePropertyDefinitionAttribute()]
		public bool LoadFromDataProvider { get { return GetPropertyValue<bool>("LoadFromDataProvider"); } set { SetPropertyValue("LoadFromDataProvider", value); } }
		#endregion

		#region Attribute Properties
		/// <summary>
		/// Used only when Source is Attribute. Validation requires it to be set.
		/// </summary>
		[BaseDesignerNodeVisibleResolverAttribute("Source")]
		[CategoryAttribute("Attribute Definition")]
		[NodePropertyDefinitionAttribute()]
		[KBObjectReferenceSettingsAttribute(typeof(GxObjects.Attribute), AllowMissingObject = false, AllowNone = false)]
		public KBObjectReference Attribute { get { return GetPropertyValue<KBObjectReference>("Attribute"); } set { SetPropertyValue("Attribute", value); } }
		#endregion

		/// <summary>
		/// Returns a new empty dictionary on each call, so this node adds no grid control
		/// properties.
		/// </summary>
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			Dictionary<string, object> propertiesDictionary = new Dictionary<string, object>();
			return propertiesDictionary;
		}

		/// <summary>
		/// True only inside a BaseGridNode that asks for new row selection, for a data type that
		/// supports selection, and when HasMultirrow returns true. The out flags are discarded.
		/// Reading DataType resolves TypeInfo, which loads the source object.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode parentGridNode = GetParent<BaseGridNode>();
			    if (parentGridNode != null && parentGridNode.ShouldGenerateNewRowSelection() && !EDBTypeHelper.IsSelectionUnsupportedDataType(this.DataType))
			    {
			        bool hasKeyAttributes, hasScrollable, hasMultirrow;
			        return parentGridNode.HasMultirrow(out hasKeyAttributes, out hasScrollable, out hasMultirrow);
			    }
			    return false;
			}
		}

		/// <summary>
		/// Resolves the name from the RowSelectionVariable definition declared on the class.
		/// </summary>
		public string GridRowSelectionVariableName
		{
			get { return GetVariableNameFromId("RowSelectionVariable"); }
		}

		/// <summary>
		/// Resolves the name from the SelectionSummaryVariable definition declared on the class.
		/// </summary>
		public string SelectionSummaryVariableName
		{
			get { return GetVariableNameFromId("SelectionSummaryVariable"); }
		}
			
		/// <summary>
		/// Each source shows only its own property group. SelectedKey appears only when there is a
		/// parent grid, and properties not listed are always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode gridNode = GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "FieldSpecifier":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "LoadFromAttribute":
				case "VariableName":
				case "LoadFromDataProvider":
					return Source == DynamicLayoutVariableSourceEnum.Variable;
				case "Include":
					// The as-cast yields null if no child matches or the match isn't a
					// LayoutDefinitionVariableNode. In that case Include stays visible, as it does
					// for optional slots.
					LayoutDefinitionVariableNode parent = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((BaseDesignerNode n) => String.Equals(n.InternalName, LayoutSlotName)) as LayoutDefinitionVariableNode;
					return ((parent == null) || parent.Optional);
				case "BasedOn":
					return this.Source == DynamicLayoutVariableSourceEnum.Variable;
				case "Field":
					return this.Source == DynamicLayoutVariableSourceEnum.SDT;
				case "SDT":
					return this.Source == DynamicLayoutVariableSourceEnum.SDT;
				case "SelectedKey":
					return gridNode != null;
				default:
					return true;
			}
		}

		/// <summary>
		/// Returning true means a default was supplied in value. For cases that break out of the
		/// switch, the final value != null makes the return true only when a value was set.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Starting from null lets the final value != null checks report whether any default
			// was produced.
			value = null;
			string levelSDT;
			switch (propertyName)
			{
				case "Source":
					value = (this.Parent as LayoutContentNode).DefaultSource;
					break;
				case "LoadFromDataProvider":
				case "LoadFromAttribute":
					BaseGridNode gridNode = GetParent<BaseGridNode>();
					// The value is always a boxed bool, so this case always reports a default,
					// even when it is false because there is no grid or no DataProvider.
					value = gridNode != null && gridNode.DataProvider != (KBObjectReference)null;
					return value != null;
				case "FieldSpecifier":
					levelSDT = string.Empty;
					// The level is non-empty only when the content node has no BasedOnSDT and the
					// default comes from the enclosing grid.
					GetParentSDTAndLevel(this, out levelSDT);
					if (!string.IsNullOrEmpty(levelSDT))
						value = levelSDT + "." + Field;
					else
						value = Field;
					// False only when there is no level and Field is null, because concatenating
					// with a non-empty level never yields null.
					return value != null;
				case "SDT":
					// Null when the node has no parent, in which case no default is supplied.
					value = GetParentSDTAndLevel(this, out levelSDT);
					return value != null;
				case "Description":
					// SDT sources get no description default, so GetDefaultValue returns false for
					// them.
					DynamicLayoutVariableSourceEnum varSource = Source;

					if (varSource == DynamicLayoutVariableSourceEnum.Attribute)
						value = GetDefaultDescriptionForAttribute(properties);
					else if (varSource == DynamicLayoutVariableSourceEnum.Variable)
						value = GetDefaultDescriptionForVariable(properties);
					break;
				case "SelectedKey":
					// Sets true only when the related attribute's name appears in the primary key
					// of the root level of the grid's base transaction. Otherwise value stays null
					// and no default is supplied.
					LayoutGridNode layoutGridNode = GetParent<LayoutGridNode>();
					Jalnora.Genexus.Common.Objects.Attribute relatedAtt = GetRelatedAttribute();
					if (relatedAtt != null && layoutGridNode != null && layoutGridNode.BaseTrn != (KBObjectReference)null)
					{
						Jalnora.Genexus.Common.Objects.Transaction trn = layoutGridNode.BaseTrn.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Transaction;
						if (trn.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
							value = true;
					}
					return value != null;
			}
			return value != null;
		}

		/// <summary>
		/// Attribute sources resolve the Attribute reference. Variable sources return an attribute
		/// only when BasedOn points to one. SDT and other sources have no related attribute.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
		{
			var source = this.Source;
			switch (source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					return Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				case DynamicLayoutVariableSourceEnum.Variable:
					if (this.BasedOn != null)
					{
						if (BasedOn.BasedOn == BasedOnType.Attribute)
							return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
					}
					return null;
				default:
					return null;
			}
		}

		/// <summary>
		/// Reads Attribute from the supplied property bag rather than the node, so values being
		/// edited are used. With no attribute, it falls back to the singular form of InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference att = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (att != (KBObjectReference)null)
			{
				return ((Jalnora.Genexus.Common.Objects.Attribute)att.GetKBObject(FormDesignerPart.Model)).ContextualTitleProperty;
			}
			return Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		/// <summary>
		/// Attribute-based variables use the attribute's ContextualTitleProperty. Otherwise the
		/// singularized InternalName gets a space between each lowercase letter and a following
		/// uppercase letter. For example, CustomerName becomes "Customer Name", while IDNumber
		/// stays unchanged because no lowercase letter precedes an uppercase one.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object defaultValue;
			BasedOnReference basedOn = properties.GetPropertyValue<BasedOnReference>("BasedOn");
			if (basedOn != null && basedOn.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute)
			{
				defaultValue = ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey)).ContextualTitleProperty;
			}
			else
			{
				string propValue = properties.GetPropertyValue<string>("InternalName");
				if (string.IsNullOrEmpty(propValue))
					defaultValue = string.Empty;
				else
					defaultValue = Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
			}

			return defaultValue;
		}

		/// <summary>
		/// Validation for this node consists only of the data source check.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			return ValidateDataSource(output);
		}

		/// <summary>
		/// An excluded slot whose definition is Optional passes without checks. A mandatory slot is
		/// validated even with Include false. Each failure adds one error, naming the slot and the
		/// parent's caption, and returns false at once, so only the first problem is reported.
		/// </summary>
		private bool ValidateDataSource(OutputMessages output)
		{
			bool isIncluded = true;
			if (!Include)
			{
				LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((BaseDesignerNode n) => String.Equals(n.InternalName, LayoutSlotName));
				isIncluded = !varDefinition.Optional;
			}
			if (!isIncluded)
				return true;

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (this.Attribute == (KBObjectReference)null)
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
				break;
				
				case DynamicLayoutVariableSourceEnum.SDT:
					if (String.IsNullOrEmpty(FieldSpecifier))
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
					else if (!Regex.IsMatch(VariableName, @"^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
				break;
			}
			return true;
		}

		/// <summary>
		/// Rendered slots have every node matched by VariableXpathSearchExpression rewritten.
		/// Optional slots with Include false have those nodes deleted, and an empty slot name
		/// leaves the XML untouched.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(
								(BaseDesignerNode n) => String.Equals(n.InternalName, LayoutSlotName));
				
				if (!varDefinition.Optional || Include)
				{
                    foreach (XmlNode node in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
                    {
						// Matched nodes must already carry an "attribute" attribute. Only
						// labelCaption is created when absent.
						node.Attributes["attribute"].Value = GetAttributeValue();
						if (node.Attributes["labelCaption"] == null)
						{
							XmlAttribute label = xml.OwnerDocument.CreateAttribute("labelCaption");
							node.Attributes.Append(label);
						}
						node.Attributes["labelCaption"].Value = this.Description;

						// A grid is detected by the grandparent node. Grid cells are forced
						// read-only, and bool.ToString writes "True".
						if (Parent.Parent is BaseGridNode)
							WebLayoutHelper.SetProperty(node, "readonly", true.ToString());

						if (Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							WebLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("SDTControlName"));

							// Inside a grid, the specifier is rewritten by GetFieldSpecifier with
							// Item(0) indexing for collection levels. Elsewhere, the stored
							// FieldSpecifier is written unchanged.
							if (Parent.Parent is BaseGridNode)
								WebLayoutHelper.SetProperty(node, "fieldSpecifier", GetFieldSpecifier());
							else
								WebLayoutHelper.SetProperty(node, "fieldSpecifier", FieldSpecifier);
						}
					}
				}
				else
				{
					// Matches are collected first and removed afterwards, so no node is detached
					// while the XPath result is still being enumerated.
					XmlNodeList variables = xml.SelectNodes(varDefinition.VariableXpathSearchExpression);
					List<XmlNode> nodesToRemove = new List<XmlNode>();
					foreach (XmlNode node in variables)
					{
						nodesToRemove.Add(node);
					}
					foreach (XmlNode node in nodesToRemove)
					{
						node.ParentNode.RemoveChild(node);
					}
				}
			}
		}
		/// <summary>
		/// Mirrors ApplyTransformation for the HTML form. It uses VariableHTMLXpathSearchExpression
		/// and the AttID, ReadOnly, ControlName and FieldSpecifier attributes, and writes no label
		/// caption.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(
								(BaseDesignerNode n) => String.Equals(n.InternalName, this.LayoutSlotName));

				if (!varDefinition.Optional || this.Include)
				{
					foreach (XmlNode node in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
					{
						node.Attributes["AttID"].Value = this.GetAttributeValue();

						if (this.Parent.Parent is BaseGridNode)
							WebLayoutHelper.SetProperty(node, "ReadOnly", "True");

						if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							WebLayoutHelper.SetProperty(node, "ControlName", GetControlNameFromId("SDTControlName"));

							if (this.Parent.Parent is BaseGridNode)
								WebLayoutHelper.SetProperty(node, "FieldSpecifier", GetFieldSpecifier());
							else
								WebLayoutHelper.SetProperty(node, "FieldSpecifier", this.FieldSpecifier);
						}
					}
				}
				else
				{
					XmlNodeList variables = htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression);
					List<XmlNode> nodesToRemove = new List<XmlNode>();
					foreach (XmlNode node in variables)
					{
						nodesToRemove.Add(node);
					}
					foreach (XmlNode node in nodesToRemove)
					{
						node.ParentNode.RemoveChild(node);
					}
				}
			}
		}

		/// <summary>
		/// Attribute sources yield the bare attribute name. SDT and variable sources yield an
		/// ampersand-prefixed variable name, for example "&amp;CustomerId", where the SDT variable
		/// is the one held by the nearest SDT parent node. Any other source throws
		/// NotImplementedException.
		/// </summary>
		private string GetAttributeValue()
		{
			string attValue = string.Empty;
			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					attValue = Attribute.GetName(FormDesignerPart.Model);
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					BaseDesignerNode parent = CommonHelpers.GetParentSDTNode(this);
					attValue = "&" + GetVariableSDT(parent);
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					attValue = "&" + this.GetVariableNameFromId("Variable");
					break;
				default:
					throw new NotImplementedException(LanviRa.Resources.Messages.LayoutVariableSourceNotSupported);
			}
			return attValue;
		}

		/// <summary>
		/// Grids supply their grid SDT variable name, and any other node is treated as a
		/// LayoutContentNode.
		/// </summary>
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			if (baseDesignerNode is BaseGridNode)
				return (baseDesignerNode as BaseGridNode).GridSDTVariableName();

			return (baseDesignerNode as LayoutContentNode).GetSDTVariableName();
		}

		/// <summary>
		/// Keys are the slot definition's own variable name with "&amp;", which is the placeholder
		/// in the layout template, and values are the real expressions. Dictionary.Add throws on an
		/// existing key, so each placeholder can be added only once to a given map.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault((BaseDesignerNode n) => String.Equals(n.InternalName, LayoutSlotName));

				if (!varDefinition.Optional || Include)
				{
					if (Source == DynamicLayoutVariableSourceEnum.Variable || Source == DynamicLayoutVariableSourceEnum.Attribute)
						variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), GetAttributeValue());
					else if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						BaseDesignerNode parent = CommonHelpers.GetParentSDTNode(this);
						string parentVariableValue = "&" + GetVariableSDT(parent);

						// For example, with definition variable Value, parent SDT variable Order
						// and FieldSpecifier Customer.Name, a grid maps "&Value" to
						// "&Order.CurrentItem.Customer.Name". Outside a grid, it maps to
						// "&Order.Customer.Name".
						if (base.Parent.Parent is BaseGridNode)
							variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), parentVariableValue + ".CurrentItem." + this.FieldSpecifier);
						else
							variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), parentVariableValue + "." + this.FieldSpecifier);

						varAsControlNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), GetControlNameFromId("SDTControlName"));
					}
				}
			}
		}

		//IVariableGenerator implementation
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// This is a lazy iterator that yields up to three variables, tagged with the ids
			// declared on the class. The main variable is produced only for variable sources. The
			// row selection and summary variables are typed from the source: attribute, BasedOn
			// reference or SDT item.
			if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(varPart);
				DefineVariableBasedOnBasedOnReference(variable);
				yield return new FormVariable(variable, "Variable");
			}

			if (GenerateRowSelectionVariable)
			{
				Jalnora.Genexus.Common.Variable rowSelectionVariable = new Jalnora.Genexus.Common.Variable(varPart);
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					rowSelectionVariable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					DefineVariableBasedOnBasedOnReference(rowSelectionVariable);
				}
				else if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					DefineVariableBasedOnBasedOnSDTITem(rowSelectionVariable);
				}
				yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
			}

            // The summary variable is added only when the parent grid lists this item in its
            // selection summary.
            BaseGridNode parentGridNode = GetParent<BaseGridNode>();
			if (parentGridNode != null && parentGridNode.ContainsGridItemInSummary(this))
			{
				Jalnora.Genexus.Common.Variable selectionSummaryVariable = new Jalnora.Genexus.Common.Variable(varPart);
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					selectionSummaryVariable.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					DefineVariableBasedOnBasedOnReference(selectionSummaryVariable);
				}
				else if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					DefineVariableBasedOnBasedOnSDTITem(selectionSummaryVariable);
				}
				yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
			}
		}

		/// <summary>
		/// The Domain kind sets DomainBasedOn. Every other kind is looked up by ObjKey and assigned
		/// as AttributeBasedOn.
		/// </summary>
		public void DefineVariableBasedOnBasedOnReference(Jalnora.Genexus.Common.Variable var)
		{
			if (this.BasedOn.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Domain)
				var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
			else
				var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
		}

		/// <summary>
		/// Finds the SDT item addressed by FieldSpecifier in the referenced SDT and leaves typing
		/// to EDBTypeHelper.
		/// </summary>
		public void DefineVariableBasedOnBasedOnSDTITem(Jalnora.Genexus.Common.Variable var)
		{
			Jalnora.Genexus.Common.Parts.SDT.SDTItem item = CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);
			EDBTypeHelper.DefineVariableBasedOnSDTITem(var, item);
		}

		/// <summary>
		/// The slot definition picks an attribute from the candidates. If it finds one, the
		/// internal name candidate, Field, BasedOn and the Attribute reference all come from it,
		/// with the reference sharing BasedOn's ObjKey. SelectedKey and the two load flags are only
		/// ever set to true here, never cleared.
		/// </summary>
		internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute att;
			bool isScKey;
			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out att, out isScKey);

			if (att != null)
			{
				CandidateInternalName = att.Name;
				Field = att.Name;
 				BasedOn = att.BasedOn;
				Attribute = new KBObjectReference(att.BasedOn.ObjKey);
                if (isScKey)
                    SelectedKey = true;
			}

			BaseGridNode grid = GetParent<BaseGridNode>();
			if (grid != null)
			{
				if (grid.BaseTrn != (KBObjectReference)null)
					LoadFromAttribute = true;
				if (grid.DataProvider != (KBObjectReference)null)
					LoadFromDataProvider = true;
			}
		}

		/// <summary>
		/// The effective name is the resolved Variable name.
		/// </summary>
		public String GetEffectiveVariableName()
		{
			return VariableName;
		}

        /// <summary>
        /// Same rule the transformations use: a slot renders when it is included or its definition
        /// is not Optional.
        /// </summary>
        private bool WillBeIncluded()
        {
			LayoutDefinitionVariableNode parent = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault((BaseDesignerNode n) => String.Equals(n.InternalName, LayoutSlotName));
			return Include || !parent.Optional;
        }

		/// <summary>
		/// The content node's BasedOnSDT wins, with an empty level. Otherwise the grandparent grid
		/// supplies both the SDT and its level path. A node without a parent gets null and an empty
		/// level.
		/// </summary>
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if (node.Parent == null)
			{
				levelSDT = string.Empty;
				return null;
			}

			LayoutContentNode layoutCont = node.Parent as LayoutContentNode;
			if (layoutCont.BasedOnSDT != (KBObjectReference)null)
			{
				levelSDT = string.Empty;
				return layoutCont.BasedOnSDT;
			}
			else
			{
				BaseGridNode gridLevel = node.Parent.Parent as BaseGridNode;
				levelSDT = gridLevel.LevelGridSDT;
				return gridLevel.GridSDT;
			}
		}

		/// <summary>
		/// Returns null for a null reference or when the resolved object is not an SDT.
		/// </summary>
		public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
		{
			KBObject sdtObject = null;
			if ((objref != (KBObjectReference)null))
			{
				sdtObject = objref.GetKBObject(FormDesignerPart.Model);
				if ((sdtObject != null) && (sdtObject is Jalnora.Genexus.Common.Objects.SDT))
					return (Jalnora.Genexus.Common.Objects.SDT)sdtObject;
			}
			return null;
		}

		/// <summary>
		/// Walks the dotted FieldSpecifier from the SDT root, adding "Item(0)." before each segment
		/// that sits inside a collection level. Names are compared case-insensitively. For example,
		/// with a non-collection root and a collection level Orders, "Orders.Amount" becomes
		/// "Orders.Item(0).Amount".
		/// </summary>
		private string GetFieldSpecifier()
		{
			Jalnora.Genexus.Common.Objects.SDT SDTObject = GetSDTFromReference(SDT);
			Jalnora.Genexus.Common.Parts.SDTStructurePart structurePart = SDTObject.Parts.Get<Jalnora.Genexus.Common.Parts.SDTStructurePart>();
			string[] specifiers = FieldSpecifier.Split('.');
			StringBuilder fieldSpecifierSplitted = new StringBuilder();
			int lastPos = 0;
            Jalnora.Genexus.Common.Parts.SDT.ISDTStructureItem item = structurePart.Root as Jalnora.Genexus.Common.Parts.SDT.ISDTStructureItem;
			int startPos = 0;

			// Stops when the segments run out or the current item is a leaf rather than a level.
			while ((startPos < specifiers.Length) && (item is Jalnora.Genexus.Common.Parts.SDT.SDTLevel))
			{
				Jalnora.Genexus.Common.Parts.SDT.SDTLevel level = item as Jalnora.Genexus.Common.Parts.SDT.SDTLevel;
				string name = specifiers[startPos];
				if (startPos > 0)
					fieldSpecifierSplitted.Append(".");
				
				if (level.IsCollection)
					fieldSpecifierSplitted.Append("Item(0)." + name);
				else
					fieldSpecifierSplitted.Append(name);
                var items = level.Items.Where(it => it.Name.ToLowerInvariant() == name.ToLowerInvariant());

                // A segment not found at its level raises WebPanelDesignerException, naming the
                // segment and the SDT.
                if (items.Count() <= 0)
					throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDTItemIsNotDefined, name, SDTObject.Name));
				else
					item = items.First() as Jalnora.Genexus.Common.Parts.SDT.ISDTStructureItem;

				lastPos = startPos;
				startPos += 1;
			}

			// Returns null when the path ends on a level instead of an item, or when a leaf was
			// reached before the last segment was consumed.
			if ((item is Jalnora.Genexus.Common.Parts.SDT.SDTLevel) || (lastPos != specifiers.Length - 1))
				return null;
			return fieldSpecifierSplitted.ToString();
		}

        #region ICommonGridNode Implementation

        public bool IsSelectedKey()
        {
            return this.SelectedKey;
        }

        /// <summary>
        /// Grid items always use the Attribute_Grid class.
        /// </summary>
        public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme
        {
            get { return new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.FormDesignerPart.Model, "Attribute_Grid"); }
        }

        #endregion
        #region IGridItem Members

        string IGridItem.InternalName
        {
			get { return InternalName; }
        }

        /// <summary>
        /// As a grid item, the node is always visible at every screen size.
        /// </summary>
        public bool Visible
        {
            get { return true; }
        }

        public bool ShowInExtraSmall
        {
            get { return true; }
        }

        public bool ShowInSmall
        {
            get { return true; }
        }

        public bool ShowInMedium
        {
            get { return true; }
        }

        public bool ShowInLarge
        {
            get { return true; }
        }

        #endregion

        #region ICommonGridNode Members

		/// <summary>
		/// This node never appears in a selected grid and exposes no selected or key variable
		/// names.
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
		/// Same three conditions as the attribute branch of the load code, without the grid type
		/// check.
		/// </summary>
		public bool ShouldLoadFromAttribute()
		{
			return this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute;
		}

		/// <summary>
		/// Resolved from the Variable definition id. ValidateDataSource regex-checks this name.
		/// </summary>
		public string VariableName
		{
			get { return GetVariableNameFromId("Variable"); }
        }

        #endregion

		/// <summary>
		/// Checked in order. The DataProvider copy wins and returns early; SDT sources stop there.
		/// An attribute-based variable then gets an assignment from the attribute outside
		/// DataProvider grids. For example, variable Amount and item variable DPItem give
		/// "&amp;Amount = &amp;DPItem.Amount". The DataProvider line ends with a newline, while the
		/// attribute line begins with one.
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && this.LoadFromDataProvider)
			{
				sb.AppendLine(string.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), gridNode.GetVariableNameFromId("DataProviderSdtItem")));
				return;
			}

			if (Source == DynamicLayoutVariableSourceEnum.SDT) //SDT cannot be loaded from the attribute nor variable, but loaded from its parent DataProvider
				return;

			if (this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute && grid_type != BaseGridNode.GridType_Enum.DataProviderGrid) //it is required to be based on an attribute to load its value from the trn
			{
				KBObjectReference att = new KBObjectReference(this.BasedOn.ObjKey);
				sb.AppendFormat("\r\n&{0} = {1}", this.GetVariableNameFromId("Variable"), att.GetName(FormDesignerPart.Model));
			}
		}

		#region IGridSDTVariableNode

		/// <summary>
		/// The type comes from whichever object TypeInfo resolves for the current source.
		/// </summary>
		public eDBType DataType
		{
			get { return TypeInfo.Type; }
		}

		/// <summary>
		/// Resolves the attribute object, the BasedOn typed object, or the SDT item addressed by
		/// FieldSpecifier.
		/// </summary>
		public ITypedObject TypeInfo
		{
			get
			{
                if (Source == DynamicLayoutVariableSourceEnum.Attribute)
                    return Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                else if (Source == DynamicLayoutVariableSourceEnum.Variable)
                    return BasedOn.GetTypedObject(FormDesignerPart.Model);
                else
				    return CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier) as ITypedObject;
			}
		}

		/// <summary>
		/// Attribute sources give the attribute name, and variable sources give "&amp;" plus the
		/// variable name. SDT sources give "&amp;GridSdtVar.CurrentItem.ItemName" using only the
		/// item's own name, and only under a grid. Otherwise the result is empty.
		/// </summary>
		public string ValueExpression
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
					return ((Jalnora.Genexus.Common.Objects.Attribute)Attribute.GetKBObject(FormDesignerPart.Model)).Name;
                }
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
					return "&" + VariableName;
				else
				{
					Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem = CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), this.FieldSpecifier);
					BaseGridNode parentNode = GetParent<BaseGridNode>();
					if (parentNode != null)
					{
						return "&" + parentNode.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdtItem.Name;
					}
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Like ValueExpression but without the ampersand, and SDT sources always yield an empty
		/// string.
		/// </summary>
		public string EffectiveVarAttName
		{
			get
			{
                if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				    return ((Jalnora.Genexus.Common.Objects.Attribute)Attribute.GetKBObject(FormDesignerPart.Model)).Name;
                else if (Source == DynamicLayoutVariableSourceEnum.Variable)
                    return VariableName;
                else
                    return string.Empty;
			}
		}

		/// <summary>
		/// Grid values from this node are always read-only.
		/// </summary>
		public bool Readonly
		{
			get { return true; }
		}

		#endregion

        public override int GetHelpPageId()
        {
            return 20899;
        }

		/// <summary>
		/// Explicit interface implementation that forwards to the node's own IsValid method.
		/// </summary>
		bool IValidateNode.IsValid()
		{ 
			return this.IsValid();
		}
    }
}
