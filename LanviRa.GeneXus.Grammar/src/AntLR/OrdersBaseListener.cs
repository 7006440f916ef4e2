namespace LanviRa.GeneXus.Grammar.AntLR {
using Antlr4.Runtime.Misc;
using IParseTreeListener = Antlr4.Runtime.Tree.IParseTreeListener;
using IToken = Antlr4.Runtime.IToken;
using ParserRuleContext = Antlr4.Runtime.ParserRuleContext;

/// <summary>
/// This class provides an empty implementation of <see cref="IOrdersListener"/>,
/// which can be extended to create a listener which only needs to handle a subset
/// of the available methods.
/// </summary>
[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.6.6")]
[System.CLSCompliant(false)]
public class OrdersBaseListener : IOrdersListener {
	/// <summary>
	/// Enter a parse tree produced by the <c>ascendingOrder</c>
	/// labeled alternative in <see cref="Orders.orders"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterAscendingOrder([NotNull] Orders.AscendingOrderContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>ascendingOrder</c>
	/// labeled alternative in <see cref="Orders.orders"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitAscendingOrder([NotNull] Orders.AscendingOrderContext context) { }

	/// <summary>
	/// Enter a parse tree produced by the <c>descendingOrder</c>
	/// labeled alternative in <see cref="Orders.orders"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDescendingOrder([NotNull] Orders.DescendingOrderContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>descendingOrder</c>
	/// labeled alternative in <see cref="Orders.orders"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDescendingOrder([NotNull] Orders.DescendingOrderContext context) { }

	/// <summary>
	/// Enter a parse tree produced by the <c>relationalExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRelationalExpression([NotNull] Orders.RelationalExpressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>relationalExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRelationalExpression([NotNull] Orders.RelationalExpressionContext context) { }

	/// <summary>
	/// Enter a parse tree produced by the <c>fieldExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFieldExpression([NotNull] Orders.FieldExpressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>fieldExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFieldExpression([NotNull] Orders.FieldExpressionContext context) { }

	/// <summary>
	/// Enter a parse tree produced by the <c>notExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterNotExpression([NotNull] Orders.NotExpressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>notExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitNotExpression([NotNull] Orders.NotExpressionContext context) { }

	/// <summary>
	/// Enter a parse tree produced by the <c>parenExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterParenExpression([NotNull] Orders.ParenExpressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>parenExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitParenExpression([NotNull] Orders.ParenExpressionContext context) { }

	/// <summary>
	/// Enter a parse tree produced by the <c>arithmeticExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterArithmeticExpression([NotNull] Orders.ArithmeticExpressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>arithmeticExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitArithmeticExpression([NotNull] Orders.ArithmeticExpressionContext context) { }

	/// <summary>
	/// Enter a parse tree produced by the <c>logicalExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterLogicalExpression([NotNull] Orders.LogicalExpressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>logicalExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitLogicalExpression([NotNull] Orders.LogicalExpressionContext context) { }

	/// <summary>
	/// Enter a parse tree produced by <see cref="Orders.orders"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOrders([NotNull] Orders.OrdersContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="Orders.orders"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOrders([NotNull] Orders.OrdersContext context) { }

	/// <summary>
	/// Enter a parse tree produced by <see cref="Orders.singleOrder"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSingleOrder([NotNull] Orders.SingleOrderContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="Orders.singleOrder"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSingleOrder([NotNull] Orders.SingleOrderContext context) { }

	/// <summary>
	/// Enter a parse tree produced by <see cref="Orders.orderattribute"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOrderattribute([NotNull] Orders.OrderattributeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="Orders.orderattribute"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOrderattribute([NotNull] Orders.OrderattributeContext context) { }

	/// <summary>
	/// Enter a parse tree produced by <see cref="Orders.expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterExpression([NotNull] Orders.ExpressionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="Orders.expression"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitExpression([NotNull] Orders.ExpressionContext context) { }

	/// <summary>
	/// Enter a parse tree produced by <see cref="Orders.relationalOP"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRelationalOP([NotNull] Orders.RelationalOPContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="Orders.relationalOP"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRelationalOP([NotNull] Orders.RelationalOPContext context) { }

	/// <summary>
	/// Enter a parse tree produced by <see cref="Orders.logicalOP"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterLogicalOP([NotNull] Orders.LogicalOPContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="Orders.logicalOP"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitLogicalOP([NotNull] Orders.LogicalOPContext context) { }

	/// <summary>
	/// Enter a parse tree produced by <see cref="Orders.arithmeticOP"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterArithmeticOP([NotNull] Orders.ArithmeticOPContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="Orders.arithmeticOP"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitArithmeticOP([NotNull] Orders.ArithmeticOPContext context) { }

	/// <summary>
	/// Enter a parse tree produced by <see cref="Orders.field"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterField([NotNull] Orders.FieldContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="Orders.field"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitField([NotNull] Orders.FieldContext context) { }

	/// <summary>
	/// Enter a parse tree produced by <see cref="Orders.method"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterMethod([NotNull] Orders.MethodContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="Orders.method"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitMethod([NotNull] Orders.MethodContext context) { }

	/// <summary>
	/// Enter a parse tree produced by <see cref="Orders.property"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterProperty([NotNull] Orders.PropertyContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="Orders.property"/>.
	/// <para>The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitProperty([NotNull] Orders.PropertyContext context) { }

	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void EnterEveryRule([NotNull] ParserRuleContext context) { }
	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void ExitEveryRule([NotNull] ParserRuleContext context) { }
	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void VisitTerminal([NotNull] Antlr4.Runtime.Tree.ITerminalNode node) { }
	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void VisitErrorNode([NotNull] Antlr4.Runtime.Tree.IErrorNode node) { }
}
}
