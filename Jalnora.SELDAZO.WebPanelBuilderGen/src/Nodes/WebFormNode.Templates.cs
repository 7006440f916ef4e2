/*
 * Writes the code header and object declaration sections of the generated form, and decides
 * whether an event list needs serializing. AppendCode wraps the internal name in "//" markers,
 * then serializes the first WebCodeNode child. AppendObject opens an indented "object:" block.
 * SerializeVarsDeclaration fills that block and closes it with Deindent.
 */
using System.Text;
using System.Collections.Generic;
using Artech.Common.Helpers.Structure;
using Artech.Common;
using System.Linq;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers;
using System;
using Jalnora.SELDAZO.Common.Entities;
using System.Security.Policy;
using System.Security.Cryptography;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public partial class WebFormNode
	{
		private void AppendCode(StringBuilder sb)
		{
			sb.Append("//");
			this.InternalName.Serialize(sb, false);
			sb.Append("//");
			sb.NewLine();
			FindFirstChildNodeOfType<WebCodeNode>().Serialize(sb);			
		}

		private void AppendObject(StringBuilder sb)
		{
			sb.Append("object:");
			this.InternalName.Serialize(sb, false);
			sb.NewLine().Indent();
			SerializeVarsDeclaration(sb);
		}

		private void SerializeVarsDeclaration(StringBuilder sb)
		{
			sb.NewLine();
			// TrnContextAtt is declared when either transaction context attribute is set.
			if ((TrnContextAttribute != null) || (wTrnAttribute != null))
			{
				sb.Append("attribute:TrnContextAtt");
				sb.NewLine();
			}
			sb.Append("attribute:ServerDateVariable, ServerNowVariable");
			sb.NewLine();

			// Each data-condition entry produces one variable definition, built from the entry's
			// key and value with an empty first Guid.
			foreach (KeyValuePair<Guid, string> kv in DataConditions)
			{
				GridVariableInfo v = new GridVariableInfo(Guid.Empty, kv.Key, null, kv.Value);
				v.GenerateDefinition(sb);
			}
			sb.Deindent();
		}

		/// <summary>
		/// Checked in order: any EventNode child or Start event gives true. Without a BC the answer
		/// is false. Once HasBC holds, the final condition includes HasBC itself, so the method
		/// returns true.
		/// </summary>
		private bool ShouldSerializeEventList(StringBuilder sb)
		{
			if (FindFirstChildNodeOfType<EventNode>() != null)
				return true;
			if (this.HasEventNode(EventNode.EventMethodType.Start))
				return true;
			if (!HasBC)
				return false;
			if (this.InputParameters.Count() > 0)
				return true;
			EventNode refreshEventNode = FindFirstChildNodeOfType<EventNode>(x => x.Type == EventNode.EventMethodType.Refresh);
			if (HasAnyChildNodeOfType<BaseGridNode>() || this.HasMasterPage || this.HasBC || (refreshEventNode != null))
				return true;
			return false;
		}
	}
}
