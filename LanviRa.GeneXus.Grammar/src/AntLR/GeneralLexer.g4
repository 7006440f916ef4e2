lexer grammar GeneralLexer;

// Token types are numbered in rule order; Orders (options { tokenVocab = GeneralLexer; })
// uses the same numbers. Keywords are case-insensitive, as in the host language.

WHEN : W H E N ;
AND : A N D ;
OR : O R ;
NOT : N O T ;
TRUE : T R U E ;
FALSE : F A L S E ;

NE : '<>' ;
LE : '<=' ;
LT : '<' ;
GE : '>=' ;
GT : '>' ;
EQ : '=' ;
COMMA : ',' ;
PLUS : '+' ;
MINUS : '-' ;
MULT : '*' ;
DIV : '/' ;
POW : '^' ;
DOT : '.' ;
COLON : ':' ;
SEMICOLON : ';' ;
LPAREN : '(' ;
RPAREN : ')' ;
ATSIGN : '@' ;

// &Name
Variable : '&' NAME ;
// A method name takes its opening parenthesis: .Name(
FunctionName : NAME '(' ;
Identifier : NAME ;
NUMBER : DIGIT+ ( '.' DIGIT+ )? ;
StringLiteral
	: '"' ( '""' | ~["\r\n] )* '"'
	| '\'' ( '\'\'' | ~['\r\n] )* '\''
	;

LINE_COMMENT : '//' ~[\r\n]* -> channel(HIDDEN) ;
BLOCK_COMMENT : '/*' .*? '*/' -> channel(HIDDEN) ;
WS : [ \t\r\n\f]+ -> channel(HIDDEN) ;

// Anything else reaches the parser, which reports it as a syntax error.
OTHER : . ;

fragment NAME : [a-zA-Z_] [a-zA-Z0-9_]* ;
fragment DIGIT : [0-9] ;

fragment A : [aA] ;
fragment D : [dD] ;
fragment E : [eE] ;
fragment F : [fF] ;
fragment H : [hH] ;
fragment L : [lL] ;
fragment N : [nN] ;
fragment O : [oO] ;
fragment R : [rR] ;
fragment S : [sS] ;
fragment T : [tT] ;
fragment U : [uU] ;
fragment W : [wW] ;
