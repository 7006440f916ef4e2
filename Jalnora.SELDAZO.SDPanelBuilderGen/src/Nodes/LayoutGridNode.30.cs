/*
 * Builds a grid designer node whose content comes from a LayoutContentNode child instead of its
 * own columns. That child is looked up again on every call. GetGridContentLayout delegates to it
 * and throws when it is absent, while the navigation lists and the load code come out empty. The
 * variable, attribute and SDT lists each keep only layout variables whose slot maps to a layout
 * definition element marked UseInGridNavigation. Orders are offered only for grids of type
 * WithBaseTable, and a selection variable is always reported as absent.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using System;
using System.Collections.Generic;
using System.Linq;
using LanviRa.Resources;
using System.Text;
using System.Xml;
using System.Runtime.CompilerServices;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutGrid", false, "LanviRa.Resources.Icons, LayoutGrid", typeof(Icons), InternalNameVisible = true,
	 InternalNameDescription = "Name", CaptionProperties = "InternalName"
	)]
	internal class LayoutGridNode : BaseGridNode
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public LayoutGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// A null or empty InternalName falls back to the base caption, so the node never
				// shows a blank label.
				if (string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				return InternalName;
			}
		}

		/// <summary>
		/// For WithBaseTable the base list is returned as is; every other grid type gets the same
		/// list with OrdersNode removed, evaluated lazily.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IEnumerable<System.Type> GetSupportChildsTypes()
		{
			// Load supported child types for Layout Grid
			if (GridType == GridType_Enum.WithBaseTable)
				return base.GetSupportChildsTypes();

			// Orders not supported
			return base.GetSupportChildsTypes().Where(t => t != typeof(OrdersNode));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetGridContentLayout(LayoutSize s, XmlNode layoutRoot)
		{
            LayoutContentNode content = GetChildByType<LayoutContentNode>();
            if (content != null)
				return content.GetGridLayout(s, layoutRoot);

            // The message includes InternalCaption, so the user sees the grid's name, or the base
            // caption when the grid has no name.
            throw new SDPanelDesignerException(string.Format(Messages.PELRETECLayoutGridMustIncludeContentNode, this.InternalCaption));
		}

		/// <summary>
		/// The iterator runs on each enumeration, so results reflect the current children; with no
		/// content child it yields nothing.
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GridVariables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				LayoutContentNode content = GetChildByType<LayoutContentNode>();
				if (content != null)
				{
					var uiElements = content.GetLayoutDefinitionUIElements();

					foreach (LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
						{
							// The layout variable is matched to a definition element whose
							// InternalName equals its LayoutSlotName; the first match is cast to
							// LayoutDefinitionVariableNode.
							var variable = (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							// Variables whose slot has no matching element, or whose element is
							// not flagged for grid navigation, are dropped.
							if (variable != null && variable.UseInGridNavigation)
								yield return node;
						}
					}
				}
			}
		}

        /// <summary>
        /// Same matching as GridVariables, but only for variables whose source is Attribute.
        /// </summary>
        internal override IEnumerable<IGridAttributeNode> GridAttributes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				LayoutContentNode content = GetChildByType<LayoutContentNode>();
				if (content != null)
				{
					var uiElements = content.GetLayoutDefinitionUIElements();

					foreach (LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
					{
						if (node.Source == DynamicLayoutVariableSourceEnum.Attribute)
						{
							var variable = (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
							if (variable != null && variable.UseInGridNavigation)
								yield return node;
						}
					}
				}
			}
		}

        internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
                // Unlike the two iterators above, this getter fills a collection eagerly and casts
                // each kept node to IGridSDTVariableNode.
                var sdts = new BaseCollection<IGridSDTVariableNode>();
                LayoutContentNode content = GetChildByType<LayoutContentNode>();
                if (content != null)
                {
                    var uiElements = content.GetLayoutDefinitionUIElements();

                    foreach (LayoutVariableNode node in content.GetChildrenByType<LayoutVariableNode>())
                    {
                        if (node.Source == DynamicLayoutVariableSourceEnum.SDT)
                        {
                            var variable = (LayoutDefinitionVariableNode)uiElements.Children.FirstOrDefault(n => n.InternalName == node.LayoutSlotName);
                            if (variable != null && variable.UseInGridNavigation)
                            {
                                sdts.Add((IGridSDTVariableNode)node);
                            }
                        }
                    }
                }
				return sdts;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			LayoutContentNode layoutContent = GetChildByType<LayoutContentNode>();

			if (layoutContent != null)
			{
				string code = layoutContent.GetStandardMethodSource("Load");

				// A source that is empty or only whitespace adds nothing, so no empty marker block
				// is written.
				if (!string.IsNullOrEmpty(code.Trim()))
				{
					sb.AppendLine();
					// Start and end marker lines carry the layout's name from the model, so the
					// inherited Load code can be found in the generated output.
					sb.AppendLine(string.Format("//+ Code inherited form layout {0} start", layoutContent.DynamicLayout.GetName(this.FormDesignerPart.Model)));
					sb.AppendLine(code);
					sb.AppendLine(string.Format("//- Code inherited form layout {0} end", layoutContent.DynamicLayout.GetName(this.FormDesignerPart.Model)));
				}
            }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool ContainsSelectionVariableInLayout()
		{
			// Layout Grids doesn't allow Selection variable
			return false;
		}
	}
}
