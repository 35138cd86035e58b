/*
 * Four rounding modes with fixed explicit values 0 through 3.
 */
namespace MobileClassLibrary
{
    public enum Roundtype
    {
        Round=0,
        AbandonOnly=1,
        IncomeOnly=2,
        Nomanagement=3
    }
}
