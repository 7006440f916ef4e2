/*
 * Defines the designer node for a free-style grid. Its appearance and selection properties are
 * stored through GetPropertyValue and SetPropertyValue under their own names. It builds the grid's
 * layout text by wrapping the layout of its FreeStyleSectionNode child between
 * SDLayoutHelper.BeginGrid and EndGrid. It also lists the variables, attributes and SDT variables
 * found under that section. If the section child is absent, the layout is an empty string and
 * every listing is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

// SDK Headers
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Attributes;
using Artech.Architecture.UI.Framework.ObjectDesigner;
using Artech.Architecture.UI.Framework.PropertyGrid;
using Artech.Architecture.UI.Framework.Export;
using Artech.Architecture.UI.Framework.Tabs;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Editable;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Actions;
using Artech.Genexus.Common.Objects.Panel;
using Artech.Genexus.Common.Parts.Layout;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Editable;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common.Layouts;
using Jalnora.SELDAZO.Common.Service;
using Jalnora.SELDAZO.Common.Types;
using Artech.Udm.Framework;
using Artech.Common.Collections;
using Artech.Common.Framework.Selection;
using System.ComponentModel;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Xml;
using System.Windows.Forms;
using LanviRa.ErrorMessages;
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	public class FreeStyleGridNode : BaseGridNode
	{

		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{ }


		[NodePropertyDefinition, BaseClassType(BaseClassTypesEnum.Grid), DefaultValue("K2BT_FreeStyleGrid"), Category("Appearance")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		[NodePropertyDefinition, DefaultValue(false), Category("Appearance")]
		public bool AutoGrow
		{
			get { return GetPropertyValue<bool>("AutoGrow"); }
			set { SetPropertyValue("AutoGrow", value); }
		}

		[NodePropertyDefinition, DefaultValue(InvisibleModeEnum.KeepSpace), Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		[NodePropertyDefinition(Values = "{Always;On Action;Platform Default}"), DefaultValue(ShowSelectorEnum.PlatformDefault)]
		public ShowSelectorEnum ShowSelector
		{
			get { return GetPropertyValue<ShowSelectorEnum>("ShowSelector"); }
			set { SetPropertyValue("ShowSelector", value); }
		}

		[NodePropertyDefinition(Values = "{Platform Default;Auto deselect;Keep selection while executing;Keep until new selection}"), DefaultValue(SelectionTypeEnum.PlatformDefault)]
		public SelectionTypeEnum SelectionType
		{
			get { return GetPropertyValue<SelectionTypeEnum>("SelectionType"); }
			set { SetPropertyValue("SelectionType", value); }
		}

		/// <summary>
		/// Returns an empty string when there is no FreeStyleSectionNode child, so nothing about
		/// the grid is emitted at all.
		/// </summary>
		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();

			FreeStyleSectionNode attributes = GetChildByType<FreeStyleSectionNode>();
			if (attributes != null)
			{
				// Optional settings for BeginGrid. A key is added only when its case applies, so
				// the other grid kinds never receive "collection" and no "defaultAction" appears
				// unless ShouldGenerateDefaultAction agrees.
				Dictionary<string, object> extraProps = new Dictionary<string, object>();

				if (GridType == GridType_Enum.SDTGrid)
				{
					extraProps["collection"] = GetSDTCollection();
				}

				if (ShouldGenerateDefaultAction())
					extraProps["defaultAction"] = GetEventNameFromId("DefaultAction");

				// Passes this node's own property values (AutoGrow, Class, InvisibleMode,
				// ShowSelector, SelectionType) together with the inherited Page. BeginGrid output
				// must come before the section content and EndGrid after it.
				sb.Append(SDLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), AutoGrow, Class, true, InvisibleMode, true, Page, ShowSelector, SelectionType, extraProps));

				// The section returns null when it has no AttributesNode. StringBuilder.Append
				// ignores a null string, so the result is then just the begin and end markup.
				sb.Append(attributes.GetLayout(s, layoutRoot));

				sb.Append(SDLayoutHelper.EndGrid());
			}

			return sb.ToString();
		}

		/// <summary>
		/// Takes only the VariableNode children returned by GetChildrenByType on the section's
		/// AttributesNode. The Select simply re-types each one as IGridVariableNode.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			get
			{
				FreeStyleSectionNode attsNode = GetChildByType<FreeStyleSectionNode>();
				if (attsNode != null)
				{
					AttributesNode attributesNode = attsNode.GetChildByType<AttributesNode>();
					if (attributesNode != null)
					{
						return (attributesNode.GetChildrenByType<VariableNode>()).Select<VariableNode, IGridVariableNode>((v) => v);
					}
				}
				return Enumerable.Empty<IGridVariableNode>();
			}
		}

		internal override IEnumerable<IGridAttributeNode> GridAttributes
		{
			get
			{
				FreeStyleSectionNode attsNode = GetChildByType<FreeStyleSectionNode>();
				if (attsNode != null)
				{
					AttributesNode attributesNode = attsNode.GetChildByType<AttributesNode>();
					if (attributesNode != null)
					{
						// The ".//Attribute" path searches descendants at any depth below the
						// AttributesNode, not just its direct children.
						return attributesNode.SelectElements<IGridAttributeNode>(".//Attribute");
					}
				}
				return Enumerable.Empty<IGridAttributeNode>();
			}
		}


		internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				// Starts from every SDTVariable anywhere under the section and then filters that
				// list. It is empty when there is no section.
				IEnumerable<SDTVariableNode> sdts = Enumerable.Empty<SDTVariableNode>();
				BaseCollection<IGridSDTVariableNode> variables = new BaseCollection<IGridSDTVariableNode>();
				FreeStyleSectionNode attsNode = GetChildByType<FreeStyleSectionNode>();
				if (attsNode != null)
				{
					sdts = attsNode.SelectElements<SDTVariableNode>(".//SDTVariable");
				}
				foreach (SDTVariableNode v in sdts)
				{
					// Keeps a variable only if two things hold. It has no Grid ancestor. The last
					// element returned for its FreeStyleGrid ancestors is this very node, compared
					// by reference.
					if (v.SelectSingleElement("ancestor::Grid") == null &&
						(object)v.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last<FreeStyleGridNode>() == (object)this)
					{
						variables.Add(v);
					}
				}
				return variables;
			}
		}

		/// <summary>
		/// A free-style grid adds nothing to the load code.
		/// </summary>
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
		}

		/// <summary>
		/// Always reports that no selection variable is in the layout, whatever the content.
		/// </summary>
		protected override bool ContainsSelectionVariableInLayout()
		{
			return false;
		}
	}
}
