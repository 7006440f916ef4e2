/*
 * Builds and reads the generated source code and designer data of a form-designer part. A nested
 * serializer writes the part's designer data, generator id and plug-in version as one indented XML
 * string. The code methods look up named method bodies (INIT, EVENTS, USERDEFINEDMETHODS) through
 * the generator manager and the customization list, and normalize their line endings to the part's
 * own end-of-line. GetLightWebServiceFinal scans generated code line by line and inserts mock-data
 * text after the code that comes before each qualifying method. The remaining members manage
 * designer nodes and variables, pattern ownership and links, and the set of objects to generate
 * for a part.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.IO;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

using Artech.Architecture.BL.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Language.Factory;
using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.UI.Framework.Designer;
using Artech.Architecture.UI.Framework.ComponentModel;
using Artech.Udm.Framework;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Errors;
using Artech.Common.Framework.Queries;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Properties;
using System.CodeDom;
using Jalnora.SELDAZO.Common;

using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices.Objects;
using GarmeLin.WorkWithDevices.Parts;

using Artech.Common.Helpers.Kmw;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Interfaces;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Mda;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Layout;
using System.IO.Compression;
using Jalnora.SELDAZO.Common.VirtualFiles;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UI.ErrorList;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Serialized;
using Jalnora.SELDAZO.ObjectDesigner.Serializer;
using Jalnora.SELDAZO.ObjectDesigner.DataComponents;
using Jalnora.SELDAZO.ObjectDesigner.DataComponents.DataView;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Customizations;
using Jalnora.SELDAZO.Common.Properties;
using Strings = Jalnora.SELDAZO.Common.Properties.Resources;
using System.ComponentModel;
using Artech.Architecture.UI.Framework.Services;
using System.Windows.Forms;
using DataSizes = Artech.Genexus.Common.Constants.DataSizes;
using Artech.Common.Helpers.Encoding;
using LanviRa.Utils;
using GarmeLin.WorkWithDevices.Services;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner.Tipify;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    [KBObjectPartDescriptor("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description = "Designer")]
    [Guid("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    public partial class FormDesignerPart : KBObjectPart, IXPathNavigable, IOptionalPart, ISource
    {
        #region Serializer

        /// <summary>
        /// Serializes a FormDesignerPart as a "Data" element whose value is the whole designer
        /// document rendered as one indented XML string.
        /// </summary>
        private class KmwFormDesignerPartSerializer : KmwElementSerializer
        {
            /// <summary>
            /// Returns false and writes nothing when the part has no generator manager. Otherwise
            /// it returns true after one complete Data element has been written.
            /// </summary>
            public override bool Serialize(object container, string property, Type type, object value, IKmwWriter writer, KmwElementAttribute options, SerializationContext context)
            {
                FormDesignerPart part = (FormDesignerPart)container;

                if (part.GeneratorManager == null)
                    return false;

                writer.WriteStartElement("Data");

                XmlDocument document = new XmlDocument();
                XmlElement dataElement = document.CreateElement("FormDesignerData");

                // The data is filled into the detached root element first. The generator
                // attributes are added afterwards, so they sit on the same root beside the
                // serialized content.
                part.SerializeDataTo(dataElement, SerializationFormat.ImportExport);
                document.AppendChild(dataElement);

                XmlAttribute idAttr = (XmlAttribute)document.CreateAttribute("GeneratorId");
                // The "D" format gives the hyphenated 36-character form, for example
                // 0b6c8a65-e172-4196-a2b6-abd64ebd96d6.
                idAttr.Value = part.GeneratorManager.Id.ToString("D");
                dataElement.Attributes.Append(idAttr);

                XmlAttribute versionAttr = (XmlAttribute)document.CreateAttribute("GeneratorVersion");
                versionAttr.Value = part.GetGeneratorManager().GetPlugInVersion().ToString();
                dataElement.Attributes.Append(versionAttr);

                string val = string.Empty;
                // The StringWriter collects the saved document so it can be passed to the KMW
                // writer as a single string value.
                using (StringWriter stringWriter = new StringWriter())
                {
                    using (XmlTextWriter xtw = new XmlTextWriter(stringWriter))
                    {
                        xtw.Formatting = Formatting.Indented;
                        document.Save(xtw);
                        val = stringWriter.ToString();
                    }
                }
                // The XML text is written with the Json element type tag, as one value inside the
                // Data element.
                writer.WriteValue(KmwElementType.Json, null, val);

                writer.WriteEndElement();
                return true;
            }
        }
        #endregion

        #region Methods
        #region C# Custom Methods

        /// <summary>
        /// Computed by GetPropertiesObject on every read; this property caches nothing.
        /// </summary>
        public PropertiesCollection CustomizationProperties
        {
            get
            {
                return GetPropertiesObject();
            }
        }

        /// <summary>
        /// Computed by GetStructureSections on every read; this property caches nothing.
        /// </summary>
        public StructureSectionCollection CustomizationStructures
        {
            get
            {
                return GetStructureSections();
            }
        }

        /// <summary>
        /// Returns the selected standard method bodies joined in a fixed order. See
        /// getCompleteCode.
        /// </summary>
        public string GetCompleteCode(List<string> methodNames)
        {
            return getCompleteCode(this, methodNames);
        }

        /// <summary>
        /// Raises OnUserMethodInsert so handlers can fill Str_Source, then returns that source with
        /// the part's end-of-line.
        /// </summary>
        public string AddEditableMethod(string methodName, string initialSource)
        {
            UserMethodCustomizationArgs em = new UserMethodCustomizationArgs(methodName);
            OnUserMethodInsert(em);
            // CRLF is first collapsed to LF and then every LF is expanded, so no CR is doubled.
            // For example, "a\r\nb\nc" with end-of-line "\r\n" becomes "a\r\nb\r\nc".
            em.Str_Source = em.Str_Source.Replace("\r\n", "\n").Replace("\n", this.GetSourceCode().EndOfLine);
            return em.Str_Source;
        }

        /// <summary>
        /// Returns null when the generator defines no method with this name or when no
        /// customization entry matches it.
        /// </summary>
        public string GetMethodCode(string method_name)
        {
            CodeParseHelper.MethodCode methodCode = getMethodCode(this, method_name);
            if (methodCode != null)
            {
                // Line breaks are normalized through LF, as in AddEditableMethod. Here the
                // platform newline is converted rather than a literal CRLF.
                methodCode.Source = methodCode.Source.Replace(Environment.NewLine, "\n").Replace("\n", this.GetSourceCode().EndOfLine);
                return methodCode.Source;
            }
            return null;
        }

        /// <summary>
        /// Concatenates INIT, EVENTS and USERDEFINEDMETHODS. Only INIT gets a separator after it,
        /// and the result is made to end with the part's end-of-line.
        /// </summary>
        public string GetCompleteSourceCode()
        {
            string retVal = null;
            retVal = GetMethodCode("INIT");
            if (retVal != null)
                retVal += this.GetSourceCode().EndOfLine;

            // Appending a null method body adds nothing, because string concatenation treats null
            // as empty. When all three bodies are missing, the result is just one end-of-line.
            retVal += GetMethodCode("EVENTS");
            retVal += GetMethodCode("USERDEFINEDMETHODS");
            retVal = retVal + ((retVal.EndsWith(this.GetSourceCode().EndOfLine)) ? "" : this.GetSourceCode().EndOfLine);

            return retVal;
        }

        /// <summary>
        /// Returns null for null input. Otherwise it returns the input with the mock-data resource
        /// inserted after each matched method prefix.
        /// </summary>
        public string GetLightWebServiceFinal(string code)
        {
            Regex methodRe = CodeParseHelper.MethodRe;
            bool methodStarted = false; //if methodstarted=false then member is property. property does not has same signature object is returning.
            string preMethodCode = "", preMethodCodeHolder = "";
            if (code != null)
            {
                // Starts as the full input and collects every replacement; it is the value
                // returned at the end.
                string deviceViewName = code;
                // Splits only on the part's end-of-line, so line breaks of another style stay
                // inside a single line.
                foreach (string line in code.Split(new string[] { this.GetSourceCode().EndOfLine }, StringSplitOptions.None))
                {
                    string str = line;
                    try
                    {
                        // A regex match marks a method header line. Lines that don't match are
                        // either the body of an open method or text gathered as the prefix of the
                        // next method.
                        MatchCollection mc = methodRe.Matches(str); string methodName = null;
                        if (mc.Count > 0)
                        {
                            methodName = mc[0].Groups["method_name"].Value;
                            // Headers whose name begins with a lowercase "e" are skipped and get
                            // no generated code.
                            if (!String.IsNullOrEmpty(methodName) && !methodName.StartsWith("e"))
                            {
                                methodStarted = true;
                                // Everything after the matched header is taken as the argument
                                // text. For example, "a, b)" gives ["a","b"], while ")" gives
                                // [""], which is why later checks test argsnames[0] for empty.
                                string remainingStr = str.Substring(mc[0].Index + mc[0].Length);
                                String[] argsnames = Regex.Split(remainingStr.TrimEnd(')'), @"\s*,\s*");
                                String[] argssigns = argsnames.Select(a => GetArgumentSign(a)).ToarrayHelper();
                                // The search key is the gathered prefix lines plus an opening
                                // brace. Guard and return code is appended to it in the branches
                                // below.
                                preMethodCode = preMethodCodeHolder + this.GetSourceCode().EndOfLine + "{" + this.GetSourceCode().EndOfLine;
                                // A non-blank m_type group means the header declares a return
                                // type.
                                if (mc[0].Groups["m_type"].Value.Trim() != "")
                                {
                                    // Only names found in pairOfMatches get a null guard plus that
                                    // entry's returnString. The loop below acts on the single key
                                    // equal to the method name.
                                    if (pairOfMatches.ContainsKey(methodName))
                                    {
                                        foreach (string item in pairOfMatches.Keys)
                                        {
                                            if (methodName.Equals(item))
                                            {
                                                if ((argsnames != null) && (argsnames.Count() > 0) && !String.IsNullOrEmpty(argsnames[0]))
                                                {
                                                    Match lmfMatch = pairOfMatches[item].First();
                                                    string returnString = lmfMatch.Groups["returnString"].Value;
                                                    returnString = ExtendedReturnStringIfAppliable(methodName, returnString, argssigns);
                                                    // Adds a guard that returns an empty string when the
                                                    // first argument is null, followed by the extended
                                                    // return string.
                                                    preMethodCode += "if (" + argsnames[0] + "== null)" + "{" + this.GetSourceCode().EndOfLine + "return " + '"' + '"' + ";" + this.GetSourceCode().EndOfLine + "}" + this.GetSourceCode().EndOfLine + returnString;
                                                }
                                                else if (!String.IsNullOrEmpty(pairOfMatches[item].First().Groups["noargs"].Value))
                                                {
                                                    // The entry's noargs group is set, so a parameter
                                                    // named "value" is synthesized and the header line
                                                    // is rewritten to carry it before the same guard is
                                                    // added.
                                                    Match lmfMatch = pairOfMatches[item].First();
                                                    string returnString = lmfMatch.Groups["returnString"].Value;
                                                    returnString = ExtendedReturnStringIfAppliable(methodName, returnString, argssigns);
                                                    argsnames = new string[] { "value" };
                                                    argssigns = argsnames.Select(a => GetArgumentSign(a)).ToarrayHelper();
                                                    str = UpdateStrWithVirtualParametesr(str, mc[0], methodName, argssigns);
                                                    preMethodCode += "if (" + argsnames[0] + "== null)" + "{" + this.GetSourceCode().EndOfLine + "return " + '"' + '"' + ";" + this.GetSourceCode().EndOfLine + "}" + this.GetSourceCode().EndOfLine + returnString;
                                                }
                                                else
                                                {
                                                    // some method do not have ay argument in generated code ie method name is same but types of arguements is different
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // methods which arguemnets other then string and varchar and no return statement .eg on attribute update
                                        if (isLightReturnNeeded(str, mc[0]))
                                        {
                                            // Returning methods not in pairOfMatches get the
                                            // next-method resource only when their parentheses are
                                            // not immediately empty (see isLightReturnNeeded).
                                            preMethodCode += Resources.LIGHTNEXTMETHOD + ";" + this.GetSourceCode().EndOfLine;
                                        }
                                        else
                                        {
                                            // some method have return statement but have no argument .e.g getter eg. string temp()
                                        }
                                    }
                                }
                                else
                                {
                                    // A method without a return type gets the modal resource only
                                    // when it has at least one non-empty argument.
                                    if ((argsnames == null) || (argsnames.Count() == 0) || String.IsNullOrEmpty(argsnames[0]))
                                    {
                                        // no arguement , no return statement .eg void myfunc(void). no code is to be generated
                                    }
                                    else
                                    {
                                        // some method only have arguemnets but no return statement. add light modal code
                                        preMethodCode += Resources.LIGHTMODAL + ";" + this.GetSourceCode().EndOfLine;
                                    }
                                }
                            }
                        }
                        else if (methodStarted)
                        {
                            // A line that is just "}" closes the current method. Its accumulated
                            // key is then used once and cleared.
                            if (str.Trim().Equals("}"))
                            {
                                if (!String.IsNullOrEmpty(preMethodCode))
                                {
                                    // String.Replace changes every occurrence of the key. If the
                                    // key does not occur, the text stays as it is.
                                    deviceViewName = deviceViewName.Replace(preMethodCode, preMethodCode + Resources.USE_LIGHTWEB_MOCK_DATA);
                                    preMethodCode = "";
                                }
                                methodStarted = false;
                            }
                        }
                        else
                        {
                            // A lone "{" line restarts the prefix, so only the lines after the
                            // most recent opening brace become the next method's prefix.
                            if (str.Trim().Equals("{"))
                            {
                                preMethodCodeHolder = "";
                                preMethodCodeHolder += str;
                            }
                            else
                            {
                                // Any exception raised while handling a line is caught and
                                // ignored, so the scan moves on to the next line.
                                preMethodCodeHolder += this.GetSourceCode().EndOfLine + str;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                code = deviceViewName;
                return code;
            }
            return null;
        }

        #region private methods

        /// <summary>
        /// Appends INIT, EVENTS and user-defined methods in that fixed order, whatever order or
        /// repetition methodNames has. Each found body is followed by the platform newline and then
        /// the part's end-of-line.
        /// </summary>
        private static string getCompleteCode(FormDesignerPart part, List<string> methodNames)
        {
            CodeParseHelper.MethodCode methodCode = null;
            StringBuilder parsedCode = new StringBuilder();

            if (methodNames.Contains(CodeParseHelper.InitMethodName))
            {
                methodCode = getMethodCode(part, CodeParseHelper.InitMethodName);
                if (methodCode != null)
                {
                    parsedCode.AppendLine(methodCode.Source);
                    parsedCode.Append(part.GetSourceCode().EndOfLine);
                }
            }

            if (methodNames.Contains(CodeParseHelper.EventsMethodName))
            {
                methodCode = getMethodCode(part, CodeParseHelper.EventsMethodName);
                if (methodCode != null)
                {
                    parsedCode.AppendLine(methodCode.Source);
                    parsedCode.Append(part.GetSourceCode().EndOfLine);
                }
            }

            if (methodNames.Contains(CodeParseHelper.UserDefinedMethodsName))
            {
                methodCode = getMethodCode(part, CodeParseHelper.UserDefinedMethodsName);
                if (methodCode != null)
                {
                    parsedCode.AppendLine(methodCode.Source);
                    parsedCode.Append(part.GetSourceCode().EndOfLine);
                }
            }

            return parsedCode.ToString();
        }

        /// <summary>
        /// Returns false only when the first "(" is directly followed by ")". For example, "string
        /// temp()" gives false, while "void f(int x)" or a line with no "(" gives true.
        /// </summary>
        private static bool isLightReturnNeeded(string str, Match m)
        {
            int openIndex = str.IndexOf("(");
            // The length test keeps Substring inside the string. For "f(", openIndex is 1 and 1 +
            // 2 > 2, so the method returns true.
            if ((openIndex >= 0) && (openIndex + 2 <= str.Length) && str.Substring(openIndex, 2).Equals("()"))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Only names that the generator manager declares as methods are searched. For any other
        /// name the result is null, even if a customization entry has that name.
        /// </summary>
        private static CodeParseHelper.MethodCode getMethodCode(FormDesignerPart part, string method_name)
        {
            CodeParseHelper.MethodDefAttribute attribute = part.GetGeneratorManager().GetMethods().FirstOrDefault(e => e.Name == method_name);
            if (attribute != null)
            {
                List<CodeParseHelper.MethodCode> codeList = DesignerPartCustomizationHelper.Instance.GetMethodListFromCustomization(part);

                // For regeneration-only methods, customization entries without a method definition
                // are removed, so only generator-defined code can match.
                if (attribute.MethodVisibilityType == CodeParseHelper.MethodVisibilityType_Enum.RegenOnly)
                {
                    codeList.RemoveAll(e => e.MethodDefAttribute == null);
                }

                // Returns the first entry whose name matches exactly.
                foreach (CodeParseHelper.MethodCode method in codeList.Where(method => method.Name == method_name))
                    return method;
            }

            return null;

        }

        #endregion
        #endregion

        #region Overrides

        /// <summary>
        /// Adds no checks of its own and returns the base validation result.
        /// </summary>
        protected override bool Validate()
        {
            return base.Validate();
        }

        #endregion //Overrides


        /// <summary>
        /// Adds the form variable
        /// </summary>
        private void AddFormVariable(FormVariable formVariable)
        {
            // A null variable is ignored.
            if (formVariable != null)
            {
                // The new node is a wrapper root element holding one node element with the
                // variable's id, version and Variable base type. It is appended under the document
                // element of the part's XML before the node object is created from it.
                XmlElement baseDesignerNodeElement = element.OwnerDocument.CreateElement(GeneratorManager.DesignerNodeFactory.DesignerNodeRootElementName);
                XmlElement nodeElement = element.OwnerDocument.CreateElement(GeneratorManager.DesignerNodeFactory.DesignerNodeElementName);
                nodeElement.SetAttribute(MDAPattern.MDAIdAttName, formVariable.Id.Guid.ToString("D"));
                nodeElement.SetAttribute(MDAPattern.MDAVersionAttName, formVariable.Version.Id.Guid.ToString("D"));
                nodeElement.SetAttribute(DesignerNode.BaseTypeAttrName, BaseDesignerNode.BaseType_Enum.Variable.ToString());

                baseDesignerNodeElement.AppendChild(nodeElement);

                nodeElement.OwnerDocument.DocumentElement.AppendChild(baseDesignerNodeElement);

                // The node creation and Layout.Add are grouped in one command stream. The finally
                // block closes the stream even if node creation throws.
                GeneratorManager.Layout.StartCommandStream();
                try
                {
                    BaseDesignerNode node = GeneratorManager.DesignerNodeFactory.CreateNode((DesignerRootNode)GeneratorManager.Layout, nodeElement);

                    node.PatternInstance = new PatternInstance(new PatternInstanceElement(nodeElement));
                    node.PatternInstance.Version = formVariable.Version;
                    // The pattern instance and version must be set before the internal name and
                    // identity properties are generated.
                    node.CandidateInternalName = ((IGenerateObject)node).GenerateInternalName();
                    node.PatternInstance.SetIdentityProperties();
                    GeneratorManager.Layout.Add(node);
                }
                finally
                {
                    GeneratorManager.Layout.EndCommandStream();
                }
            }
        }

        /// <summary>
        /// Updates the dynamic layout sections only on the first insertion after useNewPlugIn is
        /// set. The flag is then cleared so later insertions skip the update.
        /// </summary>
        private void OnPlugInInserted(object sender, GeneratorManagerEventArgs e)
        {
            if (useNewPlugIn)
            {
                UpdateDynamicLayoutSections(this);
                useNewPlugIn = false;
            }
        }
        #endregion

        #region Pattern stuff

        #region Included Objects

        public bool IsReferenced(Guid objectGuid)
        {
            IPatternPart patternPart = GetAuxiliarStorage() as IPatternPart;
            // Returns false when the auxiliary storage is not a pattern part. Otherwise it checks
            // whether the guid is linked under RoleLast.
            if ((patternPart != null) && patternPart.InstanceData.Contains(KnowledgeBaseObjectInstanceElement.RoleLast, objectGuid))
                return true;
            return false;
        }

        public Guid GetOwner()
        {
            IPatternPart patternPart = GetAuxiliarStorage() as IPatternPart;
            if ((patternPart != null) && (patternPart.InstanceData.Count > 0))
            {
                // Searches with the combined StDesignerHas, Set, Index and MainPattern path flags
                // and takes the link of the first element found.
                PatternInstanceElement instanceElement = patternPart.InstanceData.FindAllLast(KnowledgeBaseObjectInstanceElement.RolePathLast, ((int)((int)KnowledgeBaseObjectInstanceElementPath.StDesignerHas | (int)KnowledgeBaseObjectInstanceElementPath.Set | (int)KnowledgeBaseObjectInstanceElementPath.Index) | (int)KnowledgeBaseObjectInstanceElementPath.MainPattern))[0];
                return instanceElement.LinkContent.Guid;
            }
            // Guid.Empty means there is no pattern part or its instance data is empty.
            return Guid.Empty;
        }
        #endregion
        #endregion //Pattern stuff

        #region Controls

        public bool ExistOnlyControls(Guid partGuid)
        {
            // True when every control is regeneration-only. Because All returns true for an empty
            // sequence, a generator with no controls also gives true.
            return GetGeneratorManager().GetControls().All(c => c.ControlVisibilityType == ControlVisibilityType_Enum.RegenOnly);
        }

        #endregion

        #region Sorting Layout
        /// <summary>
        /// Sorting the layout making static become dynamic and viceversa.
        /// </summary>
        public void ReOrderDynamicAndStaticLayout()
        {
            // Passes InvokeAction a callback that treats its argument as the generator manager and
            // reorders this part's dynamic and static sections.
            this.InvokeAction((a) => ((IGeneratorManager)a).UpdateDynamicLayoutSections(this), new object());
        }
        #endregion //Sorting Layout


        /// <summary>
        /// Collects the distinct objects to generate for a part from its data-view pattern
        /// instances and from the designer panel nodes.
        /// </summary>
        static internal IEnumerable<KBObject> GetObjectsToGenerate(FormDesignerPart part)
        {
            // A new data view is built from the part when the designer object has none.
            FormDesignerDataView dataView = part.DesignerObject.DesignerDataView;
            if (dataView == null)
            {
                dataView = new FormDesignerDataView(part);
            }
            ICollection<int> sections = new int[] { (int)DataViewConstants.Section.Data, (int)DataViewConstants.Section.Form, (int)DataViewConstants.Section.Devices, (int)DataViewConstants.Section.Display, 3 };
            IEnumerable<PatternInstance> instances = dataView.QueryInstances(part, sections);
            HashSet<KBObject> objectsToGenerate = new HashSet<KBObject>();
            // Both update helpers are built from the full instance list before the loop. In the
            // loop they are asked to handle each non-designer part.
            TransactionDataUpdateHelper updateHelper = new TransactionDataUpdateHelper(part, instances);
            BusinessComponentDataUpdateHelper businessComponentDataUpdateHelper = new BusinessComponentDataUpdateHelper(part, instances);
            foreach (PatternInstance instance in instances)
            {
                IPatternPart patternPart = instance.Part;
                FormDesignerPart target = patternPart as FormDesignerPart;
                if (target != null)
                {
                    foreach (KBObject item in target.GetReferencedElements(DataSource.TargetItem.SDT, new int[] { 1 }))
                    {
                        objectsToGenerate.Add(item);
                    }
                }
                else
                {
                    // When the transaction helper returns true, the business component helper is
                    // not called because of short-circuit evaluation. Either helper returning true
                    // skips the link collection for that part.
                    if (updateHelper.Update(patternPart) || businessComponentDataUpdateHelper.Update(patternPart))
                        continue;
                    PatternPart part3 = patternPart as PatternPart;
                    if (part3 != null)
                    {
                        // Null link contents are skipped here. The HashSet keeps each object once
                        // even when several instances link to it.
                        foreach (KnowledgeBaseObjectInstanceElement element2 in part3.InstanceData.FindAllLast(KnowledgeBaseObjectInstanceElement.RoleLast, "D1", "D1.1", "D1.1.2"))
                        {
                            if (element2.LinkContent != null)
                            {
                                objectsToGenerate.Add(element2.LinkContent);
                            }
                        }
                    }
                    DataSource source = patternPart as DataSource;
                    if (source != null)
                    {
                        // Only the first "D1" element of the data source is searched for its child
                        // links.
                        foreach (KnowledgeBaseObjectInstanceElement element3 in source.InstanceData.FindAllLast(KnowledgeBaseObjectInstanceElement.RoleLast, "D1")[0].FindAll(KnowledgeBaseObjectInstanceElement.RoleLast, "D1.1", "D1.1.2"))
                        {
                            objectsToGenerate.Add(element3.LinkContent);
                        }
                    }
                }
            }
            try
            {
                // Adds panel nodes that implement IGenerateObject, together with every form
                // variable. Any exception from this search is swallowed, so the objects collected
                // by the loop are still returned.
                KBObject[] kbObjectArray = dataView.Panel.FindAllNodes(delegate(BaseDesignerNode node) {
                    return node is IGenerateObject;
                }, delegate(FormVariable formVariable) {
                    return true;
                });
                if ((kbObjectArray != null) && (kbObjectArray.Length > 0))
                {
                    objectsToGenerate.UnionWith(kbObjectArray);
                }
            }
            catch (Exception)
            {
            }
            return objectsToGenerate;
        }
        /// <summary>
        /// If the element isn't contained on the private stringlist, is added to it.
        /// </summary>
        /// <param name="propertyName"></param>
        public static void AddPropertyToExchangeList(string propertyName)
        {
            // The list is static, so it is shared by every part. A name is added only once.
            if (!_propertiesToUpdated.Contains(propertyName))
                _propertiesToUpdated.Add(propertyName);
        }

        #region Custom Behavior

        #region Search

        /// <summary>
        /// Gets the variable with the specified name. 
        /// If there's no variable the method returns null. 
        /// If there are children nodes, the method looks in those nodes too.
        /// </summary>
        public FormVariable FindVariable(string variableName, bool recursive)
        {
            // The recursive search goes through the whole panel tree. Names are compared ordinal
            // and case-insensitive, so "CustomerId" matches "customerid".
            if (recursive)
            {
                return DesignerObject.DesignerDataView.Panel.FindNodeVariable(v => StringComparer.OrdinalIgnoreCase.Compare(v.Name, variableName) == 0);
            }

            // The non-recursive search looks only at the panel's direct children and returns the
            // first variable whose name matches; if none matches, it returns null.
            foreach (BaseDesignerNode node in DesignerObject.DesignerDataView.Panel.Children)
            {
                if (node is FormVariable && StringComparer.OrdinalIgnoreCase.Compare(((FormVariable)node).Name, variableName) == 0)
                {
                    return (FormVariable)node;
                }
            }

            return null;
        }

        #endregion
        #endregion

    }
}
