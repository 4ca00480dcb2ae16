/*
 * Turns a selector string into a tree of Node objects by recursive descent with one token of
 * lookahead. Parse loads the text into an ExpressionScanner and then descends ParseExpr,
 * ParseBoolExpr, ParseArithExpr, ParseArithExpr1, ParseArithExpr2 and ParseArithElement, in that
 * order. ParseArithElement recurses back into ParseExpr for brackets and function arguments. Every
 * method reads tokens through PeekToken and NextToken, which share the single buffered token in
 * _next. Every grammar violation goes to SyntaxError, which throws ParserException, so a non-null
 * result from Parse means the whole input was consumed.
 */
namespace iAnywhere.QAnywhere.ClientImpl
{
    using System.Text;
    using iAnywhere.QAnywhere.Resources;

    /// <summary>
    /// This class implements a parser and scanner for boolean expressions. It is used mainly for
    /// optimizing the reading of messages from the ias_Message table with user-supplied selectors.
    /// Selector syntax is based on SQL92.
    /// </summary>
    /// <remark>
    /// The parser implements the following grammar. This grammar is implemented as a top-down parser
    /// with 1-symbol look-ahead.
    ///
    /// ExprList => Expr |
    ///             Expr, ExprList
    ///
    /// Expr => BoolExpr |
    ///         BoolExpr {or|and}  Expr |
    ///         not BoolExpr
    ///
    /// BoolExpr => ArithExpr = ArithExpr |
    ///             ArithExpr != ArithExpr|
    ///             ArithExpr > ArithExpr |
    ///             ArithExpr >= ArithExpr |
    ///             ArithExpr < ArithExpr |
    ///             ArithExpr <= ArithExpr |
    ///             ArithExpr like Pattern |
    ///             ArithExpr in StringList |
    ///             ArithExpr not like Pattern |
    ///             ArithExpr not in StringList |
    ///             ArithExpr is null |
    ///             ArithExpr is not null |
    ///             ArithExpr between ArithExpr and ArithExpr |
    ///             ArithExpr not between ArithExpr and ArithExpr
    ///
    /// ArithExpr => Identifier |
    ///              BooleanLiteral |
    ///              ArithExpr * ArithExpr |
    ///              ArithExpr / ArithExpr |
    ///              ArithExpr + ArithExpr |
    ///              ArithExpr - ArithExpr |
    ///              + ArithExpr |
    ///              - ArithExpr |
    ///              (Expr) |
    ///              {datediff(datepart, integer, integer)} |
    ///              {cast(expression AS type)} |
    ///              upper(ArithExpr) |
    ///              lower(ArithExpr) |
    ///              length(ArithExpr) |
    ///              substring(ArithExpr, ArithExpr, ArithExpr) |
    ///              trim(ArithExpr) |
    ///              ltrim(ArithExpr) |
    ///              rtrim(ArithExpr)
    ///
    /// StringList => ArithExpr |
    ///               ArithExpr , StringList
    ///
    /// Pattern => StringLiteral
    /// </remark>
    internal class ExpressionParser
    {
        //------------------
        // Instance Variables
        //------------------

        private Token _next;
        /// <summary>
        /// Parse points this at each new selector with SetInput, so one parser instance can handle
        /// successive strings.
        /// </summary>
        private ExpressionScanner _scanner;

        //-------------
        // Constructors
        //-------------

        /// <summary>
        /// Simple constructor
        /// </summary>
        public ExpressionParser()
        {
            // _next holds the one token that PeekToken has read ahead and nobody has consumed yet;
            // null means the next token must come from the scanner.
            _next = null;
            _scanner = new ExpressionScanner();
        }

        //------------------
        // Instance Methods
        //------------------

