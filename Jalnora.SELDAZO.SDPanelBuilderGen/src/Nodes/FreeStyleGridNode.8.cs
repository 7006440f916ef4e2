/*
 * Defines two designer nodes for a free-style grid. FreeStyleSectionNode builds an AttributesNode
 * child from candidate attributes and passes layout requests on to that child. FreeStyleGridNode
 * keeps its appearance and selection settings as named node properties and builds its layout by
 * wrapping the section's layout between SDLayoutHelper.BeginGrid and EndGrid. The grid also
 * collects the variables, attributes and SDT variables found under its section, so the section
 * must hold an AttributesNode for most of them to be found.
 */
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
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("FreeStyleSection", false, "LanviRa.Resources.Icons, Layout", typeof(Icons), InternalNameVisible = false)]
	internal class FreeStyleSectionNode : BaseDesignerNode
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Returns null when the section has no AttributesNode child; GetGridContentLayout
			// appends that null to a StringBuilder, which adds nothing.
			AttributesNode attributesNode = base.GetChildByType<AttributesNode>();
			if (attributesNode != null)
			{
				return attributesNode.GetLayout(s, layoutRoot);
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void InferGridContentFromAttributes(List<AbstractAttribute> candidateAttributes, bool useAttributes)
		{
			// A null or empty list adds no AttributesNode at all. Otherwise the new node is filled
			// completely before it is attached to this section.
			if (candidateAttributes != null && candidateAttributes.Count > 0)
			{
				AttributesNode attributesNode = new AttributesNode(this, base.FormDesignerPart);
				foreach (AbstractAttribute candidateAttribute in candidateAttributes)
				{
					AddAttribute(candidateAttribute, attributesNode, useAttributes);
				}
				AddNewChild(attributesNode);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddAttribute(AbstractAttribute att, AttributesNode atts, bool useAttributes)
		{
			// The order of the checks decides the node kind. If the parent grid has an SDT, every
			// candidate becomes an SDTVariableNode whatever useAttributes says. If not,
			// useAttributes false gives a VariableNode. Otherwise only candidates based on an
			// Attribute get an AttributeNode. For example, useAttributes true with BasedOn of
			// another kind adds nothing for that candidate.
			if ((base.Parent as BaseGridNode)?.GridSDT != null)
			{
				SDTVariableNode sDTVariableNode = new SDTVariableNode(atts, atts.FormDesignerPart);
				sDTVariableNode.SDT = (base.Parent as BaseGridNode)?.GridSDT;
				sDTVariableNode.CandidateInternalName = att.CandidateInternalName;
				sDTVariableNode.Field = att.Field;
				atts.AddNewChild(sDTVariableNode);
			}
			else if (!useAttributes)
			{
				VariableNode variableNode = new VariableNode(atts, atts.FormDesignerPart);
				variableNode.BasedOn = att.BasedOn;
				variableNode.Visible = att.VisibleDefault;
				variableNode.CandidateInternalName = att.CandidateInternalName;
				atts.AddNewChild(variableNode);
			}
			else if (att.BasedOn.BasedOn == BasedOnType.Attribute)
			{
				AttributeNode attributeNode = new AttributeNode(atts, atts.FormDesignerPart);
				// Refers to the knowledge-base object through the key of the candidate's BasedOn.
				attributeNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
				attributeNode.Visible = att.VisibleDefault;
				attributeNode.CandidateInternalName = att.CandidateInternalName;
				atts.AddNewChild(attributeNode);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 20120;
		}
	}
	[NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	public class FreeStyleGridNode : BaseGridNode
	{
		[BaseClassTypeAttribute(BaseClassTypesEnum.FreeStyleGrid)]
		[Category("Appearance")]
		[NodePropertyDefinition]
		[DefaultValue("K2BT_FreeStyleGrid")]
		public ClassType Class
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Each property is read and written through its string name, so the name passed to
				// GetPropertyValue must match the one passed to SetPropertyValue.
				return GetPropertyValue<ClassType>("Class");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Class", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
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

		[NodePropertyDefinition]
		[Category("Appearance")]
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

		[DefaultValue(ShowSelectorEnum.PlatformDefault)]
		[NodePropertyDefinition(Values = "{Always;On Action;Platform Default}")]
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// When there is no FreeStyleSectionNode child, the builder stays empty and the method
			// returns an empty string.
			StringBuilder stringBuilder = new StringBuilder();
			FreeStyleSectionNode childByType = GetChildByType<FreeStyleSectionNode>();
			if (childByType != null)
			{
				// Holds only the optional grid settings. "collection" is added for SDT grids and
				// "defaultAction" only when ShouldGenerateDefaultAction allows it; in all other
				// cases BeginGrid gets an empty dictionary.
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				if (GridType == GridType_Enum.SDTGrid)
				{
					dictionary["collection"] = GetSDTCollection();
				}
				if (ShouldGenerateDefaultAction())
				{
					dictionary["defaultAction"] = GetEventNameFromId("DefaultAction");
				}
				// Appends in the order begin, section content, end, so the section layout sits
				// inside the grid markup.
				stringBuilder.Append(SDLayoutHelper.BeginGrid(GetControlNameFromId("Grid"), AutoGrow, Class, true, InvisibleMode, true, Page, ShowSelector, SelectionType, dictionary));
				stringBuilder.Append(childByType.GetLayout(s, layoutRoot));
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
					AttributesNode attributesNode = childByType.GetChildByType<AttributesNode>();
					if (attributesNode != null)
					{
						// Exposes the VariableNode children of the section's attributes node, cast
						// to the grid interface. It returns an empty sequence when the section or
						// its attributes node is absent.
						return attributesNode.GetChildrenByType<VariableNode>().Select((VariableNode v) => (IGridVariableNode)v);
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
					AttributesNode attributesNode = childByType.GetChildByType<AttributesNode>();
					if (attributesNode != null)
					{
						// Unlike GridVariables, this uses the ".//Attribute" selection, which
						// matches Attribute elements at any depth below the attributes node.
						return attributesNode.SelectElements<IGridAttributeNode>(".//Attribute");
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
				// Starts empty so the loop below simply does nothing when the grid has no section.
				IEnumerable<SDTVariableNode> enumerable = Enumerable.Empty<SDTVariableNode>();
				BaseCollection<IGridSDTVariableNode> baseCollection = new BaseCollection<IGridSDTVariableNode>();
				FreeStyleSectionNode childByType = GetChildByType<FreeStyleSectionNode>();
				if (childByType != null)
				{
					enumerable = childByType.SelectElements<SDTVariableNode>(".//SDTVariable");
				}
				foreach (SDTVariableNode item in enumerable)
				{
					// Keeps a variable only when no Grid ancestor is found and the last
					// FreeStyleGrid ancestor returned is this node. This leaves SDT variables
					// under another grid out of this grid's list. The object casts force a
					// reference comparison.
					if ((object)item.SelectSingleElement("ancestor::Grid") == null && (object)item.SelectElements<FreeStyleGridNode>("ancestor::FreeStyleGrid").Last() == this)
					{
						baseCollection.Add(item);
					}
				}
				// A new collection is built on every read, so callers get a fresh list each time.
				return baseCollection;
			}
		}

		/// <summary>
		/// Adds no load code to sb for this node type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
		}

		/// <summary>
		/// Reports to the base class that this layout holds no selection variable.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool ContainsSelectionVariableInLayout()
		{
			return false;
		}
	}
}
