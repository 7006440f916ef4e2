/*
 * Saves a designer tree into an SD panel. It regenerates variables, layout and events from the
 * tree, compares them with the names produced by the previous save, writes the result into the
 * panel's pattern instance and validates it. Control names are tracked inside a collection window:
 * StartCollectControls loads the previous control list, BeforeReturnGetControlNameFromId sorts
 * each name into same or new while the window is open, and EndCollectControls marks leftovers as
 * deleted and swaps in the fresh list. UpdateInformationOfGeneratedItems then stores the last
 * variables, events and controls on the root element for the next comparison. Source renders the
 * tree as indented text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using System.Xml;
using System.Windows.Forms;
using System.Xml.XPath;
using System.Runtime.InteropServices;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Interfaces;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Entities;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Strings;
using Artech.Common.Helpers.Types;
using Artech.Common.Helpers.XMLParser;
using Artech.Common.Helpers.Errors;
using Artech.Common.Properties;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;
using GarmeLin.WorkWithDevices.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    [KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder", Description = "Designer")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        /// <summary>
        /// The part must be a FormDesignerPart whose object is an SDPanel. The order matters: the
        /// collection window wraps only layout generation, so the same and deleted control sets are
        /// complete before GenerateEvents reads them.
        /// </summary>
        private static void OnSaveSDPanel(object part,
            ref List<string> lastVariables,
            out BaseCollection<FormVariable> newVariables,
            out BaseCollection<FormVariable> deleteVariables,
            out BaseCollection<FormVariable> sameVariables,
            out BaseCollection<MethodCode> newMethods,
            out BaseCollection<MethodCode> deleteMethods,
            out BaseCollection<ReplaceMethod> sameMethods,
            out List<string> lastEvents)
        {
            VariablesPart variablesPart;
            SDPanel sdPanel;
            BaseCollection<CodeFragment> rules;
            string layout;
            StringBuilder events;
            string variables;
            string conditions;
            StringBuilder res;
            XmlDocument doc;
            OutputMessages errors;
            sdPanel = ((KBObjectPart)part).KBObject as SDPanel;
            // Splits variables into new, same and deleted against lastVariables, which is passed
            // by ref and updated for the caller.
            Generator.Generator.GenerateVariablesForSDPanel(part, out newVariables, out sameVariables, out deleteVariables, ref lastVariables);
            variablesPart = sdPanel.Variables;
            // The previous event names are read before generation, which can then rewrite the list
            // by ref.
            lastEvents = ((FormDesignerPart)part).RootElement.LastGeneratedEvents();
            ((FormDesignerPart)part).StartCollectControls();
            layout = ((ISDRootLayoutGenerator)((FormDesignerPart)part).RootElement).GenerateLayout();
            ((FormDesignerPart)part).EndCollectControls();
            Generator.Generator.GenerateEvents(part, new VirtualEventsPart(((KBObjectPart)part).KBObject).Source, sameVariables, deleteVariables, ((FormDesignerPart)part)._sameControls, ((FormDesignerPart)part)._deleteControls, out newMethods, out deleteMethods, out sameMethods, ref lastEvents, out rules);
            #region Event methods (customization)
            // The customization handler only sees protected methods that carry a node attribute,
            // and it can replace their code through the event args.
            if (((FormDesignerPart)part).ei != null)
            {
                foreach (CodeFragment fragment in rules)
                {
                    if (fragment is MethodCode)
                    {
                        MethodCode methodCode = fragment as MethodCode;
                        if (methodCode.NodeAttribute != null)
                        {
                            if (methodCode.NodeAttribute.Visibility == MethodVisibilityType_Enum.Protected)
                            {
                                UserMethodCustomizationEventArgs args =
                                    new UserMethodCustomizationEventArgs(
                                        methodCode.Name,
                                        methodCode.Code,
                                        methodCode.Node,
                                        methodCode.NodeAttribute);

                                ((FormDesignerPart)part).ei(part, args);

                                // The method code is replaced in place, so the events text built
                                // below already includes the handler's change.
                                methodCode.Code = args.Code;
                            }
                        }
                    }
                }
            }
            #endregion
            events = new StringBuilder();
            // Fragments are joined in rule order with no separator and then formatted as a whole.
            foreach (CodeFragment fragment in rules)
            {
                events.Append(fragment.ToString());
            }
            variables = VariableTransformation.ToXml<KMString>(variablesPart);
            // Conditions are always written as an empty attribute.
            conditions = "";
            // The attribute values are XML-encoded, but the layout is inserted raw as the element
            // content, so it must itself be well-formed XML.
            res = new StringBuilder();
            res.Append("<detail variables=\"");
            res.Append(Strings.XMLEncode(variables));
            res.Append("\" events=\"");
            res.Append(Strings.XMLEncode(CodeFormatter.Format(events.ToString())));
            res.Append("\" conditions=\"");
            res.Append(Strings.XMLEncode(conditions));
            res.Append("\" rules=\"");
            res.Append(Strings.XMLEncode(sdPanel.Parts.Get<VirtualRulesPart>().ToXml()));
            res.Append("\">");
            res.Append(layout);
            res.Append("</detail>");
            doc = new XmlDocument();
            // LoadXml throws on malformed output before the pattern instance is changed.
            doc.LoadXml(res.ToString());
            sdPanel.PatternPart.Instance.Deserialize(doc.OuterXml, SerializationFormat.Xml);
            ((KBObjectPart)part).KBObject.SetDirty();
            // The designer is refreshed only when the UI is running and the panel is open, and
            // only the first layout part is refreshed.
            if (UIServices.IsInitialized)
            {
                IGxDocument document;
                if (UIServices.DocumentManager.IsOpenDocument(sdPanel, out document))
                {
                    foreach (IGxDocumentPart documentPart in document.GetDocumentParts())
                    {
                        if (documentPart.Part is VirtualLayoutPart)
                        {
                            documentPart.Refresh(true);
                            break;
                        }
                    }
                }
            }
            errors = new OutputMessages();
            // Validation runs after deserialization, so the object is already changed and marked
            // dirty when the exception is thrown. The collected control lists are cleared first.
            if (!((KBObjectPart)part).KBObject.Validate(errors))
            {
                ((FormDesignerPart)part).ReleaseCollectControls();
                throw new ValidationException(string.Format(Messages.ErrorSavingObject, ((KBObjectPart)part).KBObject.Name), errors);
            }
        }

        /// <summary>
        /// After a save, _lastControls holds the list built during the last collection window, so
        /// this call persists it together with the variable and event lists.
        /// </summary>
        public void UpdateInformationOfGeneratedItems(List<string> lastVariables, List<string> lastEvents)
        {
            foreach (BaseDesignerNode node in this.GetNodesCollection(true))
            {
                node.UpdatePropertiesUsedInGenerator();
            }

            this.RootElement.SetLastGeneratedVariables(lastVariables);
            this.RootElement.SetLastGeneratedEvents(lastEvents);
            this.RootElement.SetLastGeneratedControls(_lastControls);
        }

        /// <summary>
        /// True from StartCollectControls until EndCollectControls. Outside that window,
        /// control-name callbacks are ignored.
        /// </summary>
        private bool _insideWebFormGenerator;
        private bool RuningFormGenerator
        {
            get { return _insideWebFormGenerator; }
        }

        private void ReleaseCollectControls()
        {
            _newLastControls = null;
            _newControls = null;
            _sameControls = null;
            _deleteControls = null;
        }

        /// <summary>
        /// Starts with empty result sets and takes the previously generated control names as
        /// candidates for deletion.
        /// </summary>
        private void StartCollectControls()
        {
            _insideWebFormGenerator = true;
            _lastControls = this.RootElement.LastGeneratedControls(); ;
            _newControls = new BaseCollection<string>();
            _sameControls = new Dictionary<string, string>();
            _deleteControls = new BaseCollection<string>();

            _newLastControls = new List<string>();
        }

        private void EndCollectControls()
        {
            if (RuningFormGenerator)
            {
                _insideWebFormGenerator = false;
            }
            // Leftovers must become deletes before the list is replaced. For example, if last =
            // {A, B} and only A was matched, B is deleted and the list becomes the names recorded
            // during this pass.
            _deleteControls.AddRange(_lastControls);
            _lastControls = this._newLastControls;
        }

        public string Source
        {
            get
            {
                // Each depth level adds three spaces. The child marker is two dashes and a '>'.
                const int alinea = 3;
                StringBuilder sb = new StringBuilder();

                // An explicit stack walks the tree depth-first in pre-order, so each node is
                // written before its children.
                Stack<(int level, BaseDesignerNode node)> _stack = new Stack<(int, BaseDesignerNode)>();

                if (_RootNode != null)
                {
                    _stack.Push((0, _RootNode));
                }

                while (_stack.Count > 0)
                {
                    var element = _stack.Pop();

                    // The root (level 0) gets no header, only its properties.
                    if (element.level > 0)
                    {
                        string parentindent = new string(' ', (element.level - 1) * alinea);

                        // At level 2 this writes three spaces followed by "-->Name;". At level 1
                        // it writes "-->Name;".
                        sb.Append(string.Concat(parentindent, new string('-', alinea - 1), ">", element.node.Name, ";"));
                    }

                    string indent = new string(' ', element.level * alinea);

                    foreach (Property property in element.node.Properties.Properties)
                    {
                        // Internal and private properties are left out of the text.
                        if (this.InternalProperties.Contains(property.Name))
                            continue;

                        if (property.IsPrivate)
                            continue;

                        string name = element.node.Properties.GetProperty(property.Name).Name;
                        string value = element.node.Properties.GetPropertyValueString(property.Name);

                        // No line breaks are written, so entries are separated only by their
                        // semicolons.
                        sb.Append(string.Concat(indent, name, " = ", value, ";"));
                    }

                    // The popped tuple is a local copy, so this only sets the depth for its
                    // children, one level deeper.
                    element.level++;

                    // Children are pushed in reverse so they pop in their original order.
                    foreach (var child in Enumerable.Reverse<BaseDesignerNode>(element.node.ChildrenNodes))
                    {
                        _stack.Push((element.level, child));
                    }
                }

                return sb.ToString();
            }
            // The text is output only and cannot be parsed back.
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Classifies a generated control name against the previous generation. For example, with
        /// last = {A, B}: old A, new A2 records same[A] = A2 and leaves last = {B}; old C, new C
        /// adds C to new. Either way the new name joins the next list.
        /// </summary>
        internal void BeforeReturnGetControlNameFromId(BaseDesignerNode baseDesignerNode, ControlDefAttribute controlDefAtt, string newName, string oldName)
        {
            if (!RuningFormGenerator)
                return;

            // Controls whose definition type is None are not tracked at all.
            if (controlDefAtt.Type == ControlDefType_Enum.None)
                return;

            if (_lastControls.Contains(oldName))
            {
                _sameControls[oldName] = newName;
                // The matched name is removed so EndCollectControls does not mark it deleted.
                _lastControls.Remove(oldName);
            }
            else
            {
                _newControls.Add(newName);
            }
            _newLastControls.Add(newName);
        }
    }
}
