/*
 * Declares an empty class in the data-access namespace, with no members.
 */
namespace DataAccess
{
    public class FlagStubs
    {
    }
}
