/*
 * Adds to FormDesignerPart a set of static forwarding methods that take, and mostly return, plain
 * object values. Each one casts its arguments to a concrete type, such as FormDesignerPart,
 * SDPanel, MethodCode, XmlDocument, StringBuilder, BaseDesignerNode or PropertiesObject. It then
 * reads one member, sets one member or makes one call. Any result is handed back typed as object
 * unless it is a bool, int or enum. None of them keeps state. A wrongly typed argument throws
 * InvalidCastException, and a null receiver throws NullReferenceException where a member is
 * accessed on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Security;
using System.Text;

using Artech.Udm.Framework;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.FormEditor;
using GarmeLin.WorkWithDevices.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UI.Layout;
using Jalnora.SELDAZO.Common.UI.Controls;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using GarmeLin.WorkWithDevices.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Layout.Fields;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    public partial class FormDesignerPart
    {
#region Methods
        /// <summary>
        /// The three Call methods each forward a single step on the part: starting control
        /// collection, generating the web form and ending control collection.
        /// </summary>
        internal static void CallStartCollectControls(object part)
        {
            ((FormDesignerPart)part).StartCollectControls();
        }

        internal static void CallGenerateWebForm(object part)
        {
            // Unlike its neighbours, this passes the part on uncast, so any type check is left to
            // GenerateWebForm.
            Jalnora.SELDAZO.ObjectDesigner.Generator.Generator.GenerateWebForm(part);
        }

        internal static void CallEndCollectControls(object part)
        {
            ((FormDesignerPart)part).EndCollectControls();
        }

        internal static object GetSDPanel(object part)
        {
            return ((FormDesignerPart)part).SDPanel;
        }

        internal static object GetPanelPart(object panel)
        {
            // The panel is cast to SDPanel and GetPart is called on it, so a null panel throws
            // NullReferenceException.
            return ((SDPanel)panel).GetPart();
        }

        internal static object GetRootLayout(object generator)
        {
            // The argument only needs to implement ISDRootLayoutGenerator, so any implementing
            // type is accepted.
            return ((ISDRootLayoutGenerator)generator).GetLayout();
        }

        internal static object GetEventsSource(object eventsPart)
        {
            return ((VirtualEventsPart)eventsPart).Source;
        }

        internal static object GetMethodDefAttribute(object method)
        {
            // The MethodCode accessors from here to GetMethodNode each read one property, and
            // GetMethodVisibilityType takes the attribute returned here.
            return ((Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode)method).MethodDefAttribute;
        }

        internal static Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum GetMethodVisibilityType(object attribute)
        {
            // Returns the enum value itself rather than object, so callers can compare it without
            // unboxing.
            return ((Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute)attribute).MethodVisibilityType;
        }

        internal static object GetMethodName(object method)
        {
            return ((Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode)method).Name;
        }

        internal static object GetMethodSource(object method)
        {
            return ((Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode)method).Source;
        }

        internal static object GetMethodNode(object method)
        {
            return ((Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode)method).Node;
        }

        internal static object GetCustomizationSource(object args)
        {
            return ((UserMethodCustomizationArgs)args).Str_Source;
        }

        /// <summary>
        /// The new source must be a string or null, because the cast rejects any other type before
        /// the property is set.
        /// </summary>
        internal static void SetMethodSource(object method, object source)
        {
            ((Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode)method).Source = (string)source;
        }

        internal static object AppendLineTo(object builder, object text)
        {
            // AppendLine returns the same builder, so calls can be chained; "x" adds x followed by
            // Environment.NewLine, and a null text adds only the line terminator.
            return ((StringBuilder)builder).AppendLine((string)text);
        }

        internal static object AppendTo(object builder, object text)
        {
            // Appending a null string adds nothing and still returns the builder.
            return ((StringBuilder)builder).Append((string)text);
        }

        internal static object EscapeXml(object text)
        {
            // Replaces the five XML special characters with entities, so for example a<b becomes
            // a&lt;b; a null input returns null.
            return SecurityElement.Escape((string)text);
        }

        internal static object IndentCode(object code)
        {
            // The indenting is done entirely by EventCodeIndenter, and this method only casts the
            // code to string.
            return EventCodeIndenter.IndentEventCode((string)code);
        }

        internal static object GetRulesSource(object rulesPart)
        {
            return ((VirtualRulesPart)rulesPart).Source;
        }

        /// <summary>
        /// LoadXml replaces whatever the document held before and throws XmlException on malformed
        /// text.
        /// </summary>
        internal static void LoadXmlInto(object document, object xml)
        {
            ((XmlDocument)document).LoadXml((string)xml);
        }

        internal static object GetPatternPart(object panel)
        {
            return ((SDPanel)panel).PatternPart;
        }

        internal static object GetPanelElement(object patternPart)
        {
            return ((WorkWithDevicesPatternPart)patternPart).PanelElement;
        }

        internal static object GetDocumentElement(object document)
        {
            // DocumentElement is null while the document has no root element, for example before
            // LoadXmlInto has run.
            return ((XmlDocument)document).DocumentElement;
        }

        /// <summary>
        /// The serialization format is passed through unchanged to FromXml, together with the
        /// XmlElement the element is loaded from.
        /// </summary>
        internal static void LoadElementFromXml(object element, object xmlElement, Jalnora.Packages.Patterns.Objects.SerializationFormat format)
        {
            ((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)element).FromXml((XmlElement)xmlElement, format);
        }

        internal static bool ValidateObject(object kbObject)
        {
            // Returns the bool from Validate directly instead of wrapping it in object.
            return ((KBObject)kbObject).Validate();
        }

        internal static object GetDocumentPart(object documentPart)
        {
            // This method and SetDocumentPartDirty work on the same IGxDocumentPart: one reads its
            // Part, and the other sets its Dirty flag.
            return ((Jalnora.Architecture.UI.Framework.Objects.IGxDocumentPart)documentPart).Part;
        }

        internal static void SetDocumentPartDirty(object documentPart, bool dirty)
        {
            ((Jalnora.Architecture.UI.Framework.Objects.IGxDocumentPart)documentPart).Dirty = dirty;
        }

        internal static object GetNodeName(object node)
        {
            return ((BaseDesignerNode)node).Name;
        }

        internal static object ConcatStrings(object values)
        {
            // String.Concat treats null entries as empty, so {"a", null, "b"} gives "ab", while a
            // null array throws ArgumentNullException; the argument must be a real string[] for
            // the cast to succeed.
            return String.Concat((string[])values);
        }

        internal static object GetNodeAttributes(object node)
        {
            return ((BaseDesignerNode)node).Attributes;
        }

        internal static bool IsPropertyDefault(object property)
        {
            return ((Jalnora.Common.Properties.Property)property).IsDefault;
        }

        internal static object GetPropertyName(object property)
        {
            return ((Jalnora.Common.Properties.Property)property).Name;
        }

        internal static object GetPropertyDefinitionOf(object properties, object name)
        {
            // The definition is looked up by name on the PropertiesObject, and
            // GetDefinitionDisplayName then reads the display name from the result.
            return ((Jalnora.Common.Properties.PropertiesObject)properties).GetPropertyDefinition((string)name);
        }

        internal static object GetDefinitionDisplayName(object definition)
        {
            return ((Jalnora.Common.Properties.PropDefinition)definition).DisplayName;
        }

        internal static object GetPropertyValueStringOf(object properties, object name)
        {
            // Returns the named property's value in the string form that PropertiesObject
            // produces.
            return ((Jalnora.Common.Properties.PropertiesObject)properties).GetPropertyValueString((string)name);
        }

        internal static object GetNodeChildren(object node)
        {
            return ((BaseDesignerNode)node).Children;
        }

        internal static int GetStackCount(object stack)
        {
            // The cast must match Stack<ValueTuple<int, BaseDesignerNode>> exactly, so a stack
            // with any other element type throws InvalidCastException.
            return ((Stack<ValueTuple<int, BaseDesignerNode>>)stack).Count;
        }

        internal static ControlVisibilityType_Enum GetControlVisibilityType(object attribute)
        {
            // Like GetMethodVisibilityType, this returns the enum value unboxed.
            return ((ControlDefAttribute)attribute).ControlVisibilityType;
        }

        /// <summary>
        /// The part is cast back to FormDesignerPart before the manager's
        /// UpdateDynamicLayoutSections receives it.
        /// </summary>
        internal static void UpdateDynamicLayoutSectionsOf(
object generatorManager, object part
)
        {
            ((Jalnora.SELDAZO.ObjectDesigner.Managers.IGeneratorManager)generatorManager).UpdateDynamicLayoutSections((FormDesignerPart)part);
        }

        internal static bool RegexMatches(
object regex, object text
)
        {
            // Regex.IsMatch throws ArgumentNullException on null text, so the text argument has to
            // be a non-null string.
            return ((System.Text.RegularExpressions.Regex)regex).IsMatch((
string)text);
        }

        ////////////////////////////////////////////////////////////////////////
        internal static object GetNodeInternalName(
object node
)
        {
            // Only reads the node's InternalName, and GetNodeCandidateInternalName below reads a
            // separate property on the same node.
            return ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)node).InternalName;
        }

        ////////////////////////////////////////////////////////////////////////
        internal static object GetNodeCandidateInternalName(
object node
)
        {
            return ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)node).CandidateInternalName;
        }

        ////////////////////////////////////////////////////////////////////////
        internal static void SilentSetProperty(
object properties, object name, object value
)
        {
            ((Jalnora.Common.Properties.PropertiesObject)properties).SilentSetPropertyValue((
string)name, value);
        }

        ////////////////////////////////////////////////////////////////////////
        internal static object GetIgnoreCaseComparer()
        {
            // OrdinalIgnoreCase compares character codes with case folded and no culture rules, so
            // "Name" and "NAME" are equal while "Name" and "Names" are not.
            return StringComparer.OrdinalIgnoreCase;
        }
#endregion Methods
    }
}
