/*
 * Builds the layout and member lists of a grid whose content is a single free-style section. The
 * layout wraps that section's layout between grid begin and end markers, and adds an SDT
 * collection and a default-action event name to the options when they apply. The grid variable,
 * attribute and SDT variable lists are all read from beneath that section. When the section or its
 * attributes are missing, these lists come back empty. The appearance and selection settings are
 * stored through the generic property accessors under their own names and passed straight to the
 * layout helper.
 */
using System;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Linq;
using System.Runtime.CompilerServices;
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(Icons),
        InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	public class FreeStyleGridNode : BaseGridNode
	{
		#region Constructors
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
        {
        }
		#endregion

		#region Publics Properties
        /// <summary>
        /// The string key in each getter and setter must match the property name, since the stored
        /// value is looked up by that string.
        /// </summary>
        [BaseClassType(BaseClassTypesEnum.FreeStyleGrid)]
		[NodePropertyDefinition]
		[DefaultValue("K2BT_FreeStyleGrid")]
		[Category("Appearance")]
		public ClassType Class
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<ClassType>("Class"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Class", value); }
		}
		
		[Category("Appearance")]
		[DefaultValue(false)]
		[NodePropertyDefinition]
		public bool AutoGrow
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("AutoGrow"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("AutoGrow", value); }
		}
		
		[NodePropertyDefinition]		
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("InvisibleMode", value); }
		}
		
		/// <summary>
		/// The Values text gives the display choices shown for the enum, with Platform Default as
		/// the default.
		/// </summary>
		[NodePropertyDefinition(Values=@"{Always;On Action;Platform Default}")]
        [DefaultValue(ShowSelectorEnum.PlatformDefault)]
		public ShowSelectorEnum ShowSelector
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<ShowSelectorEnum>("ShowSelector"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ShowSelector", value); }
		}
		
		[NodePropertyDefinition(Values=@"{Platform Default;Auto deselect;Keep selection while executing;Keep until new selection}")]
        [DefaultValue(SelectionTypeEnum.PlatformDefault)]
		public SelectionTypeEnum SelectionType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<SelectionTypeEnum>("SelectionType"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("SelectionType", value); }
		}

		#endregion
		
		#region Overriden Methods
        /// <summary>
        /// Returns the grid layout for size s, or an empty string when there is no free-style
        /// section to lay out.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Without a FreeStyleSectionNode child the builder stays empty, so no begin or end
            // grid markers are written at all.
            StringBuilder sb = new StringBuilder();
            var section = GetChildByType<FreeStyleSectionNode>();
            if (section != null)
            {
                // Keys are only added when they apply, so a plain grid with no default action
                // passes an empty dictionary to BeginGrid.
                var options = new Dictionary<string, object>();     
                if (GridType == GridType_Enum.SDTGrid)
                {
                    // The collection key is needed only when the grid iterates an SDT collection
                    // rather than attributes.
                    options["collection"] = GetSDTCollection();
                }
                if (ShouldGenerateDefaultAction())
                {
                    options["defaultAction"] = GetEventNameFromId("DefaultAction");
                }
                // Begin, section content and end must be appended in this order; if the section
                // has no AttributesNode its layout is null, and appending a null string adds
                // nothing, leaving an empty grid.
                sb.Append(SDLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), this.AutoGrow, this.Class, true, this.InvisibleMode, true, this.Page, this.ShowSelector, this.SelectionType, options));
                sb.Append(section.GetLayout(s, layoutRoot));
                sb.Append(SDLayoutHelper.EndGrid());
            }
            return sb.ToString();	
        }
        //IGridVariableNode, IGridAttributeNode, IGridSDTVariableNode
        //el nodo freestyle section es el nodo padre que contiene todo
        internal override IEnumerable<IGridVariableNode> GridVariables 
        { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Only direct VariableNode children of the section's AttributesNode count; a
                // missing section or AttributesNode yields an empty sequence instead of null.
                var section = GetChildByType<FreeStyleSectionNode>();
                var atts = section?.GetChildByType<AttributesNode>();
                return atts?.GetChildrenByType<VariableNode>().Select(v => v as IGridVariableNode) ?? Enumerable.Empty<IGridVariableNode>();
            }
        }

        internal override IEnumerable<IGridAttributeNode> GridAttributes 
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                var section = GetChildByType<FreeStyleSectionNode>();
                var atts = section?.GetChildByType<AttributesNode>();
                // The ".//Attribute" query matches descendants at any depth, unlike GridVariables,
                // which takes only direct children.
                return atts?.SelectElements<IGridAttributeNode>(".//Attribute") ?? Enumerable.Empty<IGridAttributeNode>();
            }
        }

        internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables 
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The result starts empty, so a grid without a section returns an empty
                // collection.
                IEnumerable<SDTVariableNode> sdtVariables = Enumerable.Empty<SDTVariableNode>();
                BaseCollection<IGridSDTVariableNode> result = new BaseCollection<IGridSDTVariableNode>();
                var section = GetChildByType<FreeStyleSectionNode>();
                // The search starts at the section, not at its AttributesNode, so SDT variables
                // anywhere below the section are candidates.
                if (section != null)
                    sdtVariables = section.SelectElements<SDTVariableNode>(".//SDTVariable");
                foreach (SDTVariableNode sdt in sdtVariables)
                {
                    // A variable is kept only when no Grid is among its ancestors and the last
                    // FreeStyleGrid ancestor returned is this node. This drops variables that
                    // belong to another grid placed under this section.
                    if (sdt.SelectSingleElement("ancestor::Grid") == null && sdt.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
                    result.Add(sdt);
                }
                return result;
            }
        }

        /// <summary>
        /// This grid type adds nothing to the load code.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
        }

        /// <summary>
        /// Reports that the layout never holds a selection variable for this grid type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool ContainsSelectionVariableInLayout()
        {
            return false;
        }
		#endregion
	}
}
