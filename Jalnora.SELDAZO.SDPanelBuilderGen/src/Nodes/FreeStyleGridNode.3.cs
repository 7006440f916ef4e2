/*
 * Defines a free-style grid node for the panel designer. Its appearance and selection options are
 * kept as named node properties. Its generated layout and its variable lists all come from one
 * FreeStyleSectionNode child. GetGridContentLayout wraps that section's layout between
 * SDLayoutHelper.BeginGrid and EndGrid and passes platform-dependent settings in a dictionary.
 * GridVariables, GridAttributes and GridSDTVariables walk the same section subtree. Each returns
 * an empty sequence when the section is absent, and the first two also do so when its
 * AttributesNode is absent.
 */
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.SDPanelBuilderGenUtils;
using Jalnora.Common.Extensions;
using Jalnora.Common.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.Architecture.Common.Objects;
using System.Linq;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Properties;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleGrid", false, "FreeStyleGrid", InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	public class FreeStyleGridNode : BaseGridNode
	{
		public FreeStyleGridNode(SELDAZO.ObjectDesigner.UDM.BaseDesignerNode parent, ObjectDesigner.FormDesignerPart formDesignerPart) : base(parent, formDesignerPart){}


		/// <summary>
		/// Each property below reads and writes its value in the base node's property store under a
		/// key equal to the property name, and DefaultValue declares the value a new node starts
		/// with.
		/// </summary>
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.Abstract)]
		[DefaultValue("K2BT_FreeStyleGrid")]
		[System.ComponentModel.Category("Appearance")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}		

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[System.ComponentModel.Category("Appearance")]
		public bool AutoGrow
		{
			get { return GetPropertyValue<bool>("AutoGrow"); }
			set { SetPropertyValue("AutoGrow", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[System.ComponentModel.Category("Appearance")]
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
		/// Returns an empty string when there is no FreeStyleSectionNode child, so no grid markup
		/// at all is emitted in that case.
		/// </summary>
		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();
			FreeStyleSectionNode layoutNode = GetChildByType<FreeStyleSectionNode>();
			if (layoutNode != null)
			{
				var dict = new Dictionary<string, object>()
				{
				{"pullToRefresh", PullToRefresh},
				{"emptyDataSetBackground", EmptyGridBackground},
				{"emptyDataSetBackgroundClass", EmptyGridBackgroundClass.ToString()},
				{"emptyDataSetText", EmptyGridText},
				{"emptyDataSetTextClass", EmptyGridTextClass.ToString()}
				};
				// The SDT collection is passed only for SDT-based grids, and other grid types
				// leave the collection key out of the dictionary.
				if (GridType == GridType_Enum.SDTGrid )
				{
					dict["collection"] = GetSDTCollection();
				}
				// The defaultAction key is added only when ShouldGenerateDefaultAction allows it,
				// and its value is the event name derived from the DefaultAction id.
				if (ShouldGenerateDefaultAction()) dict["defaultAction"] = GetEventNameFromId("DefaultAction");
				sb.Append(SDLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), AutoGrow, Class, isFreeStyleGrid: true, InvisibleMode: InvisibleMode, pTVAttTypeLongVar: true, page: Page, ShowSelector: ShowSelector,  SelectionType: SelectionType, PlatformDependentProperties: dict));
				// The section content must be appended after BeginGrid and before EndGrid so that
				// it lands inside the grid block.
				sb.Append(layoutNode.GetLayout(s, layoutRoot));
				sb.Append(SDLayoutHelper.EndGrid());
			}
			return sb.ToString();

		}

		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			get
			{
				FreeStyleSectionNode layoutNode = GetChildByType<FreeStyleSectionNode>();
				if (layoutNode != null)
				{
					AttributesNode attrs = layoutNode.GetChildByType<AttributesNode>();
					if (attrs != null)
					{
						return attrs.GetChildrenByType<VariableNode>().Select(v => v as IGridVariableNode);
					}
				}
				return Enumerable.Empty<IGridVariableNode>();
			}
		}

		internal override IEnumerable<IGridAttributeNode> GridAttributes
		{
			get
			{
				FreeStyleSectionNode layoutNode = GetChildByType<FreeStyleSectionNode>();
				if (layoutNode != null)
				{
					AttributesNode attrs = layoutNode.GetChildByType<AttributesNode>();
					if (attrs != null)
					{
						// Unlike GridVariables, this uses the descendant path .//Attribute, so
						// attributes nested at any depth under the AttributesNode are included.
						return attrs.SelectElements<IGridAttributeNode>(".//Attribute");
					}
				}
				return Enumerable.Empty<IGridAttributeNode>();
			}
		}

		internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				IEnumerable<SDTVariableNode> res = Enumerable.Empty<SDTVariableNode>();
				BaseCollection<IGridSDTVariableNode> result = new BaseCollection<IGridSDTVariableNode>();
				FreeStyleSectionNode layoutNode = GetChildByType<FreeStyleSectionNode>();
				if (layoutNode != null)
				{
					// This gathers SDT variables at any depth under the section, and the loop
					// below then narrows them to those that belong to this grid.
					res = layoutNode.SelectElements<SDTVariableNode>(".//SDTVariable");
				}
				foreach (SDTVariableNode i in res)
				{
					// A variable is kept only when it has no Grid ancestor and this node is the
					// last FreeStyleGrid ancestor in the sequence that SelectElements returns.
					// Variables that these checks place under another grid are left out.
					if (i.SelectSingleElement("ancestor::Grid") == null && i.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
					{
						result.Add(i);
					}
				}
				return result;
			}
		}
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			
		}
		protected override bool ContainsSelectionVariableInLayout()
		{
			return false;
		}
	}
}
