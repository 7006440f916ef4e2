/*
 * Looks up child definition attributes for this node's child types. Each method asks the generator
 * manager for the node's own type info and indexes its ChildDefinitionAttributes by child type.
 * All three are lazy iterators, so the lookups run only when the result is enumerated, and
 * FormDesignerPart must be usable at that time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Common.Framework.Commands;
using Jalnora.Genexus.Common.Entities;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Forms.Navigator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using System.Drawing.Design;
using System.Xml.XPath;
using Jalnora.Architecture.Common.Descriptors;
using System.Windows.Forms;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Objects;
using LanviRa.ControlUtils;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Forms;

namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
#region Abstract base class
	public abstract partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable, IMethodNode
	{
		/// <summary>
		/// Yields one attribute per type from GetChildTypes, in that same order.
		/// </summary>
		protected IEnumerable<ChildDefinitionAttribute> GetChildDefinitions()
		{
			foreach (Type t in this.GetChildTypes())
			{
				// The type info is fetched again for every child type, not once per call.
				ChildDefinitionAttribute attr = ((BaseDesignerNodeTypeInfo)this.FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[t];
				yield return attr;
			}
		}

		/// <summary>
		/// Yields only required child definitions whose type this node does not yet have, so an
		/// empty sequence means every required child is present.
		/// </summary>
		protected IEnumerable<ChildDefinitionAttribute> GetMissingRequiredChildDefinitions()
		{
			foreach (Type t in this.GetChildTypes())
			{
				ChildDefinitionAttribute attr = ((BaseDesignerNodeTypeInfo)this.FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[t];
				if (attr.Optional)
				{
					continue;
				}
				// A child type that is already present counts as satisfied and is skipped.
				if (this.HasChildNodeType(t))
				{
					continue;
				}
				yield return attr;
			}
		}

		/// <summary>
		/// Uses the same lookup as GetChildDefinitions, but walks GetSupportChildsTypes instead of
		/// GetChildTypes.
		/// </summary>
		protected IEnumerable<ChildDefinitionAttribute> GetSupportedChildDefinitions()
		{
			foreach (Type t in this.GetSupportChildsTypes())
			{
				ChildDefinitionAttribute attr = ((BaseDesignerNodeTypeInfo)this.FormDesignerPart.GeneratorManager.GetNodeInfo(this.GetType())).ChildDefinitionAttributes[t];
				yield return attr;
			}
		}
	}
#endregion
}
