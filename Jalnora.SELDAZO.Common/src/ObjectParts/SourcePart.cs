/*
 * Keeps an object part's source text in two forms: an editable form where object references read
 * as plain names, and a stored form where each reference is a token holding the object's GUID,
 * type GUID and written name. Loading goes from the raw bytes through DeserializeData, which
 * converts old-format references with BackCompatibility and then resolves each token against the
 * model to build Source. NameToReference turns spans of the stored form back into tokens, and
 * SerializeData writes whatever the derived part returns from StoredSourceCode.
 * DependingObjectsTimestamps walks referenced objects so NeedsRebuild can compare timestamps.
 * ErrorListener turns parser syntax errors into output messages placed at a line and column of the
 * part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Location;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common;
using Antlr4.Runtime;
using Antlr4.Runtime.Misc;
using LanviRa.Resources;
using Microsoft.Win32;
using ArtechConvert = Artech.Common.Helpers.Convert;

namespace Jalnora.SELDAZO.Common.ObjectParts
{
    public abstract class SourcePart : KBObjectPart, ISource
    {
        /// <summary>
        /// Group names shared by ReferencedObjectRegularExpression and the BackCompatibility regex;
        /// each must match a named group in both patterns.
        /// </summary>
        const string NameGroup = "name";
        const string TypeGroup = "type";
        const string GuidGroup = "guid";
        /// <summary>
        /// Matches a hyphenated 8-4-4-4-12 GUID in lowercase hex only; Guid.ToString() writes that
        /// lowercase form, so tokens built by ReferencedObjectString match it.
        /// </summary>
        protected const string GuidPatterm = @"[a-f\d]{8}\-[a-f\d]{4}\-[a-f\d]{4}\-[a-f\d]{4}\-[a-f\d]{12}";
        /// <summary>
        /// A name starts with a letter and may then hold letters, digits, dots and underscores, so
        /// dotted qualified names such as "Sales.Customer" match as one name.
        /// </summary>
        protected const string ObjectNamePattern = @"[a-zA-Z][0-9a-zA-Z._]*";
        /// <summary>
        /// Matches a token of the form [[guid:type:name]], in the same field order that
        /// ReferencedObjectString writes.
        /// </summary>
        private static readonly Regex ReferencedObjectRegularExpression = 
            new Regex(@"\[\[(?<guid>" + GuidPatterm + @"):(?<type>" + GuidPatterm + @"):(?<name>" + ObjectNamePattern + @")\]\]");

        /// <summary>
        /// Only references to objects of these types are followed when DependingObjectsTimestamps
        /// walks the dependency graph.
        /// </summary>
        private static readonly Guid[] ReferenceObjectsTypes = new Guid[] { ObjClass.Transaction, ObjClass.Group, ObjClass.Attribute, ObjClass.Domain, LanviRa.Utils.Constants.DataUnitGUID, LanviRa.Utils.Constants.ServicesDefinitionGUID };
        protected IReferenceResolver m_ImportResolver;
        /// <summary>
        /// Token form of the source; DeserializeData sets it and NameToReference edits it in place.
        /// </summary>
        protected String m_storedSourceCode;
        /// <summary>
        /// Stays null until Source is first read or set; the getter then fills it with
        /// DefaultContent.
        /// </summary>
        private string m_EditableSourceCode = null;
        public bool ErrorsAsWarnings;
        protected bool AllowSave = false;
        protected bool SourceValidated = false;
        protected bool m_validated;

        public abstract string DefaultContent
        {
            get;
        }

        public virtual OutputMessages OutputMessages { get; } = new OutputMessages();

        public SourcePart(Guid guid, KBObject kbObject) :
            base(guid, kbObject)
        {
        }

        public abstract IEnumerable<string> Keywords
        {
            get;
        }

        protected abstract string StoredSourceCode
        {
            get;
        }

        /// <summary>
        /// Validates into a new, discarded message list, so only the boolean result reaches the
        /// caller.
        /// </summary>
        public virtual bool IsValid()
        {
            return this.IsValid(new OutputMessages());
        }

        public abstract bool IsValid(OutputMessages output);
        protected bool m_isValid = true;

        public bool CanBeSaved(OutputMessages output)
        {
            return this.ValidateData(output);
        }

        public override IEnumerable<Artech.Udm.Framework.References.EntityReference> GetPartReferences()
        {
            yield break;
        }

        /// <summary>
        /// The order matters: the new source is stored first (marking the part dirty and not
        /// validated), then the resolver and the warnings flag are set, so ValidateData sees all
        /// three.
        /// </summary>
        public virtual void Import(String source, IReferenceResolver resolver, OutputMessages output)
        {
            this.Source = source;
            this.m_ImportResolver = resolver;
            this.ErrorsAsWarnings = true;
            this.ValidateData(output);
        }

        public virtual string Source
        {
            get
            {
                if (m_EditableSourceCode == null)
                {
                    m_EditableSourceCode = DefaultContent;
                }
                return m_EditableSourceCode;
            }
            set
            {
                // Any assignment, including the one made while deserializing, marks the part dirty
                // and forces revalidation.
                Dirty = true;
                SourceValidated = false;
                m_EditableSourceCode = value;
            }
        }

        public override string ToString()
        {
            return this.Description;
        }

        /// <summary>
        /// Deserializes data from part into values for properties.
        /// </summary>
        /// <param name="data">Array containing raw data from the KB</param>
        protected override void DeserializeData(Byte[] data)
        {
            DeserializeData(Artech.Common.Helpers.Convert.ToString(data));
        }

        /// <summary>
        /// Deserializes data from part into values for properties.
        /// </summary>
        /// <param name="storedSourceCode">Raw data from the KB</param>
        private void DeserializeData(String storedSourceCode)
        {
            // Leading whitespace is trimmed first so that BackCompatibility's "Entity" prefix
            // check sees the first word of the text.
            storedSourceCode = storedSourceCode.TrimStart();
            storedSourceCode = BackCompatibility.Convert(storedSourceCode);
            // De-serialize without adding dependency
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Index just past the previous token; text between tokens is copied unchanged.
            int index = 0;
            for (Match match = ReferencedObjectRegularExpression.Match(storedSourceCode); match.Success; match = match.NextMatch())
            {
                sb.Append(storedSourceCode.Substring(index, match.Index - index));
                index = match.Index + match.Length;
                string type = match.Groups[TypeGroup].Value;
                string name = match.Groups[NameGroup].Value;
                string guid = match.Groups[GuidGroup].Value;
                KBObject referencedObject = null;

                // We test by guid first because it is much faster, even though we might be parsing by name first
                Artech.Udm.Framework.EntityKey entityKey = KBObject.GetKey(this.Model, new Guid(guid));
                try
                {
                    // The type group matched the GUID pattern, so this parse gets well-formed
                    // text.
                    var typeGuid = new Guid(type);
                    // The GUID lookup is used only when the key exists and its type equals the
                    // token's type; otherwise the object is searched for by type and written name.
                    if (entityKey != null && entityKey.Type == typeGuid)
                        referencedObject = KBObject.Get(this.Model, entityKey);
                    else
                        referencedObject = KBObject.Get(this.Model, typeGuid, new QualifiedName(name));
                }
                catch (Artech.Genexus.Common.KMW.GuidNameConflictException ex)
                {
                    // On a GUID/name conflict the error is logged and referencedObject stays null,
                    // so the written name is kept.
                    LanviRa.Utils.SELDAZOOutput.InternalError(ex);
                }

                // Example: written "Customer" with qualified name "Sales.Customer" keeps
                // "Customer" (case-insensitive suffix); if the object is now "Client", "Client" is
                // written instead.
                if (referencedObject == null || referencedObject.QualifiedNameString.EndsWith(name, StringComparison.InvariantCultureIgnoreCase))
                    sb.Append(name);
                else
                    sb.Append(referencedObject.QualifiedNameString);
            }

            // Copies any text after the last token.
            if (index < storedSourceCode.Length)
                sb.Append(storedSourceCode.Substring(index));
            // Store the string with the referenced object tokens for SerializeData
            m_storedSourceCode = storedSourceCode;
            // Setting Source here also marks the part dirty and not validated.
            this.Source = sb.ToString();
        }

        protected void NameToReference(LanviRa.Utils.Identifier id)
        {
            // A null identifier passes nulls, and the overload below then leaves the stored source
            // untouched.
            NameToReference(id?.KBObject, id?.QualifiedNameString, id?.Position);
        }

        protected void NameToReference(KBObject kbobject, String writtenText, LanviRa.Utils.TokenPosition position)
        {
            if (kbobject != null && position != null)
            {
                // Removes the inclusive span StartIndex..StopIndex (for example 10..17 removes 8
                // characters) and inserts the token there; text after the span shifts by the
                // length difference.
                m_storedSourceCode = m_storedSourceCode.Remove(position.StartIndex, position.StopIndex - position.StartIndex + 1);
                m_storedSourceCode = m_storedSourceCode.Insert(position.StartIndex, ReferencedObjectString(kbobject.Type, writtenText, kbobject.Guid));
            }
        }

        /// <summary>
        /// Serializes data from values of properties to a byte array which can be
        /// put into the KB.
        /// </summary>
        /// <returns>Array containing raw data from the KB</returns>
        protected override byte[] SerializeData()
        {
            // Writes the derived part's StoredSourceCode, not m_storedSourceCode directly.
            return ArtechConvert.ToByteArray(StoredSourceCode);
        }

        public static string ReferencedObjectString(Guid objectType, string writtenName, Guid objectGuid)
        {
            // The parameters come as type, name, guid, but the token is written as guid:type:name.
            return string.Format("[[{0}:{1}:{2}]]",
                                   objectGuid,
                                   objectType,
                                   writtenName);
        }

        public bool NeedsRebuild(KBObject kbObject)
        {
            // True when the object is dirty or any reachable object, this part's own object
            // included, has a timestamp later than kbObject's; Any stops the lazy walk at the
            // first match.
            return kbObject.Dirty || DependingObjectsTimestamps().Any(x => kbObject.Timestamp < x);
        }

        public IEnumerable<DateTime> DependingObjectsTimestamps()
        {
            // Depth-first walk over a stack; objects are marked visited when popped, so one
            // reachable by two paths before it is popped can be yielded twice.
            var visited = new HashSet<Artech.Udm.Framework.EntityKey>();
            var stack = new Stack<Artech.Udm.Framework.Entity>();
            stack.Push(this.KBObject);
            while (stack.Count > 0)
            {
                var current = stack.Pop();
                visited.Add(current.Key);
                yield return current.Timestamp;
                foreach (Artech.Udm.Framework.References.EntityReference er in
                            current.GetReferences().Where(x => ReferenceObjectsTypes.Contains(x.To.Type)))
                    if (!visited.Contains(er.To))
                    {
                        // Referenced keys that no longer resolve to an object return null and are
                        // skipped.
                        var child = KBObject.Get(this.Model, er.To);
                        if (child != null)
                            stack.Push(child);
                    }
            }
        }

        internal static class BackCompatibility
        {
            /// <summary>
            /// Matches the old element form, whose type, name and guid attributes must appear in
            /// that order.
            /// </summary>
            static readonly Regex OldRegularExpression = new Regex(@"<ReferencedObject\s+type=""(?<type>" + GuidPatterm +
                                                @")""\s+name=""(?<name>" + ObjectNamePattern +
                                                @")""\s+guid=""(?<guid>" + GuidPatterm + @")""\s*/>",
                                                RegexOptions.RightToLeft);

            static readonly MatchEvaluator OldToNewReference = new MatchEvaluator(OldToNewReferenceEvaluator);

            static string OldToNewReferenceEvaluator(Match match)
            {
                Guid type = new Guid(match.Groups[TypeGroup].Value);
                string name = (match.Groups[NameGroup].Value); 
                Guid guid = new Guid(match.Groups[GuidGroup].Value);
                return ReferencedObjectString(type, name, guid);
            }

            public static string Convert(string content)
            {
                // Example: "Entity Customer" becomes "DataUnit Customer"; only a prefix at the
                // very start is renamed.
                if (content.StartsWith("Entity"))
                    content = "DataUnit" + content.Substring(6);
                return OldRegularExpression.Replace(content, OldToNewReference);
            }
        }

        
    }

    /// <summary>
    /// Reports each parser or lexer syntax error to the given OutputMessages, placed in the given
    /// part.
    /// </summary>
    public class ErrorListener : BaseErrorListener
    {
        private readonly OutputMessages m_output;
        private readonly KBObjectPart m_sourcePart;
        public ErrorListener(KBObjectPart sourcePart, OutputMessages output)
        {
            m_output = output;
            m_sourcePart = sourcePart;
        }

        /// <summary>
        /// With a parser the ANTLR message is replaced by one listing every expected token;
        /// example: intervals 3..4 and 7 give three names joined by " or ".
        /// </summary>
        public override void SyntaxError(IRecognizer recognizer, IToken offendingSymbol, int line,
            int charPositionInLine, string msg, RecognitionException e)
        {
            string message = msg;
            Parser parser = recognizer as Parser;
            if (parser != null)
            {
                IntervalSet intervalSet = parser.GetExpectedTokens();
                if (intervalSet != null)
                {
                    var vocabulary = recognizer.Vocabulary;
                    var expectedTokens = new List<string>();
                    foreach (var interval in intervalSet.GetIntervals())
                    {
                        for (int i = interval.a; i <= interval.b; ++i)
                        {
                            expectedTokens.Add(vocabulary.GetDisplayName(i));
                        }
                    }
                    message = ($"Syntax error: Expecting {string.Join(" or ", expectedTokens)}; found '{offendingSymbol.Text}'.");
                }
            }

            // ANTLR columns are 0-based, so one is added for the 1-based column; the line is
            // passed unchanged.
            var position = new SourcePosition(m_sourcePart, line, charPositionInLine + 1);
            m_output.Add(LanviRa.Utils.SELDAZOOutput.GetError(new LanviRa.Utils.Message(LanviRa.Utils.Message.SyntaxError, message), position));
        }
    }
}
