/*
 * Models one attribute placed on a web panel form, either as a grid column (its Parent is a
 * GridColumnsNode) or as a field inside an attributes or filters section. Its editable properties
 * live in the node's property bag. Their defaults and whether the designer shows them are worked
 * out by GetDefaultValue and IsVisibleProperty from where the node sits in the tree and from the
 * attribute that the Attribute reference resolves to in FormDesignerPart.Model. Generation then
 * branches on two things: whether the node is a grid column, and whether the root WebFormNode uses
 * the Abstract (responsive) or the HTML generator. GetWebForm and GetAbstractWebForm produce form
 * markup from property dictionaries. The Append* methods write event-code lines for column classes
 * and visibility, and GetVariables yields the extra variables the form needs.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Language;
using Artech.Common.Helpers.Strings;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.SubNodes;
using Artech.Udm.Framework;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Declares the node kind and the controls and variables it may own. Each name template
	// substitutes InternalName, so an InternalName of Price gives the control TextBlock_var_Price
	// and the variable IsVisible_Price. The first argument of each declaration is the id passed to
	// GetControlNameFromId and GetVariableNameFromId further down, and the ids of the FormVariable
	// objects yielded by GetVariables.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), ImageProperties = "NoSkip: Visible:Required", CaptionProperties = "Attribute", InternalNameVisible = true, InternalNameReadonly = true)]
	[ControlDefAttribute("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Optional, "Table_Container_{InternalName}", true)]
	[ControlDefAttribute("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Optional, "{InternalName}_var_LeftText", true)]
	[ControlDefAttribute("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Optional, "{InternalName}_var_RightText", true)]
	[ControlDefAttribute("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Optional, "TextBlock_var_{InternalName}", true)]
	[ControlDefAttribute("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Optional, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDefAttribute("RunTimeSelectionTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Optional, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Optional, "IsVisible_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Optional, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Optional, "SelectionSummary_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Optional, "GridKey_{InternalName}", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// Reacts only to a change of the Attribute property; edits to any other property are
		// ignored. The attribute's name becomes the candidate internal name, and the designer part
		// is asked to apply it, so every control and variable name templated on {InternalName}
		// follows the newly chosen attribute.
		[MethodImpl( MethodImplOptions.NoInlining)]
		public void PropertyValueChangedHandler(object sender, PropertyValueChangedArgs e)
		{
			if (e.Name == "Attribute")
			{
				string description = Attribute.GetName(FormDesignerPart.Model);
				CandidateInternalName = description;
				((FormDesignerPart)FormDesignerPart).SetNewInternalName(this);
			}
		}

		// NoSkip is passed as false for grid columns because IsVisibleProperty hides NoSkip there,
		// so a stale value left from an earlier placement must not change the icon.
		public override string ImageName
		{
			[MethodImpl( MethodImplOptions.NoInlining)]
			get
			{
				if (Parent is GridColumnsNode)
				{
					return IconHelper.GetIconNameFromProperties(true, Visible, false, false);
				}
				return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false);
			}
		}

		// Shows the attribute's name once one is chosen, and falls back to the base caption while
		// the reference is still null.
		public override string InternalCaption
		{
			[MethodImpl( MethodImplOptions.NoInlining)]
			get { return Attribute == null ? base.InternalCaption : Attribute.GetName(FormDesignerPart.Model); }
		}

		// Returns null when the reference resolves to an object that is not an Attribute.
		[MethodImpl( MethodImplOptions.NoInlining)]
		public Attribute GetAttribute()
		{
			return Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
		}

		// Required reference to the attribute the node shows; missing objects and None are refused
		// by the reference settings. Almost all generation reads the control name through GetName
		// on this reference.
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Attribute), AllowMissingObject = false, AllowNone = false)]
		public KBObjectReference Attribute
		{
			[MethodImpl( MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<KBObjectReference>("Attribute"); }
			[MethodImpl( MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Attribute", value);
			}
		}

		// The default comes from the Description case of GetDefaultValue, which depends on the
		// chosen attribute.
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[NodePropertyDefinition]
		public string Description
		{
			[MethodImpl( MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("Description"); }
			[MethodImpl( MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Description", value);
			}
		}

		// Drives whether Tooltip, LeftText and RightText are offered, whether an IsVisible
		// variable is generated, and whether hiding code is emitted by AppendInitializationCode
		// and AppendFreeStyleRefreshCode.
		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			[MethodImpl( MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("Visible"); }
			[MethodImpl( MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Visible", value);
			}
		}

		// Hidden for grid columns by IsVisibleProperty, and ignored there by ImageName.
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool NoSkip
		{
			[MethodImpl( MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("NoSkip"); }
			[MethodImpl( MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("NoSkip", value);
			}
		}

		// Emitted as the "title" property after quotes are processed by ParseQuotesInText, and
		// only when non-empty.
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		public string Tooltip
		{
			[MethodImpl( MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("Tooltip"); }
			[MethodImpl( MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Tooltip", value);
			}
		}

        // Outside grids, a non-empty value is written by GetWebForm as a text block placed before
        // the attribute control.
        [NodePropertyDefinition]
        [Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        public string LeftText
        {
            [MethodImpl( MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("LeftText"); }
            [MethodImpl( MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("LeftText", value);
            }
        }

        // Outside grids, a non-empty value is written by GetWebForm as a text block placed after
        // the attribute control.
        [NodePropertyDefinition]
		[Category("Form")]
        [BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
        public string RightText
		{
			[MethodImpl( MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("RightText"); }
			[MethodImpl( MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("RightText", value);
			}
		}

		// Emitted as GxFormat, holding the value's position in Enum.GetValues order rather than
		// its numeric value.
		[NodePropertyDefinition]
		[Category("Form")]
		public Format_Enum Format
		{
			[MethodImpl( MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<Format_Enum>("Format"); }
			[MethodImpl( MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Format", value);
			}
		}

		// Defaulted and shown only when the chosen attribute is BLOB-typed, as checked by
		// IsImageAttribute.
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Attribute")]
		public string AlternateText
		{
			[MethodImpl( MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("AlternateText"); }
			[MethodImpl( MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("AlternateText", value);
			}
		}

		// Shown only for grid columns. When it holds any classes, AppendConditionalCellClassCode
		// emits a Do Case block instead of a single assignment.
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ConditionalThemeClasses ConditionalCellClasses
		{
			[MethodImpl( MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses"); }
			[MethodImpl( MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("ConditionalCellClasses", value);
			}
		}

		// In grids, true also adds ColReadOnly = true to the column properties.
		[NodePropertyDefinition]
        [Category("Behaviour")]
        [DefaultValue(false)]
        public  bool ReturnOnClick
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("ReturnOnClick"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("ReturnOnClick", value);
            }
        }

		// Defaults to true only when the attribute is part of the primary key of the grid's base
		// transaction; see the SelectedKey case of GetDefaultValue.
		[BaseDesignerNodeDefaultValueResolver( "" )]
		[NodePropertyDefinition]
		[Category("Behaviour")]
		[Description("Include In Selection Key")]
		public bool SelectedKey
		{
			[MethodImpl( MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>( "SelectedKey" ); }
			[MethodImpl( MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue( "SelectedKey", value );
			}
		}

		// Offered only when the column's owning GridNode itself allows runtime column selection.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		[Category("Behaviour")]
		public bool AllowRuntimeColumnSelection
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("AllowRuntimeColumnSelection", value);
			}
		}

		// Offered only when both the owning grid and this column allow runtime column selection.
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection")]
		[DefaultValue(true)]
		[Category("Behaviour")]
		public bool SelectedByDefault
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("SelectedByDefault"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("SelectedByDefault", value);
			}
		}

		// Read through GetClassType. The default is one of four fixed class names chosen by
		// placement in the Theme case of GetDefaultValue.
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.Class)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		[Description( "Class" )]
		public ClassType Theme
		{
			[MethodImpl( MethodImplOptions.NoInlining)]
			get { return (ClassType)GetClassType(this, "Theme"); }
			[MethodImpl( MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Theme", value);
			}
		}

		// Shown only when Description is non-empty and the node is not a grid column. The default
		// comes from GetDescriptionThemeDefaultValue.
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Description")]
		[BaseClassType(BaseClassTypesEnum.Label)]
		[Description("Description Class")]
		public ClassType DescriptionTheme
		{
			[MethodImpl( MethodImplOptions.NoInlining)]
			get { return (ClassType)GetClassType(this, "DescriptionTheme"); }
			[MethodImpl( MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("DescriptionTheme", value);
			}
		}

		// The getter never returns null: an unset value becomes a ClassType with an empty name.
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("LeftText")]
		[BaseClassType(BaseClassTypesEnum.Label)]
		[Description("Left Text Class")]
		public ClassType LeftTextTheme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (ClassType)GetClassType(this, "LeftTextTheme")??new ClassType( FormDesignerPart.Model, ""); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("LeftTextTheme", value);
			}
		}

		// The getter never returns null: an unset value becomes a ClassType with an empty name.
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("RightText")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseClassType(BaseClassTypesEnum.Label)]
		[Description("Right Text Class")]
		public ClassType RightTextTheme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (ClassType)GetClassType(this, "RightTextTheme")??new ClassType( FormDesignerPart.Model, "" ); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("RightTextTheme", value);
			}
		}

		// The default copies the attribute's own AutoResize property, or is true while no
		// attribute is chosen.
		[NodePropertyDefinition]		
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		public bool AutoResize
		{
			[MethodImpl( MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("AutoResize"); }
			[MethodImpl( MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("AutoResize", value);
			}
		}

		// Checked by MeasureValidResolver and offered only while AutoResize is off. Outside grids
		// the default is the attribute's GxWidth.
		[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		public string Width
		{
			[MethodImpl( MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("Width"); }
			[MethodImpl( MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Width", value);
			}
		}

		// Checked by MeasureValidResolver and offered only while AutoResize is off. Outside grids
		// the default is the attribute's GxHeight.
		[NodePropertyDefinition(ValidResolverType=typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		public string Height
		{
			[MethodImpl( MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("Height"); }
			[MethodImpl( MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Height", value);
			}
		}

		// Its default has its own rule in GetDefaultValue. It does not take part in the Large to
		// Medium to Small chain.
		[NodePropertyDefinition]		
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		public bool ShowInExtraSmall
		{
			[MethodImpl( MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
			[MethodImpl( MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("ShowInExtraSmall", value);
			}
		}

		// Defaults to the current ShowInMedium value, so unset breakpoints follow the next larger
		// one.
		[NodePropertyDefinition]	
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		public bool ShowInSmall
		{
			[MethodImpl( MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("ShowInSmall"); }
			[MethodImpl( MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("ShowInSmall", value);
			}
		}
		
		// Defaults to the current ShowInLarge value, which is the top of the chain.
		[NodePropertyDefinition]		
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		public bool ShowInMedium
		{
			[MethodImpl( MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			[MethodImpl( MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("ShowInMedium", value);
			}
		}

		// The only breakpoint with a fixed default (true). With nothing set, Large, Medium and
		// Small all resolve to true through the chain.
		[NodePropertyDefinition]		
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		public bool ShowInLarge
		{
			[MethodImpl( MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			[MethodImpl( MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("ShowInLarge", value);
			}
		}
		

		// Fails validation when the attribute is a column of the grid under a multiple-selection
		// node, and reports the error at this node's position.
		[MethodImpl( MethodImplOptions.NoInlining)]
		protected override bool InternalValidateData(OutputMessages output)
		{
			if (IsMultirowGridData)
			{
				output.Add(new OutputError(Messages.MultirowGridsCannotHaveAttributes, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		// Resolves the default of each property named by a DefaultValueResolver on this class. Bag
		// values are read from properties, while attribute data comes from this node's own
		// Attribute through GetAttribute. Every name that is not handled throws
		// WebPanelDesignerException, so a new resolver attribute needs a case here.
		[MethodImpl( MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				// Grid columns, and nodes without a resolvable attribute, get an empty default
				// size. Otherwise the attribute's GxWidth or GxHeight is copied.
				case "Width":
				case "Height":
					{
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
						{
							Attribute attribute = GetAttribute();
							if (attribute != null && !(Parent is GridColumnsNode))
							{
								value = ((PropertiesObject)attribute).GetPropertyValue<string>(propertyName.Equals("Width") ? "GxWidth" : "GxHeight");
								return true;
							}
						}
						value = "";
						return true;
					}
				case "DescriptionTheme":
					{
						value = GetDescriptionThemeDefaultValue();
						return true;
					}
				// Example: a grid whose base transaction has the primary key made of the
				// attributes OrderId and LineId gives true for a column showing OrderId and false
				// for one showing Amount. Nodes that are not grid attributes, and grids with no
				// base transaction, stay false.
				case "SelectedKey":
					{
						value = false;
						BaseGridNode grid = GetParent<BaseGridNode>();
						if (grid != null && grid.GridAttributes.Contains(this) && grid.BaseTrn != null)
						{
							Transaction transaction = grid.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;
							// Matches by name against the primary key of the transaction's root
							// level only.
							if (((TransactionLevel)((StructurePart)transaction.Structure).Root).PrimaryKey.Find(trnAtt => trnAtt.Name == (Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Name) != null)
							{
								value = true;
							}
						}
						return true;
					}
				// With an attribute chosen, the description comes from DescriptionHelper using the
				// designer settings. The last argument is false only for grid columns.
				case "Description":
					{
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
						{
							Attribute attribute = GetAttribute();
							value = DescriptionHelper.GetSingleAttributeDescription(((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>(), attribute, Parent.GetType() != typeof(GridColumnsNode));
						}
						else
						{
							// With no attribute chosen, the singular form of InternalName is used,
							// so an InternalName of Customers gives Customer.
							value = Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
						}
						return true;
					}
				// HTML generation uses TextBlock_LeftText, while the Abstract generator uses the
				// shared SideLabel class.
				case "LeftTextTheme":
					{
						if ((((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
						{
							value = new ClassType(FormDesignerPart.Model, "TextBlock_LeftText");
						}
						else
						{
							value = new ClassType(FormDesignerPart.Model, "SideLabel");
						}
						return value != null;
					}
				// HTML generation uses TextBlock_RightText, while the Abstract generator uses the
				// shared SideLabel class.
				case "RightTextTheme":
					{
						if ((((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
						{
							value = new ClassType(FormDesignerPart.Model, "TextBlock_RightText");
						}
						else
						{
							value = new ClassType(FormDesignerPart.Model, "SideLabel");
						}
						return value != null;
					}
				// Chosen by placement. A grid column gets Attribute_Image_Grid for BLOB attributes
				// and Attribute_Grid otherwise. A node inside filters gets Attribute_Filter. A
				// node in an AttributesNode under a grid or multiple-selection node gets
				// Attribute_Box, and any other node gets Attribute_Trn. A grid column with no
				// attribute leaves value null, so the method returns false.
				case "Theme":
					{
						value = null;
						if (Parent.GetType() == typeof(GridColumnsNode))
						{
							if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
							{
								if (GetAttribute().Type == eDBType.BLOB)
								{
									value = new ClassType(FormDesignerPart.Model, "Attribute_Image_Grid");
								}
								else
								{
									value = new ClassType(FormDesignerPart.Model, "Attribute_Grid");
								}
							}
						}
						else if (IsInsideParentType<FiltersNode>())
						{
							value = new ClassType(FormDesignerPart.Model, "Attribute_Filter");
						}
						else
						{
							AttributesNode attributesNode = GetParent<AttributesNode>();
							if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
							{
								value = new ClassType(FormDesignerPart.Model, "Attribute_Box");
							}
							else
							{
								value = new ClassType(FormDesignerPart.Model, "Attribute_Trn");
							}
						}
						return value != null;
					}
				// Only BLOB attributes default their alternate text to the node's description. For
				// every other attribute the method returns false with a null value.
				case "AlternateText":
					{
						value = null;
						if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), FormDesignerPart.Model))
						{
							value = properties.GetPropertyValue<string>("description");
						}
						return value != null;
					}
				case "ShowInSmall":
					{
						value = properties.GetPropertyValue<bool>("ShowInMedium");
						return true;
					}
				case "ShowInMedium":
					{
						value = properties.GetPropertyValue<bool>("ShowInLarge");
						return true;
					}
				// Outside a grid with a base transaction, only the first child of the parent
				// defaults to visible on extra-small screens. Inside one, the default is true only
				// when the same-named transaction attribute is flagged as a description attribute.
				// For example, a grid over a transaction whose description attribute is
				// CustomerName shows only that column on extra-small screens.
				case "ShowInExtraSmall":
					{
						BaseGridNode grid = GetParentBaseGridNode();
						if (grid == null || grid.BaseTrn == null)
						{
							value = ((IEnumerable<BaseDesignerNode>)((BaseDesignerNode)Parent).Children).First() == this;
							return true;
						}
						Transaction transaction = grid.BaseTrn.GetKBObject(FormDesignerPart.Model) as Transaction;
						IEnumerable<TransactionAttribute> transactionAttributes = ((StructurePart)transaction.Structure).GetAttributes().Where(tAtt => tAtt.Name == Attribute.GetName(FormDesignerPart.Model));
						value = transactionAttributes != null && transactionAttributes.Count() > 0 && transactionAttributes.First().IsDescriptionAttribute;
						return true;
					}
				// Copies the attribute's AutoResize property when an attribute is chosen, and is
				// true otherwise.
				case "AutoResize":
					{
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") == null)
						{
							value = true;
						}
						else
						{
							value = ((PropertiesObject)GetAttribute()).GetPropertyValue<bool>("AutoResize");
						}
						return true;
					}
				default:
					{
						throw new WebPanelDesignerException( string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
					}
			}
		}

		// The Abstract generator always uses Label. For HTML the base name depends on placement
		// (filters, box under a grid or multiple-selection node, or transaction-style section),
		// and "_Block" is appended when DescriptionLayout is "Top". For example, a filter with the
		// "Top" layout gives TextBlock_FilterDesc_Block, and with "Left" it gives
		// TextBlock_FilterDesc. ForceGenerateSeparateDescription compares against this value.
		[MethodImpl( MethodImplOptions.NoInlining)]
		private ClassType GetDescriptionThemeDefaultValue()
		{
			if ((((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract)
			{
				return new ClassType(FormDesignerPart.Model, "Label");
			}
			else
			{
                if (IsInsideParentType<FiltersNode>())
                {
                    return new ClassType(FormDesignerPart.Model, string.Format("TextBlock_FilterDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));
                }
                AttributesNode attributesNode = GetParent<AttributesNode>();
				if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
				{
					return new ClassType(FormDesignerPart.Model, string.Format("TextBlock_BoxTitle{0}", DescriptionLayout == "Top" ? "_Block" : ""));
				}
				else
				{
					return new ClassType(FormDesignerPart.Model, string.Format("TextBlock_TrnAttDesc{0}", DescriptionLayout == "Top" ? "_Block" : ""));
				}
			}
		}

		// Walks up one parent at a time and returns the nearest BaseGridNode, or null once it
		// passes the root.
		[MethodImpl( MethodImplOptions.NoInlining)]
		private BaseGridNode GetParentBaseGridNode()
		{
			BaseDesignerNode parent = (BaseDesignerNode)Parent;
			while (parent != null && !(parent is BaseGridNode))
			{
				parent = (BaseDesignerNode)parent.Parent;
			}
			return (BaseGridNode)parent;
		}

		// Decides which properties the designer shows. Some cases read the property bag, others
		// read this node's live values (Visible, AllowRuntimeColumnSelection) and the parent type.
		// Unknown names throw, just as they do in GetDefaultValue.
		[MethodImpl( MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "AlternateText":
					{
						return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), FormDesignerPart.Model);
					}
				// The responsive breakpoints are offered only for grid columns under the Abstract
				// generator, the only path that feeds them to GetResponsiveColumnClasses.
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
					{
						return (Parent is GridColumnsNode) && (((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
					}
				// Side texts apply only to visible, non-grid attributes, because only the non-grid
				// branch of GetWebForm writes them.
				case "LeftText":
				case "RightText":
					{
						return Visible && Parent.GetType() != typeof(GridColumnsNode);
					}
				case "Tooltip":
					{
						return propertyBag.GetPropertyValue<bool>("Visible");
					}
				case "Width":
				case "Height":
					{
						return !propertyBag.GetPropertyValue<bool>("AutoResize");
					}
				case "NoSkip":
					{
						return Parent.GetType() != typeof(GridColumnsNode);
					}
				case "DescriptionTheme":
					{
						return !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && Parent.GetType() != typeof(GridColumnsNode);
					}
				case "LeftTextTheme":
					{
						if (Visible)
						{
							return !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")) && Parent.GetType() != typeof(GridColumnsNode);
						}
						return false;
					}
				case "RightTextTheme":
					{
						if (Visible)
						{
							return !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")) && Parent.GetType() != typeof(GridColumnsNode);
						}
						return false;
					}
				// Both the owning GridNode and this column must allow runtime column selection.
				case "SelectedByDefault":
					{
						if (Parent is GridColumnsNode && (((BaseDesignerNode)Parent).Parent as GridNode).AllowRuntimeColumnSelection)
						{
							return AllowRuntimeColumnSelection;
						}
						return false;
					}
				case "AllowRuntimeColumnSelection":
					{
						if (Parent is GridColumnsNode)
						{
							return (((BaseDesignerNode)Parent).Parent as GridNode).AllowRuntimeColumnSelection;
						}
						return false;
					}
				case "ConditionalCellClasses":
					{
						return Parent is GridColumnsNode;
					}
				default:
					{
						throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
					}
			}
		}

		// True only when the reference is non-null and resolves to an Attribute whose type is
		// BLOB. A missing reference or a non-attribute object gives false.
		[MethodImpl( MethodImplOptions.NoInlining)]
		private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
		{
			if (kbObjectReference != null)
			{
				Attribute att = kbObjectReference.GetKBObject(model) as Attribute;
				if (att != null)
				{
					return (att.Type == eDBType.BLOB);
				}
			}
			return false;
		}

		// Builds the separate description text block, named TextBlock_att_{InternalName}, using
		// DescriptionTheme or an empty class.
		public string GenerateWebDescription
		{
			[MethodImpl( MethodImplOptions.NoInlining)]
			get
			{
				return WebForm.TextBlock(string.Format("TextBlock_att_{0}", InternalName), DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty, Description);
			}
		}

		// Collects the control properties of a non-grid attribute. Entries are added with
		// Dictionary.Add, which throws on a repeated key, so a ControlInfo child must not supply
		// the keys added after it (AutoResize, title, alt, GxWidth, GxHeight).
		[MethodImpl( MethodImplOptions.NoInlining)]
		private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();

			// Example: if Format is the third value declared in Format_Enum, GxFormat is 2,
			// whatever numeric value that member has.
			properties.Add("GxFormat",Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

			ControlInfoNode controlInfoNode;
			if ((controlInfoNode = SelectSingleElement("ControlInfo") as ControlInfoNode) != null)
			{
				controlInfoNode.GetControlInfoProperties(properties);
			}

			properties.Add("AutoResize", AutoResize);

			if (!String.IsNullOrEmpty(Tooltip))
			{
				properties.Add("title", WebLayoutHelper.ParseQuotesInText( Tooltip ) );
			}

			if (!String.IsNullOrEmpty(AlternateText))
			{
				properties.Add("alt", AlternateText);
			}

			// An explicit size is emitted only when AutoResize is off and the size is non-empty.
			// With AutoResize on, stored Width and Height values are ignored.
			if (!AutoResize)
			{
				if (!String.IsNullOrEmpty(Width))
				{
					properties.Add( "GxWidth", Width );
				}

				if (!String.IsNullOrEmpty(Height))
				{
					properties.Add( "GxHeight", Height );
				}
			}
			return properties;
		}

		// Same data as the section variant but with column keys (ColAutoResize, ColWidth).
		// GxFormat is added last, after any ControlInfo properties, so ControlInfo must not also
		// set GxFormat.
		[MethodImpl( MethodImplOptions.NoInlining)]
		private Dictionary<string, object> GetPropertiesForGridAttribute()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();

            properties.Add("ReturnOnClick", this.ReturnOnClick);
            if (ReturnOnClick)
            {
                properties.Add("ColReadOnly", true);
            }

            ControlInfoNode controlInfoNode;
			if ((controlInfoNode = SelectSingleElement("ControlInfo") as ControlInfoNode) != null)
			{
				controlInfoNode.GetControlInfoProperties(properties);
			}
			
			properties.Add("ColAutoResize", AutoResize);

			if (!String.IsNullOrEmpty(Tooltip))
			{
				properties.Add("title", WebLayoutHelper.ParseQuotesInText( Tooltip ));
			}

			if (!String.IsNullOrEmpty(AlternateText))
			{
				properties.Add("alt", AlternateText);
			}

			if (!AutoResize)
			{
				if (!String.IsNullOrEmpty(Width))
				{
					properties.Add("ColWidth", Width);
				}

				if (!String.IsNullOrEmpty(Height))
				{
					properties.Add("Height", Height);
				}
			}

			properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

			return properties;
		}


		// HTML generator output. A grid column becomes a single GridAttribute element with a
		// computed ColumnClass. Any other placement writes the optional left text, then the
		// attribute, then the optional right text, in that order.
		[MethodImpl( MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder webForm = new StringBuilder();

			Dictionary<string, object> properties;
			string fieldName;

			if (Parent is GridColumnsNode)
			{
				properties = GetPropertiesForGridAttribute();
				// Sorting classes are requested only when a simple order exists for this attribute
				// and the settings ask for column header sorting on the server.
				properties["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(OrderExistsForAttribute() && ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer));
				webForm.Append(WebForm.GridAttribute((string)Attribute.GetName(FormDesignerPart.Model), Theme != null ? Theme.ToString() : string.Empty, Description, Visible, null, properties));
			}
			else
			{
				fieldName = (string)Attribute.GetName(FormDesignerPart.Model);
				properties = GetPropertiesForAttributesSectionAttribute();

				if (!string.IsNullOrEmpty(LeftText))
				{
					webForm.Append(WebForm.TextBlock(String.Format("{0}_att_LeftText", InternalName), LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty, LeftText));
				}

				webForm.Append(WebForm.Attribute(fieldName, Theme != null ? Theme.ToString() : string.Empty, null, properties));

				if (!string.IsNullOrEmpty(RightText))
				{
					webForm.Append(WebForm.TextBlock(String.Format("{0}_att_RightText", InternalName), RightTextTheme != null ? RightTextTheme.ToString() : string.Empty, RightText));
				}
			}

			return webForm.ToString();
		}


		// Abstract generator output, split by the same grid-column test that GetWebForm uses.
		[MethodImpl( MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (Parent is GridColumnsNode)
			{
				return GetResponsiveWebFormGrid();
			}
			else
			{
				return GetResponsiveWebFormAttributesSection();
			}
		}

		[MethodImpl( MethodImplOptions.NoInlining)]
		private string GetResponsiveWebFormAttributesSection()
		{
			Dictionary<string, object> properties = GetPropertiesForAttributesSectionAttribute();
			AppendAbstractSpecificProperties(properties);
			return WebLayoutHelper.Attribute((string)Attribute.GetName(FormDesignerPart.Model), Theme != null ? Theme.ToString() : string.Empty, Description, null, properties);
		}

		// Sets labelPosition to None when there is no description or when a separate description
		// control is generated, so the attribute does not carry a second label.
		[MethodImpl( MethodImplOptions.NoInlining)]
		private void AppendAbstractSpecificProperties(Dictionary<string,object> properties)
		{
			if (string.IsNullOrEmpty(this.Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
			{
				properties["labelPosition"]= "None";
			}
		}

		// Adds the responsive column classes from the four breakpoint flags and ColVisible from
		// Visible on top of the grid property set.
		[MethodImpl( MethodImplOptions.NoInlining)]
		private string GetResponsiveWebFormGrid()
		{
			Dictionary<string, object> visibilityInfoProperties = GetPropertiesForGridAttribute();

			visibilityInfoProperties["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(OrderExistsForAttribute() && (((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
			visibilityInfoProperties["ColVisible"] = Visible;

			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridAttribute((string)Attribute.GetName(FormDesignerPart.Model), Theme != null ? Theme.ToString() : string.Empty, Description, null, visibilityInfoProperties);
		}

		// True when the enclosing GridNode generates the order-by control and one of its
		// SimpleOrderNode children refers to the same attribute, compared by EntityKey.
		[MethodImpl( MethodImplOptions.NoInlining)]
		private bool OrderExistsForAttribute()
		{
			GridNode grid = GetParent<GridNode>();
			return grid.ShouldGenerateOrderByUserControl() && grid.GetChildByType<OrdersNode>().GetChildrenByType<SimpleOrderNode>().Any(so => so.Attribute.EntityKey == this.Attribute.EntityKey);
		}

		// Lazily yields up to four variables. Each one is tagged with the id of a VariableDef
		// declared on the class: GridKey for a key column in a grid that needs a grid key,
		// IsVisibleVariable for visible columns of grids with runtime settings,
		// RowSelectionVariable, and SelectionSummaryVariable when the grid lists this item in its
		// summary.
		[MethodImpl( MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			AttributeNode att = this;

			if (att.SelectedKey && att.NeedShowGridKey)
			{
				Variable gridKeyVariable = new Variable(varParts) { AttributeBasedOn = att.Attribute.GetKBObject(att.FormDesignerPart.Model) as Attribute };
				yield return new FormVariable(gridKeyVariable, "GridKey");
			}

			if (att.Visible && att.NeedsIsVisibleVariable())
			{
				Variable isVisibleVariable = new Variable(varParts) { Type = eDBType.BOOLEAN };
				yield return new FormVariable(isVisibleVariable, "IsVisibleVariable");
			}

			if (att.GenerateRowSelectionVariable)
			{
				Variable selectionVariable = new Variable(varParts) { AttributeBasedOn = att.Attribute.GetKBObject(att.FormDesignerPart.Model) as Attribute };
				yield return new FormVariable(selectionVariable, "RowSelectionVariable");
			}

			BaseGridNode grid = att.GetParent<BaseGridNode>();
			if (grid != null)
			{
				if (grid.ContainsGridItemInSummary(att))
				{
					Variable selectionSummaryVariable = new Variable(varParts) { AttributeBasedOn = att.Attribute.GetKBObject(att.FormDesignerPart.Model) as Attribute };
					yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
				}
			}
		}

		// Takes the layout of the nearest AttributesNode, or failing that the nearest FiltersNode,
		// and is "Left" when neither exists.
		public string DescriptionLayout
		{
			[MethodImpl( MethodImplOptions.NoInlining)]
			get
			{
				IDescriptionsLayout parentNode = CommonHelpers.GetParentType<AttributesNode>(this);
				if (parentNode == null)
				{
					parentNode = CommonHelpers.GetParentType<FiltersNode>(this);
				}
				if (parentNode != null)
				{
					return parentNode.DescriptionsLayout;
				}
				else
				{
					return "Left";
				}
			}
		}

		/// <summary>
		/// True if the Attribute is in a MultiselectionGrid
		/// </summary>
		///<remarks>Validation is done bashed on this property</remarks>
		private bool IsMultirowGridData
		{
			// Looks only at the BaseGridNode returned by GetChildByType on the nearest
			// MultipleSelectionNode ancestor, and requires this node to be among its grid
			// attributes.
			[MethodImpl( MethodImplOptions.NoInlining)]
			get
			{
				MultipleSelectionNode multipleSelectionNode = CommonHelpers.GetParentType<MultipleSelectionNode>(this);
				if (multipleSelectionNode != null)
				{
					BaseGridNode grid = multipleSelectionNode.GetChildByType<BaseGridNode>();
					if (grid!= null)
					{
						return grid.GridAttributes.Contains(this);
					}
				}
				return false;
			}
		}

		/// <summary>
		/// True if the Attribute is in a BaseGridNode that needs a grid key
		/// </summary>
		internal bool NeedShowGridKey
		{
			// False for nodes outside a grid and for grid nodes that are not grid attributes.
			// Otherwise the grid's own NeedGenerateGridKey decides.
			[MethodImpl( MethodImplOptions.NoInlining)]
			get
			{
				BaseGridNode grid = GetParent<BaseGridNode>();
				if (grid != null && grid.GridAttributes.Contains(this))
				{
					return grid.NeedGenerateGridKey;
				}
				return false;
			}
		}
		// Looks up the name by the "GridKey" id, which resolves to GridKey_{InternalName}.
		public string GridKeyVariableName
		{
			[MethodImpl( MethodImplOptions.NoInlining)]
			get { return GetVariableNameFromId("GridKey"); }
		}

		public string GridRowSelectionVariableName
		{
			[MethodImpl( MethodImplOptions.NoInlining)]
			get { return GetVariableNameFromId("RowSelectionVariable"); }
		}

		public string SelectionSummaryVariableName
		{
			[MethodImpl( MethodImplOptions.NoInlining)]
			get { return GetVariableNameFromId("SelectionSummaryVariable"); }
		}

		// Returns a fresh dictionary from GetPropertiesForGridAttribute on each call.
		[MethodImpl( MethodImplOptions.NoInlining)]
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return GetPropertiesForGridAttribute();
		}
		
		///<summary>
		/// True if the attribute is in a grid that generates the new row selection.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			// Attributes of unsupported selection types are excluded first. After that, the node
			// must be a grid attribute of a grid that uses the new row selection, and HasMultirrow
			// decides. Its three out values are not used.
			[MethodImpl( MethodImplOptions.NoInlining)]
			get
			{
				if (EDBTypeHelper.IsSelectionUnsupportedDataType(Attribute, FormDesignerPart.Model)) return false;

				BaseGridNode grid = GetParent<BaseGridNode>();
				if (grid != null)
				{
					if (grid.GridAttributes.Contains(this))
					{
						if (grid.ShouldGenerateNewRowSelection())
						{
							bool firstResult, secondResult, thirdResult;
							return grid.HasMultirrow(out firstResult, out secondResult, out thirdResult);
						}
					}
				}
				return false;
			}
		}

		// Requires an enclosing GridNode that allows runtime column selection and generates grid
		// settings.
		[MethodImpl( MethodImplOptions.NoInlining)]
		private bool NeedsIsVisibleVariable()
		{
			GridNode grid = GetParent<GridNode>();
			if (grid != null && grid.AllowRuntimeColumnSelection)
			{
				return grid.ShouldGenerateGridSettings();
			}
			return false;
		}

		[MethodImpl( MethodImplOptions.NoInlining)]
		public bool IsSelectedKey()
		{
			return this.SelectedKey;

		}

		// Writes one event-code line assigning the column header class. The Abstract generator
		// passes the order check straight through. HTML also requires the server-sorting setting
		// before it requests sorting classes.
		[MethodImpl( MethodImplOptions.NoInlining)]
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			List<string> controlClass;
			string gridColumnName = (string)Attribute.GetName(FormDesignerPart.Model);
			if ((((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract)
			{
				controlClass = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(OrderExistsForAttribute(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			else
			{
				if (OrderExistsForAttribute())
				{
					controlClass = WebLayoutHelper.GetHTMLColumnClasses(((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer);
				}
				else
				{
					controlClass = WebLayoutHelper.GetHTMLColumnClasses(false);
				}
			}
			// Example: for the column Price and the classes A and B, the line written is
			// Price.ColumnHeaderClass = ThemeClass:A + !" " + ThemeClass:B.
			string controlClassString = string.Join(" + !" + '"' + " " + '"' + " + ", controlClass.Select(s => "ThemeClass:" + s));
			
			sb.AppendLine($"{gridColumnName}.ColumnHeaderClass = {controlClassString}");
		}


		// Writes the cell class code for one grid column. Without conditional classes, one
		// assignment is written, with rowClass appended when it is non-empty. With conditional
		// classes, a Do Case block is written: each Case adds its own class to the base classes
		// but not rowClass, and the Otherwise branch adds rowClass.
		[MethodImpl( MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string attName = (string)Attribute.GetName(FormDesignerPart.Model);
			List<string> controlClasses;
			string controlClassesString, conditionalControlClassesString;

			if ((((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract)
			{
				controlClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(OrderExistsForAttribute(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			else
			{
				if (OrderExistsForAttribute())
				{
					controlClasses = WebLayoutHelper.GetHTMLColumnClasses(((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer);
				}
				else
				{
					controlClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
				}
			}

			if (ConditionalCellClasses == null || ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				if (!string.IsNullOrEmpty(rowClass))
				{
					controlClasses.Add(rowClass);
				}
				controlClassesString = string.Join(" + !" + '"' + " " + '"' + " + ", controlClasses.Select(s => "ThemeClass:" + s));
				sb.AppendLine($"{attName}.ColumnClass = {controlClassesString}");
			}
			else
			{
				// Built before rowClass is added, so the Case branches never include the row
				// class.
				conditionalControlClassesString = string.Join(" + !" + '"' + " " + '"' + " + ", controlClasses.Select(s => "ThemeClass:" + s));
				sb.AppendLine("Do Case");
				foreach (ConditionalThemeClass conditionalHTMLClass in ConditionalCellClasses.ConditionalClasses)
				{
					// Example: the base class A, the condition &Qty > 0 with class Hi, and the row
					// class R give "Case &Qty > 0", then Price.ColumnClass = ThemeClass:A + !" " +
					// ThemeClass:Hi, and Otherwise Price.ColumnClass = ThemeClass:A + !" " +
					// ThemeClass:R.
					sb.AppendLine("Case " + conditionalHTMLClass.Condition);
					sb.AppendLine($"{attName}.ColumnClass = {conditionalControlClassesString} + !" + '"' + " " + '"' + $" + ThemeClass:{conditionalHTMLClass.ClassName}");
				}
				sb.AppendLine("Otherwise");
				if (!string.IsNullOrEmpty(rowClass))
				{
					controlClasses.Add(rowClass);
				}
				controlClassesString = string.Join(" + !" + '"' + " " + '"' + " + ", controlClasses.Select(s => "ThemeClass:" + s));
				sb.AppendLine($"{attName}.ColumnClass = {controlClassesString}");
				sb.AppendLine("EndCase");
			}
		}

		// The HTML generator hides the attribute control itself. Other generators hide the
		// attribute when WebFormHelper.ShouldHideItem says so, and otherwise hide its
		// Table_Container control, which takes the label and side texts with it.
		[MethodImpl( MethodImplOptions.NoInlining)]
		private void HideAttribute(StringBuilder sb)
		{
			if ((((FormDesignerPart)FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML)
			{
				sb.AppendLine($"{(string)Attribute.GetName(FormDesignerPart.Model)}.Visible = False");
			}
			else
			{
				if (WebFormHelper.ShouldHideItem(this))
				{
					sb.AppendLine($"{(string)Attribute.GetName(FormDesignerPart.Model)}.Visible = False");
				}
				else
				{
					sb.AppendLine($"{GetTableContainerControlName()}.Visible = False");
				}
			}
		}

		// Hidden attributes get hiding code at initialization, except grid columns and items
		// inside a free-style grid. The latter are hidden by AppendFreeStyleRefreshCode instead.
		[MethodImpl( MethodImplOptions.NoInlining)]
		public void AppendInitializationCode(StringBuilder sb)
		{
			if (!this.Visible)
			{
				if ((Parent is GridColumnsNode) || (IsInsideParentType<FreeStyleGridNode>()))
				{
					return;
				}
				HideAttribute(sb);
			}
		}
		// Emits the same hiding code for invisible items, without the placement exclusions used at
		// initialization.
		[MethodImpl( MethodImplOptions.NoInlining)]
		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			if (!this.Visible)
			{
				HideAttribute(sb);
			}
		}

		// Read straight from GetAttribute, which is null when the reference does not resolve to an
		// Attribute.
		public eDBType DataType
		{
			get
			{
				return ( GetAttribute()).Type;
			}
		}
		public Jalnora.Genexus.Common.ITypedObject TypeInfo
		{
			get
			{
				return this.GetAttribute();
			}
		}
		public string ValueExpression
		{
			get
			{
				return (GetAttribute()).Name;
			}
		}
		public string EffectiveVarAttName
		{
			get
			{
				return this.ValueExpression;
			}
		}
		// Always false for this node.
		public bool Required
		{
			get
			{
				return false;
			}

		}

		// True when the current DescriptionTheme differs from the placement default. For example,
		// an HTML section node with the "Left" layout and a description class other than
		// TextBlock_TrnAttDesc forces a separate description.
		public bool ForceGenerateSeparateDescription
		{
			[MethodImpl( MethodImplOptions.NoInlining)]
			get { return DescriptionTheme.ToString() != GetDescriptionThemeDefaultValue().ToString(); }
		}

		// Always true for this node.
		public bool IsVariableControl
		{
			[MethodImpl( MethodImplOptions.NoInlining)]
			get { return true; }
		}

		// This node has no contextual help value, so an empty string is returned.
		[MethodImpl( MethodImplOptions.NoInlining)]
		public string GetContextualHelpValue()
		{
			return String.Empty;
		}

		// No contextual help image control exists for this node, so null is returned.
		[MethodImpl( MethodImplOptions.NoInlining)]
		public string GetContextualHelpImageControlName()
		{
			return null;
		}

		// Returns an empty string rather than null when no class is set.
		[MethodImpl( MethodImplOptions.NoInlining)]
		public string GetDescriptionTheme()
		{
			return (DescriptionTheme == null) ? string.Empty : DescriptionTheme.ToString();
		}
		// Resolves Table_Container_{InternalName}, the control HideAttribute hides for non-HTML
		// generators.
		[MethodImpl( MethodImplOptions.NoInlining)]
		public string GetTableContainerControlName()
		{
			return GetControlNameFromId("TableContainer");
		}
		[MethodImpl( MethodImplOptions.NoInlining)]
		public string GetLabelControlName()
		{
			return GetControlNameFromId("Label");
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetLeftTextControlName()
        {
            return GetControlNameFromId("LeftText");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetRightTextControlName()
        {
            return GetControlNameFromId("RightText");
        }

        // LeftTextTheme never returns null, so an unset class yields its empty name.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetLeftTextTheme()
        {
            return (LeftTextTheme == null) ? string.Empty : LeftTextTheme.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetRightTextTheme()
        {
            return (RightTextTheme == null) ? string.Empty : RightTextTheme.ToString();
        }

        // Splits the comma-separated setting and trims each entry. For example, "A, B ,C" gives A,
        // B and C, and an empty setting gives a single empty entry.
        [MethodImpl( MethodImplOptions.NoInlining)]
        public string[] GetAvailableClasses()
        {
            return ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses.Split(',').Select(s => s.Trim()).ToArray();
        }

        // Returns one help page id for grid columns and another for every other placement.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            if (Parent is GridColumnsNode)
            {
                return 20007;
            }
            return 19988;
        }

        // Exposes the inherited InternalName through IGridItem.
        string IGridItem.InternalName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return InternalName; }
		}
	}
}
