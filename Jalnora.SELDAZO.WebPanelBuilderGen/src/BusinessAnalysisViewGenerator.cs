/*
 * Produces a web panel, set up as a web component, from a business analysis view node. A
 * BusinessAnalysisView built from the node is created lazily on first use of the
 * BusinessAnalysisView property and then reused, so variables, rules, events and the web form all
 * come from one instance. Generation is gated by ShouldGenerateObject, which only checks that a
 * node was given. The other members dereference the node, so they assume it is non-null and should
 * be called only after that check passes.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public class BusinessAnalysisViewGenerator : IObjectGenerator
	{
		private readonly BusinessAnalysisViewNode _businessAnalysisViewNode;
		private BusinessAnalysisView _businessAnalysis;

		public BusinessAnalysisView BusinessAnalysisView
		{
			get
			{
				InitializeBusinessAnalysisView();
				return _businessAnalysis;
			}
		}

		private void InitializeBusinessAnalysisView()
		{
			// The null check makes construction happen once; every generator method reads the view
			// through the property, never the field, so none of them sees an uninitialized view.
			if (_businessAnalysis == null)
			{
                _businessAnalysis = new BusinessAnalysisView(_businessAnalysisViewNode);
			}
		}

		public BusinessAnalysisViewGenerator(BusinessAnalysisViewNode businessAnalysisViewNode)
		{
			_businessAnalysisViewNode = businessAnalysisViewNode;
		}

		public string Id => "Export";

		public bool ShouldGenerateObject()
		{
			return _businessAnalysisViewNode != null;
		}

		public string GetObjectName()
		{
			return _businessAnalysisViewNode.ObjectName;
		}

		public Guid GetObjectClass()
		{
			return ObjClass.WebPanel;
		}

		public IEnumerable<VariableDefinition> GetVariables()
		{
			// Variables and events are both built against the model of the node's form designer
			// part.
			return BusinessAnalysisView.GetVariablesDefinition(false, _businessAnalysisViewNode.FormDesignerPart.Model);
		}

		public string GetRules()
		{
			return BusinessAnalysisView.GetRules();
		}

		public string GetSource()
		{
            return BusinessAnalysisView.GetEvents(_businessAnalysisViewNode.FormDesignerPart.Model);
		}

		private string CommentedCode(string source)
		{
			return "/*" + Environment.NewLine + source + "*/" + Environment.NewLine;
		}

		public string GetWebForm()
		{
			return BusinessAnalysisView.GetAbstractWebForm();
		}

		public void SetProperties(KBObject generatedObject)
		{
            // The object changes only when it is not already a web component, so calling
            // SetProperties again leaves it as it is.
            if (!WebObjectTypeProperty.IsWebComponent(generatedObject))
            {
                WebObjectTypeProperty.SetAsWebComponent(generatedObject);
            }
        }
	}
}
