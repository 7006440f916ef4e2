/*
 * Defines a designer node for a popover that sits under a variable, SDT variable or attribute node
 * and keeps a referenced web panel, a condition and argument lines as node properties. GetControl
 * names the control from the parent node, and GetUrl builds a Link call from the panel's qualified
 * name and the arguments. Validation first rejects popovers inside nested grids, then requires the
 * reference to resolve to a web panel marked as a web component.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("PopOver", false, "Popover", InternalNameVisible = false)]
	public class PopOverNode : BaseDesignerNode, IPopOverNode
	{
		public PopOverNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		[KBObjectReferenceSettings(typeof(WebPanel))]
		[NodePropertyDefinition(NotNull = true)]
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
		public Artech.Genexus.Common.CustomTypes.ObjectParametersType Arguments
		{
			get { return GetPropertyValue<Artech.Genexus.Common.CustomTypes.ObjectParametersType>("Arguments"); }
			set { SetPropertyValue("Arguments", value); }
		}

		public string GetControl()
		{
			// Variable parents get an "&" prefix, while SDT variable and attribute parents give
			// their names as they are; any other parent type throws.
			if (Parent is VariableNode)
				return "&" + (Parent as VariableNode).GetVariableNameFromId("Variable");
			if (Parent is SDTVariableNode)
				return (Parent as SDTVariableNode).GetControlNameFromId("Variable");
			if (Parent is AttributeNode)
				return (Parent as AttributeNode).Attribute.GetName(Model);

			throw new NotImplementedException("Popover parent node type not supported");
		}

		public string GetUrl()
		{
			string arguments = string.Empty;
			if (Arguments != null && Arguments.Data != null)
			{
				// Each line of Arguments.Data becomes one argument, so "a\r\nb" gives "a,b".
				// Trailing newline characters are trimmed before splitting, so a trailing empty
				// line adds no trailing comma.
				arguments = string.Join(",", Arguments.Data.TrimEnd(Environment.NewLine.ToCharArray()).Split(new string[] { Environment.NewLine }, StringSplitOptions.None));
			}
			
			// For a reference whose qualified name is P and Data "a\r\nb", this gives
			// "P.Link(a,b)"; with no Arguments it gives "P.Link()".
			return WebComponent.GetFullQualifiedName(FormDesignerPart.Model) + ".Link(" + arguments + ")";
		}

		/// <summary>
		/// Gets the condition for the popover.
		/// </summary>
		public string GetCondition()
		{
			return Condition;
		}

		/// <summary>
		/// Gets the 'Security in Grid' condition.
		/// </summary>
		public string GetSecurityInGridCondition()
		{
			// Both security getters return null, so this node adds no security condition.
			return null;
		}
		
		/// <summary>
		/// Gets the 'Security' condition.
		/// </summary>
		public string GetSecurityPlainCondition()
		{
			return null;
		}

		protected override bool InternalValidateData(OutputMessages output)
		{
			// Because && short-circuits, a multi-level failure skips the web component check and
			// its error is not reported.
			return CheckNotMultiLevel(output) && CheckPopOverWebComponent(output);
		}

		private bool CheckNotMultiLevel(OutputMessages output)
		{
			BaseGridNode grid = base.GetParent<BaseGridNode>();
			if (grid != null)
			{
				// Only a grid that itself sits inside another grid fails; one grid or none passes.
				if (grid.GetParent<BaseGridNode>() != null)
				{
					OutputError error = new OutputError(LanviRa.Resources.Messages.PopOverMultiLevelNotSupported, MessageLevel.Error, new FormDesignerPosition(this));
					output.Add(error);
					return false;
				}
			}
			return true;
		}

		private bool CheckPopOverWebComponent(OutputMessages output)
		{
			WebPanel webPopOver = null;
			KBObjectReference webComponent = this.WebComponent;
			if (webComponent != null)
			{
				// An object that is not a WebPanel becomes null through the as cast and gets the
				// same error as a missing reference.
				webPopOver = webComponent.GetKBObject(FormDesignerPart.Model) as WebPanel;
			}

			bool errorTransaction = false;

			if (webPopOver == null)
			{
				errorTransaction = true;
				OutputError error = new OutputError(LanviRa.Resources.Messages.PopOverPanelNull, MessageLevel.Error, new FormDesignerPosition(this));
				output.Add(error);
			}
			else if (webPopOver.GetPropertyValue<string>("WEB_COMP") != "Yes")
			{
				errorTransaction = true;
				string msg = string.Format(LanviRa.Resources.Messages.PopOverNotWebComponent, webPopOver.QualifiedName.ToString());
				OutputError error = new OutputError(msg, MessageLevel.Error, new FormDesignerPosition(this));
				output.Add(error);
			}

			// Either error branch sets this flag, so any reported error makes validation return
			// false.
			if (errorTransaction)
				return false;
			else
				return true;
		}
		public override int GetHelpPageId()
		{
			return 21604;
		}
	}
}
