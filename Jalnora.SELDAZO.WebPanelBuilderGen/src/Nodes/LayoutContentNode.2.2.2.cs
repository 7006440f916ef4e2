/*
 * Supplies the method and data provider side of a layout content node. Dynamic methods come from
 * the parent grid when the node sits in a BaseGridNode, and from the node's own LayoutContent
 * section otherwise. Form dependencies turn the collected attribute keys into internal names and
 * record them for the data provider. The keys come from usedAttsKeys, which the Variables getter
 * fills for layout content definitions, so those variables must be enumerated before dependencies
 * are inferred. Which branch runs depends on the layout definition kind, and kinds other than the
 * two handled add nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.UI.Framework.Properties;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator.DataflowImageProcessorGen;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.DataProvider;
using Jalnora.SELDAZO.Common.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Properties.Grid;
using Jalnora.SELDAZO.ObjectDesigner.Properties.Edit;
using Artech.Architecture.UI.Framework.Services;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public partial class LayoutContentNode
	{
		/// <summary>
		/// Writes the class descriptor's user defined value onto this node before choosing where
		/// the methods come from.
		/// </summary>
		public IEnumerable<MethodDefinition> GetDynamicMethods()
		{
			GenexusClassPropertyDescriptor classProperty = new GenexusClassPropertyDescriptor();
			classProperty.SetValue(this, classProperty.UserDefinedValue);
			return (this.Parent as BaseGridNode) != null ?
				(this.Parent as BaseGridNode).GetMethodsVisibleInSection(GridSectionType.LayoutContent) :
				this.GetMethodsVisibleInSection(LayoutContentSectionType.LayoutContent);
		}

		/// <summary>
		/// Only the Declaration section gets a method, a single InitializeMethod bound to this
		/// node. Every other section gets an empty array.
		/// </summary>
		public IEnumerable<MethodDefinition> GetMethods(MethodDefinitionType section)
		{
			if (section == MethodDefinitionType.Declaration)
				return new MethodDefinition[] { new InitializeMethod(this) };
			else 
				return new MethodDefinition[0];
		}

		public override void InferAndSetFormDependencies()
		{
			// Base dependencies are set first, and the data provider entries below are added on
			// top of them.
			base.InferAndSetFormDependencies();

			LayoutDefinitionBaseNode layoutDefinition = GetLayoutDefinitionNode();

			if (layoutDefinition is LayoutDefinitionForLayoutContentNode)
			{
				// Each stored key is looked up in the resolved knowledge base and reduced to the
				// internal name of its object.
				List<string> usedAttributes =
					usedAttsKeys.Select<EntityKey, string>(key =>
						{ return KnowledgeBase.ResolveKB().GetObject(key).GetPropertyValue<string>(Properties.OBJECT_INFO.INTERNALNAME_PROPERTY.Name); })
						.ToList<string>();

				string attribs = DataProvider.GetAttributesStringFromList(usedAttributes);

				// An empty attribute string means no attributes were used, so no entry is added.
				if (!attribs.Equals(""))
					InfoBelongingToDataProvider.Add(CommonConstants.CommonNodeTypes.AttributeVar.ToString(), attribs);
			}
			else if (layoutDefinition is TextBtitionalNode)
			{
				List<string> usedTextBlocks =
					usedAttsKeys.Select<EntityKey, string>(key =>
					{ return KnowledgeBase.ResolveKB().GetObject(key).GetPropertyValue<string>(Properties.OBJECT_INFO.INTERNALNAME_PROPERTY.Name); })
						.ToList<string>();

				// Text blocks are stored as the list itself, and only when there is at least one.
				if (!usedTextBlocks.Count.Equals(0))
					InfoBelongingToDataProvider.Add(CommonConstants.KWCommonNodeTypes.Text.ToString(), usedTextBlocks);
			}
		}

		/// <summary>
		/// Passes gridSource true so that a static grid without rows gets no action content. Any
		/// other definition kind leaves the children untouched.
		/// </summary>
		public void GenerateVariableNodesForLayoutSlots()
		{
			LayoutDefinitionBaseNode layoutDefinition = this.GetLayoutDefinitionNode();

			if (layoutDefinition is LayoutDefinitionForLayoutContentNode)
			{
				generateVariablesClass(layoutDefinition as LayoutDefinitionForLayoutContentNode, true);
			}
			else if (layoutDefinition is TextBtitionalNode)
			{
				generateVariablesTextBlockClass(layoutDefinition as TextBtitionalNode);
			}
		}
	};

}
