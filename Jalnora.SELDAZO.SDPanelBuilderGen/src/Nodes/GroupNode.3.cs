/*
 * Defines a designer node for a group panel in a Smart Devices layout tree. Its Class, Title,
 * ResponsiveSizes, InvisibleMode and AutoGrow values are stored in the base property bag under
 * their own names. GetLayout reads them to build the group's layout string: a responsive table
 * wrapped between a begin-group and an end-group piece. GetDefaultValue supplies defaults only for
 * Caption and ResponsiveSizes. GetSupportChildsTypes lists the node types a group may contain, and
 * leaves out ComponentNode when the group sits inside a grid node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Nodes.Constraints;
using Artech.Common.Properties;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The names "Group" and "GroupInternalTable" are the ids GetLayout passes to
	/// GetControlNameFromId for the group and for its inner table.
	/// </summary>
	[ControlDef("Group", ControlType_Enum.Panel, ControlVisibilityType_Enum.Individual, "Group_{InternalName}")]
	[ControlDef("GroupInternalTable", ControlType_Enum.Panel, ControlVisibilityType_Enum.Individual, "GroupTable_{InternalName}")]
	[NodeDefinition("Group", false, "Group", InternalNameVisible = true, 
        InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	public class GroupNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells
	{
		[Category("Appearance")]
		[DefaultValue("")]
		[NodePropertyDefinition]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[BaseClassType(BaseClassTypesEnum.Grid)]
		public ClassType Class
		{
			// GetLayout passes this class to BeginGroup.
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}
		/// <summary>
		/// Get the Node caption for visual reference.
		/// <seealso cref="BaseDesignerNode.InternalCaption">For inherits documentation.</seealso>
		/// </summary>
		public override string InternalCaption
		{
			// Falls back to the base caption when InternalName is null or empty.
			get { return !string.IsNullOrEmpty(InternalName) ? InternalName : base.InternalCaption; }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName")]
		public string Title
		{
			// GetLayout passes this to BeginGroup with the group's control name.
			get { return GetPropertyValue<string>("Title"); }
			set { SetPropertyValue("Title", value); }
		}

        #region "INodeGetDefaultValue Members"

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
            if (propertyName == "Caption")
            {
                // Inserts a space wherever a lowercase letter a-z is followed by an uppercase A-Z.
                // For example, "MyGroupName" becomes "My Group Name", while "HTMLPanel" stays
                // unchanged because no lowercase-uppercase pair occurs.
                value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                return true;
			}
            if (propertyName == "ResponsiveSizes")
            {
                // The ResponsiveSizes default is computed by the helper from this node.
                value = SDLayoutHelper.GetDefaultResponsiveSizesValueForAttributesSection(this);
                return true;
            }

            // Returning false tells the caller there is no default for any other property name.
            value = null;
            return false;
        }
        #endregion //INodeGetDefaultValue Members

        #region INodeIsVisibleProperty Members

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property is reported as visible, whatever its name.
            return true;
        }

        #endregion

        #region ISDLayoutGenerator Members
        /// <summary>
        /// Returns the Smart Devices layout definition string, which is used to generate the UI controls.
        /// </summary>
        /// <returns>Layout definition string.</returns>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            StringBuilder result = new StringBuilder();
            // The three appends must keep this order, so that the table text lies between the
            // group's opening and closing pieces.
            result = result.Append(SDLayoutHelper.BeginGroup(GetControlNameFromId("Group"), Title, AutoGrow, Class, true, InvisibleMode, true));

            // The table is chosen for layout size s from ResponsiveSizes. The form part's root
            // element is cast to SDForm to obtain the grid scroll height map passed to the helper.
            result = result.Append(SDLayoutHelper.GetTableForLayoutSizeForNoSkipSection(ResponsiveSizes, s, layoutRoot, this, (string)GetControlNameFromId("GroupInternalTable"), null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap()));
            
            result = result.Append(SDLayoutHelper.EndGroup());

            return result.ToString();
        }

        #endregion // ISDLayoutGenerator Members

        #region "IGetRowsCells Members"
        /// <summary>
        /// Delegates entirely to the layout helper, which works from this node.
        /// </summary>
        public string[][] GetRowsCells()
        {
            return SDLayoutHelper.GetRowsCells(this);
        }

        #endregion // IGetRowsCells Members

        #region Overrides

        /// <summary>
        /// Lists the supported child types in a fixed order. ComponentNode comes last so that the
        /// early exit below can omit it alone.
        /// </summary>
        protected override IEnumerable<Type> GetSupportChildsTypes()
        {
			yield return typeof(EmbeddedPageNode);
			yield return typeof(AttributesNode);
			yield return typeof(ActionsNode);
			yield return typeof(UserRegionNode);
            yield return typeof(TextBlockNode);
			yield return typeof(ActionNode);
			yield return typeof(GroupNode);
			yield return typeof(ColumnsNode);
			yield return typeof(TabsNode);
			yield return typeof(FreeStyleGridNode);
			yield return typeof(LayoutGridNode);
			yield return typeof(LayoutContentNode);
            yield return typeof(VariableNode);
			yield return typeof(SDTVariableNode);
			yield return typeof(AttributeNode);

            if (this.IsInsideParentType<BaseGridNode>())
            {
                // Ends the sequence before ComponentNode whenever IsInsideParentType reports a
                // BaseGridNode.
                yield break;
            }

            yield return typeof(ComponentNode);
		}
		public override int GetHelpPageId()
		{
			return 19922;
		}

        #endregion // Overrides

        #region Responsive layout

        /// <summary>
        /// Get or set Smart Devices specific properties relating to responsive display sizes.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnAddOrRemoveNode")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ResponsiveSizes ResponsiveSizes
        {
            // GetLayout reads this to pick the table layout for the requested size.
            get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }
        #endregion //Responsive layout

        #region "Common Properties"

        /// <summary>
        /// The invisible mode property for this group node.
        /// If the mode is "Skip" the layout will include "Skip" attribute.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [NodePropertyDefinition]
        public InvisibleModeEnum InvisibleMode
        {
            // Passed to BeginGroup. The declared default is KeepSpace.
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { SetPropertyValue("InvisibleMode", value); }
        }

		/// <summary>
        /// The autoGrow property for this group node.
        /// If the mode is 'true' the layout will include "AutoGrow" attribute.
		/// </summary>
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool AutoGrow
		{
			// Passed to BeginGroup. The declared default is true.
			get { return GetPropertyValue<bool>("AutoGrow"); }
			set { SetPropertyValue("AutoGrow", value); }
		}

        #endregion // "Common Properties"
	}


}
