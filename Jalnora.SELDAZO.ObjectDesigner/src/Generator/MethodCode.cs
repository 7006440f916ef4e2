/*
 * Holds one event or subroutine of designer code as an array of lines, plus the header data needed
 * to write it back as text. The public constructors all funnel into one private constructor,
 * either taking lines directly or splitting a source string first. ToString assembles the final
 * block in a fixed order: the header line, an optional do-not-change banner taken from the
 * method's definition attribute, the body, and then EndSub or EndEvent. Type, KeepUserParameters
 * and HasParentheses are fixed once built, while Name, Source, Parameters, comments, node and
 * attribute can still be changed.
 */
using System;
using System.Linq;
using System.Text;
using Artech.Common.Helpers.Strings;
using System.Diagnostics;

using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.ObjectDesigner.Generator
{
    /// <summary>
    /// Kinds of generated method; only Subroutine and its aliases below produce a Sub block in
    /// MethodCode.ToString, and every other kind is written as an Event.
    /// </summary>
    public enum MethodType_Enum
    {
        Event,
        Subroutine,
        Standard,
        Trigger,
        FormEvent,
        Data,
        EventHandler,
        EventImplementer,
        Other,
        TypeEvent,
        UserInterfaceEvent,
        // Other names of Subroutine: the methods of these types are called with Do (014's form and grids; 006's filters,
        // grids, action groups, collection views, pills, SDT loads, actions' user subroutines, layout definitions' grid subroutines).
        Helper = Subroutine,
        /// <summary>
        /// Each alias has the same underlying value as Subroutine, so code comparing with
        /// Subroutine cannot tell these names apart.
        /// </summary>
        Code = Subroutine,
        EventWithUserSection = Subroutine,
        DefaultsArePrefixesWithInternalName = Subroutine,
        ExternalInvocation = Subroutine,
        Generated = Subroutine,
        Internal = Subroutine,
        Reference = Subroutine,
        SubroutineImplementer = Subroutine,
        User = Subroutine,
        WebFormLoadMethod = Subroutine
    }

    /// <summary>
    /// Visibility kinds a method definition can carry; MethodCode.ToString reads only Editor,
    /// Internal and Native.
    /// </summary>
    public enum MethodVisibilityType_Enum
    {
        Internal,
        User,
        Editor,
        Native,
        Mixed,
        UserE,
        CreateFromUserE,
        Public,
        Protected,
        ApplicationDefined,
        None,
        Private,
        Standard,
        System,
        Always,
        Control,
        ExternalInvocation,
        InternalUse,
        OnlyMethodDefinedInCode,
        PrivateNotOverridable,
        PublicNotStandardAction,
        ReadOnly,
        Visible
    }

    /// <summary>
    /// Shows the id, name and visibility in the debugger's value column.
    /// </summary>
    [DebuggerDisplay("InternalId={_InternalId},Name={_Name},Visibility={_visibility}")]
    public class MethodCode : CodeFragment
    {
        string _Name;
        readonly MethodType_Enum _type;
        MethodDefAttribute _methodDefAttribute;
        BaseDesignerNode _node;
        string _endComment;
        private string _startComment;
        private string _parameters;
        /// <summary>
        /// Set only through the ten-argument constructors; the nine-argument overload always passes
        /// false.
        /// </summary>
        readonly bool _keepUserParameters;
        readonly bool _hasParentheses;

        /// <summary>
        /// Takes code already split into lines and fixes keepUserParameters to false.
        /// </summary>
        public MethodCode(string name, string[] code, MethodType_Enum type, MethodDefAttribute methodDefAttribute, BaseDesignerNode node, string startComment, string endComment, string parameters, bool hasParentheses)
            : this(name, code, type, methodDefAttribute, node, startComment, endComment, parameters, false, hasParentheses)
        {
        }

        /// <summary>
        /// Splits the whole source text into lines with Indentation.SplitLines before storing it.
        /// </summary>
        public MethodCode(string name, string source, MethodType_Enum type, MethodDefAttribute methodDefAttribute, BaseDesignerNode node, string startComment, string endComment, string parameters, bool keepUserParameters, bool hasParentheses)
            : this(name, Indentation.SplitLines(source), type, methodDefAttribute, node, startComment, endComment, parameters, keepUserParameters, hasParentheses)
        {
        }

        /// <summary>
        /// The single place where every field is set; the base class receives the line array.
        /// </summary>
        private MethodCode(string name, string[] code, MethodType_Enum type, MethodDefAttribute methodDefAttribute, BaseDesignerNode node, string startComment, string endComment, string parameters, bool keepUserParameters, bool hasParentheses)
            : base(code)
        {
            _Name = name;
            _type = type;
            _methodDefAttribute = methodDefAttribute;
            _node = node;
            _startComment = startComment;
            _endComment = endComment;
            _parameters = parameters;
            _keepUserParameters = keepUserParameters;
            _hasParentheses = hasParentheses;
        }

        /// <summary>Copy of another method: same header data, its own copy of the lines.</summary>
        public MethodCode(MethodCode other)
            : this(other._Name, (string[])other._code?.Clone(), other._type, other._methodDefAttribute, other._node, other._startComment, other._endComment, other._parameters, other._keepUserParameters, other._hasParentheses)
        {
        }

        /// <summary>
        /// Getting joins the lines with Environment.NewLine, and setting splits the text again, so
        /// a set followed by a get rebuilds the text from its split lines.
        /// </summary>
        public string Source
        {
            get
            {
                return String.Join(Environment.NewLine, _code);
            }
            set
            {
                _code = Indentation.SplitLines(value);
            }
        }

        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }
        /// <summary>
        /// Read-only because ToString picks the Sub or Event form from it.
        /// </summary>
        public MethodType_Enum Type
        {
            get
            {
                return _type;
            }
        }

        internal MethodDefAttribute MethodDefAttribute
        {
            get
            {
                return _methodDefAttribute;
            }

            set
            {
                _methodDefAttribute = value;
            }
        }

        internal string Parameters
        { 
            get 
            {
                return _parameters;
            } 
            set 
            {
                _parameters = value;
            } 
        }
        /// <summary>
        /// Makes ToString write parentheses after an event name even when no parameters are stored.
        /// </summary>
        internal bool KeepUserParameters
        {
            get
            {
                return _keepUserParameters;
            }
        }

        public bool HasParentheses
        {
            get
            {
                return _hasParentheses;
            }
        }

        /// <summary>
        /// Header forms, for Name "Start" and an empty StartComment: a Subroutine gives "Sub Start"
        /// with no parameters; a stored parameter list "&amp;a" gives "Event Start(&amp;a) ";
        /// keep-user-parameters or parentheses alone give "Event Start() "; otherwise "Event Start
        /// ".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            // Aliases such as Helper or User take this branch too, since they equal Subroutine.
            if (_type == MethodType_Enum.Subroutine)
                sb.AppendFormat("Sub {0}{1}", Name, StartComment);
            else if (KeepUserParameters || !string.IsNullOrEmpty(_parameters) || _hasParentheses)
            { 
                // Note that the format puts parameters at index 2 and the start comment at index
                // 1, so the comment follows the closing parenthesis.
                if(!string.IsNullOrEmpty(_parameters))
                    sb.AppendFormat("Event {0}({2}) {1}", Name, StartComment, _parameters);
                else
                    sb.AppendFormat("Event {0}() {1}", Name, StartComment);
            }
            else
                sb.AppendFormat("Event {0} {1}", Name, StartComment);

            // A banner goes on its own tab-indented line only for Editor, Internal or Native
            // visibility; any other visibility, or no attribute, adds nothing.
            if (_methodDefAttribute != null)
            {
                if (_methodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.Editor)
                    sb.Append("\r\n\t// ---- LanviRa - Do Not Change, Editor Method ----");
                else if (_methodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.Internal)
                    sb.Append("\r\n\t// ---- LanviRa - Do Not Change, Internal Method ----");
                else if (_methodDefAttribute.MethodVisibilityType == MethodVisibilityType_Enum.Native)
                    sb.Append("\r\n\t// ---- LanviRa - Do Not Change, Native Method ----");
            }

            // Ensures the body starts on a new line. With an empty body the result is the header,
            // one line break, and then EndSub or EndEvent.
            if (!Source.StartsWith("\r\n"))
                sb.AppendLine();

            sb.Append(Source);

            // Adds a line break only when the body lacks one, so the closing keyword never shares
            // the last code line.
            if (!string.IsNullOrEmpty(Source) && !Source.EndsWith("\r\n"))
                sb.AppendLine();

            // The end comment is joined directly to the keyword with no space, so any spacing must
            // be part of EndComment.
            if (_type == MethodType_Enum.Subroutine)
                sb.Append(string.Concat("EndSub", EndComment));
            else
                sb.Append(string.Concat("EndEvent", EndComment));
            return sb.ToString();
        }

        /// <summary>
        /// Can be reassigned only inside this assembly.
        /// </summary>
        public BaseDesignerNode Node
        {
            get
            {
                return _node;
            }

            internal set
            {
                _node = value;
            }
        }

        /// <summary>
        /// Text appended right after EndSub or EndEvent.
        /// </summary>
        public string EndComment
        {
            get
            {
                return _endComment;
            }

            set
            {
                _endComment = value;
            }
        }

        /// <summary>
        /// Text appended after the header; for a Sub it comes straight after the name with no
        /// space.
        /// </summary>
        public string StartComment
        {
            get
            {
                return _startComment;
            }

            set
            {
                _startComment = value;
            }
        }
    }
}
