/*
 * Byte-sized node kinds: logical AND, OR and NOT, arithmetic, negation, comparison, BETWEEN, IN,
 * LIKE, IS NULL, casts, date parts, lists, literals, identifiers, references and function calls.
 */
namespace iAnywhere.QAnywhere.ClientImpl
{
    enum NodeType : byte
    {
        AndType = 0,
        ArithType = 1,
        BetweenType = 2,
        BracketedType = 3,
        CastType = 4,
        ComparisonType = 5,
        IdentifierType = 6,
        DatePartType = 7,
        InType = 8,
        IsNullType = 9,
        LikeType = 10,
        ListType = 11,
        LiteralType = 12,
        NegateType = 13,
        NotType = 14,        
        OrType = 15,
        RefType = 16,
        FunctionType = 17
    }
}
