/*
 * Represents one variable slot of a dynamic layout in the designer tree. Its settings (source
 * kind, SDT and field path, based-on reference, attribute, include flag) are stored through
 * GetPropertyValue/SetPropertyValue. IsVisibleProperty and GetDefaultValue decide which settings
 * show and what they start as. At generation time, AddControlsToTransformationMap maps the layout
 * definition's placeholder variable to this node's expression, and ApplyTransformation and
 * ApplyTransformationToHtmlForm rewrite or remove the matching XML nodes. GetVariables yields the
 * variables to declare, and AppendLoadEventInitializationCode emits load lines. The generation
 * methods, WillBeIncluded and ValidateDataSource all find their LayoutDefinitionVariableNode by
 * matching its InternalName to LayoutSlotName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Language;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Udm.Framework;
using LanviRa.Utils;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The string ids declared here ("SDTControlName", "ColumnsFilterSection", "Variable",
	/// "SelectionSummaryVariable", "RowSelectionVariable") are the keys later passed to
	/// GetControlNameFromId and GetVariableNameFromId in this class, so renaming an id means
	/// renaming every call that uses it.
	/// </summary>
	[ControlDef("SDTControlName", ControlType_Enum.Render, ControlVisibilityType_Enum.Ignored, "SDTLayoutVariable_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Cell, ControlVisibilityType_Enum.Ignored, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("Variable", VariableVisibilityType_Enum.Ignored, "{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Ignored, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Ignored, "S_{InternalName}", true)]
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true,
		CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include")]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IValidateNode
	{
		/// <summary>
		/// Builds the caption from Include and Source, then appends the slot name. Example: SDT
		/// "Customer", FieldSpecifier "Address.City", slot "Title" gives "Customer.Address.City
		/// (Title)"; an excluded node with no slot gives "Not Included (Invisible)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string s;
				if (!this.Include)
				{
					s = "Not Included";
				}
				else
				{
					switch (this.Source)
					{
						case DynamicLayoutVariableSourceEnum.SDT:
							// The SDT form needs both a resolvable SDT name and a non-empty
							// FieldSpecifier; if either is missing the caption falls back to the
							// base caption.
							if (this.SDT != null && !string.IsNullOrEmpty(this.SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(this.FieldSpecifier))
							{
								s = string.Format("{0}.{1}", this.SDT.GetName(FormDesignerPart.Model), this.FieldSpecifier);
							}
							else
							{
								s = base.InternalCaption;
							}

							break;

						case DynamicLayoutVariableSourceEnum.Attribute:
							if (this.Attribute != null)
							{
								s = this.Attribute.GetName(FormDesignerPart.Model);
							}
							else
							{
								s = "Attribute";
							}

							break;

						default:
							s = this.InternalName;
							break;
					}
				}

                // The suffix is appended in every branch. An empty slot name is shown as
                // "(Invisible)", and the generation methods in this class do nothing for such a
                // node.
                if (!string.IsNullOrEmpty(LayoutSlotName))
                {
                    return s + " (" + LayoutSlotName + ")";
                }
                else
                {
                    return s + " (Invisible)";
                }
            }
		}

		/// <summary>
		/// Chooses the tree icon key. The NOT_INCLUDED_* keys come from the IconDef attributes on
		/// the class. SDT sources get "SDTVariable" whether or not they are included or bound to a
		/// slot.
		/// </summary>
		public override string ImageName
		{
			get
			{
				DynamicLayoutVariableSourceEnum source = this.Source;
				switch (source)
				{
                    case DynamicLayoutVariableSourceEnum.SDT:
                        return "SDTVariable";
					case DynamicLayoutVariableSourceEnum.Attribute:
						// An attribute is shown as not included when it will be dropped or has no
						// slot. WillBeIncluded looks up the slot definition only when Include is
						// false.
						if (!this.WillBeIncluded() || string.IsNullOrEmpty(LayoutSlotName)) return "NOT_INCLUDED_ATT";
                            return "Attribute";
					default:
						if (!this.WillBeIncluded() || string.IsNullOrEmpty(LayoutSlotName)) return "NOT_INCLUDED_VAR";
						return "Variable";
				}
			}
		}

		/// <summary>
		/// Read-only link to the layout definition child whose InternalName equals this value;
		/// every lookup of the slot's definition goes through it.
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
		/// Visibility is decided by the "Include" case of IsVisibleProperty, which shows it only
		/// when the matching definition slot is optional or no matching definition is found.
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
		/// When not set explicitly, the value comes from the "Description" case of GetDefaultValue,
		/// and ApplyTransformation writes it into labelCaption.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

        /// <summary>
        /// The default comes from the parent LayoutContentNode's DefaultSource. The value selects
        /// which group (SDT, Variable, Attribute) is visible, validated and used in generation.
        /// </summary>
        [NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// Defaults to true only when the related attribute is in the primary key of the related
		/// transaction. InferPropertiesFromDatasource also sets it when inference reports a key.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("")]
		[NodePropertyDefinition]
		[Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		/// <summary>
		/// The default is the SDT found by GetParentSDTAndLevel: the parent layout's BasedOnSDT, or
		/// otherwise the enclosing grid's GridSDT.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(SDT))]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		[ReadOnly(true)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		[Category("SDT Definition")]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		public string Field
		{
			get { return GetPropertyValue<string>("Field"); }
			set { SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// The default is Field prefixed with the parent grid's level path. Example: level "Orders"
		/// and Field "Total" give "Orders.Total"; with no level it is just "Total".
		/// </summary>
		[Category("SDT Definition")]
		[NodePropertyDefinition(NotNull=true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[ReadOnly(true)]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}

		/// <summary>
		/// Used only when Source is Variable. GetVariables, GetRelatedAttribute, TypeInfo and the
		/// load-code methods read it.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition]
		[Category("Variable Definition")]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Variable Definition")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Variable Definition")]
        [BaseDesignerNodeVisibleResolver("Source")]
        public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
        }


		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Attribute Definition")]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		/// <summary>
		/// Returns a new empty dictionary on each call, so this node adds no extra grid-control
		/// properties.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return new Dictionary<string,object>();
		}

		/// <summary>
		/// True only inside a grid whose ShouldGenerateNewRowSelection is true and whose data type
		/// is not rejected by IsSelectionUnsupportedDataType. DataType resolves through TypeInfo,
		/// so the Source-specific reference must be resolvable.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			get
			{
				var grid = GetParent<BaseGridNode>();
				if (grid != null && grid.ShouldGenerateNewRowSelection())
				{
					return !Jalnora.SELDAZO.Common.Helpers.EDBTypeHelper.IsSelectionUnsupportedDataType(this.DataType);
				}

				return false;
			}
		}

		/// <summary>
		/// Both names resolve through the VariableDef ids declared on the class, the same ids
		/// GetVariables uses when it yields those variables.
		/// </summary>
		public string GridRowSelectionVariableName
		{
			get { return GetVariableNameFromId("RowSelectionVariable"); }
		}

		public string SelectionSummaryVariableName
		{
			get { return GetVariableNameFromId("SelectionSummaryVariable"); }
		}

		/// <summary>
		/// Decides per property name whether the property grid shows it; any name not listed is
		/// visible.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			var grid = GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "Include":
					{
						// Include is shown only for optional slots. If no definition child matches
						// LayoutSlotName, the property stays visible.
						var layoutNode = this.Parent as LayoutContentNode;
						var layoutDefinitionVar = (LayoutDefinitionVariableNode)layoutNode.GetLayoutDefinitionUIElements().Children.Where(n => n.InternalName == this.LayoutSlotName).FirstOrDefault();
						if (layoutDefinitionVar != null)
							return layoutDefinitionVar.Optional;
						else
							return true;
					}

				case "LoadFromAttribute":
				case "LoadFromDataProvider":
				// These variable-definition settings apply only to the Variable source; the SDT
				// and Attribute groups below follow the same pattern.
				case "VariableName":
				case "BasedOn":
					{
						return this.Source == DynamicLayoutVariableSourceEnum.Variable;
					}

				// Selection-key membership makes sense only for a node placed somewhere under a
				// grid.
				case "SelectedKey":
					{
						return grid != null;
					}

				case "Field":
				case "FieldSpecifier":
				case "SDT":
					{
						return this.Source == DynamicLayoutVariableSourceEnum.SDT;
					}

				case "Attribute":
					{
						return this.Source == DynamicLayoutVariableSourceEnum.Attribute;
					}
			}

			return true;
		}

		/// <summary>
		/// Fills value for the named property and returns true only when a non-null value was
		/// produced, so false means "no default". Example: an SDT source asking for "Description"
		/// gets false, and so does "SelectedKey" for a non-key attribute.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "SDT":
					{
						string levelSDT;
						// Only the SDT reference is needed here; the level path is discarded.
						value = this.GetParentSDTAndLevel(this, out levelSDT);
						break;
					}

				case "LoadFromAttribute":
					{
						var grid = GetParent<BaseGridNode>();
						// The boxed bool is never null, so this case always reports a default,
						// either true or false.
						value = (grid != null && grid.BaseTrn != null);
						break;
					}

				case "LoadFromDataProvider":
					{
						var grid = GetParent<BaseGridNode>();
						value = (grid != null && grid.DataProvider != null);
						break;
					}

				case "FieldSpecifier":
					{
                        // Example: a level path of "Orders" with Field "Total" yields
                        // "Orders.Total". An empty or null level yields just Field.
                        string s = string.Empty;
                        this.GetParentSDTAndLevel(this, out s);
                        if (!string.IsNullOrEmpty(s))
                        {
                            value = s + "." + this.Field;
                        }
                        else
                        {
                            value = this.Field;
                        }

                        break;
					}

				case "Source":
					{
						// Source inherits the parent layout's DefaultSource, which assumes the
						// parent is a LayoutContentNode.
						value = (this.Parent as LayoutContentNode).DefaultSource;
						break;
					}

				case "Description":
					{
                        // Only Attribute and Variable sources get a default description; for SDT
                        // sources value stays null and the method returns false.
                        var source = this.Source;

						if (source == DynamicLayoutVariableSourceEnum.Attribute)
                        {
                            value = GetDefaultDescriptionForAttribute(properties);
                        }
						else if (source == DynamicLayoutVariableSourceEnum.Variable)
                        {
                            value = GetDefaultDescriptionForVariable(properties);
                        }

                        break;
					}

				case "SelectedKey":
					{
						Attribute relatedAtt = this.GetRelatedAttribute();
						Transaction relatedTrn = this.GetRelatedTransaction();
						// The attribute counts as a key only if a name match is found in the
						// primary key of the transaction structure's root level.
						if (relatedAtt != null && relatedTrn != null
							&& relatedTrn.Structure.Root.PrimaryKey.Find(item => item.Name == relatedAtt.Name) != null)
						{
							value = true;
						}

						break;
					}
			}

            return value != null;
        }

		/// <summary>
		/// Resolves the base transaction of the nearest LayoutGridNode ancestor. It returns null
		/// when there is no such grid, no BaseTrn, or the object is not a Transaction.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Transaction GetRelatedTransaction()
		{
            LayoutGridNode grid = this.GetParent<LayoutGridNode>();
            if (grid != null && grid.BaseTrn != null)
			{
                return grid.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;
            }

			return null;
		}

		/// <summary>
		/// Returns the referenced attribute for the Attribute source, or the based-on attribute for
		/// a Variable source based on an attribute. It returns null for SDT sources, domain-based
		/// variables and unresolved references.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		Attribute GetRelatedAttribute()
		{
			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					{
						KBObjectReference reference = this.Attribute;
						if (reference != null)
						{
                            return reference.GetKBObject(FormDesignerPart.Model) as Attribute; 
                        }

						break;
					}

				case DynamicLayoutVariableSourceEnum.Variable:
					{
						if (this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Att)
						{
							return KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
						}

						break;
					}
			}

			return null;
		}

		/// <summary>
		/// Reads the Attribute reference from the supplied property bag rather than this node's own
		/// property. The attribute description is resolved against the related transaction; without
		/// an attribute it falls back to the singular form of InternalName.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference relatedAttRef = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (relatedAttRef != null)
			{
				Attribute relatedAtt = relatedAttRef.GetKBObject(this.FormDesignerPart.Model) as Attribute;
				return DynamicDescriptionResolver.GetAttributeDescription(this.GetRelatedTransaction(), relatedAtt, true);
			}
			else
			{
				return Pluralizer.ToSingular((properties.GetPropertyValue<string>("InternalName")));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			// Variables based on an attribute borrow that attribute's description, the same way
			// the Attribute source does.
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Att)
			{
				Attribute relatedAtt = (Attribute)KBObject.Get(this.FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey);
				return DynamicDescriptionResolver.GetAttributeDescription(this.GetRelatedTransaction(), relatedAtt, true);
			}
			else if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
			{
				return string.Empty;
			}
			else
			{
				// The regex inserts a space wherever a lowercase letter is directly followed by an
				// uppercase one. Example: if ToSingular returns "CustomerName", the result is
				// "Customer Name"; "HTMLTitle" is left unchanged because it has no
				// lowercase-uppercase pair.
				return Regex.Replace(Pluralizer.ToSingular((properties.GetPropertyValue<string>("InternalName"))), "([a-z])([A-Z])", "$1 $2");
			}
		}

		/// <summary>
		/// Validation for this node consists only of checking its data source.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool InternalValidateData(OutputMessages output)
		{
			return this.ValidateDataSource(output);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ValidateDataSource(OutputMessages output)
		{
			// An excluded node is checked only when its slot is mandatory. An optional slot that
			// is excluded skips all source checks and validates as true.
			bool check = true;

			if (!this.Include)
			{
				LayoutContentNode layoutNode = this.Parent as LayoutContentNode;
				LayoutDefinitionVariableNode definitionNode = (LayoutDefinitionVariableNode)layoutNode.GetLayoutDefinitionUIElements().Children.Where(n => n.InternalName == this.LayoutSlotName).FirstOrDefault();
				check = !definitionNode.Optional;
			}

			if (!check)
			{
				return true;
			}

			// Each source must name the reference it needs: an Attribute, a FieldSpecifier, or a
			// BasedOn. The first missing item adds one error and stops.
			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (this.Attribute == null)
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					if (string.IsNullOrEmpty(this.FieldSpecifier))
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					if (this.BasedOn == null)
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					else if (!Regex.IsMatch(this.VariableName, @"^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					break;
			}

			return true;
		}

		/// <summary>
		/// Rewrites the layout XML nodes that the slot definition's XPath selects. An optional slot
		/// that is not included has all its matches removed. Otherwise each match is pointed at
		/// this node's attribute or variable and given its caption.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!string.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionVariableNode definitionNode = layoutNode.Children.Where(n => n.InternalName == this.LayoutSlotName).FirstOrDefault() as LayoutDefinitionVariableNode;

				if (definitionNode.Optional && !this.Include)
				{
					XmlNodeList nodes = xml.SelectNodes(definitionNode.VariableXpathSearchExpression);
					// The matches are copied to a list before removal so the document is not
					// changed while the XPath result is still being enumerated.
					List<XmlNode> toDelete = new List<XmlNode>();
					foreach (XmlNode node in nodes)
					{
						toDelete.Add(node);
					}

					foreach (var node in toDelete)
					{
						node.ParentNode.RemoveChild(node);
					}
				}
				else
				{
					XmlNodeList nodes = xml.SelectNodes(definitionNode.VariableXpathSearchExpression);
					foreach (XmlNode node in nodes)
					{
						// The target is the value from GetAttributeValue: an attribute name, or an
						// "&"-prefixed variable or SDT variable.
						node.Attributes["attribute"].Value = this.GetAttributeValue();

						// labelCaption may be absent from the template node, so it is created
						// before it is assigned.
						if (node.Attributes["labelCaption"] == null)
						{
							XmlAttribute xmlAttr = xml.OwnerDocument.CreateAttribute("labelCaption");
							node.Attributes.Append(xmlAttr);
						}

						node.Attributes["labelCaption"].Value = this.Description;

						// Any node whose grandparent is a grid is rendered read-only.
						if (this.Parent.Parent is BaseGridNode)
						{
							WebLayoutHelper.SetProperty(node, "readonly", true.ToString());
						}

						// SDT fields also get a control name. Inside a grid the field specifier is
						// the structure path from GetFieldSpecifier, with collection levels
						// indexed as Item(0); outside a grid the stored FieldSpecifier is used as
						// is.
						if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							WebLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("SDTControlName"));
							if (this.Parent.Parent is BaseGridNode)
							{
								WebLayoutHelper.SetProperty(node, "fieldSpecifier", this.GetFieldSpecifier());
							}
							else
							{
								WebLayoutHelper.SetProperty(node, "fieldSpecifier", this.FieldSpecifier);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Does the same as ApplyTransformation for the HTML form. It uses
		/// VariableHTMLXpathSearchExpression and the capitalised names AttID, ReadOnly, ControlName
		/// and FieldSpecifier, and sets no label caption.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (!string.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionVariableNode definitionNode = layoutNode.Children.Where(n => n.InternalName == this.LayoutSlotName).FirstOrDefault() as LayoutDefinitionVariableNode;
				if (definitionNode.Optional && !this.Include)
				{
					XmlNodeList nodes = htmlForm.SelectNodes(definitionNode.VariableHTMLXpathSearchExpression);
					List<XmlNode> toDelete = new List<XmlNode>();
					foreach (XmlNode node in nodes)
					{
						toDelete.Add(node);
					}

					foreach (var node in toDelete)
					{
						node.ParentNode.RemoveChild(node);
					}
				}
				else
				{
					XmlNodeList nodes = htmlForm.SelectNodes(definitionNode.VariableHTMLXpathSearchExpression);
					foreach (XmlNode node in nodes)
					{
						node.Attributes["AttID"].Value = this.GetAttributeValue();
						if (this.Parent.Parent is BaseGridNode)
						{
							WebLayoutHelper.SetProperty(node, "ReadOnly", "True");
						}
						if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							WebLayoutHelper.SetProperty(node, "ControlName", this.GetControlNameFromId("SDTControlName"));
							if (this.Parent.Parent is BaseGridNode)
							{
								WebLayoutHelper.SetProperty(node, "FieldSpecifier", this.GetFieldSpecifier());
							}
							else
							{
								WebLayoutHelper.SetProperty(node, "FieldSpecifier", this.FieldSpecifier);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Produces the expression a layout node binds to. Example: Source Variable with
		/// VariableName "Total" gives "&amp;Total"; an Attribute source gives the bare attribute
		/// name. Any source value outside the three handled cases throws NotImplementedException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string  GetAttributeValue()
		{
			string value;
			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:								
					value = this.Attribute.GetName(FormDesignerPart.Model);
					break;

				case DynamicLayoutVariableSourceEnum.SDT:
					// For SDT sources the variable is the one owned by the nearest SDT-holding
					// ancestor, not a variable of this node.
					var node = CommonHelpers.GetParentSDTNode(this);
					value = "&" + GetVariableSDT(node);
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					value = "&" + this.VariableName;
					break;
				default:
					throw new NotImplementedException(LanviRa.Resources.Messages.LayoutVariableSourceNotSupported);
			}

			return value;
		}

		/// <summary>
		/// A grid ancestor supplies its grid SDT variable name. Any other node is assumed to be a
		/// LayoutContentNode and supplies its own SDT variable name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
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

		/// <summary>
		/// Records how the definition's placeholder variable is renamed for this node.
		/// Dictionary.Add throws on a key that is already present, so each placeholder can be
		/// mapped only once per map.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(this.LayoutSlotName))
			{
				LayoutDefinitionVariableNode definitionNode = layoutNode.Children.Where(n => n.InternalName == this.LayoutSlotName).FirstOrDefault() as LayoutDefinitionVariableNode;
				// Mandatory slots and included optional slots are mapped; excluded optional slots
				// are left out, matching the removal done in ApplyTransformation.
				if (!definitionNode.Optional || this.Include)
				{
					if (this.Source == DynamicLayoutVariableSourceEnum.Variable || this.Source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						variableNameMap.Add("&" + definitionNode.GetVariableNameFromId("Variable"), this.GetAttributeValue());
					}
					else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						// Var name map
						BaseDesignerNode sdtNode = CommonHelpers.GetParentSDTNode(this);

						// Example: an SDT variable "Data" with FieldSpecifier "Price" maps the
						// placeholder to "&Data.CurrentItem.Price" inside a grid and to
						// "&Data.Price" elsewhere.
						string sdtName = "&" + this.GetVariableSDT(sdtNode);

						if (this.Parent.Parent is BaseGridNode)
						{
							variableNameMap.Add("&" + definitionNode.GetVariableNameFromId("Variable"), sdtName + ".CurrentItem." + this.FieldSpecifier);
						}
						else
						{
							variableNameMap.Add("&" + definitionNode.GetVariableNameFromId("Variable"), sdtName + "." + this.FieldSpecifier);
						}

						// SDT slots also map the placeholder to this node's SDTControlName
						// control, so it can be referenced by control name.
						varAsControlNameMap.Add("&" + definitionNode.GetVariableNameFromId("Variable"), this.GetControlNameFromId("SDTControlName"));
					}
				}
			}
		}


        /// <summary>
        /// An iterator, so nothing runs until the result is enumerated. It yields the main variable
        /// only for the Variable source, then a row-selection variable and a summary variable when
        /// the grid asks for them. Each one is typed to match the source.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                var variable = new Variable(varPart);
                DefineVariableBasedOnBasedOnReference(variable);
                yield return new FormVariable(variable, "Variable");
            }

            if (this.GenerateRowSelectionVariable)
            {
                var rowSelectionVar = new Variable(varPart);
                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    // Row-selection variables for Attribute sources are typed directly from the
                    // referenced attribute's entity key.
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

            var grid = this.GetParent<BaseGridNode>();
            // A summary variable is declared only when the enclosing grid lists this node among
            // its summary items.
            if (grid != null && grid.ContainsGridItemInSummary(this))
            {
                var summaryVar = new Variable(varPart);
                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    summaryVar.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Attribute;
                }
                else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    DefineVariableBasedOnBasedOnReference(summaryVar);
                }
                else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
                {
                    DefineVariableBasedOnBasedOnSDTITem(summaryVar);
                }

                yield return new FormVariable(summaryVar, "SelectionSummaryVariable");
            }
        }

		/// <summary>
		/// Types the variable from BasedOn: Domain goes to DomainBasedOn, and every other based-on
		/// kind is treated as an attribute key.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public void DefineVariableBasedOnBasedOnReference(Variable var)
        {
            if (this.BasedOn.BasedOn == BasedOnType.Domain)
            {
                var.DomainBasedOn = KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Domain;
            }
            else
            {
                var.AttributeBasedOn = KBObject.Get(FormDesignerPart.Model, this.BasedOn.ObjKey) as Attribute;
            }
        }

		/// <summary>
		/// Finds the SDT item reached by FieldSpecifier inside the referenced SDT and copies its
		/// type onto the variable.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public void DefineVariableBasedOnBasedOnSDTITem(Variable var)
        {
            var attitem = CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
            EDBTypeHelper.DefineVariableBasedOnSDTITem(var, attitem);
        }

		/// <summary>
		/// Lets the slot definition choose an attribute from the data source, then stores it in the
		/// property that matches Source. A key attribute also marks SelectedKey.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
        {
            AbstractAttribute attSelector = null;
            bool isPK;
            varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out attSelector, out isPK);
            if (attSelector != null)
            {
                // CandidateInternalName is set from the inferred attribute for every source type.
                this.CandidateInternalName = attSelector.Name;


                switch (this.Source)
                {
                    case DynamicLayoutVariableSourceEnum.SDT:
                        this.Field = attSelector.Name;
                        break;
                    case DynamicLayoutVariableSourceEnum.Variable:
                        this.BasedOn = attSelector.BasedOn;
                        break;
                    case DynamicLayoutVariableSourceEnum.Attribute:
                        this.Attribute = new KBObjectReference(attSelector.BasedOn.ObjKey);
                        break;
                }

                if (isPK)
                {
                    this.SelectedKey = true;
                }
            }


            // The load flags are only ever switched on here, never reset to false: a base
            // transaction enables LoadFromAttribute, and a data provider enables
            // LoadFromDataProvider.
            var grid = this.GetParent<BaseGridNode>();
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

		[MethodImpl(MethodImplOptions.NoInlining)]
        public string GetColumnFiltersSectionControlName()
        {
            return this.GetControlNameFromId("ColumnsFilterSection");
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        public string GetEffectiveVariableName()
        {
            return this.VariableName;
        }

		/// <summary>
		/// True when Include is set or when the matching slot definition is mandatory.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        private bool WillBeIncluded()
        {
            return Include || !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.Where(n => n.InternalName == this.LayoutSlotName).FirstOrDefault()).Optional;
        }

		/// <summary>
		/// Finds the SDT this node reads from and the level path inside it. The parent's BasedOnSDT
		/// wins with an empty level. Otherwise the grandparent grid's GridSDT and LevelGridSDT are
		/// used, and with no grid both are null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            if (node.Parent == null)
            {
                levelSDT = string.Empty;
                return null;
            }

            var parent = node.Parent as LayoutContentNode;
            if (parent.BasedOnSDT != null)
            {
                levelSDT = string.Empty;
                return parent.BasedOnSDT;
            }

            var sdtParentGrid = node.Parent.Parent as BaseGridNode;
            levelSDT = sdtParentGrid?.LevelGridSDT;
            if (sdtParentGrid != null)
            {
                return sdtParentGrid.GridSDT;
            }

            return null;
        }

		/// <summary>
		/// Returns null when there is no reference or the referenced object is not an SDT.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public SDT GetSDTFromReference(KBObjectReference objref)
        {
            KBObject sdt;
            if (objref != null)
            {
                sdt = objref.GetKBObject(this.FormDesignerPart.Model);
                if (sdt is SDT)
                {
                    return sdt as SDT;
                }
            }

            return null;
        }

		/// <summary>
		/// Walks FieldSpecifier segment by segment through the SDT structure, matching names
		/// case-insensitively and prefixing collection levels with "Item(0).". Example: a
		/// collection root, collection level "Lines" and leaf "Amount" turn "Lines.Amount" into
		/// "Item(0).Lines.Item(0).Amount".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetFieldSpecifier()
		{
            SDT sdt = this.GetSDTFromReference(this.SDT);
            var structureParts = sdt.Parts.Get<SDTStructurePart>();

            string[] spec = this.FieldSpecifier.Split(new[] { '.' });

            ISDTStructureItem root = structureParts.Root;
            var sb = new StringBuilder();
            int lastIndex = 0;

            for (int i = 0; i < spec.Length && root is SDTLevel; i++)
            {
                SDTLevel level = root as SDTLevel;
                string field = spec[i];

                if (i > 0)
                {
                    sb.Append(".");
                }

                if (level.IsCollection)
                {
                    sb.Append("Item(0)." + field);
                }
                else
                {
                    sb.Append(field);
                }

                var childrens = level.Items.Where(it => it.Name.ToLowerInvariant() == field.ToLowerInvariant());

                // A segment with no matching child stops generation with an error naming the field
                // and the SDT.
                if (childrens.Count() <= 0)
                {
                    throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDTItemIsNotDefined, field, sdt.Name));
                }

                root = (ISDTStructureItem)childrens.ElementAt(0);
                lastIndex = i;
            }

            // The path is accepted only if the walk ended on a leaf item at the last segment. A
            // path that ends on a level, or reaches a leaf before its last segment, returns null.
            if (!(root is SDTLevel) && lastIndex == spec.Length - 1)
            {
                return sb.ToString();
            }

            return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsSelectedKey()
        {
            return this.SelectedKey;
        }

        /// <summary>
        /// Each read creates a new ClassType for the "Attribute_Grid" class.
        /// </summary>
        public ClassType Theme
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                return new ClassType(FormDesignerPart.Model, "Attribute_Grid");
            }
        }

        /// <summary>
        /// This and the ShowIn* flags below are constant true, so the column is visible at every
        /// screen size.
        /// </summary>
        public bool Visible
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                return true;
            }
        }
        public bool ShowInExtraSmall
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                return true;
            }
        }

        public bool ShowInSmall
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                return true;
            }
        }
        public bool ShowInMedium
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                return true;
            }
        }
        public bool ShowInLarge
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                return true;
            }
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldShowInSelectedGrid()
        {
            return false;
        }

        /// <summary>
        /// This and GridKeyVariableName return null, since this item supplies neither name.
        /// </summary>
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
		/// Loading from an attribute needs all three: a BasedOn, that BasedOn being an attribute,
		/// and the LoadFromAttribute flag.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldLoadFromAttribute()
        {
            return (this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Att && this.LoadFromAttribute);
        }

        public string VariableName
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                return this.GetVariableNameFromId("Variable");
            }
        }

		/// <summary>
		/// Data-provider grids never load from the attribute; they use the data-provider branch of
		/// AppendLoadEventInitializationCode instead.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool EffectiveShouldLoadFromAttribute(BaseGridNode.GridType_Enum gridType)
        {
            return (this.ShouldLoadFromAttribute() && (gridType != BaseGridNode.GridType_Enum.DataProviderGrid));
        }

		/// <summary>
		/// Appends the grid load-event lines for this variable. Example: variable "Price" based on
		/// attribute "ProductPrice" emits "&amp;Price = ProductPrice"; in a data-provider grid it
		/// copies the same-named member of the grid's DataProviderSdtItem variable.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            bool isLoaded = false;
            switch (grid_type)
            {
                case BaseGridNode.GridType_Enum.WithBaseTable:
                case BaseGridNode.GridType_Enum.WithoutBaseTableForEachInfered:
                    {
                        if (this.EffectiveShouldLoadFromAttribute(grid_type))
                        {
                            KBObjectReference att = new KBObjectReference((EntityKey)this.BasedOn.ObjKey);
                            sb.AppendLine("&" + this.GetVariableNameFromId("Variable") + " = " + att.GetName(this.FormDesignerPart.Model));
                            isLoaded = true;
                        }
                    }

                    break;

                case BaseGridNode.GridType_Enum.DataProviderGrid:
                    {
                        if (this.LoadFromDataProvider)
                        {
                            sb.AppendLine("&" + this.GetVariableNameFromId("Variable") + " = &" + gridNode.GetVariableNameFromId("DataProviderSdtItem") + "." + this.GetVariableNameFromId("Variable"));
                            isLoaded = true;
                        }
                    }

                    break;
            }

            // A Variable-source node that was not loaded is reset: Boolean types get "= False",
            // others get ".SetEmpty()". Attribute and SDT sources emit nothing here.
            if (!isLoaded && this.Source == DynamicLayoutVariableSourceEnum.Variable)
            {
                if (this.DataType == eDBType.Boolean)
                {
                    sb.AppendLine("&" + this.GetVariableNameFromId("Variable") + " = False");
                }
                else
                {
                    sb.AppendLine("&" + this.GetVariableNameFromId("Variable") + ".SetEmpty()");
                }
            }
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsBasedOnAttribute()
        {
            return (this.AttributeBasedOn() != null);
        }

		/// <summary>
		/// Returns the BasedOn key only when it refers to an attribute. The null-conditional access
		/// makes a missing BasedOn return null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public EntityKey AttributeBasedOn()
        {
            if (this.BasedOn?.BasedOn == BasedOnType.Att)
            {
                return (EntityKey)this.BasedOn.ObjKey;
            }

            return null;
        }

        public eDBType DataType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                return this.TypeInfo.Type;
            }
        }

        /// <summary>
        /// Resolves the type according to Source: the referenced attribute, the BasedOn typed
        /// object, or the SDT item at FieldSpecifier.
        /// </summary>
        public ITypedObject TypeInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    return this.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
                }
                else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    return this.BasedOn.GetTypedObject(FormDesignerPart.Model);
                }
                else
                {
                    return CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
                }
            }
        }

        /// <summary>
        /// Expression that reads this column's value. For SDT sources inside a grid it uses the
        /// grid's SDT variable and only the item's own name. Example:
        /// "&amp;Data.CurrentItem.Price". Outside a grid it returns an empty string.
        /// </summary>
        public string ValueExpression
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    return (this.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Name;
                }
                else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    return "&" + this.VariableName; 
                }

                SDTItem item = (SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
                BaseGridNode grid = GetParent<BaseGridNode>();
               
                if (grid != null)
                {
                    return "&" + grid.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + item.Name;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Name of the backing attribute or variable; SDT sources have none and return an empty
        /// string.
        /// </summary>
        public string EffectiveVarAttName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
                {
                    return (this.Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Name;
                }
                else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
                {
                    return this.VariableName;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Grid items built from this node are always reported as read-only.
        /// </summary>
        public bool Readonly
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                return true;
            }
        }

        /// <summary>
        /// No aggregation is offered: there is no aggregation variable, and the effective
        /// aggregation is None.
        /// </summary>
        public string AggregationVariableName
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                return null;
            }
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
        {
            return IncludeAggregation_Enum.None;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 20899;
		}
        
        /// <summary>
        /// The explicit interface member exposes the node's InternalName to grid consumers.
        /// </summary>
        string IGridItem.InternalName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
            {
                return this.InternalName;
            }
        }

		/// <summary>
		/// The interop validation interface forwards to the node's own IsValid.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool Jalnora.SELDAZO.ObjectDesigner.Interop.IValidateNode.IsValid()
		{
			return this.IsValid();
		}
    }
}
