/*
 * Declares a class with no members, so it holds no state or behavior.
 */
using System.IO.Compression;

namespace eQSLMaster
{
    class CookieContainerSerializer
    {
    }
}
