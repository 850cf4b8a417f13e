/*
 * Credential sort orders; despite the binary literals the values simply run 0 to 6 in declaration
 * order.
 */
namespace CalteRix.Mobile.Enums
{
    public enum SortBy : int
    {
        MostUsed =          0b0000_0000,
        NameAZ =            0b0000_0001,
        NameZA =            0b0000_0010,
        CreationDateOldFirst = 0b0000_0011,
        CreationDateNewFirst = 0b0000_0100,
        LoginAZ =           0b0000_0101,
        LoginZA =           0b0000_0110,
    }
}
