/*
 * Provides simple in-memory implementations of the shared argument and link abstractions.
 * SimpleArgument wraps one fixed string, SimpleArguments collects them in insertion order, and
 * SimpleLink pairs a web panel object with those arguments and never has a custom condition.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
   public class SimpleArguments : CommonArguments
   {
      private readonly BaseCollection<SimpleArgument> _arguments; 

      public SimpleArguments()
      {
         _arguments = new BaseCollection<SimpleArgument>();
      }

      public override IBaseCollection<CommonArgument> GetArguments()
      {
         // Returns a new collection on each call, so changes made to the result do not alter the
         // stored arguments.
         return new BaseCollection<CommonArgument>(_arguments.ConvertEnumerable<CommonArgument>());
      }

      public void AddArgument(string value)
      {
         _arguments.Add(new SimpleArgument(value));
      }
   }

   public class SimpleArgument : CommonArgument
   {
      private readonly string _value;

      public SimpleArgument(string value)
      {
         _value = value;
      }

      public override string GetValue()
      {
         return _value;
      }
   }

   internal class SimpleLink: CommonLink
   {
      private KBObject _webPanel;
      private SimpleArguments _arguments;

      public override KBObject GetWebpanel()
      {
         return _webPanel;
      }

      public override void SetWebpanel(KBObject wbp)
      {
         _webPanel = wbp;
      }

      public SimpleLink() {}

      /// <summary>
      /// Example: "a,b" gives two arguments, "a" and "b"; pieces are not trimmed, so "a, b" gives
      /// "a" and " b". A null or empty string leaves the arguments unset, and GetArguments returns
      /// null until AddArgument is called.
      /// </summary>
      public SimpleLink(KBObject _webPanel, string commaSeparatedArguments): this()
      {         
         this._webPanel = _webPanel;
         if (!string.IsNullOrEmpty(commaSeparatedArguments))
         {
            var thearguments = commaSeparatedArguments.Split(',');
            _arguments = new SimpleArguments();
            foreach (var theargument in thearguments)
            {
               AddArgument(theargument);
            }
         }
      }

      public override string GetWebpanelName()
      {
         // Throws NullReferenceException when no web panel has been set.
         return _webPanel.QualifiedName.ToString();
      }

      public override string GetCustomCondition()
      {
         return null;
      }

      public override void AddArgument(string argument)
      {
         // Creates the argument list the first time an argument is added, which covers links built
         // without arguments.
         if (_arguments == null)
            _arguments = new SimpleArguments();
         _arguments.AddArgument(argument);
      }

      public override CommonArguments GetArguments()
      {
         return _arguments;
      }
   }
}
