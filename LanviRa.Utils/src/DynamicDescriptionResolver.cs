/*
 * Resolves the text shown for an attribute, either from a dynamic description written as
 * "=AttributeName.Kind" or as a title chosen by how the attribute takes part in a transaction.
 * GetDescriptionValue(string, KBModel) parses the text with DynamicDescriptionRegexp, looks the
 * attribute up in the model and reads the requested property. When any of those steps fails, it
 * returns the text unchanged. The title methods work in two steps: GetAttributeTitleType picks
 * Title, ContextualTitle or ColumnTitle from the transaction attribute, if there is one, and
 * GetAttributeTitleText reads that property.
 */
using System;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;
using LanviRa.Utils;

namespace LanviRa.Utils
{
    public class DynamicDescriptionResolver
    {
        //Support for dynamic descriptions: "=AttributeName.Description", "=AttributeName.ContextualTitle", "=AttributeName.Title", "=AttributeName.ColumnTitle" (case insensitive)
        public static readonly Regex DynamicDescriptionRegexp = new Regex(@"^=([A-Za-z][A-Za-z0-9_]*)\.(Title|ColumnTitle|ContextualTitle|Description)$", RegexOptions.IgnoreCase);
        /// <summary>
        /// Lower-cases the kind so that any casing the regex accepts maps to the same property; for
        /// example, "ColumnTitle" and "columntitle" both read ColumnTitle. Any other kind gives
        /// null, and a null kind throws at Trim.
        /// </summary>
        public static string GetDescriptionValue(Artech.Genexus.Common.Objects.Attribute att, string descriptionType)
        {
            descriptionType = descriptionType.Trim().ToLowerInvariant();
            switch (descriptionType)
            {
                case "title":
                    return att.Title;
                case "columntitle":
                    return att.ColumnTitle;
                case "contextualtitle":
                    return att.ContextualTitleProperty;
                case "description":
                    return att.Description;
            }
            return null;
        }

        /// <summary>
        /// An attribute in the transaction's structure that is neither inferred nor a foreign key
        /// gets its contextual title. In all other cases, including a null transaction or an
        /// attribute outside the structure, the result is Title or ColumnTitle according to
        /// isTitle.
        /// </summary>
        public static string GetDescriptionValue(Transaction relatedTransaction, Artech.Genexus.Common.Objects.Attribute attribute, bool isTitle)
        {
            if (relatedTransaction != null)
            {
                TransactionAttribute trnAtt = relatedTransaction.Structure.GetAttribute(attribute);
                if (trnAtt == null)
                {
                    return GetTitle(attribute, isTitle);
                }
                if (trnAtt.IsInferred || trnAtt.IsForeignKey)
                {
                    return GetTitle(attribute, isTitle);
                }
                else
                {
                    return attribute.ContextualTitleProperty;
                }
            }
            return GetTitle(attribute, isTitle);
        }
        /// <summary>
        /// Returns the original, untrimmed text when it is not a dynamic description or the
        /// attribute is not found. For example, "=CustomerName.Title" returns the Title of
        /// attribute CustomerName if the model has one.
        /// </summary>
        public static string GetDescriptionValue(String description, KBModel model)
        {
            Artech.Genexus.Common.Objects.Attribute att;
            string descriptionType;
            if(GetDynamicDescriptionInformation(description, model, out att, out descriptionType))
            {
                return GetDescriptionValue(att, descriptionType);
            }
            return description;
        }
        /// <summary>
        /// isTitle picks Title; otherwise ColumnTitle.
        /// </summary>
        private static string GetTitle(Artech.Genexus.Common.Objects.Attribute attribute, bool isTitle)
        {
            if (isTitle)
            {
                return attribute.Title;
            }
            return attribute.ColumnTitle;
        }
        /// <summary>
        /// Trims first because the regex is anchored at both ends. Group 0 is the whole match, so a
        /// match has three groups: group 1 is the attribute name and group 2 the kind as written.
        /// descriptionType may be set even when the method returns false because the attribute was
        /// not found.
        /// </summary>
        private static bool GetDynamicDescriptionInformation(string description, KBModel model, out Artech.Genexus.Common.Objects.Attribute att, out string descriptionType)
        {
            descriptionType = null;
            att = null;
            if (!string.IsNullOrWhiteSpace(description))
            {
                description = description.Trim();
                Match m = DynamicDescriptionRegexp.Match(description);
                if (m.Success && m.Groups.Count == 3)
                {
                    descriptionType = m.Groups[2].Value;
                    att = Artech.Genexus.Common.Objects.Attribute.Get(model, m.Groups[1].Value);
                    if (att != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Chooses the title kind first, then reads that property from the attribute.
        /// </summary>
        public static string GetAttributeTitleText(Transaction trn, Artech.Genexus.Common.Objects.Attribute att, bool isTitle)
        {
            return GetAttributeTitleText(GetAttributeTitleType(trn, att, isTitle), att);
        }

        /// <summary>
        /// Returns an empty string, not null, for Empty and for any kind not listed.
        /// </summary>
        private static string GetAttributeTitleText(AttributeTitleTypes titleType, Artech.Genexus.Common.Objects.Attribute att)
        {
            switch(titleType)
            {
                case AttributeTitleTypes.Title:
                    return att.Title;
                case AttributeTitleTypes.ContextualTitle:
                    return att.ContextualTitleProperty;
                case AttributeTitleTypes.ColumnTitle:
                    return att.ColumnTitle;
                case AttributeTitleTypes.Description:
                    return att.Description;
            }
            return string.Empty;
        }
        /// <summary>
        /// A null transaction, a null attribute or an attribute outside the structure falls through
        /// to the attribute-only rule, which gives Empty for a null attribute.
        /// </summary>
        public static AttributeTitleTypes GetAttributeTitleType(Transaction trn, Artech.Genexus.Common.Objects.Attribute att, bool isTitle)
        {

            if (trn != null && att != null)
            {
                TransactionAttribute trnAtt = trn.Structure.GetAttribute(att);
                if(trnAtt != null)
                {
                    return GetAttributeTitleType(trnAtt, isTitle);
                }
            }
            return GetAttributeTitleType(att, isTitle);
        }
        /// <summary>
        /// Local transaction attributes use the contextual title; all others use Title or
        /// ColumnTitle according to isTitle.
        /// </summary>
        public static AttributeTitleTypes GetAttributeTitleType(TransactionAttribute trnAtt, bool isTitle)
        {
            if(trnAtt.IsLocal)
            {
                return AttributeTitleTypes.ContextualTitle;
            }
            return GetAttributeTitleType(trnAtt.Attribute, isTitle);
        }
        /// <summary>
        /// A null attribute gives Empty, which GetAttributeTitleText turns into an empty string.
        /// </summary>
        public static AttributeTitleTypes GetAttributeTitleType(Artech.Genexus.Common.Objects.Attribute att, bool isTitle)
        {
            if (att == null)
            {
                return AttributeTitleTypes.Empty;
            }
            if (isTitle)
            {
                return AttributeTitleTypes.Title;
            }
            return AttributeTitleTypes.ColumnTitle;
        }
        public enum AttributeTitleTypes
        {
            Empty,
            Title,
            ContextualTitle,
            ColumnTitle,
            Description
        }
    }
}
