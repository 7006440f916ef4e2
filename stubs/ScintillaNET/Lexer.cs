// Stand-in for ScintillaNET: the lexer that styles the text (Container: the owner styles it on StyleNeeded).
namespace ScintillaNET
{
    public enum Lexer
    {
        Container = 0,
        Null = 1
    }
}
