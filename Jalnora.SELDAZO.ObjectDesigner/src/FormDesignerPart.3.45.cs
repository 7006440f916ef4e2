/*
 * Regenerates a smart device panel from the designer tree and keeps track of which generated
 * controls are new, renamed or gone between runs. StartCollectControls loads the previous control
 * names from the root element, and layout generation then reports each control name through
 * BeforeReturnGetControlNameFromId. EndCollectControls marks the leftover names as deleted, and
 * the rename and delete sets feed event generation in OnSaveSDPanel.
 * UpdateInformationOfGeneratedItems stores the resulting variable, event and control lists back on
 * the root element. The Source property renders the whole node tree as indented text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

using System.Xml.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;

using Artech.Common;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using System.ComponentModel.Design;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Udm.Framework;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;

using Artech.Udm.Framework.Schemas;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects.Chains;
using Artech.Genexus.Common;
using Artech.Udm.Framework.Queries;
using Artech.Common.Properties;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.UI.Framework.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
using Artech.Common.Collections;
using Artech.Architecture.Language;
using GarmeLin.WorkWithDevices.Parts;
using Artech.Genexus.Common.Parts;


namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
        
        
        #region Control Management

        /// <summary>
        /// Refreshes generator-related properties on every node returned by
        /// GetNodesCollection(true), then stores on the root the given variable and event lists
        /// along with _lastControls. After EndCollectControls has run, _lastControls holds the
        /// names produced by the latest layout pass.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
		{

			foreach (BaseDesignerNode node in GetNodesCollection(true))
				node.UpdatePropertiesUsedInGenerator();

			RootElement.SetLastGeneratedVariables(lastVariables);
			RootElement.SetLastGeneratedEvents(lastEvents);
			RootElement.SetLastGeneratedControls(_lastControls);
		}

		#region CollectControls members

        /// <summary>
        /// Drops the per-pass collections. After this call _sameControls and _deleteControls are
        /// null, but _lastControls and the generator flag are left as they are.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReleaseCollectControls()
		{
			_newControls = null;
			_newLastControls = null;
			_sameControls = null;
			_deleteControls = null;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EndCollectControls()
        {
            _insideWebFormGenerator = false;
            // Any name still in _lastControls was not matched by a control generated in this pass,
            // so it counts as deleted. This must happen before the swap on the next line, or the
            // old names are lost.
            _deleteControls.AddRange(_lastControls);
            _lastControls = _newLastControls;
        }

        /// <summary>
        /// True only between StartCollectControls and EndCollectControls.
        /// </summary>
        private bool RuningFormGenerator
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _insideWebFormGenerator; }
        }

        /// <summary>
        /// Builds a read-only text dump of the tree. Each node's header line is followed by one
        /// "name = value;" line for each property. The root node has no header line.
        /// </summary>
        public string Source
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { 
				int tabCant = 3;
				StringBuilder source = new StringBuilder();
				if (_RootNode != null)
				{
					// Each entry pairs a depth with a node, and an explicit stack walks the tree
					// depth-first without recursion.
					Stack<ValueTuple<int,BaseDesignerNode>> stack = new Stack<ValueTuple<int,BaseDesignerNode>>();
					stack.Push(new ValueTuple<int,BaseDesignerNode> (0, _RootNode));


					while (stack.Count > 0)
					{
						ValueTuple<int,BaseDesignerNode> node = stack.Pop();
						if (node.Item1 > 0)
						{
							// For a depth-2 node this gives 3 spaces, then "--", then ">", so the
							// line reads "   -->Node;".
							string tabsparent = new string(' ', (node.Item1 - 1) * tabCant);
							string marker = new string('-', tabCant - 1);
							source.AppendLine(tabsparent + marker + ">" + node.Item2.ToString() + ";");
						}
						// Properties sit one level deeper than their header, so a depth-2 node's
						// properties get 6 spaces.
						string tabs = new string(' ', node.Item1 * tabCant);
						foreach (var prop in node.Item2.Properties)
						{

							// External properties and names in InternalProperties are left out of
							// the text.
							if (prop.IsExternalProperty || InternalProperties.Contains(prop.GetPropertyAttribute().Name))
								continue;

							string p = prop.GetPropertyAttribute().Name;
							string val = node.Item2.Properties.Get<string>(prop.GetPropertyAttribute().Name);
							source.AppendLine(tabs + p + " = " + val + ";");
						}
						// This changes only the popped copy, and the result becomes the depth
						// given to each child.
						node.Item1++;
						// Children are pushed in reverse order so the first child is popped first,
						// which keeps the output in the tree's child order.
						IEnumerable<BaseDesignerNode> nodes = node.Item2.Children.Reverse();
						foreach (BaseDesignerNode myNode in nodes)
							stack.Push(new ValueTuple<int,BaseDesignerNode>(node.Item1, myNode));
					}

				}
				return source.ToString();
			}
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The text is derived from the tree and cannot be assigned.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Must be called before GenerateLayout and paired with EndCollectControls. The previous
        /// run's names come from the root element.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartCollectControls()
        {
            _insideWebFormGenerator = true;
            _newControls = new BaseCollection<string>();
            _deleteControls = new BaseCollection<string>();
            _newLastControls = new List<string>();
            _sameControls = new Dictionary<string, string>();
            _lastControls = this.RootElement.LastGeneratedControls();
        }

        /// <summary>
        /// Sorts a generated control name while a collect pass is running. Outside a pass it does
        /// nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
        {
            if (RuningFormGenerator)
            {
                if (controlDefAtt.Type != ControlType_Enum.FOOTER) //Los footers nunca deben guadarse en _lastControls
                {
                    // Example: if _lastControls is {"Grid1"}, oldName is "Grid1" and newName is
                    // "Grid2", this records the rename Grid1→Grid2 and removes Grid1 so
                    // EndCollectControls won't delete it. If oldName is "Btn1" and is not listed,
                    // newName is recorded as new instead.
                    if (_lastControls.Contains(oldName))
                    {
                        //Formato Nombre Anterior, Nuevo Nombre
                        _sameControls[oldName] = newName;
                        _lastControls.Remove(oldName);
                    }
                    else
                    {
                        _newControls.Add(newName);
                    }
                    // Every non-footer name becomes part of the next run's previous-names list,
                    // whether it was new or renamed.
                    _newLastControls.Add(newName);
                }
            }
        }

       #endregion
       #endregion

       #region Errores
       /// <summary>
       /// Regenerates a smart device panel in order: variables, layout with control tracking, then
       /// events. It writes them as one &lt;detail&gt; XML element into the pattern instance,
       /// refreshes an open layout editor, and validates the object. Variables and events from the
       /// last run come in through lastVariables and lastEvents and go back out updated.
       /// </summary>
       [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables, out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
		{
			var sdpanel = ((FormDesignerPart)part).KBObject as SDPanel;

			Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);

			VariablesPart vp = sdpanel.Parts.Get<VariablesPart>();
			// The previous event list is read before generation and updated by reference in
			// GenerateEvents.
			lastEvents = ((FormDesignerPart)part).RootElement.LastGeneratedEvents();

			((FormDesignerPart)part).StartCollectControls();
			string layout = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GenerateLayout();
			((FormDesignerPart)part).EndCollectControls();

			BaseCollection<CodeFragment> diagnosticsMethods;
			// The rename and delete sets filled during the layout pass let event code follow
			// renamed controls and drop deleted ones.
			Generator.Generator.GenerateEvents(part, new GarmeLin.WorkWithDevices.Parts.VirtualEventsPart(((FormDesignerPart)part).KBObject), sameVariables, deleteVariables, ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out diagnosticsMethods);

			// The optional dm hook sees only MethodCode fragments with an AttributeDef whose
			// visibility is PUBLIC. Each fragment's content is replaced with whatever the hook
			// leaves in args.Content.
			if (((FormDesignerPart)part).dm != null)
			{
				UserMethodCustomizationArgs args;
				foreach (CodeFragment codeF in diagnosticsMethods)
				{
					var methodCodeFragment = codeF as MethodCode;

					if (methodCodeFragment != null && methodCodeFragment.AttributeDef != null && methodCodeFragment.AttributeDef.Visibility == MethodVisibilityType_Enum.PUBLIC)
					{
						args = new UserMethodCustomizationArgs(methodCodeFragment.Name, methodCodeFragment.Content, methodCodeFragment, methodCodeFragment.AttributeDef);
						((FormDesignerPart)part).dm.Invoke(part, args);
						methodCodeFragment.Content = args.Content;
					}
				}
			}

			var events = new StringBuilder();
			// All fragments, customized or not, are rendered with ToString and joined one per
			// line.
			foreach (CodeFragment code in diagnosticsMethods)
			{
				events.AppendLine(code.ToString());
			}

			string prefixInfOutParams = Jalnora.Genexus.Common.VariableTransformation.ToXml<KMString>(vp);
			// The conditions attribute is always written empty here.
			string conditions = "";

			var source = new StringBuilder();
			// Attribute values go through SecurityElement.Escape so that quotes, < and & in code
			// or rules keep the XML well-formed. The layout is appended unescaped because it is
			// already markup.
			source.Append("<detail variables=\"");
			source.Append(SecurityElement.Escape(prefixInfOutParams));
			source.Append("\" events=\"");
			source.Append(SecurityElement.Escape(events.ToString().Trim()));
			source.Append("\" conditions=\"");
			source.Append(SecurityElement.Escape(conditions));
			source.Append("\" rules=\"");
			source.Append(SecurityElement.Escape(sdpanel.Parts.Get<GarmeLin.WorkWithDevices.Parts.VirtualRulesPart>().Source));
			source.Append("\">");
			source.Append(layout);
			source.Append("</detail>");

			XmlDocument ruleNavigator = new XmlDocument();
			// LoadXml throws if the assembled text is not well-formed XML, before the pattern
			// instance is touched.
			ruleNavigator.LoadXml(source.ToString());
			// Compact deserialization loads the new detail into the pattern instance, and the
			// object is then marked dirty.
			sdpanel.PatternPart.Instance.Deserialize(ruleNavigator.DocumentElement, SerializationFormat.Compact);
			((FormDesignerPart)part).KBObject.SetDirty();

			if (UIServices.DocumentManager != null)
			{
				IDocumentManagerService docsm = UIServices.DocumentManager;
				IGxDocument document;
				// Only the first VirtualLayoutPart view of an already open editor is refreshed,
				// and the loop stops there.
				if (docsm.IsOpenDocument(sdpanel, out document))
				{
					foreach (IGxDocumentPart documentPart in document.GetDocumentParts())
					{
						if (documentPart.Part is GarmeLin.WorkWithDevices.Parts.VirtualLayoutPart)
						{
							documentPart.Refresh(true);
							break;
						}
					}
				}
			}

			OutputMessages output = new OutputMessages();
			// Validation runs after everything has been written. On failure the collect
			// collections are released and a ValidationException carries the panel name and the
			// collected messages.
			if (!((FormDesignerPart)part).KBObject.Validate(output))
			{
				((FormDesignerPart)part).ReleaseCollectControls();
				throw new ValidationException(string.Format(Messages.SDPanelValidationErrorMessage, ((FormDesignerPart)part).KBObject.Name), output);
			}
		}
        #endregion
    }
}
