namespace LanviRa.GeneXus.Grammar.AntLR {
using Antlr4.Runtime.Misc;

/// <summary>
/// This class provides an empty implementation of <see cref="IOrdersVisitor{Result}"/>,
/// which can be extended to create a visitor which only needs to handle a subset
/// of the available methods.
/// </summary>
/// <typeparam name="Result">The return type of the visit operation.</typeparam>
[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.6.6")]
[System.CLSCompliant(false)]
public class OrdersBaseVisitor<Result> : Antlr4.Runtime.Tree.AbstractParseTreeVisitor<Result>, IOrdersVisitor<Result> {
	/// <summary>
	/// Visit a parse tree produced by the <c>ascendingOrder</c>
	/// labeled alternative in <see cref="Orders.orders"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{TResult}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitAscendingOrder([NotNull] Orders.AscendingOrderContext context) { return VisitChildren(context); }
	/// <summary>
	/// Visit a parse tree produced by the <c>descendingOrder</c>
	/// labeled alternative in <see cref="Orders.orders"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{TResult}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitDescendingOrder([NotNull] Orders.DescendingOrderContext context) { return VisitChildren(context); }
	/// <summary>
	/// Visit a parse tree produced by the <c>relationalExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{TResult}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitRelationalExpression([NotNull] Orders.RelationalExpressionContext context) { return VisitChildren(context); }
	/// <summary>
	/// Visit a parse tree produced by the <c>fieldExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{TResult}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitFieldExpression([NotNull] Orders.FieldExpressionContext context) { return VisitChildren(context); }
	/// <summary>
	/// Visit a parse tree produced by the <c>notExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{TResult}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitNotExpression([NotNull] Orders.NotExpressionContext context) { return VisitChildren(context); }
	/// <summary>
	/// Visit a parse tree produced by the <c>parenExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{TResult}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitParenExpression([NotNull] Orders.ParenExpressionContext context) { return VisitChildren(context); }
	/// <summary>
	/// Visit a parse tree produced by the <c>arithmeticExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{TResult}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitArithmeticExpression([NotNull] Orders.ArithmeticExpressionContext context) { return VisitChildren(context); }
	/// <summary>
	/// Visit a parse tree produced by the <c>logicalExpression</c>
	/// labeled alternative in <see cref="Orders.singleOrder"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{TResult}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitLogicalExpression([NotNull] Orders.LogicalExpressionContext context) { return VisitChildren(context); }
	/// <summary>
	/// Visit a parse tree produced by <see cref="Orders.orders"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{TResult}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitOrders([NotNull] Orders.OrdersContext context) { return VisitChildren(context); }
	/// <summary>
	/// Visit a parse tree produced by <see cref="Orders.singleOrder"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{TResult}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitSingleOrder([NotNull] Orders.SingleOrderContext context) { return VisitChildren(context); }
	/// <summary>
	/// Visit a parse tree produced by <see cref="Orders.orderattribute"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{TResult}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitOrderattribute([NotNull] Orders.OrderattributeContext context) { return VisitChildren(context); }
	/// <summary>
	/// Visit a parse tree produced by <see cref="Orders.expression"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{TResult}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitExpression([NotNull] Orders.ExpressionContext context) { return VisitChildren(context); }
	/// <summary>
	/// Visit a parse tree produced by <see cref="Orders.relationalOP"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{TResult}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitRelationalOP([NotNull] Orders.RelationalOPContext context) { return VisitChildren(context); }
	/// <summary>
	/// Visit a parse tree produced by <see cref="Orders.logicalOP"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{TResult}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitLogicalOP([NotNull] Orders.LogicalOPContext context) { return VisitChildren(context); }
	/// <summary>
	/// Visit a parse tree produced by <see cref="Orders.arithmeticOP"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{TResult}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitArithmeticOP([NotNull] Orders.ArithmeticOPContext context) { return VisitChildren(context); }
	/// <summary>
	/// Visit a parse tree produced by <see cref="Orders.field"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{TResult}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitField([NotNull] Orders.FieldContext context) { return VisitChildren(context); }
	/// <summary>
	/// Visit a parse tree produced by <see cref="Orders.method"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{TResult}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitMethod([NotNull] Orders.MethodContext context) { return VisitChildren(context); }
	/// <summary>
	/// Visit a parse tree produced by <see cref="Orders.property"/>.
	/// <para>
	/// The default implementation returns the result of calling <see cref="Antlr4.Runtime.Tree.AbstractParseTreeVisitor{TResult}.VisitChildren(Antlr4.Runtime.Tree.IRuleNode)"/>
	/// on <paramref name="context"/>.
	/// </para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	/// <return>The visitor result.</return>
	public virtual Result VisitProperty([NotNull] Orders.PropertyContext context) { return VisitChildren(context); }
}
}