        /// <summary>
        /// Check the given integer-arg date part.  If invalid, generate a syntax error
        /// </summary>
        public static bool VerifyDatePart(string datePart)
        {
            // Check for shortcuts of date parts
            datePart = datePart.ToLower();

            // Matching ignores case because of the ToLower above, so "Month" and "MONTH" both
            // pass. "weekday" and "dayofyear" fail here and are accepted only by the datepart
            // branch of ParseArithElement. A null datePart throws NullReferenceException from
            // ToLower.
            if ("year".Equals(datePart) || "quarter".Equals(datePart) ||
                "month".Equals(datePart) || "week".Equals(datePart) || "day".Equals(datePart) || "hour".Equals(datePart) ||
                "minute".Equals(datePart) || "second".Equals(datePart) || "millisecond".Equals(datePart))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Public method to parse an expression.
        /// </summary>
        public Node Parse(string str)
        {
            // SetInput does not touch _next, so the lookahead buffer must be empty when Parse
            // starts. A completed parse leaves it empty because the final NextToken consumes EOI.
            _scanner.SetInput(str);

            // if the input is empty, we'll set it up to evaluate to true every time, since its possible
            //  a selector was not set for the message consumer.
            Token next = PeekToken();
            // Input that yields EOI at once is replaced by "1=1", so a consumer with no selector
            // gets a comparison of two equal integer literals instead of an error.
            if (next.Id == TokenTypeEnum.EOI)
            {
                _scanner.SetInput("1=1");
                // The EOI peeked from the old input is still buffered. Clearing it makes the next
                // PeekToken read "1" from the new input instead of ending the parse at once.
                _next = null;
            }

            // ParseExpr stops at the first token it cannot use and leaves that token unconsumed.
            Node ret = ParseExpr();
            if (ret == null) return null;

            // Anything left after a complete expression is an error. In "a = 1 b", the comparison
            // parses, ParseExpr returns at b, and the error names b.
            next = NextToken();
            if (next.Id != TokenTypeEnum.EOI)
            {
                SyntaxError(next);
                return null;
            }
            return ret;
        }
        /// <summary>
        /// Peek at the next token.
        /// </summary>
        private Token PeekToken()
        {
            // The scanner is read only when nothing is buffered, so repeated peeks return the same
            // token without advancing.
            if (_next == null)
            {
                _next = _scanner.NextToken();
            }
            return _next;
        }

        /// <summary>
        /// Scan the next token.
        /// </summary>
        private Token NextToken()
        {
            // The buffered token is handed out first, so a peek followed by a next yields one
            // token, not two.
            if (_next == null)
            {
                return _scanner.NextToken();
            }
            else
            {
                Token ret = _next;
                _next = null;
                return ret;
            }
        }

        /// <summary>
        /// Match the next token to the specified type.
        /// </summary>
        private bool MatchToken(TokenTypeEnum tokenId)
        {
            // The token is consumed before the comparison. On a mismatch, SyntaxError throws a
            // ParserException naming the token actually found.
            Token next = NextToken();
            if (next.Id != tokenId)
            {
                SyntaxError(next);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Start of parse. Expr or {not Expr}.
        /// </summary>
        private Node ParseExpr()
        {
            Node left;
            Token next = PeekToken();

            // Look ahead at the first token.
            if (next.Id == TokenTypeEnum.NOT)
            {
                // A leading not binds only to the single BoolExpr that follows. "not a = 1" gives
                // NotNode(CompareNode), and the method returns without looking for and/or.
                NextToken();
                left = ParseBoolExpr();
                if (left == null)
                {
                    return null;
                }
                return new NotNode(left);
            }
          
            // Not a "not" expression.
            left = ParseBoolExpr();
            if (left == null)
            {
                return null;
            }

            // The next token may be part of an error (or an AND/OR expression).
            next = PeekToken();
            // Any token other than and/or ends this Expr and stays unconsumed. This lets bracket,
            // function-argument and list parsing see their own ')' or ','.
            if (next.Id != TokenTypeEnum.AND && next.Id != TokenTypeEnum.OR)
            {
                return left;
            }

            // Found an AND/OR condition. Parse the other half.
            TokenTypeEnum type = next.Id;
            NextToken();

            // The right side is a whole Expr parsed recursively, so chains nest to the right and
            // and/or share one precedence. "a=1 and b=2 or c=3" becomes AndOrNode(a=1,
            // AndOrNode(b=2, c=3, true), false); the last argument is true only for or.
            Node rt = ParseExpr();
            if (rt == null)
            {
                return null;
            }
            left = new AndOrNode(left, rt, (type == TokenTypeEnum.OR));
            return left;
        }

        /// <summary>
        /// BoolExpr.
        /// </summary>
        private Node ParseBoolExpr()
        {
            // The left operand is parsed first, and the peeked token after it decides which
            // comparison form applies, if any.
            Node left = ParseArithExpr();
            if (left == null)
            {
                return null;
            }

            // Get the next token.
            Token next = PeekToken();

            // Check for like, in, between; also, check for not. If we find one, then
            // we are done.
            switch (next.Id)
            {
                // For "x in (1, 2)" the in token is consumed and the list must be enclosed in
                // brackets. InNode receives the left operand and the ListNode chain.
                case TokenTypeEnum.IN_TOKEN:
                    NextToken();
                    if (!MatchToken(TokenTypeEnum.LBRAC))
                    {
                        return null;
                    }
                    ListNode items = ParseStringList();
                    if (items == null)
                    {
                        return null;
                    }
                    if (!MatchToken(TokenTypeEnum.RBRAC))
                    {
                        return null;
                    }
                    return new InNode(left, items);

                case TokenTypeEnum.NOT:
                    // Both not and the token after it are consumed here, so only like, in or
                    // between may follow. "x not null" reaches the final else and fails on null.
                    NextToken();
                    next = NextToken();

                    if (next.Id == TokenTypeEnum.LIKE)
                    {
                        left = ParsePatternExpr(left);
                        return new NotNode(left);
                    }
                    else if (next.Id == TokenTypeEnum.IN_TOKEN)
                    {
                        if (!MatchToken(TokenTypeEnum.LBRAC))
                        {
                            return null;
                        }
                        items = ParseStringList();
                        if (items == null)
                        {
                            return null;
                        }
                        if (!MatchToken(TokenTypeEnum.RBRAC))
                        {
                            return null;
                        }
                        left = new InNode(left, items);
                        return new NotNode(left);
                    }
                    else if (next.Id == TokenTypeEnum.BETWEEN)
                    {
                        // The and between the bounds is consumed by MatchToken, and the bounds are
                        // ArithExprs, which stop at and. So in "x not between 1 and 5 and y = 2"
                        // the second and joins the whole not-between to y = 2.
                        Node lower = ParseArithExpr();
                        if (lower == null)
                        {
                            return null;
                        }
                        if (!MatchToken(TokenTypeEnum.AND))
                        {
                            return null;
                        }
                        Node upper = ParseArithExpr();
                        if (upper == null)
                        {
                            return null;
                        }
                        left = new BetweenNode(left, lower, upper);

                        return new NotNode(left);
                    }
                    else
                    {
                        SyntaxError(next);
                        return null;
                    }

                case TokenTypeEnum.LIKE:
                    NextToken();
                    return ParsePatternExpr(left);

                // Only "is null" and "is not null" are accepted. The not is remembered in negated
                // and applied as a NotNode around the IsNullNode once null is confirmed.
                case TokenTypeEnum.IS:
                    NextToken();
                    bool negated = false;
                    next = NextToken();
                    if (next.Id == TokenTypeEnum.NOT)
                    {
                        next = NextToken();
                        negated = true;
                    }
                    if (next.Id != TokenTypeEnum.NUL)
                    {
                        SyntaxError(next);
                        return null;
                    }
                    left = new IsNullNode(left);
                    if (negated)
                    {
                        left = new NotNode(left);
                    }
                    return left;

                case TokenTypeEnum.GT:
                case TokenTypeEnum.GE:
                case TokenTypeEnum.LT:
                case TokenTypeEnum.LE:
                    // The three flags passed to CompareNode are set as follows: the first for >
                    // and >=, the second for >= and <=, the third for < and <=. So > gives (true,
                    // false, false) and <= gives (false, true, true).
                    next = NextToken();
                    Node arg = ParseArithExpr();
                    if (arg == null)
                    {
                        return null;
                    }
                    left = new CompareNode(left, arg,
                                           (next.Id == TokenTypeEnum.GT || next.Id == TokenTypeEnum.GE),
                                           (next.Id == TokenTypeEnum.GE || next.Id == TokenTypeEnum.LE),
                                           (next.Id == TokenTypeEnum.LT || next.Id == TokenTypeEnum.LE));
                    return left;

                case TokenTypeEnum.EQ:
                case TokenTypeEnum.NE:
                    next = NextToken();
                    arg = ParseArithExpr();
                    if (arg == null)
                    {
                        return null;
                    }
                    // The same three-flag pattern applies here. = sets only the middle flag,
                    // giving (false, true, false), while != sets the outer two, giving (true,
                    // false, true).
                    left = new CompareNode(left, arg, (next.Id == TokenTypeEnum.NE),
                                           (next.Id == TokenTypeEnum.EQ),
                                           (next.Id == TokenTypeEnum.NE));
                    return left;

                // This has the same shape as the not-between branch without the NotNode: "x
                // between 1 and 5" gives BetweenNode(x, 1, 5).
                case TokenTypeEnum.BETWEEN:
                    NextToken();
                    Node min = ParseArithExpr();
                    if (min == null)
                    {
                        return null;
                    }
                    if (!MatchToken(TokenTypeEnum.AND))
                    {
                        return null;
                    }
                    Node max = ParseArithExpr();
                    if (max == null)
                    {
                        return null;
                    }
                    left = new BetweenNode(left, min, max);

                    return left;
				// includes case TokenTypeEnum.OR:
				// includes case TokenTypeEnum.AND:
				// includes case TokenTypeEnum.NUL:
				// includes case TokenTypeEnum.ESCAPE:
				// includes case TokenTypeEnum.RBRAC:
				// includes case TokenTypeEnum.COMMA:

				// The above tokens terminate an expression, but are not errors.
				// exactly as if we had coded: default
            }
            // Any other token, such as ')', ',', and, or, or EOI, stays in the buffer, and the
            // bare ArithExpr is returned as the BoolExpr.
            return left;
        }

        /// <summary>
        /// Pattern for a LIKE operation.
        /// </summary>
        /// <param name="arg">the expression to match against the pattern</param>
        private Node ParsePatternExpr(Node arg)
        {
            // First parse the string literal.
            Token str = NextToken();
            // The pattern must be a string literal token; an identifier or number after like
            // raises a syntax error.
            if (str.Id != TokenTypeEnum.STR)
            {
                SyntaxError(str);
                return null;
            }

            // Next, verify that the semantics are correct. An escape isn't allowed.
            Token next = PeekToken();
            // The following token is only peeked, so an and/or after it is still available to
            // ParseExpr. An escape clause is rejected, and the error names the pattern string.
            if (next.Id == TokenTypeEnum.ESCAPE)
            {
                SyntaxError(str);
                return null;
            }

            // Create a pattern node.
            Node pattern = new LiteralNode(LiteralKind.StringType, str.Value);

            // Create a LIKE node.
            return new LikeNode(arg, pattern, null);
        }

        /// <summary>
        /// StringList.
        /// </summary>
        private ListNode ParseStringList()
        {
            // Items are read with ParseArithElement, so each is a single identifier, literal,
            // bracketed expression or function call. "(a, b, c)" builds ListNode(a, ListNode(b,
            // ListNode(c, null))), where the null tail marks the end.
            Node arg = ParseArithElement();
            if (arg == null) return null;

            Token next = PeekToken();
            // A comma means another item follows. A trailing comma, as in "(a,)", makes the
            // recursive call reach ')' as an item and fail.
            if (next.Id == TokenTypeEnum.COMMA)
            {
                NextToken();
                ListNode tail = ParseStringList();
                if (tail == null)
                {
                    return null;
                }
                return new ListNode(arg, tail);
            }
            else
            {
                return new ListNode(arg, null);
            }
        }

        /// <summary>
        /// ArithExpr.
        /// </summary>
        private Node ParseArithExpr()
        {
            // This is the lowest arithmetic level, for + and -. ParseArithExpr1 takes * and /
            // first, so "1 + 2 * 3" becomes ArithNode(1, ArithNode(2, 3, MultiplyType), PlusType).
            Node left = ParseArithExpr1();
            if (left == null)
            {
                return null;
            }

            Token op = PeekToken();
            switch (op.Id)
            {
                case TokenTypeEnum.CROSS:
                case TokenTypeEnum.DASH:
                    ArithOpType type = (op.Id == TokenTypeEnum.CROSS ? ArithOpType.PlusType : ArithOpType.MinusType);
                    NextToken();
                    // The right operand recurses into ParseArithExpr, so chains nest to the right:
                    // "10 - 4 - 3" becomes ArithNode(10, ArithNode(4, 3, MinusType), MinusType).
                    Node right = ParseArithExpr();
                    if (right == null)
                    {
                        return null;
                    }
                    return new ArithNode(left, right, type);
            }
            return left;
        }

        /// <summary>
        /// ArithExpr1.
        /// </summary>
        private Node ParseArithExpr1()
        {
            // This repeats the pattern one level up for * and /, recursing on the right, so "8 / 4
            // / 2" becomes ArithNode(8, ArithNode(4, 2, DivideType), DivideType).
            Node left = ParseArithExpr2();
            if (left == null)
            {
                return null;
            }

            Token op = PeekToken();
            switch (op.Id)
            {
                case TokenTypeEnum.STAR:
                case TokenTypeEnum.SLASH:
                    ArithOpType type = (op.Id == TokenTypeEnum.STAR ? ArithOpType.MultiplyType : ArithOpType.DivideType);
                    NextToken();
                    Node right = ParseArithExpr1();
                    if (right == null)
                    {
                        return null;
                    }
                    return new ArithNode(left, right, type);
            }
            return left;
        }

        /// <summary>
        /// ArithExpr2.
        /// </summary>
        private Node ParseArithExpr2()
        {
            // One leading sign is handled here: unary + is consumed and dropped, and unary - wraps
            // the element in a NegateNode. The operand is a single element, so "-a * b" negates
            // only a.
            Token token = PeekToken();
            switch (token.Id)
            {
                case TokenTypeEnum.CROSS:
                    NextToken();
                    return ParseArithElement();

                case TokenTypeEnum.DASH:
                    NextToken();
                    Node node = ParseArithElement();
                    if (node == null)
                    {
                        return null;
                    }
                    return new NegateNode(node);

                default:
                    return ParseArithElement();
            }
        }

        /// <summary>
        /// ArithElement.
        /// </summary>
        private Node ParseArithElement()
        {
            // The token is consumed up front. The first switch handles tokens that open brackets
            // or function calls, the second handles identifiers and literals, and anything else
            // falls past both to a syntax error.
            Token next = NextToken();

            switch (next.Id)
            {
                // A bracketed group restarts at ParseExpr, so boolean operators are allowed inside
                // it. BracketedNode keeps the grouping in the tree.
                case TokenTypeEnum.LBRAC:
                    Node left = ParseExpr();
                    if (left == null)
                    {
                        return null;
                    }
                    if (!MatchToken(TokenTypeEnum.RBRAC))
                    {
                        return null;
                    }
                    return new BracketedNode(left);

                // The form is cast(expr as typename). The type name must be a plain identifier
                // token and is stored, without further checks, as a TypeType literal holding its
                // text.
                case TokenTypeEnum.CAST:
                    Node[] nodes;
                    if (!MatchToken(TokenTypeEnum.LBRAC))
                    {
                        return null;
                    }
                    left = ParseExpr();
                    if (left == null)
                    {
                        return null;
                    }
                    if (!MatchToken(TokenTypeEnum.AS))
                    {
                        return null;
                    }
                    next = NextToken();
                    if (next.Id != TokenTypeEnum.ID)
                    {
                        SyntaxError(next);
                        return null;
                    }
                    Node type = new LiteralNode(LiteralKind.TypeType, next.Value);
                    if (!MatchToken(TokenTypeEnum.RBRAC))
                    {
                        return null;
                    }
                    return new CastNode(left, type);

                // The form is dateadd(part, expr, expr). The part must be an identifier accepted
                // by VerifyDatePart. It goes first in the argument array as a DatePartNode,
                // followed by the two expressions in source order.
                case TokenTypeEnum.DATEADD:
                    if (!MatchToken(TokenTypeEnum.LBRAC))
                    {
                        return null;
                    }
                    Token datePort = NextToken();
                    if (datePort.Id != TokenTypeEnum.ID)
                    {
                        SyntaxError(datePort);
                        return null;
                    }
                    if (!VerifyDatePart(datePort.Value))
                    {
                        // The token is a valid identifier, so its text is passed straight to the
                        // string overload, and the message names the rejected date part.
                        SyntaxError(datePort.Value);
                        return null;
                    }
                    if (!MatchToken(TokenTypeEnum.COMMA))
                    {
                        return null;
                    }
                    // Arguments go through ParseExpr, which stops at ',' and ')', so each argument
                    // may be a full expression.
                    Node arg1 = ParseExpr();
                    if (arg1 == null)
                    {
                        return null;
                    }
                    if (!MatchToken(TokenTypeEnum.COMMA))
                    {
                        return null;
                    }
                    Node arg2 = ParseExpr();
                    if (arg2 == null)
                    {
                        return null;
                    }
                    if (!MatchToken(TokenTypeEnum.RBRAC))
                    {
                        return null;
                    }
                    Node arg3 = new DatePartNode(datePort.Value);
                    nodes = new Node[3];
                    nodes[0] = arg3;
                    nodes[1] = arg1;
                    nodes[2] = arg2;
                    return new FunctionNode("dateadd", nodes);
                
                // datediff uses the same layout as dateadd: the date part, then the start and end
                // expressions.
                case TokenTypeEnum.DATEDIFF:
                    if (!MatchToken(TokenTypeEnum.LBRAC))
                    {
                        return null;
                    }
                    datePort = NextToken();
                    if (datePort.Id != TokenTypeEnum.ID)
                    {
                        SyntaxError(datePort);
                        return null;
                    }
                    if (!VerifyDatePart(datePort.Value))
                    {
                        SyntaxError(datePort.Value);
                        return null;
                    }
                    if (!MatchToken(TokenTypeEnum.COMMA))
                    {
                        return null;
                    }
                    Node start = ParseExpr();
                    if (start == null)
                    {
                        return null;
                    }
                    if (!MatchToken(TokenTypeEnum.COMMA))
                    {
                        return null;
                    }
                    Node end = ParseExpr();
                    if (end == null)
                    {
                        return null;
                    }
                    if (!MatchToken(TokenTypeEnum.RBRAC))
                    {
                        return null;
                    }
                    arg3 = new DatePartNode(datePort.Value);
                    nodes = new Node[3];
                    nodes[0] = arg3;
                    nodes[1] = start;
                    nodes[2] = end;
                    return new FunctionNode("datediff", nodes);
    
                case TokenTypeEnum.DATEPART:
                    if (!MatchToken(TokenTypeEnum.LBRAC))
                    {
                        return null;
                    }
                    datePort = NextToken();
                    if (datePort.Id != TokenTypeEnum.ID)
                    {
                        SyntaxError(datePort);
                        return null;
                    }

                    // Besides the nine parts VerifyDatePart allows, datepart also accepts weekday
                    // and dayofyear, compared without regard to case. It takes one expression
                    // argument, giving a two-element array.
                    if (!("weekday".Equals(datePort.Value.ToLower()) || "dayofyear".Equals(datePort.Value.ToLower()) || VerifyDatePart(datePort.Value)))
                    {
                        SyntaxError(datePort.Value);
                        return null;
                    }

                    if (!MatchToken(TokenTypeEnum.COMMA))
                    {
                        return null;
                    }
                    Node timeDate = ParseExpr();
                    if (timeDate == null)
                    {
                        return null;
                    }
                    if (!MatchToken(TokenTypeEnum.RBRAC))
                    {
                        return null;
                    }
                    arg3 = new DatePartNode(datePort.Value);
                    nodes = new Node[2];
                    nodes[0] = arg3;
                    nodes[1] = timeDate;
                    return new FunctionNode("datepart", nodes);
    
                    // the next section is for internal use only, obtusely converting a string into a datetype.
                    // we need this functionality to support setting the expiration dates, which aren't supported
                    // in the SQL-and-JDBC world, but are in the text string
                case TokenTypeEnum.DATETIME_FUNCTION:
                    if (!MatchToken(TokenTypeEnum.LBRAC))
                    {
                        return null;
                    }
                    timeDate = ParseExpr();
                    if (timeDate == null)
                    {
                        return null;
                    }
                    if (!MatchToken(TokenTypeEnum.RBRAC))
                    {
                        return null;
                    }
                    nodes = new Node[1];
                    nodes[0] = timeDate;
                    return new FunctionNode("datetime", nodes);

                // The form is substring(expr, expr, expr). The three arguments are kept in source
                // order with no check on their types or values.
                case TokenTypeEnum.SUBSTRING:
                    if (!MatchToken(TokenTypeEnum.LBRAC))
                    {
                        return null;
                    }
                    Node stringToClip = ParseExpr();
                    if (stringToClip == null)
                    {
                        return null;
                    }
                    if (!MatchToken(TokenTypeEnum.COMMA))
                    {
                        return null;
                    }
                    Node startIndex = ParseExpr();
                    if (startIndex == null)
                    {
                        return null;
                    }
                    if (!MatchToken(TokenTypeEnum.COMMA))
                    {
                        return null;
                    }
                    Node endIndex = ParseExpr();
                    if (endIndex == null)
                    {
                        return null;
                    }
                    if (!MatchToken(TokenTypeEnum.RBRAC))
                    {
                        return null;
                    }
                    nodes = new Node[3];
                    nodes[0] = stringToClip;
                    nodes[1] = startIndex;
                    nodes[2] = endIndex;
                    return new FunctionNode("substring", nodes);

                case TokenTypeEnum.LENGTH:
                    if (!MatchToken(TokenTypeEnum.LBRAC))
                    {
                        return null;
                    }
                    Node stringObj = ParseExpr();
                    if (stringObj == null)
                    {
                        return null;
                    }
                    if (!MatchToken(TokenTypeEnum.RBRAC))
                    {
                        return null;
                    }
                    nodes = new Node[1];
                    nodes[0] = stringObj;
                    return new FunctionNode("length", nodes);
				// Tokens not handled above, including identifiers and literals, drop to the second
				// switch; next still holds the consumed token.
				default:
					break;
			}
			
			switch(next.Id)
			{
                // A name followed by dots is a path. A leading ias_store or ias_message, matched
                // without regard to case, is replaced by the next name tagged StoreIdentifier or
                // MessageIdentifier. Each further ".name" wraps the node in a RefNode, so
                // "ias_message.a.b" gives RefNode(message a, b) and "x.y" gives RefNode(x, y).
                case TokenTypeEnum.ID:
                    IdentifierNode idNode = new IdentifierNode(next.Value);
                    Node node = idNode;
                    Token token = PeekToken();
                    if (token.Id == TokenTypeEnum.DOT)
                    {
                        // NOTE: since Ref nodes only support referencing by key names, it doesn't
                        //   currently make sense to traverse through a ref (ias_store) node.   The following
                        //   code is simply here, so that if in the future a way to traverse the store by
                        //   property values is implemented, then this hook could be used for searching.
                        if ("ias_store".Equals(idNode.Value.ToLower()))
                        {
                            // The dot is consumed first, and the token after it must be an
                            // identifier.
                            NextToken();
                            next = NextToken();
                            if (next.Id != TokenTypeEnum.ID)
                            {
                                SyntaxError(next);
                                return null;
                            }
                            node = new IdentifierNode(next.Value, IdentifierKind.StoreIdentifier);
                        }
                        else if ("ias_message".Equals(idNode.Value.ToLower()))
                        {
                            NextToken();
                            next = NextToken();
                            if (next.Id != TokenTypeEnum.ID)
                            {
                                SyntaxError(next);
                                return null;
                            }
                            node = new IdentifierNode(next.Value, IdentifierKind.MessageIdentifier);
                        }


                        token = PeekToken();
                        while (token.Id == TokenTypeEnum.DOT)
                        {
                            NextToken();
                            next = NextToken();
                            if (next.Id != TokenTypeEnum.ID)
                            {
                                SyntaxError(next);
                                return null;
                            }
                            node = new RefNode(node, new IdentifierNode(next.Value)); // could be Ref, NewRef, or SetRef
                            token = PeekToken();
                        }
                    }
                    return node;

                case TokenTypeEnum.STR:
                    node = new LiteralNode(LiteralKind.StringType, next.Value);
                    return node;

                case TokenTypeEnum.INTEGER:
                    // Integer tokens become LongType literals, while NUMERIC and FLT both become
                    // DoubleType; each keeps the token's text as its value.
                    node = new LiteralNode(LiteralKind.LongType, next.Value);
                    return node;

                case TokenTypeEnum.NUMERIC:
                    node = new LiteralNode(LiteralKind.DoubleType, next.Value);
                    return node;

                case TokenTypeEnum.FLT:
                    node = new LiteralNode(LiteralKind.DoubleType, next.Value);
                    return node;

                // Five spellings each for true and false collapse to TrueType or FalseType
                // literals that carry no text value.
                case TokenTypeEnum.TRUE_LITERAL:
                case TokenTypeEnum.YES_LITERAL:
                case TokenTypeEnum.Y_LITERAL:
                case TokenTypeEnum.T_LITERAL:
                case TokenTypeEnum.ON_LITERAL:
                    node = new LiteralNode(LiteralKind.TrueType, null);
                    return node;

                case TokenTypeEnum.FALSE_LITERAL:
                case TokenTypeEnum.NO_LITERAL:
                case TokenTypeEnum.N_LITERAL:
                case TokenTypeEnum.F_LITERAL:
                case TokenTypeEnum.OFF_LITERAL:
                    node = new LiteralNode(LiteralKind.FalseType, null);
                    return node;

                // This goes through SyntaxError(Token), which picks the unterminated-string
                // message for this token type.
                case TokenTypeEnum.UNTERMINATED_STR:
                    SyntaxError(next);
                    return null;
            }
            // Any other token where a value was expected, such as an operator, ')' or EOI, is a
            // syntax error.
            SyntaxError(next);
            return null;
        }

        /// <summary>
        /// Syntax Error with the given token.
        /// </summary>
        private void SyntaxError(Token token)
        {
            // Running out of input arrives here as EOI. For "a =", the missing right operand
            // reports the empty-selector message rather than the generic one.
            if (token.Id == TokenTypeEnum.EOI)
            {
                throw new ParserException(ResMan.GetString(ResID.EMPTY_SELECTOR));
            }
            else if (token.Id == TokenTypeEnum.UNTERMINATED_STR)
            {
                throw new ParserException(ResMan.GetString(ResID.UNTERMINATED_STRING,token.Value));
            }
            // All other tokens report their own text through the string overload.
            SyntaxError(token.Value);
        }

        /// <summary>
        /// Syntax Error with the given string.
        /// </summary>
        private void SyntaxError(string token)
        {
            // Both overloads end in this throw, so no SyntaxError call ever returns normally.
            throw new ParserException(ResMan.GetString(ResID.SELECTOR_SYNTAX_ERROR, token));
        }
    }
}
