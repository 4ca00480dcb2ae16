namespace iAnywhere.QAnywhere.ClientImpl
{
    /// <summary>
    /// The operator of an ArithNode.
    /// </summary>
    enum ArithOpType
    {
        PlusType,
        MinusType,
        MultiplyType,
        DivideType
    }
}
