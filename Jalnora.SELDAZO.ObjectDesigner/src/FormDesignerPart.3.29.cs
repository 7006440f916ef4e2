/*
 * Turns a form-designer part's tree of designer nodes into an SD panel's pattern definition, and
 * tracks which generated variables, events and controls were added, kept or dropped since the last
 * save. OnSaveSDPanel drives one save. It generates variables, then wraps layout generation
 * between StartCollectControls and EndCollectControls, so that BeforeReturnGetControlNameFromId
 * can sort each control name against the previous run. It then generates events from those results
 * and loads everything into the panel as one detail XML element. The control-tracking fields are
 * shared state that is only meaningful between those calls. UpdateInformationOfGeneratedItems
 * stores the final lists in the root node, where StartCollectControls reads them on the next save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.XPath;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.WorkWithDevices.Parts;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Objects;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
     
        /// <summary>
        /// Runs a full save for a part whose KBObject is an SD panel, returning the variable,
        /// method and event differences through the out parameters; throws ValidationException if
        /// the updated object fails validation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnSaveSDPanel(object part, ref System.Collections.Generic.List<string> lastVariables,
            out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> deleteVariables,
            out BaseCollection<FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods,
            out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods,
            out System.Collections.Generic.List<string> lastEvents)
        {
            //generate form variables from designer variables
            GarmeLin.WorkWithDevices.Objects.SDPanel panel = ((FormDesignerPart)part).KBObject as GarmeLin.WorkWithDevices.Objects.SDPanel;
            // lastVariables is passed by ref so the variable generator can replace the list it
            // compares against.
            Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
            VariablesPart variPart = panel.Parts.Get<VariablesPart>();
            // The previous event list is read before layout generation and is then handed by ref
            // to GenerateEvents.
            lastEvents = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedEvents();

            ((FormDesignerPart)part).StartCollectControls();
            // Layout must be generated while collection is active, because control names resolved
            // during this call are sorted into the new, same and delete collections that
            // GenerateEvents reads below.
            string layout = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GenerateLayout();
            ((FormDesignerPart)part).EndCollectControls();

            //generate events from designer events
            BaseCollection<CodeFragment> enmethods;
            Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateEvents(part, 
                new VirtualEventsPart(((FormDesignerPart)part).KBObject).Source, 
                sameVariables, deleteVariables, ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, 
                out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out enmethods);

            // When dm is set, each generated method with Protected visibility is passed to it, and
            // the resulting arguments replace the method's MethodDefAttribute before the code text
            // is built.
            if (((FormDesignerPart)part).dm != null)
            {
                foreach (CodeFragment cf in enmethods)
                {
                    if (cf is MethodCode)
                    {
                        MethodCode m = (MethodCode)cf;
                        MethodDefAttribute methodDef = m.GetAttr<MethodDefAttribute>();
                        if (methodDef != null && methodDef.Visibility == MethodVisibilityType_Enum.Protected)
                        {
                            UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(m.MethodName, m.ToString(),
                                (IMethodNode)m.Tag,
                                methodDef);

                            ((FormDesignerPart)part).dm(part, args);
                            m.SetAttr(args.ToAttribute());
                        }
                    }
                }
            }

            StringBuilder sbCode = new StringBuilder();

            // Every generated fragment, not only methods, goes into the events text, one per line.
            foreach (CodeFragment cf in enmethods)
            {
                sbCode.AppendLine(cf.ToString());
            }

            string detail = Genexus.Common.VariableTransformation.ToXml<KMString>(variPart);
            string conditions = "";

            StringBuilder sb = new StringBuilder();

            sb.Append("<detail variables=\"");
            // Attribute values are HTML-encoded so quotes and angle brackets cannot end the
            // attribute early; LoadXml decodes them once.
            sb.Append(WebUtility.HtmlEncode(detail));

            sb.Append("\" events=\"");
            // The event code is escaped twice, so after LoadXml decodes the attribute once, the
            // value still carries the SecurityElement escaping.
            sb.Append(WebUtility.HtmlEncode(SecurityElement.Escape(sbCode.ToString())));

            sb.Append("\" conditions=\"");
            sb.Append(WebUtility.HtmlEncode(conditions));

            sb.Append("\" rules=\"");
            sb.Append(WebUtility.HtmlEncode(panel.Parts.Get<VirtualRulesPart>().Source));

            sb.Append("\">");
            // The layout is inserted unescaped as the element's child content, so it must already
            // be well-formed XML.
            sb.Append(layout);
            sb.Append("</detail>");

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(sb.ToString());

            // Loading the compact XML replaces the pattern instance's content, and UpdateParts
            // then refreshes the object's parts from it.
            panel.PatternPart.Instance.Load(doc.DocumentElement, SerializationFormat.Compact);
            ((FormDesignerPart)part).KBObject.UpdateParts();

            if (UIServices.IsUIAvailable)
            {
                IGxDocument document;
                // If the panel is open in the editor, only the first layout document part is
                // marked dirty, so the UI shows the layout as changed.
                if (UIServices.DocumentManager.IsOpenDocument(panel, out document))
                {
                    foreach (IGxDocumentPart docPart in document.GetDocumentParts())
                    {
                        if (docPart.Part is VirtualLayoutPart)
                        {
                            docPart.Dirty = true;
                            break;
                        }
                    }
                }
            }

            OutputMessages output = new OutputMessages();
            // On failure, the collections gathered during layout generation are dropped before
            // throwing, so later calls see no stale tracking data.
            if (!((FormDesignerPart)part).KBObject.Validate(output))
            {
                ((FormDesignerPart)part).ReleaseCollectControls();
                throw new ValidationException(string.Format(Messages.ErrorValidatingObject, ((FormDesignerPart)part).KBObject.Name), output);
            }
        }

        /// <summary>
        /// Refreshes each node's generator-related properties, then stores the variable, event and
        /// control lists on the root element so the next save compares against them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
        {
            foreach (BaseDesignerNode node in GetNodesCollection(true))
            {
                node.UpdatePropertiesUsedInGenerator();
            }
            RootElement.SetLastGeneratedVariables(lastVariables);
            RootElement.SetLastGeneratedEvents(lastEvents);
            // After EndCollectControls, _lastControls holds the names produced by the latest
            // layout run.
            RootElement.SetLastGeneratedControls(_lastControls);
        }

        /// <summary>
        /// Clears the per-run collections; _lastControls and the running flag are left untouched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReleaseCollectControls()
        {
            _newControls = null;
            _deleteControls = null;
            _sameControls = null;
            _newLastControls = null;
        }

        /// <summary>
        /// Any name still in _lastControls was never matched during layout generation, so it is
        /// treated as deleted. For example, if the last list held A and B and only A was resolved
        /// again, B goes to _deleteControls and _lastControls becomes this run's list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EndCollectControls()
        {
            _insideWebFormGenerator = false;
            _deleteControls.AddRange(_lastControls);
            _lastControls = _newLastControls;
        }

        private bool RuningFormGenerator
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _insideWebFormGenerator;
			}
		}

        /// <summary>
        /// Read-only text dump of the designer tree: depth-first pre-order, with each node's
        /// non-default, non-internal properties written as "Display Name = value;".
        /// </summary>
        public string Source
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				int spaces = 3;
				StringBuilder sb = new StringBuilder();
				// Each stack entry pairs a depth with a node; an explicit stack walks the tree
				// without recursion.
				Stack<ValueTuple<int, BaseDesignerNode>> p = new Stack<ValueTuple<int, BaseDesignerNode>>();

				if (_RootNode != null)
				{
					p.Push(new ValueTuple<int, BaseDesignerNode>(0, (BaseDesignerNode)_RootNode));
				}

				while (p.Count > 0)
				{
					ValueTuple<int, BaseDesignerNode> tn = p.Pop();

					// The root, at depth 0, gets no header line. A depth-1 node prints "-->Name;"
					// and a depth-2 node prints "   -->Name;"; their properties are indented by 3
					// and 6 spaces.
					if (tn.Item1 > 0)
					{
						string indentationNode = new string(' ', (tn.Item1 - 1) * spaces);
						string level = new string('-', spaces - 1);
						sb.AppendLine(indentationNode + level + ">" + tn.Item2.Name + ";");
					}

					string indentation = new string(' ', tn.Item1 * spaces);

					foreach (Property prop in tn.Item2.Properties.Properties)
					{
						if (prop.IsDefault)
							continue;

						if (InternalProperties.Contains(prop.Name))
							continue;

						string val = tn.Item2.Properties.GetPropertyDescriptor(prop.Name).DisplayName;
						string value = tn.Item2.Properties.GetPropertyValueString(prop.Name);

						sb.AppendLine(indentation + val + " = " + value + ";");
					}

					// This increments only the popped tuple's copy and gives the depth for the
					// children.
					tn.Item1++;
					// Children are pushed in reverse so the first child is popped, and printed,
					// first.
					foreach (BaseDesignerNode child in Enumerable.Reverse<BaseDesignerNode>(tn.Item2.Nodes))
					{
						p.Push(new ValueTuple<int, BaseDesignerNode>(tn.Item1, child));
					}
				}
				return sb.ToString();
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				throw new NotSupportedException();
			}
		}

        /// <summary>
        /// Must run before layout generation: it turns on the flag that
        /// BeforeReturnGetControlNameFromId checks and loads the previous run's control names to
        /// compare against.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartCollectControls()
        {
            _insideWebFormGenerator = true;
            _newControls = new BaseCollection<string>();
            _sameControls = new Dictionary<string, string>();
            _deleteControls = new BaseCollection<string>();
            _newLastControls = new List<string>();
            _lastControls = RootElement.LastGeneratedControls();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void BeforeReturnGetControlNameFromId(UDM.BaseDesignerNode baseDesignerNode, Generator.ControlDefAttribute controlDefAtt, string newName, string oldName)
        {
            // Outside a layout run, name resolution records nothing; form-type controls are never
            // tracked.
            if (RuningFormGenerator)
            {
                if (ControlType.Form != controlDefAtt.ControlType)
                {
                    // A previously generated old name is mapped to its new name and removed from
                    // _lastControls, so EndCollectControls will not count it as deleted; otherwise
                    // the new name is recorded as added.
                    if (_lastControls.Contains(oldName))
                    {
                        _sameControls[oldName] = newName;
                        _lastControls.Remove(oldName);
                    }
                    else
                    {
                        _newControls.Add(newName);
                    }
                    // Every tracked control, whether kept or new, is listed under its new name for
                    // the next save's comparison.
                    _newLastControls.Add(newName);
                }
            }
        }
    }
}
