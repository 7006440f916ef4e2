/*
 * Runs order source text through the generated lexer and Orders parser and sends syntax errors to
 * an ErrorListener tied to the object part and output. The parse tree is then turned into Order
 * objects.
 */
using System.Collections.Generic;

using Antlr4.Runtime;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using LanviRa.GeneXus.Grammar.AntLR;

namespace LanviRa.GeneXus.Grammar
{
    public class OrdersParser
    {
        private OrdersParser() { }

        public static List<Order> Parse(string source, KBObjectPart objectPart, OutputMessages output)
        {
            ICharStream inputStream = new AntlrInputStream(source);
            ITokenSource lexer = new GeneralLexer(inputStream);
            ITokenStream commonTokenStream = new CommonTokenStream(lexer);
            Orders parser = new Orders(commonTokenStream);
            // The default listeners are removed so that errors reach only the listener added next.
            parser.RemoveErrorListeners();
            parser.AddErrorListener(new ErrorListener(objectPart, output));
            Orders.OrdersContext context = parser.orders();

            // Any syntax error makes the result null rather than a partial list.
            if (context.exception != null || parser.NumberOfSyntaxErrors != 0)
            {
                return null;
            }

            return new OrdersVisitor().Visit(context);
        }
    }
}
