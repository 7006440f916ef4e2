/*
 * Defines the designer node for a group control in a panel layout. Its properties are kept in the
 * node's property bag and read or written by name through GetPropertyValue and SetPropertyValue.
 * The two ControlDef attributes give the group and its inner table separate control names, which
 * GetLayout looks up by id. GetLayout writes the opening group markup, then the inner table built
 * from ResponsiveSizes, the requested size and the form's grid scroll height map, then the closing
 * markup. GetDefaultValue supplies defaults for Caption and ResponsiveSizes, and GetCommands
 * offers commands that add grids and attributes.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Collections.Generic;

using Artech.Architecture.BL.Framework;

using LanviRa.Resources;
using Artech.Common;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Genexus.Common.Resolvers;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	#region GROUP NODE

	[NodeDefinition("Group", false, "LanviRa.Resources.Icons, Group", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("Group", ControlType_Enum.GroupControl, ControlVisibilityType_Enum.ControlVisible, "Group_{InternalName}")]
	[ControlDef("GroupInternalTable", ControlType_Enum.GroupControl, ControlVisibilityType_Enum.ControlVisible, "GroupTable_{InternalName}")]
	public class GroupNode : BaseDesignerNode, INodeIsVisibleProperty,
													ISDLayoutGenerator,
													INodeGetDefaultValue,
													IGetRowsCells,
													IGetCommands									    
	{

        #region UDM properties

        /// <summary>
        /// Obtiene el caption
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                // A null or empty InternalName falls back to the base caption; otherwise the
                // node's name is shown as its caption.
                if (string.IsNullOrEmpty((string)this.InternalName))
                    return base.InternalCaption;
                else
                    return this.InternalName;
            }
        }

        [NodePropertyDefinition()]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        [BaseClassType(BaseClassTypesEnum.Control)]
        [DefaultValue("")]
        [Category("Appearance")]
        public ClassType Class
        {
            get { return GetPropertyValue<ClassType>("Class"); }
            set { this.SetPropertyValue("Class", value); }
        }

        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("InternalName")]
        public string Title
        {
            get { return GetPropertyValue<string>("Title"); }
            set { this.SetPropertyValue("Title", value); }
        }

        [NodePropertyDefinition()]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [Category("Appearance")]
        public InvisibleModeEnum InvisibleMode
        {
            get { return (GetPropertyValue<InvisibleModeEnum>("InvisibleMode")); }
            set { this.SetPropertyValue("InvisibleMode", value); }
        }

        [NodePropertyDefinition()]
        [DefaultValue(true)]
        public bool AutoGrow
        {
            get { return (GetPropertyValue<bool>("AutoGrow")); }
            set { this.SetPropertyValue("AutoGrow", value); }
        }


        /// <summary>
        /// When no value is set, its default is computed in GetDefaultValue below from this node's
        /// attributes section.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        public ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { this.SetPropertyValue("ResponsiveSizes", value); }
        }


        #endregion

        #region IBaseDesignerNode Members

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // The Caption default splits InternalName wherever a lowercase letter is followed by
            // an uppercase one. For example, "CustomerName" becomes "Customer Name", while
            // "HTMLPage" is left unchanged because it has no lowercase-to-uppercase pair.
            // Regex.Replace throws if InternalName is null.
            if (propertyName == "Caption")
            {
                value = System.Text.RegularExpressions.Regex.Replace(
                    properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                return true;
            }
            else if (propertyName == "ResponsiveSizes")
            {
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                return true;
            }
            // Any other property name has no default here, so value is null and false is returned.
            value = null;
            return false;
        }

        #endregion 

        #region IEditorVisualization Members

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property is reported as visible, whatever its name or bag.
            return true;
        }

        #endregion 

		/// <summary>
		/// Obtiene los comandos adecuados para este nodo.
		/// </summary>
		/// <returns></returns>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			// The commands are yielded lazily in this order, and each enumeration creates new
			// command instances.
			yield return new CommandAddGridFromTransaction();
			yield return new CommandAddGridFromDataProvider();

			yield return new CommandAddGridFromSDT();

			yield return new CommandAddAttributesFromTransaction();

			yield return new CommandAddAttributesFromSDT();

			yield return new CommandAddAttributesFromDataProvider();
		}

        #region ISDLayoutGenerator Members

        public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            StringBuilder layout = new StringBuilder();

            
            // The group is opened before the table and closed after it, so the table's markup
            // nests inside the group. Changing this order would break that nesting.
            layout.Append(SDLayoutHelper.BeginGroup(this.GetControlNameFromId("Group"), Title, AutoGrow, Class, true, InvisibleMode, true));

            // The inner table uses the control name from the GroupInternalTable ControlDef. The
            // cast requires the form's root element to be an SDForm; any other type throws
            // InvalidCastException.
            layout.Append(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(
                this.ResponsiveSizes, 
                s, 
                layoutRoot, 
                this, 
                this.GetControlNameFromId("GroupInternalTable"), null,
                ((SDForm)this.FormDesignerPart.RootElement).GetGridScrollHeightMap()));

            layout.Append(SDLayoutHelper.EndGroup());

            return layout.ToString();
        }

        #endregion


        #region IGetRowsCells Members
        public string[][] GetRowsCells()
        {
            // Rows and cells are computed by the helper from this node's children.
            return SDLayoutHelper.GetRowsCells(this);
        }

        #endregion

        #region Help Page Handling

        public override int GetHelpPageId()
        {
            // A fixed help page id is used for every group node.
            return 19922;
        }

        #endregion
    }
	#endregion
}
