/*
 * Declares the action node's designer properties and the callbacks the designer uses to resolve
 * their defaults, visibility, validity and value lists. Each property is read and written through
 * the property bag under a string key equal to its name, except Theme, which is read through
 * GetClassType. Resolver attributes name the change that triggers resolving again, such as a
 * parent change or a Type change. Defaults depend on where the node sits: the parent type,
 * layout-defined classes and designer settings all feed in. The responsive flags default in a
 * chain from large screens down to extra small.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using System.Linq;
    using System.ComponentModel;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using System;
    using System.Runtime.CompilerServices;
    using System.Text.RegularExpressions;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using LanviRa.Resources;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Artech.Common.Properties;
    using System.Collections.Generic;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

    [ControlDef("ContainerTable", ControlType_Enum.HTMLTable, ControlVisibilityType_Enum.Visibility, "ActionContainerTable_{InternalName}", reuseControl: true)]
    [NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
    public partial class ActionNode : BaseStandaloneAction, IInitialize, IBaseDesignerNode, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, INodeValidProperty, INodeGetValues
    {
        /// <summary>Initializes a new instance of the <see cref="ActionNode"/> class.</summary>
        /// <param name="parent">The parent node.</param>
        /// <param name="formDesignerPart">The designer part that holds the node.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ActionNode(BaseDesignerNode parent, Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
        {
        }

        /// <summary>Gets or sets the type of the action within its parent.</summary>
        /// <value>The type of the action within its parent.</value>
        [NodePropertyDefinition]
        [BaseDesignerNodeValidResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public override ActionTypeEnum Type
        {
            // The resolver attributes on Type make its default, validity and visibility resolve
            // again when the node is moved to another parent.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetPropertyValue<ActionTypeEnum>("Type");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Every setter writes the bag under the property's own name, so the string key
                // must match the one used in GetDefaultValue and IsVisibleProperty.
                this.SetPropertyValue("Type", value);
            }
        }

        /// <summary>Gets or sets a value which indicates if the action is skipped when tabbing or not.</summary>
        /// <value>A value which indicates if the action is skipped when tabbing or not.</value>
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public override bool NoSkip
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // NoSkip defaults to true and is only shown when the parent is an AttributesNode,
                // as IsVisibleProperty decides.
                return this.GetPropertyValue<bool>("NoSkip");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.SetPropertyValue("NoSkip", value);
            }
        }


        /// <summary>Gets or sets the theme for the action.</summary>
        /// <value>The theme for the action.</value>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeValidResolver("Type")]
        [BaseDesignerNodeDefaultValueResolver("Type")]
        [Category("Appearance")]
        [Description("Class")]
        public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Theme's default is resolved again when Type changes, so switching the type can
                // give a different class from GetThemeDefaultValue.
                return GetClassType(this, "Theme");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.SetPropertyValue("Theme", value);
            }
        }


        /// <summary>Gets or sets the width of the image column.</summary>
        /// <value>The width of the image column.</value>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type")]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public uint ImageColumnWidth
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Zero means no fixed width, since the grid generators only set ColWidth when this
                // value is above 0; the default comes from the designer settings.
                return this.GetPropertyValue<uint>("ImageColumnWidth");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.SetPropertyValue("ImageColumnWidth", value);
            }
        }

        /// <summary>Gets or sets a value which specifies the standalone action region.</summary>
        /// <value>One of the enumeration values which specifies the standalone action region.</value>
        [NodePropertyDefinition]
        [Category("Layout"), DefaultValue(Region_Enum.Left)]
        [Description("Position")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Region_Enum Region
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Region and Position are shown in complementary cases: Region for an ActionsNode
                // parent outside a grid, Position for an ActionsNode parent inside one.
                return this.GetPropertyValue<Region_Enum>("Region");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.SetPropertyValue("Region", value);
            }
        }


        /// <summary>Gets or sets a value which specifies the standalone action position.</summary>
        /// <value>The position of the standalone action.</value>
        [NodePropertyDefinition]
        [Category("Layout"), DefaultValue("Grid-Associated (Left)")]
        [BaseDesignerNodeValuesResolver]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string Position
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The values offered for Position come from GetValues, which lists the regions of
                // the form's layout object.
                return this.GetPropertyValue<string>("Position");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.SetPropertyValue("Position", value);
            }
        }

        /// <summary>
        /// Gets or sets a value which indicates if the control will return or not when the action is invoked.
        /// </summary>
        /// <value>True will return, false will not return.</value>
        [NodePropertyDefinition]
        [Category("Prompt")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ReturnOnClick
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // ReturnOnClick is passed as the ReturnOnClick parameter when the action is
                // generated as a grid column.
                return this.GetPropertyValue<bool>("ReturnOnClick");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.SetPropertyValue("ReturnOnClick", value);
            }
        }

        /// <summary>
        /// Gets or sets a value which indicates if the action is visible in extra small screens.
        /// </summary>
        /// <value>True if it is visible in extra small screens, false otherwise.</value>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
        [Category("Responsive Design")]
        public bool ShowInExtraSmall
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The default of each responsive flag is taken from the next larger size. If
                // nothing is set explicitly and ShowInLarge is false, then Medium, Small and
                // ExtraSmall all default to false.
                return this.GetPropertyValue<bool>("ShowInExtraSmall");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.SetPropertyValue("ShowInExtraSmall", value);
            }
        }

        /// <summary>
        /// Gets or sets a value which indicates if the action is visible in small screens.
        /// </summary>
        /// <value>True if it is visible in small screens, false otherwise.</value>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        [Category("Responsive Design")]
        public bool ShowInSmall
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetPropertyValue<bool>("ShowInSmall");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.SetPropertyValue("ShowInSmall", value);
            }
        }

        /// <summary>
        /// Gets or sets a value which indicates if the action is visible in medium screens.
        /// </summary>
        /// <value>True if it is visible in medium screens, false otherwise.</value>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        [Category("Responsive Design")]
        public bool ShowInMedium
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetPropertyValue<bool>("ShowInMedium");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.SetPropertyValue("ShowInMedium", value);
            }
        }

        /// <summary>
        /// Gets or sets a value which indicates if the action is visible in large screens.
        /// </summary>
        /// <value>True if it is visible in large screens, false otherwise.</value>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(true)]
        [Category("Responsive Design")]
        public bool ShowInLarge
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // ShowInLarge is the top of the default chain and defaults to true, so by default
                // an action shows at every size.
                return this.GetPropertyValue<bool>("ShowInLarge");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.SetPropertyValue("ShowInLarge", value);
            }
        }

        /// <summary>
        /// Gets or sets a value which indicates if the action is visible depending on if it is available or not.
        /// </summary>
        /// <value>True if the action is visible only if it is available, false if its available always.</value>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Category("Grid")]
        public bool ShowActionOnlyIfAvailable
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The default comes from the designer settings; HasConditionalVisibility uses this
                // value only when no condition, no security and a row selection other than None
                // apply.
                return this.GetPropertyValue<bool>("ShowActionOnlyIfAvailable");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.SetPropertyValue("ShowActionOnlyIfAvailable", value);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            // Only Position has a value list; any other property name gives an empty sequence.
            if (propertyName == "Position")
            {
                LayoutObject layoutObject = null;
                WebFormNode _webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
                // The root must be a WebFormNode; the generator mode decides whether the
                // responsive layout object or the classic one supplies the regions.
                if (_webFormNode.WebFormGenerator == WebFormGenerators_Enum.ResponsiveDesign)
                {
                    layoutObject = LayoutObjectCache.GetLayoutObject(_webFormNode.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
                }
                else
                {
                    layoutObject = LayoutObjectCache.GetLayoutObject(_webFormNode.LayoutObject.EntityKey, this.FormDesignerPart.Model);
                }
                // Each region string is both the value and the display text of its item, and the
                // Select is only evaluated when the caller enumerates it.
                return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
            }
            return Enumerable.Empty<ValuesItem>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Type":
                    // Inside grid columns the default type is Text, because a Button is not valid
                    // there.
                    if (this.Parent is GridColumnsNode)
                    {
                        value = ActionTypeEnum.Text;
                        return true;
                    }
                    // A parent that is not an ActionsNode, or one that gives no default type,
                    // falls back to Button.
                    value = (this.Parent as ActionsNode)?.GetDefaultActionType();
                    if (value == null)
                    {
                        value = ActionTypeEnum.Button;
                    }
                    return true;
                case "Theme":
                    value = GetThemeDefaultValue();
                    // Returning false tells the caller that no default Theme exists, which happens
                    // when GetThemeDefaultValue gives null.
                    return value != null;
                case "ImageColumnWidth":
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
                    return true;
                case "Tooltip":
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                    {
                        // For image actions the tooltip is the internal name with a space inserted
                        // at each change from a lowercase to an uppercase letter: "NewOrder"
                        // becomes "New Order", while "ABC" is left as is. Type is read from the
                        // bag, so a pending value is used.
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    }
                    else
                    {
                        value = string.Empty;
                    }
                    return true;
                case "ShowInExtraSmall":
                    // The chained defaults read the larger size from the bag, so its current
                    // pending value is used.
                    value = properties.GetPropertyValue<bool>("ShowInSmall");
                    return true;
                case "ShowInSmall":
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;
                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;
                case "ShowActionOnlyIfAvailable":
                    // The default comes from the designer settings, like ImageActionColumnWidth.
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
                    return true;
            }
            // Names not handled here fall through to the base resolver.
            return base.GetDefaultValue(propertyName, properties, out value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetThemeDefaultValue()
        {
            // A class defined by the parent ActionsNode's layout for the current type wins.
            // Otherwise a fixed class name is chosen for the type. When no type matches, null is
            // returned and GetDefaultValue reports no default.
            object theme = null;
            ActionTypeEnum myType;
            if (this.Parent is ActionsNode)
            {
                ActionsNode definedActionsNode = this.Parent as ActionsNode;
                myType = this.Type;
                switch (myType)
                {
                    case ActionTypeEnum.Button:
                        theme = definedActionsNode.GetLayoutDefinedButtonClassValue();
                        break;
                    case ActionTypeEnum.Image:
                        theme = definedActionsNode.GetLayoutDefinedImageClassValue();
                        break;
                    case ActionTypeEnum.Text:
                        theme = definedActionsNode.GetLayoutDefinedTextClassValue();
                        break;
                }
            }
            if (theme == null)
            {
                myType = this.Type;
                switch (myType)
                {
                    case ActionTypeEnum.Image:
                        theme = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.FormDesignerPart.Model, "Image_Action");
                        break;
                    case ActionTypeEnum.Text:
                        theme = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.FormDesignerPart.Model, "Attribute");
                        break;
                    case ActionTypeEnum.Button:
                        // Buttons get a different fallback class depending on whether the form
                        // uses the responsive design generator.
                        if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveDesign)
                        {
                            theme = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.FormDesignerPart.Model, "Button_Standard");
                        }
                        else
                        {
                            theme = new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.FormDesignerPart.Model, "LanviRaButton_MainAction");
                        }
                        break;
                }
            }
            return theme;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Type and Theme are hidden inside a combo, which matches GetWebForm producing no
            // markup of its own for combo actions.
            switch (propertyName)
            {
                case "Type":
                case "Theme":
                    return !(this.Parent is ComboNode);
                case "Region":
                    return this.Parent is ActionsNode && !(this.Parent.Parent is BaseGridNode);
                case "Position":
                    return this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode;
                case "NoSkip":
                    return this.Parent is AttributesNode;
                case "ReturnOnClick":
                    return !(this.Parent is ComboNode);
                case "ImageColumnWidth":
                    // The width is only shown for image actions that are grid columns, the only
                    // case where the generators read it.
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image && this.Parent is GridColumnsNode;
                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    // The four responsive flags are shown only for the responsive design
                    // generator, the only mode in which AppendColumnHeaderInitialization and
                    // AppendConditionalCellClassCode use them.
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveDesign;
                case "ShowActionOnlyIfAvailable":
                    // Two placements show this flag: an ActionsNode directly under a grid, or a
                    // combo inside such an ActionsNode.
                    return (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode) ||
                        (this.Parent is ComboNode &&
                        this.Parent.Parent is ActionsNode &&
                        this.Parent.Parent.Parent is BaseGridNode);

            }
            return base.IsVisibleProperty(propertyName, propertyBag);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            // For "Type", the value must be an ActionTypeEnum, since the cast throws on any other
            // type. A Button under grid columns is rejected, matching the exception thrown during
            // grid generation, while every Theme value is accepted.
            switch (propertyName)
            {
                case "Type":
                    if ((ActionTypeEnum)value == ActionTypeEnum.Button)
                    {
                        if (this.Parent is GridColumnsNode)
                        {
                            return false;
                        }
                    }
                    return true;
                case "Theme":
                    return true;
            }
            return base.IsValid(propertyName, propertyBag, value);
        }

    }
}
