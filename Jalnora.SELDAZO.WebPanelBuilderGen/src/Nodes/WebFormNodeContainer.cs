/*
 * Exposes the settings of a web form designer node as typed properties that read and write a
 * shared property store through GetPropertyValue and SetPropertyValue, each keyed by a string that
 * matches the property's name. Attributes on each property supply its default value, a default or
 * visibility resolver, a category, and, for object references, the allowed target type. Three
 * properties are computed rather than stored: AutomaticRefresh, InternalCaption, and the IForm
 * layout object, which delegate to HasAutomaticRefresh, Title with a base fallback, and
 * GetLayoutObject.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
        public partial class WebFormNode
        {
            /// <summary>
            /// Read-only and not marked as a node property definition, so it is worked out by
            /// HasAutomaticRefresh on every read and never written to the property store.
            /// </summary>
            public bool AutomaticRefresh
            {
                get
                {
                    return this.HasAutomaticRefresh();
                }
            }

            public override string InternalCaption
            {
                get
                {
                    // An empty or null Title falls back to the base caption, so "" yields
                    // base.InternalCaption while "Orders" yields "Orders".
                    return (string.IsNullOrEmpty(Title) ? base.InternalCaption : Title);
                }
            }

            // Explicitly implemented properties
            Jalnora.SELDAZO.Common.LayoutObject Jalnora.SELDAZO.Common.IForm.LayoutObject
            {
                // The explicit interface implementation is needed because the class also has a
                // public LayoutObject of type KBObjectReference; this one is reached only through
                // an IForm reference and returns GetLayoutObject() instead of the stored
                // reference.
                get
                {
                    return GetLayoutObject();
                }
            }

            [DefaultValue("")]
            [NodePropertyDefinition]
            public string Title
            {
                get
                {
                    // The string key is how the store finds the value, so it has to stay in step
                    // with the property name, as it does for every accessor in this class.
                    return GetPropertyValue<string>("Title");
                }
                set
                {
                    SetPropertyValue("Title", value);
                }
            }

            /// <summary>
            /// The default comes from a resolver given an empty argument rather than from a fixed
            /// DefaultValue.
            /// </summary>
            [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("")]
            public WebFormGenerators_Enum WebFormGenerator
            {
                get
                {
                    return GetPropertyValue<WebFormGenerators_Enum>("WebFormGenerator");
                }
                set
                {
                    SetPropertyValue("WebFormGenerator", value);
                }
            }

            [DefaultValue(true)]
            [Category("ErrorViewer")]
            [NodePropertyDefinition]
            public bool NeedErrorView
            {
                get
                {
                    return GetPropertyValue<bool>("NeedErrorView");
                }
                set
                {
                    SetPropertyValue("NeedErrorView", value);
                }
            }

            /// <summary>
            /// The default resolver argument is "OnParentChange", and the visibility resolver
            /// argument adds WebFormGenerator after a colon. KBObjectReferenceSettings limits the
            /// reference to WebPanel objects.
            /// </summary>
            [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseDesignerNodeVisibleResolver("OnParentChange:WebFormGenerator"), KBObjectReferenceSettings(typeof(Artech.Genexus.Common.Objects.WebPanel))]
            public KBObjectReference ResponsiveLayoutObject
            {
                get
                {
                    return GetPropertyValue<KBObjectReference>("ResponsiveLayoutObject");
                }
                set
                {
                    SetPropertyValue("ResponsiveLayoutObject", value);
                }
            }

            [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("")]
            public bool SetMasterPage
            {
                get
                {
                    return GetPropertyValue<bool>("SetMasterPage");
                }
                set
                {
                    SetPropertyValue("SetMasterPage", value);
                }
            }

            /// <summary>
            /// Defaults to a null reference, so reading it before a value is set returns null. Like
            /// the other references here, it may only point at a WebPanel.
            /// </summary>
            [DefaultValue(null), NodePropertyDefinition, KBObjectReferenceSettings(typeof(Artech.Genexus.Common.Objects.WebPanel)), BaseDesignerNodeVisibleResolver("OnParentChange")]
            public KBObjectReference WizardMainPanel
            {
                get
                {
                    return GetPropertyValue<KBObjectReference>("WizardMainPanel");
                }
                set
                {
                    SetPropertyValue("WizardMainPanel", value);
                }
            }

            /// <summary>
            /// This stored reference is separate from the IForm layout object above, which is built
            /// by GetLayoutObject rather than read from this key.
            /// </summary>
            [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange"), KBObjectReferenceSettings(typeof(Artech.Genexus.Common.Objects.WebPanel)), BaseDesignerNodeVisibleResolver("OnParentChange:WebFormGenerator")]
            public KBObjectReference LayoutObject
            {
                get
                {
                    return GetPropertyValue<KBObjectReference>("LayoutObject");
                }
                set
                {
                    SetPropertyValue("LayoutObject", value);
                }
            }

            [DefaultValue(""), Category("Security")]
            [NodePropertyDefinition]
            public string EntityName
            {
                get
                {
                    return GetPropertyValue<string>("EntityName");
                }
                set
                {
                    SetPropertyValue("EntityName", value);
                }
            }

            /// <summary>
            /// Unlike EntityName, which has a fixed empty default, this property's default comes
            /// from a resolver whose argument names the EntityName property.
            /// </summary>
            [BaseDesignerNodeDefaultValueResolver("EntityName"), Category("Security")]
            [NodePropertyDefinition]
            public string TransactionName
            {
                get
                {
                    return GetPropertyValue<string>("TransactionName");
                }
                set
                {
                    SetPropertyValue("TransactionName", value);
                }
            }

            // The values are List, Display, Insert, Update, Delete or None (the enum's members, as
            // the activity item code needs). The default is None.
            [NodePropertyDefinition, Category("Security"), DefaultValue(Jalnora.SELDAZO.Common.PropertyDefinitions.StandardActivityType.None)]
            public Jalnora.SELDAZO.Common.PropertyDefinitions.StandardActivityType StandardActivityType
            {
                get
                {
                    return GetPropertyValue<Jalnora.SELDAZO.Common.PropertyDefinitions.StandardActivityType>("StandardActivityType");
                }
                set
                {
                    SetPropertyValue("StandardActivityType", value);
                }
            }

            /// <summary>
            /// The Description attribute gives "User Activity" as the text for this name, alongside
            /// the other Security category properties.
            /// </summary>
            [DefaultValue(""), NodePropertyDefinition, Description("User Activity"), Category("Security")]
            public string ActivityName
            {
                get
                {
                    return GetPropertyValue<string>("ActivityName");
                }
                set
                {
                    SetPropertyValue("ActivityName", value);
                }
            }

            /// <summary>
            /// Uses a default resolver with an empty argument instead of a fixed DefaultValue, so
            /// no literal default for this flag is declared here.
            /// </summary>
            [BaseDesignerNodeDefaultValueResolver(""), NodePropertyDefinition, Description("IncludeInMenu"), Category("Menu")]
            public bool IncludeInMenu
            {
                get
                {
                    return GetPropertyValue<bool>("IncludeInMenu");
                }
                set
                {
                    SetPropertyValue("IncludeInMenu", value);
                }
            }

            /// <summary>
            /// Off by default and placed in the Advanced category, so it only affects output when
            /// set to true explicitly.
            /// </summary>
            [DefaultValue(false), NodePropertyDefinition, Category("Advanced")]
            public bool UseDeprecatedMultirowLogic
            {
                get
                {
                    return GetPropertyValue<bool>("UseDeprecatedMultirowLogic");
                }
                set
                {
                    SetPropertyValue("UseDeprecatedMultirowLogic", value);
                }
            }

        }

}
