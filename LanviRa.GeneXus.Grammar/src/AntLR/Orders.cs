namespace LanviRa.GeneXus.Grammar.AntLR {
using System;
using System.Collections.Generic;
using Antlr4.Runtime;
using Antlr4.Runtime.Atn;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;
using DFA = Antlr4.Runtime.Dfa.DFA;

[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.6.6")]
[System.CLSCompliant(false)]
public class Orders : Parser {
	public const int
		WHEN=1, AND=2, OR=3, NOT=4, TRUE=5, FALSE=6, NE=7, LE=8, LT=9, GE=10, GT=11,
		EQ=12, COMMA=13, PLUS=14, MINUS=15, MULT=16, DIV=17, POW=18, DOT=19, COLON=20,
		SEMICOLON=21, LPAREN=22, RPAREN=23, ATSIGN=24, Variable=25, FunctionName=26,
		Identifier=27, NUMBER=28, StringLiteral=29, LINE_COMMENT=30, BLOCK_COMMENT=31,
		WS=32, OTHER=33;
	public const int
		RULE_orders = 0, RULE_singleOrder = 1, RULE_orderattribute = 2, RULE_expression = 3,
		RULE_relationalOP = 4, RULE_logicalOP = 5, RULE_arithmeticOP = 6, RULE_field = 7,
		RULE_method = 8, RULE_property = 9;
	public static readonly string[] ruleNames = {
		"orders", "singleOrder", "orderattribute", "expression", "relationalOP",
		"logicalOP", "arithmeticOP", "field", "method", "property"
	};

	private static readonly string[] _LiteralNames = {
		null, null, null, null, null, null, null, "'<>'", "'<='", "'<'", "'>='",
		"'>'", "'='", "','", "'+'", "'-'", "'*'", "'/'", "'^'", "'.'", "':'",
		"';'", "'('", "')'", "'@'"
	};
	private static readonly string[] _SymbolicNames = {
		null, "WHEN", "AND", "OR", "NOT", "TRUE", "FALSE", "NE", "LE", "LT", "GE",
		"GT", "EQ", "COMMA", "PLUS", "MINUS", "MULT", "DIV", "POW", "DOT", "COLON",
		"SEMICOLON", "LPAREN", "RPAREN", "ATSIGN", "Variable", "FunctionName",
		"Identifier", "NUMBER", "StringLiteral", "LINE_COMMENT", "BLOCK_COMMENT",
		"WS", "OTHER"
	};
	public static readonly IVocabulary DefaultVocabulary = new Vocabulary(_LiteralNames, _SymbolicNames);

	[Obsolete("Use Vocabulary instead.")]
	public static readonly string[] tokenNames = GenerateTokenNames(DefaultVocabulary, _SymbolicNames.Length);

	private static string[] GenerateTokenNames(IVocabulary vocabulary, int length) {
		string[] tokenNames = new string[length];
		for (int i = 0; i < tokenNames.Length; i++) {
			tokenNames[i] = vocabulary.GetLiteralName(i);
			if (tokenNames[i] == null) {
				tokenNames[i] = vocabulary.GetSymbolicName(i);
			}

			if (tokenNames[i] == null) {
				tokenNames[i] = "<INVALID>";
			}
		}

		return tokenNames;
	}

	[Obsolete("Use IRecognizer.Vocabulary instead.")]
	public override string[] TokenNames
	{
		get
		{
			return tokenNames;
		}
	}

	[NotNull]
	public override IVocabulary Vocabulary
	{
		get
		{
			return DefaultVocabulary;
		}
	}

	public override string GrammarFileName { get { return "Orders.g4"; } }

	public override string[] RuleNames { get { return ruleNames; } }

	public override string SerializedAtn { get { return _serializedATN; } }

	public Orders(ITokenStream input)
		: base(input)
	{
		_interp = new ParserATNSimulator(this,_ATN);
	}

	public class OrdersContext : ParserRuleContext {
		public SingleOrderContext _singleOrder;
		public IList<SingleOrderContext> _order = new List<SingleOrderContext>();
		public SingleOrderContext[] singleOrder() {
			return GetRuleContexts<SingleOrderContext>();
		}
		public SingleOrderContext singleOrder(int i) {
			return GetRuleContext<SingleOrderContext>(i);
		}
		public OrdersContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_orders; } }
		public override void EnterRule(IParseTreeListener listener) {
			IOrdersListener typedListener = listener as IOrdersListener;
			if (typedListener != null) typedListener.EnterOrders(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IOrdersListener typedListener = listener as IOrdersListener;
			if (typedListener != null) typedListener.ExitOrders(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IOrdersVisitor<TResult> typedVisitor = visitor as IOrdersVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitOrders(this);
			else return visitor.VisitChildren(this);
		}
	}

	[RuleVersion(0)]
	public OrdersContext orders() {
		OrdersContext _localctx = new OrdersContext(_ctx, State);
		EnterRule(_localctx, 0, RULE_orders);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 20; _localctx._singleOrder = singleOrder();
			_localctx._order.Add(_localctx._singleOrder);
			State = 24;
			_errHandler.Sync(this);
			_la = _input.La(1);
			while (_la==LPAREN || _la==Identifier) {
				{
				{
				State = 21; _localctx._singleOrder = singleOrder();
				_localctx._order.Add(_localctx._singleOrder);
				}
				}
				State = 26;
				_errHandler.Sync(this);
				_la = _input.La(1);
			}
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			_errHandler.ReportError(this, re);
			_errHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	public class SingleOrderContext : ParserRuleContext {
		public OrderattributeContext _orderattribute;
		public IList<OrderattributeContext> _orderitem = new List<OrderattributeContext>();
		public ExpressionContext @when;
		public OrderattributeContext[] orderattribute() {
			return GetRuleContexts<OrderattributeContext>();
		}
		public OrderattributeContext orderattribute(int i) {
			return GetRuleContext<OrderattributeContext>(i);
		}
		public ITerminalNode WHEN() { return GetToken(Orders.WHEN, 0); }
		public ITerminalNode SEMICOLON() { return GetToken(Orders.SEMICOLON, 0); }
		public ExpressionContext expression() {
			return GetRuleContext<ExpressionContext>(0);
		}
		public ITerminalNode[] COMMA() { return GetTokens(Orders.COMMA); }
		public ITerminalNode COMMA(int i) {
			return GetToken(Orders.COMMA, i);
		}
		public SingleOrderContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_singleOrder; } }
		public override void EnterRule(IParseTreeListener listener) {
			IOrdersListener typedListener = listener as IOrdersListener;
			if (typedListener != null) typedListener.EnterSingleOrder(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IOrdersListener typedListener = listener as IOrdersListener;
			if (typedListener != null) typedListener.ExitSingleOrder(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IOrdersVisitor<TResult> typedVisitor = visitor as IOrdersVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitSingleOrder(this);
			else return visitor.VisitChildren(this);
		}
	}

	[RuleVersion(0)]
	public SingleOrderContext singleOrder() {
		SingleOrderContext _localctx = new SingleOrderContext(_ctx, State);
		EnterRule(_localctx, 2, RULE_singleOrder);
		int _la;
		try {
			int _alt;
			EnterOuterAlt(_localctx, 1);
			{
			State = 27; _localctx._orderattribute = orderattribute();
			_localctx._orderitem.Add(_localctx._orderattribute);
			State = 34;
			_errHandler.Sync(this);
			_alt = Interpreter.AdaptivePredict(_input,2,_ctx);
			while ( _alt!=2 && _alt!=ATN.InvalidAltNumber ) {
				if ( _alt==1 ) {
					{
					{
					State = 29;
					_errHandler.Sync(this);
					_la = _input.La(1);
					if (_la==COMMA) {
						{
						State = 28; Match(COMMA);
						}
					}

					State = 31; _localctx._orderattribute = orderattribute();
					_localctx._orderitem.Add(_localctx._orderattribute);
					}
					}
				}
				State = 36;
				_errHandler.Sync(this);
				_alt = Interpreter.AdaptivePredict(_input,2,_ctx);
			}
			State = 39;
			_errHandler.Sync(this);
			_la = _input.La(1);
			if (_la==WHEN) {
				{
				State = 37; Match(WHEN);
				State = 38; _localctx.@when = expression(0);
				}
			}

			State = 42;
			_errHandler.Sync(this);
			_la = _input.La(1);
			if (_la==SEMICOLON) {
				{
				State = 41; Match(SEMICOLON);
				}
			}

			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			_errHandler.ReportError(this, re);
			_errHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	public class OrderattributeContext : ParserRuleContext {
		public OrderattributeContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_orderattribute; } }

		public OrderattributeContext() { }
		public virtual void CopyFrom(OrderattributeContext context) {
			base.CopyFrom(context);
		}
	}
	public class AscendingOrderContext : OrderattributeContext {
		public IToken attribute;
		public ITerminalNode Identifier() { return GetToken(Orders.Identifier, 0); }
		public AscendingOrderContext(OrderattributeContext context) { CopyFrom(context); }
		public override void EnterRule(IParseTreeListener listener) {
			IOrdersListener typedListener = listener as IOrdersListener;
			if (typedListener != null) typedListener.EnterAscendingOrder(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IOrdersListener typedListener = listener as IOrdersListener;
			if (typedListener != null) typedListener.ExitAscendingOrder(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IOrdersVisitor<TResult> typedVisitor = visitor as IOrdersVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitAscendingOrder(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class DescendingOrderContext : OrderattributeContext {
		public IToken attribute;
		public ITerminalNode LPAREN() { return GetToken(Orders.LPAREN, 0); }
		public ITerminalNode RPAREN() { return GetToken(Orders.RPAREN, 0); }
		public ITerminalNode Identifier() { return GetToken(Orders.Identifier, 0); }
		public DescendingOrderContext(OrderattributeContext context) { CopyFrom(context); }
		public override void EnterRule(IParseTreeListener listener) {
			IOrdersListener typedListener = listener as IOrdersListener;
			if (typedListener != null) typedListener.EnterDescendingOrder(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IOrdersListener typedListener = listener as IOrdersListener;
			if (typedListener != null) typedListener.ExitDescendingOrder(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IOrdersVisitor<TResult> typedVisitor = visitor as IOrdersVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitDescendingOrder(this);
			else return visitor.VisitChildren(this);
		}
	}

	[RuleVersion(0)]
	public OrderattributeContext orderattribute() {
		OrderattributeContext _localctx = new OrderattributeContext(_ctx, State);
		EnterRule(_localctx, 4, RULE_orderattribute);
		try {
			State = 48;
			_errHandler.Sync(this);
			switch (_input.La(1)) {
			case LPAREN:
				_localctx = new DescendingOrderContext(_localctx);
				EnterOuterAlt(_localctx, 1);
				{
				State = 44; Match(LPAREN);
				State = 45; ((DescendingOrderContext)_localctx).attribute = Match(Identifier);
				State = 46; Match(RPAREN);
				}
				break;
			case Identifier:
				_localctx = new AscendingOrderContext(_localctx);
				EnterOuterAlt(_localctx, 2);
				{
				State = 47; ((AscendingOrderContext)_localctx).attribute = Match(Identifier);
				}
				break;
			default:
				throw new NoViableAltException(this);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			_errHandler.ReportError(this, re);
			_errHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	public class ExpressionContext : ParserRuleContext {
		public ExpressionContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_expression; } }

		public ExpressionContext() { }
		public virtual void CopyFrom(ExpressionContext context) {
			base.CopyFrom(context);
		}
	}
	public class RelationalExpressionContext : ExpressionContext {
		public ExpressionContext left;
		public RelationalOPContext op;
		public ExpressionContext right;
		public ExpressionContext[] expression() {
			return GetRuleContexts<ExpressionContext>();
		}
		public ExpressionContext expression(int i) {
			return GetRuleContext<ExpressionContext>(i);
		}
		public RelationalOPContext relationalOP() {
			return GetRuleContext<RelationalOPContext>(0);
		}
		public RelationalExpressionContext(ExpressionContext context) { CopyFrom(context); }
		public override void EnterRule(IParseTreeListener listener) {
			IOrdersListener typedListener = listener as IOrdersListener;
			if (typedListener != null) typedListener.EnterRelationalExpression(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IOrdersListener typedListener = listener as IOrdersListener;
			if (typedListener != null) typedListener.ExitRelationalExpression(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IOrdersVisitor<TResult> typedVisitor = visitor as IOrdersVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitRelationalExpression(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class FieldExpressionContext : ExpressionContext {
		public FieldContext field() {
			return GetRuleContext<FieldContext>(0);
		}
		public PropertyContext[] property() {
			return GetRuleContexts<PropertyContext>();
		}
		public PropertyContext property(int i) {
			return GetRuleContext<PropertyContext>(i);
		}
		public MethodContext[] method() {
			return GetRuleContexts<MethodContext>();
		}
		public MethodContext method(int i) {
			return GetRuleContext<MethodContext>(i);
		}
		public FieldExpressionContext(ExpressionContext context) { CopyFrom(context); }
		public override void EnterRule(IParseTreeListener listener) {
			IOrdersListener typedListener = listener as IOrdersListener;
			if (typedListener != null) typedListener.EnterFieldExpression(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IOrdersListener typedListener = listener as IOrdersListener;
			if (typedListener != null) typedListener.ExitFieldExpression(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IOrdersVisitor<TResult> typedVisitor = visitor as IOrdersVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitFieldExpression(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class NotExpressionContext : ExpressionContext {
		public ITerminalNode NOT() { return GetToken(Orders.NOT, 0); }
		public ExpressionContext expression() {
			return GetRuleContext<ExpressionContext>(0);
		}
		public NotExpressionContext(ExpressionContext context) { CopyFrom(context); }
		public override void EnterRule(IParseTreeListener listener) {
			IOrdersListener typedListener = listener as IOrdersListener;
			if (typedListener != null) typedListener.EnterNotExpression(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IOrdersListener typedListener = listener as IOrdersListener;
			if (typedListener != null) typedListener.ExitNotExpression(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IOrdersVisitor<TResult> typedVisitor = visitor as IOrdersVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitNotExpression(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class ParenExpressionContext : ExpressionContext {
		public ITerminalNode LPAREN() { return GetToken(Orders.LPAREN, 0); }
		public ExpressionContext expression() {
			return GetRuleContext<ExpressionContext>(0);
		}
		public ITerminalNode RPAREN() { return GetToken(Orders.RPAREN, 0); }
		public ParenExpressionContext(ExpressionContext context) { CopyFrom(context); }
		public override void EnterRule(IParseTreeListener listener) {
			IOrdersListener typedListener = listener as IOrdersListener;
			if (typedListener != null) typedListener.EnterParenExpression(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IOrdersListener typedListener = listener as IOrdersListener;
			if (typedListener != null) typedListener.ExitParenExpression(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IOrdersVisitor<TResult> typedVisitor = visitor as IOrdersVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitParenExpression(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class ArithmeticExpressionContext : ExpressionContext {
		public ExpressionContext left;
		public ArithmeticOPContext op;
		public ExpressionContext right;
		public ExpressionContext[] expression() {
			return GetRuleContexts<ExpressionContext>();
		}
		public ExpressionContext expression(int i) {
			return GetRuleContext<ExpressionContext>(i);
		}
		public ArithmeticOPContext arithmeticOP() {
			return GetRuleContext<ArithmeticOPContext>(0);
		}
		public ArithmeticExpressionContext(ExpressionContext context) { CopyFrom(context); }
		public override void EnterRule(IParseTreeListener listener) {
			IOrdersListener typedListener = listener as IOrdersListener;
			if (typedListener != null) typedListener.EnterArithmeticExpression(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IOrdersListener typedListener = listener as IOrdersListener;
			if (typedListener != null) typedListener.ExitArithmeticExpression(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IOrdersVisitor<TResult> typedVisitor = visitor as IOrdersVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitArithmeticExpression(this);
			else return visitor.VisitChildren(this);
		}
	}
	public class LogicalExpressionContext : ExpressionContext {
		public ExpressionContext left;
		public LogicalOPContext op;
		public ExpressionContext right;
		public ExpressionContext[] expression() {
			return GetRuleContexts<ExpressionContext>();
		}
		public ExpressionContext expression(int i) {
			return GetRuleContext<ExpressionContext>(i);
		}
		public LogicalOPContext logicalOP() {
			return GetRuleContext<LogicalOPContext>(0);
		}
		public LogicalExpressionContext(ExpressionContext context) { CopyFrom(context); }
		public override void EnterRule(IParseTreeListener listener) {
			IOrdersListener typedListener = listener as IOrdersListener;
			if (typedListener != null) typedListener.EnterLogicalExpression(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IOrdersListener typedListener = listener as IOrdersListener;
			if (typedListener != null) typedListener.ExitLogicalExpression(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IOrdersVisitor<TResult> typedVisitor = visitor as IOrdersVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitLogicalExpression(this);
			else return visitor.VisitChildren(this);
		}
	}

	[RuleVersion(0)]
	public ExpressionContext expression() {
		return expression(0);
	}

	private ExpressionContext expression(int _p) {
		ParserRuleContext _parentctx = _ctx;
		int _parentState = State;
		ExpressionContext _localctx = new ExpressionContext(_ctx, _parentState);
		ExpressionContext _prevctx = _localctx;
		int _startState = 6;
		EnterRecursionRule(_localctx, 6, RULE_expression, _p);
		try {
			int _alt;
			EnterOuterAlt(_localctx, 1);
			{
			State = 65;
			_errHandler.Sync(this);
			switch (_input.La(1)) {
			case LPAREN:
				{
				_localctx = new ParenExpressionContext(_localctx);
				_ctx = _localctx;
				_prevctx = _localctx;

				State = 51; Match(LPAREN);
				State = 52; expression(0);
				State = 53; Match(RPAREN);
				}
				break;
			case NOT:
				{
				_localctx = new NotExpressionContext(_localctx);
				_ctx = _localctx;
				_prevctx = _localctx;
				State = 55; Match(NOT);
				State = 56; expression(5);
				}
				break;
			case TRUE:
			case FALSE:
			case Variable:
			case Identifier:
			case NUMBER:
			case StringLiteral:
				{
				_localctx = new FieldExpressionContext(_localctx);
				_ctx = _localctx;
				_prevctx = _localctx;
				State = 57; field();
				State = 62;
				_errHandler.Sync(this);
				_alt = Interpreter.AdaptivePredict(_input,7,_ctx);
				while ( _alt!=2 && _alt!=ATN.InvalidAltNumber ) {
					if ( _alt==1 ) {
						{
						State = 60;
						_errHandler.Sync(this);
						switch ( Interpreter.AdaptivePredict(_input,6,_ctx) ) {
						case 1:
							{
							State = 58; property();
							}
							break;
						case 2:
							{
							State = 59; method();
							}
							break;
						}
						}
					}
					State = 64;
					_errHandler.Sync(this);
					_alt = Interpreter.AdaptivePredict(_input,7,_ctx);
				}
				}
				break;
			default:
				throw new NoViableAltException(this);
			}
			_ctx.stop = _input.Lt(-1);
			State = 81;
			_errHandler.Sync(this);
			_alt = Interpreter.AdaptivePredict(_input,10,_ctx);
			while ( _alt!=2 && _alt!=ATN.InvalidAltNumber ) {
				if ( _alt==1 ) {
					if ( _parseListeners!=null )
						TriggerExitRuleEvent();
					_prevctx = _localctx;
					{
					State = 79;
					_errHandler.Sync(this);
					switch ( Interpreter.AdaptivePredict(_input,9,_ctx) ) {
					case 1:
						{
						_localctx = new RelationalExpressionContext(new ExpressionContext(_parentctx, _parentState));
						((RelationalExpressionContext)_localctx).left = _prevctx;
						PushNewRecursionContext(_localctx, _startState, RULE_expression);
						State = 67;
						if (!(Precpred(_ctx, 4))) throw new FailedPredicateException(this, "Precpred(_ctx, 4)");
						State = 68; ((RelationalExpressionContext)_localctx).op = relationalOP();
						State = 69; ((RelationalExpressionContext)_localctx).right = expression(5);
						}
						break;

					case 2:
						{
						_localctx = new LogicalExpressionContext(new ExpressionContext(_parentctx, _parentState));
						((LogicalExpressionContext)_localctx).left = _prevctx;
						PushNewRecursionContext(_localctx, _startState, RULE_expression);
						State = 71;
						if (!(Precpred(_ctx, 3))) throw new FailedPredicateException(this, "Precpred(_ctx, 3)");
						State = 72; ((LogicalExpressionContext)_localctx).op = logicalOP();
						State = 73; ((LogicalExpressionContext)_localctx).right = expression(4);
						}
						break;

					case 3:
						{
						_localctx = new ArithmeticExpressionContext(new ExpressionContext(_parentctx, _parentState));
						((ArithmeticExpressionContext)_localctx).left = _prevctx;
						PushNewRecursionContext(_localctx, _startState, RULE_expression);
						State = 75;
						if (!(Precpred(_ctx, 2))) throw new FailedPredicateException(this, "Precpred(_ctx, 2)");
						State = 76; ((ArithmeticExpressionContext)_localctx).op = arithmeticOP();
						State = 77; ((ArithmeticExpressionContext)_localctx).right = expression(3);
						}
						break;
					}
					}
				}
				State = 83;
				_errHandler.Sync(this);
				_alt = Interpreter.AdaptivePredict(_input,10,_ctx);
			}
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			_errHandler.ReportError(this, re);
			_errHandler.Recover(this, re);
		}
		finally {
			UnrollRecursionContexts(_parentctx);
		}
		return _localctx;
	}

	public class RelationalOPContext : ParserRuleContext {
		public ITerminalNode NE() { return GetToken(Orders.NE, 0); }
		public ITerminalNode LE() { return GetToken(Orders.LE, 0); }
		public ITerminalNode LT() { return GetToken(Orders.LT, 0); }
		public ITerminalNode GE() { return GetToken(Orders.GE, 0); }
		public ITerminalNode GT() { return GetToken(Orders.GT, 0); }
		public ITerminalNode EQ() { return GetToken(Orders.EQ, 0); }
		public RelationalOPContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_relationalOP; } }
		public override void EnterRule(IParseTreeListener listener) {
			IOrdersListener typedListener = listener as IOrdersListener;
			if (typedListener != null) typedListener.EnterRelationalOP(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IOrdersListener typedListener = listener as IOrdersListener;
			if (typedListener != null) typedListener.ExitRelationalOP(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IOrdersVisitor<TResult> typedVisitor = visitor as IOrdersVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitRelationalOP(this);
			else return visitor.VisitChildren(this);
		}
	}

	[RuleVersion(0)]
	public RelationalOPContext relationalOP() {
		RelationalOPContext _localctx = new RelationalOPContext(_ctx, State);
		EnterRule(_localctx, 8, RULE_relationalOP);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 84;
			_la = _input.La(1);
			if ( !((((_la) & ~0x3f) == 0 && ((1L << _la) & ((1L << NE) | (1L << LE) | (1L << LT) | (1L << GE) | (1L << GT) | (1L << EQ))) != 0)) ) {
			_errHandler.RecoverInline(this);
			}
			else {
				if (_input.La(1) == TokenConstants.Eof) {
					matchedEOF = true;
				}

				_errHandler.ReportMatch(this);
				Consume();
			}
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			_errHandler.ReportError(this, re);
			_errHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	public class LogicalOPContext : ParserRuleContext {
		public ITerminalNode AND() { return GetToken(Orders.AND, 0); }
		public ITerminalNode OR() { return GetToken(Orders.OR, 0); }
		public LogicalOPContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_logicalOP; } }
		public override void EnterRule(IParseTreeListener listener) {
			IOrdersListener typedListener = listener as IOrdersListener;
			if (typedListener != null) typedListener.EnterLogicalOP(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IOrdersListener typedListener = listener as IOrdersListener;
			if (typedListener != null) typedListener.ExitLogicalOP(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IOrdersVisitor<TResult> typedVisitor = visitor as IOrdersVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitLogicalOP(this);
			else return visitor.VisitChildren(this);
		}
	}

	[RuleVersion(0)]
	public LogicalOPContext logicalOP() {
		LogicalOPContext _localctx = new LogicalOPContext(_ctx, State);
		EnterRule(_localctx, 10, RULE_logicalOP);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 86;
			_la = _input.La(1);
			if ( !(_la==AND || _la==OR) ) {
			_errHandler.RecoverInline(this);
			}
			else {
				if (_input.La(1) == TokenConstants.Eof) {
					matchedEOF = true;
				}

				_errHandler.ReportMatch(this);
				Consume();
			}
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			_errHandler.ReportError(this, re);
			_errHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	public class ArithmeticOPContext : ParserRuleContext {
		public ITerminalNode PLUS() { return GetToken(Orders.PLUS, 0); }
		public ITerminalNode MINUS() { return GetToken(Orders.MINUS, 0); }
		public ITerminalNode MULT() { return GetToken(Orders.MULT, 0); }
		public ITerminalNode DIV() { return GetToken(Orders.DIV, 0); }
		public ArithmeticOPContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_arithmeticOP; } }
		public override void EnterRule(IParseTreeListener listener) {
			IOrdersListener typedListener = listener as IOrdersListener;
			if (typedListener != null) typedListener.EnterArithmeticOP(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IOrdersListener typedListener = listener as IOrdersListener;
			if (typedListener != null) typedListener.ExitArithmeticOP(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IOrdersVisitor<TResult> typedVisitor = visitor as IOrdersVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitArithmeticOP(this);
			else return visitor.VisitChildren(this);
		}
	}

	[RuleVersion(0)]
	public ArithmeticOPContext arithmeticOP() {
		ArithmeticOPContext _localctx = new ArithmeticOPContext(_ctx, State);
		EnterRule(_localctx, 12, RULE_arithmeticOP);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 88;
			_la = _input.La(1);
			if ( !((((_la) & ~0x3f) == 0 && ((1L << _la) & ((1L << PLUS) | (1L << MINUS) | (1L << MULT) | (1L << DIV))) != 0)) ) {
			_errHandler.RecoverInline(this);
			}
			else {
				if (_input.La(1) == TokenConstants.Eof) {
					matchedEOF = true;
				}

				_errHandler.ReportMatch(this);
				Consume();
			}
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			_errHandler.ReportError(this, re);
			_errHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	public class FieldContext : ParserRuleContext {
		public IToken variable;
		public IToken attOrDomain;
		public IToken number;
		public IToken @string;
		public ITerminalNode Variable() { return GetToken(Orders.Variable, 0); }
		public ITerminalNode Identifier() { return GetToken(Orders.Identifier, 0); }
		public ITerminalNode NUMBER() { return GetToken(Orders.NUMBER, 0); }
		public ITerminalNode StringLiteral() { return GetToken(Orders.StringLiteral, 0); }
		public ITerminalNode TRUE() { return GetToken(Orders.TRUE, 0); }
		public ITerminalNode FALSE() { return GetToken(Orders.FALSE, 0); }
		public FieldContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_field; } }
		public override void EnterRule(IParseTreeListener listener) {
			IOrdersListener typedListener = listener as IOrdersListener;
			if (typedListener != null) typedListener.EnterField(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IOrdersListener typedListener = listener as IOrdersListener;
			if (typedListener != null) typedListener.ExitField(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IOrdersVisitor<TResult> typedVisitor = visitor as IOrdersVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitField(this);
			else return visitor.VisitChildren(this);
		}
	}

	[RuleVersion(0)]
	public FieldContext field() {
		FieldContext _localctx = new FieldContext(_ctx, State);
		EnterRule(_localctx, 14, RULE_field);
		try {
			State = 96;
			_errHandler.Sync(this);
			switch (_input.La(1)) {
			case Variable:
				EnterOuterAlt(_localctx, 1);
				{
				State = 90; _localctx.variable = Match(Variable);
				}
				break;
			case Identifier:
				EnterOuterAlt(_localctx, 2);
				{
				State = 91; _localctx.attOrDomain = Match(Identifier);
				}
				break;
			case NUMBER:
				EnterOuterAlt(_localctx, 3);
				{
				State = 92; _localctx.number = Match(NUMBER);
				}
				break;
			case StringLiteral:
				EnterOuterAlt(_localctx, 4);
				{
				State = 93; _localctx.@string = Match(StringLiteral);
				}
				break;
			case TRUE:
				EnterOuterAlt(_localctx, 5);
				{
				State = 94; Match(TRUE);
				}
				break;
			case FALSE:
				EnterOuterAlt(_localctx, 6);
				{
				State = 95; Match(FALSE);
				}
				break;
			default:
				throw new NoViableAltException(this);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			_errHandler.ReportError(this, re);
			_errHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	public class MethodContext : ParserRuleContext {
		public IToken methodName;
		public ExpressionContext _expression;
		public IList<ExpressionContext> _parameter = new List<ExpressionContext>();
		public ITerminalNode DOT() { return GetToken(Orders.DOT, 0); }
		public ITerminalNode RPAREN() { return GetToken(Orders.RPAREN, 0); }
		public ITerminalNode FunctionName() { return GetToken(Orders.FunctionName, 0); }
		public ExpressionContext[] expression() {
			return GetRuleContexts<ExpressionContext>();
		}
		public ExpressionContext expression(int i) {
			return GetRuleContext<ExpressionContext>(i);
		}
		public ITerminalNode[] COMMA() { return GetTokens(Orders.COMMA); }
		public ITerminalNode COMMA(int i) {
			return GetToken(Orders.COMMA, i);
		}
		public MethodContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_method; } }
		public override void EnterRule(IParseTreeListener listener) {
			IOrdersListener typedListener = listener as IOrdersListener;
			if (typedListener != null) typedListener.EnterMethod(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IOrdersListener typedListener = listener as IOrdersListener;
			if (typedListener != null) typedListener.ExitMethod(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IOrdersVisitor<TResult> typedVisitor = visitor as IOrdersVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitMethod(this);
			else return visitor.VisitChildren(this);
		}
	}

	[RuleVersion(0)]
	public MethodContext method() {
		MethodContext _localctx = new MethodContext(_ctx, State);
		EnterRule(_localctx, 16, RULE_method);
		int _la;
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 98; Match(DOT);
			State = 99; _localctx.methodName = Match(FunctionName);
			State = 108;
			_errHandler.Sync(this);
			_la = _input.La(1);
			if ((((_la) & ~0x3f) == 0 && ((1L << _la) & ((1L << NOT) | (1L << TRUE) | (1L << FALSE) | (1L << LPAREN) | (1L << Variable) | (1L << Identifier) | (1L << NUMBER) | (1L << StringLiteral))) != 0)) {
				{
				State = 100; _localctx._expression = expression(0);
				_localctx._parameter.Add(_localctx._expression);
				State = 105;
				_errHandler.Sync(this);
				_la = _input.La(1);
				while (_la==COMMA) {
					{
					{
					State = 101; Match(COMMA);
					State = 102; _localctx._expression = expression(0);
					_localctx._parameter.Add(_localctx._expression);
					}
					}
					State = 107;
					_errHandler.Sync(this);
					_la = _input.La(1);
				}
				}
			}

			State = 110; Match(RPAREN);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			_errHandler.ReportError(this, re);
			_errHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	public class PropertyContext : ParserRuleContext {
		public IToken propertyName;
		public ITerminalNode DOT() { return GetToken(Orders.DOT, 0); }
		public ITerminalNode Identifier() { return GetToken(Orders.Identifier, 0); }
		public PropertyContext(ParserRuleContext parent, int invokingState)
			: base(parent, invokingState)
		{
		}
		public override int RuleIndex { get { return RULE_property; } }
		public override void EnterRule(IParseTreeListener listener) {
			IOrdersListener typedListener = listener as IOrdersListener;
			if (typedListener != null) typedListener.EnterProperty(this);
		}
		public override void ExitRule(IParseTreeListener listener) {
			IOrdersListener typedListener = listener as IOrdersListener;
			if (typedListener != null) typedListener.ExitProperty(this);
		}
		public override TResult Accept<TResult>(IParseTreeVisitor<TResult> visitor) {
			IOrdersVisitor<TResult> typedVisitor = visitor as IOrdersVisitor<TResult>;
			if (typedVisitor != null) return typedVisitor.VisitProperty(this);
			else return visitor.VisitChildren(this);
		}
	}

	[RuleVersion(0)]
	public PropertyContext property() {
		PropertyContext _localctx = new PropertyContext(_ctx, State);
		EnterRule(_localctx, 18, RULE_property);
		try {
			EnterOuterAlt(_localctx, 1);
			{
			State = 112; Match(DOT);
			State = 113; _localctx.propertyName = Match(Identifier);
			}
		}
		catch (RecognitionException re) {
			_localctx.exception = re;
			_errHandler.ReportError(this, re);
			_errHandler.Recover(this, re);
		}
		finally {
			ExitRule();
		}
		return _localctx;
	}

	public override bool Sempred(RuleContext _localctx, int ruleIndex, int predIndex) {
		switch (ruleIndex) {
		case 3: return expression_sempred((ExpressionContext)_localctx, predIndex);
		}
		return true;
	}
	private bool expression_sempred(ExpressionContext _localctx, int predIndex) {
		switch (predIndex) {
		case 0: return Precpred(_ctx, 4);

		case 1: return Precpred(_ctx, 3);

		case 2: return Precpred(_ctx, 2);
		}
		return true;
	}

	public static readonly string _serializedATN =
		"\x3\xAF6F\x8320\x479D\xB75C\x4880\x1605\x191C\xAB37\x3#v\x4\x2\t\x2\x4"+
		"\x3\t\x3\x4\x4\t\x4\x4\x5\t\x5\x4\x6\t\x6\x4\a\t\a\x4\b\t\b\x4\t\t\t\x4"+
		"\n\t\n\x4\v\t\v\x3\x2\x3\x2\a\x2\x19\n\x2\f\x2\xE\x2\x1C\v\x2\x3\x3\x3"+
		"\x3\x5\x3 \n\x3\x3\x3\a\x3#\n\x3\f\x3\xE\x3&\v\x3\x3\x3\x3\x3\x5\x3*\n"+
		"\x3\x3\x3\x5\x3-\n\x3\x3\x4\x3\x4\x3\x4\x3\x4\x5\x4\x33\n\x4\x3\x5\x3"+
		"\x5\x3\x5\x3\x5\x3\x5\x3\x5\x3\x5\x3\x5\x3\x5\x3\x5\a\x5?\n\x5\f\x5\xE"+
		"\x5\x42\v\x5\x5\x5\x44\n\x5\x3\x5\x3\x5\x3\x5\x3\x5\x3\x5\x3\x5\x3\x5"+
		"\x3\x5\x3\x5\x3\x5\x3\x5\x3\x5\a\x5R\n\x5\f\x5\xE\x5U\v\x5\x3\x6\x3\x6"+
		"\x3\a\x3\a\x3\b\x3\b\x3\t\x3\t\x3\t\x3\t\x3\t\x3\t\x5\t\x63\n\t\x3\n\x3"+
		"\n\x3\n\x3\n\x3\n\a\nj\n\n\f\n\xE\nm\v\n\x5\no\n\n\x3\n\x3\n\x3\v\x3\v"+
		"\x3\v\x3\v\x2\x2\x3\b\f\x2\x2\x4\x2\x6\x2\b\x2\n\x2\f\x2\xE\x2\x10\x2"+
		"\x12\x2\x14\x2\x2\x5\x3\x2\t\xE\x3\x2\x4\x5\x3\x2\x10\x13\x7F\x2\x16\x3"+
		"\x2\x2\x2\x4\x1D\x3\x2\x2\x2\x6\x32\x3\x2\x2\x2\b\x43\x3\x2\x2\x2\nV\x3"+
		"\x2\x2\x2\fX\x3\x2\x2\x2\xEZ\x3\x2\x2\x2\x10\x62\x3\x2\x2\x2\x12\x64\x3"+
		"\x2\x2\x2\x14r\x3\x2\x2\x2\x16\x1A\x5\x4\x3\x2\x17\x19\x5\x4\x3\x2\x18"+
		"\x17\x3\x2\x2\x2\x19\x1C\x3\x2\x2\x2\x1A\x18\x3\x2\x2\x2\x1A\x1B\x3\x2"+
		"\x2\x2\x1B\x3\x3\x2\x2\x2\x1C\x1A\x3\x2\x2\x2\x1D$\x5\x6\x4\x2\x1E \a"+
		"\xF\x2\x2\x1F\x1E\x3\x2\x2\x2\x1F \x3\x2\x2\x2 !\x3\x2\x2\x2!#\x5\x6\x4"+
		"\x2\"\x1F\x3\x2\x2\x2#&\x3\x2\x2\x2$\"\x3\x2\x2\x2$%\x3\x2\x2\x2%)\x3"+
		"\x2\x2\x2&$\x3\x2\x2\x2\'(\a\x3\x2\x2(*\x5\b\x5\x2)\'\x3\x2\x2\x2)*\x3"+
		"\x2\x2\x2*,\x3\x2\x2\x2+-\a\x17\x2\x2,+\x3\x2\x2\x2,-\x3\x2\x2\x2-\x5"+
		"\x3\x2\x2\x2./\a\x18\x2\x2/\x30\a\x1D\x2\x2\x30\x33\a\x19\x2\x2\x31\x33"+
		"\a\x1D\x2\x2\x32.\x3\x2\x2\x2\x32\x31\x3\x2\x2\x2\x33\a\x3\x2\x2\x2\x34"+
		"\x35\b\x5\x1\x2\x35\x36\a\x18\x2\x2\x36\x37\x5\b\x5\x2\x37\x38\a\x19\x2"+
		"\x2\x38\x44\x3\x2\x2\x2\x39:\a\x6\x2\x2:\x44\x5\b\x5\a;@\x5\x10\t\x2<"+
		"?\x5\x14\v\x2=?\x5\x12\n\x2><\x3\x2\x2\x2>=\x3\x2\x2\x2?\x42\x3\x2\x2"+
		"\x2@>\x3\x2\x2\x2@\x41\x3\x2\x2\x2\x41\x44\x3\x2\x2\x2\x42@\x3\x2\x2\x2"+
		"\x43\x34\x3\x2\x2\x2\x43\x39\x3\x2\x2\x2\x43;\x3\x2\x2\x2\x44S\x3\x2\x2"+
		"\x2\x45\x46\f\x6\x2\x2\x46G\x5\n\x6\x2GH\x5\b\x5\aHR\x3\x2\x2\x2IJ\f\x5"+
		"\x2\x2JK\x5\f\a\x2KL\x5\b\x5\x6LR\x3\x2\x2\x2MN\f\x4\x2\x2NO\x5\xE\b\x2"+
		"OP\x5\b\x5\x5PR\x3\x2\x2\x2Q\x45\x3\x2\x2\x2QI\x3\x2\x2\x2QM\x3\x2\x2"+
		"\x2RU\x3\x2\x2\x2SQ\x3\x2\x2\x2ST\x3\x2\x2\x2T\t\x3\x2\x2\x2US\x3\x2\x2"+
		"\x2VW\t\x2\x2\x2W\v\x3\x2\x2\x2XY\t\x3\x2\x2Y\r\x3\x2\x2\x2Z[\t\x4\x2"+
		"\x2[\xF\x3\x2\x2\x2\\\x63\a\x1B\x2\x2]\x63\a\x1D\x2\x2^\x63\a\x1E\x2\x2"+
		"_\x63\a\x1F\x2\x2`\x63\a\a\x2\x2\x61\x63\a\b\x2\x2\x62\\\x3\x2\x2\x2\x62"+
		"]\x3\x2\x2\x2\x62^\x3\x2\x2\x2\x62_\x3\x2\x2\x2\x62`\x3\x2\x2\x2\x62\x61"+
		"\x3\x2\x2\x2\x63\x11\x3\x2\x2\x2\x64\x65\a\x15\x2\x2\x65n\a\x1C\x2\x2"+
		"\x66k\x5\b\x5\x2gh\a\xF\x2\x2hj\x5\b\x5\x2ig\x3\x2\x2\x2jm\x3\x2\x2\x2"+
		"ki\x3\x2\x2\x2kl\x3\x2\x2\x2lo\x3\x2\x2\x2mk\x3\x2\x2\x2n\x66\x3\x2\x2"+
		"\x2no\x3\x2\x2\x2op\x3\x2\x2\x2pq\a\x19\x2\x2q\x13\x3\x2\x2\x2rs\a\x15"+
		"\x2\x2st\a\x1D\x2\x2t\x15\x3\x2\x2\x2\x10\x1A\x1F$),\x32>@\x43QS\x62k"+
		"n";
	public static readonly ATN _ATN =
		new ATNDeserializer().Deserialize(_serializedATN.ToCharArray());
}
} // namespace LanviRa.GeneXus.Grammar.AntLR
