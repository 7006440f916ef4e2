/*
 * Defines part of the designer node for a variable of an SDT type on a web panel. The class
 * attributes declare the controls and variables generated for the node, each named from its
 * InternalName. The properties keep appearance and responsive-design settings in the node's
 * property bag through GetPropertyValue and SetPropertyValue. IsVisibleProperty decides which of
 * these settings the designer shows. That choice depends on where the node sits (RelativeTo being
 * a GridColumnsNode), on settings of the parent grid, on the web form generator type and on other
 * values in the bag.
 */
using System.ComponentModel;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework;

using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Resolvers;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.General.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Types.CustomTypes.BorderStyle;
using Jalnora.SELDAZO.ObjectDesigner.Types.CustomTypes.BorderWidth;
using Jalnora.SELDAZO.ObjectDesigner.Outlines;
using Jalnora.SELDAZO.ObjectDesigner.GenerationTemplates.Dynamic;
using Jalnora.SELDAZO.ObjectDesigner.GenerationTemplates;
using Jalnora.SELDAZO.ObjectDesigner.Validation;
using Jalnora.SELDAZO.ObjectDesigner.Validation.Rules;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Actions;
using Jalnora.SELDAZO.ObjectDesigner.NodeProviders;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Enums;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Environment;

using LanviRa.Utils;
using LanviRa.Utils.Images.JQuery;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
		// Each ControlDef and VariableDef pattern puts the node's InternalName in place of
		// {InternalName}. For a node named Customer, the variable control is SDTVar_Customer, the
		// label is TextBlock_var_Customer and the row selection variable is S_Customer.
		[NodeDefinition("SDTVariable", false, @"LanviRa.Resources.Icons, SDT", typeof(Icons), 
				InternalNameVisible = false, InternalNameDescription = "Name",
				CaptionProperties = "SDT:Field")]
		[ControlDef("Variable", ControlType_Enum.VARIABLE, ControlVisibilityType_Enum.NORMAL, @"SDTVar_{InternalName}", true)]
		[ControlDef("Label", ControlType_Enum.VARIABLE, ControlVisibilityType_Enum.NORMAL, @"TextBlock_var_{InternalName}", true)]
		[ControlDef("TableContainer", ControlType_Enum.VARIABLE, ControlVisibilityType_Enum.NORMAL, @"Table_Container_{InternalName}", true)]
		[ControlDef("LeftText", ControlType_Enum.VARIABLE, ControlVisibilityType_Enum.NORMAL, @"{InternalName}_var_LeftText", true)]
		[ControlDef("RequiredTextBlock", ControlType_Enum.VARIABLE, ControlVisibilityType_Enum.NORMAL, @"TextBlock_var_Required_{InternalName}", true)]
		[ControlDef("RightText", ControlType_Enum.VARIABLE, ControlVisibilityType_Enum.NORMAL, @"{InternalName}_var_RightText", true)]
		[ControlDef("ContextHelpImage", ControlType_Enum.VARIABLE, ControlVisibilityType_Enum.NORMAL, @"{InternalName}_var_ContextHelpImage", true)]
		[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.VARIABLE, ControlVisibilityType_Enum.NORMAL, @"RunTimeSelector_TextBlock_{InternalName}", true)]
		[ControlDef("ColumnsFilterSection", ControlType_Enum.VARIABLE, ControlVisibilityType_Enum.NORMAL, @"{InternalName}_ColumnsFilterSection", true)]
		[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.VISIBLE, "IsVisibleSDTVar_{InternalName}", true)]
		[VariableDef("GridKeySDT", VariableVisibilityType_Enum.VISIBLE, "GridKey_{InternalName}", true)]
		[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.VISIBLE, "SelectionSummary_{InternalName}", true)]
		[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.VISIBLE, "S_{InternalName}", true)]
		public partial class SDTVariableNode :
		BaseDesignerNode,
		INoSkip,
    IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode , IGridItem ,
    IGetAvailableConditionalColumnClasses
    {

				#region Visible

        #region RightTextTheme

        // Shown only while the node is Visible and RightText is not empty, as decided in
        // IsVisibleProperty. Its default is resolved again when the parent changes.
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("RightText")]
				[Category("Appearance")]
				[BaseClassType(BaseClassTypesEnum.RightTextClass)]
				[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Description("Right Text Class")]
        public ClassType RightTextTheme
        {
            get { return GetPropertyValue<ClassType>("RightTextTheme"); }
            set { SetPropertyValue("RightTextTheme", value); }
        }

			#endregion RightTextTheme

			#region AutoResize

			   // Its default comes from the BasedOn resolver. While it is true, IsVisibleProperty
			   // hides Width and Height.
			   [NodePropertyDefinition()]
			[BaseDesignerNodeDefaultValueResolver("BasedOn")]
			 [Category("Appearance")]
			 public bool AutoResize
			 {
				 get { return GetPropertyValue<bool>("AutoResize"); }
				 set { SetPropertyValue("AutoResize", value); }
			 }

			 #endregion

			#region Width

			   // Shown only when AutoResize is false. MeasureValidResolver checks the value, which
			   // is kept as a string.
			   [NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
			[BaseDesignerNodeVisibleResolver("AutoResize")]
			[BaseDesignerNodeDefaultValueResolver("BasedOn")]
			 [Category("Appearance")]
        public string Width
        {
            get { return GetPropertyValue<string>("Width"); }
            set { SetPropertyValue("Width", value); }
        }
        #endregion

			#region Height
			// Same visibility and validation rules as Width.
			[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
			[BaseDesignerNodeVisibleResolver("AutoResize")]
			[BaseDesignerNodeDefaultValueResolver("BasedOn")]
			 [Category("Appearance")]
        public string Height
        {
            get { return GetPropertyValue<string>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        #endregion
				#endregion

				#region Responsive Design
						#region ShowInExtraSmall

						// This default is resolved from the parent. It is not part of the chain
						// that runs from ShowInLarge down to ShowInSmall.
						[NodePropertyDefinition()]
				[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
				[Category("Responsive Design")]
				[BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInExtraSmall
        {
            get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
            set { SetPropertyValue("ShowInExtraSmall", value); }
        }

        #endregion

        #region ShowInSmall

        // Defaults chain downward. ShowInSmall takes ShowInMedium, ShowInMedium takes ShowInLarge,
        // and ShowInLarge defaults to true, so with nothing set all three are true.
        [NodePropertyDefinition()]
				[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
				[Category("Responsive Design")]
				[BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInSmall
        {
            get { return GetPropertyValue<bool>("ShowInSmall"); }
            set { SetPropertyValue("ShowInSmall", value); }
        }

        #endregion

        #region ShowInMedium

        [NodePropertyDefinition()]
				[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
				[Category("Responsive Design")]
				[BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInMedium
        {
            get { return GetPropertyValue<bool>("ShowInMedium"); }
            set { SetPropertyValue("ShowInMedium", value); }
        }

        #endregion

		#region ShowInLarge

		// This is the end of the default chain, so its DefaultValue(true) carries through to
		// ShowInMedium and ShowInSmall when those are unset.
		[NodePropertyDefinition()]
		[Category("Responsive Design")]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInLarge
        {
            get { return GetPropertyValue<bool>("ShowInLarge"); }
            set { SetPropertyValue("ShowInLarge", value); }
        }

        #endregion

        #endregion

				// Some cases read this node's own properties and others read propertyBag, which
				// lets the designer judge values that are still being edited. Any property name
				// without a case throws. So a new property that uses
				// BaseDesignerNodeVisibleResolver needs its own case here.
				public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
					switch (propertyName)
					{
						case "RequiredSymbol":
						case "RequiredSymbolTheme":
							// The required symbol shows only for a required, editable field when
							// the web form generator type is not the enum's default value.
							return Required && !Readonly && (this.WebFormGenerator as WebFormNode).GetWebFormGeneratorType() != default(WebFormGenerators_Enum);
						case "ConditionalCellClasses":
							return (RelativeTo is GridColumnsNode)? true:false;
						case "RightText":
						case "LeftText":
							// This is an exact type comparison, so a subclass of GridColumnsNode
							// does not count here. The `is` checks used by other cases would
							// accept it.
							return Visible && this.RelativeTo.GetType() == typeof(GridColumnsNode);
						case "RightTextTheme":
							// For example, RightText "kg" on a visible node shows the theme, while
							// an empty or null RightText hides it.
							return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));
						case "LeftTextTheme":
							return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
						case "Tooltip":
							return propertyBag.GetPropertyValue<bool>("Visible");
						case "SelectedByDefault":
							// Hidden unless the node is in grid columns whose parent grid allows
							// runtime column selection. When both hold, the node's own
							// AllowRuntimeColumnSelection decides.
							if (!(this.RelativeTo is GridColumnsNode) || !(this.RelativeTo.Parent as GridNode).AllowRuntimeColumnSelection)
							{
								return false;
							}
							return AllowRuntimeColumnSelection;
						case "AlternateText":
							// Alternate text only applies when the SDT item is based on an image
							// type. If no item resolves from the bag, the property stays hidden.
							SDTItem item = PropertyToSDTITem(propertyBag);
							return item != null ? IsImageVariable(item.BasedOn, this.KBModel) : false;
						case "DescriptionTheme":
							return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && this.RelativeTo.GetType() == typeof(GridColumnsNode);
						case "Required":
							return Visible && !propertyBag.GetPropertyValue<bool>("Readonly");
						case "ReturnOnClick":
							return Readonly;
						case "ContextualHelpValue":
							return propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly");
						case "InviteMessage":
							return !propertyBag.GetPropertyValue<bool>("Readonly");
						case "AllowRuntimeColumnSelection":
							// Mirrors the parent grid's setting, so the node can only offer
							// runtime column selection when its grid allows it.
							return (this.RelativeTo is GridColumnsNode) ? (this.RelativeTo.Parent as GridNode).AllowRuntimeColumnSelection : false;
						case "Width":
						case "Height":
							// Width and Height are the inverse of AutoResize, which lets the
							// designer swap them as soon as AutoResize is toggled in the bag.
							return !propertyBag.GetPropertyValue<bool>("AutoResize");
						case "NoSkip":
							return this.RelativeTo.GetType() == typeof(GridColumnsNode);
						case "SelectedKey":
							return NeedShowGridKey;
						case "MaxNumbersOfLines":
							// This property is never shown for this node.
							return false;
						case "ShowInExtraSmall":
						case "ShowInSmall":
						case "ShowInMedium":
						case "ShowInLarge":
							// Responsive flags show only inside grid columns and only with the
							// default generator type. This is the opposite generator condition
							// from RequiredSymbol.
							return this.RelativeTo is GridColumnsNode && (this.WebFormGenerator as WebFormNode).GetWebFormGeneratorType() == default(WebFormGenerators_Enum);
						default:
							// The message names both the unhandled property and the node's
							// InternalName.
							throw new WebPanelDesignerException(string.Format(Messages.ExceptionMsg_PELRETEC_NOT_DEFINED_IS_VISIBLE_PROPERTY, propertyName, this.InternalName));
					}
				}

				// This is true only when the node lies inside a grid that allows selection.
				// Outside any grid the lookup gives null and the result is false, which hides
				// SelectedKey.
				internal bool NeedShowGridKey {
					get {
          BaseGridNode bgn = this.GetBaseGridNodeIfInsideGrid();
					return bgn != null && bgn.AllowSelection;
					}
				}
		}
}
