using System;
using System.Collections;
using System.Text;

namespace iAnywhere.QAnywhere.ClientImpl
{
    /// <summary>
    /// Turns a parsed rule tree into SQL text. Subclasses override the Unparseb overloads to suit
    /// each store's dialect.
    /// </summary>
    internal class ExpressionUnparser
    {
        /// <summary>
        /// Reset by every RuleToSql call.
        /// </summary>
        protected ArrayList propRefs;

        protected ExpressionParser parser;

        protected StringBuilder _buf;

        /// <summary>
        /// Any store type other than ULTRALITE falls back to the SQL Anywhere unparser.
        /// </summary>
        public static ExpressionUnparser GetUnparser(StoreTypes storeType)
        {
            switch (storeType)
            {
                case StoreTypes.ULTRALITE:
                    return new ULExpressionUnparser();
                case StoreTypes.SQL_ANYWHERE:
                    return new SAExpressionUnparser();
            }
            return new SAExpressionUnparser();
        }

        /// <summary>
        /// Constructor for this class.
        /// </summary>
        protected ExpressionUnparser()
        {
            _buf = new StringBuilder();
        }

        /// <summary>
        /// Returns the given rule as unparsed SQL .
        /// </summary>
        /// <param name="rule">The string ruel we are trying to parse.</param>
        /// <returns>A string containing the parsed SQL rule.</returns>
        public string RuleToSql(String rule)
        {
            // Each call replaces the parser and propRefs, so GetPropRefs only reflects the most
            // recent rule. The instance is not safe to share between threads.
            this.propRefs = new ArrayList();
            this.parser = new ExpressionParser();
            Node n = this.parser.Parse(rule);
            // A null parse result is turned into a ParserException that names the rule.
            if (n == null)
            {
                throw new ParserException(
                    ResMan.GetString(ResID.E_PARSER_ERROR, rule));
            }
            return Unparse(n);
        }

        /// <summary>
        /// Returns the list of property references for this rule.
        /// </summary>
        /// <returns>The ArrayList of property references for this rule.</returns>
        public ArrayList GetPropRefs()
        {
            return this.propRefs;
        }

        /// <summary>
        /// Unparses the Node n into a String representing its SQL parse tree. </summary>
        /// <param name="n">The Node to unparse.</param>
        /// <returns>The SQL parse tree of n.</returns>
        protected string Unparse(Node n)
        {
            // A fresh buffer for each call, so output from an earlier rule never leaks into this
            // one.
            this._buf = new StringBuilder();
            this.Unparseb(n);
            return this._buf.ToString();
        }

        /// <summary>
        /// Unparses the Node n into _buf by dispatching to the method for its node type.
        /// </summary>
        /// <param name="n">The Node to unparse.</param>
        protected virtual void Unparseb(Node n)
        {
            // Picks the typed overload by casting. A node type missing from this switch writes
            // nothing at all.
            switch (n.Type)
            {
                // AND and OR share AndOrNode. The AndOrNode overload chooses the keyword from
                // n.Type.
                case NodeType.AndType:
                    Unparseb((AndOrNode)n);
                    break;
                case NodeType.ArithType:
                    Unparseb((ArithNode)n);
                    break;
                case NodeType.BetweenType:
                    Unparseb((BetweenNode)n);
                    break;
                case NodeType.BracketedType:
                    Unparseb((BracketedNode)n);
                    break;
                case NodeType.ComparisonType:
                    Unparseb((CompareNode)n);
                    break;
                case NodeType.IdentifierType:
                    Unparseb((IdentifierNode)n);
                    break;
                case NodeType.InType:
                    Unparseb((InNode)n);
                    break;
                case NodeType.IsNullType:
                    Unparseb((IsNullNode)n);
                    break;
                case NodeType.LikeType:
                    Unparseb((LikeNode)n);
                    break;
                case NodeType.ListType:
                    Unparseb((ListNode)n);
                    break;
                case NodeType.LiteralType:
                    Unparseb((LiteralNode)n);
                    break;
                case NodeType.NegateType:
                    Unparseb((NegateNode)n);
                    break;
                case NodeType.NotType:
                    Unparseb((NotNode)n);
                    break;
                case NodeType.OrType:
                    Unparseb((AndOrNode)n);
                    break;
                case NodeType.CastType:
                    Unparseb((CastNode)n);
                    break;
                case NodeType.RefType:
                    Unparseb((RefNode)n);
                    break;
                case NodeType.FunctionType:
                    Unparseb((FunctionNode)n);
                    break;
                case NodeType.DatePartType:
                    Unparseb((DatePartNode)n);
                    break;
            }
        }
		


