/*
 * Holds one public static integer, VERSION, for shared use.
 */
namespace MischiefMaker.Common
{
    public class MMConstants
    {
        public static int VERSION = 20;
    }
}
