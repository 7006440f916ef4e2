/*
 * Represents one variable slot of a dynamic layout in the designer, filled from an attribute, a
 * variable or an SDT field according to Source. Its properties live in the node's property bag
 * through GetPropertyValue and SetPropertyValue, while IsVisibleProperty and GetDefaultValue
 * decide which of them are shown and what they default to. When code is generated, the node finds
 * the slot definition whose InternalName equals LayoutSlotName, then either removes that slot's
 * XML nodes (the slot is optional and not included) or rewrites their attribute, label, read-only
 * and SDT properties. AddControlsToTransformationMap records the matching name substitutions, and
 * GetVariables yields the variables to declare. Many grid-item members return fixed values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Language;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The VariableDef and ControlDef attributes declare the ids "Variable",
	/// "RowSelectionVariable", "SelectionSummaryVariable" and "SDTControlName", with name patterns
	/// such as S_{InternalName}; the same ids are passed to GetVariableNameFromId and
	/// GetControlNameFromId further down. The two IconDef ids are the fallback images that
	/// ImageName returns.
	/// </summary>
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof (LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include")]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.NotVisibleAndPublic, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.NotVisibleAndPublic, "S_{InternalName}", true)]
	[VariableDef("Variable", VariableVisibilityType_Enum.NotVisibleAndPublic, "{InternalName}", true)]
	[ControlDef("SDTControlName", ControlType_Enum.Text, ControlVisibilityType_Enum.NotVisibleAndPublic, "SDTLayoutVariable_{InternalName}", true)]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// Builds the caption in two parts: a base text taken from the source, then a suffix that
		/// is either the slot name in parentheses or "(Invisible)" when there is no slot. Example:
		/// Include true, Source SDT named Customer, FieldSpecifier Name and slot Title give
		/// "Customer.Name (Title)"; Include false with an empty slot gives "Not Included
		/// (Invisible)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string str = null;
				if (!Include)
				{
					str = "Not Included";
				}
				else
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							{
								if (Attribute != null)
								{
									str = Attribute.GetName(FormDesignerPart.Model);
								}
								else
								{
									str = "Attribute";
								}
								break;
							}
						case DynamicLayoutVariableSourceEnum.SDT:
							{
								// Uses the base caption unless the SDT reference, its name and the
								// field specifier are all present.
								if (SDT == null || string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) || string.IsNullOrEmpty(FieldSpecifier))
									str = base.InternalCaption;
								else
									str = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
								break;
							}
						default:
							{
								str = InternalName;
								break;
							}
					}
				}
				if (!string.IsNullOrEmpty(LayoutSlotName))
				{
					return str + " (" + LayoutSlotName + ")";
				}
				return str + " (Invisible)";
			}
		}
		/// <summary>
		/// An SDT source always shows the SDT image, whether or not it is included. Attribute and
		/// variable sources get their normal image only when WillBeIncluded is true and a slot name
		/// is set; otherwise they get the NOT_INCLUDED icons declared on the class.
		/// </summary>
		public override string ImageName
		{
			get
			{
				DynamicLayoutVariableSourceEnum source = Source;

				switch (source)
				{
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (WillBeIncluded() && !string.IsNullOrEmpty(LayoutSlotName))
						{
							return "Attribute";
						}
						else
						{
							return "NOT_INCLUDED_ATT";
						}
				}
				// Reached for the Variable source and for any other value that is neither SDT nor
				// Attribute.
				if (WillBeIncluded())
				{
					if (!string.IsNullOrEmpty(LayoutSlotName))
					{
						return "Variable";
					}
				}
				return "NOT_INCLUDED_VAR";
			}
		}
		/// <summary>
		/// Read-only in the grid. Its value is matched against the InternalName of the layout
		/// definition's children to find this node's slot definition. When it is empty,
		/// ApplyTransformation, ApplyTransformationToHtmlForm and AddControlsToTransformationMap
		/// return without doing anything.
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
		/// Whether this property is shown is decided by the "Include" case of IsVisibleProperty.
		/// That case shows it only for optional slots, or when no slot definition matches.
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
		/// The default is supplied by GetDefaultValue, which bases it on the attribute or variable.
		/// The value is written as labelCaption by ApplyTransformation.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}
		/// <summary>
		/// Chooses which property group applies. IsVisibleProperty shows only the SDT, Variable or
		/// Attribute group to match it, and most members below switch on it. The default is the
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
		/// Shown only inside a grid. It defaults to true when the related attribute is part of the
		/// primary key of the grid's base transaction.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Include In Selection Key")]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		#region Sdt Definition

		/// <summary>
		/// The default comes from GetParentSDTAndLevel: the parent content's BasedOnSDT, or else
		/// the enclosing grid's GridSDT.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[Category("SDT Definition")]
		[ReadOnly(true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		[Category("SDT Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public string Field
		{
			get { return GetPropertyValue<string>("Field"); }
			set { SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// A dot-separated path into the SDT. Its default joins the grid level to Field; for
		/// example, level "Lines" and Field "Qty" give "Lines.Qty".
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[Category("SDT Definition")]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}

		#endregion

		#region Variable Definition

		/// <summary>
		/// For the Variable source it types the generated variable as a domain or an attribute (see
		/// DefineVariableBasedOnBasedOnReference). It is also tested by ShouldLoadFromAttribute and
		/// AppendLoadEventInitializationCode.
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
		/// The default is true only when the parent grid has a DataProvider; GetDefaultValue uses
		/// the same test for both load flags.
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

		[Category("Variable Definition")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}
		#endregion
		#region Attribute Definition
		/// <summary>
		/// For the Attribute source, its name is written into the generated XML, and its KB object
		/// supplies DataType and ValueExpression.
		/// </summary>
		[Category("Attribute Definition")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[BaseDesignerNodeVisibleResolver("Source")]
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
		#endregion
		/// <summary>
		/// Returns an empty dictionary, so this node adds no extra grid control properties.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// True only inside a grid that asks for new row selection, whose data type supports
		/// selection, and whose HasMultirrow reports true. The three out flags from HasMultirrow
		/// are not used here.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				BaseGridNode grid;
				grid = GetParent<BaseGridNode>();
				if (grid != null && grid.ShouldGenerateNewRowSelection() && !Jalnora.SELDAZO.ObjectDesigner.EDBTypeHelper.IsSelectionUnsupportedDataType(DataType))
				{
					bool listOfSelectedFoundInSummary;
					bool listOfSelectedEvenWithoutCollectionBound;
					bool listOfSelected;
					return grid.HasMultirrow(out listOfSelectedFoundInSummary, out listOfSelectedEvenWithoutCollectionBound, out listOfSelected);
				}

				return false;
			}
		}

		public string GridRowSelectionVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetVariableNameFromId("RowSelectionVariable"); }
		}

		public string SelectionSummaryVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetVariableNameFromId("SelectionSummaryVariable"); }
		}

		/// <summary>
		/// Answers visibility for the property grid. The SDT, Variable and Attribute groups each
		/// follow Source, and any property not listed is visible.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode grid = this.GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "FieldSpecifier":
				case "Field":
				case "SDT":
					return (Source == DynamicLayoutVariableSourceEnum.SDT);
				case "BasedOn":
				case "VariableName":
				case "LoadFromAttribute":
				case "LoadFromDataProvider":
					return (Source == DynamicLayoutVariableSourceEnum.Variable);
				case "Attribute":
					return (Source == DynamicLayoutVariableSourceEnum.Attribute);
				case "Include":
					// Finds this node's slot definition among the layout definition's children by
					// LayoutSlotName, so that Include can be offered only for optional slots.
					LayoutDefinitionVariableNode def = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
					if (def != null)
						return def.Optional;
					return true;
				case "SelectedKey":
					return grid != null;

				default:
					return true;
			}
		}

		/// <summary>
		/// Returns true only when it produced a non-null default in value. Each case decides its
		/// value from the node's current state or from the property bag passed in.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			string level = null;
			value = null;
			switch (propertyName)
			{
				case "SDT":
					// The level that comes back is ignored; only the SDT reference is the default
					// here.
					value = GetParentSDTAndLevel(this, out level);
					return (value != null);
				case "FieldSpecifier":
					// Puts the grid level in front of Field. An empty level leaves just Field; for
					// example, level "" and Field "Qty" give "Qty". A null Field with an empty
					// level leaves value null, so the method returns false.
					level = string.Empty;
					GetParentSDTAndLevel(this, out level);
					if (!string.IsNullOrEmpty(level))
					{
						value = level + "." + Field;
					}
					else
					{
						value = Field;
					}
					return (value != null);
				case "Source":
					value = (this.Parent as LayoutContentNode).DefaultSource;
					break;
				case "Description":
					// An SDT source leaves value null, so no default Description is offered for
					// it.
					if (Source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						value = GetDefaultDescriptionForAttribute(properties);
					}
					else if (Source == DynamicLayoutVariableSourceEnum.Variable)
					{
						value = GetDefaultDescriptionForVariable(properties);
					}
					break;
				case "SelectedKey":
					// Value is set to true only when the related attribute's name matches a
					// primary key attribute at the root level of the grid's base transaction. In
					// every other case it stays null and the method returns false.
					LayoutGridNode grid = this.GetParent<LayoutGridNode>();
					Jalnora.Genexus.Common.Objects.Attribute relatedAtt = GetRelatedAttribute();
					if (relatedAtt != null && grid != null && grid.BaseTrn != null)
					{
						Jalnora.Genexus.Common.Objects.Transaction trn = grid.BaseTrn.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Transaction;
						if (((Jalnora.Genexus.Common.Parts.TransactionLevel)trn.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
						{
							value = true;
						}
					}
					return (value != null);
				case "LoadFromAttribute":
					var trnGrid = GetParent<BaseGridNode>();
					// The value is a boxed bool and is never null, so these two cases always
					// return true, even when the result is false.
					value = (trnGrid != null && trnGrid.DataProvider != null);
					return (value != null);
				case "LoadFromDataProvider":
					var dpGrid = GetParent<BaseGridNode>();
					value = (dpGrid != null && dpGrid.DataProvider != null);
					return (value != null);
			}
			// Properties not handled above report false with a null value; handled cases that break
			// out, Source and Description, report true when they set a value.
			return (value != null);
		}
		/// <summary>
		/// Resolves the attribute that this node stands for. An attribute source resolves it
		/// directly, and a variable source resolves it only when it is based on an attribute. SDT
		/// sources and domain-based variables give null.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
		{
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					{
						return Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					}
				case DynamicLayoutVariableSourceEnum.Variable:
					{
						if (BasedOn != null)
						{
							if (BasedOn.BasedOn == BasedOnType.Attribute)
							{
								return Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
							}
						}

						break;
					}
			}

			return null;
		}
		/// <summary>
		/// Uses the referenced attribute's ContextualTitleProperty. When no attribute is set in the
		/// bag, it uses the singular form of InternalName.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference referencedAttribute = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (referencedAttribute != null)
			{
				return (referencedAttribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
			}

			return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}
		/// <summary>
		/// An attribute-based variable uses that attribute's title, and an empty InternalName gives
		/// an empty string. Otherwise the singular form of InternalName has a space inserted at
		/// each lower-to-upper case boundary; for example, if ToSingular gives "CustomerName", the
		/// result is "Customer Name".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object value;
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
			{
				value = ((Jalnora.Genexus.Common.Objects.Attribute)Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
			}
			else if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				value = string.Empty;
			}
			else
			{
				value = Regex.Replace(Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
			}
			return value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool InternalValidateData(OutputMessages output)
		{
			return this.ValidateDataSource(output);
		}

		/// <summary>
		/// Checks that the property needed by the chosen source is set. Each failure adds an error,
		/// positioned at this node, naming the slot and the parent caption, and returns false at
		/// once.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ValidateDataSource(OutputMessages output)
		{
			bool valid = true;

			// A node that is not included is only checked when its slot is mandatory
			if (!this.Include)
			{
				var layoutDef = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
				valid = !layoutDef.Optional;
			}

			if (valid)
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Variable:
						{
							if ((BasedOn == null))
							{
								output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
								return false;
							}
							// The name must be non-empty and use only ASCII letters, digits and
							// underscores. For example, "Cust_Name1" passes and "Cust Name" fails.
							if (!Regex.IsMatch(VariableName, @"^[A-Za-z0-9_]+$"))
							{
								output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
								return false;
							}
							break;
						}
					case DynamicLayoutVariableSourceEnum.SDT:
						{
							if (string.IsNullOrEmpty(FieldSpecifier))
							{
								output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
								return false;
							}
							break;
						}
					case DynamicLayoutVariableSourceEnum.Attribute:
						{
							if (Attribute == null)
							{
								output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
								return false;
							}
							break;
						}
				}
			}

			return true;
		}

		/// <summary>
		/// Rewrites the layout XML nodes selected by the slot definition's
		/// VariableXpathSearchExpression. An optional slot that is not included has its nodes
		/// deleted. Every other slot gets its data binding, label, read-only flag and SDT settings
		/// written in.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(LayoutSlotName))
			{
				return;
			}

			LayoutDefinitionVariableNode layoutDefVar = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName
				);

			// if the node is optional and with include to false then remove it from definition
			if (layoutDefVar.Optional && !this.Include)
			{
				var selectedNodes = xml.SelectNodes(layoutDefVar.VariableXpathSearchExpression);

				// The matches are copied into a list before any are removed, so removing them does
				// not change the node list while it is being walked.
				List<XmlNode> toRemove = new List<XmlNode>();
				foreach (XmlNode node in selectedNodes)
				{
					toRemove.Add(node);
				}
				foreach (var node in toRemove)
				{
					node.ParentNode.RemoveChild(node);
				}
				return;
			}

			foreach (XmlNode node in xml.SelectNodes(layoutDefVar.VariableXpathSearchExpression))
			{
				// Binds the control to the attribute name, "&" plus the variable name, or "&" plus
				// the parent SDT variable name, according to Source.
				node.Attributes["attribute"].Value = GetAttributeValue();

				// If Label is not present, add label node.
				if (node.Attributes["labelCaption"] == null)
				{
					// Creates labelCaption when it is missing, so that the assignment below always
					// has an attribute to write to.
					XmlAttribute labelAttribute = xml.OwnerDocument.CreateAttribute("labelCaption");
					node.Attributes.Append(labelAttribute);
				}
				node.Attributes["labelCaption"].Value = Description;

				// Inside a grid (the grandparent is a BaseGridNode) the control is made read-only.
				if (this.Parent.Parent is BaseGridNode)
				{
					WebLayoutHelper.SetProperty(node, "readonly", true.ToString());
				}

				// SDT controls get the control name from the SDTControlName id. In a grid the
				// field specifier is rebuilt by GetFieldSpecifier with Item(0) steps; outside a
				// grid the stored path is used as it is.
				if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					WebLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("SDTControlName"));
					if (this.Parent.Parent is BaseGridNode)
					{
						WebLayoutHelper.SetProperty(node, "fieldSpecifier", GetFieldSpecifier());
					}
					else
					{
						WebLayoutHelper.SetProperty(node, "fieldSpecifier", FieldSpecifier);
					}
				}
			}
		}
		/// <summary>
		/// Does the same work as ApplyTransformation on the HTML form. It uses
		/// VariableHTMLXpathSearchExpression, the AttID attribute and capitalized property names,
		/// and it writes no label caption.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(LayoutSlotName))
			{
				return;
			}

			LayoutDefinitionVariableNode layoutDefVar = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName
				);

			// if the node is optional and with include to false then remove it from definition
			if (layoutDefVar.Optional && !this.Include)
			{
				var selectedNodesForHTMLForm = htmlForm.SelectNodes(layoutDefVar.VariableHTMLXpathSearchExpression);

				List<XmlNode> toRemove = new List<XmlNode>();
				foreach (XmlNode node in selectedNodesForHTMLForm)
				{
					toRemove.Add(node);
				}

				foreach (var node in toRemove)
				{
					node.ParentNode.RemoveChild(node);
				}
				return;
			}

			foreach (XmlNode node in htmlForm.SelectNodes(layoutDefVar.VariableHTMLXpathSearchExpression))
			{
				node.Attributes["AttID"].Value = GetAttributeValue();

				if ((this.Parent as LayoutContentNode).Parent is Nodes.BaseGridNode)
				{
					WebLayoutHelper.SetProperty(node, "ReadOnly", "True");
				}

				// if the source is an SDT
				if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					WebLayoutHelper.SetProperty(node, "ControlName", this.GetControlNameFromId("SDTControlName"));
					if ((this.Parent as LayoutContentNode).Parent is Nodes.BaseGridNode)
					{
						WebLayoutHelper.SetProperty(node, "FieldSpecifier", GetFieldSpecifier());
					}
					else
					{
						WebLayoutHelper.SetProperty(node, "FieldSpecifier", FieldSpecifier);
					}
				}
			}
		}
		
		/// <summary>
		/// Gives the binding text for the generated control; for example, a Variable source whose
		/// variable name is Price gives "&amp;Price". A source value that is not handled throws
		/// NotImplementedException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetAttributeValue()
		{
			string attVal = null;
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					attVal = Attribute.GetName(FormDesignerPart.Model);
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					attVal = "&" + this.GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					{
						// The SDT variable belongs to the nearest parent SDT node, which may be a
						// grid or a layout content node.
						var parentSDt = CommonHelpers.GetParentSDTNode(this);
						attVal = "&" + this.GetVariableSDT(parentSDt);
					}
					break;
				default:
					throw new NotImplementedException(LanviRa.Resources.Messages.LayoutVariableSourceNotSupported);
			}
			return attVal;
		}
		/// <summary>
		/// A grid supplies GridSDTVariableName. Any other node is treated as a LayoutContentNode.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetVariableSDT(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode baseDesignerNode)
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

		/// <summary>
		/// Records what the slot definition's variable should be replaced with, keyed by "&amp;"
		/// plus that variable's name. Nothing is recorded when there is no slot, or when the slot
		/// is optional and not included. Dictionary.Add throws on a key that is already present, so
		/// each slot may be added only once per map.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!String.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode layoutDefVar =

					(LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
				if (!layoutDefVar.Optional || this.Include)
				{
					if (Source == DynamicLayoutVariableSourceEnum.Variable || Source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						variableNameMap.Add("&" + layoutDefVar.GetVariableNameFromId("Variable"), GetAttributeValue());
					}
					else if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						BaseDesignerNode parentSDt = CommonHelpers.GetParentSDTNode(this);
						string parentSDTVar = "&" + this.GetVariableSDT(parentSDt);
						// Inside a grid the SDT is reached through its current item. For example,
						// SDT variable Orders with FieldSpecifier Total maps to
						// "&Orders.CurrentItem.Total" in a grid and to "&Orders.Total" outside
						// one.
						if (base.Parent.Parent is BaseGridNode)
						{
							variableNameMap.Add("&" + layoutDefVar.GetVariableNameFromId("Variable"), parentSDTVar + ".CurrentItem." + this.FieldSpecifier);
						}
						else
						{
							variableNameMap.Add("&" + layoutDefVar.GetVariableNameFromId("Variable"), parentSDTVar + "." + this.FieldSpecifier);
						}
						// SDT slots also map the slot variable to this node's SDT control name, so
						// later stages can refer to it as a control.
						varAsControlNameMap.Add("&" + layoutDefVar.GetVariableNameFromId("Variable"), base.GetControlNameFromId("SDTControlName"));
					}
				}
			}

		}

		/// <summary>
		/// A lazy iterator that yields up to three variables, each tagged with its VariableDef id:
		/// the main variable (Variable source only), the row-selection variable and the
		/// selection-summary variable. Nothing runs until the result is enumerated.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			LayoutVariableNode layoutVariableNode = this;

			if (layoutVariableNode.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Jalnora.Genexus.Common.Variable var = new Jalnora.Genexus.Common.Variable(varPart);

				layoutVariableNode.DefineVariableBasedOnBasedOnReference(var);

				yield return new FormVariable(var, "Variable");
			}

			if (layoutVariableNode.GenerateRowSelectionVariable)
			{
				Jalnora.Genexus.Common.Variable selVar = new Jalnora.Genexus.Common.Variable(varPart);

				// The row-selection variable is typed the same way as the data it selects: from
				// the attribute, from BasedOn, or from the SDT item.
				if (layoutVariableNode.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					selVar.AttributeBasedOn = KBObject.Get(layoutVariableNode.FormDesignerPart.Model, layoutVariableNode.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else if (layoutVariableNode.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					layoutVariableNode.DefineVariableBasedOnBasedOnReference(selVar);
				}
				else if (layoutVariableNode.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					layoutVariableNode.DefineVariableBasedOnBasedOnSDTITem(selVar);
				}
				yield return new FormVariable(selVar, "RowSelectionVariable");
			}

			// The summary variable is produced only when the enclosing grid includes this item in
			// its selection summary.
			BaseGridNode grid = layoutVariableNode.GetParent<BaseGridNode>();
			if (grid != null && grid.ContainsGridItemInSummary(layoutVariableNode))
			{
				Jalnora.Genexus.Common.Variable selectionSummaryVariable = new Jalnora.Genexus.Common.Variable(varPart);

				if (layoutVariableNode.Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					selectionSummaryVariable.AttributeBasedOn = KBObject.Get(layoutVariableNode.FormDesignerPart.Model, layoutVariableNode.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else if (layoutVariableNode.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					layoutVariableNode.DefineVariableBasedOnBasedOnReference(selectionSummaryVariable);
				}
				else if (layoutVariableNode.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					layoutVariableNode.DefineVariableBasedOnBasedOnSDTITem(selectionSummaryVariable);
				}

				yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
			}
		}
		/// <summary>
		/// A domain reference sets DomainBasedOn and returns. Every other BasedOn type is looked up
		/// as an attribute by the same ObjKey. BasedOn must be set before this is called.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DefineVariableBasedOnBasedOnReference(Jalnora.Genexus.Common.Variable var)
		{
			if (BasedOn.BasedOn == BasedOnType.Domain)
			{
				var.DomainBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
				return;
			}

			var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
		}
		/// <summary>
		/// Types the variable from the SDT item found at the FieldSpecifier path inside the
		/// referenced SDT.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DefineVariableBasedOnBasedOnSDTITem(Jalnora.Genexus.Common.Variable var)
		{
			Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem = CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
			Jalnora.SELDAZO.ObjectDesigner.EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtItem);
		}

		/// <summary>
		/// Lets the slot definition pick the attribute to show from the data source's key,
		/// description and candidate attributes. When it picks one, its name, BasedOn and a
		/// reference to it are copied in. SelectedKey and the two load flags are only ever set to
		/// true here, never cleared.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt,
			List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			bool selectedKeyAttribute;
			AbstractAttribute attToShow;
			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out attToShow, out selectedKeyAttribute);
			if (attToShow != null)
			{
				this.CandidateInternalName = attToShow.Name;

				Field = attToShow.Name;
				BasedOn = attToShow.BasedOn;
				Attribute = new KBObjectReference(attToShow.BasedOn.ObjKey);
				
				if (selectedKeyAttribute)
				{
					SelectedKey = true;
				}
			}
			BaseGridNode grid = this.GetParent<BaseGridNode>();
			if (grid != null)
			{
				// Load Data properties
				if (grid.BaseTrn != null)
				{
					LoadFromAttribute = true;
				}
				if (grid.DataProvider != null)
				{
					LoadFromDataProvider = true;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetEffectiveVariableName()
		{
			return VariableName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool WillBeIncluded()
		{
			// Counts as included when Include is true or the matching slot is mandatory. When no
			// definition matches, the comparison sees null rather than false, so the node counts
			// as not included.
			return Include == true || ((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName))?.Optional == false;
		}

		/// <summary>
		/// The parent content's BasedOnSDT takes priority and comes with an empty level. Otherwise
		/// the grid two levels up supplies GridSDT and LevelGridSDT. With no parent or no such
		/// grid, the result is null with an empty level.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if (node.Parent != null)
			{
				LayoutContentNode parentContent = node.Parent as LayoutContentNode;
				if (parentContent.BasedOnSDT != null)
				{
					levelSDT = string.Empty;
					return parentContent.BasedOnSDT;
				}
				BaseGridNode grid = node.Parent.Parent as BaseGridNode;
				if (grid == null)
				{
					levelSDT = string.Empty;
					return null;
				}
				levelSDT = grid.LevelGridSDT;
				return grid.GridSDT;
			}
			levelSDT = string.Empty;
			return null;
		}
		/// <summary>
		/// Returns null when the reference is null, cannot be resolved, or resolves to something
		/// other than an SDT.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Genexus.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
		{
			if (objref != null)
			{
				KBObject kb = objref.GetKBObject(FormDesignerPart.Model);
				if (kb != null && kb is Genexus.Common.Objects.SDT)
				{
					return kb as Genexus.Common.Objects.SDT;
				}
			}

			return null;
		}
		
		/// <summary>
		/// Walks the FieldSpecifier segments through the SDT structure from its root, matching
		/// names without regard to case, and puts "Item(0)." before each segment read from a
		/// collection level. Example: a collection root and "Customer.Name", where Customer is a
		/// plain level, give "Item(0).Customer.Name". An unknown segment throws
		/// WebPanelDesignerException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetFieldSpecifier()
		{
			Genexus.Common.Objects.SDT sdt = this.GetSDTFromReference(SDT);
			Jalnora.Genexus.Common.Parts.SDTStructurePart sdtStruct = sdt.Parts.Get<Jalnora.Genexus.Common.Parts.SDTStructurePart>();
			string[] splited = FieldSpecifier.Split(new char[] { '.' });
			StringBuilder definition = new StringBuilder();
			int lastIndex = 0;
			Jalnora.Genexus.Common.Parts.SDT.ISDTStructureItem def = (Jalnora.Genexus.Common.Parts.SDT.ISDTStructureItem)sdtStruct.Root;
			for (int i = 0; i < splited.Length; ++i)
			{
				var level = (def as Jalnora.Genexus.Common.Parts.SDT.SDTLevel);
				if (level == null)
				{
					// Stops when the previous segment resolved to a leaf item. lastIndex then
					// falls short of the last segment, so the method returns null.
					break;
				}
				var field = splited[i];
				if (i > 0)
					definition.Append(".");
				if (level.IsCollection)
				{
					definition.Append("Item(0)." + field);
				}
				else
				{
					definition.Append(field);
				}
				var childrens = ((StructureItem<Genexus.Common.Parts.SDT.SDTLevelEntity>)level).Items.Where(it => it.Name.ToLowerInvariant() == field.ToLowerInvariant());
				if (childrens.Count() <= 0)
				{
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDTItemIsNotDefined, field, sdt.Name));
				}
				def = (Jalnora.Genexus.Common.Parts.SDT.ISDTStructureItem)childrens.ElementAt(0);
				lastIndex = i;
			}
			// A path that ends on a level rather than on a leaf item gives null.
			if (def is Jalnora.Genexus.Common.Parts.SDT.SDTLevel)
			{
				return null;
			}
			if (lastIndex == splited.Length - 1)
			{
				return definition.ToString();
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}

		#region IGridBaseItem Members

		/// <summary>
		/// Grid items always use the fixed "Attribute_Grid" class.
		/// </summary>
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return new ClassType((KBModel)this.FormDesignerPart.Model, "Attribute_Grid"); }
		}

		/// <summary>
		/// The visibility flags are fixed to true for every screen size.
		/// </summary>
		public bool Visible { get { return true; } }

		public bool ShowInExtraSmall { get { return true; } }

		public bool ShowInSmall { get { return true; } }

		public bool ShowInMedium { get { return true; } }

		public bool ShowInLarge { get { return true; } }

		/// <summary>
		/// The selected-grid members have fixed answers: the item is not shown in the selected grid
		/// and has no selected or key variable name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldShowInSelectedGrid()
		{
			return false;
		}

		public string SelectedVariableName { [MethodImpl(MethodImplOptions.NoInlining)] get { return null; } }
		
		public string GridKeyVariableName { [MethodImpl(MethodImplOptions.NoInlining)] get { return null; } }

		/// <summary>
		/// True only for a variable based on an attribute with LoadFromAttribute set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldLoadFromAttribute()
		{
			return BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute;
		}

		public string VariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetVariableNameFromId("Variable"); }
		}

		/// <summary>
		/// Appends load-event assignments for this item. In a data-provider grid with
		/// LoadFromDataProvider set, it copies from the provider item's member of the same name;
		/// for example, Price and DPItem give "&amp;Price = &amp;DPItem.Price". SDT sources add
		/// nothing beyond that.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && LoadFromDataProvider)
			{
				sb.AppendLine(string.Format("&{0} = &{1}.{0}", this.GetVariableNameFromId("Variable"), gridNode.GetVariableNameFromId("DataProviderSdtItem")));
				return;
			}
			if (Source == DynamicLayoutVariableSourceEnum.SDT) return;
			// Outside data-provider grids, an attribute-based variable with LoadFromAttribute set
			// is assigned from that attribute on a new line; for example, "&Price = ProductPrice".
			if (BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute && grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
			{
				var kbOb = new KBObjectReference(BasedOn.ObjKey);
				sb.AppendFormat("\r\n&{0} = {1}", this.GetVariableNameFromId("Variable"), kbOb.GetName(FormDesignerPart.Model));
			}
		}

		/// <summary>
		/// The type comes from the attribute, from the BasedOn typed object, or from the SDT item
		/// at FieldSpecifier. That SDT branch is used for any source that is neither Attribute nor
		/// Variable.
		/// </summary>
		public Jalnora.Genexus.Common.eDBType DataType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
					case DynamicLayoutVariableSourceEnum.Variable:
						return (BasedOn.GetTypedObject(FormDesignerPart.Model)).Type;
					default:
						return CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier).Type;
				}
			}
		}

		/// <summary>
		/// Gives the attribute name, or "&amp;" plus the variable name. For an SDT source inside a
		/// grid it gives "&amp;" plus the grid's SDTVariable name, ".CurrentItem." and the item
		/// name; an SDT source outside a grid gives an empty string.
		/// </summary>
		public string ValueExpression
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem = null;
				BaseGridNode gridNode = null;
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
				}
				if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return "&" + VariableName;
				}
				sdtItem = CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
				gridNode = this.GetParent<BaseGridNode>();
				if (gridNode != null)
				{
					return "&" + gridNode.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdtItem.Name;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Like ValueExpression, but the variable name has no "&amp;" prefix, and an SDT source
		/// always gives an empty string.
		/// </summary>
		public string EffectiveVarAttName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return VariableName;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Always read-only as a grid item, which matches the read-only property the
		/// transformations set inside grids.
		/// </summary>
		public bool Readonly { [MethodImpl(MethodImplOptions.NoInlining)] get { return true; } }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 20899;
		}

		/// <summary>
		/// Explicit implementation of the interface member, forwarding to the node's own
		/// InternalName.
		/// </summary>
		string IGridItem.InternalName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.InternalName; }
		}

		#endregion

		/// <summary>
		/// Forwards the interface call to the IsValid method this node inherits.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool IValidateNode.IsValid()
		{
			return this.IsValid();
		}
	}
}
