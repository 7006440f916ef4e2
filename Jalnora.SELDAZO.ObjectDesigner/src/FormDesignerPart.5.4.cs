/*
 * Holds the parts of the form designer part that serialize its data for import and export and that
 * collect the variable names its code refers to. The nested serializer writes the designer data as
 * an indented XML document, stamped with the generator id and version, into a Base64 element.
 * Variable detection gathers names from two sources: the panel's event methods, filtered through
 * customization handlers, and the code that each generating node in the designer tree produces.
 * Both routes go through the same parser and keep each name once. Tree nodes are walked
 * depth-first, lazily, by an explicit stack.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.IO;

using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Collections;
using System.Runtime.InteropServices;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Architecture.Common.Descriptors;
using Artech.Packages.Patterns;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using GarmeLin.WorkWithDevices.Parts;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.Common.Properties;
using Artech.Packages.Patterns.UI.Helpers;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Language;
using Artech.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Resources;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using static Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute;
using static Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode;
using Artech.Common.Helpers.Patterns;
using GarmeLin.WorkWithDevices.WorkSelector;
using Artech.Architecture.UI.Framework.Selection;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Artech.Common.Properties.Collections;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Resources;
using LanviRa.Patterns.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Artech.Genexus.Common.WorkSelector;
using GarmeLin.WorkWithDevices.WorkSelector.Services;
using Artech.Architecture.Common.Collections;
using Artech.Common.Helpers.Kmw;
using Jalnora.SELDAZO.Common.Utils;
using Artech.Architecture.Common.Helpers;
using System.Drawing.Design;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Collections;
using Artech.Common.Helpers.Sessions;
using Artech.Common.Helpers.Errors;
using Jalnora.SELDAZO.ObjectDesigner.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using System.Xml.Serialization;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [System.Runtime.InteropServices.Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    [KBObjectPartDescriptor("FormDesigner", "Artech.K2B.ObjectDesigner.Resources, Folder",
        Description = "Designer")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        #region Serialization
        /// <summary>
        /// Writes the part into the Kmw stream as one "Data" element whose value is the whole
        /// designer XML text.
        /// </summary>
        class KmwFormDesignerPartSerializer : KmwElementSerializer
        {
            /// <summary>
            /// Returns true only when a generator manager exists and the data was written. It
            /// returns false otherwise, and nothing is written for the part.
            /// </summary>
            public override bool Serialize(object container, string property, Type type, object value, IKmwWriter writer, KmwElementAttribute options, SerializationContext context)
            {
                FormDesignerPart fdpart = (FormDesignerPart)container;
                if (fdpart.GeneratorManager != null)
                {
                    writer.WriteStartElement("Data");
                    XmlDocument doc = new XmlDocument();
                    XmlElement element = (XmlElement)doc.CreateElement("FormDesignerData");
                    // The designer content is filled into the root element before it is attached
                    // to the document. The generator attributes are added after that.
                    fdpart.SerializeDataTo(element, SerializationFormat.ImportExport);
                    doc.AppendChild(element);
                    XmlAttribute attrGenId = doc.CreateAttribute("GeneratorId");
                    // The "D" format writes the id as 32 hex digits in hyphenated groups, with no
                    // braces.
                    attrGenId.Value = fdpart.GeneratorManager.Id.ToString("D");
                    element.Attributes.Append(attrGenId);
                    XmlAttribute attrGenVer = doc.CreateAttribute("GeneratorVersion");
                    // GetGeneratorManager returns object, so it must be cast to reach the plug-in
                    // version. This cast throws if the manager is some other type.
                    attrGenVer.Value = ((Managers.GeneratorManager)fdpart.GetGeneratorManager()).GetPlugInVersion().ToString();
                    element.Attributes.Append(attrGenVer);

                    string serializedXml = string.Empty;
                    using (StringWriter s = new StringWriter())
                    {
                        using (XmlTextWriter x = new XmlTextWriter(s))
                        {
                            x.Formatting = Formatting.Indented;

                            doc.Save(x);

                            // The text is read while the XmlTextWriter is still open, after
                            // doc.Save has written to the StringWriter.
                            serializedXml = s.ToString();
                        }
                    }
                    // The indented XML text is handed to the writer as an XBase64 value, with no
                    // name.
                    writer.WriteValue(KmwElementType.XBase64, null, serializedXml);
                    writer.WriteEndElement();
                    return true;
                }
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Rebuilds the web form from this part once control collection is finished.
        /// </summary>
        public void EndCollectControls()
        {
            Generator.Generator.GenerateWebForm(this);
        }

        /// <summary>
        /// Reads through to the panel element of the pattern part on each access. Nothing is cached
        /// here.
        /// </summary>
        public SDPanel SDPanel
        {
            get
            {
                return this.PatternPart.PanelElement;
            }
        }

        #region Variable Usage Detection

        /// <summary>
        /// Collects the distinct variable names used by the panel's event methods. It reaches them
        /// through the panel's generator part, then its layout, then that layout's events source.
        /// </summary>
        private Collection<string> GetAllVariablesInSource()
        {
            ISDRootLayoutGenerator docGen = (ISDRootLayoutGenerator)this.SDPanel.GetPart();
            WorkWithDevicesLayout layout = docGen.GetLayout();
            VirtualEventsPart events = layout.Events;

            Collection<string> allVariablesFound = new Collection<string>();

            foreach (MethodCode methodCode in this.GetMethodCodes(events.Source))
            {
                // Only methods whose visibility is AllVisibility or Optional are scanned. Methods
                // with any other visibility add no variables.
                if (methodCode.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.AllVisibility ||
                    methodCode.MethodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.Optional)
                {
                    string eventName = methodCode.Name;
                    string unparsedEventCode = methodCode.Source;
                    XmlNode methodNode = methodCode.Node;

                    bool addingRefs = true;
                    Generator.UserMethodCustomizationEventArgs args = new Generator.UserMethodCustomizationEventArgs(eventName, unparsedEventCode, methodCode.MethodDefAttribute.MethodVisibilityType);
                    // The args object is passed by reference, so the helper can replace it before
                    // the handlers see it.
                    var eventHandlers = K2BEventTasks.GetUserMethodCustomizationEventHandlers(this, ref args, true);
                    if (eventHandlers.Count != 0)
                    {
                        foreach (EventHandler<Generator.UserMethodCustomizationEventArgs> handler in eventHandlers)
                        {
                            // Handlers run in list order with a null sender. The first one that
                            // sets Cancel stops the rest and drops this method from the scan.
                            handler(null, args);
                            if (args.Cancel)
                            {
                                addingRefs = false;
                                break;
                            }
                        }
                    }

                    if (addingRefs)
                    {
                        Collection<string> variablesInSource = new Collection<string>();
                        // The text parsed is args.Str_Source, the source as it stands after the
                        // handlers ran, not the raw method source.
                        this.GetAllVariablesFromCodeBlock(args.Str_Source, ref variablesInSource);
                        // Merges this method's names into the overall list while keeping
                        // first-seen order. A name found in two methods is stored once.
                        foreach (string variable in variablesInSource)
                            if (!allVariablesFound.Contains(variable))
                                allVariablesFound.Add(variable);
                    }
                }
            }
            return allVariablesFound;
        }

        /// <summary>
        /// Gives the distinct variables in the code produced by the designer's generating nodes. It
        /// does not read the user's event source.
        /// </summary>
        private Collection<string> GetAllVariablesInGeneratedCode()
        {
            Collection<string> unparsedCodeBlocks = this.GetAllUnparsedCodeBlocks();

            return this.GetAllVariablesFromCodeBlock(unparsedCodeBlocks);
        }

        /// <summary>
        /// Fills one shared list from every block, so a name used in several blocks appears only
        /// once.
        /// </summary>
        private Collection<string> GetAllVariablesFromCodeBlock(Collection<string> codeBlocks)
        {
            Collection<string> variablesInCode = new Collection<string>();
            foreach (string codeBlock in codeBlocks)
                this.GetAllVariablesFromCodeBlock(codeBlock, ref variablesInCode);
            return variablesInCode;
        }

        /// <summary>
        /// Adds each name the parser finds in the block that is not already in the list. The parser
        /// receives a StringBuilder copy of the block's text.
        /// </summary>
        private void GetAllVariablesFromCodeBlock(string codeBlock, ref Collection<string> variablesInCode)
        {
            StringBuilder sb = new StringBuilder(codeBlock);
            foreach (string variable in VariablesParser.Parse(sb))
                if (!variablesInCode.Contains(variable))
                    variablesInCode.Add(variable);
        }

        /// <summary>
        /// Builds one text block per designer node that implements IGenerateObject. Each block
        /// joins that node's generated fragments, one per line. Nodes without that interface add
        /// nothing.
        /// </summary>
        private Collection<string> GetAllUnparsedCodeBlocks()
        {
            Collection<string> unparsedCodeBlocks = new Collection<string>();

            StringBuilder serializerString = new StringBuilder();
            // The walk covers the whole designer tree from the root, including the root itself.
            foreach (BaseDesignerNode node in this.EnumerateVariableNodes())
            {
                object obj = node;
                if (obj is IGenerateObject)
                {
                    IGenerateObject codeGenerator = (IGenerateObject)node;
                    StringBuilder code = new StringBuilder();
                    StringBuilder declarations = new StringBuilder();
                    StringBuilder customDeclarations = new StringBuilder();
                    code.AppendLine(codeGenerator.SetObject().ToString());
                    code.AppendLine(codeGenerator.SetVar().ToString());
                    // OpenRemote may return null. In that case no line is added for it.
                    if (codeGenerator.OpenRemote() != null)
                    {
                        StringBuilder openRemote = codeGenerator.OpenRemote();
                        if (openRemote != null)
                        {
                            code.AppendLine(openRemote.ToString());
                        }
                    }
                    // Pre-events are emitted for server and then client, and post-events for
                    // client and then server. The order does not change which variables are found.
                    code.AppendLine(codeGenerator.GeneratePreEvent("Server").ToString());
                    code.AppendLine(codeGenerator.GeneratePreEvent("Client").ToString());
                    code.AppendLine(codeGenerator.GeneratePostEvent("Client").ToString());
                    code.AppendLine(codeGenerator.GeneratePostEvent("Server").ToString());
                    code.AppendLine(codeGenerator.GetGetVar().ToString());
                    code.AppendLine(codeGenerator.GetVar().ToString());
                    code.AppendLine(codeGenerator.GenerateArgdefProcedureParameters().ToString());
                    if (declarations != null)
                    {
                        code.AppendLine(declarations.ToString());
                    }
                    if (customDeclarations != null)
                    {
                        code.AppendLine(customDeclarations.ToString());
                    }

                    code.AppendLine(codeGenerator.GenerateIfList("Server").ToString());

                    // Only a generator that is a CommandsContainerGenerator contributes command
                    // code, for both server and client.
                    CommandsContainerGenerator commandsContainerGenerator = codeGenerator.GetSaCommandsContainerGenerator() as CommandsContainerGenerator;
                    if (commandsContainerGenerator != null)
                    {
                        code.AppendLine(commandsContainerGenerator.GenerateCode("Server").ToString());
                        code.AppendLine(commandsContainerGenerator.GenerateCode("Client").ToString());
                    }
                    unparsedCodeBlocks.Add(code.ToString());
                }
            }
            unparsedCodeBlocks.Add(serializerString.ToString());
            return unparsedCodeBlocks;
        }

        /// <summary>
        /// Yields nodes lazily in depth-first pre-order, using an explicit stack instead of
        /// recursion.
        /// </summary>
        private IEnumerable<BaseDesignerNode> EnumerateVariableNodes()
        {
            // Item1 holds the node's depth: the root is 0 and each child is one more than its
            // parent.
            Stack<ValueTuple<int, BaseDesignerNode>> candidates = new Stack<ValueTuple<int, BaseDesignerNode>>();

            candidates.Push(new ValueTuple<int, BaseDesignerNode>(0, this.Root));
            while (candidates.Count > 0)
            {
                ValueTuple<int, BaseDesignerNode> candidateTuple = candidates.Pop();

                BaseDesignerNode candidate = candidateTuple.Item2;
                // A node is yielded before its children are pushed. A caller that stops early
                // never expands the rest of the tree.
                yield return candidate;

                BaseDesignerNodeCollection candidateChildren = candidate.Children;
                int candidateChildrenCount = candidateChildren.Count;
                // Children are pushed last to first, so the first child is popped first. For a
                // root with children A and B, the order is root, A, then all of A's descendants,
                // then B.
                for (int i = candidateChildrenCount - 1; i >= 0; i = i - 1)
                    candidates.Push(new ValueTuple<int, BaseDesignerNode>(candidateTuple.Item1 + 1, candidateChildren[i]));
            }
        }
        #endregion

        /// <summary>
        /// Returns the generator manager typed as object. Callers cast it, as the serializer does.
        /// </summary>
        public object GetGeneratorManager()
        {
            return  this.GeneratorManager;
        }
    }
}
