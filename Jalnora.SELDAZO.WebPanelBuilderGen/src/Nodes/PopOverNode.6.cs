/*
 * Attaches a popover to its parent variable, SDT variable or attribute node, holding a referenced
 * web panel, an optional condition and optional arguments. Generators read it through GetControl,
 * GetUrl and GetCondition. The two security-condition methods always return null. Validation fails
 * when the popover sits in a grid nested inside another grid, or when the reference does not
 * resolve to a web panel whose WEB_COMP property is "Yes".
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Design.Properties;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("PopOver", false, "LanviRa.Resources.Icons, PopOver", typeof(LanviRa.Resources.Icons), InternalNameVisible = false)]
	public class PopOverNode : BaseDesignerNode, IPopOverNode, IGetCommands
	{
		[NodePropertyDefinition(NotNull = true), KBObjectReferenceSettings(typeof(WebPanel))]
		public KBObjectReference WebComponent
		{
			get { return GetPropertyValue<KBObjectReference>("WebComponent"); }
			set { SetPropertyValue("WebComponent", value); }
		}

		[NodePropertyDefinition]
		public string Condition
		{
			get { return GetPropertyValue<string>("Condition"); }
			set { SetPropertyValue("Condition", value); }
		}

		[NodePropertyDefinition]
		public ObjectParametersType Arguments
		{
			get { return GetPropertyValue<ObjectParametersType>("Arguments"); }
			set { SetPropertyValue("Arguments", value); }
		}

		public string GetControl()
		{
			// Variable parents get an "&" prefix on their name, SDT parents use the parent's own
			// control-name lookup, attribute parents use the attribute name. Any other parent
			// throws, so new parent types must be added here.
			if (Parent is VariableNode)
				return "&" + (Parent as VariableNode).GetVariableNameFromId("Variable");
			else if (Parent is SDTVariableNode)
				return (Parent as SDTVariableNode).GetControlNameFromId("Variable");
			else if (Parent is AttributeNode)
				return (Parent as AttributeNode).Attribute.GetName(this.Model);
			else
				throw new System.NotImplementedException("Popover parent node type not supported");
		}

		public string GetUrl()
		{
			string lArguments = string.Empty;
			// Arguments are stored one per line and joined with commas. With "\r\n" as newline,
			// "&A\r\n&B" becomes "&A,&B", giving "<qualified name>.Link(&A,&B)".
			if (Arguments != null && Arguments.Data != null)
				lArguments = string.Join(",", Arguments.Data.Split(new string[] { Environment.NewLine }, StringSplitOptions.None)).TrimEnd(Environment.NewLine.ToCharArray());
			return WebComponent.GetFullQualifiedName(this.FormDesignerPart.Model) + ".Link(" + lArguments + ")";
		}

		public string GetCondition()
		{
			return Condition;
		}

		public string GetSecurityInGridCondition()
		{
			return null;
		}

		public string GetSecurityPlainCondition()
		{
			return null;
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			// The && short-circuits, so the web component is checked only when the nesting check
			// passes, and at most one error is added.
			return (CheckNotMultiLevel(output) && CheckPopOverWebComponent(output));
		}

		private bool CheckNotMultiLevel(OutputMessages output)
		{
			BaseGridNode lParentGrid = base.GetParent<BaseGridNode>();
			// Fails only when the nearest grid ancestor itself has a grid ancestor, meaning two
			// grid levels.
			if (lParentGrid != null && lParentGrid.GetParent<BaseGridNode>() != null)
			{
				output.Add(new OutputError(Messages.PopOverMultiLevelNotSupported, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		private bool CheckPopOverWebComponent(OutputMessages output)
		{
			KBObject lResolvedObject = null;
			// A null reference, or an object that is not a WebPanel, leaves popOverPanel null and
			// reports PopOverPanelNull.
			if (WebComponent!=null)
				lResolvedObject = this.WebComponent.GetKBObject(this.FormDesignerPart.Model);
			var popOverPanel = lResolvedObject as WebPanel;
			if (popOverPanel == null)
			{
				output.Add(new OutputError(Messages.PopOverPanelNull, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			// An exact, case-sensitive comparison: any value other than "Yes" is rejected.
			if (popOverPanel.GetPropertyValue<string>("WEB_COMP") != "Yes")
			{
				output.Add(new OutputError(String.Format(Messages.PopOverNotWebComponent, popOverPanel.QualifiedName.ToString()), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			return true;
		}

		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new CommandOpenPopOverPanel();
		}

		public override int GetHelpPageId()
		{
			return 21604;
		}
	}
}
