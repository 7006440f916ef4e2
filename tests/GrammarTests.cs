using System.Linq;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using LanviRa.GeneXus.Grammar;
using Xunit;

namespace Tests
{
    public class GrammarTests
    {
        [Fact]
        public void OrdersTextParsesIntoItsAttributesAndWhenCondition()
        {
            OutputMessages output = new OutputMessages();

            var orders = OrdersParser.Parse("CustomerName, (InvoiceDate) when &Mode = 1;", null, output);

            Order order = Assert.Single(orders);
            Assert.Equal(new[] { "CustomerName", "InvoiceDate" }, order.Attributes.Select(a => a.Name));
            Assert.Equal(new[] { true, false }, order.Attributes.Select(a => a.Ascending));
            Assert.Equal("&Mode = 1", order.WhenCondition);
            Assert.Equal(0, output.Count);
        }

        [Fact]
        public void SyntaxErrorGoesToTheOutputAndParseReturnsNull()
        {
            OutputMessages output = new OutputMessages();

            var orders = OrdersParser.Parse("CustomerName,\r\n(InvoiceDate when &Mode = 1", null, output);

            Assert.Null(orders);
            OutputError error = Assert.IsAssignableFrom<OutputError>(Assert.Single(output));
            Assert.Equal(MessageLevel.Error, error.Level);
            Assert.Equal("Syntax error: Expecting ')'; found when.", error.Text);
            // Without a source part the error points at a bare line and 1-based column.
            TextPosition position = Assert.IsType<TextPosition>(error.Position);
            Assert.Equal(2, position.Line);
            Assert.Equal(14, position.Char);
        }

        [Fact]
        public void UnknownCharacterInTheConditionIsASyntaxError()
        {
            OutputMessages output = new OutputMessages();

            Assert.Null(OrdersParser.Parse("CustomerName when &Mode = $", null, output));
            Assert.True(output.HasErrors);
            Assert.EndsWith("; found $.", output.Errors.First().Text);
        }

        [Fact]
        public void SemicolonsSeparateSeveralOrdersEachWithItsOwnCondition()
        {
            var orders = OrdersParser.Parse("CustomerId; (InvoiceDate) InvoiceId WHEN &x > 1 and &y <= 2", null, new OutputMessages());

            Assert.Equal(2, orders.Count);
            Assert.Null(orders[0].WhenCondition);
            Assert.Equal("CustomerId ", orders[0].ToString());
            Assert.Equal("(InvoiceDate),InvoiceId &x > 1 and &y <= 2", orders[1].ToString());
        }

        [Fact]
        public void KeywordsAreCaseInsensitiveAndCommentsAreIgnored()
        {
            var orders = OrdersParser.Parse("// newest first\r\n(InvoiceDate) /* then */ InvoiceId wHeN &Closed = TRUE Or &Name <> 'x'", null, new OutputMessages());

            Order order = Assert.Single(orders);
            Assert.Equal("(InvoiceDate),InvoiceId", string.Join(",", order.Attributes));
            Assert.Equal("&Closed = true Or &Name <> 'x'", order.WhenCondition);
        }

        [Fact]
        public void MemberAccessInAWhenConditionKeepsTheVariableAndItsMember()
        {
            var orders = OrdersParser.Parse("InvoiceDate when &Day.Year = 1; InvoiceId when &Day.IsEmpty()", null, new OutputMessages());

            Assert.Equal("&Day.Year = 1", orders[0].WhenCondition);
            Assert.Equal("&Day.IsEmpty()", orders[1].WhenCondition);
        }
    }
}
