namespace quadaNix.Protocol
{
    /// <summary>
    /// 产品型号, as devInfo.product_type reports it.
    /// </summary>
    public enum Enum_ProductType
    {
        pro_none,
        pro_uma,
        pro_uma32d,
        pro_uma44d,
        pro_uma64d,
        pro_ben
    }
}
