/*
 * Defines the designer node for a popover that opens a web panel from its parent variable, SDT
 * variable or attribute node. Its three properties live in the base node's property store, and the
 * IPopOverNode methods turn them into a control name, a link URL and a display condition.
 * Validation rejects a popover that sits in a grid nested inside another grid. It also rejects one
 * whose web panel is missing or not marked as a web component.
 */
using System;
using System.Linq;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("PopOver", false, "Popover", InternalNameVisible=false)]
	public class PopOverNode : BaseDesignerNode, IPopOverNode
	{
		#region Node Properties.

		[NodePropertyDefinition(NotNull=true)]
		[KBObjectReferenceSettings(typeof(WebPanel))]
		public KBObjectReference WebComponent
		{
			get { return base.GetPropertyValue<KBObjectReference>("WebComponent"); }
			set { SetPropertyValue("WebComponent", value); }
		}

		[NodePropertyDefinition]
		public string Condition
		{
			get { return base.GetPropertyValue<string>("Condition"); }
			set { SetPropertyValue("Condition", value); }
		}

		[NodePropertyDefinition]
		public ObjectParametersType Arguments
		{
			get { return base.GetPropertyValue<ObjectParametersType>("Arguments"); }
			set { SetPropertyValue("Arguments", value); }
		}

		#endregion

		#region IPopOverNode Members

		public string GetControl()
		{
			// The control name depends on the parent type: a variable gets an "&" prefix, an SDT
			// variable uses its control name, and an attribute uses its name in the model. Any
			// other parent throws.
			if (Parent is VariableNode)
				return "&" + ((VariableNode)Parent).GetVariableNameFromId("Variable");
			else if (Parent is SDTVariableNode )
				return ((SDTVariableNode)Parent).GetControlNameFromId("Variable");
			else if (Parent is AttributeNode)
				return ((AttributeNode)Parent).Attribute.GetName(this.Model);
			throw new NotImplementedException("Popover parent node type not supported");
		}

		public string GetUrl()
		{
			string strParameters;
			// With no arguments the list is empty, giving "Name.Link()". Otherwise each line of
			// the argument text becomes one comma-separated parameter, so lines "a" and "b" give
			// "a,b".
			if (Arguments == null || Arguments.Data == null)
				strParameters = string.Empty;
			else
				strParameters = string.Join(",", Arguments.Data.Split(new string[] { Environment.NewLine }, StringSplitOptions.None)).TrimEnd(Environment.NewLine.ToCharArray());

			return WebComponent.GetFullQualifiedName(this.FormDesignerPart.Model)+ ".Link(" + strParameters + ")";
		}

		public string GetCondition()
		{
			return Condition;
		}

		/// <summary>
		/// Popovers supply no security condition, either inside a grid or outside one.
		/// </summary>
		public string GetSecurityInGridCondition()
		{
			return null;
		}

		public string GetSecurityPlainCondition()
		{
			return null;
		}

		#endregion
		
		#region Overriden Methods

		protected override bool InternalValidateData(OutputMessages output)
		{
			// The && short-circuits, so the web component is checked only when the nesting check
			// passes, and at most one error is added.
			return CheckNotMultiLevel(output) && CheckPopOverWebComponent(output);
		}

		private bool CheckNotMultiLevel(OutputMessages output)
		{
			// One grid level is allowed; a grid that itself has a grid ancestor is rejected.
			BaseGridNode parent = GetParent<BaseGridNode>();
			if (parent != null && parent.GetParent<BaseGridNode>() != null)
			{
				output.Add(new OutputError(Messages.PopOverMultiLevelNotSupported, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}

		private bool CheckPopOverWebComponent(OutputMessages output)
		{
			KBObjectReference webComponent = WebComponent;
			// A null reference, or one that does not resolve to a WebPanel in the model, gets the
			// missing-panel error.
			KBObject webCompKbObject = webComponent != null ? webComponent.GetKBObject(this.FormDesignerPart.Model) : null;
			WebPanel popOverWebPanel = webCompKbObject as WebPanel;
			if (popOverWebPanel == null)
			{
				output.Add(new OutputError(Messages.PopOverPanelNull, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			// The panel's WEB_COMP property must be exactly "Yes".
			if (popOverWebPanel.GetPropertyValue<string>("WEB_COMP") != "Yes")
			{
				output.Add(new OutputError(string.Format(Messages.PopOverNotWebComponent, popOverWebPanel.QualifiedName.ToString()), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			return true;
		}

		public override int GetHelpPageId()
		{
			return 21604;
		}

		#endregion
	}
}
