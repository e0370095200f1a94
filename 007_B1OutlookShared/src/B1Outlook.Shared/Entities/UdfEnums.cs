namespace Common.Model
{
    public enum UdfRelateTableType
    {
        NoObject = 0,
        MasterData = 1,
        MasterDataRows = 2,
        Document = 3,
        DocumentRows = 4,
        NoObjectAutoNumber = 5
    }

    public enum UdfStructure
    {
        Numeric = 0,
        Regular = 1,
        Address = 2,
        Telephone = 3,
        Text = 4,
        Date = 5,
        Hour = 6,
        Rate = 7,
        Amount = 8,
        Price = 9,
        Quantity = 10,
        Percents = 11,
        Measure = 12,
        Link = 13,
        Image = 14,
        SetByEmployee = Regular,
    }

    public enum UdfType
    {
        AlphaNumeric = 1,
        Numeric = 2,
        UnitsAndTotals = 3,
        Date = 4,
        Memo = 5,
        Integer = Numeric,
        Decimal = UnitsAndTotals,
        Datetime = Date,
    }

    public enum UdfValueType
    {
        Date = 0,
        Integer = 1,
        Decimal = 2,
        Alpha = 3,
        Text = 4,
        AsDateTime = Date,
        AsInt = Integer,
        Int = Integer,
        AsDecimal = Decimal,
        Float = Decimal,
        Memo = Text,
    }
}
