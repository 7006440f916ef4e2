/*
 * Rebuilds an SD panel's pattern instance from the form designer's node tree and reports which
 * generated variables, events and controls are new, kept or gone. OnSaveSDPanel compares freshly
 * generated variables and events with the lists from the previous generation. It runs layout
 * generation inside a StartCollectControls/EndCollectControls bracket, during which
 * BeforeReturnGetControlNameFromId sorts control names into same, new and deleted sets. It then
 * wraps variables, events, rules and layout in a detail element and loads that into the pattern
 * part. UpdateInformationOfGeneratedItems stores the resulting name lists on the root node, and
 * Source renders the tree as indented property text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	[KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
	[Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
	public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
	{
        /// <summary>
        /// The variable diff comes first because its same and deleted sets feed event generation.
        /// The layout diff must also finish before events are generated, because GenerateEvents
        /// reads _sameControls and _deleteControls.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnSaveSDPanel(object part, ref List<string> lastVariables, out BaseCollection<Generator.FormVariable> newVariables, out BaseCollection<Generator.FormVariable> deleteVariables, out BaseCollection<Generator.FormVariable> sameVariables, out BaseCollection<MethodCode> newMethods, out BaseCollection<MethodCode> deleteMethods, out BaseCollection<ReplaceMethod> sameMethods, out List<string> lastEvents)
        {
            SDPanel designer = ((KBObjectPart)part).KBObject as SDPanel;
            VariablesPart variables = (VariablesPart)designer.Variables;

            // lastVariables is passed by ref, so the caller receives the updated list for
            // UpdateInformationOfGeneratedItems.
            Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
            // The previous event list is read from the root before generation and passed by ref,
            // so GenerateEvents can replace it with the new list handed back through the out
            // parameter.
            lastEvents = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedEvents();
            ((FormDesignerPart)part).StartCollectControls();
            // This must sit between StartCollectControls and EndCollectControls. Only then does
            // RuningFormGenerator report true, and the control names met during layout generation
            // are recorded.
            string layout = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GenerateLayout();
            ((FormDesignerPart)part).EndCollectControls();
            BaseCollection<CodeFragment> blocks;
            Generator.Generator.GenerateEvents(part, new VirtualEventsPart(((FormDesignerPart)part).KBObject).Source, sameVariables, deleteVariables, ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out blocks);

            // The customization hook is offered only for method blocks with a definition and
            // public visibility. Whatever modifier the handler leaves in args is written back onto
            // the block before it is turned into text.
            if (((FormDesignerPart)part).DoOnSaveSDPanel != null)
            {
                foreach (CodeFragment block in blocks)
                {
                    MethodCode method = block as MethodCode;
                    if (method == null || method.MethodDef == null)
                        continue;
                    if (method.MethodDef.Visibility != MethodVisibilityType_Enum.Public)
                        continue;
                    UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(method.Name, method.Signature, method.MethodNode, method.MethodDef);
                    ((FormDesignerPart)part).DoOnSaveSDPanel(part, args);
                    method.Modifier = args.Modifier;
                }
            }

            StringBuilder sb = new StringBuilder();
            foreach (CodeFragment block in blocks)
                sb.AppendLine(block.ToString());
            string variablesXml = VariableTransformation.ToXml<KMString>(variables);
            string conditions = "";
            StringBuilder sb2 = new StringBuilder();
            sb2.Append("<detail variables=\"");
            // Variables, events and rules go into attribute values, so they are escaped to keep
            // quotes and angle brackets from breaking the XML. The layout is appended unescaped as
            // child markup.
            sb2.Append(SecurityElement.Escape(variablesXml));
            sb2.Append("\" events=\"");
            sb2.Append(SecurityElement.Escape(sb.ToString().Trim()));
            sb2.Append("\" conditions=\"");
            sb2.Append(SecurityElement.Escape(conditions));
            sb2.Append("\" rules=\"");
            sb2.Append(SecurityElement.Escape(designer.Parts.Get<VirtualRulesPart>().Source));
            sb2.Append("\">");
            sb2.Append(layout);
            sb2.Append("</detail>");

            XmlDocument xdoc = new XmlDocument();
            // LoadXml throws if the generated layout is not well-formed, and then nothing is
            // loaded into the pattern instance.
            xdoc.LoadXml(sb2.ToString());
            designer.PatternPart.Instance.LoadFrom(xdoc.DocumentElement, SerializationFormat.Normalized);
            ((FormDesignerPart)part).KBObject.SetDirty();

            IGxDocument document;
            // If the panel is open in an editor, only the first VirtualLayoutPart document is
            // flagged as modified.
            if (UIServices.IsAvailable && UIServices.DocumentManager.IsOpenDocument(designer, out document))
            {
                foreach (IGxDocumentPart doc in document.GetDocumentParts())
                {
                    if (doc.Part is VirtualLayoutPart)
                    {
                        doc.Modified = true;
                        break;
                    }
                }
            }

            OutputMessages messages = new OutputMessages();
            // On success the method returns with the collected control sets still in place. On
            // failure the sets are released first, and a ValidationException carries the
            // validation messages.
            if (((FormDesignerPart)part).KBObject.Validate(messages))
                return;

            ((FormDesignerPart)part).ReleaseCollectControls();
            throw new ValidationException(string.Format(MessageManager.GetMessage("WebObjectDesigner_CantSaveSD"), ((FormDesignerPart)part).KBObject.Name), messages);
        }

		/// <summary>
		/// Each node refreshes its generator-related properties. The root then receives the
		/// variable and event lists together with _lastControls, which EndCollectControls has
		/// already replaced with this generation's names.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
        {
            IEnumerable<BaseDesignerNode> nodes = this.GetNodesCollection(true);
            foreach (BaseDesignerNode node in nodes)
            {
                node.UpdatePropertiesUsedInGenerator();
            }

            this.RootElement.SetLastGeneratedVariables(lastVariables);
            this.RootElement.SetLastGeneratedEvents(lastEvents);
            this.RootElement.SetLastGeneratedControls(_lastControls);
        }

		/// <summary>
		/// After this, BeforeReturnGetControlNameFromId cannot run its recording branch unless
		/// StartCollectControls runs again. _lastControls is left as it is.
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
		/// Any names still left in _lastControls were not matched during generation, so they count
		/// as deleted. Example: the last list is [a, b] and generation sees a and c. The result is
		/// same {a: a}, new [c], deleted [b], and the next last list is [a, c].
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
            get { return _insideWebFormGenerator; }
        }

        /// <summary>
        /// Walks the tree depth-first with an explicit stack. Children are pushed in reverse, so
        /// they pop in their original order. The root prints no header line. A level-2 node prints
        /// "   --&gt;Name;" (3 spaces, then "--"), and its properties are indented by 6 spaces.
        /// </summary>
        public string Source
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                int treeWidth = 3;
                StringBuilder sb = new StringBuilder();
                Stack<(int level, BaseDesignerNode node)> nt = new Stack<(int level, BaseDesignerNode node)>();
                if (_RootNode != null)
                    nt.Push(new ValueTuple<int, BaseDesignerNode>(0, _RootNode));
                string dash;
                string index;
                string separator = new string('-', treeWidth - 1);
                while (nt.Count > 0)
                {
                    var t = nt.Pop();
                    if (t.level > 0)
                    {
                        // Print current node's source code //
                        dash = new string(' ', (t.level - 1) * treeWidth);
                        sb.AppendLine(dash + separator + ">" + t.node.Name + ";");
                    }
                    index = new string(' ', t.level * treeWidth);
                    PropertiesObject properties = (PropertiesObject)t.node.Properties;
                    foreach (Jalnora.Common.Properties.Property p in properties.Properties)
                    {
                        // Only properties that differ from their defaults and are not listed in
                        // InternalProperties are printed.
                        if (p.IsDefault)
                            continue;
                        if (this.InternalProperties.Contains(p.Name))
                            continue;
                        string pName = properties.GetPropertyDefinition(p.Name).DisplayName;
                        string pValue = properties.GetPropertyValueString(p.Name);
                        sb.AppendLine(index + pName + " = " + pValue + ";");
                    }
                    // t is a local copy of the tuple, so raising its level only sets the depth for
                    // the children pushed below.
                    t.level += 1;
                    // Add node's children to stack //
                    foreach (BaseDesignerNode item in Enumerable.Reverse(t.node.Nodes()))
                    {
                        nt.Push(new ValueTuple<int, BaseDesignerNode>(t.level, item));
                    }
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Starts a collection pass with empty result sets and the control names saved on the root
        /// at the previous generation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartCollectControls()
        {
            _sameControls = new Dictionary<string, string>();
            _lastControls = RootElement.LastGeneratedControls();
            _newLastControls = new List<string>();
            _deleteControls = new BaseCollection<string>();
            _newControls = new BaseCollection<string>();
            _insideWebFormGenerator = true;
        }

        /// <summary>
        /// Let Me know if we are new  ,same or deleted.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
        {
            // Names are recorded only between StartCollectControls and EndCollectControls.
            // Controls whose VisibleProperty is 0 are skipped entirely.
            if (RuningFormGenerator)
            {
                if (controlDefAtt.VisibleProperty == 0)
                    return;

                // A match on the old name removes it from _lastControls so EndCollectControls will
                // not treat it as deleted. It also maps the old name to the new one for renames.
                // If the same old name arrives a second time after its removal, it is counted as
                // new.
                if (_lastControls.Contains(oldName))
                {
                    _lastControls.Remove(oldName);
                    _sameControls[oldName] = newName;
                }
                else
                {
                    _newControls.Add(newName);
                }
                _newLastControls.Add(newName);
            }
        }
	}
}
