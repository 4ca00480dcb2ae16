/*
 * Defines the immutable tree that represents a parsed filter expression. Every node stores a
 * NodeType tag fixed by its constructor, and ExpressionUnparser switches on Type and then casts,
 * so each tag must match the concrete class. Shared base shapes hold one, two, three or an array
 * of children; each concrete class only picks the tag and names its children, and all of them
 * expose getters only.
 */
using System;

namespace iAnywhere.QAnywhere.ClientImpl
{
    internal class Node
    {
        /// <summary>
        /// Set once in the protected constructor, so only subclasses create nodes.
        /// </summary>
        protected NodeType _nodeType;

        protected Node(NodeType nodeType)
        {
            _nodeType = nodeType;
        }

        public NodeType Type
        {
            get { return _nodeType; }
        }

    }

    internal class UnaryNode : Node
    {
        protected Node _node;

        protected UnaryNode(NodeType nodeType, Node node)
            : base(nodeType)
        {
            _node = node;
        }

        public Node NodeObj
        {
            get { return _node; }
        }

    }

    internal class BinaryNode : Node
    {
        protected Node _lnode;
        protected Node _rnode;

        protected BinaryNode(NodeType nodeType, Node lnode, Node rnode)
            : base(nodeType)
        {
            _lnode = lnode;
            _rnode = rnode;
        }

        public Node LNode
        {
            get { return _lnode; }
        }

        public Node RNode
        {
            get { return _rnode; }
        }
    }

    internal class TrinaryNode : Node
    {
        protected Node _lnode;
        protected Node _mnode;
        protected Node _rnode;

        protected TrinaryNode(NodeType nodeType, Node lnode, Node mnode, Node rnode)
            : base(nodeType)
        {
            _lnode = lnode;
            _mnode = mnode;
            _rnode = rnode;
        }

        public Node LNode
        {
            get { return _lnode; }
        }

        public Node MNode
        {
            get { return _mnode; }
        }

        public Node RNode
        {
            get { return _rnode; }
        }
    }

    internal class MultiNode : Node
    {
        protected int _totalNodes;
        protected Node[] _nodes;

        protected MultiNode(NodeType nodeType, Node[] nodes)
            : base(nodeType)
        {
            // The count is taken from the array at construction, and the array reference itself is
            // kept.
            _totalNodes = nodes.Length;
            _nodes = nodes;
        }

        public int TotalNodes
        {
            get { return _totalNodes; }
        }

        /// <summary>
        /// No range check beyond the array's own; valid indexes run from 0 to TotalNodes - 1.
        /// </summary>
        public Node this[int index]
        {
            get { return _nodes[index]; }
        }
    }

    internal class FunctionNode : MultiNode
    {
        protected string _functionName;

        public FunctionNode(string functionName, Node[] argNodes)
            : base(NodeType.FunctionType, argNodes)
        {
            _functionName = functionName;
        }

        public string FunctionName
        {
            get { return _functionName; }
        }

        public int TotalArguments
        {
            get { return TotalNodes; }
        }

    }

    internal class NotNode : UnaryNode
    {
        public NotNode(Node node) :
            base(NodeType.NotType, node)
        {
        }
    }

    internal class IsNullNode : UnaryNode
    {
        public IsNullNode(Node node)
            : base(NodeType.IsNullType, node)
        {
        }
    }

    internal class NegateNode : UnaryNode
    {
        public NegateNode(Node node)
            : base(NodeType.NegateType, node)
        {
        }

    }

    internal class BracketedNode : UnaryNode
    {
        public BracketedNode(Node node)
            : base(NodeType.BracketedType, node)
        {
        }
    }

    internal class AndOrNode : BinaryNode
    {
        /// <summary>
        /// The _or flag chooses the tag: true makes OrType, false AndType, which the unparser
        /// prints as OR or AND.
        /// </summary>
        public AndOrNode(Node lnode, Node rnode, bool _or)
            : base(
                _or ? NodeType.OrType : NodeType.AndType,
                lnode, rnode)
        {
        }
    }

    internal class CastNode : BinaryNode
    {
        public CastNode(Node lnode, Node rnode)
            : base(
                NodeType.CastType,
                lnode, rnode)
        {
        }
    }

