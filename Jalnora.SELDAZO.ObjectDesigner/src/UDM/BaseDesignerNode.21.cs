/*
 * Maps the child types a designer node accepts to their child definition attributes, found through
 * the generator manager's type info for the node's runtime type. Each member is an iterator, so
 * nothing is read until enumeration, and the generator manager is fetched again for every child
 * type.
 */
using System;
using System.Xml.XPath;
using System.Collections.Generic;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using System.Diagnostics;
using Artech.Architecture.UI.Framework.Help;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Managers;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using PatDeg = Jalnora.SELDAZO.ObjectDesigner.UDM.PatternDegeneration;
using DebugLog = Artech.Architecture.Common.Diagnostics.FileLogUtil;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.UITest;
using Jalnora.SELDAZO.ObjectDesigner.Properties;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
	[DebuggerDisplay("InternalName={_Id}")]
	public abstract partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable, Jalnora.SELDAZO.Common.CodeParseHelper.IMethodNode
	{
		public IEnumerable<ChildDefinitionAttribute> AllChildNodeTypesDefinition
		{
			get
			{
				// Definitions are looked up by child type, so their order follows GetChildTypes.
				foreach (Type childType in GetChildTypes())
				{
					IGeneratorManager gm = this.FormDesignerPart.GeneratorManager;
					yield return ((BaseDesignerNodeTypeInfo)gm.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[childType];
				}
			}
		}

		public IEnumerable<ChildDefinitionAttribute> OptionalChildNodeTypesDefinition
		{
			get
			{
				// Draws from GetSupportChildsTypes rather than GetChildTypes, so the set can
				// differ from AllChildNodeTypesDefinition.
				foreach (Type childType in GetSupportChildsTypes())
				{
					IGeneratorManager gm = this.FormDesignerPart.GeneratorManager;
					ChildDefinitionAttribute childDefAtt = ((BaseDesignerNodeTypeInfo)gm.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[childType];
					yield return childDefAtt;
				}
			}
		}

		public IEnumerable<ChildDefinitionAttribute> GetAllOptionalChildNodeTypesDefinition()
		{
			foreach (Type childType in GetChildTypes())
			{
				IGeneratorManager gm = this.FormDesignerPart.GeneratorManager;
				ChildDefinitionAttribute childDefinition = ((BaseDesignerNodeTypeInfo)gm.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[childType];
				// Yields only definitions that are not optional and whose type has no child on
				// this node yet.
				if (!childDefinition.Optional && !HasChildNodeType(childType))
					yield return childDefinition;
			}
		}
	}
}
