/*
 * Models one slot of a layout-defined form as a value that can come from a knowledge-base
 * attribute, a declared variable or an item of an SDT. The Source property picks the branch in
 * nearly every member: captions and icons, default property values, validation, variable
 * declarations, load-event code and the expressions written into generated forms. Properties live
 * in the base node's property bag through GetPropertyValue and SetPropertyValue, so resolvers and
 * defaults act on that shared store. At generation time the slot's controls are located through
 * the matching LayoutDefinitionVariableNode (matched on LayoutSlotName) and are either rewritten
 * to point at this node's value or removed when an optional slot is left out.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Types.Layout;
using LanviRa.Resources;
using LanviRa.Utils;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Designer node that represents a grid layout dynamic variable
	/// It can be specified at design time:
	///		- Based on an attribute name: In this case the data type, size, decimals, description, etc. is taken from the attribute definition
	///		- Using its data type property (and optionally description, decimals, size): When creating a transaction based grid, this is useful
	///			to override the default deduction the grid variable has. In a data provider based grid, since there is no default deduction, there must
	///			be a way to define a variable
	/// </summary>
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include")]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Panel, ControlVisibilityType_Enum.HiddenProperties, "{InternalName}_ColumnsFilterSection", true)]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[VariableDef("Variable", VariableVisibilityType_Enum.HiddenProperties, "{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.HiddenProperties, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.HiddenProperties, "SelectionSummary_{InternalName}", true)]
	[ControlDef("SDTControlName", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.HiddenProperties, "SDTLayoutVariable_{InternalName}", true)]
	class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// Builds the designer caption from the value source, then appends the slot name or
		/// "(Invisible)" when no slot is set; for example an attribute source named Price in slot
		/// Amount gives "Price (Amount)", and an excluded node with an empty slot gives "Not
		/// Included (Invisible)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string sourceText = string.Empty;

				if (!Include)
				{
					sourceText = "Not Included";
				}
				else
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							// An attribute source without a chosen attribute still gets the
							// generic word "Attribute", so the caption is never empty.
							if (Attribute != null)
								sourceText = Attribute.GetName(this.FormDesignerPart.Model);
							else
								sourceText = "Attribute";
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							// Both the SDT name and the field specifier must be present to show
							// "Sdt.Field"; otherwise the base caption is used instead.
							if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(this.FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
								sourceText = string.Format("{0}.{1}", SDT.GetName(this.FormDesignerPart.Model), FieldSpecifier);
							else
								sourceText = base.InternalCaption;
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
						default:
							sourceText = InternalName;
							break;
					}
				}

				if (!string.IsNullOrEmpty(LayoutSlotName))
				{
					return string.Format("{0} ({1})", sourceText, LayoutSlotName);
				}
				else
				{
					return string.Format("{0} (Invisible)", sourceText);
				}
			}
		}

		/// <summary>
		/// Picks an icon key; the NOT_INCLUDED_* keys are the ones declared by the IconDef
		/// attributes on this class, and the other keys come from the base designer.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						// An attribute is shown as excluded either when the slot will not be
						// generated or when it has no slot to land in.
						if (!WillBeIncluded() || string.IsNullOrEmpty(LayoutSlotName))
						{
							return "NOT_INCLUDED_ATT";
						}
						return "Attribute";
					case DynamicLayoutVariableSourceEnum.SDT:
						// SDT sources always use the same icon, whatever Include or the slot hold.
						return "SDTVariable";
					case DynamicLayoutVariableSourceEnum.Variable:
					default:
						if (!WillBeIncluded())
						{
							return "NOT_INCLUDED_VAR";
						}
						if (!string.IsNullOrEmpty(LayoutSlotName))
						{
							return "Variable";
						}
						return "NOT_INCLUDED_VAR";
				}
			}
		}

		#region Properties
		/// <summary>
		/// Name of the slot defined in the layout form that should host the control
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
		/// Specify whether the variable should be included
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		public bool Include
		{
			get { return GetPropertyValue<bool>("Include"); }
			set { SetPropertyValue("Include", value); }
		}

		/// <summary>
		/// The description which is going to be shown in the html page, just above the control
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Specify whether this node will be based on an attribute or based on a variable
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}
		/// <summary>
		/// Specify whether the attribute corresponding to this layout should be included in a selection key or not
		/// </summary>
		[Description("Include In Selection Key")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		/// <summary>
		/// Specifies the SDT the variable or column comes from.
		/// </summary>
		[System.ComponentModel.Category("SDT Definition")]
		[KBObjectReferenceSettings(typeof(SDT))]
		[NodePropertyDefinition(NotNull = true)]
		[ReadOnly(true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		/// <summary>
		/// Bare SDT item name; FieldSpecifier takes its default from this property, and
		/// GetDefaultValue prefixes it with the grid's SDT level when there is one.
		/// </summary>
		[Category("SDT Definition")]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		public string Field
		{
			get { return GetPropertyValue<string>("Field"); }
			set { SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// Specifies the name of SDT item full qualified name (using . to separate levels) 
		/// </summary>
		[Category("SDT Definition")]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[ReadOnly(true)]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}

		/// <summary>
		/// The value specified in the 'Based On' variable node property which acts as the default value for the attribute or variable
		/// </summary>
		[Category("Variable Definition")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		/// <summary>
		/// When true, and BasedOn is an attribute, the load event assigns that attribute to the
		/// variable (see AppendLoadEventInitializationCode and ShouldLoadFromAttribute).
		/// </summary>
		[Category("Variable Definition")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		/// <summary>
		/// When true in a data-provider grid, the load event copies the same-named field of the
		/// data provider item into the variable.
		/// </summary>
		[Category("Variable Definition")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		/// <summary>
		/// Attribute used when Source is Attribute; its name becomes the control's attribute value
		/// and its type feeds TypeInfo.
		/// </summary>
		[Category("Attribute Definition")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}
		#endregion

		/// <summary>
		/// Contributes no grid-control properties; a new empty dictionary is returned on each call.
		/// </summary>
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return new System.Collections.Generic.Dictionary<string, object>();
		}

		/// <summary>
		/// A row-selection variable is only wanted under a grid that asks for new row selection,
		/// and only when the resolved data type is one the selection helper supports; reading
		/// DataType resolves TypeInfo, so the source object must be resolvable here.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			get
			{
				var grid = GetParent<BaseGridNode>();

				if (grid != null && grid.ShouldGenerateNewRowSelection() && !EDBTypeHelper.IsSelectionUnsupportedDataType(DataType))
					return true;
				return false;
			}
		}
		/// <summary>
		/// Name comes from the RowSelectionVariable declaration on this class, whose pattern is
		/// S_{InternalName}.
		/// </summary>
		public string GridRowSelectionVariableName
		{
			get { return GetVariableNameFromId("RowSelectionVariable"); }
		}

		/// <summary>
		/// Name comes from the SelectionSummaryVariable declaration, pattern
		/// SelectionSummary_{InternalName}.
		/// </summary>
		public string SelectionSummaryVariableName
		{
			get { return GetVariableNameFromId("SelectionSummaryVariable"); }
		}

		/// <summary>
		/// Hides properties that do not belong to the current Source, so each of the three sources
		/// shows only its own definition group in the property grid.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode grid = GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "VariableName":
				case "LoadFromAttribute":
				case "LoadFromDataProvider":
				case "BasedOn":
					return Source == DynamicLayoutVariableSourceEnum.Variable;
				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "Field":
				case "FieldSpecifier":
				case "SDT":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "Include":
					// Include is only editable for optional slots; the slot's definition is found
					// among the parent content node's layout definition children by matching
					// InternalName to LayoutSlotName.
					LayoutDefinitionVariableNode varDefinitionNode = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
					if (varDefinitionNode != null)
					{
						return varDefinitionNode.Optional;
					}
					// When no definition matches the slot name, Include stays visible.
					return true;
				case "SelectedKey":
					// The selection-key flag only makes sense when the node sits under a grid.
					return grid != null;
			}
			return true;
		}

		/// <summary>
		/// SDT, LoadFromAttribute, LoadFromDataProvider, FieldSpecifier and SelectedKey return true
		/// when a value was produced. Source and Description break out to the final return, which
		/// is true only when a value was produced.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "SDT":
					// The SDT default is inherited from the parent content node or the enclosing
					// grid; the level output is not needed here.
					value = GetParentSDTAndLevel(this, out string _);
					return value != null;
				case "LoadFromAttribute":
					BaseGridNode grid = GetParent<BaseGridNode>();
					// The value is a boxed bool and so is never null. This case therefore always
					// returns true, with false when the node is not under a grid or the grid has
					// no base transaction.
					value = (grid != null && grid.BaseTrn != null);
					return value != null;
				case "LoadFromDataProvider":
					BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
					// Same pattern as LoadFromAttribute: a boxed bool, so the default is produced
					// even when it is false.
					value = (parentGrid != null && parentGrid.DataProvider != null);
					return value != null;
				case "Source":
					// Default source is whatever the parent content node declares; being a boxed
					// enum it is never null, so the final return gives true.
					value = (this.Parent as LayoutContentNode).DefaultSource;
					break;
				case "FieldSpecifier":
					// Prefixes the field with the grid's SDT level, so a level "Lines" and Field
					// "Amount" give "Lines.Amount"; with no level the field is used as is.
					GetParentSDTAndLevel(this, out string levelSDT);
					if (!string.IsNullOrEmpty(levelSDT))
					{
						value = $"{levelSDT}.{Field}";
					} 
					else
						value = Field;
					return value != null;
				case "SelectedKey":
					// Defaults to true only when the related attribute is part of the primary key
					// of the root level of the grid's base transaction; otherwise value stays null
					// and the method returns false, leaving no default.
					LayoutGridNode gridNode = this.GetParent<LayoutGridNode>();
					Jalnora.Genexus.Common.Objects.Attribute relatedAtt = this.GetRelatedAttribute();
					if (relatedAtt != null && gridNode != null && gridNode.BaseTrn != null)
					{
						Transaction transaction = gridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;
						Jalnora.Genexus.Common.Parts.TransactionAttribute pkAtt = ((Jalnora.Genexus.Common.Parts.TransactionLevel)transaction.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name);
						if (pkAtt != null)
							value = true;
					}
					return value != null;
				case "Description":
					// SDT sources get no default description, so value stays null and false is
					// returned.
					DynamicLayoutVariableSourceEnum source = Source;
					if (source == DynamicLayoutVariableSourceEnum.Attribute)
						value = GetDefaultDescriptionForAttribute(properties);
					else if (source == DynamicLayoutVariableSourceEnum.Variable)
						value = GetDefaultDescriptionForVariable(properties);
					break;
			}

			return value != null;
		}

		/// <summary>
		/// Resolves the attribute behind this node: the chosen attribute for attribute sources, the
		/// BasedOn attribute for variables based on an attribute, and null for domain-based
		/// variables and SDT sources.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
		{
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn != null)
					{
						if (BasedOn.BasedOn == BasedOnType.Attribute)
						{
							return Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
						}
					}
					break;
			}
			return null;
		}

		/// <summary>
		/// Reads from the given property bag rather than this node's own properties, so the default
		/// reflects the values being resolved; with no attribute it falls back to the singular form
		/// of the internal name.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference attribReference = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (attribReference != null)
			{
				return (attribReference.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
			}
			return Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		/// <summary>
		/// Variable sources take the title of their BasedOn attribute; otherwise the internal name
		/// is singularised and split at lower-to-upper case changes.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object value = null;
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				value = ((Jalnora.Genexus.Common.Objects.Attribute)Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
			}
			else if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
				value = string.Empty;
			else
			{
				// The regex inserts a space between a lowercase letter and the following uppercase
				// one; for a singular result such as "UnitPrice" this gives "Unit Price".
				value = System.Text.RegularExpressions.Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
			}
			return value;
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			return ValidateDataSource(output);
		}

		/// <summary>
		/// Returns false after adding an error at the first problem found; checks are skipped only
		/// when the node is excluded and its slot is optional, so a required slot is validated even
		/// with Include set to false.
		/// </summary>
		private bool ValidateDataSource(OutputMessages output)
		{
			bool mustValidate = true;
			if (!Include)
			{
				var variableDefinition = (this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName)
					as LayoutDefinitionVariableNode;
				// The slot definition is expected to exist here; its Optional flag decides whether
				// an excluded node still needs a valid source.
				mustValidate = !variableDefinition.Optional;
			}

			if (!mustValidate)
				return true;

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName,
							(this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn == null)
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyBasedOn,
							LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}

					// Generated variable names may only hold ASCII letters, digits and
					// underscores; a name like "Total Amount" fails on the space.
					if (!System.Text.RegularExpressions.Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(string.Format(Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName,
							(this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					if (string.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new OutputError(string.Format(Messages.LayoutNodeMustSpecifyFieldSpecifier,
							LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
			}

			return true;
		}

		/// <summary>
		/// Rewrites the generated layout XML for this slot: every control matched by the slot
		/// definition's XPath is pointed at this node's value, or, when an optional slot is
		/// excluded, removed.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionVariableNode variableDefinition;
			List<XmlNode> controlsToRemove = new List<XmlNode>();

			// Nodes without a slot have nothing to place, so the XML is left untouched.
			if (string.IsNullOrEmpty(LayoutSlotName))
				return;

			variableDefinition = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
			// Required slots are always filled, even when Include is false.
			if (!variableDefinition.Optional || Include)
			{
				foreach (XmlNode control in xml.SelectNodes(variableDefinition.VariableXpathSearchExpression))
				{
					// The attribute value is an attribute name, "&" plus a variable name, or "&"
					// plus the parent SDT variable (see GetAttributeValue).
					control.Attributes["attribute"].Value = this.GetAttributeValue();

					//if we want to change the title of the grid, we should change the labelCaption attribute of the grid variable definition.
					if (control.Attributes["labelCaption"] == null)
					{
						// labelCaption may be missing from the template control, so it is created
						// before Description is written into it.
						XmlAttribute attribute = xml.OwnerDocument.CreateAttribute("labelCaption");
						control.Attributes.Append(attribute);
					}
					control.Attributes["labelCaption"].Value = this.Description;

					// Parent.Parent being a grid means this content node is a grid row, whose
					// cells are rendered read-only.
					if (this.Parent.Parent is BaseGridNode)
					{
						WebLayoutHelper.SetProperty(control, "readonly", true.ToString());
					}

					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						WebLayoutHelper.SetProperty(control, "controlName", this.GetControlNameFromId("SDTControlName"));

						// Inside a grid the specifier is rebuilt with Item(0) for collection
						// levels by GetFieldSpecifier; outside a grid the stored FieldSpecifier is
						// used unchanged.
						if (this.Parent.Parent is BaseGridNode)
							WebLayoutHelper.SetProperty(control, "fieldSpecifier", this.GetFieldSpecifier());
						else
							WebLayoutHelper.SetProperty(control, "fieldSpecifier", this.FieldSpecifier);
					}
				}
			}
			else
			{
				// Matched controls are gathered into a list first and removed afterwards, so the
				// removal does not run while the XPath selection is being enumerated.
				foreach (XmlNode control in xml.SelectNodes(variableDefinition.VariableXpathSearchExpression))
				{
					controlsToRemove.Add(control);
				}
				foreach (XmlNode control in controlsToRemove)
				{
					control.ParentNode.RemoveChild(control);
				}
			}
		}

		/// <summary>
		/// Mirrors ApplyTransformation for the HTML form: it uses the slot's HTML XPath, the AttID
		/// attribute and capitalised property names, and sets no label caption.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionVariableNode variableDefinition;
			List<XmlNode> controlsToRemove = new List<XmlNode>();

			if (string.IsNullOrEmpty(LayoutSlotName))
				return;

			variableDefinition = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
			if (!variableDefinition.Optional || Include)
			{
				foreach (XmlNode control in htmlForm.SelectNodes(variableDefinition.VariableHTMLXpathSearchExpression))
				{
					control.Attributes["AttID"].Value = this.GetAttributeValue();

					if (this.Parent.Parent is BaseGridNode)
						WebLayoutHelper.SetProperty(control, "ReadOnly", "True");

					if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						WebLayoutHelper.SetProperty(control, "ControlName", this.GetControlNameFromId("SDTControlName"));

						if (this.Parent.Parent is BaseGridNode)
							WebLayoutHelper.SetProperty(control, "FieldSpecifier", this.GetFieldSpecifier());
						else
							WebLayoutHelper.SetProperty(control, "FieldSpecifier", this.FieldSpecifier);
					}
				}
			}
			else
			{
				foreach (XmlNode control in htmlForm.SelectNodes(variableDefinition.VariableHTMLXpathSearchExpression))
				{
					controlsToRemove.Add(control);
				}
				foreach (XmlNode control in controlsToRemove)
				{
					control.ParentNode.RemoveChild(control);
				}
			}
		}

		/// <summary>
		/// Produces the expression a control binds to; for example a variable source whose
		/// generated name is Price gives "&amp;Price", and an unknown source throws
		/// NotImplementedException.
		/// </summary>
		private string GetAttributeValue()
		{
			string value;
			DynamicLayoutVariableSourceEnum source = this.Source;
			switch (source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					value = this.Attribute.GetName(this.FormDesignerPart.Model);
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					value = "&" + GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					value = "&" + GetVariableSDT(CommonHelpers.GetParentSDTNode(this));
					break;
				default:
					throw new NotImplementedException(Messages.LayoutVariableSourceNotSupported);
			}
			return value;
		}

		/// <summary>
		/// A grid supplies its grid SDT variable name; any other node is treated as a
		/// LayoutContentNode.
		/// </summary>
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			if (baseDesignerNode is BaseGridNode)
				return (baseDesignerNode as BaseGridNode).GridSDTVariableName();
			else
				return (baseDesignerNode as LayoutContentNode).GetSDTVariableName();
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
		/// Registers renames used when the layout template is applied: the template's own variable
		/// name (prefixed with "&amp;") maps to this node's value expression. Dictionary.Add throws
		/// ArgumentException if two nodes map the same template variable.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode variableDefinition = layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName) as LayoutDefinitionVariableNode;
				if (!variableDefinition.Optional || Include)
				{
					if (Source == DynamicLayoutVariableSourceEnum.Variable || Source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						variableNameMap.Add("&" + variableDefinition.GetVariableNameFromId("Variable"), this.GetAttributeValue());
					}
					else if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						BaseDesignerNode parentSDT = CommonHelpers.GetParentSDTNode(this);
						string parentSDTVariable = "&" + GetVariableSDT(parentSDT);

						if (this.Parent.Parent is BaseGridNode)
						{
							// Grid rows read the current item, so a parent SDT variable "&Orders"
							// with specifier "Total" maps to "&Orders.CurrentItem.Total"; outside
							// a grid it would map to "&Orders.Total".
							variableNameMap.Add("&" + variableDefinition.GetVariableNameFromId("Variable"), parentSDTVariable + ".CurrentItem." + FieldSpecifier);
						}
						else
						{
							variableNameMap.Add("&" + variableDefinition.GetVariableNameFromId("Variable"), parentSDTVariable + "." + FieldSpecifier);
						}
						// SDT slots also record the control name generated from the
						// SDTLayoutVariable_{InternalName} pattern, so the template variable can
						// be referred to as a control.
						varAsControlNameMap.Add("&" + variableDefinition.GetVariableNameFromId("Variable"), this.GetControlNameFromId("SDTControlName"));
					}
				}
			}
		}

		/// <summary>
		/// Specify the variable declaration information associated with this node (if any)
		/// </summary>
		/// <param name="varPart">The variables part the variables generated here should be added</param>
		/// <returns>The list of variables to be created</returns>
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			// Lazily yields up to three variables in a fixed order: the node's own variable
			// (variable source only), the row-selection variable, then the selection-summary
			// variable; each is typed to match the source.
			LayoutVariableNode varDefinitionNode = this;

			if (varDefinitionNode.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				// Only variable sources declare their own variable; attribute and SDT sources bind
				// to existing data.
				Variable variable = new Variable(varPart);
				varDefinitionNode.DefineVariableBasedOnBasedOnReference(variable);
				yield return new FormVariable(variable, "Variable");
			}

			if (varDefinitionNode.GenerateRowSelectionVariable)
			{
				Variable variable_aux = new Variable(varPart);

				if (varDefinitionNode.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					// The row-selection variable copies the type of the chosen attribute, resolved
					// by its entity key.
					variable_aux.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(varDefinitionNode.FormDesignerPart.Model, varDefinitionNode.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else if (varDefinitionNode.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					varDefinitionNode.DefineVariableBasedOnBasedOnReference(variable_aux);
				}
				else if (varDefinitionNode.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					varDefinitionNode.DefineVariableBasedOnBasedOnSDTITem(variable_aux);
				}

				yield return new FormVariable(variable_aux, "RowSelectionVariable");
			}

			var grid = varDefinitionNode.GetParent<BaseGridNode>();
			// A summary variable is declared only when the enclosing grid lists this node in its
			// selection summary.
			if (grid != null && grid.ContainsGridItemInSummary(varDefinitionNode))
			{
				Variable variable = new Variable(varPart);

				if (varDefinitionNode.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					variable.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(varDefinitionNode.FormDesignerPart.Model, varDefinitionNode.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else if (varDefinitionNode.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					varDefinitionNode.DefineVariableBasedOnBasedOnReference(variable);
				}
				else if (varDefinitionNode.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					varDefinitionNode.DefineVariableBasedOnBasedOnSDTITem(variable);
				}

				yield return new FormVariable(variable, "SelectionSummaryVariable");
			}
		}

		/// <summary>
		/// Any BasedOn kind other than Domain is treated as an attribute; the as-casts leave the
		/// base-on value null if the key resolves to another object type.
		/// </summary>
		public void DefineVariableBasedOnBasedOnReference(Jalnora.Genexus.Common.Variable var)
		{
			if (this.BasedOn.BasedOn != BasedOnType.Domain)
			{
				var.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}
			else
			{
				var.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
			}
		}

		public void DefineVariableBasedOnBasedOnSDTITem(Jalnora.Genexus.Common.Variable var)
		{
			// Finds the SDT item named by FieldSpecifier in the referenced SDT and copies its type
			// onto the variable.
			Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem = CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), FieldSpecifier);
			EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtItem);
		}

		/// <summary>
		/// The slot definition chooses the best matching attribute from the primary key,
		/// description, image and candidate attributes; the choice then fills Field, BasedOn and
		/// Attribute together so any Source can use it.
		/// </summary>
		internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute candidateAttribute;
			bool defaultForKey;
			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out candidateAttribute, out defaultForKey);

			if (candidateAttribute != null)
			{
				this.CandidateInternalName = candidateAttribute.Name;
				//specify that the variable is based on an attribute
				this.Field = candidateAttribute.Name;
				this.BasedOn = candidateAttribute.BasedOn;
				this.Attribute = new KBObjectReference(candidateAttribute.BasedOn.ObjKey);

				if (defaultForKey)
				{
					// SelectedKey is only ever set to true here, never cleared.
					this.SelectedKey = true;
				}
			}

			// Load flags follow the grid's data source: a base transaction enables loading from
			// the attribute, a data provider enables loading from its item; neither is reset to
			// false here.
			BaseGridNode grid = this.GetParent<BaseGridNode>();
			if (grid != null)
			{
				if (grid.BaseTrn != null)
				{
					this.LoadFromAttribute = true;
				}
				if (grid.DataProvider != null)
				{
					this.LoadFromDataProvider = true;
				}
			}
		}

		public string GetColumnFiltersSectionControlName()
		{
			// Name follows the ColumnsFilterSection declaration, pattern
			// {InternalName}_ColumnsFilterSection.
			return this.GetControlNameFromId("ColumnsFilterSection");
		}

		public string GetEffectiveVariableName()
		{
			return this.VariableName;
		}

		/// <summary>
		/// Same inclusion rule as validation and generation: included, or the slot is required; it
		/// relies on a slot definition matching LayoutSlotName.
		/// </summary>
		private bool WillBeIncluded()
		{
			return Include || !((this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName)
						 as LayoutDefinitionVariableNode).Optional;
		}


		/// <summary>
		/// Looks for an SDT first on the parent content node, whose SDT has no level, then on the
		/// grandparent grid, which also supplies the level path used for field specifiers; a node
		/// without a parent gets null and an empty level.
		/// </summary>
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if (node.Parent == null)
			{
				levelSDT = string.Empty;
				return null;
			}

			LayoutContentNode itemNode = node.Parent as LayoutContentNode;
			if (itemNode.BasedOnSDT != null)
			{
				levelSDT = string.Empty;
				return itemNode.BasedOnSDT;
			}

			var gridNode = node.Parent.Parent as BaseGridNode;
			levelSDT = gridNode.LevelGridSDT;
			return gridNode.GridSDT;
		}

		/// <summary>
		/// A null reference gives null, and so does a reference to an object that is not an SDT.
		/// </summary>
		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			KBObject kbob = null;

			if (objref != null)
			{
				kbob = objref.GetKBObject(this.FormDesignerPart.Model);
			}
			return kbob as SDT;
		}

		/// <summary>
		/// Walks the SDT structure along the dotted FieldSpecifier, matching names
		/// case-insensitively and prefixing each field found inside a collection level with
		/// Item(0). For example, with a non-collection root and "Lines" a collection level,
		/// "Lines.Amount" becomes "Lines.Item(0).Amount".
		/// </summary>
		private string GetFieldSpecifier()
		{
			SDT sdt = GetSDTFromReference(this.SDT);
			Jalnora.Genexus.Common.Parts.SDTStructurePart sdtPart = sdt.Parts.Get<Jalnora.Genexus.Common.Parts.SDTStructurePart>();
			var expressionresult = FieldSpecifier.Split(new char[] { '.' });
			StringBuilder expressionBuilder = new StringBuilder();
			int lastIndex = 0;
			var it = sdtPart.Root as Jalnora.Genexus.Common.Parts.SDT.ISDTStructureItem;

			for (int i = 0; i < expressionresult.Length && it is Jalnora.Genexus.Common.Parts.SDT.SDTLevel; i++)
			{
				var level = it as Jalnora.Genexus.Common.Parts.SDT.SDTLevel;
				string field = expressionresult[i];

				if (i > 0)
					expressionBuilder.Append(".");

				// Collection levels are addressed through their first item, so the expression
				// resolves to a single value in the row template.
				if (level.IsCollection)
				{
					expressionBuilder.Append("Item(0)." + field);
				}
				else
					expressionBuilder.Append(field);

				IEnumerable<Jalnora.Common.Helpers.Structure.IStructureItem> items = (level as Jalnora.Common.Helpers.Structure.StructureItem<Jalnora.Genexus.Common.Parts.SDT.SDTLevelEntity>).Items.Where(it1 => it1.Name.ToLowerInvariant() == field.ToLowerInvariant());

				// A path segment that matches no member of its level stops generation with a
				// WebPanelDesignerException naming the field and the SDT.
				if (items.Count() <= 0)
					throw new WebPanelDesignerException(string.Format(Messages.SDTItemIsNotDefined, field, sdt.Name));

				it = items.ElementAt(0) as Jalnora.Genexus.Common.Parts.SDT.ISDTStructureItem;
				lastIndex = i;
			}

			// A result is returned only when the walk consumed every segment and ended on a
			// non-level item; a path such as "Lines" that stops at a level gives null.
			if (!(it is Jalnora.Genexus.Common.Parts.SDT.SDTLevel) && lastIndex == expressionresult.Length - 1)
				return expressionBuilder.ToString();

			// returns null if it is not an SDT
			return null;
		}

		#region IGridItem Members


		/// <summary>
		/// Explicit IGridItem implementation that forwards to the node's own InternalName.
		/// </summary>
		string IGridItem.InternalName
		{
			get { return this.InternalName; }
		}

		#endregion
		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme
		{
			// Grid cells for this node always use the Attribute_Grid theme class.
			get { return new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.FormDesignerPart.Model, "Attribute_Grid"); }
		}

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

		/// <summary>
		/// All three must hold: a BasedOn set, based on an attribute, and LoadFromAttribute
		/// enabled.
		/// </summary>
		public bool ShouldLoadFromAttribute()
		{
			return (BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute);

		}

		public string VariableName
		{
			get { return GetVariableNameFromId("Variable"); }
		}

		/// <summary>
		/// Appends the load-event assignment for this column. With a variable generated as Price
		/// and a data provider item variable DPItem, a data-provider grid gets "&amp;Price =
		/// &amp;DPItem.Price" on its own line; SDT sources get nothing.
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, System.Text.StringBuilder sb)
		{
			if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && LoadFromDataProvider) { sb.AppendLine(string.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId( "Variable"), gridNode.GetVariableNameFromId( "DataProviderSdtItem"))); return; }
			if (Source == DynamicLayoutVariableSourceEnum.SDT)
				return;
			// Other grids assign the BasedOn attribute directly, for example "&Price = Price",
			// prefixed with a line break rather than ending in one.
			if (BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute && grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
			{
				KBObjectReference att = new KBObjectReference(this.BasedOn.ObjKey);
				sb.AppendFormat("\r\n&{0} = {1}", this.GetVariableNameFromId( "Variable"), att.GetName(this.FormDesignerPart.Model));
			}
		}

		/// <summary>
		/// Comes from TypeInfo, so it resolves the attribute, BasedOn or SDT item on each read.
		/// </summary>
		public Jalnora.Genexus.Common.eDBType DataType
		{
			get { return TypeInfo.Type; }
		}

		/// <summary>
		/// Attribute sources resolve the attribute, variable sources the BasedOn target, and SDT
		/// sources the item named by FieldSpecifier.
		/// </summary>
		public Jalnora.Genexus.Common.ITypedObject TypeInfo
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
					return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
					return this.BasedOn.GetTypedObject(this.FormDesignerPart.Model);
				else
				{
					return CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), FieldSpecifier) as ITypedObject;
				}
			}
		}

		/// <summary>
		/// Expression for the cell value: the attribute name, "&amp;" plus the variable name, or
		/// the grid SDT's current item field, for example "&amp;GridSdt.CurrentItem.Amount". It
		/// uses only the item's own name and is empty outside a grid.
		/// </summary>
		public string ValueExpression
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					Jalnora.Genexus.Common.Objects.Attribute att = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					return att.Name;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return "&" + this.VariableName;
				}
				else
				{
					Jalnora.Genexus.Common.Parts.SDT.SDTItem sdt_item = CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), FieldSpecifier);
					BaseGridNode gridNode = this.GetParent<BaseGridNode>();
					if (gridNode != null)
					{
						return "&" + gridNode.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdt_item.Name;
					}
					return string.Empty;
				}
			}
		}

		/// <summary>
		/// Like ValueExpression but without the "&amp;" prefix, and empty for SDT sources.
		/// </summary>
		public string EffectiveVarAttName
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					Jalnora.Genexus.Common.Objects.Attribute att = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					return att.Name;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return this.VariableName;
				}
				else
				{
					return string.Empty;
				}
			}
		}

		public bool Readonly
		{
			get { return true; }
		}

		public string AggregationVariableName
		{
			get { return null; }
		}

		#region  IGridVariableNode Members

		/// <summary>
		/// This column never takes part in aggregation.
		/// </summary>
		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			return IncludeAggregation_Enum.Dont_Include;
		}

		#endregion

		public override int GetHelpPageId()
		{
			return 20899;
		}
		
		#region IValidateNode Members

		/// <summary>
		/// Explicit IValidateNode implementation that forwards to the base node's IsValid.
		/// </summary>
		bool IValidateNode.IsValid()
		{
			return base.IsValid();
		}

		#endregion
	}
}
