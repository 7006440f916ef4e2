/*
 * Exposes a node's child definitions by mapping child types to ChildDefinitionAttribute entries.
 * Each entry comes from the type info that FormDesignerPart.GeneratorManager holds for the node's
 * runtime type. All three methods are lazy iterators, so nothing is looked up until the result is
 * enumerated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.XPath;
using LanviRa.Utils.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.Constants;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.Common.Framework.Navigation;
using Jalnora.Common.Framework.Properties;
using Jalnora.Genexus.Common.Objects.KBModel;
using Jalnora.Architecture.Common.Diagram.Model;
using Jalnora.SELDAZO.Common.Migration;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	[DebuggerDisplay("InternalName={_Id}")]
	public abstract partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable, IMethodNode
	{
		/// <summary>
		/// Yields one definition per type from GetChildTypes, in that order. Because it is
		/// deferred, FormDesignerPart must be available when the caller enumerates, not merely when
		/// it calls.
		/// </summary>
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Interop.ChildDefinitionAttribute> GetChildDefinitions()
		{
			foreach (Type childType in this.GetChildTypes())
			{
				// The type-info lookup and cast repeat for every child type. A node info that is
				// not a BaseDesignerNodeTypeInfo fails here with an invalid cast.
				yield return ((Jalnora.SELDAZO.ObjectDesigner.Managers.BaseDesignerNodeTypeInfo)this.FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[childType];
			}
			yield break;
		}
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Interop.ChildDefinitionAttribute> GetMissingRequiredChildDefinitions()
		{
			foreach (Type childType in this.GetChildTypes())
			{
				Jalnora.SELDAZO.ObjectDesigner.Interop.ChildDefinitionAttribute childDefinitionAttribute = ((Jalnora.SELDAZO.ObjectDesigner.Managers.BaseDesignerNodeTypeInfo)this.FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[childType];
				// A required definition whose child type is not yet present is yielded. Optional
				// definitions are never yielded, whether present or not.
				if (!childDefinitionAttribute.Optional && !this.HasChildNodeType(childType))
				{
					yield return childDefinitionAttribute;
				}
			}
			yield break;
		}
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Interop.ChildDefinitionAttribute> GetSupportedChildDefinitions()
		{
			// Draws from GetSupportChildsTypes rather than GetChildTypes.
			foreach (Type childType in this.GetSupportChildsTypes())
			{
				yield return ((Jalnora.SELDAZO.ObjectDesigner.Managers.BaseDesignerNodeTypeInfo)this.FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[childType];
			}
			yield break;
		}
	}
}
