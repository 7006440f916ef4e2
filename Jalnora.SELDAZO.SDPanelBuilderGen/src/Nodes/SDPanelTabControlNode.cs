/*
 * Defines a designer node for a tab container whose settings are all kept in the base node's
 * property bag, where each one is read and written by a string key through GetPropertyValue,
 * TryGetPropertyValue and SetPropertyValue. The typed properties are thin wrappers over that bag,
 * so the key string is the real identity of each setting. GetLayout is the output side. It reads
 * the size mode, dock, right-to-left flag and invisible mode at the moment it is called, adds
 * activation data for this node, and passes it all to SDLayoutHelper.Tab together with the layout
 * root.
 */
using System.ComponentModel;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ControlDef("TabControl", ControlType_Enum.Container, ControlVisibilityType_Enum.Conditional, "SDTabCtrl_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("SDPanelTabControl",
        InternalNameVisible = false, InternalNameDescription = "Name", 
        CaptionProperties = "InternalName",
        HelpPageId = 30318)]
    public partial class SDPanelTabControlNode : BaseDesignerNode, ISDLayoutGenerator
    {
        /// <summary>
        /// The default is given as a boxed long rather than as a TabDockEnum member, so it only
        /// lines up with the enum through its numeric value.
        /// </summary>
        [Category("Appearance")]
        [System.ComponentModel.DefaultValue((long)17)]
        [NodePropertyDefinition]
        public Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.TabDockEnum Dock
        {
            // Getter and setter use the same key, "Dock". Renaming one of them without the other
            // would make reads miss the value that writes store.
            get { return GetPropertyValue<Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.TabDockEnum>("Dock"); }
            set { SetPropertyValue("Dock", value); }
        }

        /// <summary>
        /// Like Dock, this default is a long constant and not an enum member.
        /// </summary>
        [Category("Appearance")]
        [System.ComponentModel.DefaultValue((long)11)]
        [NodePropertyDefinition]
        public Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.TabSizeModeEnum SizeMode
        {
            get { return GetPropertyValue<Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.TabSizeModeEnum>("SizeMode"); }
            set { SetPropertyValue("SizeMode", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        public bool RightToLeft
        {
            get { return GetPropertyValue<bool>("RightToLeft"); }
            set { SetPropertyValue("RightToLeft", value); }
        }
        [Category("Appearance")]
        [NodePropertyDefinition]
        public int Width
        {
            get { return GetPropertyValue<int>("Width"); }
            set { SetPropertyValue("Width", value); }
        }
        [Category("Appearance")]
        [NodePropertyDefinition]
        public int Height
        {
            get { return GetPropertyValue<int>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        /// <summary>
        /// This default is again a long constant compared against an enum-typed property.
        /// </summary>
        [Category("Appearance")]
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue((long)2)]
        public Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.ControlAlignmentTypeEnum ControlAlignmentType
        {
            get { return GetPropertyValue<Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.ControlAlignmentTypeEnum>("ControlAlignmentType"); }
            set { SetPropertyValue("ControlAlignmentType", value); }
        }

        [Category("Behavior")]
        [NodePropertyDefinition]
        public bool Idle
        {
            get { return GetPropertyValue<bool>("Idle"); }
            set { SetPropertyValue("Idle", value); }
        }

        [Category("Behavior")]
        [NodePropertyDefinition]
        public string IdleValue
        {
            get { return GetPropertyValue<string>("IdleValue"); }
            set { SetPropertyValue("IdleValue", value); }
        }

        [Category("Behavior")]
        [NodePropertyDefinition]
        public bool Refresh
        {
            get { return GetPropertyValue<bool>("Refresh"); }
            set { SetPropertyValue("Refresh", value); }
        }

        [Category("Behavior")]
        [NodePropertyDefinition]
        public string RefreshCondition
        {
            get { return GetPropertyValue<string>("RefreshCondition"); }
            set { SetPropertyValue("RefreshCondition", value); }
        }

        /// <summary>
        /// The property name and its bag key are both spelled "RefreshFrecuency". Values already
        /// stored under that key would not be found if only one spelling were changed.
        /// </summary>
        [Category("Behavior")]
        [NodePropertyDefinition]
        public int RefreshFrecuency
        {
            get { return GetPropertyValue<int>("RefreshFrecuency"); }
            set { SetPropertyValue("RefreshFrecuency", value); }
        }

        [Category("Behavior")]
        [NodePropertyDefinition]
        public bool Live
        {
            get
            {
                // Unlike the properties above, Live, Stage and CacheEnabled read through
                // TryGetPropertyValue and ignore whether it succeeded. The getter returns whatever
                // the call wrote into result.
                bool result;
                TryGetPropertyValue("Live", out result);
                return result;
            }
            set { SetPropertyValue("Live", value); }
        }

        [Category("Behavior")]
        [NodePropertyDefinition]
        public int Stage
        {
            get
            {
                int result;
                TryGetPropertyValue("Stage", out result);
                return result;
            }
            set { SetPropertyValue("Stage", value); }
        }

        [Category("Behavior")]
        [NodePropertyDefinition]
        public bool CacheEnabled
        {
            get
            {
                bool result;
                TryGetPropertyValue("CacheEnabled", out result);
                return result;
            }
            set { SetPropertyValue("CacheEnabled", value); }
        }

        /// <summary>
        /// This default is an InvisibleModeEnum member, KeepSpace, unlike the long constants used
        /// for Dock, SizeMode and ControlAlignmentType.
        /// </summary>
        [Category("Appearance")]
        [NodePropertyDefinition]
        [System.ComponentModel.DefaultValue(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.InvisibleModeEnum.KeepSpace)]
        public Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.InvisibleModeEnum InvisibleMode
        {
            get { return GetPropertyValue<Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.InvisibleModeEnum>("InvisibleMode"); }
            set { SetPropertyValue("InvisibleMode", value); }
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The arguments come from the property bag at the time of the call, so changes made
            // before GetLayout show up in the generated layout. The false flag is passed straight
            // to SDHelper.GetNodeActivationData.
            return SDLayoutHelper.Tab(layoutRoot, SizeMode, Dock, RightToLeft, this.InvisibleMode,
                SDHelper.GetNodeActivationData(this, false));
        }
    }
}
