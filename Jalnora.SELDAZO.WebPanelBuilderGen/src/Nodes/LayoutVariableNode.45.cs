/*
 * Defines a designer node that fills one variable slot of a dynamic layout with a variable, a KB
 * attribute or a field of an SDT, chosen by Source. Its settings live in the node's property bag
 * through GetPropertyValue and SetPropertyValue. GetDefaultValue and IsVisibleProperty supply
 * defaults and decide which of those properties are shown for the current Source. At generation
 * time, ApplyTransformation and ApplyTransformationToHtmlForm rewrite or delete the XML elements
 * matched by the slot definition's XPath, AddControlsToTransformationMap records name
 * substitutions, and GetVariables yields the variables to declare. Several members find the slot
 * definition by matching LayoutSlotName against the InternalName of the parent layout's definition
 * children. When the grandparent is a grid, SDT paths go through CurrentItem or Item(0) and
 * controls become read-only.
 */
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
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Declares the ids that GetVariableNameFromId and GetControlNameFromId use below: "Variable",
	/// "RowSelectionVariable", "SelectionSummaryVariable" and "SDTControlName". Each has a name
	/// pattern built from InternalName. The two IconDef ids are the not-included icons returned by
	/// ImageName.
	/// </summary>
	[VariableDef("Variable", VariableVisibilityType_Enum.Standard, "{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Standard, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Standard, "SelectionSummary_{InternalName}", true)]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[ControlDef("SDTControlName", ControlType_Enum.ContextualSingleLineEdit,
						 ControlVisibilityType_Enum.Standard,
						 "SDTLayoutVariable_{InternalName}",
						 true)]
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true,
		CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include")]
	class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode,
														   IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// Builds "&lt;rendered item&gt; (&lt;slot&gt;)". For example, an SDT reference named
		/// Customers with FieldSpecifier Name in slot Address gives "Customers.Name (Address)". A
		/// node with no slot name gets " (Invisible)" instead of the slot part.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				// The caption is the variable to be rendered in this slot
				string varToRender;

				if (Include)
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Variable:
							varToRender = InternalName;
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							// Only the name of a resolvable SDT combined with a non-empty field
							// path is shown. Otherwise the caption falls back to the base caption.
							if (SDT != null && !String.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !String.IsNullOrEmpty(FieldSpecifier))
							{
								varToRender = String.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
							}
							else
							{
								varToRender = base.InternalCaption;
							}
							break;
						case DynamicLayoutVariableSourceEnum.Attribute:
							// An unset attribute reference shows the literal "Attribute" rather
							// than failing.
							varToRender = (Attribute == null) ? "Attribute" : Attribute.GetName(FormDesignerPart.Model);
							break;
						default:
							varToRender = InternalName;
							break;
					}
				}
				else
				{
					varToRender = ("Not Included");
				}

				if (String.IsNullOrEmpty(LayoutSlotName))
				{
					return (varToRender + " (Invisible)");
				}

				// The caption is the variable to be rendered in this slot + a placeholder name
				return (varToRender + " (" + LayoutSlotName + ")");
			}
		}

		/// <summary>
		/// Returns an icon key. SDT sources always get "SDTVariable", whether or not the slot is
		/// included. The other sources switch to a not-included icon when the slot is dropped or
		/// has no slot name.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						return ((WillBeIncluded() && !String.IsNullOrEmpty(LayoutSlotName)) ? "Attribute" : "NOT_INCLUDED_ATT");
					case DynamicLayoutVariableSourceEnum.SDT:
						return ("SDTVariable");
					default:
						return ((WillBeIncluded() && !String.IsNullOrEmpty(LayoutSlotName)) ? "Variable" : "NOT_INCLUDED_VAR");
				}
			}
		}

		/// <summary>
		/// Links this node to one slot of the layout definition. Every definition lookup compares
		/// this value with a child's InternalName, so an empty value makes the transformation
		/// methods skip the node.
		/// </summary>
		[NodePropertyDefinition, DefaultValue(""), ReadOnly(true)]
		public string LayoutSlotName
		{
			get { return (GetPropertyValue<string>("LayoutSlotName")); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Whether this property is shown is decided by IsVisibleProperty's "Include" case, which
		/// shows it only for optional slots.
		/// </summary>
		[NodePropertyDefinition, DefaultValue(true), BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		public bool Include
		{
			get { return (GetPropertyValue<bool>("Include")); }
			set { SetPropertyValue("Include", value); }
		}

		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get { return (GetPropertyValue<string>("Description")); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Selects which group of definition properties applies (Variable, SDT or Attribute). Its
		/// default comes from the parent layout's DefaultSource.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return (GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source")); }
			set { SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// The default is true only when the related attribute belongs to the primary key of the
		/// grid's base transaction root level (see GetDefaultValue).
		/// </summary>
		[NodePropertyDefinition,
			BaseDesignerNodeDefaultValueResolver(""),
			Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get { return (GetPropertyValue<bool>("SelectedKey")); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		#region SDT def

		/// <summary>
		/// The default is the SDT of the enclosing layout or grid, as returned by
		/// GetParentSDTAndLevel.
		/// </summary>
		[NodePropertyDefinition(NotNull = true),
			KBObjectReferenceSettings(typeof(SDT)),
			ReadOnly(true),
			BaseDesignerNodeVisibleResolver("Source"),
			BaseDesignerNodeDefaultValueResolver("OnParentChange"),
			Category("SDT Definition")]
		public KBObjectReference SDT
		{
			get { return (GetPropertyValue<KBObjectReference>("SDT")); }
			set { SetPropertyValue("SDT", value); }
		}

		[NodePropertyDefinition(NotNull = true),
			BaseDesignerNodeVisibleResolver("Source"),
			Category("SDT Definition")]
		public string Field
		{
			get { return (GetPropertyValue<string>("Field")); }
			set { SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// The default is the grid level path joined with Field. For example, level "Lines" with
		/// Field "Qty" gives "Lines.Qty". Without a level, it is just Field.
		/// </summary>
		[NodePropertyDefinition(NotNull = true),
			ReadOnly(true),
			BaseDesignerNodeVisibleResolver("Source"),
			BaseDesignerNodeDefaultValueResolver("Field"),
			Category("SDT Definition")]
		public string FieldSpecifier
		{
			get { return (GetPropertyValue<string>("FieldSpecifier")); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}
		#endregion

		#region Variable def

		/// <summary>
		/// The type source for a Variable slot. A Domain is used as a domain; any other BasedOn
		/// kind is treated as an attribute by DefineVariableBasedOnBasedOnReference.
		/// </summary>
		[NodePropertyDefinition,
			BaseDesignerNodeVisibleResolver("Source"),
			Category("Variable Definition")]
		public BasedOnReference BasedOn
		{
			get { return (GetPropertyValue<BasedOnReference>("BasedOn")); }
			set { SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// Read by ShouldLoadFromAttribute and AppendLoadEventInitializationCode. It defaults to
		/// true when the enclosing grid has a base transaction.
		/// </summary>
		[NodePropertyDefinition,
			BaseDesignerNodeVisibleResolver("Source"),
			BaseDesignerNodeDefaultValueResolver("OnParentChange"),
			Category("Variable Definition")]
		public bool LoadFromAttribute
		{
			get { return (GetPropertyValue<bool>("LoadFromAttribute")); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		/// <summary>
		/// Defaults to true when the enclosing grid has a data provider. It makes
		/// AppendLoadEventInitializationCode copy the value from the provider's SDT item.
		/// </summary>
		[NodePropertyDefinition,
			BaseDesignerNodeVisibleResolver("Source"),
			BaseDesignerNodeDefaultValueResolver("OnParentChange"),
			Category("Variable Definition")]
		public bool LoadFromDataProvider
		{
			get { return (GetPropertyValue<bool>("LoadFromDataProvider")); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		#endregion

		#region Attribute def

		[NodePropertyDefinition,
			BaseDesignerNodeVisibleResolver("Source"),
			KBObjectReferenceSettings(typeof(Attribute), AllowMissingObject = false, AllowNone = false),
			Category("Attribute Definition")]
		public KBObjectReference Attribute
		{
			get { return (GetPropertyValue<KBObjectReference>("Attribute")); }
			set { SetPropertyValue("Attribute", value); }
		}

		#endregion

		/// <summary>
		/// Returns a new, empty dictionary on each call.
		/// </summary>
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			return props;
		}

		/// <summary>
		/// Whether we should generate the RS variable for the future BC/WPs. 
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			// Needs an enclosing grid that asks for row selection, and a data type that supports
			// selection. DataType resolves TypeInfo, which is reached only after the grid checks
			// pass.
			get
			{
				BaseGridNode grid = GetParent<BaseGridNode>();

				if (grid != null && grid.ShouldGenerateNewRowSelection() && !EDBTypeHelper.IsSelectionUnsupportedDataType(DataType))
					return true;

				return false;
			}
		}

		public string GridRowSelectionVariableName { get { return GetVariableNameFromId("RowSelectionVariable"); } }

		public string SelectionSummaryVariableName { get { return GetVariableNameFromId("SelectionSummaryVariable"); } }
		#region IDynamicLayoutContentNode Members

		/// <summary>
		/// Properties not listed in the switch are always visible. The definition properties are
		/// visible only under their own Source.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode baseGridNode = GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "VariableName":
				case "BasedOn":
				case "LoadFromAttribute":
				case "LoadFromDataProvider":
					return (Source == DynamicLayoutVariableSourceEnum.Variable);
				case "Attribute":
					return (Source == DynamicLayoutVariableSourceEnum.Attribute);
				case "SDT":
				case "Field":
				case "FieldSpecifier":
					return (Source == DynamicLayoutVariableSourceEnum.SDT);
				case "Include":
					// Include is offered only for optional slots, so a required slot cannot be
					// switched off. If no definition child matches LayoutSlotName, the property
					// stays visible.
					LayoutDefinitionVariableNode layoutVarNode = (LayoutDefinitionVariableNode)((Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName));

					if (layoutVarNode == null)
					{
						return (true);
					}

					return (layoutVarNode.Optional);
				case "SelectedKey":
					// SelectedKey only makes sense inside a grid, so it is hidden elsewhere.
					return (baseGridNode != null);
			}

			return (true);
		}

		#endregion

		#region INodeGetDefaultValue Members

		/// <summary>
		/// For LoadFromAttribute, LoadFromDataProvider, SDT, FieldSpecifier and SelectedKey, the
		/// return value is true only when a value was produced. The remaining cases fall through to
		/// "value != null", which likewise returns true only when a default was set.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// value starts as null, so any property not handled below returns false with no
			// default.
			value = null;
			BaseGridNode gridNode = null;
			switch (propertyName)
			{
				case "Description":
					// An SDT source leaves Description null, so no default is reported for it.
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							value = GetDefaultDescriptionForAttribute(properties);
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
							value = GetDefaultDescriptionForVariable(properties);
							break;
					}
					break;
				case "LoadFromAttribute":
					gridNode = GetParent<BaseGridNode>();
					// The default is a boxed bool, true only when a grid ancestor with a base
					// transaction exists.
					value = (gridNode != null && gridNode.BaseTrn != null);
					return (value != null);
				case "LoadFromDataProvider":
					gridNode = GetParent<BaseGridNode>();
					value = (gridNode != null && gridNode.DataProvider != null);
					return (value != null);
				case "Source":
					value = (Parent as LayoutContentNode).DefaultSource;
					break;
				case "SDT":
					string levelSDT;
					// Only the SDT reference is needed here; the level path is ignored.
					value = GetParentSDTAndLevel(this, out levelSDT);
					return (value != null);
				case "FieldSpecifier":
					string levelSdt = string.Empty;
					// Only the level path is used here; the returned reference is ignored.
					GetParentSDTAndLevel(this, out levelSdt);
					if (!String.IsNullOrEmpty(levelSdt))
					{
						value = levelSdt + "." + Field;
					}
					else
					{
						value = Field;
					}
					return (value != null);
				case "SelectedKey":
					{
						// Compares by name against the primary key of the base transaction's root
						// level. A match yields true. Otherwise value stays null and no default is
						// reported.
						LayoutGridNode layoutGrid = GetParent<LayoutGridNode>();
						Attribute relatedAtt = GetRelatedAttribute();
						if (relatedAtt != null && layoutGrid != null && layoutGrid.BaseTrn != null)
						{
							Transaction trn = layoutGrid.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;
							if (((TransactionLevel)trn.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
							{
								value = true;
							}
						}
						return (value != null);
					}
			}

			return (value != null);
		}

		/// <summary>
		/// Resolves the KB attribute behind this slot: the Attribute reference itself, or a BasedOn
		/// that points to an attribute. SDT sources and domain-based variables return null.
		/// </summary>
		private Attribute GetRelatedAttribute()
		{
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					return Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;

				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
					{
						return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Attribute;
					}
					break;
			}

			return null;
		}

		/// <summary>
		/// Reads from the property bag being edited, not from this node's stored values, so the
		/// default follows pending changes. It prefers the attribute's contextual title and
		/// otherwise uses the singular form of InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference att = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (att != null)
			{
				return (att.GetKBObject(FormDesignerPart.Model) as Attribute).ContextualTitleProperty;
			}

			return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object description;

			// try to infer description from the datasource
			if ((properties.GetPropertyValue<BasedOnReference>("BasedOn") != null) &&
				(properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute))
			{
				description = ((Attribute)KBObject.Get(FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
			}
			// (if not the case) make it singular when possible
			else if (!String.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				// Inserts a space at each lowercase-to-uppercase boundary of the singular name.
				// For example, a singular result "CustomerName" becomes "Customer Name".
				description = System.Text.RegularExpressions.Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
			}
			// (if not the case) return an empty default description
			else
			{
				description = String.Empty;
			}
			return description;
		}

		#endregion

		#region IValidateData Members

		/// <summary>
		/// Node validation consists only of the data source check below.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			return (ValidateDataSource(output));
		}

		/// <summary>
		/// Reports at most one error and returns false on it. A slot that is excluded but optional
		/// passes without further checks.
		/// </summary>
		private bool ValidateDataSource(OutputMessages output)
		{
			bool validate = true;

			if (!Include)
			{
				// For an excluded slot, validate becomes true only when the slot is required. In
				// that case, leaving it out does not skip the checks below.
				validate = !((LayoutDefinitionVariableNode)((Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName))).Optional;
			}

			if (!validate)
			{
				return (true);
			}

			DynamicLayoutVariableSourceEnum source = this.Source;
			switch (source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					if (this.BasedOn == null)
					{
						output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return (false);
					}

					// Letters, digits and underscores only. For example, "Order_Date2" passes and
					// "Order Date" fails.
					if (!Regex.IsMatch(this.VariableName, @"^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(String.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return (false);
					}
					break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute != null) break;
					output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
					return (false);
				case DynamicLayoutVariableSourceEnum.SDT:
					// An SDT slot needs a field path. The SDT reference itself is not checked
					// here.
					if (String.IsNullOrEmpty(this.FieldSpecifier))
					{
						output.Add(new OutputError(String.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return (false);
					}
					break;
			}

			return (true);
		}

		#endregion

		#region IApplyTransformation Members


		/// <summary>
		/// Create the web layout xml based on this node type
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Rewrites the web layout XML for this slot. Nodes without a slot name leave the XML
			// untouched.
			if (string.IsNullOrEmpty(this.LayoutSlotName))
				return;

			LayoutDefinitionVariableNode layoutVarNode = (LayoutDefinitionVariableNode)(layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName));

			if (layoutVarNode.Optional && !Include)
			{
				// Matches are copied into a list before removal so the document is not changed
				// while the selected node list is being enumerated.
				var nodesToRemove = new List<XmlNode>();
				foreach (XmlNode xmln in xml.SelectNodes(layoutVarNode.VariableXpathSearchExpression))
				{
					nodesToRemove.Add(xmln);
				}

				foreach (var node in nodesToRemove)
				{
					node.ParentNode.RemoveChild(node);
				}
				return;
			}

			foreach (XmlNode node in xml.SelectNodes(layoutVarNode.VariableXpathSearchExpression))
			{
				// The bound value comes from GetAttributeValue, for example "&" plus the variable
				// name, or the attribute name.
				node.Attributes["attribute"].Value = GetAttributeValue();

				// change the description of the current grid element
				if (node.Attributes["labelCaption"] == null)
				{
					XmlAttribute descriptionProp = xml.OwnerDocument.CreateAttribute("labelCaption");
					node.Attributes.Append(descriptionProp);
				}
				node.Attributes["labelCaption"].Value = Description;

				// Inside a grid, the element is marked read-only.
				if (this.Parent.Parent is BaseGridNode)
					WebLayoutHelper.SetProperty(node, "readonly", (true).ToString());

				if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					WebLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("SDTControlName"));

					// Inside a grid, the field path is rewritten with Item(0) steps through
					// collection levels by GetFieldSpecifier. Outside a grid, FieldSpecifier is
					// used as is.
					if (this.Parent.Parent is BaseGridNode)
						WebLayoutHelper.SetProperty(node, "fieldSpecifier", GetFieldSpecifier());
					else
						WebLayoutHelper.SetProperty(node, "fieldSpecifier", this.FieldSpecifier);
				}
			}
		}

		/// <summary>
		/// Works like ApplyTransformation on the HTML form, but uses the HTML XPath, the AttID,
		/// ReadOnly, ControlName and FieldSpecifier names, and sets no label caption.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(this.LayoutSlotName))
				return;

			LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)(layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName));

			if (varDefinition.Optional && !Include)
			{
				var nodesToRemove = new List<XmlNode>();
				foreach (XmlNode xmlnode in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
				{
					nodesToRemove.Add(xmlnode);
				}

				foreach (var node in nodesToRemove)
				{
					node.ParentNode.RemoveChild(node);
				}
				return;
			}

			foreach (XmlNode node in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
			{
				node.Attributes["AttID"].Value = GetAttributeValue();

				if (this.Parent.Parent is BaseGridNode)
					WebLayoutHelper.SetProperty(node, "ReadOnly", "True");

				if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					WebLayoutHelper.SetProperty(node, "ControlName", GetControlNameFromId("SDTControlName"));

					if (this.Parent.Parent is BaseGridNode)
						WebLayoutHelper.SetProperty(node, "FieldSpecifier", GetFieldSpecifier());
					else
						WebLayoutHelper.SetProperty(node, "FieldSpecifier", this.FieldSpecifier);
				}
			}
		}

		/// <summary>
		/// Produces the expression bound to the control: "&amp;" plus this node's variable name,
		/// "&amp;" plus the SDT variable of the enclosing grid or layout, or the attribute's name.
		/// Other sources throw.
		/// </summary>
		private string GetAttributeValue()
		{
			string att;
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					att = "&" + GetVariableNameFromId("Variable"); ;
					break;

				case DynamicLayoutVariableSourceEnum.SDT:
					// The SDT variable belongs to the nearest grid or layout ancestor found by
					// GetParentSDTNode, not to this node.
					BaseDesignerNode node = CommonHelpers.GetParentSDTNode(this);
					att = "&" + GetVariableSDT(node);
					break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					att = Attribute.GetName(FormDesignerPart.Model);
					break;
				default:
					throw new NotImplementedException(Messages.LayoutVariableSourceNotSupported);
			}

			return att;
		}

		/// <summary>
		/// Returns the variable sdt assigned to the parent node or if it does not exists returns the sdt assigned to the form
		/// </summary>
		/// <returns></returns>
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			if (baseDesignerNode is BaseGridNode)
			{
				return (baseDesignerNode as BaseGridNode).GridSDTVariableName();
			}
			else
			{
				return (baseDesignerNode as LayoutContentNode).GetSDTVariableName();
			}
		}

		#endregion

		#region ILayoutDynamicNode Members

		/// <summary>
		/// Maps the slot definition's own variable name ("&amp;" plus the definition's "Variable"
		/// name) to what this node binds. Dictionary.Add throws on a duplicate key, so each slot
		/// may be added only once per map. Excluded optional slots add nothing.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap,
																		 Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(this.LayoutSlotName))
			{
				// locate variable in layout node
				LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)(layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName));

				// only add control if its optional and included or if it is required
				if (!varDefinition.Optional || (Include))
				{
					// if the source is a variable or attribute, we map the variable name
					if ((Source == DynamicLayoutVariableSourceEnum.Variable) || (Source == DynamicLayoutVariableSourceEnum.Attribute))
					{

						variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), GetAttributeValue());
					}
					// otherwise we map it to the var decendent control
					else if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						BaseDesignerNode parentSDTNode = CommonHelpers.GetParentSDTNode(this);
						string varSdt = "&" + GetVariableSDT(parentSDTNode);
						if (this.Parent.Parent is BaseGridNode)
							variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), varSdt + ".CurrentItem." + FieldSpecifier);
						else
							variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), varSdt + "." + FieldSpecifier);
						// SDT slots also map the definition variable to this node's SDT control
						// name, because no variable of their own is declared.
						varAsControlNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), GetControlNameFromId("SDTControlName"));
					}
				}
			}
		}

		/// <summary>
		/// A lazy iterator that yields up to three variables, tagged with the VariableDef ids. Only
		/// Variable sources get the main variable; SDT and Attribute slots bind existing data.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Variable v = new Variable(varPart);

				DefineVariableBasedOnBasedOnReference(v);

				yield return new FormVariable(v, "Variable");
			}

			if (GenerateRowSelectionVariable)
			{
				Variable rowSelectionVar = new Variable(varPart);
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					// The row selection variable takes its type from the same source as the slot:
					// the attribute, the BasedOn reference or the SDT item.
					rowSelectionVar.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Attribute;
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					DefineVariableBasedOnBasedOnReference(rowSelectionVar);
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					DefineVariableBasedOnBasedOnSDTITem(rowSelectionVar);
				}
				yield return new FormVariable(rowSelectionVar, "RowSelectionVariable");
			}

			BaseGridNode gridNode = GetParent<BaseGridNode>();
			// The summary variable is declared only when the enclosing grid lists this item in its
			// summary.
			if (gridNode != null && gridNode.ContainsGridItemInSummary(this))
			{
				Variable selectionsummaryvar = new Variable(varPart);
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					selectionsummaryvar.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Attribute;
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					DefineVariableBasedOnBasedOnReference(selectionsummaryvar);
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					DefineVariableBasedOnBasedOnSDTITem(selectionsummaryvar);
				}
				yield return new FormVariable(selectionsummaryvar, "SelectionSummaryVariable");
			}
		}

		/// <summary>
		/// Expects BasedOn to be set. A Domain sets DomainBasedOn; every other kind is looked up as
		/// an attribute.
		/// </summary>
		public void DefineVariableBasedOnBasedOnReference(Variable var)
		{
			if (this.BasedOn.BasedOn == BasedOnType.Domain)
			{
				var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
			}
			else
			{
				var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
			}
		}

		public void DefineVariableBasedOnBasedOnSDTITem(Variable var)
		{
			// Resolves the SDT item at FieldSpecifier and lets EDBTypeHelper copy its type onto
			// the variable.
			SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);
			EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtItem);
		}

		/// <summary>
		/// Lets the slot definition choose an attribute from the data source. The chosen attribute
		/// is copied into name, Field, BasedOn and Attribute. SelectedKey and the two load flags
		/// are only ever set to true here, never cleared.
		/// </summary>
		internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute selectedAttribute;
			bool isKey;
			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out selectedAttribute, out isKey);

			if (selectedAttribute != null)
			{
				this.CandidateInternalName = selectedAttribute.Name;
				this.Field = selectedAttribute.Name;
				this.BasedOn = selectedAttribute.BasedOn;
				this.Attribute = new KBObjectReference(selectedAttribute.BasedOn.ObjKey);
				if (isKey)
					this.SelectedKey = true;
			}

			BaseGridNode gridNode = GetParent<BaseGridNode>();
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

		public string GetEffectiveVariableName()
		{
			return VariableName;
		}

		#endregion

		#region Private Methods

		private bool WillBeIncluded()
		{
			// True when the slot is included, or when its definition is required, so a required
			// slot counts as present even if Include is false.
			return (Include || ((LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault
				(n => n.InternalName == this.LayoutSlotName)).Optional == false);
		}

		/// <summary>
		/// Return the parent sdt of a grid or layout
		/// </summary>
		/// <returns>the sdt reference</returns>
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			// A layout with BasedOnSDT wins and has an empty level. Otherwise the grandparent is
			// taken as a grid and gives its grid SDT and level path. A node without a parent gets
			// null.
			if (node.Parent != null)
			{
				LayoutContentNode parentLayoutNode = node.Parent as LayoutContentNode;
				//if parent is layout content, I can directly ask for the sdt reference, and level should'nt be defined.
				if (parentLayoutNode.BasedOnSDT != null)
				{
					levelSDT = string.Empty;
					return (KBObjectReference)parentLayoutNode.BasedOnSDT;
				}

				BaseGridNode gridNode = node.Parent.Parent as BaseGridNode;
				levelSDT = gridNode.LevelGridSDT;
				return (KBObjectReference)gridNode.GridSDT;
			}

			levelSDT = string.Empty;
			return null;
		}

		/// <summary>
		/// Gets an SDT instance from a reference
		/// </summary>
		/// <returns></returns>
		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			if (objref != null)
			{
				KBObject sdt = objref.GetKBObject(this.FormDesignerPart.Model);
				if (sdt != null && sdt is SDT)
					return (SDT)sdt;
			}
			return null;
		}

		/// <summary>
		/// Gets the final SDT's field specifier that will be included in the form.
		/// </summary>
		/// <returns></returns>
		private string GetFieldSpecifier()
		{
			SDT sdt = GetSDTFromReference(this.SDT);

			SDTStructurePart structure = sdt.Parts.Get<SDTStructurePart>();

			string[] splitFieldSpecifier = this.FieldSpecifier.Split(new char[] { '.' });
			StringBuilder strBuilder = new StringBuilder();
			int index = 0;
			ISDTStructureItem childItem = structure.Root;

			for (int i = 0; i < splitFieldSpecifier.Length && childItem is SDTLevel; i++)
			{
				SDTLevel level = childItem as SDTLevel;
				string field = splitFieldSpecifier[i];
				if (i > 0)
				{
					strBuilder.Append(".");
				}
				if (level.IsCollection)
				{
					strBuilder.Append(("Item(0)." + field));
				}
				else
				{
					strBuilder.Append(field);
				}

				IEnumerable<IStructureItem> item = ((StructureItem<SDTLevelEntity>)level).Items.Where(it => it.Name.ToLowerInvariant() == field.ToLowerInvariant());
				if (item.Count() <= 0)
				{
					// A segment with no matching item in its level throws instead of returning a
					// partial path.
					throw new WebPanelDesignerException(String.Format(Messages.SDTItemIsNotDefined, field, sdt.Name));
				}
				childItem = (ISDTStructureItem)item.ElementAt(0);
				index = i;
			}

			// A path that ends on a level rather than a field yields null.
			if (childItem is SDTLevel)
			{
				return (null);
			}

			// If a field is reached before the last segment, the loop stops early and the path is
			// rejected with null.
			if (index != (splitFieldSpecifier.Length - 1))
			{
				return (null);
			}

			return strBuilder.ToString();
		}

		#endregion

		string IGridItem.InternalName
		{
			get { return InternalName; }
		}

		bool IValidateNode.IsValid()
		{
			return IsValid();
		}

		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		/// <summary>
		/// Grid items of this node use the "Attribute_Grid" theme class.
		/// </summary>
		public ClassType Theme
		{
			get { return (new ClassType(FormDesignerPart.Model, "Attribute_Grid")); }
		}


		/// <summary>
		/// As a grid item, this node is always visible at every screen size.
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

		/// <summary>
		/// Never shown in the selected grid, so it has no selected or key variable names.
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
		/// True only for a variable based on an attribute whose LoadFromAttribute flag is set.
		/// </summary>
		public bool ShouldLoadFromAttribute()
		{
			return this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute;
		}

		public string VariableName
		{
			get { return GetVariableNameFromId("Variable"); }
		}

		/// <summary>
		/// Appends the grid load code for this slot. For example, a variable Price with a data
		/// provider item variable Item gives "&amp;Price = &amp;Item.Price".
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			// If explicitelly load from data provider we should generate the load for the grid
			if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && this.LoadFromDataProvider)
			{
				sb.AppendLine(String.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), gridNode.GetVariableNameFromId("DataProviderSdtItem")));
				return;
			}

			// SDT slots get their values from the SDT itself, so nothing is emitted for them.
			if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
			{
				return;
			}

			// Nothing is generated when BasedOn is not set. The variable is assigned from
			// the attribute of the same reference, which only makes sense in the context of a
			// transaction grid.
			if (this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute && grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
			{
				KBObjectReference trnRef = new KBObjectReference(this.BasedOn.ObjKey);

				sb.AppendFormat("\r\n&{0} = {1}", this.GetVariableNameFromId("Variable"), trnRef.GetName(this.FormDesignerPart.Model));
			}
		}

		/// <summary>
		/// Taken from TypeInfo, which resolves the attribute, the BasedOn type or the SDT item
		/// depending on Source.
		/// </summary>
		public eDBType DataType
		{
			get { return TypeInfo.Type; }
		}

		public ITypedObject TypeInfo
		{
			get
			{
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return this.BasedOn.GetTypedObject(this.FormDesignerPart.Model);
				}
				else
				{
					return (ITypedObject)CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), this.FieldSpecifier);
				}
			}
		}

		/// <summary>
		/// Inside a grid, an SDT source reads "&amp;&lt;grid SDT variable&gt;.CurrentItem.&lt;item
		/// name&gt;", using only the final item's name. Outside a grid, it returns an empty string.
		/// </summary>
		public string ValueExpression
		{
			get
			{
				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Name;
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return "&" + this.VariableName;
				}
				else
				{
					SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
					BaseGridNode baseGrid = GetParent<BaseGridNode>();
					if (baseGrid == null)
					{
						return string.Empty;
					}
					return "&" + baseGrid.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdtItem.Name;
				}
			}
		}

		/// <summary>
		/// SDT sources have no variable or attribute name of their own, so they return an empty
		/// string.
		/// </summary>
		public string EffectiveVarAttName
		{
			get
			{

				if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Name;
				}
				else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return VariableName;
				}
				else
				{
					return string.Empty;
				}
			}
		}

		/// <summary>
		/// Grid columns produced from this node are always read-only.
		/// </summary>
		public bool Readonly
		{
			get { return true; }
		}

		public string AggregationVariableName
		{
			get { return null; }
		}

		/// <summary>
		/// This node never takes part in aggregation.
		/// </summary>
		public Jalnora.SELDAZO.Common.IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			return Jalnora.SELDAZO.Common.IncludeAggregation_Enum.Never;
		}

		/// <summary>
		/// Returns a fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20899;
		}
	}
}