        /// <summary>
        /// Unparses the NotNode n into _buf.
        /// </summary>
        /// <param name="n">The NotNode to unparse.</param>
        protected virtual void Unparseb(NotNode n)
        {
            this._buf.Append("NOT ");
            this.Unparseb(n.NodeObj);
        }

        /// <summary>
        /// Unparses the IsNullNode n into _buf.
        /// </summary>
        /// <param name="n">The IsNullNode to unparse.</param>
        protected virtual void Unparseb(IsNullNode n)
        {
            this.Unparseb(n.NodeObj);
            this._buf.Append(" IS NULL ");
        }

        /// <summary>
        /// Unparses the NegateNode n into _buf.
        /// </summary>
        /// <param name="n">The NegateNode to unparse.</param>
        protected virtual void Unparseb(NegateNode n)
        {
            this._buf.Append('-');
            this.Unparseb(n.NodeObj);
        }

        /// <summary>
        /// Unparses the BracketedNode n into _buf.
        /// </summary>
        /// <param name="n">The BracketedNode to unparse.</param>
        protected virtual void Unparseb(BracketedNode n)
        {
            this._buf.Append('(');
            this.Unparseb(n.NodeObj);
            this._buf.Append(')');
        }

        /// <summary>
        /// Unparses the AndOrNode n into _buf.
        /// </summary>
        /// <param name="n">The AndOrNode to unparse.</param>
        protected virtual void Unparseb(AndOrNode n)
        {
            // Brackets are not added here. Grouping comes only from BracketedNode, so the tree
            // must keep the parentheses the rule relied on.
            this.Unparseb(n.LNode);
            this._buf.Append((n.Type == NodeType.AndType) ? " AND " : " OR ");
            this.Unparseb(n.RNode);
        }

        protected virtual void Unparseb(CastNode node)
        {
            this._buf.Append("CAST (");
            this.Unparseb(node.LNode);
            this._buf.Append(" AS ");
            this.Unparseb(node.RNode);
            this._buf.Append(')');
        }

        /// <summary>
        /// Unparses the LikeNode n into _buf.
        /// </summary>
        /// <param name="n">The LikeNode to unparse.</param>
        protected virtual void Unparseb(LikeNode n)
        {
            this.Unparseb(n.LNode);
            this._buf.Append(" LIKE ");
            // Only the pattern is written. The third child of LikeNode, which the constructor
            // names escape, is not emitted.
            this.Unparseb(n.MNode);
        }
		
        /// <summary>
        /// Unparses the ListNode n into _buf.
        /// </summary>
        /// <param name="n">The ListNode to unparse.</param>
        protected virtual void Unparseb(ListNode n)
        {
            // A list is a chain of ListNodes ending where RNode is null. For example
            // (1,(2,(3,null))) is written as "1,2,3".
            this.Unparseb(n.LNode);
            if (n.RNode != null)
            {
                this._buf.Append(',');
                this.Unparseb(n.RNode);
            }
        }

        /// <summary>
        /// Unparses the InNode n into _buf.
        /// </summary>
        /// <param name="n">The InNode to unparse.</param>
        protected virtual void Unparseb(InNode n)
        {
            this.Unparseb(n.LNode);
            this._buf.Append(" IN (");
            this.Unparseb(n.RNode);
            this._buf.Append(')');
        }

        /// <summary>
        /// Unparses the BetweenNode n into _buf.
        /// </summary>
        /// <param name="n">The BetweenNode to unparse.</param>
        protected virtual void Unparseb(BetweenNode n)
        {
            this.Unparseb(n.LNode);
            this._buf.Append(" BETWEEN ");
            this.Unparseb(n.MNode);
            this._buf.Append(" AND ");
            this.Unparseb(n.RNode);
        }

