/*
 * Binds one slot of a layout definition to a value taken from a variable, an attribute or a field
 * of an SDT, with the Source property choosing which. Settings live in the node's property bag
 * through GetPropertyValue and SetPropertyValue, and IsVisibleProperty and GetDefaultValue decide
 * which settings show and what they default to, based on Source and on any enclosing grid. During
 * generation, ApplyTransformation and ApplyTransformationToHtmlForm rewrite the layout XML nodes
 * that match the linked slot definition. AddControlsToTransformationMap records name
 * substitutions, and GetVariables yields the variables the node needs. Many members find the slot
 * definition by matching LayoutSlotName among the parent LayoutContentNode's layout elements, and
 * grid behaviour depends on the grandparent being a BaseGridNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Designer;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Language;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The VariableDef and ControlDef attributes declare the ids later passed to
	/// GetVariableNameFromId and GetControlNameFromId ("Variable", "RowSelectionVariable",
	/// "SelectionSummaryVariable", "ColumnsFilterSection", "SDTControlName"). Each id has a name
	/// pattern built from {InternalName}, such as S_{InternalName}.
	/// </summary>
	[VariableDef("Variable", VariableVisibilityType_Enum.VISIBLE, "{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Panel, ControlVisibilityType_Enum.VISIBLE, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.VISIBLE, "S_{InternalName}", true)]
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include")]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.VISIBLE, "SelectionSummary_{InternalName}", true)]
	[ControlDef("SDTControlName", ControlType_Enum.SDT, ControlVisibilityType_Enum.VISIBLE, "SDTLayoutVariable_{InternalName}", true)]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// Builds the display text from the bound value's name plus the slot. For example, with an
		/// included SDT source, an SDT named Customer, FieldSpecifier Address.City and
		/// LayoutSlotName Main, it gives "Customer.Address.City (Main)". A node with Include off
		/// gives "Not Included (Main)", and an empty slot name swaps the suffix for " (Invisible)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string name = "Not Included";
				if (Include)
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.SDT:
							// The dotted form needs both a resolvable SDT name and a
							// FieldSpecifier; otherwise it falls back to the base caption.
							if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
							{
								name = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
							}
							else
							{
								name = base.InternalCaption;
							}
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
							name = InternalName;
							break;
						case DynamicLayoutVariableSourceEnum.Attribute:
							if (Attribute != null)
							{
								name = Attribute.GetName(FormDesignerPart.Model);
							}
							else
							{
								// When no attribute has been chosen yet, a generic label is shown
								// instead of a name.
								name = "Attribute";
							}
							break;
						default:
							name = InternalName;
							break;
					}
				}
				if (string.IsNullOrEmpty(LayoutSlotName))
					return name + " (Invisible)";

				return name + " (" + LayoutSlotName + ")";
			}
		}

		/// <summary>
		/// Attribute and variable sources get a "not included" icon when the slot name is empty or
		/// WillBeIncluded is false. SDT sources always get the SDT icon, whatever their inclusion
		/// state.
		/// </summary>
		public override string ImageName 
		{
			get 
			{
				string imageName;
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (WillBeIncluded() && !string.IsNullOrEmpty(LayoutSlotName))
							imageName = "Attribute";
						else
							imageName = "NOT_INCLUDED_ATT";
						break;

					case DynamicLayoutVariableSourceEnum.SDT:
						imageName = "SDTVariable";
						break;

					default:
						if (WillBeIncluded() && !string.IsNullOrEmpty(LayoutSlotName))
							imageName = "Variable";
						else
							imageName = "NOT_INCLUDED_VAR";
						break;
				}
				return imageName;
			}
		}

		/// <summary>
		/// Name of the slot in the layout definition that this node fills. It is matched against
		/// the InternalName of the definition's children throughout the class, and an empty value
		/// means the node fills no slot, so the transformations skip it.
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
		/// IsVisibleProperty offers this toggle only when the linked slot is optional or not found.
		/// When it is off for an optional slot, the transformations remove the slot's XML and
		/// validation is skipped.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("LayoutSlotName"),
		NodePropertyDefinition,
		DefaultValue(true)]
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
		/// Chooses which property group (SDT, Variable or Attribute) applies. Its default is the
		/// parent LayoutContentNode's DefaultSource.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}
		
		/// <summary>
		/// Defaults through GetParentSDTAndLevel: the parent layout's BasedOnSDT if set, otherwise
		/// the grandparent grid's GridSDT.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[ReadOnly(true)]
		[NodePropertyDefinition(NotNull = true)]
		[Category("SDT Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		[Category("SDT Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition(NotNull = true)]
		public string Field
		{
			get { return GetPropertyValue<string>("Field"); }
			set { SetPropertyValue("Field", value); }
		}


		/// <summary>
		/// Defaults to Field, prefixed with the grid's SDT level name and a dot when there is one.
		/// For example, level Lines and Field Price give Lines.Price.
		/// </summary>
		[ReadOnly(true)]
		[NodePropertyDefinition(NotNull = true)]
		[Category("SDT Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}



		/// <summary>
		/// Gives the type of the generated variable for the Variable source. A Domain gives a
		/// domain-based variable; any other kind is resolved as an attribute by
		/// DefineVariableBasedOnBasedOnReference.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Variable Definition"),
		 NodePropertyDefinition]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}


		/// <summary>
		/// Read by ShouldLoadFromAttribute and AppendLoadEventInitializationCode, which emit an
		/// assignment from the based-on attribute outside data provider grids.
		/// </summary>
		[Category("Variable Definition"),
		 NodePropertyDefinition,
		 BaseDesignerNodeVisibleResolver("Source"),
		 BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		/// <summary>
		/// When set inside a data provider grid, AppendLoadEventInitializationCode loads the
		/// variable from the grid's data provider item.
		/// </summary>
		[Category("Variable Definition"),
		 NodePropertyDefinition,
		 BaseDesignerNodeDefaultValueResolver("OnParentChange"),
		 BaseDesignerNodeVisibleResolver("Source")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		[Category("Attribute Definition")]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		/// <summary>
		/// Builds a new empty dictionary on each call, so the node adds no extra grid control
		/// properties.
		/// </summary>
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			Dictionary<string, object> returnValue = new Dictionary<string, object>();
			return returnValue;
		}

		/// <summary>
		/// True only inside a BaseGridNode that asks for new row selection and when the node's data
		/// type is not flagged as unsupported for selection. DataType resolves the bound object
		/// through TypeInfo, and that happens only after the grid check passes.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode grid = GetParent<BaseGridNode>();
				if (grid != null && grid.ShouldGenerateNewRowSelection())
					return !EDBTypeHelper.IsSelectionUnsupportedDataType(this.DataType);

				return false;
			}
		}

		public string GridRowSelectionVariableName
		{
			get
			{
				return GetVariableNameFromId("RowSelectionVariable");
			}
		}
		public string SelectionSummaryVariableName
		{
			get
			{
				return GetVariableNameFromId("SelectionSummaryVariable");
			}
		}

		/// <summary>
		/// Each property group is shown only for its matching Source; any property not listed stays
		/// visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "SDT":
				case "Field":
				case "FieldSpecifier":
					return Source == DynamicLayoutVariableSourceEnum.SDT;

				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;

				case "Include":
					// A mandatory slot is rendered whatever Include says (see
					// ApplyTransformation), so the toggle is offered only for an optional slot or
					// one that cannot be found.
					var value = (LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
					return value == null || value.Optional;

				case "SelectedKey":
					BaseGridNode grid = GetParent<BaseGridNode>();
					// SelectedKey is meaningful only for columns inside a grid.
					return grid != null;
				
				case "LoadFromAttribute":
				case "LoadFromDataProvider":
				case "BasedOn":
				case "VariableName":
					return Source == DynamicLayoutVariableSourceEnum.Variable;

				default:
					return true;
			}
		}

		/// <summary>
		/// The return value is how the property bag learns whether a default was produced. The
		/// cases differ in which comparison they use.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			BaseGridNode grid;
			string sdtLevelName;
			switch (propertyName)
			{
				case "LoadFromAttribute":
				case "LoadFromDataProvider":
					grid = GetParent<BaseGridNode>();
					// The value is a boxed bool and never null, so this case always reports a
					// default, even when it is false.
					value = grid != null && grid.DataProvider != null;
					return value != null;

				// Defaults to true only when the related attribute's name appears in the primary
				// key of the root level of the grid's base transaction. Otherwise value stays null
				// and no default is reported.
				case "SelectedKey":
					LayoutGridNode gridNode = GetParent<LayoutGridNode>();
					Attribute relatedAtt = GetRelatedAttribute();
					if (relatedAtt != null && gridNode != null && gridNode.BaseTrn != null)
					{
						if ((gridNode.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction).Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
							value = true;
					}
					return value != null;

				case "Source":
					// A boxed enum is never null, so a default is always reported here.
					DynamicLayoutVariableSourceEnum result = (Parent as LayoutContentNode).DefaultSource;
					value = result;
					return value != null;

				case "Description":
					// No description default is computed for the SDT source, so value stays null.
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

				case "SDT":
					value = GetParentSDTAndLevel(this, out sdtLevelName);
					return value != null;

				case "FieldSpecifier":
					// Only the level name from the out parameter is used; the returned SDT
					// reference is discarded.
					GetParentSDTAndLevel(this, out sdtLevelName);
					if (!string.IsNullOrEmpty(sdtLevelName))
						value = sdtLevelName + "." + Field;
					else
						value = Field;
					return value != null;

				default:
					// For any other property value is still null, so the method returns true with
					// a null value.
					return value == null;
			}
		}

		/// <summary>
		/// Finds the attribute behind the node: the chosen attribute for the Attribute source, or
		/// the BasedOn attribute for the Variable source when BasedOn points to an attribute.
		/// Domains, SDT sources and a missing BasedOn give null.
		/// </summary>
		private Attribute GetRelatedAttribute()
		{
			var source = Source;
			if (source == DynamicLayoutVariableSourceEnum.Attribute)
			{
				return Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
			}
			else
			{
				if (source == DynamicLayoutVariableSourceEnum.Variable)
				{
					if (BasedOn != null)
					{
						if (BasedOn.BasedOn == BasedOnType.Attribute)
						{
							return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Reads from the supplied property bag rather than from the node's own properties. An
		/// attribute gives its contextual title; without one, the singular form of InternalName is
		/// used.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference attribute = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (attribute != null)
				return (attribute.GetKBObject(FormDesignerPart.Model) as Attribute).ContextualTitleProperty;

			return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object result;
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				result = ((Attribute)KBObject.Get(FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
			}
			else if (!string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				// Singularizes InternalName, then puts a space between each lowercase letter and
				// the uppercase letter after it. For example, "UnitPrice" becomes "Unit Price".
				result = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
			}
			else
			{
				// An empty string is not null, so a default is still reported when there is no
				// name.
				result = string.Empty;
			}

			return result;
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			return ValidateDataSource(output);
		}

		/// <summary>
		/// Skips the check for an excluded optional slot. Otherwise each source must have its
		/// defining property set; the first problem found is added as a warning and the method
		/// returns false.
		/// </summary>
		private bool ValidateDataSource(OutputMessages output)
		{
			bool mustValidate = true;

			if (!Include)
			{
				// A mandatory slot is still validated even with Include off, because its content
				// is rendered anyway.
				var optional = (LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				mustValidate = !optional.Optional;
			}

			if (!mustValidate)
				return true;

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Warning, new FormDesignerPosition(this)));
						return false;
					}
					// The generated variable name may hold only letters, digits and underscores.
					// For example, "Unit_Price2" passes and "Unit Price" fails.
					if (!Regex.IsMatch(VariableName, @"^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Warning, new FormDesignerPosition(this)));
						return false;
					}
					break;

				case DynamicLayoutVariableSourceEnum.SDT:
					if (string.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Warning, new FormDesignerPosition(this)));
						return false;
					}
					break;

				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Warning, new FormDesignerPosition(this)));
						return false;
					}
					break;
			}

			return true;
		}

		/// <summary>
		/// Rewrites the layout XML for the linked slot. For an excluded optional slot the matched
		/// nodes are removed; otherwise they are pointed at this node's value and given a label, a
		/// readonly flag in grids and the SDT control settings.
		/// </summary>
		public void ApplyTransformation(System.Xml.XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(LayoutSlotName))
				return;

			LayoutDefinitionVariableNode linkedNode =
						(LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			if (linkedNode.Optional && !Include)
			{
				var nodes = xml.SelectNodes(linkedNode.VariableXpathSearchExpression);
				// Matches are copied to a list first, so detaching nodes does not disturb
				// iteration over the SelectNodes result.
				List<System.Xml.XmlNode> processed = new List<System.Xml.XmlNode>();
				foreach (System.Xml.XmlNode node in nodes)
				{
					processed.Add(node);
				}
				foreach (System.Xml.XmlNode node in processed)
				{
					node.ParentNode.RemoveChild(node);
				}
			}
			else
			{
				var nodes = xml.SelectNodes(linkedNode.VariableXpathSearchExpression);
				foreach (System.Xml.XmlNode node in nodes)
				{
					// GetAttributeValue gives "&Name" for variable and SDT sources and the bare
					// attribute name for attribute sources.
					node.Attributes["attribute"].Value = GetAttributeValue();
					// Indexing Attributes by a missing name gives null, so labelCaption is created
					// before its value is set.
					if (node.Attributes["labelCaption"] == null)
					{
						System.Xml.XmlAttribute labelCaption = xml.OwnerDocument.CreateAttribute("labelCaption");
						node.Attributes.Append(labelCaption);
					}
					node.Attributes["labelCaption"].Value = Description;

					// A grandparent BaseGridNode means the node is a grid column, which is marked
					// readonly.
					if (Parent.Parent is BaseGridNode)
						WebLayoutHelper.SetProperty(node, "readonly", true.ToString());

					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						WebLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("SDTControlName"));
						// Inside a grid the specifier comes from GetFieldSpecifier, which adds
						// Item(0) inside collection levels; outside a grid the stored
						// FieldSpecifier is used as is.
						if (Parent.Parent is BaseGridNode)
							WebLayoutHelper.SetProperty(node, "fieldSpecifier", GetFieldSpecifier());
						else
							WebLayoutHelper.SetProperty(node, "fieldSpecifier", FieldSpecifier);
					}
				}
			}
		}

		/// <summary>
		/// Mirrors ApplyTransformation for the HTML form: it uses
		/// VariableHTMLXpathSearchExpression, the AttID attribute and capitalized property names,
		/// and sets no label caption.
		/// </summary>
		public void ApplyTransformationToHtmlForm(System.Xml.XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(LayoutSlotName))
				return;

			LayoutDefinitionVariableNode linkedNode =
						(LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			if (linkedNode.Optional && !Include)
			{
				List<System.Xml.XmlNode> processed;
				var nodes = htmlForm.SelectNodes(linkedNode.VariableHTMLXpathSearchExpression);
				processed = new List<System.Xml.XmlNode>();
				foreach (System.Xml.XmlNode node in nodes)
				{
					processed.Add(node);
				}
				foreach (System.Xml.XmlNode node in processed)
				{
					node.ParentNode.RemoveChild(node);
				}
			}
			else
			{
				var nodes = htmlForm.SelectNodes(linkedNode.VariableHTMLXpathSearchExpression);
				foreach (System.Xml.XmlNode node in nodes)
				{
					node.Attributes["AttID"].Value = GetAttributeValue();

					if (Parent.Parent is BaseGridNode)
						WebLayoutHelper.SetProperty(node, "ReadOnly", "True");

					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						WebLayoutHelper.SetProperty(node, "ControlName", GetControlNameFromId("SDTControlName"));
						if (Parent.Parent is BaseGridNode)
							WebLayoutHelper.SetProperty(node, "FieldSpecifier", GetFieldSpecifier());
						else
							WebLayoutHelper.SetProperty(node, "FieldSpecifier", FieldSpecifier);
					}
				}
			}
		}

		/// <summary>
		/// For example, a Variable source named Price gives "&amp;Price". An SDT source gives
		/// "&amp;" plus the SDT variable of the nearest SDT owner, either a grid or a layout. Any
		/// other source throws NotImplementedException.
		/// </summary>
		private string GetAttributeValue()
		{
			string sdtAttVar;
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.SDT:
					var level = CommonHelpers.GetParentSDTNode(this);
					sdtAttVar = string.Concat("&", GetVariableSDT(level));
					break;

				case DynamicLayoutVariableSourceEnum.Attribute:
					sdtAttVar = Attribute.GetName(FormDesignerPart.Model);
					break;

				case DynamicLayoutVariableSourceEnum.Variable:
					sdtAttVar = string.Concat("&", GetVariableNameFromId("Variable"));
					break;
				default:
					throw new NotImplementedException(Messages.LayoutVariableSourceNotSupported);
			}
			return sdtAttVar;
		}

		/// <summary>
		/// A BaseGridNode supplies its grid SDT variable; any other node is cast to
		/// LayoutContentNode.
		/// </summary>
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			string variableSDT;
			if (baseDesignerNode is BaseGridNode)
			{
				variableSDT = (baseDesignerNode as BaseGridNode).GridSDTVariableName();
			}
			else
			{
				variableSDT = (baseDesignerNode as LayoutContentNode).GetSDTVariableName();
			}
			return variableSDT;
		}

		/// <summary>
		/// Maps the slot definition's placeholder variable ("&amp;" plus the definition's Variable
		/// name) to the expression this node supplies, but only when the slot is used.
		/// Dictionary.Add throws on a duplicate key, so each placeholder can be mapped only once
		/// per map.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode linkedNode = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				if (!linkedNode.Optional || Include)
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Variable:
						case DynamicLayoutVariableSourceEnum.Attribute:
							variableNameMap.Add("&" + linkedNode.GetVariableNameFromId("Variable"), GetAttributeValue());
							break;

						case DynamicLayoutVariableSourceEnum.SDT:
							var parentSDTNode = CommonHelpers.GetParentSDTNode(this);
							string sdtAttVar = string.Concat("&", GetVariableSDT(parentSDTNode));

							// For example, with an SDT variable Items and FieldSpecifier Price, a
							// grid column maps to "&Items.CurrentItem.Price" and a form field maps
							// to "&Items.Price".
							if (Parent.Parent is BaseGridNode)
							{
								variableNameMap.Add("&" + linkedNode.GetVariableNameFromId("Variable"), string.Concat(sdtAttVar, ".CurrentItem.", FieldSpecifier));
							}
							else
							{
								variableNameMap.Add("&" + linkedNode.GetVariableNameFromId("Variable"), string.Concat(sdtAttVar, ".", FieldSpecifier));
							}
							// SDT sources also map the placeholder to this node's SDT control
							// name.
							varAsControlNameMap.Add("&" + linkedNode.GetVariableNameFromId("Variable"), GetControlNameFromId("SDTControlName"));
							break;
					}
				}
			}
		}

		/// <summary>
		/// Lazily yields up to three variables whose ids match the class's VariableDef attributes.
		/// The bound variable is yielded only for the Variable source; the row selection and
		/// selection summary variables copy the type of the bound value.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Variable variable = new Variable(varPart);
				DefineVariableBasedOnBasedOnReference(variable);
				yield return new FormVariable(variable, "Variable");
			}

			if (GenerateRowSelectionVariable)
			{
				Variable selectedColumn = new Variable(varPart);
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						// The attribute is fetched again by its entity key so the variable is
						// typed from the attribute itself.
						selectedColumn.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, Attribute.EntityKey) as Attribute;
						break;

					case DynamicLayoutVariableSourceEnum.Variable:
						DefineVariableBasedOnBasedOnReference(selectedColumn);
						break;

					case DynamicLayoutVariableSourceEnum.SDT:
						DefineVariableBasedOnBasedOnSDTITem(selectedColumn);
						break;
				}

				yield return new FormVariable(selectedColumn, "RowSelectionVariable");
			}

			BaseGridNode grid = GetParent<BaseGridNode>();
			if (grid != null && grid.ContainsGridItemInSummary(this))
			{
				Variable summaryVar = new Variable(varPart);
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						summaryVar.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, Attribute.EntityKey) as Attribute;
						break;

					case DynamicLayoutVariableSourceEnum.Variable:
						DefineVariableBasedOnBasedOnReference(summaryVar);
						break;

					case DynamicLayoutVariableSourceEnum.SDT:
						DefineVariableBasedOnBasedOnSDTITem(summaryVar);
						break;
				}

				yield return new FormVariable(summaryVar, "SelectionSummaryVariable");
			}
		}

		/// <summary>
		/// A Domain kind sets DomainBasedOn; every other kind is looked up as an attribute. BasedOn
		/// must be non-null here.
		/// </summary>
		public void DefineVariableBasedOnBasedOnReference(Jalnora.Genexus.Common.Variable var)
		{
			if (BasedOn.BasedOn == BasedOnType.Domain)
			{
				var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Domain;
			}
			else
			{
				var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
			}
		}

		/// <summary>
		/// Types the variable from the SDT item that FieldSpecifier names in the node's SDT.
		/// </summary>
		public void DefineVariableBasedOnBasedOnSDTITem(Jalnora.Genexus.Common.Variable var)
		{
			SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
			EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtItem);
		}

		/// <summary>
		/// Lets the slot definition pick an attribute from the data source. When one is picked, the
		/// node's candidate name, Field, BasedOn and Attribute all take it, and a key match by name
		/// sets SelectedKey. The grid flags then turn on loading from the attribute when the grid
		/// has a base transaction, and from the data provider when it has one.
		/// </summary>
		internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			Jalnora.SELDAZO.ObjectDesigner.AbstractAttribute inferencedAttribute;
			bool matchKeyByName;
			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out inferencedAttribute, out matchKeyByName);
			if (inferencedAttribute != null)
			{
				this.CandidateInternalName = inferencedAttribute.Name;
				this.Field = inferencedAttribute.Name;
				this.BasedOn = inferencedAttribute.BasedOn;
				this.Attribute = new KBObjectReference(inferencedAttribute.BasedOn.ObjKey);
				if (matchKeyByName)
				{
					this.SelectedKey = true;
				}
			}

			BaseGridNode grid = GetParent<BaseGridNode>();
			if (grid != null)
			{
				if (grid.BaseTrn != null)
					this.LoadFromAttribute = true;

				if (grid.DataProvider != null)
					this.LoadFromDataProvider = true;
			}
		}

		public string GetColumnFiltersSectionControlName()
		{
			return (string)GetControlNameFromId("ColumnsFilterSection");
		}

		public string GetEffectiveVariableName()
		{
			return VariableName;
		}

		/// <summary>
		/// True when Include is on or the linked slot is mandatory.
		/// </summary>
		private bool WillBeIncluded()
		{
			var optional = (LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			return Include || !optional.Optional;
		}

		/// <summary>
		/// The parent layout's BasedOnSDT wins and has an empty level. Otherwise the grandparent
		/// grid supplies GridSDT and LevelGridSDT. A node with no parent gives null and an empty
		/// level.
		/// </summary>
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if (node.Parent == null)
			{
				levelSDT = string.Empty;
				return null;
			}

			LayoutContentNode layoutNode = node.Parent as LayoutContentNode;
			if (layoutNode.BasedOnSDT != null)
			{
				levelSDT = string.Empty;
				return layoutNode.BasedOnSDT;
			}

			BaseGridNode gridNode = node.Parent.Parent as BaseGridNode;
			levelSDT = gridNode.LevelGridSDT;
			return gridNode.GridSDT;
		}

		/// <summary>
		/// Returns null for a null reference, an unresolved object or an object that is not an SDT.
		/// </summary>
		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			KBObject objSDT = null;
			if (objref != null)
			{
				objSDT = objref.GetKBObject(FormDesignerPart.Model);
				if (objSDT != null && objSDT is SDT)
				{
					return (SDT)objSDT;
				}
			}
			return null;
		}

		/// <summary>
		/// Walks the FieldSpecifier segments through the SDT structure from its root and prefixes
		/// "Item(0)." to each segment whose containing level is a collection. For example,
		/// Lines.Price where Lines is a collection gives "Lines" at step 0, then ".Item(0).Price",
		/// so the result is "Lines.Item(0).Price".
		/// </summary>
		private string GetFieldSpecifier()
		{
			SDT sdt = GetSDTFromReference(SDT);

			SDTStructurePart structure = sdt.Parts.Get<SDTStructurePart>();

			string[] levels = FieldSpecifier.Split(new char[] { '.' });

			StringBuilder sb = new StringBuilder();
			int lastLevel = 0;
			ISDTStructureItem item = structure.Root;
			for (int i = 0; i < levels.Length; i++)
			{
				var sdtLevel = item as SDTLevel;
				if (sdtLevel == null)
					break;

				string levelName = levels[i];
				if (i > 0)
				{
					sb.Append(".");
				}
				if (sdtLevel.IsCollection)
				{
					sb.Append(string.Concat("Item(0).", levelName));
				}
				else
				{
					sb.Append(levelName);
				}
				// Item names are compared case-insensitively and the first match is used; no match
				// throws WebPanelDesignerException.
				IEnumerable<Jalnora.Common.Helpers.Structure.IStructureItem> newLevelItems = from it in sdtLevel.Items
																							where it.Name.ToLowerInvariant() == levelName.ToLowerInvariant()
																							select it;

				if (newLevelItems.Count() <= 0)
				{
					throw new WebPanelDesignerException(string.Format(Messages.SDTItemIsNotDefined, levelName, sdt.Name));
				}

				item = newLevelItems.ElementAt(0) as ISDTStructureItem;
				lastLevel = i;
			}

			// A path that ends on a level rather than a leaf item gives null.
			if (item is SDTLevel)
				return null;

			// If the walk stopped early at a non-level item, lastLevel stays below the last
			// segment index and the result is null.
			if (lastLevel == levels.Length - 1)
				return sb.ToString();

			return null;
		}

		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme 
		{ 
			get { return new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(FormDesignerPart.Model, "Attribute_Grid"); }
		}

		/// <summary>
		/// The grid item display flags are constants: visible at every size, not shown in the
		/// selected grid, and with no selected or key variable names.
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
		/// True only when BasedOn is set, points to an attribute and LoadFromAttribute is on.
		/// </summary>
		public bool ShouldLoadFromAttribute()
		{
			return BasedOn != null &&
					BasedOn.BasedOn == BasedOnType.Attribute &&
					LoadFromAttribute;
		}

		public string VariableName
		{
			get { return GetVariableNameFromId("Variable"); }
		}

		/// <summary>
		/// In a data provider grid with LoadFromDataProvider on, it emits for example "&amp;Price =
		/// &amp;DPItem.Price", using the variable name on both sides. Otherwise, for non-SDT
		/// sources whose BasedOn is an attribute, it appends a CRLF then "&amp;Price = " and the
		/// attribute name. This branch reads BasedOn.BasedOn, so BasedOn must be set for non-SDT
		/// sources.
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			KBObjectReference objKeyFromBasedOn;
			if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && LoadFromDataProvider)
			{
				sb.AppendLine(string.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), gridNode.GetVariableNameFromId("DataProviderSdtItem")));
			}
			else if (Source != DynamicLayoutVariableSourceEnum.SDT &&
					BasedOn.BasedOn == BasedOnType.Attribute &&
					LoadFromAttribute &&
					grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
			{
				objKeyFromBasedOn = new KBObjectReference(this.BasedOn.ObjKey);
				sb.AppendFormat("\r\n&{0} = {1}", GetVariableNameFromId("Variable"), objKeyFromBasedOn.GetName(FormDesignerPart.Model));
			}
		}

		public eDBType DataType
		{
			get{ 
				return (this.TypeInfo).Type;
			}
		}

		/// <summary>
		/// Returns the attribute object, the BasedOn typed object, or, for any other source, the
		/// SDT item located by FieldSpecifier.
		/// </summary>
		public ITypedObject TypeInfo
		{
			get
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						return Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
					case DynamicLayoutVariableSourceEnum.Variable:
						return (ITypedObject)BasedOn.GetTypedObject(FormDesignerPart.Model);
					default:
						return (ITypedObject)CommonHelpers.GetSDTItem(this.GetSDTFromReference(SDT), FieldSpecifier);
				}
			}
		}

		/// <summary>
		/// For the SDT source inside a grid, only the leaf item name is appended after CurrentItem,
		/// not the full FieldSpecifier path. Outside a grid the result is an empty string.
		/// </summary>
		public string ValueExpression
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return (Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Name;
				}
				if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return "&" + VariableName;
				}
				else
				{
					SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
					var parentGrid = GetParent<BaseGridNode>();
					if (parentGrid != null)
					{
						return "&" + parentGrid.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdtItem.Name;
					}
					else
					{
						return string.Empty;
					}
				}
			}
		}

		/// <summary>
		/// Gives the attribute name or the variable name; the SDT source gives an empty string.
		/// </summary>
		public string EffectiveVarAttName
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return (Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Name;
				}
				if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return VariableName;
				}
				return string.Empty;
			}
		}

		public bool Readonly
		{
			get
			{
				return true;
			}
		}

		public string AggregationVariableName
		{
			get { return null; }
		}

		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			return IncludeAggregation_Enum.NONE;
		}

		public override int GetHelpPageId()
		{
			return 20899;
		}

		/// <summary>
		/// Explicit interface implementation that exposes the node's InternalName to grid code.
		/// </summary>
		string IGridItem.InternalName
		{
			get
			{
				return InternalName;
			}
		}

		/// <summary>
		/// Forwards to the base IsValid for callers that use the node through IValidateNode.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return IsValid();
		}
	}
}
