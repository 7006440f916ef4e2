/*
 * Wraps one knowledge-base attribute placed on a web panel designer form, either as a grid column
 * or as a field in an attributes or filters section. Its settings live in the node's property bag;
 * unset values are computed by GetDefaultValue and shown or hidden in the property grid by
 * IsVisibleProperty, each chosen by the parent type, the attribute's data type and the form's
 * generator. When the form is produced, GetWebForm (HTML generator) or GetAbstractWebForm
 * (abstract generator) turns those settings into a property dictionary and markup. GetVariables
 * adds the helper variables the grid needs. The Append methods write event code for column classes
 * and hidden attributes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using AT = Artech.Genexus.Common.Objects.Attribute;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Entities.Server;
using System;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true,
	   CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
	[VariableDefAttribute("IsVisibleVariable", VariableVisibilityType_Enum.UnNamed, "IsVisible_{InternalName}", true)]
	[VariableDefAttribute("GridKey", VariableVisibilityType_Enum.UnNamed, "GridKey_{InternalName}", true)]
	[VariableDefAttribute("RowSelectionVariable", VariableVisibilityType_Enum.UnNamed, "S_{InternalName}", true)]
	[VariableDefAttribute("AggregationVariable", VariableVisibilityType_Enum.UnNamed, "Aggregation_{InternalName}", true)]
	[VariableDefAttribute("SelectionSummaryVariable", VariableVisibilityType_Enum.UnNamed, "SelectionSummary_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.UnNamed, "Table_Container_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.UnNamed, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.UnNamed, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.UnNamed, "{InternalName}_var_RightText", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Label, ControlVisibilityType_Enum.UnNamed, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.UnNamed, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.UnNamed, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty,
		 INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses,
		 IGetCommands, IDataItem
	{
		// Only a change of the Attribute reference matters here: the new attribute's name becomes
		// the candidate internal name, and the form designer part is then asked to apply it to
		// this node. Changes to any other property are ignored.
		public void PropertyValueChangedHandler(object sender, PropertyValueChangedArgs e)
		{
			if (e.Name == "Attribute")
			{
				string name = this.Attribute.GetName(this.FormDesignerPart.Model);
				this.CandidateInternalName = name;
				((FormDesignerPart)this.FormDesignerPart).SetNewInternalName(this);
			}
		}
		// Grid columns always pass false for the NoSkip flag, because IsVisibleProperty hides
		// NoSkip for grid columns, so the stored value would not be visible to the user.
		public override string ImageName
		{
			get
			{
                if (Parent is GridColumnsNode)
                    return IconHelper.GetIconNameFromProperties(true, Visible, false, false);
                else
                    return IconHelper.GetIconNameFromProperties(true, Visible, NoSkip, false);
			}
		}

		public override string InternalCaption
		{
			get
			{
				// Before an attribute is chosen, the base caption is used; once one is set, the
				// caption follows the attribute's current name in the model.
				if (this.Attribute == null)
				{
					return base.InternalCaption;
				}
				else
				{
					return this.Attribute.GetName(this.FormDesignerPart.Model);
				}
			}
		}

		// Lazy iterator that offers shortcut commands only for attributes somewhere under a
		// BaseGridNode; outside a grid it yields nothing. Each command is offered only while the
		// thing it would add is missing. The order command is hidden only when
		// ShouldGenerateOrderOnColumnTitle is true, which needs both an order-by user control on
		// the grid and an existing SimpleOrderNode for this attribute. A grid without that user
		// control therefore keeps offering the order command even if an order exists.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (IsInsideParentType<BaseGridNode>())
			{
				if (!ShouldGenerateOrderOnColumnTitle())
				{
					yield return new AddOrderFromAttributeCommand();
				}
				if (!DetailedSectionFilterExistsForAttribute())
				{
					yield return new AddFilterFromAttributeCommand();
				}
				if (!ColumnFilterExistsForAttribute())
				{
					yield return new AddColumnFilterFromAttributeCommand();
				}
			}
		}

		public AT GetAttribute()
		{
            // Resolves the reference against the form's model on every call and returns null when
            // the object is not an Attribute. Callers that can run before Attribute is set, such
            // as several GetDefaultValue cases, check the reference in the property bag first.
            return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as AT;
		}

		#region Properties

		// Required reference to the attribute this node shows. It is stored in the property bag
		// under the key "Attribute", like every other property of this node, and it is read by
		// almost every default, visibility rule and generator below.
		[KBObjectReferenceSettings(typeof(AT), AllowNone = false, AllowMissingObject = false)]
		[NodePropertyDefinition(NotNull = true)]
		public KBObjectReference Attribute
		{
			get
			{
				return base.GetPropertyValue<KBObjectReference>("Attribute");
			}
			set
			{
				this.SetPropertyValue("Attribute", value);
			}
		}

		/// <summary>
		/// Attribute's description.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[NodePropertyDefinition]
		public string Description
		{
			// Each property marked with BaseDesignerNodeDefaultValueResolver has a matching case
			// in GetDefaultValue, and each one marked with BaseDesignerNodeVisibleResolver has a
			// case in IsVisibleProperty. Both methods throw for names they do not handle, so a new
			// resolver attribute needs a new case.
			get
			{
				return base.GetPropertyValue<string>("Description");
			}
			set
			{
				this.SetPropertyValue("Description", value);
			}
		}

		/// <summary>
		/// Attribute's is visible.
		/// </summary>
		[DefaultValue(true)]
		[NodePropertyDefinition]
		[Category("Form")]
		public bool Visible
		{
			get
			{
				// When false, no markup property hides the control. Instead,
				// AppendInitializationCode or AppendFreeStyleRefreshCode emit event code that sets
				// Visible to False at run time.
				return base.GetPropertyValue<bool>("Visible");
			}
			set
			{
				this.SetPropertyValue("Visible", value);
			}
		}

		/// <summary>
		/// Attribute's NoSkip property
		/// </summary>
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool NoSkip
		{
			get
			{
				// Meaningful only outside grid columns. There IsVisibleProperty shows it, and
				// ImageName uses it to pick the node icon.
				return base.GetPropertyValue<bool>("NoSkip");
			}
			set
			{
				this.SetPropertyValue("NoSkip", value);
			}
		}

		/// <summary>
		/// Attribute's tooltip
		/// </summary>
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		public string Tooltip
		{
			get
			{
				// Emitted as the control's title property after WebLayoutHelper.ParseQuotesInText,
				// and only when the value is not empty.
				return base.GetPropertyValue<string>("Tooltip");
			}
			set
			{
				this.SetPropertyValue("Tooltip", value);
			}
		}

		/// <summary>
		/// Attribute's Left Text
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		[Category("Form")]
		public string LeftText
		{
			get
			{
				// When not empty, GetWebForm emits a text block named
				// "{InternalName}_att_LeftText" before the attribute control. RightText is emitted
				// the same way after it.
				return base.GetPropertyValue<string>("LeftText");
			}
			set
			{
				this.SetPropertyValue("LeftText", value);
			}
		}

		/// <summary>
		/// Attribute's Right Text
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		[Category("Form")]
		public string RightText
		{
			get
			{
				return base.GetPropertyValue<string>("RightText");
			}
			set
			{
				this.SetPropertyValue("RightText", value);
			}
		}

		/// <summary>
		/// Attribute's Format property
		/// </summary>
		[NodePropertyDefinition]
		[Category("Form")]
		public Format_Enum Format
		{
			get
			{
				// Stored as an enum but emitted as GxFormat. GxFormat is the position of this
				// value in Enum.GetValues order, not the enum's numeric value.
				return base.GetPropertyValue<Format_Enum>("Format");
			}
			set
			{
				this.SetPropertyValue("Format", value);
			}
		}

		/// <summary>
		/// Attribute's Alternate Text
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[BaseDesignerNodeVisibleResolver("Attribute")]
		[NodePropertyDefinition]
		[Category("Form")]
		public string AlternateText
		{
			get
			{
				return base.GetPropertyValue<string>("AlternateText");
			}
			set
			{
				this.SetPropertyValue("AlternateText", value);
			}
		}

		/// <summary>
		/// Column's classes which depend on another attribute.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public ConditionalThemeClasses ConditionalCellClasses
		{
			get
			{
				// Used only by AppendConditionalCellClassCode, which turns each condition into a
				// Case branch. IsVisibleProperty shows it only for grid columns.
				return base.GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses");
			}
			set
			{
				this.SetPropertyValue("ConditionalCellClasses", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Form")]
		public IncludeAggregation_Enum IncludeAggregation
		{
			get
			{
				// Raw stored value. Generators read GetEffectiveIncludeAggregation instead, which
				// ignores this value unless the node is a numeric grid column.
				return base.GetPropertyValue<IncludeAggregation_Enum>("IncludeAggregation");
			}
			set
			{
				this.SetPropertyValue("IncludeAggregation", value);
			}
		}

		/// <summary>
		/// Attribute's returnOnClick property
		/// </summary>
		[DefaultValue(false)]
		[NodePropertyDefinition]
		[Category("Behaviour")]
		public bool ReturnOnClick
		{
			get
			{
				// When true, the grid property dictionary also marks the column read-only through
				// ColReadOnly.
				return base.GetPropertyValue<bool>("ReturnOnClick");
			}
			set
			{
				this.SetPropertyValue("ReturnOnClick", value);
			}
		}

		/// <summary>
		/// Attribute's SelectedKey property
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver(""), Category("Behaviour"), Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get
			{
				// Its default is true only for primary-key attributes of the grid's base
				// transaction. Together with NeedShowGridKey, it decides whether a GridKey
				// variable is generated.
				return base.GetPropertyValue<bool>("SelectedKey");
			}
			set
			{
				this.SetPropertyValue("SelectedKey", value);
			}
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange"), DefaultValue(true), Category("Behaviour"), NodePropertyDefinition]
		public bool AllowRuntimeColumnSelection
		{
			get
			{
				// Shown only for grid columns whose grid itself allows runtime column selection.
				// SelectedByDefault is shown only when both the grid and this column allow it.
				return base.GetPropertyValue<bool>("AllowRuntimeColumnSelection");
			}
			set
			{
				this.SetPropertyValue("AllowRuntimeColumnSelection", value);
			}
		}

		/// <summary>
		/// Specified if the column is selected by default to be show on grid.
		/// </summary>
		/// <value>The selected by default.</value>
		[BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection"), DefaultValue(true), NodePropertyDefinition, Category("Behaviour")]
		public bool SelectedByDefault
		{
			get
			{
				return base.GetPropertyValue<bool>("SelectedByDefault");
			}
			set
			{
				this.SetPropertyValue("SelectedByDefault", value);
			}
		}

		/// <summary>
		/// Indicates to use the grid attribute in an Excel export. 
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange"), DefaultValue(true), NodePropertyDefinition, Category("Behaviour")]
		public bool UseInExport
		{
			get
			{
				// Shown only for grid columns whose grid reports that it generates an export.
				return base.GetPropertyValue<bool>("UseInExport");
			}
			set
			{
				this.SetPropertyValue("UseInExport", value);
			}
		}

		[BaseDesignerNodeDefaultValueResolver("OnParentChange"), NodePropertyDefinition, Category("Appearance"), BaseClassType(BaseClassTypesEnum.Theme), Description("Class")]
		public ClassType Theme
		{
			get
			{
				// Read through GetClassType, so an unset value falls back to GetDefaultValue's
				// Theme case. That case can return false and leave no theme for a grid column
				// without an attribute; generators therefore use the null-conditional ToString.
				return (ClassType)GetClassType(this, "Theme");
			}
			set
			{
				this.SetPropertyValue("Theme", value);
			}
		}

		/// <summary>
		/// Attribute's Description Theme
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange"),
		 BaseDesignerNodeVisibleResolver("OnParentChange:Description"), NodePropertyDefinition]
		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.TextBlock)]
		[Description("Description Class")]
		public ClassType DescriptionTheme
		{
			get
			{
				// The default depends on the generator, the parent section and DescriptionLayout,
				// as computed in GetDescriptionThemeDefaultValue. ForceGenerateSeparateDescription
				// compares the stored value with that default.
				return (ClassType)GetClassType(this, "DescriptionTheme");
			}
			set
			{
				this.SetPropertyValue("DescriptionTheme", value);
			}
		}

		/// <summary>
		/// Attribute's Display property
		/// </summary>
		[DefaultValue(ATT.Display_Enum.Label)]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Attribute")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public ATT.Display_Enum Display
		{
			get
			{
				// Shown, and emitted as PROP_BLOB_DISPLAY, only when the attribute is of BLOB
				// type.
				return base.GetPropertyValue<ATT.Display_Enum>("Display");
			}
			set
			{
				this.SetPropertyValue("Display", value);
			}
		}

		/// <summary>
		/// Attribute's Left Text Theme
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("LeftText")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.TextBlock)]
		[Description("Left Text Class")]
		public ClassType LeftTextTheme
		{
			get
			{
				// Never returns null: when no class resolves, an empty-named ClassType is returned
				// so that GetLeftTextTheme and GetWebForm always get an object. RightTextTheme
				// follows the same rule.
				ClassType theme = (ClassType)GetClassType(this, "LeftTextTheme");
				if (theme == null)
					return new ClassType(this.FormDesignerPart.Model, "");
				return theme;
			}
			set
			{
				this.SetPropertyValue("LeftTextTheme", value);
			}
		}

		/// <summary>
		/// Attribute's Right Text Theme
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("RightText")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.TextBlock)]
		[Description("Right Text Class")]
		public ClassType RightTextTheme
		{
			get
			{
				ClassType theme = (ClassType)GetClassType(this, "RightTextTheme");
				if (theme == null)
					return new ClassType(this.FormDesignerPart.Model, "");
				return theme;
			}
			set
			{
				this.SetPropertyValue("RightTextTheme", value);
			}
		}

		/// <summary>
		/// Attribute's AutoResize
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("Attribute")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public bool AutoResize
		{
			get
			{
				// The default copies the knowledge-base attribute's own AutoResize, or is true
				// when no attribute is set. While true, Width and Height are hidden and not
				// emitted.
				return base.GetPropertyValue<bool>("AutoResize");
			}
			set
			{
				this.SetPropertyValue("AutoResize", value);
			}
		}

		/// <summary>
		/// Attribute's Width property
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		public string Width
		{
			get
			{
				// Its default is the attribute's GxWidth outside grids and empty inside grid
				// columns. Any value is checked by MeasureValidResolver. Height works the same way
				// with GxHeight.
				return base.GetPropertyValue<string>("Width");
			}
			set
			{
				this.SetPropertyValue("Width", value);
			}
		}

		/// <summary>
		/// Attribute's Height property
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		public string Height
		{
			get
			{
				return base.GetPropertyValue<string>("Height");
			}
			set
			{
				this.SetPropertyValue("Height", value);
			}
		}

		/// <summary>
		/// Show in Extra Small devices
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		public bool ShowInExtraSmall
		{
			get
			{
				// Like the other ShowIn flags, it is shown only for grid columns under the
				// abstract generator. There it feeds WebLayoutHelper.GetResponsiveColumnClasses.
				return base.GetPropertyValue<bool>("ShowInExtraSmall");
			}
			set
			{
				this.SetPropertyValue("ShowInExtraSmall", value);
			}
		}

		/// <summary>
		/// Show in smal screens
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		public bool ShowInSmall
		{
			get
			{
				// Defaults form a chain, ShowInLarge to ShowInMedium to ShowInSmall, so changing
				// only the larger size also changes the smaller ones that have not been set
				// explicitly.
				return base.GetPropertyValue<bool>("ShowInSmall");
			}
			set
			{
				this.SetPropertyValue("ShowInSmall", value);
			}
		}

		/// <summary>
		/// Show in medium screens
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		public bool ShowInMedium
		{
			get
			{
				return base.GetPropertyValue<bool>("ShowInMedium");
			}
			set
			{
				this.SetPropertyValue("ShowInMedium", value);
			}
		}

		/// <summary>
		/// Show in large screens
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		public bool ShowInLarge
		{
			get
			{
				// The only ShowIn flag with a fixed default (true); the flags for smaller sizes
				// inherit from it through GetDefaultValue.
				return base.GetPropertyValue<bool>("ShowInLarge");
			}
			set
			{
				this.SetPropertyValue("ShowInLarge", value);
			}
		}

		#endregion

		#region BaseDesignerNode implementation

		protected override bool InternalValidateData(OutputMessages output)
		{
			// An attribute listed in the GridAttributes of a grid directly under a
			// MultipleSelectionNode is rejected with a medium-level error that points at this
			// node. All other placements pass validation.
			if (IsMultirowGridData)
			{
				output.Add(new OutputError(LanviRa.Resources.Messages.MultirowGridsCannotHaveAttributes, 
					MessageLevel.Medium, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		// Computes the default for one property name. Some cases read the pending property bag;
		// others read this node's current state or the resolved attribute. It returns true when a
		// default was produced. The Theme, LeftTextTheme, RightTextTheme and AlternateText cases
		// return value != null, so they can report no default. Unknown names throw
		// WebPanelDesignerException.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			switch (propertyName)
			{
				case "AutoResize":
					// Only the presence of the reference in the bag is checked here; the attribute
					// itself is then resolved from this node's Attribute property.
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
					{
						AT attribute = this.GetAttribute();
						value = ((PropertiesObject)attribute).GetPropertyValue<bool>("AutoResize");
					}
					else
					{
						value = true;
					}
					return true;
				// Example: with ShowInLarge set to false and ShowInMedium and ShowInSmall unset,
				// ShowInMedium resolves to false from this case, and ShowInSmall then resolves to
				// false from the next one.
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "Width":
				case "Height":
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
					{
						AT attribute = this.GetAttribute();
						// Grid columns get an empty size even when the attribute defines one, so
						// column width is left to the grid. The names map directly: Width reads
						// GxWidth and Height reads GxHeight.
						if (attribute != null && !(this.Parent is GridColumnsNode))
						{
							value = ((PropertiesObject)attribute).GetPropertyValue<string>(
								propertyName.Equals("Width") ? "GxWidth" : "GxHeight");
						}
						else
						{
							value = "";
						}
					}
					else
					{
						value = "";
					}
					return true;
				case "ShowInExtraSmall":
					{
						// GetParentBaseGridNode walks up the tree, so this covers attributes
						// nested at any depth under a grid.
						BaseGridNode grid = GetParentBaseGridNode();
						if (grid != null && grid.BaseTrn != null)
						{
							// Finds the base transaction's attributes with the same name as this
							// node's attribute. Inside a grid, only the transaction's description
							// attribute defaults to shown on extra-small screens.
							IEnumerable<TransactionAttribute> atts = ((StructurePart)(grid.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction).Structure).GetAttributes().Where((trnAtt) => (trnAtt.Name == this.Attribute.GetName(this.FormDesignerPart.Model)));
							value = (object)(atts != null && atts.Count() > 0 && atts.First().IsDescriptionAttribute);
						}
						else
						{
							// Outside a grid, or in a grid without a base transaction, only the
							// first child of the parent defaults to true. For example, in a
							// section with three attributes only the first shows on extra-small
							// screens by default.
							value = (object)(((IEnumerable<BaseDesignerNode>)this.Parent.Children).First() == this);
						}
					}
					return true;
				case "SelectedKey":
					{
						value = false;
						BaseGridNode grid = this.GetParent<BaseGridNode>();
						// All three conditions are required: the node must be one of the grid's
						// GridAttributes, and a base transaction must exist. Only the primary key
						// of the transaction's root level is searched, matched by attribute name.
						if (grid != null && grid.GridAttributes.Contains(this) && grid.BaseTrn != null)
						{
							AT attribute = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as AT;
							if (((TransactionLevel)((StructurePart)(grid.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction).Structure).Root).PrimaryKey.Find(
									(trnAtt) => trnAtt.Name == attribute.Name) != null)
							{
								value = true;
							}
						}
					}
					return true;
				case "Description":
					if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
					{
						AT attribute = this.GetAttribute();
						WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
						// The last argument is true unless the parent is exactly a
						// GridColumnsNode, so the description is built differently for grid
						// columns than for section fields.
						value = DescriptionHelper.GetSingleAttributeDescription(settings, attribute, this.Parent.GetType() != typeof(GridColumnsNode));
					}
					else
					{
						// Without an attribute, the description is the singular form of the node's
						// internal name.
						value = Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
					}
					return true;
				case "Theme":
					value = null;
					// Exact type comparison, so a subclass of GridColumnsNode falls through to the
					// later branches. A grid column without an attribute leaves value null, and
					// the case returns false.
					if (this.Parent.GetType() == typeof(GridColumnsNode))
					{
						if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
						{
							if (this.GetAttribute().Type == eDBType.IMAGE)
							{
								value = new ClassType(this.FormDesignerPart.Model, "Attribute_Image_Grid");
							}
							else
							{
								value = new ClassType(this.FormDesignerPart.Model, "Attribute_Grid");
							}
						}
					}
					else if (this.IsInsideParentType<FiltersNode>())
					{
						value = new ClassType(this.FormDesignerPart.Model, "Attribute_Filter");
					}
					else
					{
						AttributesNode attributesNode = this.GetParent<AttributesNode>();
						if (attributesNode != null &&
							(attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
						{
							value = new ClassType(this.FormDesignerPart.Model, "Attribute_Box");
						}
						else
						{
							value = new ClassType(this.FormDesignerPart.Model, "Attribute_Trn");
						}
					}
					return value != null;
				case "DescriptionTheme":
					value = this.GetDescriptionThemeDefaultValue();
					return true;
				case "LeftTextTheme":
					// The abstract generator uses the same side-label class for both side texts.
					// The HTML generator uses a separate class for each side, so this case always
					// produces a value.
					if ((((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract)
					{
						value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
					}
					else
					{
						value = new ClassType(this.FormDesignerPart.Model, "TextBlock_LeftText");
					}
					return value != null;
				case "RightTextTheme":
					if ((((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract)
					{
						value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
					}
					else
					{
						value = new ClassType(this.FormDesignerPart.Model, "TextBlock_RightText");
					}
					return value != null;
				case "AlternateText":
					value = null;
					// Only image attributes get a default alternate text, copied from the
					// description. For other types value stays null and the case reports no
					// default.
					if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), this.FormDesignerPart.Model))
					{
						value = properties.GetPropertyValue<string>("description");
					}
					return value != null;
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}

		// Checks run in order, and the first match wins: abstract generator, then filters, then an
		// attributes section under a grid or multiple selection, then everything else. Apart from
		// the abstract case, a "Top" DescriptionLayout adds "_Block". For example, a filter
		// attribute with a Top layout gets TextBlock_FilterDesc_Block, and a plain transaction
		// field with a Left layout gets TextBlock_TrnAttDesc.
		private ClassType GetDescriptionThemeDefaultValue()
		{
			if ((((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract)
			{
				return new ClassType(this.FormDesignerPart.Model, "Label");
			}
			else if(this.IsInsideParentType<FiltersNode>())
			{
				return new ClassType(this.FormDesignerPart.Model, string.Format("TextBlock_FilterDesc{0}",
					this.DescriptionLayout == "Top" ? "_Block" : ""));
			}
			AttributesNode attributesNode = this.GetParent<AttributesNode>();
			if (attributesNode != null &&
				(attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
			{
				return new ClassType(this.FormDesignerPart.Model, string.Format("TextBlock_BoxTitle{0}",
					this.DescriptionLayout == "Top" ? "_Block" : ""));
			}
			else
			{
				return new ClassType(this.FormDesignerPart.Model, string.Format("TextBlock_TrnAttDesc{0}",
					this.DescriptionLayout == "Top" ? "_Block" : ""));
			} 
		}

		// Returns the nearest BaseGridNode ancestor, or null when the walk reaches the root
		// without finding one. The cast is valid on both outcomes, since casting null succeeds.
		private BaseGridNode GetParentBaseGridNode()
		{
			BaseDesignerNode candidateParent = this;
			while (candidateParent != null)
			{
				if (candidateParent is BaseGridNode)
					break;
				candidateParent = candidateParent.Parent;
			}

			return (BaseGridNode)candidateParent;
		}

		// Decides whether a property is shown in the property grid. Most rules hide grid-only
		// settings outside grid columns and section-only settings inside them. Some cases read the
		// pending property bag, while LeftText, RightText and their themes read this node's
		// current Visible. Unknown names throw WebPanelDesignerException.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Width":
				case "Height":
					// Explicit sizes matter only while AutoResize is off.
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
					// Responsive visibility flags apply only to grid columns and only under the
					// abstract generator; they are hidden in every other case.
					if (this.Parent is GridColumnsNode)
						return (((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
					return false;
				case "DescriptionTheme":
					// Without a description there is nothing to style. Grid columns never show
					// this setting because their description is the column title.
					if (string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
						return false;
					return this.Parent.GetType() != typeof(GridColumnsNode);
				case "Tooltip":
					return propertyBag.GetPropertyValue<bool>("Visible");
				case "RightText":
				case "LeftText":
					if (!Visible)
						return false;
					return this.Parent.GetType() != typeof(GridColumnsNode);
				case "NoSkip":
					return this.Parent.GetType() != typeof(GridColumnsNode);
				case "LeftTextTheme":
					// A side-text theme is shown only when the attribute is visible, the matching
					// side text is set and the node is not a grid column.
					if (!Visible || string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")))
						return false;
					return this.Parent.GetType() != typeof(GridColumnsNode);
				case "RightTextTheme":
					if (!Visible || string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")))
						return false;
					return this.Parent.GetType() != typeof(GridColumnsNode);
				case "UseInExport":
					// The grid is taken as the grandparent, which is the GridColumnsNode's parent.
					if (Parent is GridColumnsNode)
						return (this.Parent.Parent as GridNode).ShouldGenerateExport();
					return false;
				case "AllowRuntimeColumnSelection":
					if (Parent is GridColumnsNode)
						return (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection;
					return false;
				case "SelectedByDefault":
					// Requires runtime selection on both the grid and this column; if either is
					// off, the column's default-selection flag is hidden.
					if (Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection)
						return this.AllowRuntimeColumnSelection;
					return false;
				case "AlternateText":
					return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), this.FormDesignerPart.Model);
				case "ConditionalCellClasses":
					return this.Parent is GridColumnsNode;
				case "IncludeAggregation":
					if (Parent is GridColumnsNode)
					{
						// Aggregation applies only to numeric grid columns, which is the same test
						// GetEffectiveIncludeAggregation uses.
						AT att = this.Attribute?.GetKBObject(this.Model) as AT;
						return att != null && att.Type == eDBType.NUMERIC;
					}
					return false;
				case "Display":
					{
						AT att = this.Attribute?.GetKBObject(this.Model) as AT;
						return att != null && att.Type == eDBType.BLOB;
					}
				default:
					throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}

		// False when the reference is null, resolves to nothing, or is not an Attribute; true only
		// for IMAGE-typed attributes.
		private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
		{
			Jalnora.Genexus.Common.Objects.Attribute att;
			if (kbObjectReference != null)
			{
				att = kbObjectReference.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;
				if (att != null)
				{
					return att.Type == eDBType.IMAGE;
				}
			}
			return false;
		}

        public string GenerateWebDescription
        {
            get
            {
                // Builds a text block named "TextBlock_att_{InternalName}" holding the
                // description, with an empty class when DescriptionTheme is null.
                return Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("TextBlock_att_{0}", this.InternalName),
                    DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty, this.Description);
            }
        }
        
        // Builds the control property dictionary for an attribute outside a grid. GetWebForm and
        // GetResponsiveWebFormAttributesSection use it.
        private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();

   		// GxFormat is the index of Format in Enum.GetValues, which lists values in order of their
   		// underlying values. For example, if Format is the second such value, GxFormat is 1.
   		properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));

			ControlInfoNode controlInfoNode = this.SelectSingleElement("ControlInfo") as ControlInfoNode;

			if (controlInfoNode != null)
			{

				// Control-info properties go in first. The designer values below use Add, so a key
				// the control info has already written makes Add throw ArgumentException.
				controlInfoNode.GetControlInfoProperties(properties);
			}

      // Propiedades seteadas por el diseñador.
			properties.Add("AutoResize", this.AutoResize);

			if (!string.IsNullOrEmpty(Tooltip))
			{
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}

			if (!string.IsNullOrEmpty(AlternateText))
			{
				properties.Add("alt", AlternateText);
			}
			// Sizes are emitted only when auto-resize is off and the value is not empty, so an
			// empty Width leaves the width to the control.
			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
				{
				properties.Add("GxWidth", this.Width);
				}
				if (!string.IsNullOrEmpty(Height))
				{
					properties.Add("GxHeight", this.Height);
				}
			}
			var attr = this.Attribute?.GetKBObject(this.Model) as Genexus.Common.Objects.Attribute;
			// Display is emitted only for BLOB attributes; for others it is ignored even if set.
			if (attr?.Type == eDBType.BLOB) properties.Add("PROP_BLOB_DISPLAY", this.Display);
			return properties;
		}

		// Counterpart of the section builder for grid columns. It uses the Col-prefixed keys
		// ColAutoResize and ColWidth, plus Height, and adds GxFormat after the control info rather
		// than before. GetWebForm, GetResponsiveWebFormGrid and GetPropertiesForGridControl all
		// use it.
		private Dictionary<string, object> GetPropertiesForGridAttribute()
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();
			properties.Add("ReturnOnClick", this.ReturnOnClick);
			if (this.ReturnOnClick)
			{
				properties.Add("ColReadOnly", true);
			}

			ControlInfoNode controlInfoNode = this.SelectSingleElement("ControlInfo") as ControlInfoNode;

			if (controlInfoNode != null)
			{

				controlInfoNode.GetControlInfoProperties(properties);
			}

			// Propiedades seteadas por el diseñador.
			properties.Add("ColAutoResize", this.AutoResize);

			if (!string.IsNullOrEmpty(Tooltip))
			{
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
			}

			if (!string.IsNullOrEmpty(AlternateText))
			{
				properties.Add("alt", AlternateText);
			}
			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
					properties.Add("ColWidth", this.Width);
				if (!string.IsNullOrEmpty(Height))
					properties.Add("Height", this.Height);
			}
			properties.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), Format));
			var attr = this.Attribute?.GetKBObject(this.Model) as Genexus.Common.Objects.Attribute;
			if (attr?.Type == eDBType.BLOB) properties.Add("PROP_BLOB_DISPLAY", this.Display);
			return properties;
		}

		#endregion

        #region IWebFormGenerator Members

        // HTML-generator output. A grid column becomes a single grid attribute element. Any other
        // placement becomes the optional left text block, the attribute control and the optional
        // right text block, in that order.
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            Dictionary<string, object> properties;

            if (this.Parent is GridColumnsNode)
            {
                properties = GetPropertiesForGridAttribute();

                // The indexer replaces any ColumnClass coming from control info. Sort classes are
                // requested only when the column shows an order in its title and the settings
                // enable server-side header sorting.
                properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetHTMLColumnClasses(this.ShouldGenerateOrderOnColumnTitle() && ((WebPanelDesignerSettings)((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).GenerateColumnHeaderSortingInServer));

                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridAttribute((string)this.Attribute.GetName((KBModel)this.FormDesignerPart.Model), this.Theme?.ToString() ?? string.Empty, this.Description, new bool?(this.Visible), (ControlInfo)null, properties));
            }
            else
            {
                string attName = this.Attribute.GetName((KBModel)this.FormDesignerPart.Model);
                properties = GetPropertiesForAttributesSectionAttribute();

                if (!string.IsNullOrEmpty(this.LeftText))
                {
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("{0}_att_LeftText", this.InternalName), this.LeftTextTheme?.ToString() ?? string.Empty, this.LeftText));
                }
                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Attribute(attName, this.Theme?.ToString() ?? string.Empty, (ControlInfo)null, properties));
                if (!string.IsNullOrEmpty(this.RightText))
                {
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("{0}_att_RightText", this.InternalName), this.RightTextTheme?.ToString() ?? string.Empty, this.RightText));
                }
            }
            return sb.ToString();
        }

        #endregion

		#region IAbstractWebFormGenerator Members

		// Abstract-generator output, split between grid columns and every other placement.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.Parent is GridColumnsNode)
				return this.GetResponsiveWebFormGrid();

			return this.GetResponsiveWebFormAttributesSection();
		}

		private string GetResponsiveWebFormAttributesSection()
		{
			Dictionary<string, object> properties = this.GetPropertiesForAttributesSectionAttribute();

            this.AppendAbstractSpecificProperties(properties);

            // Unlike the HTML path, side texts are not emitted here, and the description is passed
            // to the attribute element itself.
            return WebLayoutHelper.Attribute((string)this.Attribute.GetName((KBModel)this.FormDesignerPart.Model), this.Theme?.ToString() ?? string.Empty, this.Description,
                (ControlInfo)null, properties);
        }

        // Sets labelPosition to None when there is no description or WebFormHelper generates the
        // description separately. The attribute element then does not render the description as
        // its own label.
        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
		{
			if (string.IsNullOrEmpty(this.Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
			{
				properties["labelPosition"] = "None";
			}
		}

		private string GetResponsiveWebFormGrid()
		{
			Dictionary<string, object> properties = this.GetPropertiesForGridAttribute();

            // Responsive column classes also take into account whether the grid has column filters
            // for this column and the four ShowIn flags. The parent GridNode is required here.
            properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(((GridNode)this.GetParent<GridNode>()).ColumnFiltersExistForColumn(this), this.ShouldGenerateOrderOnColumnTitle() && ((WebPanelDesignerSettings)((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).GenerateColumnHeaderSortingInServer, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge));

			properties["ColVisible"] = this.Visible;
            
            return WebLayoutHelper.SimpleGridAttribute((string)this.Attribute.GetName((KBModel)this.FormDesignerPart.Model), this.Theme?.ToString() ?? string.Empty, this.Description, (ControlInfo)null, properties);
		}


		// Searches every Variable under the grid's FiltersNode, at any depth, for one based on
		// this node's attribute and shown in the filter section. False when there is no grid or no
		// filters node.
		internal bool DetailedSectionFilterExistsForAttribute()
		{
			BaseGridNode gridNode = this.GetParent<BaseGridNode>();
			if (gridNode != null)
			{
				FiltersNode filterSectionNode = gridNode.GetChildByType<FiltersNode>();
				if (filterSectionNode != null)
				{
                    return (filterSectionNode.SelectElements(".//Variable").FirstOrDefault((v) => ((v as VariableNode).BasedOn.ObjKey == this.Attribute.EntityKey && (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.FilterSection)) != null);
				}
			}
			return false;
		}

		// Same search as the detailed-section check, but for filters displayed in the column
		// header; AddColumnFilterFromAttributeCommand is offered only while it is false.
		internal bool ColumnFilterExistsForAttribute()
		{
			BaseGridNode gridNode = this.GetParent<BaseGridNode>();
			if (gridNode != null)
			{
				FiltersNode filterSectionNode = gridNode.GetChildByType<FiltersNode>();
				if (filterSectionNode != null)
				{
                    return (filterSectionNode.SelectElements(".//Variable").FirstOrDefault((v) => ((v as VariableNode).BasedOn.ObjKey == this.Attribute.EntityKey && (v as VariableNode).GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.ColumnHeader)) != null);
				}
			}
			return false;
		}

		// Looks only at direct SimpleOrderNode children of the grid's OrdersNode and matches by
		// attribute entity key.
		internal bool OrderExistsForAttribute()
		{
			BaseGridNode gridNode = this.GetParent<BaseGridNode>();
			if (gridNode != null)
			{
				OrdersNode filterSectionNode = gridNode.GetChildByType<OrdersNode>();
				if (filterSectionNode != null)
				{
					return (filterSectionNode.GetChildrenByType<SimpleOrderNode>().FirstOrDefault((s) => (s.Attribute.EntityKey == this.Attribute.EntityKey)) != null);
				}
			}
			return false;
		}

		// True only when the nearest GridNode orders through a user control and an order for this
		// attribute exists. Callers may add further conditions, such as the server-sorting
		// setting.
		private bool ShouldGenerateOrderOnColumnTitle()
		{
			GridNode grid = this.GetParent<GridNode>();
			if (grid != null && grid.ShouldGenerateOrderByUserControl())
			{
				return OrderExistsForAttribute();
			}
			return false;
		}
		#endregion

		#region IVariablesGenerator Members
		// Lazily yields the helper variables this attribute needs. Each second argument matches
		// one of the VariableDef ids declared on the class. The first three depend only on this
		// node and its grid flags; the last two need a parent grid, so iteration stops early
		// outside one.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			AttributeNode thisAtt = this;
			if (thisAtt.SelectedKey && thisAtt.NeedShowGridKey)
			{
				yield return new FormVariable(new Variable(varParts)
				{
					AttributeBasedOn = thisAtt.Attribute.GetKBObject(thisAtt.FormDesignerPart.Model) as Genexus.Common.Objects.Attribute,
				}, "GridKey");
			}
			// The boolean IsVisible variable is needed only for visible columns of grids that
			// allow runtime column selection and generate grid settings.
			if (thisAtt.Visible && thisAtt.NeedsIsVisibleVariable())
			{
				yield return new FormVariable(new Variable(varParts)
				{
					Type = Genexus.Common.eDBType.BOOLEAN
				}, "IsVisibleVariable");
			}
			if (thisAtt.GenerateRowSelectionVariable)
			{
				Variable rowSelectionVariable = new Variable(varParts)
				{
					AttributeBasedOn = thisAtt.Attribute.GetKBObject(thisAtt.FormDesignerPart.Model) as Genexus.Common.Objects.Attribute
				};

				yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
			}

			BaseGridNode gridNode = thisAtt.GetParent<BaseGridNode>();
			if (gridNode == null)
				yield break;

			// A variable based on the attribute holds the value when the grid lists this item in
			// its selection summary.
			if (gridNode.ContainsGridItemInSummary(thisAtt))
			{
				Variable summaryVariable = new Variable(varParts)
				{
					AttributeBasedOn = thisAtt.Attribute.GetKBObject(thisAtt.FormDesignerPart.Model) as Genexus.Common.Objects.Attribute
				};

				yield return new FormVariable(summaryVariable, "SelectionSummaryVariable");
			}

			// Non-None only for numeric grid columns, so the attribute resolved below is a numeric
			// Attribute.
			if (thisAtt.GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.None)
			{
				AT attribute = thisAtt.Attribute.GetKBObject(thisAtt.FormDesignerPart.Model) as AT;
				Variable aggrVariable = new Variable(varParts);
				aggrVariable.Type = Genexus.Common.eDBType.NUMERIC;
				aggrVariable.Decimals = attribute.Decimals;
				aggrVariable.Signed = attribute.Signed;
				// Thousand-separator settings come from the attribute's domain when it has one,
				// and otherwise from the attribute itself.
				if (attribute.DomainBasedOn != null)
					ATT.SetThousandSeparator((IPropertyBag)aggrVariable, ATT.GetThousandSeparator((IPropertyBag)attribute.DomainBasedOn));
				else
					ATT.SetThousandSeparator((IPropertyBag)aggrVariable, ATT.GetThousandSeparator((IPropertyBag)attribute));
				// The length is the knowledge base's maximum numeric length rather than the
				// attribute's own length, so the total is not limited by the width of a single
				// value.
				aggrVariable.Length = ((PropertiesObject)thisAtt.Model.KB.Properties).GetPropertyValue<int>("MAX_NUMERIC_LEN");

				yield return new FormVariable(aggrVariable, "AggregationVariable");
			}
		}
		#endregion

		#region ILayoutElement Members

		/// <summary>
		/// Gets the name of the descriptions layout. ("Left" or "Top")
		/// </summary>
		/// <value>The name of the descriptions layout.</value>
		public string DescriptionLayout
		{
			// The nearest AttributesNode ancestor provides the layout first, then a FiltersNode
			// ancestor. "Left" is used when neither exists, so description themes get no "_Block"
			// suffix.
			get
			{
				IDescriptionsLayout descriptionsLayoutOwner = CommonHelpers.GetParentType<AttributesNode>(this);
				if (descriptionsLayoutOwner == null)
				{
					descriptionsLayoutOwner = CommonHelpers.GetParentType<FiltersNode>(this);
				}
				if (descriptionsLayoutOwner != null)
					return descriptionsLayoutOwner.DescriptionsLayout;
				return "Left";
			}
		}
		#endregion

		#region IGridAttributeNode Members

		/// <summary>
		/// Determines if the attribute belongs to the grid of a multiple selection.
		/// </summary>
		private bool IsMultirowGridData
		{
			// True only when the nearest MultipleSelectionNode has a direct BaseGridNode child
			// whose GridAttributes contain this node. InternalValidateData rejects that case.
			get
            {
                MultipleSelectionNode multipleSelection = CommonHelpers.GetParentType<MultipleSelectionNode>(this);
				if (multipleSelection != null)
                {
					BaseGridNode gridBaseNode = multipleSelection.GetChildByType<BaseGridNode>();
					if (gridBaseNode != null)
					{
						return gridBaseNode.GridAttributes.Contains(this);
					}
				}
				return false;
			}
		}

		// The grid key is needed only when this node is one of the nearest grid's GridAttributes
		// and the grid says it needs a key.
		internal bool NeedShowGridKey
		{
			get
			{
                BaseGridNode gridBaseNode = GetParent<BaseGridNode>();
                return gridBaseNode != null && gridBaseNode.GridAttributes.Contains(this) && gridBaseNode.NeedGenerateGridKey;
            }
		}

		public string GridKeyVariableName
		{
			get
			{
                return GetVariableNameFromId("GridKey");
			}
		}

		public string AggregationVariableName
		{
			get
			{
				return GetVariableNameFromId("AggregationVariable");
			}
		}

		// Returns the stored IncludeAggregation only for grid columns whose attribute resolves to
		// a numeric type. For example, a character column set to any aggregation still reports
		// None, so no aggregation variable is generated.
		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			if (this.Parent is GridColumnsNode)
			{
				bool isAggregation = false;
				if(this.Attribute != null)
				{
					var att = this.Attribute.GetKBObject(this.Model) as Genexus.Common.Objects.Attribute;
					if(att != null)
						isAggregation = att.Type == eDBType.NUMERIC;
				}
				if (isAggregation)
					return IncludeAggregation;
			}
			return IncludeAggregation_Enum.None;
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

        // Grid controls reuse the same dictionary that the grid-column markup is built from.
        public Dictionary<string, object> GetPropertiesForGridControl()
        {
            return this.GetPropertiesForGridAttribute();
        }

        /// <summary>
        /// Determines if var S_ should be generated or not. 
        /// Only need be generated if is inside a grid with row selection and the datatype supports selection
        /// </summary>
        public bool GenerateRowSelectionVariable
        {
			// Requires this node to be one of the grid's GridAttributes, with new row selection
			// on. Data types that EDBTypeHelper marks as unsupported for selection still get no S_
			// variable.
			get
			{
				BaseGridNode gridNode = this.GetParent<BaseGridNode>();
				if (gridNode != null && gridNode.GridAttributes.Contains(this) && gridNode.ShouldGenerateNewRowSelection())
				{
					return !EDBTypeHelper.IsSelectionUnsupportedDataType(this.Attribute, this.FormDesignerPart.Model);
				}
				return false;
			}
		}

        /// <summary>
        /// Var isVisible should be generated if the grid allows runtime column selection and generates grid settings
        /// </summary>
        private bool NeedsIsVisibleVariable()
        {
            // The base-grid cast reaches ShouldGenerateGridSettings on the same grid object.
            GridNode grid = this.GetParent<GridNode>();
            if (grid != null && grid.AllowRuntimeColumnSelection)
            {
                return ((BaseGridNode)grid).ShouldGenerateGridSettings();
            }
            return false;
        }
        #endregion

        public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}

        public string GetColumnFiltersSectionControlName()
        {
            return GetControlNameFromId("ColumnsFilterSection");
        }
        #region IWebForm Members

        // Writes one event-code line that sets the column header class. Each class is prefixed
        // with "ThemeClass:" and the classes are joined with a quoted space. For example, classes
        // A and B on attribute X give X.ColumnHeaderClass = ThemeClass:A + !" " + ThemeClass:B.
        // The abstract path does not check the server-sorting setting, unlike the HTML path.
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
            string attName = this.Attribute.GetName((KBModel)this.FormDesignerPart.Model);
            List<string> columnClasses;
            if ((((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract)
            {
                columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(((GridNode)this.GetParent<GridNode>()).ColumnFiltersExistForColumn(this), this.ShouldGenerateOrderOnColumnTitle(), this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            }
            else
            {
                columnClasses = WebLayoutHelper.GetHTMLColumnClasses(this.ShouldGenerateOrderOnColumnTitle() && ((WebPanelDesignerSettings)((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>()).GenerateColumnHeaderSortingInServer);
            }
            string classNames = string.Join(" + !\" \" + ", ((IEnumerable<string>)columnClasses).Select((s) => "ThemeClass:" + s).ToArray());
            
            sb.AppendLine(attName + ".ColumnHeaderClass = " + classNames);
        }

		// Writes event code that sets the column class for each row. Without conditional classes,
		// it writes a single assignment that includes rowClass when given. With them, it writes a
		// Do Case block in which each Case adds its condition's class to the base classes, while
		// Otherwise uses the base classes plus rowClass.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string attName = this.Attribute.GetName((KBModel)this.FormDesignerPart.Model);
			List<string> columnClasses;
			if ((((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract)
			{
				columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(((GridNode)this.GetParent<GridNode>()).ColumnFiltersExistForColumn(this),
					this.ShouldGenerateOrderOnColumnTitle(), this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}
			else
			{
				columnClasses = WebLayoutHelper.GetHTMLColumnClasses(this.ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer);
			}
			if (this.ConditionalCellClasses == null || this.ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				if (!string.IsNullOrEmpty(rowClass))
				{
					columnClasses.Add(rowClass);
				}
				string classNameNoThemeClasses = string.Join(" + !\" \" + ", ((IEnumerable<string>)columnClasses).Select((s) => string.Format("ThemeClass:{0}", s)).ToArray());
				sb.AppendLine($@"{attName}.ColumnClass = {classNameNoThemeClasses}");
			}
			else
			{
				// Built before rowClass is appended, so rows that match a condition get the
				// conditional class but not the row class. For example, base A with condition
				// class Red gives ThemeClass:A + !" " + ThemeClass:Red.
				string classNameWithThemeClasses = string.Join(" + !\" \" + ", ((IEnumerable<string>)columnClasses).Select((s) => string.Format("ThemeClass:{0}", s)).ToArray());
				sb.AppendLine($@"Do Case");
				foreach (ConditionalThemeClass attClass in this.ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine($@"Case {attClass.Condition}");
					sb.AppendLine($@"{attName}.ColumnClass = {classNameWithThemeClasses} + !"" "" + ThemeClass:{attClass.ClassName}");
				}
				sb.AppendLine($@"Otherwise");
				if (!string.IsNullOrEmpty(rowClass))
				{
					columnClasses.Add(rowClass);
				}
				string classNameWithRowClass = string.Join(" + !\" \" + ", ((IEnumerable<string>)columnClasses).Select((s) => string.Format("ThemeClass:{0}", s)).ToArray());
				sb.AppendLine($@"{attName}.ColumnClass = {classNameWithRowClass}");
				sb.AppendLine($@"EndCase");
			}
		}

		// Under the HTML generator, the attribute control itself is hidden. Otherwise
		// WebFormHelper.ShouldHideItem decides between hiding the attribute control and hiding its
		// table container, which also holds the surrounding controls.
		private void HideAttribute(StringBuilder sb)
		{
			if ((((FormDesignerPart)this.FormDesignerPart).RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML)
			{
				sb.AppendLine($@"{this.Attribute.GetName(this.FormDesignerPart.Model)}.Visible = False");
			}
			else
			{
				if(WebFormHelper.ShouldHideItem(this))
				{
					sb.AppendLine($@"{this.Attribute.GetName((KBModel)this.FormDesignerPart.Model)}.Visible = False");
				}
				else
					sb.AppendLine($@"{this.GetTableContainerControlName()}.Visible = False");
			}
		}

		#endregion

		#region IWebForm Members


		// Grid columns and attributes inside a free-style grid are skipped here. Free-style grid
		// items are hidden through AppendFreeStyleRefreshCode instead, and grid columns use
		// ColVisible in their markup.
		public void AppendInitializationCode(StringBuilder sb)
		{
            if (!(this.Parent is GridColumnsNode))
            {
                if (!this.IsInsideParentType<FreeStyleGridNode>())
                {
                    if (!this.Visible)
                    {
                        HideAttribute(sb);
                    }
                }
            }
        }

		// Hides the attribute whenever it is not visible, without checking the parent.
		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			if (!this.Visible)
			{
				HideAttribute(sb);
			}
		}

		#endregion
		#region IGridItem Members

		string IGridItem.InternalName => this.InternalName;

		// Resolves the attribute on each access and reads its type directly, so it assumes the
		// reference resolves to an Attribute.
		public Genexus.Common.eDBType DataType => (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Genexus.Common.Objects.Attribute).Type;

		public Genexus.Common.ITypedObject TypeInfo => this.GetAttribute() as Genexus.Common.ITypedObject;

		// The attribute's entity name; EffectiveVarAttName returns the same text.
		public string ValueExpression => ((Jalnora.Udm.Framework.Entity)(this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Genexus.Common.Objects.Attribute)).Name;

		public string EffectiveVarAttName => this.ValueExpression;

		// Attribute items always report not required, whatever the attribute's own settings.
		public bool Required => false;

		#endregion

		#region IGridItem Members


		public bool ForceGenerateSeparateDescription
		{
			get
			{
				// True when the user picked a description class that differs from the computed
				// default, compared by class name. For example, a transaction field whose default
				// is TextBlock_TrnAttDesc but which is set to another class returns true.
				return DescriptionTheme.ToString() != GetDescriptionThemeDefaultValue().ToString();
			}
		}
		#endregion

		#region IGetAvailableConditionalColumnClasses Members

		public bool IsVariableControl => true;

		public string GetContextualHelpValue()
		{
			return string.Empty;
		}

		public string GetContextualHelpImageControlName()
		{
			return null;
		}

		public bool ShouldBeIncludedInForm()
		{
			return true;
		}

		public string GetDescriptionTheme()
		{
			// Empty string instead of null when no description class resolves.
			return DescriptionTheme == null ? string.Empty : DescriptionTheme.ToString();
		}

		public string GetTableContainerControlName()
		{
			return GetControlNameFromId("TableContainer");
		}

		public string GetLabelControlName()
		{
			return GetControlNameFromId("Label");
		}

		public string GetLeftTextControlName()
		{
			return GetControlNameFromId("LeftText");
		}

		public string GetRightTextControlName()
		{
			return GetControlNameFromId("RightText");
		}

		public string GetLeftTextTheme()
		{
			// The LeftTextTheme getter never returns null, so the helper always receives a class
			// object; the right-text getter works the same way.
			return CommonHelpers.GetLeftTextClasses(this.LeftTextTheme);
		}

		public string GetRightTextTheme()
		{
			return CommonHelpers.GetRightTextClasses(this.RightTextTheme);
		}

		public string[] GetAvailableClasses()
		{
			// Splits the comma-separated setting and trims each entry. For example, "Red, Green"
			// gives Red and Green, while an empty setting gives a single empty entry.
			string[] forceConditionalClasses = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().AvailableConditionalClasses.Split(',');
			return forceConditionalClasses.Select((s) => s.Trim()).ToArray();
		}



		#endregion

		#region IDataItem Members

		// Attribute items write no assignment code; the same is true of
		// AppendGetColumnSelectionVisibilityCode.
		public void AppendAssignmentValueCode(StringBuilder sb)
		{
		}

		public bool GetHasRunTimeColumnSelection()
		{
            return this.AllowRuntimeColumnSelection;
		}

		public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
		{
		}

		public string CompleteName
		{
			get
			{
				// Both CompleteName and FieldName return the attribute's entity name with no
				// prefix.
				return ((Jalnora.Udm.Framework.Entity)this.GetAttribute()).Name;
			}
		}

		public string FieldName
		{
			get
			{
				return ((Jalnora.Udm.Framework.Entity)this.GetAttribute()).Name;
			}
		}

		public bool IsVariable => false;

		public ITypedObject GetTypeInfo()
		{
			return this.GetAttribute() as ITypedObject;
		}

		#endregion

		/// <summary>
		/// Gets the helppageId of the node
		/// </summary>
		public override int GetHelpPageId()
		{
			// Grid columns and all other placements get two different fixed help page ids.
			if (this.Parent is GridColumnsNode)
				return 20007;
			return 19988;
		}

	}
}
