namespace B1Outlook.Shared.Model.Shared
{
    public enum Gender
    {
        Female = 0,
        Male = 1,
        Undefined = 2,
    }
}
