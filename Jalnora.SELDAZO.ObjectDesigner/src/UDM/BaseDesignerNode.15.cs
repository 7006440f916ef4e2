/*
 * Yields the child definition attributes that apply to a node, by mapping each child type to its
 * attribute in the type info that the generator manager holds for the node's runtime type. All
 * three properties are lazy iterators, so nothing, including the FormDesignerPart lookup, runs
 * until a caller enumerates them.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using System.Xml.XPath;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	[System.Diagnostics.DebuggerDisplay("InternalName={_Id}")]
	public abstract partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable, IMethodNode
	{
		public IEnumerable<ChildDefinitionAttribute> SupportChilds
		{
			get
			{
				foreach (Type type in this.GetSupportChildsTypes())
				{
					BaseDesignerNodeTypeInfo nodeInfo;
					// The type info is fetched again for each child type, keyed on the node's own
					// runtime type rather than the child's.
					nodeInfo = (BaseDesignerNodeTypeInfo)this.FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType());
					yield return nodeInfo.ChildDefinitionAttributes[type];
				}
				yield break;
			}
		}

		/// <summary>
		/// Same lookup as SupportChilds, but over the types from GetChildTypes.
		/// </summary>
		public IEnumerable<ChildDefinitionAttribute> Childs
		{
			get
			{
				foreach (Type childNodeType in this.GetChildTypes())
				{
					BaseDesignerNodeTypeInfo nodeInfo;
					nodeInfo = (BaseDesignerNodeTypeInfo)this.FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType());
					yield return nodeInfo.ChildDefinitionAttributes[childNodeType];
				}
				yield break;
			}
		}

		public IEnumerable<ChildDefinitionAttribute> MissingRequiredChilds
		{
			get
			{
				foreach (Type childNodeType in this.GetChildTypes())
				{
					BaseDesignerNodeTypeInfo nodeInfo;
					nodeInfo = (BaseDesignerNodeTypeInfo)this.FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType());
					var child = nodeInfo.ChildDefinitionAttributes[childNodeType];
					// A child is reported only when it is not optional and the node has no child
					// of that type yet, so an empty result means every required child exists.
					if (!child.Optional && !this.HasChildNodeType(childNodeType))
					{
						yield return child;
					}
				}
				yield break;
			}
		}
	}
}
