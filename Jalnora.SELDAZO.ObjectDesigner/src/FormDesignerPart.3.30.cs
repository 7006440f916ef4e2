/*
 * Rebuilds an SD panel's pattern instance from the designer tree and renders that tree as indented
 * text. OnSaveSDPanel compares variables, controls and events with the names recorded at the last
 * generation. It builds a detail XML element from variables, event code, rules and layout, loads
 * it into the pattern part, refreshes the object and validates it. Control names are recorded only
 * between StartCollectControls and EndCollectControls, when BeforeReturnGetControlNameFromId sorts
 * each one into kept, new or deleted. UpdateInformationOfGeneratedItems then stores the resulting
 * lists on the root node for the next comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security;
using System.Xml;
using System.Xml.XPath;

using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;

using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using Artech.Packages.Patterns.Objects;

using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Services;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        #region World Renamer

        #region IgnoreNamesWhenSaveFile

        /// <summary>
        /// The part argument must be a FormDesignerPart whose KBObject is an SDPanel; otherwise a
        /// cast fails or sdpanel is null and the next dereference throws.
        /// </summary>
        private static void OnSaveSDPanel(Object part,
            ref List<string> lastVariables,
            out BaseCollection<FormVariable> newVariables,
            out BaseCollection<FormVariable> deleteVariables,
            out BaseCollection<FormVariable> sameVariables,
            out BaseCollection<MethodCode> newMethods,
            out BaseCollection<MethodCode> deleteMethods,
            out BaseCollection<ReplaceMethod> sameMethods,
            out List<string> lastEvents)
        {
            SDPanel sdpanel = ((FormDesignerPart)part).KBObject as SDPanel;

            Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);

            VariablesPart varsPart = (VariablesPart)sdpanel.Parts.Get(VariablesPart.PartType);

            // Read before event generation, which receives this list by ref as the previous state
            // to compare against.
            lastEvents = ((BaseDesignerRootNode)((FormDesignerPart)part).RootElement).LastGeneratedEvents();

            ((FormDesignerPart)part).StartCollectControls();
            // The control lists are only filled while the layout is generated, so the comparison
            // state must be started before GenerateLayout and closed after it, before
            // GenerateEvents reads _sameControls and _deleteControls.
            string layout = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GenerateLayout();
            ((FormDesignerPart)part).EndCollectControls();

            BaseCollection<CodeFragment> cfs;
            Generator.Generator.GenerateEvents(part, new VirtualEventsPart(((FormDesignerPart)part).KBObject), sameVariables, deleteVariables, ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out cfs);

            // Each public method fragment goes to the handler under the same old and new name, and
            // whatever body the handler leaves in args.EventCode replaces the code between the
            // fragment's braces.
            if (((FormDesignerPart)part).OnAfterTransferEventOrFuncCode != null)
            {
                foreach (CodeFragment cf in cfs)
                {
                    MethodCode mcode = cf as MethodCode;
                    if (mcode == null || mcode.MethodDef == null)
                        continue;

                    if (mcode.MethodDef.Visibility != MethodVisibilityType_Enum.Public)
                        continue;

                    string oldMethodName = mcode.MethodName;
                    string newMethodName = mcode.MethodName;

                    UserMethodCustomizationArgs args = new UserMethodCustomizationArgs(oldMethodName, newMethodName, mcode, mcode.MethodDef);
                    ((FormDesignerPart)part).OnAfterTransferEventOrFuncCode(part, args);

                    mcode.ReplaceCodeBetweenBraces(args.EventCode);
                }
            }

            StringBuilder events = new StringBuilder();
            foreach (CodeFragment item in cfs)
            {
                events.Append(item.ToString());
            }

            string currVariables = Genexus.Common.VariableTransformation.ToXml<Jalnora.Common.Properties.KMString>(varsPart);
            string conditions = "";

            // Generate XML
            StringBuilder sb = new StringBuilder();

            // Every attribute value is passed through SecurityElement.Escape so quotes, ampersands
            // and angle brackets in code or rules cannot break the attribute; conditions is always
            // empty here.
            sb.Append("<detail variables=\"");
            sb.Append(SecurityElement.Escape(currVariables));

            sb.Append("\" events=\"");
            sb.Append(SecurityElement.Escape(events.ToString().Trim()));

            sb.Append("\" conditions=\"");
            sb.Append(SecurityElement.Escape(conditions));

            sb.Append("\" rules=\"");
            VirtualRulesPart virtualRuleParts = sdpanel.Parts.Get<VirtualRulesPart>();
            sb.Append(SecurityElement.Escape(virtualRuleParts.Source));

            sb.Append("\">");

            // The layout is inserted unescaped as child markup, so it must already be well-formed
            // XML or LoadXml below throws.
            sb.Append(layout);

            #region End

            sb.Append("</detail>");

            #endregion

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(sb.ToString());

            sdpanel.PatternPart.Instance.LoadFrom(doc.DocumentElement, SerializationFormat.Xml);

            ((FormDesignerPart)part).KBObject.Refresh();

            IGxDocument document;
            // Only the first VirtualLayoutPart of an open editor is flagged dirty, so the editor
            // reflects the regenerated layout.
            if (UIServices.DocumentManager != null && UIServices.DocumentManager.IsOpenDocument(sdpanel, out document))
            {
                foreach (IGxDocumentPart item in document.GetDocumentParts())
                {
                    if (item.Part is VirtualLayoutPart)
                    {
                        item.IsDirty = true;
                        break;
                    }
                }
            }

            OutputMessages messages = new OutputMessages();
            // On failure the collection state is cleared before throwing, and the validation
            // messages travel with the exception.
            if (!((FormDesignerPart)part).KBObject.Validate(messages))
            {
                ((FormDesignerPart)part).ReleaseCollectControls();
                throw new ValidationException(string.Format(KBExceptionMessages.ErrorSavingFile, ((FormDesignerPart)part).KBObject.Name), messages);
            }
        }

        #endregion

        #endregion


        #region Methods

        #region IFormWorldSaverHandler Members

        /// <summary>
        /// Must run after a generation, because _lastControls then holds the control names produced
        /// by that run, not the previous ones.
        /// </summary>
        public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
        {
            foreach (BaseDesignerNode item in GetNodesCollection(true))
            {
                item.UpdatePropertiesUsedInGenerator();
            }
            RootElement.SetLastGeneratedVariables(lastVariables);
            RootElement.SetLastGeneratedEvents(lastEvents);
            RootElement.SetLastGeneratedControls(_lastControls);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sets the flag that enables recording and seeds _lastControls with the names saved at the
        /// previous generation.
        /// </summary>
        private void StartCollectControls()
        {
            _insideWebFormGenerator = true;
            this._newControls = new BaseCollection<string>();
            this._deleteControls = new BaseCollection<string>();
            this._sameControls = new Dictionary<string, string>();
            this._lastControls = RootElement.LastGeneratedControls();
            this._newLastControls = new List<string>();
        }

        private void ReleaseCollectControls()
        {
            this._newControls = null;
            this._deleteControls = null;
            this._sameControls = null;
            this._newLastControls = null;
        }

        /// <summary>
        /// Names still left in _lastControls were not matched during layout generation, so they
        /// become deletions; the newly produced names become the baseline.
        /// </summary>
        private void EndCollectControls()
        {
            _insideWebFormGenerator = false;
            _deleteControls.AddRange(_lastControls);
            this._lastControls = this._newLastControls;
        }

        private bool RuningFormGenerator
        {
            get { return _insideWebFormGenerator; }
        }

        /// <summary>
        /// Example: last controls [A, B]; layout yields A renamed to A2 plus a new C. The result is
        /// _sameControls {A: A2}, _newControls [C] and _newLastControls [A2, C]. EndCollectControls
        /// then deletes [B].
        /// </summary>
        internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
        {
            if (!RuningFormGenerator)
                return;

            // Nodes with no control definition are not tracked as controls.
            if (controlDefAtt.Type == ControlDefType.None)
                return;

            // A matched old name is removed so that whatever remains at the end counts as deleted;
            // a duplicate old name matches only once.
            if (_lastControls.Contains(oldName))
            {
                _sameControls[oldName] = newName;
                _lastControls.Remove(oldName);
            }
            else
            {
                _newControls.Add(newName);
            }
            // Every tracked name, kept or new, forms the list saved for the next generation.
            _newLastControls.Add(newName);
        }

        #endregion

        #endregion

        /// <summary>
        /// Text form of the designer tree, written as ';'-terminated entries with no line breaks.
        /// </summary>
        public string Source
        {
            get
            {
                // Indent width per depth; the tuple element also named level holds the depth.
                int level = 3; // 3 spaces for each level

                StringBuilder sb = new StringBuilder();
                Stack<(int level, BaseDesignerNode node)> nodes = new Stack<(int level, BaseDesignerNode node)>();

                if (_RootNode != null)
                    nodes.Push((0, (BaseDesignerNode)_RootNode));

                // Depth-first preorder walk with an explicit stack, so deep trees do not recurse.
                while (nodes.Count > 0)
                {
                    (int level, BaseDesignerNode node) lastNode = nodes.Pop();

                    if (lastNode.level > 0)
                    {
                        // Example: a node named Grid at depth 2 gives three spaces plus
                        // "-->Grid;", and its properties get six spaces. The root writes no
                        // header, only its properties.
                        string curr = new string(' ', (lastNode.level - 1) * level);

                        string curr2 = new string('-', level - 1);

                        sb.Append(curr + curr2 + ">" + lastNode.node.Name + ";");
                    }

                    string lastKey = new string(' ', lastNode.level * level);
                    PropertiesObject properties = lastNode.node.Properties;

                    foreach (Property prop in properties.Properties)
                    {
                        // Only values changed from their defaults are listed, and names in
                        // InternalProperties are hidden.
                        if (prop.IsDefault
                            || InternalProperties.Contains(prop.Name))
                            continue;

                        string lastName = properties.GetPropertyDescriptor(prop.Name).DisplayName;
                        string lastVal = properties.GetPropertyValueString(prop.Name);

                        sb.Append(lastKey + lastName + " = " + lastVal + ";");
                    }

                    // This changes only the popped tuple copy, giving children a depth one greater
                    // than this node.
                    lastNode.level++;

                    // Children are pushed in reverse so they pop, and print, in their original
                    // order.
                    IEnumerable<BaseDesignerNode> reverse = ((IEnumerable<BaseDesignerNode>)lastNode.node.ChildNodes).Reverse();
                    foreach (BaseDesignerNode child in reverse)
                    {
                        nodes.Push((lastNode.level, child));
                    }
                }

                return sb.ToString();
            }
            set
            {
                // The text is output-only and cannot be parsed back into a tree.
                throw new NotSupportedException();
            }
        }
    }
}
