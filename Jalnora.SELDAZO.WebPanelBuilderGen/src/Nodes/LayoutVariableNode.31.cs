/*
 * Represents one variable slot of a layout in the web panel designer, filled from a variable, an
 * attribute or an SDT field as chosen by Source. In the designer tree it supplies its caption and
 * icon, decides which properties to show and computes their defaults. It checks that the chosen
 * source is complete. During generation it rewrites the layout XML and HTML form: elements of an
 * excluded optional slot are removed, and the others are bound to this node's attribute, variable
 * or SDT field. It also fills the name maps used in that rewrite and yields the variables the
 * panel needs. Many members find their slot definition as the child of the parent content node's
 * layout definition elements whose InternalName equals LayoutSlotName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;

using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Constants;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Architecture.UI.Framework.Explorer;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;

using Artech.Architecture.UI.Framework.Providers;
using Artech.Genexus.Common;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Architecture.UI.Framework.Dialogs;
using Artech.Architecture.UI.Framework.Dialogs.Options;
using Artech.Genexus.Common.Parts;
using Artech.Common.Location;
using Artech.Common.Helpers.Language;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ids declared by these attributes ("RowSelectionVariable", "SelectionSummaryVariable",
	/// "SDTControlName", "Variable", "ColumnsFilterSection") are the ones later passed to
	/// GetVariableNameFromId and GetControlNameFromId, and the variable ids match the second
	/// argument of each FormVariable yielded by GetVariables.
	/// </summary>
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]	
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include")]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDef("SDTControlName", ControlType_Enum.Img, ControlVisibilityType_Enum.Private, "SDTLayoutVariable_{InternalName}", true)]
	[VariableDef("Variable", VariableVisibilityType_Enum.Private, "{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Html, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		/// <summary>
		/// Builds the caption from the source and then appends the slot. For example, Source SDT
		/// with an SDT named "Customer", FieldSpecifier "Address.City" and slot "Main" gives
		/// "Customer.Address.City (Main)". An excluded node gives "Not Included (Main)". An empty
		/// slot name gives a " (Invisible)" suffix instead.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string caption;
				if (!Include)
				{
					caption = "Not Included";
				}
				else
				{
					switch (Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							if (Attribute != null)
							{
								caption = Attribute.GetName(FormDesignerPart.Model);
							}
							else
							{
								caption = "Attribute";
							}
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							// Any missing piece (no SDT reference, an SDT with no name, or no
							// FieldSpecifier) falls back to the base caption rather than showing a
							// partial "Name." string.
							if (SDT == null || string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) || string.IsNullOrEmpty(FieldSpecifier))
							{
								caption = base.InternalCaption;
							}
							else
							{
								caption = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
							}
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
						// Variable and any unlisted source show the node's InternalName.
						default:
							caption = InternalName;
							break;
					}
				}

				if (string.IsNullOrEmpty(LayoutSlotName))
				{
					return caption + " (Invisible)";
				}

				return caption + " (" + LayoutSlotName + ")";
			}
		}

		/// <summary>
		/// Attribute and Variable sources switch to the NOT_INCLUDED_* icons declared above when
		/// the node has no slot or WillBeIncluded is false; SDT sources always show the same icon.
		/// </summary>
		public override string ImageName
		{
			get
			{
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (!string.IsNullOrEmpty(LayoutSlotName) && WillBeIncluded())
						{
							return "Attribute";
						}
						return "NOT_INCLUDED_ATT";

					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";

					case DynamicLayoutVariableSourceEnum.Variable:
					default:
						if (!string.IsNullOrEmpty(LayoutSlotName) && WillBeIncluded())
						{
							return "Variable";
						}
						return "NOT_INCLUDED_VAR";
				}
			}
		}

		/// <summary>
		/// Name of the layout definition element this node fills. When it is empty, the caption
		/// reads "(Invisible)", both Apply methods leave the XML untouched and no name-map entries
		/// are added.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue("")]
		[ReadOnly(true)]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// Only has an effect when the matching slot definition is Optional; IsVisibleProperty
		/// shows it only in that case, and every inclusion check treats a non-optional slot as
		/// included regardless of this value.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		public bool Include
		{
			get { return GetPropertyValue<bool>("Include"); }
			set { SetPropertyValue("Include", value); }
		}

		/// <summary>
		/// The default text is produced by GetDefaultValue from the attribute or variable setup;
		/// SDT sources get no default.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// Marks this column as part of the grid selection key. GetDefaultValue sets it to true
		/// when the related attribute belongs to the root-level primary key of the grid's base
		/// transaction.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[System.ComponentModel.Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}
		
		#region SDTDefinition

		[Category("SDT Definition")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[BaseDesignerNodeVisibleResolver("Source")]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition(NotNull=true)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		[NodePropertyDefinition(NotNull=true)]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		public string Field
		{
			get { return GetPropertyValue<string>("Field"); }
			set { SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// Dotted path into the SDT; its default is the parent's SDT level followed by Field, e.g.
		/// level "Orders" and Field "Amount" give "Orders.Amount".
		/// </summary>
		[NodePropertyDefinition(NotNull=true)]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}

		#endregion

		#region VariableDefinition
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition]
		[Category("Variable Definition")]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Variable Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[NodePropertyDefinition]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Variable Definition")]		
		[NodePropertyDefinition]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		#endregion

		#region AttributeDefinition
		
		[Category("Attribute Definition")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[BaseDesignerNodeVisibleResolver("Source")]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		#endregion
		

		/// <summary>
		/// No extra grid control properties are contributed; callers always get an empty
		/// dictionary.
		/// </summary>
		public Dictionary<String, Object> GetPropertiesForGridControl()
		{
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// True only inside a grid that asks for new row selection and when the data type is not
		/// one that EDBTypeHelper reports as unsupported for selection. Reading DataType resolves
		/// TypeInfo for the current source.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode gridNode = GetParent<BaseGridNode>();

				if (gridNode == null)
				{
					return false;
				} 
				else if (gridNode.ShouldGenerateNewRowSelection() && !EDBTypeHelper.IsSelectionUnsupportedDataType(DataType))
				{
					return true;
				}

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
		/// Shows each property only for the source it belongs to. Names that are not listed are
		/// always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode gridNode = GetParent<BaseGridNode>();

			switch (propertyName)
			{
				case "Include":
					{
						// Include is shown only when the slot definition is Optional; if no
						// definition matches LayoutSlotName it stays visible.
						LayoutDefinitionVariableNode varLayout = (LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
						if (varLayout != null)
						{
							return varLayout.Optional;
						}

						return true;
					}

				case "Attribute":
					{
						return Source == DynamicLayoutVariableSourceEnum.Attribute;
					}
				case "VariableName":
				case "BasedOn":
				case "LoadFromAttribute":
				case "LoadFromDataProvider":
					{
						return Source == DynamicLayoutVariableSourceEnum.Variable;
					}

				case "SDT":
				case "Field":
				case "FieldSpecifier":
					{
						return Source == DynamicLayoutVariableSourceEnum.SDT;
					}
				// The selection key only makes sense when the node sits somewhere under a grid.
				case "SelectedKey":
					{
						return gridNode != null;
					}
			}
			return true;
		}

		/// <summary>
		/// Returns true only when a default was produced; a null value means no default. The SDT
		/// case can yield null and so report none. SelectedKey only ever defaults to true, never to
		/// false. The two load flags always yield a boxed bool, so they always report a default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			switch (propertyName)
			{
				case "Description":
					{
						// Only Attribute and Variable sources get a default description; SDT
						// leaves value null.
						DynamicLayoutVariableSourceEnum source = Source;
						switch (source)
						{
							case DynamicLayoutVariableSourceEnum.Attribute:
								value = GetDefaultDescriptionForAttribute(properties);
								break;
							case DynamicLayoutVariableSourceEnum.Variable:
								value = GetDefaultDescriptionForVariable(properties);
								break;
						}
					}
					break;
				case "SDT":
					{
						string levelSDT;
						// The level is discarded here; only the SDT reference is the default.
						value = GetParentSDTAndLevel(this, out levelSDT);
					}
					break;
				// With no level the field name is used alone, e.g. Field "Amount" gives "Amount".
				case "FieldSpecifier":
					{
						string levelSDT = string.Empty;
						GetParentSDTAndLevel(this, out levelSDT);
						if (!string.IsNullOrEmpty(levelSDT))
						{
							value = levelSDT + "." + Field;
						}
						else
						{
							value = Field;
						}
					}
					break;
				case "Source":
					{
						value = (Parent as LayoutContentNode).DefaultSource;
					}
					break;
				case "SelectedKey":
					{
						Jalnora.Genexus.Common.Objects.Attribute relatedAtt = GetRelatedAttribute();
						Transaction t = GetRelatedTransaction();
						if (relatedAtt != null && t != null)
						{
							// Only the root level's primary key is searched, matching by attribute
							// name, so a key attribute of a nested level does not make this a
							// selection key.
							TransactionAttribute rootAtt = t.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name);

							if (rootAtt != null)
							{
								value = true;
							}
						}
					}
					break;
				case "LoadFromAttribute":
					{
						BaseGridNode gridNode = GetParent<BaseGridNode>();
						// Both loader flags default to whether the enclosing grid has a data
						// provider; a grid with no data provider gives false, which still counts
						// as a default.
						value = (gridNode != null && gridNode.DataProvider != null);
					}
					break;
				case "LoadFromDataProvider":
					{
						BaseGridNode gridNode = GetParent<BaseGridNode>();
						value = (gridNode != null && gridNode.DataProvider != null);
					}
					break;
			}
			return value != null;
		}

		/// <summary>
		/// Returns null when there is no enclosing LayoutGridNode, when it has no BaseTrn, or when
		/// the referenced object is not a Transaction.
		/// </summary>
		public Transaction GetRelatedTransaction()
		{
			LayoutGridNode gridNode = GetParent<LayoutGridNode>();
			
			if (gridNode != null && gridNode.BaseTrn != null)
			{
				return gridNode.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;
			}

			return null;
		}

		/// <summary>
		/// Resolves the attribute behind this node: the Attribute reference for Attribute sources,
		/// the BasedOn object for variables based on an attribute, and null for domain-based
		/// variables and SDT sources.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
		{
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					return Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn != null)
					{
						if (BasedOn.BasedOn == BasedOnType.Attribute)
						{
							return Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
						}
						else
						{
							break;
						}
					}
					break;
				case DynamicLayoutVariableSourceEnum.SDT:

				default:
					break;
			}

			return null;
		}

		/// <summary>
		/// Reads the Attribute from the property bag being resolved rather than from the node. With
		/// no attribute chosen it falls back to the singular form of InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			object value;
			Jalnora.Genexus.Common.Objects.Attribute att = null;

			KBObjectReference attRef = properties.GetPropertyValue<KBObjectReference>("Attribute");

			if (attRef == null)
			{
				return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
			}

			att = attRef.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;

			// The description is resolved in the context of the grid's base transaction, which may
			// be null outside a transaction-based grid.
			value = LanviRa.Utils.DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), att, true);

			return value;
		}


		/// <summary>
		/// Attribute-based variables take the attribute's description. Otherwise InternalName is
		/// made singular and split at camel-case humps; an empty name gives an empty description.
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object value;
			if (properties.GetPropertyValue<BasedOnReference>("BasedOn")?.BasedOn == BasedOnType.Attribute)
			{
				Jalnora.Genexus.Common.Objects.Attribute att = (Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey);
				value = LanviRa.Utils.DynamicDescriptionResolver.GetAttributeDescription(GetRelatedTransaction(), att, true);
			}
			else
			{
				if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
				{
					value = string.Empty;
				}
				else
				{
					value = Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));

					// Inserts a space between a lowercase letter and the uppercase letter after
					// it. For example, if ToSingular yields "OrderLine" the result is "Order
					// Line", and "orderID" becomes "order ID"; digits and underscores are left as
					// they are.
					value = System.Text.RegularExpressions.Regex.Replace(value as string, "([a-z])([A-Z])", "$1 $2");					

				}
			}
			return value;
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			return ValidateDataSource(output);
		}

		private bool ValidateDataSource(OutputMessages output)
		{
			// A node whose slot is optional and excluded is skipped entirely. A node with a
			// non-optional slot is validated even when Include is false, following the same rule
			// as WillBeIncluded.
			bool Parentincluded = Include || !((LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName)).Optional;

			if (!Parentincluded)
			{
				return true;
			}

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn == null)
					{
						// Each failure is reported at Warning level but still makes validation
						// return false, and validation stops at the first failure.
						output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
						return false;
					}
					// VariableName must be one or more letters, digits or underscores; "Total_2"
					// passes, while "Total-2" and an empty name fail.
					if (!Regex.IsMatch(this.VariableName, "^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute == null)
					{
						output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
						return false;
					}
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					// For SDT sources a non-empty FieldSpecifier is enough; the SDT reference
					// itself is not checked here.
					if (!String.IsNullOrEmpty(this.FieldSpecifier))
						return true;

					output.Add(new OutputError(String.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this) }));
					return false;

				default:
					break;

			}

			return true;
		}

		/// <summary>
		/// Rewrites the layout XML for this slot. Nodes matched by the definition's XPath are
		/// either collected for removal (optional and excluded) or bound to this node's value.
		/// Removal runs after the SelectNodes results have been enumerated, so the document is not
		/// changed while they are being walked.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			List<XmlNode> nodesToRemove = new List<XmlNode>();
			
			if (!String.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				if (varDefinition.Optional && !Include)
				{
					foreach (XmlNode n in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
					{
						nodesToRemove.Add(n);
					}
				}
				else
				{
					foreach (XmlNode att in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
					{
						// Binds the element to this node, e.g. "&Customer" for a variable source
						// or the attribute name for an attribute source. Each matched element is
						// expected to already carry an "attribute" attribute, while labelCaption
						// is created when it is missing.
						att.Attributes["attribute"].Value = GetAttributeValue();

						if (att.Attributes["labelCaption"] == null)
						{

							XmlAttribute labelCaption = xml.OwnerDocument.CreateAttribute("labelCaption");
							att.Attributes.Append(labelCaption);
						}
						att.Attributes["labelCaption"].Value = Description;

						// The grandparent being a grid means this node sits in a grid row's
						// content, so the control is made read-only.
						if (Parent.Parent is BaseGridNode)
						{
							WebLayoutHelper.SetProperty(att, "readonly", true.ToString());
						}

						// In a grid the field specifier goes through GetFieldSpecifier, which adds
						// "Item(0)." before the fields of collection levels; outside a grid the
						// stored path is used as it is.
						if (Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							WebLayoutHelper.SetProperty(att, "controlName", GetControlNameFromId("SDTControlName"));
							if (Parent.Parent is BaseGridNode)
							{
								WebLayoutHelper.SetProperty(att, "fieldSpecifier", GetFieldSpecifier());
							}
							else
							{
								WebLayoutHelper.SetProperty(att, "fieldSpecifier", FieldSpecifier);
							}
						}
					}
				}
			}

			foreach (XmlNode n in nodesToRemove)
			{
				n.ParentNode.RemoveChild(n);
			}
		}

		/// <summary>
		/// Same decisions as ApplyTransformation, applied to the HTML form with the definition's
		/// HTML XPath and the attribute names AttID, ReadOnly, ControlName and FieldSpecifier. No
		/// label caption is set here.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			List<XmlNode> nodesToRemove = new List<XmlNode>();
			
			if (!String.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				if (varDefinition.Optional && !Include)
				{
					foreach (XmlNode n in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
					{
						nodesToRemove.Add(n);
					}
				}
				else
				{
					foreach (XmlNode att in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
					{
						att.Attributes["AttID"].Value = GetAttributeValue();

						if (Parent.Parent is BaseGridNode)
						{
							WebLayoutHelper.SetProperty(att, "ReadOnly", "True");
						}

						if (Source == DynamicLayoutVariableSourceEnum.SDT)
						{
							WebLayoutHelper.SetProperty(att, "ControlName", GetControlNameFromId("SDTControlName"));
							if (Parent.Parent is BaseGridNode)
							{
								WebLayoutHelper.SetProperty(att, "FieldSpecifier", GetFieldSpecifier());
							}
							else
							{
								WebLayoutHelper.SetProperty(att, "FieldSpecifier", FieldSpecifier);
							}
						}
					}
				}
			}

			foreach (XmlNode n in nodesToRemove)
			{
				n.ParentNode.RemoveChild(n);
			}
		}

		/// <summary>
		/// Gives the name a control binds to: the attribute name, "&amp;" plus this node's
		/// variable, or "&amp;" plus the SDT variable of the nearest SDT-bearing parent. Any other
		/// source throws NotImplementedException.
		/// </summary>
		private string GetAttributeValue()
		{
			string attributeName;
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					return attributeName = Attribute.GetName(FormDesignerPart.Model);
				case DynamicLayoutVariableSourceEnum.Variable:
					return attributeName = "&" + GetVariableNameFromId("Variable");
				case DynamicLayoutVariableSourceEnum.SDT:
					BaseDesignerNode bd = CommonHelpers.GetParentSDTNode(this);
					attributeName = "&" + GetVariableSDT(bd);
					break;
				default:
					throw new NotImplementedException(LanviRa.Resources.Messages.LayoutVariableSourceNotSupported);
			}

			return attributeName;
		}

		/// <summary>
		/// A grid parent supplies its grid SDT variable; any other node is treated as a
		/// LayoutContentNode.
		/// </summary>
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			if (baseDesignerNode is BaseGridNode)
			{
				return (baseDesignerNode as BaseGridNode).GridSDTVariableName();
			}
			return ((baseDesignerNode as LayoutContentNode)).GetSDTVariableName();
		}

		/// <summary>
		/// Maps the slot definition's own variable ("&amp;" plus its name) to this node's binding,
		/// for included slots only. For example, with definition variable "Value", SDT variable
		/// "Items" and FieldSpecifier "Price", the value is "&amp;Items.CurrentItem.Price" inside a
		/// grid and "&amp;Items.Price" outside one. Dictionary.Add throws if the same definition
		/// variable is mapped twice into one map.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!String.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
				if (!varDefinition.Optional || Include)
				{
					if (Source == DynamicLayoutVariableSourceEnum.Variable || Source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), GetAttributeValue());
					}
					else if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{

						BaseDesignerNode baseSDTNode = CommonHelpers.GetParentSDTNode(this);
						string value = "&" + GetVariableSDT(baseSDTNode);
						
						if (this.Parent.Parent as BaseGridNode != null)
						{
							variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), value + ".CurrentItem." + FieldSpecifier);
						}
						else
						{
							variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), value + "." + FieldSpecifier);
						}
						// SDT slots also record which control name replaces the definition
						// variable.
						varAsControlNameMap.Add("&" +varDefinition.GetVariableNameFromId("Variable"), GetControlNameFromId("SDTControlName"));
					}
				}
			}
		}

		/// <summary>
		/// A lazy iterator, so nothing is built until the caller enumerates it. It yields up to
		/// three variables: the main variable for Variable sources only, then the row selection and
		/// selection summary variables. These last two copy their type from whichever source is
		/// active.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Variable var = new Variable(varPart);
				DefineVariableBasedOnBasedOnReference(var);

				yield return new FormVariable(var, "Variable");
			}

			if (GenerateRowSelectionVariable)
			{
				Variable var = new Variable(varPart);
			
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Variable:
						DefineVariableBasedOnBasedOnReference(var);
						break;
					case DynamicLayoutVariableSourceEnum.SDT:
						DefineVariableBasedOnBasedOnSDTITem(var);
						break;
					case DynamicLayoutVariableSourceEnum.Attribute:
						var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
						break;
				}
				
				yield return new FormVariable(var, "RowSelectionVariable");
			}

			BaseGridNode gridNode;

			// The summary variable is produced only when an enclosing grid lists this item in its
			// selection summary.
			if ((gridNode = GetParent<BaseGridNode>()) != null && gridNode.ContainsGridItemInSummary(this))
			{
				Variable var = new Variable(varPart);

				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.Variable:
						DefineVariableBasedOnBasedOnReference(var);
						break;
					case DynamicLayoutVariableSourceEnum.SDT:
						DefineVariableBasedOnBasedOnSDTITem(var);
						break;
					case DynamicLayoutVariableSourceEnum.Attribute:
						var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
						break;
				}

				yield return new FormVariable(var, "SelectionSummaryVariable");
			}
		}

		/// <summary>
		/// A Domain BasedOn sets the domain; any other BasedOn type is treated as an attribute.
		/// BasedOn must be set before this is called.
		/// </summary>
		public void DefineVariableBasedOnBasedOnReference(Variable var)
		{
			if (BasedOn.BasedOn == BasedOnType.Domain)
			{
				var.DomainBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
			}
			else
			{
				var.AttributeBasedOn = Jalnora.Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}
		}
		
		/// <summary>
		/// Resolves the SDT item at FieldSpecifier in the referenced SDT and lets EDBTypeHelper
		/// copy its type onto the variable.
		/// </summary>
		public void DefineVariableBasedOnBasedOnSDTITem(Variable var)
		{
			SDTItem sdtitem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), FieldSpecifier);
			EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtitem);
		}
		

		/// <summary>
		/// Fills this node from the data source: the slot definition picks an attribute from the
		/// candidates. The attribute's name becomes CandidateInternalName and the source-specific
		/// property (Field, BasedOn or Attribute). A primary-key pick turns SelectedKey on. Nothing
		/// here ever turns SelectedKey or the loader flags back off.
		/// </summary>
		internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute att;
			bool isPk;
			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out att, out isPk);
			if (att != null)
			{
				CandidateInternalName = att.Name;
				switch (Source)
				{
					case DynamicLayoutVariableSourceEnum.SDT:
						Field = att.Name;
						break;
					case DynamicLayoutVariableSourceEnum.Variable:						
						BasedOn = att.BasedOn;
						break;
					case DynamicLayoutVariableSourceEnum.Attribute:
						Attribute = new KBObjectReference(att.BasedOn.ObjKey);
						break;
				}

				if (isPk)
				{
					this.SelectedKey = true;
				}
			}
			
			BaseGridNode gridNode = this.GetParent<BaseGridNode>();
			if (gridNode != null)
			{
				// Inside a grid, loading from attribute is enabled when the grid has a base
				// transaction, and loading from the data provider when it has a data provider.
				if (gridNode.BaseTrn != null)
				{
					LoadFromAttribute = true;
				}
				if (gridNode.DataProvider != null)
				{
					LoadFromDataProvider = true;
				}
			}
		}

		public string GetColumnFiltersSectionControlName()
		{
			return GetControlNameFromId("ColumnsFilterSection"); 
		}

		public string GetEffectiveVariableName()
		{
			return this.VariableName;
		}
		/// <summary>
		/// A node counts as included when Include is set or when its slot is not optional.
		/// </summary>
		private bool WillBeIncluded()
		{
			return Include || !((LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName)).Optional;
		}

		/// <summary>
		/// Returns the SDT on which the parent content node is based or, when there is none,
		/// the SDT and level of the grid that contains it.
		/// </summary>
		/// <param name="node">the variable node being looked up</param>
		/// <param name="levelSDT">the name of the level that will be returned</param>
		/// <returns>the sdt reference</returns>
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			// A node with no parent gives no SDT and an empty level, so GetDefaultValue then
			// offers no SDT default and a FieldSpecifier equal to Field.
			if (node.Parent == null)
			{
				levelSDT = string.Empty;
				return null;
			}

			// The content node's own SDT takes precedence, with an empty level; only without it is
			// the grandparent grid's SDT and level used.
			LayoutContentNode contentNode = node.Parent as LayoutContentNode;
			if (contentNode.BasedOnSDT != null)
			{
				levelSDT = string.Empty;
				return contentNode.BasedOnSDT;
			}

			BaseGridNode gridNode = node.Parent.Parent as BaseGridNode;
			levelSDT = gridNode.LevelGridSDT;
			return gridNode.GridSDT;
		}

		/// <summary>
		/// Returns null for a null reference, for an object that cannot be resolved, or for an
		/// object that is not an SDT.
		/// </summary>
		public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
		{
			KBObject temp = null;
			if (objref != null)
			{
				temp = (KBObject)objref.GetKBObject(FormDesignerPart.Model);
				if (temp != null && temp is Jalnora.Genexus.Common.Objects.SDT)
				{
					return temp as Jalnora.Genexus.Common.Objects.SDT;

				}
			}
			return null;
		}

		/// <summary>
		/// Walks FieldSpecifier through the SDT structure and adds "Item(0)." wherever the current
		/// level is a collection. For example, a non-collection root holding a collection level
		/// "Lines" with a leaf "Amount" turns "Lines.Amount" into "Lines.Item(0).Amount". Matching
		/// is case-insensitive and uses the first match, and an unknown field throws
		/// WebPanelDesignerException.
		/// </summary>
		private string GetFieldSpecifier()
		{
			Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(this.SDT);
			Jalnora.Genexus.Common.Parts.SDTStructurePart sdtStruct = sdt.Parts.Get<Jalnora.Genexus.Common.Parts.SDTStructurePart>();
			string[] fieldArr = FieldSpecifier.Split('.');
			StringBuilder stb = new StringBuilder();
			int lastIndex = 0;
			Jalnora.Genexus.Common.Parts.SDT.ISDTStructureItem parentSDTItem = sdtStruct.Root;
			for (int i = 0; i < fieldArr.Length && parentSDTItem is Jalnora.Genexus.Common.Parts.SDT.SDTLevel; i++)
			{
				Jalnora.Genexus.Common.Parts.SDT.SDTLevel sdtLevel = (Jalnora.Genexus.Common.Parts.SDT.SDTLevel)parentSDTItem;
				string field = fieldArr[i];
				if (i > 0)
				{
					stb.Append(".");
				}
				if (sdtLevel.IsCollection)
				{
					stb.Append("Item(0)." + field);
				}
				else
				{
					stb.Append(field);
				}

				IEnumerable<Jalnora.Common.Helpers.Structure.IStructureItem> items = System.Linq.Enumerable.Where(sdtLevel.Items, (Jalnora.Common.Helpers.Structure.IStructureItem it) => it.Name.ToLowerInvariant() == field.ToLowerInvariant());
				if (System.Linq.Enumerable.Count(items) <= 0)
				{
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDTItemIsNotDefined, field, sdt.Name));
				}

				parentSDTItem = (Jalnora.Genexus.Common.Parts.SDT.ISDTStructureItem)System.Linq.Enumerable.ElementAt(items, 0);
				lastIndex = i;
			}

			// A path that ends on a level rather than a leaf gives null.
			if (parentSDTItem is Jalnora.Genexus.Common.Parts.SDT.SDTLevel)
			{
				return null;
			}

			// If a leaf is reached before the path runs out, the loop stops early and lastIndex is
			// below the last index, so null is returned.
			if (lastIndex == fieldArr.Length - 1)
			{
				return stb.ToString();
			}

			return null;
		}

		#region IGridItem Members
		/// <summary>
		/// The IGridItem members below mostly return fixed values: the "Attribute_Grid" class,
		/// visible at every size, read-only, and no selected, key or aggregation variable names.
		/// </summary>
		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		public ClassType Theme
		{
			get
			{
				return new ClassType(this.FormDesignerPart.Model, "Attribute_Grid");
			}
		}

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
		/// True only for a variable based on an attribute with LoadFromAttribute set.
		/// </summary>
		public bool ShouldLoadFromAttribute()
		{
			return BasedOn != null &&
					BasedOn.BasedOn == BasedOnType.Attribute &&
					this.LoadFromAttribute;
		}

		public string VariableName
		{
			get { return GetVariableNameFromId("Variable"); }
		}

		/// <summary>
		/// Emits assignments for the grid's Load event. A data provider grid with
		/// LoadFromDataProvider copies the same-named field, e.g. "&amp;Price = &amp;Item.Price"
		/// when the grid's DataProviderSdtItem variable is "Item", and stops there. SDT sources
		/// emit nothing. Otherwise an attribute-based variable with LoadFromAttribute gets
		/// "&amp;Price = " followed by the attribute name, with the line break written first.
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && LoadFromDataProvider)
			{
				sb.AppendLine(string.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), gridNode.GetVariableNameFromId("DataProviderSdtItem")));
				return;
			}

			if (Source == DynamicLayoutVariableSourceEnum.SDT)
			{
				return;
			}

			if (BasedOn.BasedOn == BasedOnType.Attribute && LoadFromAttribute && grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
			{
				Jalnora.Architecture.Common.Objects.KBObjectReference attRef = new Jalnora.Architecture.Common.Objects.KBObjectReference(BasedOn.ObjKey);
				sb.AppendFormat("\r\n&{0} = {1}", GetVariableNameFromId("Variable"), attRef.GetName(FormDesignerPart.Model));
			}
		}

		public Jalnora.Genexus.Common.eDBType DataType
		{
			get
			{
				return TypeInfo.Type;
			}
		}

		/// <summary>
		/// Type source per Source: the Attribute object, the BasedOn typed object, or, for SDT and
		/// any other source, the SDT item at FieldSpecifier. DataType reads its Type.
		/// </summary>
		public ITypedObject TypeInfo
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return (ITypedObject)BasedOn.GetTypedObject(FormDesignerPart.Model);
				}
				else
				{
					return (ITypedObject)CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), FieldSpecifier);
				}
			}
		}

		/// <summary>
		/// The expression for this column's value: the attribute name, "&amp;" plus the variable
		/// name, or for an SDT inside a grid "&amp;" plus the grid's SDTVariable, ".CurrentItem."
		/// and the SDT item's own name. An SDT source outside a grid gives an empty string.
		/// </summary>
		public string ValueExpression
		{
			get
			{
				SDTItem sdtItem;
				BaseGridNode sdtgridNode;

				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
				}
				if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return ("&" + VariableName);
				}

				sdtItem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(this.SDT), FieldSpecifier);

				if ((sdtgridNode = GetParent<BaseGridNode>()) != null)
				{
					// Only the resolved item's name is appended, not the full FieldSpecifier path;
					// e.g. grid variable "Rows" and item "Price" give "&Rows.CurrentItem.Price".
					return "&" + sdtgridNode.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdtItem.Name;
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// The attribute name or variable name; empty for SDT sources.
		/// </summary>
		public string EffectiveVarAttName
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
				}
				if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return this.VariableName;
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

		public Jalnora.SELDAZO.Common.IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			return K2B.Common.IncludeAggregation_Enum.NotApply;
		}


		public override int GetHelpPageId()
		{
			return 20899;
		}

		/// <summary>
		/// Explicit interface implementations that forward to the node's own InternalName and
		/// IsValid.
		/// </summary>
		string IGridItem.InternalName
		{
			get { return InternalName; }
		}


		bool IValidateNode.IsValid()
		{
			return IsValid();
		}
		#endregion




	}
}
