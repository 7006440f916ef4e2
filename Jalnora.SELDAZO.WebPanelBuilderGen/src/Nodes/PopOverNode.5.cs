/*
 * Defines a designer node that attaches a popover to a variable, SDT variable or attribute node
 * and points it at a web panel. The three properties are kept in the base class's property store
 * under keys matching their names. GetControl, GetUrl and GetCondition turn that state into the
 * control name, the link expression and the display condition. Validation rejects popovers nested
 * in more than one grid level, and panels that are missing or not web components. The node offers
 * a single command for opening the referenced panel.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Genexus.Common.CustomTypes;

using LanviRa.Resources;

using System;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("PopOver", false, "LanviRa.Resources.Icons, PopOver", typeof(Icons), InternalNameVisible = false)]
	public class PopOverNode : BaseDesignerNode, IPopOverNode, IGetCommands
	{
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
		public ObjectParametersType Arguments
		{
			get { return GetPropertyValue<ObjectParametersType>("Arguments"); }
			set { SetPropertyValue("Arguments", value); }
		}

		/// <summary>
		/// Builds the control name from the parent's type: a variable gets an "&amp;" prefix, while
		/// an SDT variable or an attribute is used by name. Any other parent throws
		/// NotImplementedException.
		/// </summary>
		public string GetControl()
		{
			if (Parent is VariableNode)
				return "&" + (Parent as VariableNode).GetVariableNameFromId("Variable");
			else if (Parent is SDTVariableNode)
				return (Parent as SDTVariableNode).GetControlNameFromId("Variable");
			else if (Parent is AttributeNode)
				return (Parent as AttributeNode).Attribute.GetName(this.Model);
			else 
				throw new NotImplementedException("Popover parent node type not supported");
		}
		
		public string GetUrl()
		{
			string arguments;
			// Arguments.Data holds one argument per line, and the lines are joined with commas, so
			// "&A" and "&B" on two lines become "&A,&B".
			if (Arguments != null && Arguments.Data != null)
				arguments =  string.Join(",", Arguments.Data.Split(new string[] { Environment.NewLine }, StringSplitOptions.None)).TrimEnd(Environment.NewLine.ToCharArray());
			else
				arguments = string.Empty;
			
			// For example, a panel named MyPanel gives "MyPanel.Link(&A,&B)".
			return WebComponent.GetFullQualifiedName(FormDesignerPart.Model) + ".Link(" + arguments + ")";
		}

		public string GetCondition()
		{
			return Condition;
		}
		
		/// <summary>
		/// Neither security condition is supplied, so both methods return null.
		/// </summary>
		public string GetSecurityInGridCondition()
		{
			return null;
		}

		public string GetSecurityPlainCondition()
		{
			return null;
		}

		#region Validation
		protected override bool InternalValidateData(OutputMessages output)
		{
			// The check is short-circuited, so the web component is only examined after the grid
			// check passes, and at most one error is reported.
			return CheckNotMultiLevel(output)
				&& CheckPopOverWebComponent(output);
		}
		
		private bool CheckNotMultiLevel(OutputMessages output)
		{
			// A single grid ancestor is allowed. The loop fails as soon as a second grid is found
			// above the first.
			BaseGridNode gridNode = base.GetParent<BaseGridNode>();
			while (gridNode != null)
			{
				gridNode = gridNode.GetParent<BaseGridNode>();
				if (gridNode != null)
				{
					output.Add(new Jalnora.Common.Diagnostics.OutputError(Messages.PopOverMultiLevelNotSupported, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
					return false;
				}
			}
			return true;
		}
		
		private bool CheckPopOverWebComponent(OutputMessages output)
		{
			KBObjectReference webComponent = this.WebComponent;
			// A null reference and an object that is not a WebPanel both lead to the
			// PopOverPanelNull error.
			WebPanel webPanel = (webComponent != null ? webComponent.GetKBObject(FormDesignerPart.Model) : null) as WebPanel;
			if (webPanel == null)
			{
				output.Add(new Jalnora.Common.Diagnostics.OutputError(Messages.PopOverPanelNull, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}
			// Any WEB_COMP value other than "Yes" fails, and the error message names the panel.
			if (webPanel.GetPropertyValue<string>("WEB_COMP") != "Yes")
			{
				output.Add(new Jalnora.Common.Diagnostics.OutputError(string.Format(Messages.PopOverNotWebComponent, webPanel.QualifiedName.ToString()), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
				return false;
			}
			return true;
		}
		#endregion
		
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
