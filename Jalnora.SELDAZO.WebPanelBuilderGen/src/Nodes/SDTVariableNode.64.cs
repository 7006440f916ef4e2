/*
 * Describes an SDTVariable node for the web panel designer and decides which of its properties the
 * editor shows. The class attributes declare the controls and variables tied to the node. Each
 * property reads and writes its value through GetPropertyValue and SetPropertyValue, keyed by a
 * KBPropertiesNames constant or a literal name. IsVisibleProperty checks a property name against
 * the values in the supplied property bag and against the node's own state. That state includes
 * whether the node sits in a GridColumnsNode, its Visible, Readonly and Required flags, and which
 * generator the root WebFormNode uses.
 */
using System;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.Common.Model.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every control and variable below is declared with visibility Never, and each name template
	// contains the {InternalName} placeholder. Their names are therefore tied to the node's
	// internal name rather than fixed.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("Label", ControlType.Label, ControlVisibilityType.Never, "TextBlock_var_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType.Label, ControlVisibilityType.Never, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType.Label, ControlVisibilityType.Never, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType.Label, ControlVisibilityType.Never, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("LeftText", ControlType.Label, ControlVisibilityType.Never, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType.Label, ControlVisibilityType.Never, "{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage", ControlType.Label, ControlVisibilityType.Never, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("Variable", ControlType.Label, ControlVisibilityType.Never, "SDTVar_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType.Never, "GridKey_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType.Never, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType.Never, "SelectionSummary_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType.Never, "IsVisibleSDTVar_{InternalName}", true)]
	public partial class SDTVariableNode: 
	BaseDesignerNode, 
	INoSkip, 
	Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, 
	Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, 
	Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, 
	Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, 
	Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, 
	IGridSDTVariableNode,
	IGridItem,
	Jalnora.SELDAZO.ObjectDesigner.Interop.IGetAvailableConditionalColumnClasses
	{
		// True only when the node is inside a grid and captions are enabled for that grid.
		// IsVisibleProperty uses it to show "SelectedKey".
		internal bool NeedShowGridKey
		{
			get
			{
				BaseGridNode owningGridNode = this.GetBaseGridNodeIfInsideGrid();
				// The null check runs first, so IsCaptionEnabled is never called with a missing
				// grid.
				return owningGridNode != null && this.IsCaptionEnabled(owningGridNode);
			}
		}
		#region Properties

		// IsVisibleProperty shows this only when the node is Visible and RightText is not blank.
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.CELL)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("RightText")]
		[Description("Right Text Class")]
		public ClassType RightTextTheme
		{
			get { return GetPropertyValue<ClassType>(KBPropertiesNames.RightTextTheme); }
			set { SetPropertyValue(KBPropertiesNames.RightTextTheme, value); }
		}

		// While AutoResize is true, IsVisibleProperty hides both Width and Height.
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		public bool AutoResize
		{
			get
			{
				return GetPropertyValue<bool>("AutoResize");
			}
			set
			{
				SetPropertyValue("AutoResize", value);
			}
		}

		// Values are checked by MeasureValidResolver. The key comes from KBPropertiesNames.Width,
		// while Height below uses a literal key.
		[NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		public string Width
		{
			get
			{
				return GetPropertyValue<string>(KBPropertiesNames.Width);
			}
			set
			{
				SetPropertyValue(KBPropertiesNames.Width, value);
			}
		}

		[NodePropertyDefinition(ValidResolverType = typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		public string Height
		{
			get
			{
				return this.GetPropertyValue<string>("Height");
			}
			set
			{
				SetPropertyValue("Height", value);
			}
		}
		
		// The ShowIn* flags chain their defaults by name. ShowInSmall resolves from ShowInMedium,
		// ShowInMedium resolves from ShowInLarge, and ShowInLarge defaults to true.
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInExtraSmall
		{
			get { return this.GetPropertyValue<bool>(KBPropertiesNames.ShowInExtraSmall); }
			set { SetPropertyValue(KBPropertiesNames.ShowInExtraSmall, value); }
		}

		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInSmall
		{
			get { return this.GetPropertyValue<bool>(KBPropertiesNames.ShowInSmall); }
			set { SetPropertyValue(KBPropertiesNames.ShowInSmall, value); }
		}

		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInMedium
		{
			get { return this.GetPropertyValue<bool>(KBPropertiesNames.ShowInMedium); }
			set { SetPropertyValue(KBPropertiesNames.ShowInMedium, value); }
		}

		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInLarge
		{
			get { return this.GetPropertyValue<bool>(KBPropertiesNames.ShowInLarge); }
			set { SetPropertyValue(KBPropertiesNames.ShowInLarge, value); }
		}
		#endregion

		// Some checks read the pending values in propertyBag, and others read this node's own
		// properties. Any name without a case throws, so every property whose visibility is
		// resolved here needs a case.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{

			// This can be null, and only the AlternateText case guards against that.
			SDTItem sdtItem = PropertyToSDTITem(propertyBag);
			switch (propertyName)
			{
				case KBPropertiesNames.AlternateText:
					// Alternate text is offered only when the item's BasedOn type is an image
					// variable in this model.
					return sdtItem != null && IsImageVariable(sdtItem.BasedOn, this.Instance.Model);

				case KBPropertiesNames.Tooltip:
					return propertyBag.GetPropertyValue<bool>(KBPropertiesNames.Visible);

				case KBPropertiesNames.ConditionalCellClasses:
					// Conditional cell classes apply only to a column of a grid.
					return TableContainment.ParentNode is GridColumnsNode;

				case KBPropertiesNames.MaxNumbersOfLines:
					// This property is always hidden for this node.
					return false;

				case KBPropertiesNames.InviteMessage:
					{
						return !propertyBag.GetPropertyValue<bool>("Readonly");
					}
				case KBPropertiesNames.Height:
					{
						return !propertyBag.GetPropertyValue<bool>("AutoResize");
					}
				case KBPropertiesNames.RequiredSymbol:
				case KBPropertiesNames.RequiredSymbolTheme:
					{
						// The required symbol shows only for a required, editable variable, and
						// never under the Classic generator.
						return this.Required && !this.Readonly && (this.Instance.Root as WebFormNode).WebFormGenerator != WebFormGenerators.Classic;
					}

				case "Required":
					// "Required" depends on the node's own Visible flag but on the bag's
					// "Readonly" value.
					return this.Visible && !propertyBag.GetPropertyValue<bool>("Readonly");

				case KBPropertiesNames.AllowRuntimeColumnSelection:
					// The grid is reached as the parent of the columns node. Runtime column
					// selection therefore needs both a grid column and captions enabled on that
					// grid.
					return (TableContainment.ParentNode is GridColumnsNode) && this.IsCaptionEnabled(TableContainment.ParentNode.Parent as GridNode);

				case KBPropertiesNames.RightTextTheme:
					return this.Visible && !string.IsNullOrWhiteSpace(propertyBag.GetPropertyValue<string>(KBPropertiesNames.RightText));

				case KBPropertiesNames.RightText:
				case KBPropertiesNames.LeftText:
					// An exact type comparison is used here, so subclasses of GridColumnsNode do
					// not match, unlike the `is` checks in other cases.
					return this.Visible && (TableContainment.ParentNode.GetType() == typeof(GridColumnsNode));

				case KBPropertiesNames.DescriptionTheme:
					// The description class shows only when a description is set and the node is
					// directly in grid columns.
					return !string.IsNullOrWhiteSpace(propertyBag.GetPropertyValue<string>(KBPropertiesNames.Description)) && (TableContainment.ParentNode.GetType() == typeof(GridColumnsNode));

				case KBPropertiesNames.ContextualHelpValue:
					return propertyBag.GetPropertyValue<bool>(KBPropertiesNames.Visible) && !propertyBag.GetPropertyValue<bool>("ReadOnly");

				case KBPropertiesNames.Width:
					return !propertyBag.GetPropertyValue<bool>("AutoResize");

				case KBPropertiesNames.LeftTextTheme:
					return this.Visible && !string.IsNullOrWhiteSpace(propertyBag.GetPropertyValue<string>(KBPropertiesNames.LeftText));

				case KBPropertiesNames.NoSkip:
					// NoSkip is offered only for nodes whose parent is exactly a GridColumnsNode.
					return TableContainment.ParentNode.GetType() == typeof(GridColumnsNode);

				case KBPropertiesNames.ReturnOnClick:
					// Return-on-click applies only to read-only variables.
					return this.Readonly;

				case "SelectedKey":
					return this.NeedShowGridKey;

				case KBPropertiesNames.SelectedByDefault:
					// This repeats the AllowRuntimeColumnSelection condition and also requires
					// that option to be on. For example, a grid column with captions but with
					// selection off stays hidden.
					return (this.TableContainment.ParentNode is GridColumnsNode) && this.IsCaptionEnabled(TableContainment.ParentNode.Parent as GridNode) && this.AllowRuntimeColumnSelection;

				case KBPropertiesNames.ShowInSmall:
				case KBPropertiesNames.ShowInMedium:
				case KBPropertiesNames.ShowInLarge:
				case KBPropertiesNames.ShowInExtraSmall:
					{
						// The responsive flags are shown only for grid columns under the Classic
						// generator, which is the opposite of the generator test for the required
						// symbol.
						return this.TableContainment.ParentNode is GridColumnsNode && (this.Instance.Root as WebFormNode).WebFormGenerator == WebFormGenerators.Classic;
					}

				default:
					// Property names with no case end here and raise an error naming the property
					// and this node type.
					throw new WebPanelDesignerException(String.Format(DesignerMessages.UnhandledProperty, propertyName, this.GetType().Name));
			}
		}
	}
}
