using System;
using LanviRa.Utils.Helpers;
using Xunit;

namespace Tests
{
    public class BasicParserTests
    {
        private static string Lines(params string[] lines) => string.Join("\n", lines);

        [Fact]
        public void GetBlocks_TakesTheMarkedBlocksOutOfAnEventsSource()
        {
            var parser = new BasicParser(Lines(
                "Event Start",
                "  &Mode = 1",
                "  //+ If.Grid",
                "  Grid.Refresh()",
                "  //-",
                "EndEvent",
                "Event 'Search'",
                "  //+ If.Grid",
                "  Do 'Load'",
                "  //-",
                "EndEvent"));

            string[] blocks = parser.GetBlocks(new[] { "//+ If.Grid" }, new[] { "//-" });

            Assert.Equal(new[]
            {
                Lines("  //+ If.Grid", "  Grid.Refresh()", "  //-"),
                Lines("  //+ If.Grid", "  Do 'Load'", "  //-")
            }, blocks);
            Assert.Equal(Lines("Event Start", "  &Mode = 1", "EndEvent", "Event 'Search'", "EndEvent"), parser.Text);
        }

        [Fact]
        public void GetBlocks_StartWithoutEndMarker_Throws()
        {
            var parser = new BasicParser(Lines("Event Start", "//+ If.Filters", "&A = 1", "EndEvent"));

            var error = Assert.Throws<BasicParserException>(() => parser.GetBlocks(new[] { "//+ If.Filters" }, new[] { "//-" }));
            Assert.Contains("line 2", error.Message);
        }

        [Fact]
        public void GetBlock_ParmRule_EndsOnTheSameOrALaterLine_CaseOnlyWhenAsked()
        {
            string rules = Lines("Error('x') if &A.IsEmpty();", "Parm(in:&A,", "     out:&B);", "NoAccept(&B);");

            Assert.Equal(Lines("Parm(in:&A,", "     out:&B);"), new BasicParser(rules).GetBlock(new[] { "parm(" }, new[] { ";" }, 0, true));
            Assert.Equal("parm(&A);", new BasicParser("parm(&A);").GetBlock(new[] { "parm(" }, new[] { ";" }));
            Assert.Null(new BasicParser(rules).GetBlock(new[] { "parm(" }, new[] { ";" }));
            Assert.Null(new BasicParser(rules).GetBlock(new[] { "Parm(" }, new[] { ";" }, 2, false));
        }

        [Fact]
        public void Markers_AreTokensOnOneLineSeparatedByBlanks()
        {
            var parser = new BasicParser(Lines("Event   After Trn", "EndEvent", "Event Start", "EndEvent"));

            Assert.Equal(Lines("Event   After Trn", "EndEvent"), parser.GetBlock(new[] { "Event", "After", "Trn" }, new[] { "EndEvent" }));
            Assert.Equal(Lines("Event Start", "EndEvent"), parser.GetBlock(new[] { "Event Start" }, new[] { "EndEvent" }));
            Assert.Null(parser.GetBlock(new[] { "Event", "Refresh" }, new[] { "EndEvent" }));
        }

        [Fact]
        public void InternalFindBlock_GivesZeroBasedLines_ForInsertingInsideAndAfterABlock()
        {
            var parser = new BasicParser(Lines("Event Start", "EndEvent", "Sub 'A'", "EndSub"));

            BasicParser.LineRange range = parser.InternalFindBlock(new[] { "Event", "Start" }, new[] { "EndEvent" }, 0, false);
            Assert.Equal(0, range.First);
            Assert.Equal(1, range.Last);

            parser.InsertBefore(range.Last, Lines("//+ Slot", "&A = 1", "//-"));
            parser.InsertBefore(parser.Length, "Sub 'B'\nEndSub");

            Assert.Equal(Lines("Event Start", "//+ Slot", "&A = 1", "//-", "EndEvent", "Sub 'A'", "EndSub", "Sub 'B'", "EndSub"), parser.Text);
            Assert.Null(parser.InternalFindBlock(new[] { "Event", "Start" }, new[] { "EndEvent" }, 1, false));
        }

        [Fact]
        public void DeleteBlock_ReplaceBlock_AndDeleteBlocks()
        {
            var parser = new BasicParser(Lines("//+ A", "old", "//-", "x", "//+ A", "old2", "//-"));

            parser.ReplaceBlock(new[] { "//+ A" }, new[] { "//-" }, Lines("//+ A", "new", "//-"));
            Assert.Equal(Lines("//+ A", "new", "//-", "x", "//+ A", "old2", "//-"), parser.Text);

            Assert.True(parser.DeleteBlock(new[] { "//+ A" }, new[] { "//-" }));
            Assert.Equal(Lines("x", "//+ A", "old2", "//-"), parser.Text);

            parser.DeleteBlocks(new[] { "//+ A" }, new[] { "//-" });
            Assert.Equal("x", parser.Text);
            Assert.False(parser.DeleteBlock(new[] { "//+ A" }, new[] { "//-" }));
            Assert.Throws<BasicParserException>(() => parser.ReplaceBlock(new[] { "//+ A" }, new[] { "//-" }, "y"));
        }

        [Fact]
        public void DeleteLine_RemovesTheFirstOrEveryMatchingLine()
        {
            var first = new BasicParser(Lines("Event 'Do'", "&A = 1", "EndEvent", "EndEvent"));
            first.DeleteLine(new[] { "EndEvent" }, false, false);
            Assert.Equal(Lines("Event 'Do'", "&A = 1", "EndEvent"), first.Text);

            var all = new BasicParser(Lines("Event 'Do'", "&A = 1", "endevent", "EndEvent"));
            all.DeleteLine(new[] { "EndEvent" }, true, true);
            Assert.Equal(Lines("Event 'Do'", "&A = 1"), all.Text);
        }

        [Fact]
        public void ReplaceRegex_RemovesEmptyWebWrappers_AndLineBreaksAreKept()
        {
            var parser = new BasicParser("[web]\r\n{\r\n  // old\r\n}\r\nEvent Start\r\nEndEvent");

            parser.ReplaceRegex(@"\[web\]\s*{(\s|^\s*//.*$|/\*.*\*/)*}", "");

            Assert.Equal("\r\nEvent Start\r\nEndEvent", parser.Text);
        }
    }
}
