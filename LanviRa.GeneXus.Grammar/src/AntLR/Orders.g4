parser grammar Orders;

// The grammar Orders.cs was generated from (ANTLR 4.6.6, C# target), written back from its rules,
// alternatives, labels and states; token numbers come from GeneralLexer.g4.

options { tokenVocab = GeneralLexer; }

orders : order+=singleOrder (order+=singleOrder)* ;

singleOrder : orderitem+=orderattribute (COMMA? orderitem+=orderattribute)* (WHEN when=expression)? SEMICOLON? ;

orderattribute
	: LPAREN attribute=Identifier RPAREN	#descendingOrder
	| attribute=Identifier	#ascendingOrder
	;

expression
	: LPAREN expression RPAREN	#parenExpression
	| NOT expression	#notExpression
	| left=expression op=relationalOP right=expression	#relationalExpression
	| left=expression op=logicalOP right=expression	#logicalExpression
	| left=expression op=arithmeticOP right=expression	#arithmeticExpression
	| field (property | method)*	#fieldExpression
	;

relationalOP : NE | LE | LT | GE | GT | EQ ;

logicalOP : AND | OR ;

arithmeticOP : PLUS | MINUS | MULT | DIV ;

field
	: variable=Variable
	| attOrDomain=Identifier
	| number=NUMBER
	| string=StringLiteral
	| TRUE
	| FALSE
	;

method : DOT methodName=FunctionName (parameter+=expression (COMMA parameter+=expression)*)? RPAREN ;

property : DOT propertyName=Identifier ;
