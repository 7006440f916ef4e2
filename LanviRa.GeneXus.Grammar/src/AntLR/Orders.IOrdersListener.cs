namespace LanviRa.GeneXus.Grammar.AntLR {
using Antlr4.Runtime.Misc;
using IParseTreeListener = Antlr4.Runtime.Tree.IParseTreeListener;
using IToken = Antlr4.Runtime.IToken;

/// <summary>
/// This interface defines a complete listener for a parse tree produced by
/// <see cref="Orders"/>.
/// </summary>
[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.6.6")]
[System.CLSCompliant(false)]
public interface IOrdersListener : IParseTreeListener {
	/// <summary>
	/// Enter a parse tree produced by the <c>ascendingOrder</c>
	/// labeled alternative in <see cref="Orders.orders"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterAscendingOrder([NotNull] Orders.AscendingOrderContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>ascendingOrder</c>
	/// labeled alternative in <see cref="Orders.orders"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitAscendingOrder([NotNull] Orders.AscendingOrderContext context);

	/// <summary>
	/// Enter a parse tree produced by the <c>descendingOrder</c>
	/// labeled alternative in <see cref="Orders.orders"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterDescendingOrder([NotNull] Orders.DescendingOrderContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>descendingOrder</c>
	/// labeled alternative in <see cref="Orders.orders"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitDescendingOrder([NotNull] Orders.DescendingOrderContext context);

	/// <summary>
	/// Enter a parse tree produced by the <c>relationalExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterRelationalExpression([NotNull] Orders.RelationalExpressionContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>relationalExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitRelationalExpression([NotNull] Orders.RelationalExpressionContext context);

	/// <summary>
	/// Enter a parse tree produced by the <c>fieldExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterFieldExpression([NotNull] Orders.FieldExpressionContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>fieldExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitFieldExpression([NotNull] Orders.FieldExpressionContext context);

	/// <summary>
	/// Enter a parse tree produced by the <c>notExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterNotExpression([NotNull] Orders.NotExpressionContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>notExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitNotExpression([NotNull] Orders.NotExpressionContext context);

	/// <summary>
	/// Enter a parse tree produced by the <c>parenExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterParenExpression([NotNull] Orders.ParenExpressionContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>parenExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitParenExpression([NotNull] Orders.ParenExpressionContext context);

	/// <summary>
	/// Enter a parse tree produced by the <c>arithmeticExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterArithmeticExpression([NotNull] Orders.ArithmeticExpressionContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>arithmeticExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitArithmeticExpression([NotNull] Orders.ArithmeticExpressionContext context);

	/// <summary>
	/// Enter a parse tree produced by the <c>logicalExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterLogicalExpression([NotNull] Orders.LogicalExpressionContext context);
	/// <summary>
	/// Exit a parse tree produced by the <c>logicalExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitLogicalExpression([NotNull] Orders.LogicalExpressionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="Orders.orders"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterOrders([NotNull] Orders.OrdersContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="Orders.orders"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitOrders([NotNull] Orders.OrdersContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="Orders.singleOrder"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterSingleOrder([NotNull] Orders.SingleOrderContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="Orders.singleOrder"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitSingleOrder([NotNull] Orders.SingleOrderContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="Orders.orderattribute"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterOrderattribute([NotNull] Orders.OrderattributeContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="Orders.orderattribute"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitOrderattribute([NotNull] Orders.OrderattributeContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="Orders.expression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterExpression([NotNull] Orders.ExpressionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="Orders.expression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitExpression([NotNull] Orders.ExpressionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="Orders.relationalOP"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterRelationalOP([NotNull] Orders.RelationalOPContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="Orders.relationalOP"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitRelationalOP([NotNull] Orders.RelationalOPContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="Orders.logicalOP"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterLogicalOP([NotNull] Orders.LogicalOPContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="Orders.logicalOP"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitLogicalOP([NotNull] Orders.LogicalOPContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="Orders.arithmeticOP"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterArithmeticOP([NotNull] Orders.ArithmeticOPContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="Orders.arithmeticOP"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitArithmeticOP([NotNull] Orders.ArithmeticOPContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="Orders.field"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterField([NotNull] Orders.FieldContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="Orders.field"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitField([NotNull] Orders.FieldContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="Orders.method"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterMethod([NotNull] Orders.MethodContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="Orders.method"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitMethod([NotNull] Orders.MethodContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="Orders.property"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterProperty([NotNull] Orders.PropertyContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="Orders.property"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitProperty([NotNull] Orders.PropertyContext context);
}
}
