/*
 * Models a group container node for the panel designer and turns it into layout text. Its
 * appearance and sizing settings live in the base node's property bag and are read and written by
 * key. GetDefaultValue supplies computed defaults for the caption and the responsive sizes.
 * GetCommands offers commands for adding grids and attributes from several sources. GetLayout
 * emits opening group markup, then an inner table built for the requested layout size, then
 * closing markup, naming both controls after the two ControlDef ids.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.CustomTypes;
using System.Xml;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ids Group and GroupInternalTable declared here are the same ids GetLayout passes to
    /// GetControlNameFromId.
    /// </summary>
    [ControlDef("Group", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "Group_{InternalName}", false)]
    [ControlDef("GroupInternalTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Visible, "GroupTable_{InternalName}", false)]
    [NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons), InternalNameVisible = true,
        InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    public class GroupNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells, IGetCommands
    {
        public override string InternalCaption
        {
            get
            {
                // An empty or null InternalName falls back to the base caption, so an unnamed
                // group still shows a caption.
                return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
            }
        }

        [NodePropertyDefinition]
        [System.ComponentModel.Category("Appearance")]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        [DefaultValue("")]
        [BaseClassType(BaseClassTypesEnum.ResponsiveGroup)]
        public ClassType Class
        {
            // The key string must match the one used in the setter, or reads and writes would go
            // to different bag entries.
            get { return GetPropertyValue<ClassType>("Class"); }
            set { SetPropertyValue("Class", value); }
        }

        [NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { SetPropertyValue("Title", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode
        {
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { SetPropertyValue("InvisibleMode", value); }
        }

        [NodePropertyDefinition]
        [DefaultValue(true)]
        public bool AutoGrow
        {
            get { return GetPropertyValue<bool>("AutoGrow"); }
            set { SetPropertyValue("AutoGrow", value); }
        }

        /// <summary>
        /// Its default comes from GetDefaultValue's ResponsiveSizes branch, and its visibility is
        /// handled by the resolver named OnParentChange.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            get
            {
                return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
            }
            set
            {
                SetPropertyValue("ResponsiveSizes", value);
            }
        }

        /// <summary>
        /// Returns true with a computed value for Caption and ResponsiveSizes only; any other name
        /// yields false with a null value.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            if (propertyName == "Caption")
            {
				// Inserts a space wherever a lowercase letter is followed by an uppercase one; for
				// example, CustomerInfo becomes Customer Info, while ABCDef stays unchanged
				// because no lowercase letter precedes an uppercase one.
				value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
				return true;
			}

            if (propertyName == "ResponsiveSizes")
            {
                // Computed from this node itself, so the result can depend on where the node sits
                // in the tree.
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                return true;
            }
            else
            {
                value = null;
                return false;
            }
        }

        /// <summary>
        /// Every property is reported visible, whatever its name or bag.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }
		
		public override int GetHelpPageId()
        {
            return 19922;
        }
		
		#region IGetCommands Members

        /// <summary>
        /// Each enumeration creates fresh command instances, in a fixed order of three grid
        /// commands followed by three attribute commands.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
			yield return new CommandAddGridFromSDT();
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromSDT();
			yield return new CommandAddAttributesFromDataProvider();
        }

        #endregion

        #region ISDLayoutGenerator Members

        public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            StringBuilder layout = new StringBuilder();
			
			// BeginGroup must come before the table and EndGroup after it, so the table ends up
			// nested inside the group markup.
			layout.Append(SDLayoutHelper.BeginGroup(GetControlNameFromId("Group"),
            Title, AutoGrow, Class, true, InvisibleMode,
            true));
			
			// Builds the inner table for the layout size s from ResponsiveSizes, named after the
			// GroupInternalTable id.
			layout.Append(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, GetControlNameFromId("GroupInternalTable"), null));
			
			layout.Append(SDLayoutHelper.EndGroup());
            
            return layout.ToString();
        }

        #endregion

        #region IGetRowsCells Members

        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }

        #endregion
    }

}