    /// <summary>
    /// The pattern is held as MNode and the escape as RNode.
    /// </summary>
    internal class LikeNode : TrinaryNode
    {
        public LikeNode(Node node, Node pattern, Node escape)
            : base(
                NodeType.LikeType,
                node, pattern, escape)
        {
        }
    }

    /// <summary>
    /// Lists are chained with the head as LNode and the rest as RNode, a null RNode ending the
    /// chain, so (a, b, c) is ListNode(a, ListNode(b, ListNode(c, null))).
    /// </summary>
    internal class ListNode : BinaryNode
    {
        public ListNode(Node head, Node list)
            : base(NodeType.ListType, head, list)
        {
        }
    }

    /// <summary>
    /// The right side must be a ListNode holding the IN values, enforced by the parameter type.
    /// </summary>
    internal class InNode : BinaryNode
    {
        public InNode(Node lnode, ListNode rnode)
            : base(
            NodeType.InType,
            lnode, rnode)
        {
        }
    }

    internal class BetweenNode : TrinaryNode
    {
        public BetweenNode(Node lnode, Node mnode, Node rnode)
            : base(
            NodeType.BetweenType,
            lnode, mnode, rnode)
        {
        }
    }

    /// <summary>
    /// The operator is stored as three flags that the unparser prints in the order &lt;, &gt;, =,
    /// so lt with eq gives &lt;=, gt with eq gives &gt;=, lt with gt gives &lt;&gt;, and eq alone
    /// gives =.
    /// </summary>
    internal class CompareNode : BinaryNode
    {
        protected bool _gt;
        protected bool _eq;
        protected bool _lt;

        public CompareNode(Node lnode, Node rnode, bool gt, bool eq, bool lt)
            : base(
                NodeType.ComparisonType,
                lnode, rnode)
        {
            _gt = gt;
            _eq = eq;
            _lt = lt;
        }

        public bool IsGT
        {
            get { return _gt; }
        }

        public bool IsEQ
        {
            get { return _eq; }
        }

        public bool IsLT
        {
            get { return _lt; }
        }
    }

    internal class ArithNode : BinaryNode
    {
        protected ArithOpType _op;

        public ArithNode(Node lnode, Node rnode, ArithOpType op)
            : base(NodeType.ArithType, lnode, rnode)
        {
            this._op = op;
        }

        public ArithOpType Operator
        {
            get { return _op; }
        }
    }

    internal class IdentifierNode : Node
    {
        protected string _value;
        protected IdentifierKind _kind;

        public IdentifierNode(string value)
            : base(NodeType.IdentifierType)
        {
            _value = value;
            // The kind defaults to AnyIdentifier when not given.
            _kind = IdentifierKind.AnyIdentifier;
        }

        public IdentifierNode(string value, IdentifierKind kind)
            : base(NodeType.IdentifierType)
        {
            _value = value;
            _kind = kind;
        }

        /// <summary>
        /// Lower-cases on every read, so the identifier always prints in lower case while the
        /// stored text keeps its original case.
        /// </summary>
        public string Value
        {
            get { return _value.ToLower(); }
        }

        public IdentifierKind Kind
        {
            get { return _kind; }
        }
    }

    internal class DatePartNode : Node
    {
        protected string _value;

        public DatePartNode(string value)
            : base(NodeType.DatePartType)
        {
            _value = value;
        }

        /// <summary>
        /// Returned in lower case on every read, as for IdentifierNode.
        /// </summary>
        public string Value
        {
            get { return _value.ToLower(); }
        }
    }


    internal class LiteralNode : Node
    {
        protected LiteralKind _kind;
        protected string _value;

        public LiteralNode(LiteralKind kind, string value)
            : base(NodeType.LiteralType)
        {
            _kind = kind;
            _value = value;
        }

        /// <summary>
        /// The unparser appends this text unchanged for numeric and string kinds.
        /// </summary>
        public string Value
        {
            get { return _value; }
        }

        public LiteralKind Kind
        {
            get { return _kind; }
        }
    }

    /// <summary>
    /// Holds a qualified reference; the right side must be an IdentifierNode, and the unparser
    /// prints only that right-hand name.
    /// </summary>
    internal class RefNode : BinaryNode
    {
        public RefNode(Node lnode, IdentifierNode rnode)
            : base(
            NodeType.RefType,
            lnode, rnode)
        {
        }
    }
}
