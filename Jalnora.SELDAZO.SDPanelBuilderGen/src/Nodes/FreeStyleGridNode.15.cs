/*
 * Generates the layout markup for a free-style grid and exposes the grid's content to the base
 * grid class. GetGridContentLayout wraps the layout of the FreeStyleSectionNode child between
 * SDLayoutHelper.BeginGrid and EndGrid, passing the node's own properties as grid settings.
 * GridVariables, GridAttributes and GridSDTVariables look up the same section child and read nodes
 * beneath it. Each property is read and written through the base GetPropertyValue and
 * SetPropertyValue under a string key. When there is no section child, the layout is an empty
 * string and the three sequences are empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Layout;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Main;
using Jalnora.SELDAZO.Common.CodeGeneration;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Types.TypeConverters;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Common.Collections;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleGrid",
		 false,
		 "LanviRa.Resources.Icons, FreeStyleGrid",
		 typeof(Icons),
		 InternalNameVisible = true,
		 InternalNameDescription = "ControlName",
		 CaptionProperties = "InternalName")]
	public class FreeStyleGridNode : BaseGridNode
	{
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		public FreeStyleGridNode(BaseDesignerNode parent,
										  FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}
		/// <summary>
		/// Stored under the key "Class"; the getter and setter keys must match, or a written value
		/// would not be read back.
		/// </summary>
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.DefaultValue("K2BT_FreeStyleGrid")]
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.IsPanelPlusSD)]
		public ClassType Class
		{
			[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<ClassType>("Class");
			}
			[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Class", value);
			}
		}
		[System.ComponentModel.Category("Appearance")]
		[NodePropertyDefinition]
		[System.ComponentModel.DefaultValue(false)]
		public bool AutoGrow
		{
			[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<bool>("AutoGrow");
			}
			[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("AutoGrow", value);
			}
		}
		[System.ComponentModel.Category("Appearance")]
		[NodePropertyDefinition]
		[System.ComponentModel.DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
			}
			[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("InvisibleMode", value);
			}
		}
		/// <summary>
		/// ShowSelector and SelectionType are passed unchanged to BeginGrid in
		/// GetGridContentLayout.
		/// </summary>
		[NodePropertyDefinition(Values = "{Always;On Action;Platform Default}")]
		[System.ComponentModel.DefaultValue(ShowSelectorEnum.PlatformDefault)]
		public ShowSelectorEnum ShowSelector
		{
			[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<ShowSelectorEnum>("ShowSelector");
			}
			[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ShowSelector", value);
			}
		}
		[NodePropertyDefinition(Values = "{Platform Default;Auto deselect;Keep selection while executing;Keep until new selection}")]
		[System.ComponentModel.DefaultValue(SelectionTypeEnum.PlatformDefault)]
		public SelectionTypeEnum SelectionType
		{
			[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.GetPropertyValue<SelectionTypeEnum>("SelectionType");
			}
			[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("SelectionType", value);
			}
		}

		/// <summary>
		/// The result is built in three appends: the grid opening, the section content, then the
		/// grid closing. If there is no section child, nothing is appended and "" is returned. If
		/// the section has no AttributesNode, section.GetLayout returns null, StringBuilder.Append
		/// adds nothing for a null string, and only the opening and closing are emitted.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder sb;
			FreeStyleSectionNode section;
			Dictionary<String, Object> sectionParms;

			sb = new StringBuilder();
			section = GetChildByType<FreeStyleSectionNode>();
			if (section != null)
			{
				// The dictionary holds only optional entries. "collection" is added only for SDT
				// grids and "defaultAction" only when ShouldGenerateDefaultAction is true, so a
				// plain grid without a default action passes an empty dictionary.
				sectionParms = new Dictionary<string, object>();
				if (GridType == GridType_Enum.SDTGrid)
					sectionParms["collection"] = GetSDTCollection();
				if (ShouldGenerateDefaultAction())
				{
					sectionParms["defaultAction"] =
						GetEventNameFromId("DefaultAction");
				}

				sb.Append(SDLayoutHelper.BeginGrid(
					GetControlNameFromId("Grid"),
					this.AutoGrow,
					this.Class,
					true,
					this.InvisibleMode,
					true,
					this.Page,
					this.ShowSelector,
					this.SelectionType,
					sectionParms));

				// Appending here, between BeginGrid and EndGrid, places the section's content
				// between the grid's opening and closing output.
				sb.Append(section.GetLayout(s, layoutRoot));
				sb.Append(SDLayoutHelper.EndGrid());
			}
			return sb.ToString();
		}

		/// <summary>
		/// Only direct VariableNode children of the section's AttributesNode are returned, cast to
		/// IGridVariableNode. The Select is deferred, so the cast runs only when the sequence is
		/// enumerated.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
				if (section != null)
				{
					AttributesNode atts = section.GetChildByType<AttributesNode>();
					if (atts != null)
					{
						return atts.GetChildrenByType<VariableNode>().Select(v => ((IGridVariableNode)v));
					}
				}
				return Enumerable.Empty<IGridVariableNode>();
			}
		}

		/// <summary>
		/// Unlike GridVariables, the ".//Attribute" query also matches Attribute elements at any
		/// depth below the AttributesNode. The "as" cast yields null for an element that does not
		/// implement IGridAttributeNode, rather than throwing.
		/// </summary>
		internal override IEnumerable<IGridAttributeNode> GridAttributes
		{
			[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
				if (section != null)
				{
					AttributesNode atts = section.GetChildByType<AttributesNode>();
					if (atts != null)
					{
						return atts.SelectElements(".//Attribute").Select(a => a as IGridAttributeNode);
					}
				}
				return Enumerable.Empty<IGridAttributeNode>();
			}
		}

		/// <summary>
		/// Searches the whole section subtree for SDTVariable elements and keeps a variable only
		/// when it has no Grid ancestor and the last element returned for ancestor::FreeStyleGrid
		/// is this node. Unlike the other two properties, the result is built eagerly into a
		/// collection.
		/// </summary>
		internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
		{
			[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Starts as an empty list, so when there is no section child the loop does not run
				// and an empty collection is returned.
				IEnumerable<BaseDesignerNode> sdtNodeList = new List<BaseDesignerNode>();
				BaseCollection<IGridSDTVariableNode> returnList = new BaseCollection<IGridSDTVariableNode>();
				FreeStyleSectionNode section = GetChildByType<FreeStyleSectionNode>();
				if (section != null)
					sdtNodeList = section.SelectElements(".//SDTVariable");

				foreach (SDTVariableNode nodeItem in sdtNodeList)
				{
					//skip SDT Variables located at grids (they will be treated by grids)
					if ((nodeItem.SelectSingleElement("ancestor::Grid") == null)
						&& nodeItem.SelectElements("ancestor::FreeStyleGrid").Last() == this)
					{
						returnList.Add((IGridSDTVariableNode)nodeItem);
					}
				}
				return returnList;
			}
		}


		/// <summary>
		/// This override appends nothing, so the StringBuilder is left unchanged for free-style
		/// grids.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
		}

		/// <summary>
		/// Always reports that no selection variable is present in the layout.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool ContainsSelectionVariableInLayout()
		{
			return false;
		}
	}
}
