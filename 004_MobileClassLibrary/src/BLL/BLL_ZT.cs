/*
 * Declares an empty public class in the BLL namespace, with no members.
 */
namespace BLL
{
    public class BLL_ZT
    {
    }
}
