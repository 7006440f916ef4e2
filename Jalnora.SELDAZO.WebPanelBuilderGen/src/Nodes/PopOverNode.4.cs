/*
 * Attaches a pop-over web component to a variable, SDT variable or attribute node in the form
 * designer. Its three properties go through the base class's property store, and GetControl,
 * GetUrl and GetCondition turn them into strings: the control name, a link expression and a
 * condition. Validation checks grid nesting before the web component and stops at the first
 * failure. The node offers one command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.PropertyValueGetters;
using Artech.Common.Properties;
using LanviRa.Resources;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Genexus.Common.CustomTypes;
using Artech.Common.Location;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("PopOver", false, "LanviRa.Resources.Icons, PopOver", typeof(Icons), InternalNameVisible = false)]
	public class PopOverNode : BaseDesignerNode, IPopOverNode, IGetCommands
	{
		[NodePropertyDefinition(NotNull = true), KBObjectReferenceSettings(typeof(WebPanel))]
		public KBObjectReference WebComponent
		{
			get { return GetPropertyValue<KBObjectReference>("WebComponent"); }
			set { SetPropertyValue("WebComponent", value); }
		}

		[NodePropertyDefinition()]
		public string Condition
		{
			get { return GetPropertyValue<string>("Condition"); }
			set { SetPropertyValue("Condition", value); }
		}

		[NodePropertyDefinition()]
		public ObjectParametersType Arguments
		{
			get { return GetPropertyValue<ObjectParametersType>("Arguments"); }
			set { SetPropertyValue("Arguments", value); }
		}

		public string GetControl()
		{
			// The parent's type picks the control name. Plain variables get an "&" prefix, while
			// SDT variables and attributes use the name as returned. Any other parent throws.
			if (this.Parent is VariableNode)
				return "&" + ((VariableNode)this.Parent).GetVariableNameFromId("Variable");

			if (this.Parent is SDTVariableNode)
				return ((SDTVariableNode)this.Parent).GetControlNameFromId("Variable");

			if (this.Parent is AttributeNode)
				return ((AttributeNode)this.Parent).Attribute.GetName(this.Model);

			throw new System.NotImplementedException("Popover parent node type not supported");
		}

		public string GetUrl()
		{
			string parameterList;

			// Missing arguments give an empty list, as in "Comp.Link()". Otherwise each line of
			// Arguments.Data is one argument, and the lines are joined with commas, so "&a" and
			// "&b" on two lines become "&a,&b".
			if (Arguments == null || Arguments.Data == null)
				parameterList = string.Empty;
			else
				parameterList = string.Join(",", Arguments.Data.Split(new String[] { Environment.NewLine }, StringSplitOptions.None)).TrimEnd(Environment.NewLine.ToCharArray());

			return WebComponent.GetFullQualifiedName(this.FormDesignerPart.Model) + ".Link(" +
			parameterList + ")";
		}

		public string GetCondition()
		{
			return this.Condition;
		}
		/// <summary>
		/// Pop-overs supply no security condition, neither for grids nor plain.
		/// </summary>
		public string GetSecurityInGridCondition()
		{
			return null;
		}
		public string GetSecurityPlainCondition()
		{
			return null;
		}

		protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output)
		{
			// The && short-circuits, so the web component is checked only when the nesting is
			// valid, and at most one error is added.
			return CheckNotMultiLevel(output) &&
					CheckPopOverWebComponent(output);
		}

		private bool CheckNotMultiLevel(OutputMessages output)
		{
			// One grid level is allowed, but a grid that sits inside another grid is rejected.
			BaseGridNode grid = this.GetParent<BaseGridNode>();
			if (grid != null)
			{
				if (grid.GetParent<BaseGridNode>() != null)
				{
					output.Add(new OutputError(Messages.PopOverMultiLevelNotSupported, MessageLevel.Error, new FormDesignerPosition(this)));
					return false;
				}
			}
			return true;
		}

		private bool CheckPopOverWebComponent(OutputMessages output)
		{
			// A missing reference, an object that can't be resolved, or an object that is not a
			// WebPanel all end in the same null-panel error.
			WebPanel popOverPanel = null;
			KBObjectReference r = this.WebComponent;
			if (r != null)
				popOverPanel = r.GetKBObject(this.FormDesignerPart.Model) as WebPanel;

			if (popOverPanel == null)
			{
				output.Add(new OutputError(Messages.PopOverPanelNull, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			else if (popOverPanel.GetPropertyValue<string>("WEB_COMP") != "Yes")
			{
				// The panel's WEB_COMP property must equal "Yes" exactly, and the error names the
				// panel's qualified name.
				output.Add(new OutputError(string.Format(Messages.PopOverNotWebComponent, popOverPanel.QualifiedName.ToString()), MessageLevel.Error, new FormDesignerPosition(this)));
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
