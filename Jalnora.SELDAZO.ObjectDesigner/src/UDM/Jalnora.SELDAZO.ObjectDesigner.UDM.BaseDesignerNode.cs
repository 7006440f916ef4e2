/*
 * Maps a node's child types to their child definition attributes, which are read from the type
 * info the generator manager holds for the node's runtime type. Each method is a lazy iterator, so
 * the types and lookups are read only while a caller enumerates the result. One variant yields
 * only required definitions that have no child yet.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.XPath;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	/// <summary>
	/// Base Class for the Nodes.
	/// </summary>
	[DebuggerDisplay("InternalName={_Id}")]
	public abstract partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable, Common.CodeParseHelper.IMethodNode
	{
		IEnumerable<ChildDefinitionAttribute> IBaseDesignerNode.GetChildDefinitions()
		{
			foreach (Type childType in this.GetChildTypes())
			{
				BaseDesignerNodeTypeInfo nt = (BaseDesignerNodeTypeInfo)((IGeneratorManager)FormDesignerPart.GeneratorManager).GetNodeInfo(this.GetType());
				yield return nt.ChildDefinitionAttributes[childType];
			}
			yield break;
		}

		protected IEnumerable<ChildDefinitionAttribute> GetMissingRequiredChildDefinitions()
		{
			foreach (Type childType in this.GetChildTypes())
			{
				BaseDesignerNodeTypeInfo nt = (BaseDesignerNodeTypeInfo)((IGeneratorManager)FormDesignerPart.GeneratorManager).GetNodeInfo(this.GetType());
				ChildDefinitionAttribute childDefinition = nt.ChildDefinitionAttributes[childType];
				// A definition is reported only when it is not optional and HasChildNodeType finds
				// no existing child of that type.
				if (!childDefinition.Optional && !this.HasChildNodeType(childType))
				{
					yield return childDefinition;
				}
			}
		}

		/// <summary>
		/// Uses the same lookup as the child definitions above, but walks GetSupportChildsTypes
		/// instead of GetChildTypes.
		/// </summary>
		IEnumerable<ChildDefinitionAttribute> IBaseDesignerNode.GetSupportChildsdefinions()
		{
			foreach (Type childType in this.GetSupportChildsTypes())
			{
				BaseDesignerNodeTypeInfo nt = (BaseDesignerNodeTypeInfo)((IGeneratorManager)FormDesignerPart.GeneratorManager).GetNodeInfo(this.GetType());
				yield return nt.ChildDefinitionAttributes[childType];
			}
			yield break;
		}
	}
}
