/*
 * Represents one variable slot of a dynamic layout in the form designer, bound to an attribute, a
 * variable or an SDT field according to its Source property. The parent LayoutContentNode supplies
 * a layout definition, and the child of that definition whose InternalName equals LayoutSlotName
 * decides whether the slot is optional. The icon, the Include property's visibility, validation
 * and both transformations look up that child. During generation, GetVariables declares the form
 * variables, and AddControlsToTransformationMap maps the definition's variable names to this
 * node's expressions. ApplyTransformation and ApplyTransformationToHtmlForm rewrite or remove the
 * matching XML nodes. Under a grid, the enclosing grid also drives row selection variables, load
 * code and the SelectedKey default.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.UI.Framework.Selectors;
using Artech.Common.Framework.Selection;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Controls;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.UI;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Appearance;
using Artech.Genexus.Common.CoreObjects;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Types;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each VariableDef and ControlDef declares an id plus a naming pattern filled from
	/// InternalName, so for InternalName Price the RowSelectionVariable id gives S_Price and the
	/// control id gives SDTLayoutVariable_Price. GetVariableNameFromId and GetControlNameFromId
	/// resolve these ids. The two IconDef keys are the ones ImageName returns for slots that will
	/// not be shown.
	/// </summary>
	[VariableDef("Variable", VariableVisibilityType_Enum.Visible, "{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Visible, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Visible, "SelectionSummary_{InternalName}", true)]
	[ControlDef("SDTControlName", ControlType_Enum.SDTControl, ControlVisibilityType_Enum.Visible, "SDTLayoutVariable_{InternalName}", true)]
	[NodeDefinition("LayoutVariableNode", false, "LanviRa.Resources.Icons, Variable", typeof(Icons), CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source:Include", InternalNameVisible = true)]
	[IconDef("NOT_INCLUDED_ATT", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[IconDef("NOT_INCLUDED_VAR", "LanviRa.Resources.Icons, InvisibleVar", typeof(Icons))]
	internal class LayoutVariableNode : BaseDesignerNode, IDynamicLayoutContentNode, IVariablesGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridVariableNode, IGridItem, IGridAttributeNode, IGridSDTVariableNode, IValidateNode
	{

		/// <summary>
		/// Builds the tree caption from the bound object and appends the slot. An included
		/// attribute slot bound to Customer in slot Name reads "Customer (Name)". A node with no
		/// LayoutSlotName gets "(Invisible)" instead of a slot name. An SDT slot falls back to the
		/// base caption unless both the SDT name and FieldSpecifier are present.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				string caption;

				// Unlike ImageName, the caption looks only at the Include flag and not at whether
				// the definition marks the slot optional.
				if (!Include)
				{
					caption = "Not Included";
				}
				else
				{
					switch (this.Source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							if (Attribute != null)
								caption = Attribute.GetName(FormDesignerPart.Model);
							else
								caption = "Attribute";
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
							caption = InternalName;
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							if (SDT != null && !String.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && !String.IsNullOrEmpty(FieldSpecifier))
								caption = string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
							else
								caption = base.InternalCaption;
							break;
						default:
							caption = InternalName;
							break;
					}
				}

				if (!string.IsNullOrEmpty(this.LayoutSlotName))
					return string.Format("{0} ({1})", caption, this.LayoutSlotName);
				else
					return string.Format("{0} (Invisible)", caption);
			}
		}

		/// <summary>
		/// Picks the icon key. SDT slots use SDTVariable in every case. Attribute and variable
		/// slots switch to the NOT_INCLUDED keys when WillBeIncluded is false or no slot name is
		/// set.
		/// </summary>
		public override string ImageName
		{ 
			get
			{
				switch (this.Source)
				{
					case DynamicLayoutVariableSourceEnum.Attribute:
						if (!this.WillBeIncluded() || string.IsNullOrEmpty(this.LayoutSlotName))
							return "NOT_INCLUDED_ATT";
						return "Attribute";
					case DynamicLayoutVariableSourceEnum.SDT:
						return "SDTVariable";
					default:
						if (!this.WillBeIncluded() || string.IsNullOrEmpty(this.LayoutSlotName))
							return "NOT_INCLUDED_VAR";
						return "Variable";
				}
			}
		}

		#region Properties

		/// <summary>
		/// Name of the layout definition slot this node fills; it is the key used to find the
		/// matching LayoutDefinitionVariableNode by InternalName. When it is empty, both
		/// transformations and the transformation map skip the node.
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
		/// Whether an optional slot is kept. For slots the definition marks as required it has no
		/// effect, and IsVisibleProperty hides it for them.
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
		/// Written as labelCaption by ApplyTransformation. Its default comes from GetDefaultValue
		/// and depends on Source; SDT slots get no default.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Selects which of the Attribute, Variable or SDT property groups applies.
		/// IsVisibleProperty shows only the matching group, and most generation members branch on
		/// it. Defaults to the parent layout's DefaultSource.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public DynamicLayoutVariableSourceEnum Source
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("Source"); }
			set { SetPropertyValue("Source", value); }
		}

        /// <summary>
        /// Marks the slot as part of a grid's selection key. Shown only inside a grid, and
        /// defaulted to true when the related attribute is in the primary key of the grid's base
        /// transaction.
        /// </summary>
        [NodePropertyDefinition]
        [Description("Include In Selection Key")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public bool SelectedKey
        {
            get { return GetPropertyValue<bool>("SelectedKey"); }
            set { SetPropertyValue("SelectedKey", value); }
        }

        /// <summary>
        /// SDT this slot reads from, defaulted through GetParentSDTAndLevel from the parent
        /// layout's BasedOnSDT or the enclosing grid's GridSDT.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("SDT Definition")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.SDT))]
		[ReadOnly(true)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		/// <summary>
		/// Field name relative to the SDT level the parent works on; FieldSpecifier is derived from
		/// it.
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
		/// Dot-separated path from the SDT root to the field, defaulted as level path plus Field.
		/// Validation requires it for SDT slots.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[BaseDesignerNodeVisibleResolver("Source")]
		[ReadOnly(true)]
		[Category("SDT Definition")]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}

		/// <summary>
		/// Object the generated variable is based on. DefineVariableBasedOnBasedOnReference treats
		/// every kind other than Domain as an attribute.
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
		/// When true and BasedOn is an attribute, grid load code outside data provider grids
		/// assigns that attribute to the variable.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Variable Definition")]
		public bool LoadFromAttribute
		{
			get { return GetPropertyValue<bool>("LoadFromAttribute"); }
			set { SetPropertyValue("LoadFromAttribute", value); }
		}

		/// <summary>
		/// When true in a data provider grid, load code copies the same-named member of the grid's
		/// data provider item into the variable.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Variable Definition")]
		public bool LoadFromDataProvider
		{
			get { return GetPropertyValue<bool>("LoadFromDataProvider"); }
			set { SetPropertyValue("LoadFromDataProvider", value); }
		}

		/// <summary>
		/// Attribute bound when Source is Attribute; its name is written in place of a variable
		/// expression.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Source")]
		[Category("Attribute Definition")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject=false)]
		public KBObjectReference Attribute
		{
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			set { SetPropertyValue("Attribute", value); }
		}

		#endregion
		#region Implementation of interface IGridVariableNode
		/// <summary>
		/// True only inside a grid that asks for new row selection, when DataType supports
		/// selection and the grid reports a multirow setup. The three out values from HasMultirrow
		/// are not used.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			get
			{ 
				BaseGridNode parentWithMultirrow = this.GetParent<BaseGridNode>();
				if (parentWithMultirrow == null || !parentWithMultirrow.ShouldGenerateNewRowSelection() || EDBTypeHelper.IsSelectionUnsupportedDataType(DataType))
					return false;

				bool isSubfile, hasDataSource, hasMultiSelect;
				return parentWithMultirrow.HasMultirrow(out isSubfile, out hasDataSource, out hasMultiSelect);
			}
		}

		/// <summary>
		/// Both names come from the VariableDef patterns, and GetVariables emits variables under
		/// the same ids.
		/// </summary>
		public string GridRowSelectionVariableName
		{
			get { return GetVariableNameFromId("RowSelectionVariable"); }
		}
		
		public string SelectionSummaryVariableName
		{
			get { return GetVariableNameFromId("SelectionSummaryVariable"); }
		}
		#endregion

		#region Implementation of interface INodeIsVisibleProperty
		/// <summary>
		/// Hides the property groups that do not apply to the current Source. Names not listed stay
		/// visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			BaseGridNode parentGrid = base.GetParent<BaseGridNode>();

			switch (propertyName)
			{
				case "LoadFromAttribute":
				case "BasedOn":
				case "VariableName":
				case "LoadFromDataProvider":
					return this.Source == DynamicLayoutVariableSourceEnum.Variable;

				case "SDT":
				case "FieldSpecifier":
				case "Field":
					return this.Source == DynamicLayoutVariableSourceEnum.SDT;

				case "Include":
				{
					// Looks up this slot's definition in the parent layout. When no definition
					// matches, Include is shown; otherwise it is shown only for optional slots.
					// Expects Parent to be a LayoutContentNode.
					LayoutDefinitionVariableNode variableNode = (LayoutDefinitionVariableNode)(base.Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);
					return variableNode == null ? true : variableNode.Optional;
				}

				case "Attribute":
					return this.Source == DynamicLayoutVariableSourceEnum.Attribute;

				// SelectedKey applies only to grids, so it is hidden when there is no BaseGridNode
				// ancestor.
				case "SelectedKey":
					return parentGrid != null;
			}

			return true;
		}
		#endregion

		#region Implementation of interface INodeGetDefaultValue
		/// <summary>
		/// Supplies defaults for properties that use a default value resolver. It returns true only
		/// when it produced a value, so the caller keeps its own default otherwise.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "Description":
				{
					// An SDT source matches no case, so value stays null and false is returned.
					DynamicLayoutVariableSourceEnum source = this.Source;
					switch (source)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							value = GetDefaultDescriptionForAttribute(properties);
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
							value = GetDefaultDescriptionForVariable(properties);
							break;
					}
					break;
				}

				case "Source":
					value = (base.Parent as LayoutContentNode).DefaultSource;
					break;

				case "SDT":
				{
					string levelSDT;
					// The level output is not needed here. False is returned when neither the
					// parent layout nor a grid supplies an SDT.
					value = this.GetParentSDTAndLevel(this, out levelSDT);
					return value != null;
				}

				case "FieldSpecifier":
				{
					string parentSDT = string.Empty;
					this.GetParentSDTAndLevel(this, out parentSDT);
					// Prefixes Field with the grid's SDT level path. Field Name under level Items
					// gives Items.Name; a layout based directly on an SDT has an empty level and
					// gives just Name.
					if (string.IsNullOrEmpty(parentSDT))
						value = Field;
					else
						value = parentSDT + "." + Field;
					return value != null;
				}

				case "LoadFromAttribute":
				case "LoadFromDataProvider":
				{
					BaseGridNode gridParent = base.GetParent<BaseGridNode>();
					// Both load flags default to true exactly when an enclosing grid has a data
					// provider. A boxed bool is never null, so this case always reports a value.
					value = gridParent != null && gridParent.DataProvider != null;
					return value != null;
				}

				case "SelectedKey":
				{
					LayoutGridNode gridParent = base.GetParent<LayoutGridNode>();
					Jalnora.Genexus.Common.Objects.Attribute relatedAtt = this.GetRelatedAttribute();
					// Defaults to true only when the node's attribute, taken directly or through
					// BasedOn, is in the primary key of the root level of the grid's base
					// transaction. Matching is by attribute name. Otherwise no default is
					// reported.
					if (relatedAtt != null && gridParent != null && gridParent.BaseTrn != null)
					{
						Jalnora.Genexus.Common.Objects.Transaction trn = gridParent.BaseTrn.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Transaction;
						if (((TransactionLevel)trn.Structure.Root).PrimaryKey.Find(trnAtt => trnAtt.Name == relatedAtt.Name) != null)
							value = true;
					}
					return value != null;
				}
			}
			// For the cases above that break instead of returning, true is reported only when a
			// default value was computed, so an unhandled property name returns false with a
			// null value.
			return value != null;
		}

        #region GetDefaultValue Methods

        /// <summary>
        /// Resolves the attribute this slot stands for. It is the Attribute reference for attribute
        /// slots and the BasedOn attribute for variable slots. SDT slots and variables based on a
        /// domain give null.
        /// </summary>
        private Jalnora.Genexus.Common.Objects.Attribute GetRelatedAttribute()
		{
			if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				return Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			else if (Source == DynamicLayoutVariableSourceEnum.Variable && BasedOn != null && BasedOn.BasedOn == BasedOnType.Attribute)
				return KBObject.Get(FormDesignerPart.Model, BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
			return null;
		}

		/// <summary>
		/// get the Attribute Description as the default value
		/// </summary>
		/// <param name="properties">property bag</param>
		private object GetDefaultDescriptionForAttribute(IPropertyBag properties)
		{
			// Reads from the property bag rather than this node's properties, so the default
			// follows the values being edited. With no attribute, the singular form of
			// InternalName is used.
			KBObjectReference attr = properties.GetPropertyValue<KBObjectReference>("Attribute");
			if (attr != null)
			{
                return (attr.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).ContextualTitleProperty;
            }
            return Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
		}

		/// <summary>
		/// get the Variable Description as the default value
		/// </summary>
		/// <param name="properties">property bag</param>
		private object GetDefaultDescriptionForVariable(IPropertyBag properties)
		{
			object value;
            // A variable based on an attribute borrows that attribute's contextual title. A
            // variable with an empty InternalName gets an empty description.
            if (properties.GetPropertyValue<BasedOnReference>("BasedOn") != null && properties.GetPropertyValue<BasedOnReference>("BasedOn").BasedOn == BasedOnType.Attribute)
            {
                value = ((Jalnora.Genexus.Common.Objects.Attribute)KBObject.Get(FormDesignerPart.Model, properties.GetPropertyValue<BasedOnReference>("BasedOn").ObjKey)).ContextualTitleProperty;
            }
            else if (string.IsNullOrEmpty(properties.GetPropertyValue<string>("InternalName")))
            {
                value = string.Empty;
            }
            else
            {
                // Splits the singular name at each lower-to-upper case change. If ToSingular gives
                // CustomerName, the result is Customer Name.
                value = Regex.Replace(Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName")), "([a-z])([A-Z])", "$1 $2");
            }

            return value;
		}
		#endregion

		/// <summary>
		/// Lets the slot definition choose an attribute from the given lists and attributes. The
		/// node is then bound to that attribute through its name, Field, BasedOn and Attribute
		/// reference, and marked as selection key when the definition says so. Afterwards the
		/// enclosing grid sets the load flags: a base transaction turns on LoadFromAttribute, and a
		/// data provider turns on LoadFromDataProvider.
		/// </summary>
		internal void InferPropertiesFromDatasource(List<AbstractAttribute> pkAtts, AbstractAttribute datt,
			   AbstractAttribute iatt, List<AbstractAttribute> candidateAttributes, LayoutDefinitionVariableNode varDefinition)
		{
			AbstractAttribute suggestedAtt;
			bool isSelKey;

			varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAttributes, out suggestedAtt, out isSelKey);

			if (suggestedAtt != null)
			{
				this.CandidateInternalName = suggestedAtt.Name;
				this.Field = suggestedAtt.Name;
				this.BasedOn = suggestedAtt.BasedOn;
				// The same attribute is stored both as BasedOn and as an Attribute reference, so
				// the node works whether Source is Variable or Attribute.
				this.Attribute = new KBObjectReference(suggestedAtt.BasedOn.ObjKey);

				// SelectedKey is only set here, never cleared.
				if (isSelKey) this.SelectedKey = true;
			}

			// If we are in an dataprovider grid, set load from data provider = true
			BaseGridNode parent = base.GetParent<BaseGridNode>();
			if (parent != null)
			{
				if (parent.BaseTrn != null)
					this.LoadFromAttribute = true;
				if (parent.DataProvider != null)
					this.LoadFromDataProvider = true;
			}
		}

		public string GetEffectiveVariableName()
		{
			return this.VariableName;
		}

		/// <summary>
		/// Decides whether the slot will appear; ImageName uses it to choose the not included
		/// icons.
		/// </summary>
		private bool WillBeIncluded()
		{             
			// A required slot is always included whatever Include says. A slot missing from the
			// layout definition is treated as optional.
			return this.Include || ((LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName))?.Optional == false;
		}


		/// <summary>
		/// Finds the SDT feeding this node. A parent layout based on an SDT wins, with an empty
		/// level. Otherwise the grandparent is taken as the grid, and its GridSDT and LevelGridSDT
		/// are returned. A node with no parent gets null and an empty level. Expects the parent to
		/// be a LayoutContentNode and, when that layout has no BasedOnSDT, the grandparent to be a
		/// BaseGridNode.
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
		/// Returns null for a null reference or for an object that is not an SDT.
		/// </summary>
		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			if(objref != null)
			{
				KBObject obj = objref.GetKBObject(FormDesignerPart.Model);

				if (obj != null && obj is SDT)
					return (SDT)obj;
			}
			return null;
		}

		/// <summary>
		/// Walks FieldSpecifier through the SDT structure and inserts Item(0) before each field of
		/// a collection level. For a collection root and Name, the result is Item(0).Name. For
		/// Level.Name, where the root is plain and Level is a collection, it is Level.Item(0).Name.
		/// An unknown field throws WebPanelDesignerException.
		/// </summary>
		private string GetFieldSpecifier()
		{
			SDT selectedSDT = this.GetSDTFromReference(this.SDT);
			SDTStructurePart structurePart = selectedSDT.Parts.Get<SDTStructurePart>();
			string[] fields = this.FieldSpecifier.Split(new char[]
			{
				'.'
			});
			StringBuilder fieldSpecifier = new StringBuilder();
			int lastIndex = 0;
			ISDTStructureItem item = structurePart.Root;
			int i;
			for (i = 0; i < fields.Length && item is SDTLevel; i++)
			{
				SDTLevel level = item as SDTLevel;
				string field = fields[i];
				if (i > 0)
					fieldSpecifier.Append(".");
				if (level.IsCollection)
					fieldSpecifier.Append("Item(0)." + field);
				else
					fieldSpecifier.Append(field);
				// Field names are compared case-insensitively, and the first match is taken.
				IEnumerable<IStructureItem> results = ((IEnumerable<IStructureItem>)level.Items).Where(it => it.Name.ToLowerInvariant() == field.ToLowerInvariant());
				if (results.Count() <= 0)
				{
					throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDTItemIsNotDefined, field, selectedSDT.Name));
				}
				item = (ISDTStructureItem)results.ElementAt(0);
				lastIndex = i;
			}
			// Returns null when the path ends on a level, or when a non-level item stops the loop
			// early. For A.B.C where A is a plain item, lastIndex stays 0, which is not 2.
			if (item is SDTLevel || lastIndex != fields.Length - 1)
				return null;
			return fieldSpecifier.ToString();
		}

		public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}

		/// <summary>
		/// Rewrites the layout XML for this slot. For an optional slot left out, every node matched
		/// by the definition's XPath is removed. Otherwise each match is pointed at this node's
		/// expression and gets Description as labelCaption. It is made readonly inside a grid, and
		/// SDT slots also get the control name and field specifier. Slots with no LayoutSlotName
		/// are left untouched.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(LayoutSlotName))
				return;

			LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

			if (varDefinition.Optional && !this.Include)
			{
				// Matches are collected first so that removing them does not disturb the node list
				// being iterated.
				List<XmlNode> nodesToRemove = new List<XmlNode>();
				foreach (XmlNode existingNode in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
				{
					nodesToRemove.Add(existingNode);
				}
				foreach (XmlNode node in nodesToRemove)
				{
					node.ParentNode.RemoveChild(node);
				}
				return;
			}

			foreach (XmlNode existingNode in xml.SelectNodes(varDefinition.VariableXpathSearchExpression))
			{
				// Expects each matched node to already carry an attribute named attribute, while
				// labelCaption is created when it is absent.
				existingNode.Attributes["attribute"].Value = this.GetAttributeValue();

				if (existingNode.Attributes["labelCaption"] == null)
				{
					XmlAttribute node = xml.OwnerDocument.CreateAttribute("labelCaption");
					existingNode.Attributes.Append(node);
				}
				existingNode.Attributes["labelCaption"].Value = Description;

				// Parent.Parent being a grid means this layout is a grid row, so the control is
				// set readonly.
				if (this.Parent.Parent is BaseGridNode)
					WebLayoutHelper.SetProperty(existingNode, "readonly", true.ToString());

				if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					WebLayoutHelper.SetProperty(existingNode, "controlName", this.GetControlNameFromId("SDTControlName"));
					// Grid rows get the Item(0) path built by GetFieldSpecifier; outside a grid
					// the stored FieldSpecifier is written as is.
					if (this.Parent.Parent is BaseGridNode)
						WebLayoutHelper.SetProperty(existingNode, "fieldSpecifier", this.GetFieldSpecifier());
					else
						WebLayoutHelper.SetProperty(existingNode, "fieldSpecifier", FieldSpecifier);
				}
			}
		}

		/// <summary>
		/// Applies the same steps as ApplyTransformation to the HTML form, using the definition's
		/// HTML XPath and the AttID, ReadOnly, ControlName and FieldSpecifier names. No label
		/// caption is written here.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			if (string.IsNullOrEmpty(LayoutSlotName))
				return;

			LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

			if (varDefinition.Optional && !this.Include)
			{
				List<XmlNode> nodesToRemove = new List<XmlNode>();
				foreach (XmlNode existingNode in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
				{
					nodesToRemove.Add(existingNode);
				}
				foreach (XmlNode node in nodesToRemove)
				{
					node.ParentNode.RemoveChild(node);
				}
				return;
			}

			foreach (XmlNode existingNode in htmlForm.SelectNodes(varDefinition.VariableHTMLXpathSearchExpression))
			{
				existingNode.Attributes["AttID"].Value = this.GetAttributeValue();

				if (this.Parent.Parent is BaseGridNode)
					WebLayoutHelper.SetProperty(existingNode, "ReadOnly", "True");

				if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				{
					WebLayoutHelper.SetProperty(existingNode, "ControlName", this.GetControlNameFromId("SDTControlName"));
					if (this.Parent.Parent is BaseGridNode)
						WebLayoutHelper.SetProperty(existingNode, "FieldSpecifier", this.GetFieldSpecifier());
					else
						WebLayoutHelper.SetProperty(existingNode, "FieldSpecifier", FieldSpecifier);
				}
			}
		}

		/// <summary>
		/// Returns the expression bound to the control: the attribute name, the variable with an
		/// &amp; prefix, or &amp; plus the SDT variable of the nearest SDT ancestor. For a variable
		/// slot with InternalName Price this gives &amp;Price. Any other Source throws
		/// NotImplementedException.
		/// </summary>
		private string GetAttributeValue()
		{
			string value;
			switch (Source)
			{
				case DynamicLayoutVariableSourceEnum.Attribute:
					value = Attribute.GetName(FormDesignerPart.Model);
					break;
				case DynamicLayoutVariableSourceEnum.Variable:
					value = "&" + GetVariableNameFromId("Variable");
					break;
				case DynamicLayoutVariableSourceEnum.SDT:
					value = "&" + this.GetVariableSDT(CommonHelpers.GetParentSDTNode(this));
					break;
				default:
					throw new NotImplementedException(LanviRa.Resources.Messages.LayoutVariableSourceNotSupported);
			}

			return value;
		}

		/// <summary>
		/// A grid supplies its GridSDTVariableName; every other node is treated as a
		/// LayoutContentNode and asked for its SDT variable name.
		/// </summary>
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			return (baseDesignerNode is BaseGridNode) ? (baseDesignerNode as BaseGridNode).GridSDTVariableName() : (string)(baseDesignerNode as LayoutContentNode).GetSDTVariableName();
		}

		/// <summary>
		/// For included slots only, maps the definition's placeholder variable, prefixed with
		/// &amp;, to this node's expression. Attribute and Variable slots map to GetAttributeValue.
		/// SDT slots map to a path through the SDT variable and also record the SDT control name in
		/// varAsControlNameMap.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			if (!string.IsNullOrEmpty(LayoutSlotName))
			{
				LayoutDefinitionVariableNode varDefinition = (LayoutDefinitionVariableNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName);

				if (!varDefinition.Optional || Include)
				{
					if (Source == DynamicLayoutVariableSourceEnum.Variable || Source == DynamicLayoutVariableSourceEnum.Attribute)
					{
						// Dictionary.Add throws when the same placeholder is already registered,
						// so each definition variable must be filled by only one node.
						variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), GetAttributeValue());
					}
					else if (Source == DynamicLayoutVariableSourceEnum.SDT)
					{
						var parentSDTNode = CommonHelpers.GetParentSDTNode(this);
						string sdtVariableName = "&" + GetVariableSDT(parentSDTNode);
						// Inside a grid the field is reached through CurrentItem. With SDT
						// variable Items and FieldSpecifier Name, the value is
						// &Items.CurrentItem.Name in a grid and &Items.Name elsewhere.
						variableNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), (Parent.Parent as BaseGridNode) != null ? sdtVariableName + ".CurrentItem." + FieldSpecifier : sdtVariableName + "." + FieldSpecifier);
						varAsControlNameMap.Add("&" + varDefinition.GetVariableNameFromId("Variable"), GetControlNameFromId("SDTControlName"));
					}
				}
			}
		}
		#endregion

		#region Implementation of the interface IVariablesGenerator

		/// <summary>
		/// Yields up to three variables, each tagged with the VariableDef id that names it. The
		/// slot's own variable comes when Source is Variable, a row selection variable when
		/// GenerateRowSelectionVariable holds, and a summary variable when the grid lists this item
		/// in its summary. Being an iterator, it builds nothing until the result is enumerated.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
			{
				Variable formVariable = new Variable(varPart);
				this.DefineVariableBasedOnBasedOnReference(formVariable);
				yield return new FormVariable(formVariable, "Variable");
			}

			if (this.GenerateRowSelectionVariable)
			{
				Variable gridVariable = new Variable(varPart);
				// Selection variables take their type from whatever the slot is bound to, so
				// attribute and SDT slots get typed selection variables too.
				this.DefineVariableBasedOnSource(gridVariable);
				yield return new FormVariable(gridVariable, "RowSelectionVariable");
			}

			BaseGridNode parent = base.GetParent<BaseGridNode>();
			if (parent != null && parent.ContainsGridItemInSummary(this))
			{
				Variable gridVariableSummary = new Variable(varPart);
				this.DefineVariableBasedOnSource(gridVariableSummary);
				yield return new FormVariable(gridVariableSummary, "SelectionSummaryVariable");
			}
		}

		private void DefineVariableBasedOnSource(Variable var)
		{
			if (this.Source == DynamicLayoutVariableSourceEnum.Attribute)
				var.AttributeBasedOn = KBObject.Get(this.FormDesignerPart.Model, this.Attribute.EntityKey) as Jalnora.Genexus.Common.Objects.Attribute;
			else if (this.Source == DynamicLayoutVariableSourceEnum.Variable)
				this.DefineVariableBasedOnBasedOnReference(var);
			else if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				this.DefineVariableBasedOnBasedOnSDTITem(var);
		}

		/// <summary>
		/// Every BasedOn kind other than Domain is resolved as an attribute. Expects BasedOn to be
		/// set.
		/// </summary>
		public void DefineVariableBasedOnBasedOnReference(Variable var)
		{
			if (this.BasedOn.BasedOn == BasedOnType.Domain)
				var.DomainBasedOn = KBObject.Get((Jalnora.Architecture.Common.Objects.KBModel)this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Domain;
			else
				var.AttributeBasedOn = KBObject.Get((Jalnora.Architecture.Common.Objects.KBModel)this.FormDesignerPart.Model, this.BasedOn.ObjKey) as Jalnora.Genexus.Common.Objects.Attribute;
		}

		/// <summary>
		/// Looks up the SDT item at FieldSpecifier in the referenced SDT and lets EDBTypeHelper
		/// define the variable from it.
		/// </summary>
		public void DefineVariableBasedOnBasedOnSDTITem(Variable var)
		{
			SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(SDT), this.FieldSpecifier);

			EDBTypeHelper.DefineVariableBasedOnSDTITem(var, sdtItem);
		}
		#endregion
		#region Implementation of Interface IGridItem
		public override int GetHelpPageId()
		{
			return 20899;
		}

		string IGridItem.InternalName
		{
			get
			{
				return this.InternalName;
			}
		}
		#endregion
		#region Implementation of the interface IGridAttributeNode
		/// <summary>
		/// The grid column flags below are fixed: visible at every size and not shown in the
		/// selected grid.
		/// </summary>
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

		/// <summary>
		/// Grid cells for this item use the Attribute_Grid class.
		/// </summary>
		public ClassType Theme
		{
			get
			{
				return new ClassType((KBModel)this.FormDesignerPart.Model, "Attribute_Grid");
			}
		}

		 /// <summary>
		 /// This item exposes no selected or key variable; both names report null.
		 /// </summary>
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

		/// <summary>
		/// Uses the same condition AppendLoadEventInitializationCode applies for attribute loading,
		/// without the grid type check.
		/// </summary>
		public bool ShouldLoadFromAttribute()
		{
			return (this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute);
		}

		#endregion

		#region Implementation of Interface IGridVariableNode

		public string VariableName { get { return GetVariableNameFromId("Variable"); } }

		/// <summary>
		/// Adds the line that fills this variable during a grid load. A data provider grid with
		/// LoadFromDataProvider copies from its item: with variable Price and item variable Item it
		/// appends &amp;Price = &amp;Item.Price and stops. SDT slots get nothing. An
		/// attribute-based variable with LoadFromAttribute is assigned from that attribute.
		/// </summary>
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			if (grid_type == BaseGridNode.GridType_Enum.DataProviderGrid && this.LoadFromDataProvider)
			{
				sb.AppendLine(string.Format("&{0} = &{1}.{0}", GetVariableNameFromId("Variable"), gridNode.GetVariableNameFromId("DataProviderSdtItem")));
				return;
			}

			if (this.Source == DynamicLayoutVariableSourceEnum.SDT)
				return;

			if (this.BasedOn != null && this.BasedOn.BasedOn == BasedOnType.Attribute && this.LoadFromAttribute && grid_type != BaseGridNode.GridType_Enum.DataProviderGrid)
			{
				// This line starts with a line break rather than ending with one as the AppendLine
				// above does.
				sb.AppendFormat("\r\n&{0} = {1}", GetVariableNameFromId("Variable"), new KBObjectReference(this.BasedOn.ObjKey).GetName(FormDesignerPart.Model));
			}
		}

		/// <summary>
		/// Type of the bound value, taken from the attribute, from the BasedOn object, or from the
		/// SDT item at FieldSpecifier. GenerateRowSelectionVariable uses it to rule out unsupported
		/// selection types.
		/// </summary>
		public eDBType DataType
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
				{
					return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
				}
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return BasedOn.GetTypedObject(FormDesignerPart.Model).Type;
				}
				else //if data is from SDT
				{
					SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(SDT), FieldSpecifier);
					return sdtItem.Type;
				}
			}
		}

		/// <summary>
		/// Expression that reads the slot's value. SDT slots read a member of the grid's
		/// SDTVariable current item, such as &amp;Items.CurrentItem.Name, using only the item's own
		/// name and not the full FieldSpecifier path. An SDT slot outside a grid yields an empty
		/// string.
		/// </summary>
		public string ValueExpression
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
					return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return string.Concat("&", VariableName);
				}
				else //if data is from SDT                
				{
					SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(SDT), FieldSpecifier);
                    BaseGridNode gridNode = this.GetParent<BaseGridNode>();
                    if (gridNode == null)
                        return string.Empty;
                    return "&" + gridNode.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + sdtItem.Name;
                }
            }
        }

		/// <summary>
		/// Attribute name or variable name without the &amp; prefix; SDT slots yield an empty
		/// string.
		/// </summary>
		public string EffectiveVarAttName
		{
			get
			{
				if (Source == DynamicLayoutVariableSourceEnum.Attribute)
					return (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
				else if (Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					return this.VariableName;
				}
				else //if data is from SDT
				{
					return string.Empty;
				}
			}
		}

		public bool Readonly
		{
			get
			{
				return true;
			}
		}
		#endregion

		#region IValidateNode members

        bool IValidateNode.IsValid() => this.IsValid();

        #endregion

        #region IDynamicLayoutContentNode members

        /// <summary>
        /// Layout variable slots add no properties of their own to the grid control, so an empty
        /// dictionary is returned.
        /// </summary>
        public Dictionary<string, object> GetPropertiesForGridControl()
		{
            return new Dictionary<string, object>();
		}
        #endregion

        #region Validations     
        /// <summary>
        /// Data validation here checks only that the chosen Source has the data it needs.
        /// </summary>
        protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            return this.ValidateDataSource(output);
        }

        private bool ValidateDataSource(Jalnora.Common.Diagnostics.OutputMessages output)
        {
            bool included = true;
            // Excluded optional slots skip validation entirely, while a required slot is validated
            // even when Include is false.
            if (!this.Include)
                included = !((LayoutDefinitionVariableNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName)).Optional;
            if (!included) return true;

            DynamicLayoutVariableSourceEnum source = this.Source;

            switch (source)
            {
                case DynamicLayoutVariableSourceEnum.Attribute:
                    if (Attribute == null)
                    {
                        output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyAttribute, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }
                    break;
                case DynamicLayoutVariableSourceEnum.Variable:
                    if (this.BasedOn == null)
                    {
                        output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyBasedOn, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }
                    // The variable name, built from the Variable pattern, may contain only ASCII
                    // letters, digits and underscores. An empty name fails as well, because +
                    // needs at least one character.
                    if (!Regex.IsMatch(VariableName, @"^[A-Za-z0-9_]+$"))
                    {
                        output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(LanviRa.Resources.Messages.VariableNamesCanOnlyContainCharactersAndNumbers, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(this)));
                        return false;
                    }
                    break;
				// SDT slots need only a FieldSpecifier; the SDT reference itself is not checked
				// here.
				case DynamicLayoutVariableSourceEnum.SDT:
					if(string.IsNullOrEmpty(FieldSpecifier))
						{
							output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(LanviRa.Resources.Messages.LayoutNodeMustSpecifyFieldSpecifier, this.LayoutSlotName, (this.Parent as LayoutContentNode).InternalCaption), Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition(this)));
							return false;
						}
                    break;
            }

            return true;
        }
        #endregion
    }
}
