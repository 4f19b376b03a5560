namespace POSSPRO_Models
{
    /// <summary>
    /// Kind of an extra on a snack order line (SnackExtraItem.extraItemType, stored as the type of
    /// the extra items tables). The receipt SQL prints 2 as "NO ..." and 3 with its item price.
    /// </summary>
    public enum ExtraItemType : long
    {
        DefaultItemIngredient = 2,
        AddOn = 3,
        QuickNote = 4,
        Other = 5
    }
}
