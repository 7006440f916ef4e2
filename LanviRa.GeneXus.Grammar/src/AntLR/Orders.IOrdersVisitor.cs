namespace LanviRa.GeneXus.Grammar.AntLR {
using Antlr4.Runtime.Misc;

/// <summary>
/// This interface defines a complete generic visitor for a parse tree produced
/// by <see cref="Orders"/>.
/// </summary>
/// <typeparam name="Result">The return type of the visit operation.</typeparam>
[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.6.6")]
[System.CLSCompliant(false)]
public interface IOrdersVisitor<Result> : Antlr4.Runtime.Tree.IParseTreeVisitor<Result> {
	/// <summary>
	/// Visit a parse tree produced by the <c>ascendingOrder</c>
	/// labeled alternative in <see cref="Orders.orders"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitAscendingOrder([NotNull] Orders.AscendingOrderContext context);
	/// <summary>
	/// Visit a parse tree produced by the <c>descendingOrder</c>
	/// labeled alternative in <see cref="Orders.orders"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitDescendingOrder([NotNull] Orders.DescendingOrderContext context);
	/// <summary>
	/// Visit a parse tree produced by the <c>relationalExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitRelationalExpression([NotNull] Orders.RelationalExpressionContext context);
	/// <summary>
	/// Visit a parse tree produced by the <c>fieldExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitFieldExpression([NotNull] Orders.FieldExpressionContext context);
	/// <summary>
	/// Visit a parse tree produced by the <c>notExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitNotExpression([NotNull] Orders.NotExpressionContext context);
	/// <summary>
	/// Visit a parse tree produced by the <c>parenExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitParenExpression([NotNull] Orders.ParenExpressionContext context);
	/// <summary>
	/// Visit a parse tree produced by the <c>arithmeticExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitArithmeticExpression([NotNull] Orders.ArithmeticExpressionContext context);
	/// <summary>
	/// Visit a parse tree produced by the <c>logicalExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitLogicalExpression([NotNull] Orders.LogicalExpressionContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="Orders.orders"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitOrders([NotNull] Orders.OrdersContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="Orders.singleOrder"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitSingleOrder([NotNull] Orders.SingleOrderContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="Orders.orderattribute"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitOrderattribute([NotNull] Orders.OrderattributeContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="Orders.expression"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitExpression([NotNull] Orders.ExpressionContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="Orders.relationalOP"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitRelationalOP([NotNull] Orders.RelationalOPContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="Orders.logicalOP"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitLogicalOP([NotNull] Orders.LogicalOPContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="Orders.arithmeticOP"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitArithmeticOP([NotNull] Orders.ArithmeticOPContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="Orders.field"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitField([NotNull] Orders.FieldContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="Orders.method"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitMethod([NotNull] Orders.MethodContext context);
	/// <summary>
	/// Visit a parse tree produced by <see cref="Orders.property"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	Result VisitProperty([NotNull] Orders.PropertyContext context);
}
}
