/*
 * Binds one named slot of a dynamic layout to an attribute, a variable or an SDT field, and drives
 * how that slot is edited, validated and generated. LayoutSlotName ties the node to the
 * LayoutDefinitionVariableNode whose InternalName matches it. Several members look up that
 * definition through the parent LayoutContentNode to learn whether the slot is Optional. Source
 * decides which properties are visible, which defaults apply and which checks run. During
 * generation, ApplyTransformation rewrites or removes the matching layout XML, and
 * AddControlsToTransformationMap maps the definition's placeholder variable to the concrete
 * expression. GetVariables and InitializeGridVariable add the variable and its grid load code when
 * the source is a variable.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Xml;
using System.ComponentModel;
using System.Text.RegularExpressions;
using LanviRa.Resources;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Common.Serialization;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Language;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// One node serves as grid variable, grid attribute and grid SDT variable at once; which role
	/// applies at any moment depends only on the current Source value.
	/// </summary>
	[VariableDef("Variable", VariableVisibilityType_Enum.PublicVariable, "{InternalName}", true)]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(LanviRa.Resources.Icons))]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(LanviRa.Resources.Icons),
			InternalNameVisible = true,
			CaptionProperties = "LayoutSlotName:InternalName:Source:Attribute:Field:BasedOn:Include",
            ImageProperties = "Source:Include"
		)]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{
		#region Properties
		/// <summary>
		/// The base text depends on Include and Source; the slot name is then appended in
		/// parentheses when set. For example, attribute CustomerName in slot "Title" gives
		/// "CustomerName (Title)".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string slot = "";
				// Include set to false takes priority over any Source, even when the slot is not
				// optional.
				if (!Include)
					slot = "Not Included";
				else if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					if (Attribute != null)
						slot = Attribute.GetName(FormDesignerPart.Model);
					else
						slot = "Attribute";
				}
				else if (Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					// Both the SDT name and FieldSpecifier must be non-empty; otherwise the base
					// caption is used.
					if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))
						slot = string.Format("{0}.{1}", (SDT.GetName(FormDesignerPart.Model)), FieldSpecifier);
					else
						slot = base.InternalCaption;
				}
				else
				{	
					// Goes through the explicit IGridVariableNode implementation, which returns
					// this node's InternalName.
					slot = (this as IGridVariableNode).InternalName;
				}
				if (string.IsNullOrEmpty(LayoutSlotName))
					return slot;
				return slot + " (" + LayoutSlotName + ")";
			}
		}

		/// <summary>
		/// SDT sources always show the SDT icon, whether included or not. Other sources use
		/// WillBeIncluded, so a required slot keeps its normal icon even with Include false. The
		/// NOT_INCLUDED names match the IconDef attributes on the class.
		/// </summary>
		public override string ImageName
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.SDT)
					return "SDTVariable";
				else if (WillBeIncluded())
					return this.Source == DynamicLayoutVariableSourceEnum.Attribute ? "Attribute" : "Variable";
				else if (Source == DynamicLayoutVariableSourceEnum.Attribute)
					return "NOT_INCLUDED_ATT";
				else
					return "NOT_INCLUDED_VAR";
			}
		}

		/// <summary>
		/// This is the key that links the node to its layout definition entry. When it is empty,
		/// InternalCaption adds no suffix.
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
		/// IsVisibleProperty shows this only when the slot's definition is Optional or cannot be
		/// found, so a required slot cannot be turned off from the grid.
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
		/// Its default comes from GetDefaultValue: attribute and variable sources get a title,
		/// while SDT sources get no default.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Defaults to the parent LayoutContentNode's DefaultSource.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}

		/// <summary>
		/// Visible only inside a grid; InferPropertiesFromDatasource sets it when the definition
		/// prefers the primary key.
		/// </summary>
		[NodePropertyDefinition]
		[Description("Include In Selection Key")]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("LayoutSlotName")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}
		#endregion

		#region SDT related Properties

		/// <summary>
		/// Read-only here; its default is the reference found by SDTHandlingHelper.GetSDTReference
		/// for this node.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(SDT))]
		[Category("SDT Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[ReadOnly(true)]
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
		/// Defaults to Field, prefixed with the SDT variable name when there is one. For example,
		/// variable "Items" and Field "Price" give "Items.Price".
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[Category("SDT Definition")]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[ReadOnly(true)]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}
		#endregion

		#region Variable related Properties
		[NodePropertyDefinition]
		[Category("Variable Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		public BasedOnReference BasedOn
		{
			get { return GetPropertyValue<BasedOnReference>("BasedOn"); }
			set { SetPropertyValue("BasedOn", value); }
		}
		#endregion

		#region Attribute related Properties

		/// <summary>
		/// Defaults to true when the enclosing grid has a BaseTrn. InitializeGridVariable reads it
		/// for transaction grids.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Variable Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		/// <summary>
		/// Defaults to true when the enclosing grid has a DataProvider. InitializeGridVariable
		/// reads it for data provider grids.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Variable Definition")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }

		}

		[NodePropertyDefinition]
		[Category("Attribute Definition")]
		[KBObjectReferenceSettings(typeof(Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
		[BaseDesignerNodeVisibleResolver("Source")]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		#endregion

		#region IIsVisibleProperty Members
		/// <summary>
		/// grid is the nearest BaseGridNode ancestor, or null outside a grid. Property names not
		/// listed in the switch are always visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode grid = GetParent<BaseGridNode>();
			switch (propertyName)
			{
				case "SDT":
				case "Field":
				case "FieldSpecifier":
					return Source == DynamicLayoutVariableSourceEnum.SDT;
				case "Attribute":
					return Source == DynamicLayoutVariableSourceEnum.Attribute;
				case "BasedOn":
				case "VariableName":
					return Source == DynamicLayoutVariableSourceEnum.Variable;
				case "SelectedKey":
					return grid != null;
				case "Include":
					// Visible when no definition matches the slot name, or when the matching
					// definition is Optional.
					LayoutDefinitionVariableNode def = (LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
					return def == null ? true : def.Optional;
				case "LoadFromAttribute":
					if (Source != DynamicLayoutVariableSourceEnum.Variable)
						return false;
					// BasedOn is read from the supplied bag. Grid inclusion is decided by the
					// DataProvider checks, so at most one of LoadFromAttribute and
					// LoadFromDataProvider is visible: the first when the grid has no data
					// provider and the variable is attribute-based, the second when it has one.
					Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference basedOn = propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn");
					if (basedOn == null || basedOn.BasedOn != BasedOnType.Attribute || grid == null)
						return false;
					return grid.DataProvider == null;
				case "LoadFromDataProvider":
					if (Source != DynamicLayoutVariableSourceEnum.Variable || grid == null)
						return false;
					return grid.DataProvider != null;
				default:
					return true;
			}
		}
		
		#endregion

		#region IDesignerNodeRelationMaintainer2 Members

		/// <summary>
		/// Returns true only when it produced a non-null value. Description for an SDT source, and
		/// any unlisted property, return false. The LoadFrom cases box a bool, so they always
		/// return true.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Description")
			{
				DynamicLayoutVariableSourceEnum source = Source;
				if (source == DynamicLayoutVariableSourceEnum.Attribute)
					value = GetDefaultDescriptionForAttribute(properties);
				else if (source == DynamicLayoutVariableSourceEnum.Variable)
					value = GetDefaultDescriptionForVariable(properties);
			}
			else if (propertyName == "Source")
			{
				value = (this.Parent as LayoutContentNode).DefaultSource;
			}
			else if (propertyName == "SDT")
			{
				KBObjectReference sdtReference = null;
				string sdtVariableName = string.Empty;
				// Only the SDT reference is kept here; the variable name output is ignored.
				SDTHandlingHelper.GetSDTReference(this, out sdtReference, out sdtVariableName);
				value = sdtReference;
			}
			else if (propertyName == "FieldSpecifier")
			{
				KBObjectReference sdtReference = null;
				string sdtVariableName = string.Empty;
				SDTHandlingHelper.GetSDTReference(this, out sdtReference, out sdtVariableName);
				// The reference output is ignored here; only the SDT variable name decides the
				// prefix.
				if (!string.IsNullOrEmpty(sdtVariableName))
					value = sdtVariableName + "." + properties.GetPropertyValue<string>("Field");
				else
					value = properties.GetPropertyValue<string>("Field");
			}
			else if (propertyName == "LoadFromDataProvider")
			{
				BaseGridNode grid = GetParent<BaseGridNode>();
				value = grid != null && grid.DataProvider != null;
			}
			else if (propertyName == "LoadFromAttribute")
			{
				BaseGridNode grid = GetParent<BaseGridNode>();
				value = grid != null && grid.BaseTrn != null;
			}
			return value != null;
		}

		/// <summary>
		/// Uses the chosen attribute's ContextualTitleProperty. With no attribute, it falls back to
		/// the singular form of the node's InternalName.
		/// </summary>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			KBObjectReference attribute = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (attribute != null)
				return (attribute.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Attribute).ContextualTitleProperty;
			return Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		/// <summary>
		/// An attribute-based variable takes the attribute's title. Any other variable uses its
		/// singularized InternalName with a space put between each lowercase-uppercase pair: if
		/// ToSingular yields "CustomerName", the result is "Customer Name".
		/// </summary>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference basedOn = properties.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("BasedOn");
			if (basedOn != null && basedOn.BasedOn == BasedOnType.Attribute)
				return ((Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, basedOn.ObjKey)).ContextualTitleProperty;

			string internalName = properties.GetPropertyValue<string>("InternalName");
			if (!string.IsNullOrEmpty(internalName))
				return Regex.Replace(Pluralizer.ToSingular(internalName), "([a-z])([A-Z])", "$1 $2");
			return string.Empty;
		}

		#endregion

		#region IDesignerNodeRelationMaintainer3 Members

		/// <summary>
		/// An optional slot that is excluded is not validated and counts as valid. A required slot
		/// is validated even when Include is false. Each source checks one required setting and
		/// stops at the first error, reporting the slot name, the parent's caption and this node's
		/// position.
		/// </summary>
		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			bool isSlotIncluded = true;
			if (!Include)
				isSlotIncluded = !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName)).Optional;
			if (!isSlotIncluded)
				return true;

			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					if (Attribute == null)
					{
						output.Add(new OutputError(string.Format(
						                               LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute,
						                               this.LayoutSlotName,
						                               (this.Parent as LayoutContentNode).InternalCaption),
						                           MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					return true;
				case DynamicLayoutVariableSourceEnum.Variable:
					if (BasedOn == null)
					{
						output.Add(new OutputError(string.Format(
						                               LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn,
						                               this.LayoutSlotName,
						                               (this.Parent as LayoutContentNode).InternalCaption),
						                           MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					// The name must be one or more ASCII letters, digits or underscores:
					// "Customer_1" passes, "Customer Name" fails.
					if (!Regex.IsMatch(VariableName, "^[A-Za-z0-9_]+$"))
					{
						output.Add(new OutputError(string.Format(
						                               LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers,
						                               this.LayoutSlotName,
						                               (this.Parent as LayoutContentNode).InternalCaption),
						                           MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					return true;
				case DynamicLayoutVariableSourceEnum.SDT:
					if (string.IsNullOrEmpty(FieldSpecifier))
					{
						output.Add(new OutputError(string.Format(
						                               LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier,
						                               this.LayoutSlotName,
						                               (this.Parent as LayoutContentNode).InternalCaption),
						                           MessageLevel.Error, new FormDesignerPosition(this)));
						return false;
					}
					return true;
				default:
					return true;
			}
		}
		
		#endregion

		#region IPropertyBagUpdateAccesor Members

		public string SelectedVariableName
		{
			// Always null for this node type.
			get { return null; }
		}
		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// The definition's VariableXpathSearchExpression finds the layout elements this slot
		/// controls. An excluded optional slot removes them all; otherwise each one is rewritten
		/// and reported back through modifiedNodes.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			// If there is an Optional setting:
			var node = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);
			if (node.Optional && !Include)
			{
				// Matches are collected first so the document is not changed while the node list
				// from SelectNodes is still being enumerated.
				List<XmlNode> nodesToRemove = new List<XmlNode>();
				foreach (XmlNode att in xml.SelectNodes(node.VariableXpathSearchExpression))
				{
					nodesToRemove.Add(att);
				}

				foreach (XmlNode att in nodesToRemove)
				{
					att.ParentNode.RemoveChild(att);
				}
			}
			else
			{
				// This branch also runs for a required slot with Include false, in line with
				// WillBeIncluded.
				foreach (XmlNode att in xml.SelectNodes(node.VariableXpathSearchExpression))
				{
					// Sets the control's data binding to the expression from GetAttributeValue,
					// then sets its label from Description.
					att.Attributes["attribute"].Value = GetAttributeValue();
					SDLayoutHelper.SetProperty(att, "labelCaption", Description);

					if (Source == DynamicLayoutVariableSourceEnum.SDT)
						SDLayoutHelper.SetProperty(att, "fieldSpecifier",
							 SDTHandlingHelper.GetFieldSpecifier(FormDesignerPart.Model, SDT, FieldSpecifier));
					modifiedNodes.Add(att);
				}

			}
		}

		/// <summary>
		/// Finds the enclosing node that defines the SDT and returns its variable name. It throws
		/// SDPanelDesignerException, naming Field, when there is no such node.
		/// </summary>
		public string GetSDTVariableName()
		{
			Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode sdtNode = (Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);
			if (null == sdtNode)
				throw new SDPanelDesignerException(string.Format(Messages.VariableNodeMustExistWithinSDTSection, Field));
			return SDTHandlingHelper.GetSDTVariableName_recursive(sdtNode);
		}

		/// <summary>
		/// Attribute sources give the bare attribute name; variable and SDT sources give an
		/// "&amp;"-prefixed variable name. For example, a generated variable name "Amount" gives
		/// "&amp;Amount". Any other Source throws.
		/// </summary>
		private string GetAttributeValue()
		{
			string strAET = "";
			switch (this.Source)
			{
				case DynamicLayoutVariableSourceEnum.SDT:
					strAET = "&" + GetSDTVariableName();
					break;
				case DynamicLayoutVariableSourceEnum.Attribute:
					strAET = Attribute.GetName(FormDesignerPart.Model);
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					strAET = "&" + GetVariableNameFromId("Variable");
					break;
				default:
					throw new SDPanelDesignerException(string.Format(Messages.ErrorUnsupportedSourceForLayoutVariable, (this as LayoutVariableNode).Name));
			}
			return strAET;
		}

		/// <summary>
		/// The key is "&amp;" plus the definition node's own placeholder variable name, so layout
		/// references to that placeholder can be swapped for this node's concrete expression.
		/// Excluded optional slots add nothing.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			LayoutDefinitionVariableNode node = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(
				n => n.InternalName == LayoutSlotName);

			if (!node.Optional || Include)
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute || Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					// Source = Attribute or Variable
					variableNameMap["&" + node.GetVariableNameFromId("Variable")] =
					GetAttributeValue();
				}
				else
				{
					// Only the direct grandparent is checked for a grid. With SDT variable "Items"
					// and FieldSpecifier "Price", this gives "&Items.CurrentItem.Price" inside a
					// grid and "&Items.Price" outside one.
					if (base.Parent.Parent is BaseGridNode)
					{
						// Source = SDT but within a Grid
						variableNameMap["&" + node.GetVariableNameFromId("Variable")] =
							GetAttributeValue() + ".CurrentItem." + this.FieldSpecifier;
					}
					else
					{
						// Source = SDT outside a Grid
						variableNameMap["&" + node.GetVariableNameFromId("Variable")] =
							GetAttributeValue() + "." + this.FieldSpecifier;
					}
				}
			}
		}

		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Only a Variable source contributes a variable. The iterator runs lazily, so nothing is
		/// looked up until the result is enumerated.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (DynamicLayoutVariableSourceEnum.Variable != this.Source)
				yield break;

			Genexus.Common.Variable v = new Genexus.Common.Variable(varPart);
			// Any BasedOn kind other than Domain is treated as an attribute. The as-casts give
			// null when the fetched object is of another type.
			if (BasedOn.BasedOn != Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Domain)
			{
				v.AttributeBasedOn = KBObject.Get(((BaseDesignerNode)this).FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			}
			else  // Domain
			{
				v.DomainBasedOn = KBObject.Get(((BaseDesignerNode)this).FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
			}
			// The name "Variable" matches the id passed to GetVariableNameFromId in VariableName
			// and GetAttributeValue, so all three refer to the same variable.
			yield return new FormVariable(v, "Variable");
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Picks one attribute in a fixed order of preference: primary key, description, image,
		/// then a candidate whose BasedOn is the preferred domain, then a candidate whose BasedOn
		/// object is itself based on that domain. Each later step runs only if nothing was chosen
		/// yet.
		/// </summary>
		internal void InferPropertiesFromDatasource(
			AbstractAttribute pkAtt,
			AbstractAttribute datt,
			AbstractAttribute iatt,
			List<AbstractAttribute> candidateAttributes,
			LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute selected = null;
			if (varDefinition.PreferPrimaryKey)
			{
				selected = pkAtt;
				// SelectedKey is set even when pkAtt is null, in which case selection falls
				// through to the later preferences.
				SelectedKey = true;
			}

			if (selected == null && varDefinition.PreferDescriptionAttribute)
			{
				selected = datt;
			}

			if (selected == null && varDefinition.PreferImageAttribute)
			{
				selected = iatt;
			}

			if (selected == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				selected = candidateAttributes.FirstOrDefault(
					t => t.BasedOn.ObjKey == varDefinition.PreferAttributesBasedOnDomain.ObjKey
				);
			}

			if (selected == null && varDefinition.PreferAttributesBasedOnDomain != null)
			{
				selected = candidateAttributes.FirstOrDefault(
					t =>
					{
						// Second pass: the candidate's BasedOn object is fetched, and the
						// candidate matches when that object's own domain is the preferred one.
						Jalnora.Genexus.Common.IDomainTypedObject typedObject = KBObject.Get(FormDesignerPart.Model, t.BasedOn.ObjKey) as Jalnora.Genexus.Common.IDomainTypedObject;
						if (typedObject == null || typedObject.DomainBasedOn == null)
							return false;
						return (typedObject.DomainBasedOn.Key == varDefinition.PreferAttributesBasedOnDomain.ObjKey);
					}
				);
			}

			if (selected != null)
			{
				CandidateInternalName = selected.Name;
				Field = selected.Name;
				BasedOn = selected.BasedOn;
				// The Attribute reference is built from selected.BasedOn's key, the same key
				// stored in BasedOn.
				Attribute = new KBObjectReference(selected.BasedOn.ObjKey);
			}
			else
			{
				// With no match, the source name (for example "Attribute") becomes the candidate
				// internal name.
				CandidateInternalName = Source.ToString();
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Will this variable be output in the layout? (Optional variables aren't in some situations)
		/// 
		/// Use this function when you had the following code: 
		///  if (this.Optional==NO || this.Include=YES)
		///  { ... }
		///</summary>
		private bool WillBeIncluded()
		{
			// When Include is true this short-circuits, so the definition is looked up only for
			// excluded nodes.
			return this.Include || !((LayoutDefinitionVariableNode)(this.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName)).Optional;
		}
		#endregion

		#region IGridVariableNode Members

		public bool ShowInSelectedGrid
		{
			get { return false; }
		}

		public string GridKeyVariableName
		{
			get { return null; }
		}

		public string VariableName
		{
			// Same generated name that GetVariables registers and GetAttributeValue prefixes with
			// "&".
			get { return GetVariableNameFromId("Variable"); }
		}

		/// <summary>
		/// A transaction grid gets "&amp;Var = AttName" when the variable is attribute-based and
		/// LoadFromAttribute is set. A data provider grid gets "&amp;Var = &amp;Item.Var" when
		/// LoadFromDataProvider is set. For example, VariableName "Price" and item variable
		/// "DPItem" give "&amp;Price = &amp;DPItem.Price". Other grid types give an empty string.
		/// </summary>
		public string InitializeGridVariable(GridType_Enum GridType, BaseGridNode baseGridNode)
		{
			StringBuilder init = new StringBuilder();

			if (GridType == GridType_Enum.TransactionGrid)
			{
				if (this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute)
				{
					KBObjectReference attributeReference = new KBObjectReference(BasedOn.ObjKey);
					init.AppendLine(string.Format("&{0} = {1}", VariableName, attributeReference.GetName(FormDesignerPart.Model)));
				}
			}
			else if (GridType == GridType_Enum.DataProviderGrid)
			{
				if (this.LoadFromDataProvider)
				{
					// The right side reads the grid's DataProviderSdtItem variable member with the
					// same name as this variable.
					init.AppendLine(string.Format("&{0} = &{1}.{0}", VariableName, baseGridNode.GetVariableNameFromId("DataProviderSdtItem")));
				}
			}
			return init.ToString();
		}

		string IGridVariableNode.InternalName
		{
			// Returns the base InternalName; InternalCaption uses it for variable sources.
			get { return this.InternalName; }
		}

		#endregion

		#region IGetHelpPageId Members

		public override int GetHelpPageId()
		{
			return 20899;
		}
		#endregion

		#region IValidateNode Members

		bool IValidateNode.IsValid()
		{
			// Forwards to the node's own IsValid.
			return this.IsValid();
		}
		#endregion
	}
}
