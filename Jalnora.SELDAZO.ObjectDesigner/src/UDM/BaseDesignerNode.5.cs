/*
 * Maps this node's child types to their child definitions, taken from the generator manager's type
 * info for the node's runtime type. One iterator covers every child type, one keeps only required
 * children not yet present, and one covers the support child types. All three are lazy, so the
 * lookups happen only as the caller enumerates.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	public abstract partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable, IMethodNode
	{
		#region Get children definition
		private IEnumerable<ChildDefinitionAttribute> GetComposedNodesDefinition()
		{
			foreach (Type childType in this.GetChildTypes())
			{
				// The cast requires FormDesignerPart to be a FormDesignerPart instance; otherwise
				// it throws on the first enumeration step.
				IGeneratorManager generatorManager = ((FormDesignerPart) this.FormDesignerPart).GeneratorManager;
				BaseDesignerNodeTypeInfo info = generatorManager.GetNodeInfo(this.GetType());
				yield return info.ChildDefinitionAttributes[childType];
			}
		}

		private IEnumerable<ChildDefinitionAttribute> GetMissingRequiredChildDefinitions()
		{
			foreach (Type childType in this.GetChildTypes())
			{
				IGeneratorManager generatorManager = ((FormDesignerPart) this.FormDesignerPart).GeneratorManager;
				BaseDesignerNodeTypeInfo info = generatorManager.GetNodeInfo(this.GetType());
				ChildDefinitionAttribute childDefinition = info.ChildDefinitionAttributes[childType];
				// For example, a required child type with no existing child node is yielded, while
				// an optional one is skipped even when absent.
				if (childDefinition.Optional || this.HasChildNodeType(childType))
					continue;
				yield return childDefinition;
			}
		}

		/// <summary>
		/// Same lookup as GetComposedNodesDefinition, but the keys come from GetSupportChildsTypes.
		/// </summary>
		private IEnumerable<ChildDefinitionAttribute> GetSupportChildsDefinitions()
		{
			foreach (Type childType in this.GetSupportChildsTypes())
			{
				IGeneratorManager generatorManager = ((FormDesignerPart) this.FormDesignerPart).GeneratorManager;
				BaseDesignerNodeTypeInfo info = generatorManager.GetNodeInfo(this.GetType());
				yield return info.ChildDefinitionAttributes[childType];
			}
		}
		#endregion
	}
}
