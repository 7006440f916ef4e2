/*
 * Describes a designer node for a free-style grid whose content comes from a single
 * FreeStyleSectionNode child. Layout generation wraps that section's layout between grid begin and
 * end markup. It passes the node's appearance and selection properties, plus optional collection
 * and default-action entries. The GridVariables, GridAttributes and GridSDTVariables properties
 * all read the same section subtree, so base grid logic can list the grid's contents. SDT
 * variables are filtered so that nested grids do not claim one another's variables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Xml;

using Jalnora.Common.Collections;

using LanviRa.Utils;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Events;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    public class FreeStyleGridNode : BaseGridNode
	{
		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

		#region Properties

		[Category("Appearance")]
		[NodePropertyDefinition()]
		[DefaultValue("K2BT_FreeStyleGrid")]
		[BaseClassType(BaseClassTypesEnum.FreeStyleGrid)]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		[Category("Appearance")]
		[NodePropertyDefinition()]
		[DefaultValue(false)]
		public Boolean AutoGrow
		{
			get { return GetPropertyValue<Boolean>("AutoGrow"); }
			set { SetPropertyValue("AutoGrow", value); }
		}

        [Category("Appearance")]
        [NodePropertyDefinition()]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
        {
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { SetPropertyValue("InvisibleMode", value); }
        }

		/// <summary>
		/// The Values list supplies the display labels for the three enum choices in the designer.
		/// </summary>
		[NodePropertyDefinition(Values = "{Always;On Action;Platform Default}")]
		[DefaultValue(ShowSelectorEnum.PlatformDefault)]
		public ShowSelectorEnum ShowSelector
		{
			get { return GetPropertyValue<ShowSelectorEnum>("ShowSelector"); }
			set { SetPropertyValue("ShowSelector", value); }
		}

		[NodePropertyDefinition(Values = "{Platform Default;Auto deselect;Keep selection while executing;Keep until new selection}")]
		[DefaultValue(SelectionTypeEnum.PlatformDefault)]
		public SelectionTypeEnum SelectionType
		{
			get { return GetPropertyValue<SelectionTypeEnum>("SelectionType"); }
			set { SetPropertyValue("SelectionType", value); }
		}

		#endregion

		/// <summary>
		/// Returns an empty string when there is no section child. Otherwise the gridProperties
		/// dictionary gets "collection" only for SDT grids and "defaultAction" only when a default
		/// action is generated, so BeginGrid receives just the entries that apply.
		/// </summary>
		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
            StringBuilder layoutTemplate = new StringBuilder();
            var freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
            if (freeStyleSectionNode != null)
			{
				Dictionary<string, object> gridProperties = new Dictionary<string, object>();
				if (GridType == GridType_Enum.SDTGrid)
				{
					gridProperties["collection"] = GetSDTCollection();
				}
				if (ShouldGenerateDefaultAction())
				{
					gridProperties["defaultAction"] = GetEventNameFromId("DefaultAction");
				}
				// Begin markup, section layout and end markup must be appended in this order so
				// that the section content sits inside the grid.
				layoutTemplate.Append(SDLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), AutoGrow, Class, true, InvisibleMode, true, Page, ShowSelector, SelectionType, gridProperties));
				layoutTemplate.Append(freeStyleSectionNode.GetLayout(s, layoutRoot));
				layoutTemplate.Append(SDLayoutHelper.EndGrid());
			}
            return layoutTemplate.ToString();
		}

		/// <summary>
		/// Yields the direct VariableNode children of the section's attributes node. The sequence
		/// is empty when either the section or its attributes node is missing.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			get
			{
				var freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
				if (freeStyleSectionNode != null)
				{
					var attributesNode = freeStyleSectionNode.GetChildByType<AttributesNode>();
					if (attributesNode != null)
					{
						return attributesNode.GetChildrenByType<VariableNode>().Select(v => v as IGridVariableNode);
					}
				}
				return Enumerable.Empty<IGridVariableNode>();
			}
		}

		/// <summary>
		/// Unlike GridVariables, this uses a descendant query (".//Attribute"), so attributes at
		/// any depth below the attributes node are included.
		/// </summary>
		internal override IEnumerable<IGridAttributeNode> GridAttributes
		{
			get
			{
				var freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
				if (freeStyleSectionNode != null)
				{
					var attributesNode = freeStyleSectionNode.GetChildByType<AttributesNode>();
					if (attributesNode != null)
					{
						return attributesNode.SelectElements<IGridAttributeNode>(".//Attribute");
					}
				}
				return Enumerable.Empty<IGridAttributeNode>();
			}
		}

		/// <summary>
		/// Gathers every SDTVariable at any depth under the section, then keeps only those that
		/// belong to this grid and not to a grid nested inside it.
		/// </summary>
		internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				IEnumerable<SDTVariableNode> sdtVariables = Enumerable.Empty<SDTVariableNode>();
				BaseCollection<IGridSDTVariableNode> sdtVariableNodes = new BaseCollection<IGridSDTVariableNode>();
				var freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
				if (freeStyleSectionNode != null)
				{
					sdtVariables = freeStyleSectionNode.SelectElements<SDTVariableNode>(".//SDTVariable");
				}
				foreach (SDTVariableNode sdtVariableNode in sdtVariables)
				{
					// A variable with any Grid ancestor sits inside a detail grid and is left to
					// that grid.
					if (sdtVariableNode.SelectSingleElement("ancestor::Grid") != null)
					{
						continue; //FreeStyle Grids within Detail Grids
					}
					// This node is always among the matches, because the variable lies under its
					// section, so Last() has an element to return. Only the grid returned as the
					// last match keeps the variable, so with nested free-style grids each variable
					// is counted by one grid rather than by every enclosing one.
					if (sdtVariableNode.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() != this)
					{
						continue; //FreeStyle Grids unrelated with SDTVariable
					}
					sdtVariableNodes.Add(sdtVariableNode);
				}
				return sdtVariableNodes;
			}
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
		}

		/// <summary>
		/// The free-style layout is reported as never holding a selection variable.
		/// </summary>
		protected override bool ContainsSelectionVariableInLayout()
		{
			return false;
		}
    }
}
