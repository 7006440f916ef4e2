/*
 * A designer node for a free-style grid. It stores its appearance and selection settings as node
 * properties, and it builds the grid's layout text by wrapping the layout of its
 * FreeStyleSectionNode child between SDLayoutHelper.BeginGrid and EndGrid. GridVariables,
 * GridAttributes and GridSDTVariables all read from that same section child, mostly through its
 * AttributesNode. Each of them yields an empty sequence when the section or the attributes child
 * is missing. GridSDTVariables also filters out SDT variables that belong to another grid, so this
 * grid reports only its own.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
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
		[MethodImpl(MethodImplOptions.NoInlining)]
		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		[Category("Appearance")]
		[DefaultValue("K2BT_FreeStyleGrid")]
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.Free)]
		public ClassType Class
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<ClassType>("Class");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Class", value);
			}
		}

		[DefaultValue(false)]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public bool AutoGrow
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<bool>("AutoGrow");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("AutoGrow", value);
			}
		}

		[Category("Appearance")]
		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("InvisibleMode", value);
			}
		}

		[NodePropertyDefinition(Values = "{Always;On Action;Platform Default}")]
		[DefaultValue(ShowSelectorEnum.PlatformDefault)]
		public ShowSelectorEnum ShowSelector
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<ShowSelectorEnum>("ShowSelector");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("ShowSelector", value);
			}
		}

		[DefaultValue(SelectionTypeEnum.PlatformDefault)]
		[NodePropertyDefinition(Values = "{Platform Default;Auto deselect;Keep selection while executing;Keep until new selection}")]
		public SelectionTypeEnum SelectionType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<SelectionTypeEnum>("SelectionType");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("SelectionType", value);
			}
		}

		/// <summary>
		/// Returns an empty string when there is no FreeStyleSectionNode child, because the builder
		/// is never written to. Otherwise it emits three pieces in a fixed order: the BeginGrid
		/// output, the section layout, then EndGrid.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder stringBuilder = new StringBuilder();
			FreeStyleSectionNode freeStyleSectionNode = GetChildByType<FreeStyleSectionNode>();
			if (freeStyleSectionNode != null)
			{
				// Optional extras for BeginGrid: "collection" is set only for SDT grids and
				// "defaultAction" only when a default action is to be generated, so for a plain
				// grid with no default action the dictionary stays empty.
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				if (GridType == GridType_Enum.SDTGrid)
				{
					dictionary["collection"] = GetSDTCollection();
				}
				if (ShouldGenerateDefaultAction())
				{
					dictionary["defaultAction"] = GetEventNameFromId("DefaultAction");
				}
				stringBuilder.Append(SDLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), AutoGrow, Class, true, InvisibleMode, true, Page, ShowSelector, SelectionType, dictionary));
				// The section returns null when it has no AttributesNode; StringBuilder.Append
				// with a null string appends nothing, so the grid is still opened and closed, just
				// with no content.
				stringBuilder.Append(freeStyleSectionNode.GetLayout(s, layoutRoot));
				stringBuilder.Append(SDLayoutHelper.EndGrid());
			}
			return stringBuilder.ToString();
		}

		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				FreeStyleSectionNode childByType = GetChildByType<FreeStyleSectionNode>();
				if (childByType != null)
				{
					AttributesNode childByType2 = childByType.GetChildByType<AttributesNode>();
					if (childByType2 != null)
					{
						// Only direct VariableNode children of the attributes node are taken; the
						// cast lets the sequence be returned as IGridVariableNode.
						return childByType2.GetChildrenByType<VariableNode>().Select((VariableNode v) => (IGridVariableNode)v);
					}
				}
				return Enumerable.Empty<IGridVariableNode>();
			}
		}

		internal override IEnumerable<IGridAttributeNode> GridAttributes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				FreeStyleSectionNode childByType = GetChildByType<FreeStyleSectionNode>();
				if (childByType != null)
				{
					AttributesNode childByType2 = childByType.GetChildByType<AttributesNode>();
					if (childByType2 != null)
					{
						// Unlike GridVariables, this uses the path ".//Attribute", which in XPath
						// terms matches Attribute elements at any depth below the attributes node.
						return childByType2.SelectElements<IGridAttributeNode>(".//Attribute");
					}
				}
				return Enumerable.Empty<IGridAttributeNode>();
			}
		}

		internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Starts empty so that a missing section gives an empty collection without a
				// separate return path.
				IEnumerable<SDTVariableNode> enumerable = Enumerable.Empty<SDTVariableNode>();
				BaseCollection<IGridSDTVariableNode> baseCollection = new BaseCollection<IGridSDTVariableNode>();
				FreeStyleSectionNode childByType = GetChildByType<FreeStyleSectionNode>();
				if (childByType != null)
				{
					enumerable = childByType.SelectElements<SDTVariableNode>(".//SDTVariable");
				}
				foreach (SDTVariableNode item in enumerable)
				{
					// A variable is kept only if no Grid lies above it and the last FreeStyleGrid
					// in its ancestor selection is this node. Variables that belong to a different
					// free-style grid are therefore counted there, not here.
					if (item.SelectSingleElement("ancestor::Grid") == null && item.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
					{
						baseCollection.Add(item);
					}
				}
				return baseCollection;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
		}

		/// <summary>
		/// Fixed to false for this grid type, whatever the section contains.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool ContainsSelectionVariableInLayout()
		{
			return false;
		}
	}
}
