using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Xml.XPath;

using Jalnora.Architecture.BL.Framework.Model;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework.Destinations;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.SELDAZO.ObjectDesigner.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	/// <summary>
	/// Implementation of the designer node.
	/// </summary>
	[DebuggerDisplay("InternalName={_Id}")]
	public abstract partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable
	{

		/// <summary>
		/// Gets an enumerator of the child node types that are contained inside this designer node.
		/// </summary>
		public IEnumerable<ChildDefinitionAttribute> ChildDefinitionAttributes
		{
			get
			{
				// The iterator is lazy, so the node info is fetched again on each step and on each
				// new enumeration, reflecting the current child types.
				foreach (Type nodeType in GetChildTypes())
				{
					// The lookup is keyed by this node's runtime type, so a subclass gets its own
					// child definitions; the indexer is assumed to hold an entry for every type
					// that GetChildTypes returns.
					ChildDefinitionAttribute info = ((BaseDesignerNodeTypeInfo)FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[nodeType];
					yield return info;
				}
			}
		}

		/// <summary>
		/// Gets an enumerator of the support child node types that are contained inside this designer node.
		/// </summary>
		public IEnumerable<ChildDefinitionAttribute> SupportChildDefinitionAttributes
		{
			get
			{
				foreach (Type nodeType in GetSupportChildsTypes())
				{
					// Support child types are looked up in the same ChildDefinitionAttributes
					// table as regular child types, so both must be registered there.
					ChildDefinitionAttribute info = ((BaseDesignerNodeTypeInfo)FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[nodeType];
					yield return info;
				}
			}
		}

		/// <summary>
		/// Gets an enumerator of the optional child node types that are not yet contained inside this designer node.
		/// </summary>
		public IEnumerable<ChildDefinitionAttribute> OptionalChildDefinitionAttributes
		{
			get
			{
				foreach (Type nodeType in GetChildTypes())
				{
					ChildDefinitionAttribute info = ((BaseDesignerNodeTypeInfo)FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[nodeType];
					// A child type is offered only when it is optional and not yet present.
					// Required or already added types are skipped, so the list shrinks as children
					// are added.
					if (info.Optional && !HasChildNodeType(nodeType))
						yield return info;
				}
			}
		}
	}
}
