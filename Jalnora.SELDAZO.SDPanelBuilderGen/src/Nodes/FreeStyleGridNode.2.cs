/*
 * Produces the layout text and the data bindings of a grid whose content comes from one free-style
 * section child. The layout wraps that section's own layout between grid begin and end markup. The
 * variable, attribute and SDT-variable views are read from the section's attributes node or its
 * descendants. Designer properties are read and written through the base node's property store,
 * keyed by the property's name. When there is no section child, the layout is an empty string and
 * each view is empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.DomainModel;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleGrid", false, "FreeStyleGrid", InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	public class FreeStyleGridNode : BaseGridNode
	{
		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) :
			base(parent, formDesignerPart)
		{
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("K2BT_FreeStyleGrid")]
		
		[BaseClassType(BaseClassTypesEnum.Panel)]
		public ClassType Class
		{
			// The key string must be the same in the getter and the setter, or a value that is set
			// will not be read back.
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}
		
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Appearance")]
		public bool AutoGrow
		{
			get { return GetPropertyValue<bool>("AutoGrow"); }
			set { SetPropertyValue("AutoGrow", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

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
		
		
		/// <summary>
		/// With no FreeStyleSectionNode child nothing is appended, so the grid produces no layout
		/// at all.
		/// </summary>
		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();
			FreeStyleSectionNode section = this.GetChildByType<FreeStyleSectionNode>();
			if (section != null)
			{
				// The pull-to-refresh and empty-dataset settings go to BeginGrid as extra
				// attributes, and the two class values are passed as strings through ToString.
				Dictionary<string, object> attributes = new Dictionary<string, object>
                                                              {
                                                              	{ "pullToRefresh", this.PullToRefresh },
                                                              	{ "emptyDataSetBackground", this.EmptyGridBackground },
                                                              	{ "emptyDataSetBackgroundClass", this.EmptyGridBackgroundClass.ToString() },
                                                              	{ "emptyDataSetText", this.EmptyGridText },
                                                              	{ "emptyDataSetTextClass", this.EmptyGridTextClass.ToString() },
                                                              };
				// Only SDT-based grids get a collection attribute, so other grid types emit none.
				if (this.GridType == GridType_Enum.SDTGrid)
				{
					attributes["collection"] = this.GetSDTCollection();
				}

				// defaultAction is added only when ShouldGenerateDefaultAction allows it, and it
				// uses the event name derived from the "DefaultAction" id.
				if (this.ShouldGenerateDefaultAction())
				{
					attributes["defaultAction"] = GetEventNameFromId("DefaultAction");
				}

				sb.Append(SDLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), this.AutoGrow, this.Class, true, this.InvisibleMode, true, this.Page, this.ShowSelector, this.SelectionType, attributes));
				// The order of these three appends gives the nesting. If the section returns null,
				// Append adds nothing and the grid is emitted empty.
				sb.Append(section.GetLayout(s, layoutRoot));
				sb.Append(SDLayoutHelper.EndGrid());
			}
			return sb.ToString();
		}

		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			get
			{
				FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
				if (section != null)
				{
					var atts = section.GetChildByType<AttributesNode>();
					if (atts != null)
					{
						// Takes the VariableNode children of the section's attributes node and
						// casts each one to the grid-variable interface.
						return (from v in atts.GetChildrenByType<VariableNode>()
								select (IGridVariableNode)v);
					}
				}
				return Enumerable.Empty<IGridVariableNode>();
			}
		}

		internal override IEnumerable<IGridAttributeNode> GridAttributes
		{
			get
			{
				FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
				if (section != null)
				{
					var atts = section.GetChildByType<AttributesNode>();
					if (atts != null)
					{
						// The ".//Attribute" query also matches Attribute elements nested below
						// the attributes node, not just its direct children.
						return atts.SelectElements<IGridAttributeNode>(".//Attribute");
					}
				}
				return Enumerable.Empty<IGridAttributeNode>();
			}
		}

		internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				// This starts empty, so a grid without a section returns an empty collection
				// rather than null.
				var sdts = System.Linq.Enumerable.Empty<SDTVariableNode>();
				BaseCollection<IGridSDTVariableNode> gridSDTVariableNodes = new BaseCollection<IGridSDTVariableNode>();
				FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
				if (section != null)
				{
					sdts = section.SelectElements<SDTVariableNode>(".//SDTVariable");
				}

				foreach (SDTVariableNode sdt in sdts)
				{
					// Variables are gathered from the whole section subtree and then filtered. A
					// variable is dropped if it has a Grid ancestor, or if the last FreeStyleGrid
					// ancestor the query returns is a node other than this one.
					if ((sdt.SelectSingleElement("ancestor::Grid") == null) && (sdt.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this))
					{
						gridSDTVariableNodes.Add(sdt);
					}
				}

				return gridSDTVariableNodes;
			}
		}

		/// <summary>
		/// This grid adds no load code of its own.
		/// </summary>
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
		}

		/// <summary>
		/// Reports that no selection variable is in the layout, whatever the section holds.
		/// </summary>
		protected override bool ContainsSelectionVariableInLayout()
		{
			return false;
		}
	}
}
