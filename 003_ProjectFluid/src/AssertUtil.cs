/*
 * Checks a condition and, when it is false, writes a failure line to the console without throwing,
 * so the caller keeps running.
 */
using System;

namespace ProjectFluid
{
    public class AssertUtil
    {
        public static void assert(Boolean assertion)
        {
            if (!assertion)
            {
                Console.WriteLine("Assertion failed");
            }
        }

        public static void assert(Boolean assertion, String message)
        {
            if (!assertion)
            {
                // A null message leaves only the prefix, since concatenating null yields an empty
                // string.
                Console.WriteLine("Assertion failed: " + message);
            }
        }
    }
}