        /// <summary>
        /// Unparses the CompareNode n into _buf.
        /// </summary>
        /// <param name="n">The CompareNode to unparse.</param>
        protected virtual void Unparseb(CompareNode n)
        {
            // The operator is built from the flags in the order <, >, =. For example lt+eq gives
            // "<=" and lt+gt gives "<>". If no flag is set, only the spaces are written.
            this.Unparseb(n.LNode);
            this._buf.Append(' ');
            if (n.IsLT) _buf.Append("<");
            if (n.IsGT) _buf.Append(">");
            if (n.IsEQ) _buf.Append("=");
            _buf.Append(" ");
            this.Unparseb(n.RNode);
        }

        /// <summary>
        /// Unparses the ArithNode n into _buf.
        /// </summary>
        /// <param name="n">The ArithNode to unparse.</param>
        protected virtual void Unparseb(ArithNode n)
        {
            this.Unparseb(n.LNode);
            this._buf.Append(' ');
            switch (n.Operator)
            {
                case ArithOpType.DivideType:
                    this._buf.Append('/');
                    break;
                case ArithOpType.MinusType:
                    this._buf.Append('-');
                    break;
                case ArithOpType.MultiplyType:
                    this._buf.Append('*');
                    break;
                case ArithOpType.PlusType:
                    this._buf.Append('+');
                    break;
            }
            this._buf.Append(' ');
            this.Unparseb(n.RNode);
        }

        /// <summary>
        /// Unparses the IdentifierNode n into _buf.
        /// </summary>
        /// <param name="n">The IdentifierNode to unparse.</param>
        protected virtual void Unparseb(IdentifierNode n)
        {
            // IdentifierNode.Value is lower-cased, so identifiers always appear in lower case.
            this._buf.Append(n.Value);
        }

        /// <summary>
        /// Unparses the DatePartNode n into _buf.
        /// </summary>
        /// <param name="n">The DatePartNode to unparse.</param>
        protected virtual void Unparseb(DatePartNode n)
        {
            this._buf.Append(n.Value);
        }

        /// <summary>
        /// Unparses the RefNode n into _buf.
        /// </summary>
        /// <param name="n">The RefNode to unparse.</param>
        protected virtual void Unparseb(RefNode n)
        {
            // Only the right-hand identifier of a reference is written. The left side is dropped.
            this.Unparseb((IdentifierNode)n.RNode);
        }

        /// <summary>
        /// Unparses the LiteralNode n into _buf.
        /// </summary>
        /// <param name="n">The LiteralNode to unparse.</param>
        protected virtual void Unparseb(LiteralNode n)
        {
            // Literal text is copied as it was scanned, so string values still carry their quotes.
            // Booleans become TRUE or FALSE whatever the rule spelled them as, for example YES or
            // ON. Any other literal kind writes nothing.
            switch (n.Kind)
            {
                case LiteralKind.DoubleType:
                case LiteralKind.LongType:
                case LiteralKind.NumericType:
                case LiteralKind.StringType:
                    this._buf.Append(n.Value);
                    break;
                case LiteralKind.TypeType:
                    this._buf.Append(n.Value);
                    break;
                case LiteralKind.FalseType:
                    this._buf.Append("FALSE");
                    break;
                case LiteralKind.TrueType:
                    this._buf.Append("TRUE");
                    break;
            }
        }

        /// <summary>
        /// Unparses the FunctionNode node into _buf.
        /// </summary>
        /// <param name="node">The FunctionNode to unparse.</param>
        protected virtual void Unparseb(FunctionNode node)
        {
            // Arguments are separated by commas with no spaces. Zero arguments give "NAME()".
            this._buf.Append(node.FunctionName);
            this._buf.Append('(');
            for (int i = 0; i < node.TotalArguments; i++)
            {
                if (i > 0)
                    this._buf.Append(',');
                this.Unparseb(node[i]);
            }
            this._buf.Append(')');
        }

    }

}
