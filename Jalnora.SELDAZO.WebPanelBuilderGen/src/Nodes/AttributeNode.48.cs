/*
 * Represents one model attribute placed on a web panel form, either as a grid column (parent is a
 * GridColumnsNode) or inside an attributes or filters section. Each declared property is read from
 * and written to the node's property bag by its string name. GetDefaultValue and IsVisibleProperty
 * resolve defaults and property-grid visibility by that same name, mostly from the parent's type
 * and the root WebFormNode's generator setting. GetWebForm and GetAbstractWebForm render markup
 * from the property dictionaries built by GetPropertiesForGridAttribute and
 * GetPropertiesForAttributesSectionAttribute. GetVariables yields the extra form variables that
 * the node's place in a grid calls for, and the Append methods write event-code text into a
 * caller's StringBuilder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Attribute;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using System.ComponentModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Variables;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Filters;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef and VariableDef entries pair a logical id with a name template containing
	// {InternalName}. The ids passed to GetControlNameFromId and GetVariableNameFromId in this
	// class ("TableContainer", "Label", "LeftText", "RightText", "ColumnsFilterSection",
	// "GridKey", "IsVisibleVariable", "AggregationVariable", "RowSelectionVariable",
	// "SelectionSummaryVariable") must match these first arguments exactly, and the FormVariable
	// ids yielded by GetVariables use the same strings.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true,
			CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true)]
    [ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Visible, "IsVisible_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Visible, "Aggregation_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Visible, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Visible, "SelectionSummary_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.Visible, "GridKey_{InternalName}", true)]
    public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator,
			IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem
    {
        /// <summary>
        /// Runs the base creation steps, then subscribes PropertyValueChangedHandler to the node's
        /// own property-change event so that replacing the Attribute reference renames the node.
        /// </summary>
        protected override void OnNodeCreate()
        {
            base.OnNodeCreate();

            Attributes.PropertyValueChanged += PropertyValueChangedHandler;
        }

        /// <summary>
        /// Reacts only to changes of the Attribute property; every other property name is ignored.
        /// The chosen attribute's name in the model becomes the candidate internal name, and the
        /// designer part is asked to apply it. For example, choosing an attribute named
        /// CustomerName proposes "CustomerName" as the new internal name.
        /// </summary>
        public void PropertyValueChangedHandler(object sender, PropertyValueChangedArgs e)
        {
			if (e.Name == nameof(Attribute))
			{
				string newInternalName = (string)Attribute.GetName(this.FormDesignerPart.Model);
				this.CandidateInternalName = newInternalName;
				this.FormDesignerPart.SetNewInternalName(this);
			}
        }

        /// <summary>
        /// In grid columns NoSkip is passed as false whatever its stored value, because
        /// IsVisibleProperty hides NoSkip for a GridColumnsNode parent. Required is passed as false
        /// in both branches.
        /// </summary>
        public override string ImageName
        {
            get
            {
                if (this.Parent is GridColumnsNode)
                    return IconHelper.GetIconNameFromProperties(isAttribute: true, visibleProperty: this.Visible, noSkipProperty: false, requiredProperty: false);

                return IconHelper.GetIconNameFromProperties(isAttribute: true, visibleProperty: this.Visible, noSkipProperty: this.NoSkip, requiredProperty: false);
            }
        }

        /// <summary>
        /// Falls back to the base caption while no attribute is chosen, so a freshly created node
        /// still has a caption. Otherwise the caption is the attribute's name in the model.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (Attribute == null)
                    return base.InternalCaption;
                return (string)Attribute.GetName(this.FormDesignerPart.Model);
            }
        }

        /// <summary>
        /// Yields nothing unless the node sits somewhere under a BaseGridNode. Each command is
        /// offered only while its target does not exist yet. The add-order command depends on
        /// ShouldGenerateOrderOnColumnTitle, which is also false when the nearest GridNode does not
        /// order through its user control, so that command can appear even when an order for this
        /// attribute already exists.
        /// </summary>
        public IEnumerable<SELDAZO.ObjectDesigner.Commands.IBaseDesignerNodeCommand> GetCommands()
        {
			if (!IsInsideParentType<BaseGridNode>())
				yield break;

			if (!ShouldGenerateOrderOnColumnTitle())
				yield return new WebPanelBuilderGen.Commands.AddOrderFromAttributeCommand();

			if (!DetailedSectionFilterExistsForAttribute())
				yield return new WebPanelBuilderGen.Commands.AddFilterFromAttributeCommand();

			if (!ColumnFilterExistsForAttribute())
				yield return new WebPanelBuilderGen.Commands.AddColumnFilterFromAttributeCommand();
        }

		/// <summary>
		/// Resolves the Attribute reference against the designer part's model. The result is null
		/// when the reference points to an object that is not an Attribute. Attribute itself must
		/// be set before this is called, because it is dereferenced without a check.
		/// </summary>
		public Jalnora.Genexus.Common.Objects.Attribute GetAttribute()
		{
			return this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
		}

        #region Properties

        // ============== Properties

        [NodePropertyDefinition(NotNull = true), KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
            // Stored under the key "Attribute". PropertyValueChangedHandler and GetDefaultValue
            // look for this same string, so the key and nameof(Attribute) must stay in step.
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { this.SetPropertyValue("Attribute", value); }
        }

		/// <summary>
		/// The default comes from the "Description" branch of GetDefaultValue. An empty value hides
		/// DescriptionTheme and makes AppendAbstractSpecificProperties suppress the label.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("Attribute")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// When false, AppendInitializationCode and AppendFreeStyleRefreshCode emit code that hides
		/// either the attribute control or its table container (see HideAttribute). It also gates
		/// Tooltip, LeftText, RightText and their themes in IsVisibleProperty.
		/// </summary>
		[NodePropertyDefinition, DefaultValue(true), Category("Form")]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}
		
		/// <summary>
		/// Hidden in the property grid for grid columns, and ImageName ignores it there.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), Category("Form")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { this.SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// Visible in the grid only while Visible is true. When non-empty it is written as the
		/// "title" property after quote parsing, in both the grid and the section dictionaries.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange:Visible"), Category("Form")]
		public string Tooltip
		{
			get { return GetPropertyValue<string>("Tooltip"); }
			set { this.SetPropertyValue("Tooltip", value); }
		}

		/// <summary>
		/// Rendered by GetWebForm as its own text block before the attribute control, named
		/// "{InternalName}_att_LeftText". It is hidden for grid columns and when the node is
		/// invisible.
		/// </summary>
		[
			NodePropertyDefinition,
			BaseDesignerNodeVisibleResolver("OnParentChange:Visible"),
			Category("Form"),
		]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText"); }
			set { this.SetPropertyValue("LeftText", value); }
		}

		/// <summary>
		/// Rendered after the attribute control as "{InternalName}_att_RightText", with the same
		/// visibility rules as LeftText.
		/// </summary>
		[
			NodePropertyDefinition,
			BaseDesignerNodeVisibleResolver("OnParentChange:Visible"),
			Category("Form")
		]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { this.SetPropertyValue("RightText", value); }
		}

		/// <summary>
		/// Emitted as "GxFormat" in the form of its position in
		/// Enum.GetValues(typeof(Format_Enum)), not its underlying value. For example, the third
		/// declared member becomes 2.
		/// </summary>
		[NodePropertyDefinition, Category("Form")]
		public Format_Enum Format
		{
			get { return GetPropertyValue<Format_Enum>("Format"); }
			set { this.SetPropertyValue("Format", value); }
		}

		/// <summary>
		/// Shown and defaulted only for attributes of type IMAGE (see IsImageAttribute). When
		/// non-empty it is written as the "alt" property.
		/// </summary>
		[
			NodePropertyDefinition,
			BaseDesignerNodeVisibleResolver("Attribute"),
			BaseDesignerNodeDefaultValueResolver("Attribute"),
			Category("Form")
		]
		public string AlternateText
		{
			get { return GetPropertyValue<string>("AlternateText"); }
			set { this.SetPropertyValue("AlternateText", value); }
		}

		/// <summary>
		/// Only visible for grid columns. Each entry becomes one "Case" branch in
		/// AppendConditionalCellClassCode.
		/// </summary>
		[
			NodePropertyDefinition,
			BaseDesignerNodeVisibleResolver("OnParentChange"),
			Category("Form")
		]
		public ConditionalThemeClasses ConditionalCellClasses
		{
			get { return GetPropertyValue<ConditionalThemeClasses>("ConditionalCellClasses"); }
			set { this.SetPropertyValue("ConditionalCellClasses", value); }
		}

		/// <summary>
		/// Visible only for NUMERIC attributes in grid columns. GetEffectiveIncludeAggregation
		/// returns Disabled in every other case, so a stored value is ignored if the node moves out
		/// of grid columns or the attribute stops being numeric.
		/// </summary>
		[
			NodePropertyDefinition,
			BaseDesignerNodeVisibleResolver("OnParentChange"),
			Category("Form")
		]
		public IncludeAggregation_Enum IncludeAggregation
		{
			get { return GetPropertyValue<IncludeAggregation_Enum>("IncludeAggregation"); }
			set { this.SetPropertyValue("IncludeAggregation", value); }
		}

		/// <summary>
		/// When true, the grid column dictionary also gets "ColReadOnly" = true next to
		/// "ReturnOnClick".
		/// </summary>
		[NodePropertyDefinition, DefaultValue(false), Category("Behaviour")]
		public bool ReturnOnClick
		{
			get { return GetPropertyValue<bool>("ReturnOnClick"); }
			set { SetPropertyValue("ReturnOnClick", value); }
		}

		/// <summary>
		/// The default is true only when the attribute is in the primary key of the root level of
		/// the grid's base transaction (see the "SelectedKey" branch of GetDefaultValue). Together
		/// with NeedShowGridKey, it decides whether GetVariables yields the GridKey variable.
		/// </summary>
		[NodePropertyDefinition, Description("Include In Selection Key"), BaseDesignerNodeDefaultValueResolver(""), Category("Behaviour")]
		public bool SelectedKey
		{
			get { return GetPropertyValue<bool>("SelectedKey"); }
			set { SetPropertyValue("SelectedKey", value); }
		}

		/// <summary>
		/// Visible only for grid columns whose enclosing GridNode itself allows runtime column
		/// selection. GetHasRunTimeColumnSelection returns this value unchanged.
		/// </summary>
		[NodePropertyDefinition, DefaultValue(true), BaseDesignerNodeVisibleResolver("OnParentChange"), Category("Behaviour")]
		public bool AllowRuntimeColumnSelection
		{
			get { return this.GetPropertyValue<bool>("AllowRuntimeColumnSelection"); }
			set { this.SetPropertyValue("AllowRuntimeColumnSelection", value); }
		}

		/// <summary>
		/// Visible only when both the enclosing GridNode and this column allow runtime column
		/// selection.
		/// </summary>
		[
			NodePropertyDefinition,
			DefaultValue(true),
			BaseDesignerNodeVisibleResolver("OnParentChange:AllowRuntimeColumnSelection"),
			Category("Behaviour")
		]
		public bool SelectedByDefault
		{
			get { return GetPropertyValue<bool>("SelectedByDefault"); }
			set { SetPropertyValue("SelectedByDefault", value); }
		}

		/// <summary>
		/// Visible only for grid columns whose GridNode reports that it generates export.
		/// </summary>
		[NodePropertyDefinition, DefaultValue(true), BaseDesignerNodeVisibleResolver("OnParentChange"), Category("Behaviour")]
		public bool UseInExport
		{
			get { return GetPropertyValue<bool>("UseInExport"); }
			set { SetPropertyValue("UseInExport", value); }
		}

		#region Theme

		/// <summary>
		/// The default from GetDefaultValue is "Attribute_Grid", or "Attribute_Image_Grid" for
		/// IMAGE attributes, in grid columns. Under a FiltersNode it is "Attribute_Filter". In an
		/// AttributesNode whose parent is a grid or a multiple selection it is "Attribute_Box".
		/// Everywhere else it is "Attribute_Trn".
		/// </summary>
		[NodePropertyDefinition, BaseClassType(BaseClassTypesEnum.Attribute_Attributes), Category("Appearance"), Description("Class"), BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public ClassType Theme
        {
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { this.SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// The default comes from GetDescriptionThemeDefaultValue. ForceGenerateSeparateDescription
        /// compares the current value with that default by its string form.
        /// </summary>
        [NodePropertyDefinition, BaseClassType(BaseClassTypesEnum.Attribute_DescriptionAttributes), BaseDesignerNodeVisibleResolver("OnParentChange:Description"), Category("Appearance"), Description("Description Class"), BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public ClassType DescriptionTheme
        {
            get { return (ClassType)GetClassType(this, "DescriptionTheme"); }
            set { this.SetPropertyValue("DescriptionTheme", value); }
        }

        /// <summary>
        /// Visible only for BLOB attributes, and only then written into the property dictionaries
        /// as "PROP_BLOB_DISPLAY".
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange:Attribute"), DefaultValue(Jalnora.Genexus.Common.Properties.ATT.Display_Enum.On_the_form), Category("Appearance")]
        public Jalnora.Genexus.Common.Properties.ATT.Display_Enum Display
        {
            get { return this.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Display_Enum>("Display"); }
            set { this.SetPropertyValue("Display", value); }
        }
        
        [NodePropertyDefinition, BaseClassType(BaseClassTypesEnum.Attribute_DescriptionAttributes), Category("Appearance"), Description("Left Text Class"), BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseDesignerNodeVisibleResolver("LeftText")]
        public ClassType LeftTextTheme
        {
            // Never returns null. A missing class becomes a ClassType with an empty name, so
            // GetLeftTextTheme and GetWebForm always receive an object.
            get 
            { 
                ClassType lefttextClass = (ClassType)GetClassType(this, "LeftTextTheme");

                if (lefttextClass == null)
                {
                    return new ClassType(this.FormDesignerPart.Model, "");
                }
                return lefttextClass;
            }
            set { this.SetPropertyValue("LeftTextTheme", value); }
        }

        [NodePropertyDefinition, BaseClassType(BaseClassTypesEnum.Attribute_DescriptionAttributes), Category("Appearance"), Description("Right Text Class"), BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseDesignerNodeVisibleResolver("RightText")]
        public ClassType RightTextTheme
        {
            // Never returns null. A missing class becomes an empty-named ClassType, as in
            // LeftTextTheme.
            get 
            {
                ClassType righttextClass = (ClassType)GetClassType(this, "RightTextTheme");

                if (righttextClass == null)
                {
                    return new ClassType(this.FormDesignerPart.Model, "");
                }
                return righttextClass;
            }
            set { this.SetPropertyValue("RightTextTheme", value); }
        }

		#endregion

		#region Appearance

		/// <summary>
		/// The default copies the attribute's own "AutoResize" property, or true when no attribute
		/// is chosen. While true, Width and Height are hidden and are not emitted.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("Attribute"), Category("Appearance")]
		public bool AutoResize
		{
			get { return GetPropertyValue<bool>("AutoResize"); }
			set { this.SetPropertyValue("AutoResize", value); }
		}

		/// <summary>
		/// The default is the attribute's "GxWidth" property outside grid columns and an empty
		/// string in grid columns. It is emitted only when AutoResize is false and the value is
		/// non-empty.
		/// </summary>
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver)), BaseDesignerNodeVisibleResolver("AutoResize"), BaseDesignerNodeDefaultValueResolver("BasedOn"), Category("Appearance")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { this.SetPropertyValue("Width", value); }
		}

		/// <summary>
		/// Same rules as Width, but the default reads the attribute's "GxHeight".
		/// </summary>
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver)), BaseDesignerNodeVisibleResolver("AutoResize"), BaseDesignerNodeDefaultValueResolver("BasedOn"), Category("Appearance")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { this.SetPropertyValue("Height", value); }
		}
		#endregion

		#region Responsive design

		/// <summary>
		/// In a grid whose base transaction is known, the default is true only when the attribute
		/// is a description attribute of that transaction. Without a base transaction, it is true
		/// only for the first child of the node's parent.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), BaseDesignerNodeDefaultValueResolver("OnParentChange"), Category("Responsive Design")]
		public bool ShowInExtraSmall
		{
			get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { SetPropertyValue("ShowInExtraSmall", value); }
		}

		/// <summary>
		/// The defaults form a chain: ShowInSmall copies ShowInMedium, which copies ShowInLarge
		/// (default true). For example, with nothing set, Large true gives Medium true and then
		/// Small true.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), BaseDesignerNodeDefaultValueResolver("ShowInMedium"), Category("Responsive Design")]
		public bool ShowInSmall
		{
			get { return GetPropertyValue<bool>("ShowInSmall"); }
			set { SetPropertyValue("ShowInSmall", value); }
		}

		/// <summary>
		/// The default copies the current value of ShowInLarge from the property bag.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), BaseDesignerNodeDefaultValueResolver("ShowInLarge"), Category("Responsive Design")]
		public bool ShowInMedium
		{
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			set { SetPropertyValue("ShowInMedium", value); }
		}

		/// <summary>
		/// The four responsive flags are visible only for grid columns, and only when the root form
		/// uses the Default generator. They feed GetResponsiveColumnClasses.
		/// </summary>
		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("OnParentChange"), DefaultValue(true), Category("Responsive Design")]
		public bool ShowInLarge
		{
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			set { SetPropertyValue("ShowInLarge", value); }
		}

		#endregion

		#endregion

        #region Design

        /// <summary>
        /// Rejects the node when it is one of the grid attributes of the grid directly inside a
        /// MultipleSelectionNode. It adds one error with the node's position and returns false, and
        /// returns true in every other case.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            if (IsMultirowGridData)
            {
				output.Add(new OutputError(Messages.MultirowGridsCannotHaveAttributes, MessageLevel.Error,
					new FormDesignerPosition(this)));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Dispatches on the property name. A true result means value holds the default, and false
        /// means no default is offered. Every property whose attribute names a default resolver
        /// needs a case here, because any other name throws WebPanelDesignerException.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Theme":
                    {
                        value = null;
                        // This is an exact type comparison, so it only matches a parent whose
                        // runtime type is GridColumnsNode itself. In grid columns with no
                        // attribute chosen, value stays null and the method returns false.
                        if (this.Parent.GetType() == typeof(GridColumnsNode))
                        {
                            if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                            {
                                if (this.GetAttribute().Type != eDBType.IMAGE)
                                    value = new ClassType(this.FormDesignerPart.Model, "Attribute_Grid");
                                else
                                    value = new ClassType(this.FormDesignerPart.Model, "Attribute_Image_Grid");
                            }
                            return value != null;
                        }

                        // Matches a FiltersNode at any depth above the node, and is checked before
                        // the AttributesNode test below.
                        if (IsInsideParentType<FiltersNode>())
                        {
                            value = new ClassType(this.FormDesignerPart.Model, "Attribute_Filter");
                            return value != null;
                        }

                        // Only the direct parent of the nearest AttributesNode is tested. An
                        // AttributesNode nested deeper under a grid therefore gets
                        // "Attribute_Trn".
                        AttributesNode attributesNode = this.GetParent<AttributesNode>();
                        if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
                            value = new ClassType(this.FormDesignerPart.Model, "Attribute_Box");
                        else
                            value = new ClassType(this.FormDesignerPart.Model, "Attribute_Trn");
                        return value != null;
                    }

                case "DescriptionTheme":
                    value = GetDescriptionThemeDefaultValue();
                    return true;
                
                case "LeftTextTheme":
                    // The root element is cast to WebFormNode without a check, so this assumes the
                    // form's root is one. Any generator other than Default gets
                    // "TextBlock_LeftText", and Default gets "SideLabel".
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Default)
                        value = new ClassType(this.FormDesignerPart.Model, "TextBlock_LeftText");
                    else
                        value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
                    return value != null;

                case "RightTextTheme":
                    // Mirrors LeftTextTheme: "TextBlock_RightText" for non-Default generators and
                    // "SideLabel" for Default.
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Default)
                        value = new ClassType(this.FormDesignerPart.Model, "TextBlock_RightText");
                    else
                        value = new ClassType(this.FormDesignerPart.Model, "SideLabel");
                    return value != null;

                case "Height":
                case "Width":
                    {
                        if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                        {
                            Jalnora.Genexus.Common.Objects.Attribute attribute = this.GetAttribute();
                            if (attribute != null && !(this.Parent is GridColumnsNode))
                            {
                                // The requested name picks the source property: "Width" reads
                                // "GxWidth" and "Height" reads "GxHeight". Grid columns and a
                                // missing attribute fall through to an empty string.
                                value = ((PropertiesObject)attribute).GetPropertyValue<string>(propertyName.Equals("Width") ? "GxWidth" : "GxHeight");
                                return true;
                            }
                        }
                        value = string.Empty;
                        return true;
                    }

                case "ShowInMedium":
                    // Reads ShowInLarge from the passed property bag rather than through this
                    // node's getter.
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;

                case "ShowInSmall":
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;

                case "ShowInExtraSmall":
                    {
                        BaseGridNode grid = this.GetParentBaseGridNode();
                        if (grid != null && grid.BaseTrn != null)
                        {
                            // Finds transaction attributes whose name equals this attribute's
                            // name. The default is true only when the first match is a description
                            // attribute, for example the name attribute of a transaction whose key
                            // is a numeric id.
                            IEnumerable<TransactionAttribute> transAttrs = (grid.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction).Structure
                                .GetAttributes().Where(tAtt => tAtt.Name == Attribute.GetName(this.FormDesignerPart.Model));
                            value = transAttrs != null && transAttrs.Count() > 0 && transAttrs.First().IsDescriptionAttribute;
                            return true;
                        }
                        // With no base transaction, the default marks only the first child of the
                        // parent, so exactly one column in a group starts visible on extra-small
                        // screens.
                        value = ((BaseDesignerNode)this.Parent).Children.First<BaseDesignerNode>() == this;
                        return true;
                    }

				case "AutoResize":
                    // The chosen attribute is resolved through GetAttribute and is not
                    // null-checked before its "AutoResize" property is read.
                    if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                    {
                        Jalnora.Genexus.Common.Objects.Attribute attribute = this.GetAttribute();
                        value = ((PropertiesObject)attribute).GetPropertyValue<bool>("AutoResize");
					}
                    else
                    {
                        value = true;
					}
					return true;

				case "AlternateText":
                    // Only IMAGE attributes get a default, and it copies the description from the
                    // bag. For any other type value stays null and the method returns false.
                    value = null;
                    if (IsImageAttribute(properties.GetPropertyValue<KBObjectReference>("attribute"), this.FormDesignerPart.Model))
                    {
                        value = properties.GetPropertyValue<string>("description");
                    }
                    return value != null;

                case "Description":
                    if (properties.GetPropertyValue<KBObjectReference>("Attribute") != null)
                    {
                        Jalnora.Genexus.Common.Objects.Attribute attribute = this.GetAttribute();
                        WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                        // The last argument to GetSingleAttributeDescription is false for grid
                        // columns and true elsewhere, so column titles and section labels can
                        // differ for the same attribute.
                        if (this.Parent.GetType() == typeof(GridColumnsNode))
                            value = DescriptionHelper.GetSingleAttributeDescription(settings, attribute, false);
                        else
                            value = DescriptionHelper.GetSingleAttributeDescription(settings, attribute, true);
                    }
                    else
                    {
                        // With no attribute chosen, the description is the singular form of the
                        // node's InternalName.
                        value = Jalnora.Common.Helpers.Language.Pluralizer.ToSingular(properties.GetPropertyValue<string>("InternalName"));
                    }
                    return true;

                case "SelectedKey":
                    {
                        value = false;
                        BaseGridNode gridNode = this.GetParent<BaseGridNode>();
                        // A true default needs all three: the node is in the grid's
                        // GridAttributes, the grid has a base transaction, and the attribute is in
                        // that transaction's root-level primary key. Attributes that are keys only
                        // of deeper levels stay false.
                        if (gridNode != null && gridNode.GridAttributes.Contains(this) && gridNode.BaseTrn != null)
                        {
                            Transaction transaction = gridNode.BaseTrn.GetKBObject(this.FormDesignerPart.Model) as Transaction;
                            TransactionAttribute keyAttribute = ((TransactionLevel)transaction.Structure.Root).PrimaryKey
                                .Find(trnAtt => trnAtt.Name == (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name);
                            if (keyAttribute != null)
                                value = true;
                        }
                        return true;
                    }

                default:
                    // Reaching this branch means a resolver attribute names a property that has no
                    // case above.
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
            }
        }

        /// <summary>
        /// The Default generator always gets "Label". Otherwise, a "Top" DescriptionLayout adds
        /// "_Block". For example, a node under a FiltersNode with Top layout gets
        /// "TextBlock_FilterDesc_Block", and with Left layout gets "TextBlock_FilterDesc".
        /// </summary>
        private ClassType GetDescriptionThemeDefaultValue()
        {
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Default)
                return new ClassType(this.FormDesignerPart.Model, "Label");

            string blockSuffix = this.DescriptionLayout == "Top" ? "_Block" : "";

            if (IsInsideParentType<FiltersNode>())
                return new ClassType(this.FormDesignerPart.Model, $"TextBlock_FilterDesc{blockSuffix}");

            AttributesNode attributesNode = this.GetParent<AttributesNode>();
            if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
                return new ClassType(this.FormDesignerPart.Model, $"TextBlock_BoxTitle{blockSuffix}");

            return new ClassType(this.FormDesignerPart.Model, $"TextBlock_TrnAttDesc{blockSuffix}");
        }

		#region GetParentXXX

		/// <summary>
		/// Walks up the parent chain until it meets a BaseGridNode, and returns null when the root
		/// is passed. Each parent is cast to BaseDesignerNode, so every ancestor up to the grid
		/// must be one.
		/// </summary>
		private BaseGridNode GetParentBaseGridNode()
		{
			BaseDesignerNode parentBase = (BaseDesignerNode)this.Parent;
			while (parentBase != null)
				{
					if (parentBase is BaseGridNode)
						break;

				parentBase = (BaseDesignerNode)parentBase.Parent;
			}

			return parentBase as BaseGridNode;
		}
		#endregion

		/// <summary>
		/// Decides whether the designer shows a property. Some branches read this node's own
		/// getters, such as Visible and AllowRuntimeColumnSelection, while others read the passed
		/// property bag. Unknown names throw, so every property with a visibility resolver must
		/// have a case here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "NoSkip":
                    return this.Parent.GetType() != typeof(GridColumnsNode);

                case "Tooltip":
                    return propertyBag.GetPropertyValue<bool>("Visible");

                case "LeftText":
                case "RightText":
                    // Both texts are hidden when the node is invisible, and hidden again for grid
                    // columns, where GetWebForm never renders them.
                    if (!this.Visible)
                        return false;
                    return this.Parent.GetType() != typeof(GridColumnsNode);

                case "AlternateText":
                    return IsImageAttribute(propertyBag.GetPropertyValue<KBObjectReference>("attribute"), this.FormDesignerPart.Model);

                case "ConditionalCellClasses":
                    return this.Parent is GridColumnsNode;

                case "IncludeAggregation":
                    {
                        if (!(this.Parent is GridColumnsNode))
                            return false;
                        // Numeric attributes only. A null or unresolved reference yields false
                        // instead of throwing.
                        var att = this.Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        return att != null && att.Type == eDBType.NUMERIC;
                    }

                case "AllowRuntimeColumnSelection":
                    if (!(this.Parent is GridColumnsNode))
                        return false;
                    // The grandparent is cast to GridNode and dereferenced, so grid columns must
                    // sit directly under a GridNode for this branch.
                    return (((BaseDesignerNode)this.Parent).Parent as GridNode).AllowRuntimeColumnSelection;

                case "SelectedByDefault":
                    if (!(this.Parent is GridColumnsNode))
                        return false;
                    // Needs both the grid-level switch and this column's
                    // AllowRuntimeColumnSelection to be true.
                    if (!(((BaseDesignerNode)this.Parent).Parent as GridNode).AllowRuntimeColumnSelection)
                        return false;
                    return this.AllowRuntimeColumnSelection;

                case "UseInExport":
                    if (!(this.Parent is GridColumnsNode))
                        return false;
                    return (((BaseDesignerNode)this.Parent).Parent as GridNode).ShouldGenerateExport();

                case "DescriptionTheme":
                    // A description class has nothing to style when the description is empty, and
                    // grid columns never use it.
                    if (string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
                        return false;
                    return this.Parent.GetType() != typeof(GridColumnsNode);

                case "Display":
                    {
                        var att = this.Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                        return att != null && att.Type == eDBType.BLOB;
                    }

                case "LeftTextTheme":
                    if (!this.Visible)
                        return false;
                    if (string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")))
                        return false;
                    return this.Parent.GetType() != typeof(GridColumnsNode);

                case "RightTextTheme":
                    if (!this.Visible)
                        return false;
                    if (string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")))
                        return false;
                    return this.Parent.GetType() != typeof(GridColumnsNode);

                case "Height":
                case "Width":
                    // The size fields are only editable while AutoResize is off, which matches the
                    // emission rule in both property builders.
                    return !propertyBag.GetPropertyValue<bool>("AutoResize");

				case "ShowInLarge":
				case "ShowInMedium":
				case "ShowInSmall":
				case "ShowInExtraSmall":
                    if (!(this.Parent is GridColumnsNode))
                        return false;
                    // The responsive flags only apply to grid columns, and only to the Default
                    // generator.
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Default;

                default:
                    throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
            }
        }


        /// <summary>
        /// Returns false for a null reference, an unresolved reference or a non-attribute object.
        /// It returns true only for type IMAGE.
        /// </summary>
        private bool IsImageAttribute(KBObjectReference kbObjectReference, KBModel model)
        {
            Jalnora.Genexus.Common.Objects.Attribute att;

            if (kbObjectReference != null)
            {
                att = kbObjectReference.GetKBObject(model) as Jalnora.Genexus.Common.Objects.Attribute;

                if (att != null && att.Type == eDBType.IMAGE)
                    return true;
            }
            return false;
        }

        #endregion

        #region IWebFormGenerator Members
        public string GenerateWebDescription
        {
			get
			{
				// Builds the standalone description text block named
				// "TextBlock_att_{InternalName}". An empty string is used for the class when
				// DescriptionTheme is null.
				string resourceName = string.Format("TextBlock_att_{0}", this.InternalName);
                string classAttribute = this.DescriptionTheme != null ? this.DescriptionTheme.ToString() : string.Empty;

                return Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(resourceName, classAttribute, this.Description);
			}
        }
		#endregion

        #region GridWebFormGenerator
        /// <summary>
        /// Builds the control properties for an attribute outside grid columns, using plain keys
        /// such as "AutoResize", "GxWidth" and "GxHeight". Because Dictionary.Add throws on a
        /// duplicate key, GetControlInfoProperties must not add any of the keys that this method
        /// adds after it.
        /// </summary>
        private Dictionary<string, object> GetPropertiesForAttributesSectionAttribute()
        {
            Dictionary<String, Object> props = new Dictionary<String, Object>();
            // Stores the member's position in the enum's value array. For example, the first
            // declared Format_Enum member yields 0.
            props.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));

            if (this.SelectSingleElement("ControlInfo") is ControlInfoNode controlInfo)
                    controlInfo.GetControlInfoProperties(props);
            props.Add("AutoResize", this.AutoResize);

			if (!string.IsNullOrEmpty(this.Tooltip))
				props.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
			if (!string.IsNullOrEmpty(this.AlternateText))
				props.Add("alt", this.AlternateText);

			// Explicit sizes are written only when auto-resize is off, and empty strings are
			// skipped, so an unset Width produces no "GxWidth" entry.
			if (!this.AutoResize)
            {
                if (!string.IsNullOrEmpty(this.Width))
                    props.Add("GxWidth", this.Width);
                if (!string.IsNullOrEmpty(this.Height))
                    props.Add("GxHeight", this.Height);
            }

            var att = this.Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;

            if (att != null && att.Type == eDBType.BLOB) //we need to validate this, to avoid exception
            {
                props.Add("PROP_BLOB_DISPLAY", this.Display);
            }

            return props;
        }

        /// <summary>
        /// Builds the grid-column variant with column-specific keys ("ColAutoResize", "ColWidth"),
        /// while height stays "Height". "GxFormat" is added after the control info here, so the
        /// same duplicate-key rule applies to it too. GetPropertiesForGridControl returns this same
        /// dictionary.
        /// </summary>
        private Dictionary<string, object> GetPropertiesForGridAttribute()
        {
            Dictionary<String, Object> props = new Dictionary<String, Object>();
            props.Add("ReturnOnClick", this.ReturnOnClick);
            if (this.ReturnOnClick)
                props.Add("ColReadOnly", true);

            if (this.SelectSingleElement("ControlInfo") is ControlInfoNode controlInfo)
                    controlInfo.GetControlInfoProperties(props);
            props.Add("ColAutoResize", this.AutoResize);

			if (!string.IsNullOrEmpty(this.Tooltip))
				props.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
			if (!string.IsNullOrEmpty(this.AlternateText))
				props.Add("alt", this.AlternateText);

			if (!this.AutoResize)
            {
                if (!string.IsNullOrEmpty(this.Width))
                    props.Add("ColWidth", this.Width);
                if (!string.IsNullOrEmpty(this.Height))
                    props.Add("Height", this.Height);
            }

            props.Add("GxFormat", Array.IndexOf(Enum.GetValues(typeof(Format_Enum)), this.Format));

            var att = this.Attribute?.GetKBObject(this.Model) as Jalnora.Genexus.Common.Objects.Attribute;

            if (att != null && att.Type == eDBType.BLOB)
            {
                props.Add("PROP_BLOB_DISPLAY", this.Display);
            }

            return props;
        }

        /// <summary>
        /// Grid columns produce a single grid attribute element and return early. Its "ColumnClass"
        /// comes from the HTML column classes, with the sorting flag true only when ordering on the
        /// column title applies and the server-side header sorting setting is on. Other placements
        /// produce the left text block, then the attribute, then the right text block, skipping
        /// empty texts.
        /// </summary>
        public string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            if (this.Parent is GridColumnsNode)
            {
                Dictionary<string, object> controlProps = GetPropertiesForGridAttribute();
				// The indexer assignment overwrites any "ColumnClass" already put in the
				// dictionary by control info.
				controlProps["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetHTMLColumnClasses(this.ShouldGenerateOrderOnColumnTitle() && FormDesignerPart
																								.GetSettingsProperties<WebPanelDesignerSettings>()
																								.GenerateColumnHeaderSortingInServer));

				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridAttribute(((string)Attribute.GetName(this.FormDesignerPart.Model)), (this.Theme != null ? this.Theme.ToString() : string.Empty),
					this.Description, this.Visible, null, controlProps));

				return sb.ToString();
			}

            string attributeName = (string)Attribute.GetName(this.FormDesignerPart.Model);
            Dictionary<string, object> props = GetPropertiesForAttributesSectionAttribute();

            if (!string.IsNullOrEmpty(LeftText))
            {
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("{0}_att_LeftText", this.InternalName),
					(this.LeftTextTheme != null ? this.LeftTextTheme.ToString() : string.Empty), LeftText));
            }

			sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Attribute(attributeName, (this.Theme != null ? this.Theme.ToString() : string.Empty), null, props));

            if (!string.IsNullOrEmpty(RightText))
            {
				sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock(string.Format("{0}_att_RightText", this.InternalName),
					(this.RightTextTheme != null ? this.RightTextTheme.ToString() : string.Empty), RightText));
            }
            return sb.ToString();
        }

		#endregion

		#region GridWebFormGenerator - Responsive Design

		/// <summary>
		/// The responsive counterpart of GetWebForm. It uses the same split between grid columns
		/// and section attributes, but renders through WebLayoutHelper.
		/// </summary>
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

            return WebLayoutHelper.Attribute(((string)Attribute.GetName(this.FormDesignerPart.Model)), (this.Theme != null ? this.Theme.ToString() : string.Empty), this.Description, null, properties);
        }

        /// <summary>
        /// Sets labelPosition to "None" when there is no description, or when WebFormHelper decides
        /// the description is generated as a separate element.
        /// </summary>
        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
        {
            if (string.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
            {
                properties["labelPosition"] = "None";
            }
        }

        /// <summary>
        /// Unlike GetWebForm, the column classes here also depend on whether column filters exist
        /// and on the four responsive flags. GetParent&lt;GridNode&gt;() is dereferenced directly,
        /// so a GridNode ancestor is required. "ColVisible" carries Visible into the column.
        /// </summary>
        private string GetResponsiveWebFormGrid()
        {
            Dictionary<string, object> properties = this.GetPropertiesForGridAttribute();

            properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(
                this.GetParent<GridNode>().ColumnFiltersExistForColumn(this),
                this.ShouldGenerateOrderOnColumnTitle() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().GenerateColumnHeaderSortingInServer,
                this.ShowInExtraSmall,
                this.ShowInSmall,
                this.ShowInMedium,
                this.ShowInLarge).ToArray());

            properties["ColVisible"] = this.Visible;

            return WebLayoutHelper.SimpleGridAttribute(((string)Attribute.GetName(this.FormDesignerPart.Model)), (this.Theme != null ? this.Theme.ToString() : string.Empty), this.Description, null, properties);
        }

		#endregion

		/// <summary>
		/// Looks among all Variable descendants of the grid's FiltersNode for one based on this
		/// attribute's key whose effective display is Detail. A missing grid or FiltersNode makes
		/// the chain null, and null != null gives false.
		/// </summary>
		internal bool DetailedSectionFilterExistsForAttribute()
		{
			return this.GetParent<BaseGridNode>()?
				.GetChildByType<FiltersNode>()?
                .SelectElements(".//Variable").FirstOrDefault(v => (((v as VariableNode)?.BasedOn).ObjKey == this.Attribute.EntityKey) && (v as VariableNode)?.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Detail) != null;
		}

		/// <summary>
		/// Same search as DetailedSectionFilterExistsForAttribute, but for filters displayed in the
		/// grid (Grid display).
		/// </summary>
		internal bool ColumnFilterExistsForAttribute()
        {
			return this.GetParent<BaseGridNode>()?
				.GetChildByType<FiltersNode>()?
                .SelectElements(".//Variable").FirstOrDefault(v => (((v as VariableNode)?.BasedOn).ObjKey == this.Attribute.EntityKey) && (v as VariableNode)?.GetEffectiveDisplayInValue() == FilterDisplayIn_Enum.Grid) != null;
        }

        /// <summary>
        /// True when a SimpleOrderNode directly under the grid's OrdersNode references the same
        /// entity key as this attribute. A missing grid or OrdersNode gives false.
        /// </summary>
        internal bool OrderExistsForAttribute()
        {
            return this.GetParent<BaseGridNode>()?
                .GetChildByType<OrdersNode>()
                ?.GetChildrenByType<SimpleOrderNode>()
                .FirstOrDefault(s => s.Attribute.EntityKey == this.Attribute.EntityKey) != null;
        }

		/// <summary>
		/// Needs a GridNode ancestor, not just any BaseGridNode, one that orders through its user
		/// control, plus an existing order for this attribute. All three must hold.
		/// </summary>
		private bool ShouldGenerateOrderOnColumnTitle()
		{
			return (this.GetParent<GridNode>() is GridNode gNode && gNode.ShouldGenerateOrderByUserControl() && this.OrderExistsForAttribute());
		}

        #region IVariablesGenerator Members

        /// <summary>
        /// This is a lazy iterator, so the conditions are evaluated as the caller enumerates. The
        /// FormVariable ids match the VariableDef ids on the class. Nodes outside a BaseGridNode
        /// can yield only the first three variables, because enumeration stops before the summary
        /// and aggregation checks.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
			// SelectedKey alone is not enough. NeedShowGridKey also requires membership in
			// GridAttributes and a grid that generates a grid key.
			if (this.SelectedKey && this.NeedShowGridKey)
			{
				Variable varGridKey = new Variable(varParts);
				varGridKey.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(varGridKey, "GridKey");
            }

			// The visibility flag variable is of type INT. It is only needed while the column is
			// visible and the GridNode both allows runtime column selection and generates grid
			// settings.
			if (this.Visible && NeedsIsVisibleVariable())
			{
				Variable varIsVisible = new Variable(varParts);
				varIsVisible.Type = eDBType.INT;
				yield return new FormVariable(varIsVisible, "IsVisibleVariable");
			}

            if (GenerateRowSelectionVariable)
            {
				Variable varSelection = new Variable(varParts);
                varSelection.AttributeBasedOn = (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute);
                yield return new FormVariable(varSelection, "RowSelectionVariable");
            }

			BaseGridNode gridNode = this.GetParent<BaseGridNode>();
			if (gridNode == null)
				yield break;

			if (gridNode.ContainsGridItemInSummary(this))
            {
				Variable varSelectionSummary = new Variable(varParts);
                varSelectionSummary.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(varSelectionSummary, "SelectionSummaryVariable");
            }

            // Stops for every non-numeric attribute, for anything outside grid columns and when
            // aggregation is off (see GetEffectiveIncludeAggregation).
            if (this.GetEffectiveIncludeAggregation() == IncludeAggregation_Enum.Disabled)
                yield break;

            var attribute = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
            Variable varAggr = new Variable(varParts);
            varAggr.Type = eDBType.NUMERIC;
            // The aggregation variable copies the attribute's decimals and sign. It takes the
            // thousand separator from the domain when the attribute is based on one, otherwise
            // from the attribute itself. Its length is the knowledge base's "MAX_NUMERIC_LEN", so
            // a total can be longer than the attribute; for example, an attribute of length 8 with
            // 2 decimals gives a variable with 2 decimals at that maximum length.
            varAggr.Decimals = attribute.Decimals;
            varAggr.Signed = attribute.Signed;
            if (attribute.DomainBasedOn == null)
                Jalnora.Genexus.Common.Properties.ATT.SetThousandSeparator(varAggr, Jalnora.Genexus.Common.Properties.ATT.GetThousandSeparator(attribute));
            else
                Jalnora.Genexus.Common.Properties.ATT.SetThousandSeparator(varAggr, Jalnora.Genexus.Common.Properties.ATT.GetThousandSeparator(attribute.DomainBasedOn));
            varAggr.Length = this.Model.KB.Properties.GetPropertyValue<int>("MAX_NUMERIC_LEN");
            yield return new FormVariable(varAggr, "AggregationVariable");
		}

		/// <summary>
		/// Checks the nearest AttributesNode first, then a FiltersNode, and returns "Left" when
		/// neither exists. The "Top" value is what makes GetDescriptionThemeDefaultValue add the
		/// "_Block" suffix.
		/// </summary>
		public string DescriptionLayout
		{
			get
			{
				IDescriptionsLayout layoutContainer = Jalnora.SELDAZO.ObjectDesigner.Helpers.CommonHelpers.GetParentType<AttributesNode>(this);
				if (layoutContainer == null)
					layoutContainer = Jalnora.SELDAZO.ObjectDesigner.Helpers.CommonHelpers.GetParentType<FiltersNode>(this);
				if (layoutContainer == null)
					return "Left";
				return layoutContainer.DescriptionsLayout;
			}
		}

		/// <summary>
		/// True only when the node is one of the grid attributes of the BaseGridNode that is a
		/// direct child of an enclosing MultipleSelectionNode. InternalValidateData rejects that
		/// case.
		/// </summary>
		private bool IsMultirowGridData
		{
			get
			{
				MultipleSelectionNode multipleSelection = Jalnora.SELDAZO.ObjectDesigner.Helpers.CommonHelpers.GetParentType<MultipleSelectionNode>(this);
				if (multipleSelection == null)
					return false;
				BaseGridNode grid = multipleSelection.GetChildByType<BaseGridNode>();
				if (grid == null)
					return false;
				return grid.GridAttributes.Contains(this);
			}
		}

		/// <summary>
		/// Requires a BaseGridNode ancestor that lists this node in GridAttributes and generates a
		/// grid key.
		/// </summary>
		internal bool NeedShowGridKey
		{
			get
			{
				BaseGridNode grid = this.GetParent<BaseGridNode>();
				return grid != null && grid.GridAttributes.Contains(this) && grid.NeedGenerateGridKey;
			}
		}

		public string GridKeyVariableName
		{
			get { return this.GetVariableNameFromId("GridKey"); }
		}

		public string AggregationVariableName
		{
			get { return this.GetVariableNameFromId("AggregationVariable"); }
		}

		/// <summary>
		/// Returns the stored IncludeAggregation only for grid columns bound to a NUMERIC
		/// attribute, and Disabled otherwise, whatever value is stored.
		/// </summary>
		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			if (this.Parent is GridColumnsNode
				&& this.Attribute?.GetKBObject(this.Model) is Jalnora.Genexus.Common.Objects.Attribute att && att.Type == eDBType.NUMERIC)
				return this.IncludeAggregation;
			return IncludeAggregation_Enum.Disabled;
		}

		public string GridRowSelectionVariableName
		{
			get { return this.GetVariableNameFromId("RowSelectionVariable"); }
		}

		public string SelectionSummaryVariableName
		{
			get { return this.GetVariableNameFromId("SelectionSummaryVariable"); }
		}

		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			return GetPropertiesForGridAttribute();
		}

		/// <summary>
		/// False outside a grid, when the node is not a grid attribute, or when the grid does not
		/// generate the new row selection. It is also false when the attribute's data type is one
		/// that selection does not support.
		/// </summary>
		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode grid = this.GetParent<BaseGridNode>();
				if (grid == null || !grid.GridAttributes.Contains(this) || !grid.ShouldGenerateNewRowSelection())
					return false;
				return !EDBTypeHelper.IsSelectionUnsupportedDataType(this.Attribute, this.FormDesignerPart.Model);
			}
		}

		/// <summary>
		/// Needs a GridNode ancestor that allows runtime column selection and generates grid
		/// settings.
		/// </summary>
		private bool NeedsIsVisibleVariable()
		{
			var node = this.GetParent<GridNode>();
			
			return node != null && node.AllowRuntimeColumnSelection && node.ShouldGenerateGridSettings();
		}

		#region Column Selection

		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		public string GetColumnFiltersSectionControlName()
		{
			return this.GetControlNameFromId("ColumnsFilterSection");
		}

		/// <summary>
		/// Writes one event-code line assigning the column header class. Non-Default generators use
		/// the HTML classes, with sorting requiring the server-sorting setting. The Default
		/// generator uses the responsive classes with the order flag alone. For example, classes
		/// ["A","B"] on attribute Name produce: Name.ColumnHeaderClass = ThemeClass:A + !" " +
		/// ThemeClass:B
		/// </summary>
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string attributeName = (string)Attribute.GetName(this.FormDesignerPart.Model);
			List<string> columnClasses;

			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Default)
			{
				columnClasses = WebLayoutHelper.GetHTMLColumnClasses(this.ShouldGenerateOrderOnColumnTitle() && FormDesignerPart
																					  .GetSettingsProperties<WebPanelDesignerSettings>()
																					  .GenerateColumnHeaderSortingInServer);
			}
			else
			{
				columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(
					this.GetParent<GridNode>().ColumnFiltersExistForColumn(this),
					this.ShouldGenerateOrderOnColumnTitle(),
					this.ShowInExtraSmall,
					this.ShowInSmall,
					this.ShowInMedium,
					this.ShowInLarge);
			}

			// Each class gets the "ThemeClass:" prefix, and the parts are joined with a
			// concatenated space literal. An empty class list yields an empty right-hand side.
			string textBlockProp = string.Join(" + !\" \" + ", columnClasses.Select(s => "ThemeClass:" + s).ToArray());

			sb.AppendLine(attributeName + ".ColumnHeaderClass = " + textBlockProp);
		}

		/// <summary>
		/// Without conditional classes it writes one ColumnClass assignment that includes rowClass.
		/// With them, it wraps the assignment in Do Case … Otherwise … EndCase: each Case branch
		/// gets the base classes plus that entry's class, and the Otherwise branch gets the base
		/// classes plus rowClass.
		/// </summary>
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			const string THEME_CLASS_PREFIX = "ThemeClass:";

			string attributeName = (string)Attribute.GetName(this.FormDesignerPart.Model);
			List<string> columnClasses;

			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Default)
			{
				columnClasses = WebLayoutHelper.GetHTMLColumnClasses(this.ShouldGenerateOrderOnColumnTitle() && FormDesignerPart
																					  .GetSettingsProperties<WebPanelDesignerSettings>()
																					  .GenerateColumnHeaderSortingInServer);
			}
			else
			{
				columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(
					this.GetParent<GridNode>().ColumnFiltersExistForColumn(this),
					this.ShouldGenerateOrderOnColumnTitle(),
					this.ShowInExtraSmall,
					this.ShowInSmall,
					this.ShowInMedium,
					this.ShowInLarge);
			}

			bool hasConditionalClasses = this.ConditionalCellClasses != null && !this.ConditionalCellClasses.ConditionalClasses.IsEmpty();

			if (hasConditionalClasses)
			{
				// This string is built before rowClass is appended below, so the Case branches
				// never include the row class. For example, base ["A"], conditional class "Red"
				// and rowClass "Odd" give "ThemeClass:A + !" " + ThemeClass:Red" in a Case branch
				// and "ThemeClass:A + !" " + ThemeClass:Odd" under Otherwise.
				string textBlockPropForCondition = string.Join(" + !\" \" + ", columnClasses.Select(s => THEME_CLASS_PREFIX + s).ToArray());

				sb.AppendLine("Do Case");

				foreach (ConditionalThemeClass conditionalClasses in this.ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine("Case " + conditionalClasses.Condition);
					sb.AppendLine(attributeName + ".ColumnClass = " + textBlockPropForCondition
						+ " + !\" \" + " + THEME_CLASS_PREFIX + conditionalClasses.ClassName);
				}
				sb.AppendLine("Otherwise");
			}

			if (!string.IsNullOrEmpty(rowClass))
			{
				// The row class is added to the shared list only after the conditional branches
				// have been written.
				columnClasses.Add(rowClass);
			}

			string textBlockProp = string.Join(" + !\" \" + ", columnClasses.Select(s => THEME_CLASS_PREFIX + s).ToArray());

			sb.AppendLine(attributeName + ".ColumnClass = " + textBlockProp);

			if (hasConditionalClasses)
			{
				sb.AppendLine("EndCase");
			}
		}

		/// <summary>
		/// With the WebGridDataSelector_HTML_Checkbox generator, or when WebFormHelper says to hide
		/// the item, it hides the attribute control itself. Otherwise it hides the table container
		/// control that wraps the attribute.
		/// </summary>
		private void HideAttribute(StringBuilder sb)
		{
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebGridDataSelector_HTML_Checkbox
				|| WebFormHelper.ShouldHideItem(this))
			{
				sb.AppendLine(Attribute.GetName(this.FormDesignerPart.Model) + ".Visible = False");
				return;
			}
			sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
		}

		/// <summary>
		/// Grid columns and nodes inside a FreeStyleGridNode are skipped here. Free-style grid
		/// items are hidden through AppendFreeStyleRefreshCode instead.
		/// </summary>
		public void AppendInitializationCode(StringBuilder sb)
		{
			if (!(this.Parent is GridColumnsNode) && !this.IsInsideParentType<FreeStyleGridNode>())
				if(!this.Visible)
					this.HideAttribute(sb);
		}

		/// <summary>
		/// Emits the same hiding code as AppendInitializationCode but without the placement checks.
		/// </summary>
		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			if(!this.Visible)
				this.HideAttribute(sb);
		}

		#endregion

		#endregion

		/// <summary>
		/// Assumes the reference resolves to an Attribute, because the result is dereferenced
		/// without a null check.
		/// </summary>
		public Jalnora.Genexus.Common.eDBType DataType
		{
			get
			{
				var attribute = Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				return attribute.Type;
			}
		}

		public ITypedObject TypeInfo
		{
			get
			{
				return this.GetAttribute();
			}
		}

		/// <summary>
		/// The attribute's own name, which EffectiveVarAttName also returns. It assumes the
		/// reference resolves.
		/// </summary>
		public string ValueExpression
		{
			get
			{
				var attribute = Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				return attribute.Name;
			}
		}

		public string EffectiveVarAttName
        {
			get
            {
				return ValueExpression;
            }
        }

		/// <summary>
		/// This node never reports itself as required, just as ImageName always passes
		/// requiredProperty false.
		/// </summary>
		public bool Required => false;

		/// <summary>
		/// True when the chosen description class differs, by string form, from the computed
		/// default. For example, "TextBlock_TrnAttDesc_Block" against a default of
		/// "TextBlock_TrnAttDesc" gives true. DescriptionTheme must be non-null here.
		/// </summary>
		public bool ForceGenerateSeparateDescription
        {
			get
            {
				return this.DescriptionTheme.ToString() != this.GetDescriptionThemeDefaultValue().ToString();
            }
        }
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

		/// <summary>
		/// Returns an empty string rather than null when no description class is set.
		/// </summary>
		public string GetDescriptionTheme()
		{
			return this.DescriptionTheme?.ToString() ?? String.Empty;
		}

		public string GetTableContainerControlName()
		{
			return this.GetControlNameFromId("TableContainer");
		}

		public string GetLabelControlName()
		{
			return this.GetControlNameFromId("Label");
		}

		public string GetLeftTextControlName()
		{
			return this.GetControlNameFromId("LeftText");
		}

		public string GetRightTextControlName()
		{
			return this.GetControlNameFromId("RightText");
		}

		public string GetLeftTextTheme()
		{
			return CommonHelpers.GetLeftTextClasses(this.LeftTextTheme);
		}

		public string GetRightTextTheme()
		{
			return CommonHelpers.GetRightTextClasses(this.RightTextTheme);
		}

		/// <summary>
		/// Splits the comma-separated setting and trims each part. For example, "A, B ,C" gives
		/// ["A","B","C"], and a ",," sequence keeps an empty entry.
		/// </summary>
		public string[] GetAvailableClasses()
        {
			return
				((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>())
				.AvailableConditionalClasses.Split(new[] { ',' }).Select(s => s.Trim()).ToArray();
        }

		public void AppendAssignmentValueCode(StringBuilder sb)
		{
		}

		public bool GetHasRunTimeColumnSelection()
		{
			return AllowRuntimeColumnSelection;
		}

		public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
		{
		}

		/// <summary>
		/// Like FieldName, this is the resolved attribute's name, and it assumes the reference
		/// resolves.
		/// </summary>
		public string CompleteName
		{
			get
			{
				var attribute = this.GetAttribute();
				return attribute.Name;
			}
		}

		public string FieldName
		{
			get
			{
				var attribute = this.GetAttribute();
				return attribute.Name;
			}
		}

		public bool IsVariable => false;

		public Jalnora.Genexus.Common.ITypedObject GetTypeInfo()
		{
			return this.GetAttribute();
		}

		/// <summary>
		/// Returns one of two fixed help page ids, chosen by whether the node is a grid column.
		/// </summary>
		public override int GetHelpPageId()
		{
			if (this.Parent is GridColumnsNode)
				return 20007;
			return 19988;
		}

        #region IGridItem Members

        /// <summary>
        /// Explicit IGridItem implementation that forwards the node's InternalName.
        /// </summary>
        string IGridItem.InternalName
        {
            get { return this.InternalName; }
        }

        #endregion
    }
}
