/*
 * Turns child node types into the child definition attributes recorded for this node's runtime
 * type in the generator manager's node info. Two iterators walk GetChildTypes and one walks
 * GetSupportChildsTypes. All three are lazy, so the type list and the lookups are read only when
 * the result is enumerated, and again on each new enumeration.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using Artech.Architecture.BL.Framework;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using GarmeLin.Wwd;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using LanviRa.SqlParsing;
using System;
using System.Xml.XPath;
using Artech.Genexus.Common.Parts.Attribute;
using Artech.Genexus.Common.Entities;
using System.Diagnostics;
using Artech.FrameworkEx.Common.Nodes;
using Artech.FrameworkEx.Common.Properties;
using Artech.Genexus.Common.Parts.UserControl;
using Artech.Genexus.Common.EventDispatcher;
using Jalnora.SELDAZO.Common.SDT;
using LanviRa.DataProvider;
using Artech.FrameworkEx.PackagesPatterns.Entities.Properties;
using Artech.Core.Common;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.DataProvider;
using GarmeLin.Wwd.NodesExceptions;

#nullable enable

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	#region BaseDesignerNode
	[DebuggerDisplay("InternalName={_Id}")]
	public abstract partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable, Jalnora.SELDAZO.Common.CodeParseHelper.IMethodNode
	{
		public IEnumerable<ChildDefinitionAttribute> GetChildDefinitions()
		{
			foreach (Type type in GetChildTypes())
			{
				// The node info is fetched and cast again on every pass of the loop, then indexed
				// by the child type to get that type's definition.
				ChildDefinitionAttribute childDefinitionAttribute = ((BaseDesignerNodeTypeInfo)FormDesignerPart.GeneratorManager.GetNodeInfo(GetType())).ChildDefinitionAttributes[type];
				yield return childDefinitionAttribute;
			}
		}

		public IEnumerable<ChildDefinitionAttribute> GetMissingRequiredChildDefinitions()
		{
			foreach (Type type in GetChildTypes())
			{
				ChildDefinitionAttribute childDefinitionAttribute = ((BaseDesignerNodeTypeInfo)FormDesignerPart.GeneratorManager.GetNodeInfo(GetType())).ChildDefinitionAttributes[type];
				// Only definitions that are not optional and have no child of that type yet are
				// yielded. For example, a required type with no child present is yielded, while an
				// optional type never is.
				if (!childDefinitionAttribute.Optional && !this.HasChildNodeType(type))
				{
					yield return childDefinitionAttribute;
				}
			}
		}

		/// <summary>
		/// Unlike the two methods above, this one starts from GetSupportChildsTypes, but it reads
		/// definitions from the same attribute table.
		/// </summary>
		public IEnumerable<ChildDefinitionAttribute> GetSupportedChildDefinitions()
		{
			foreach (Type type in GetSupportChildsTypes())
			{
				ChildDefinitionAttribute childDefinitionAttribute = ((BaseDesignerNodeTypeInfo)FormDesignerPart.GeneratorManager.GetNodeInfo(GetType())).ChildDefinitionAttributes[type];
				yield return childDefinitionAttribute;
			}
		}
	}
	#endregion
}
