/*
 * Declares an empty public class named Patch with no members.
 */
namespace MischiefMaker.Common
{
    public class Patch
    {
    }
}
