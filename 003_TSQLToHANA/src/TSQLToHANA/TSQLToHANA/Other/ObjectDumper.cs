/*
 * Exposes one static method that accepts a parser node and does nothing with it.
 */
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA.Other
{
    public static class ObjectDumper
    {
        public static void DumpObject(TLz_Node dump)
        {
        }
    }
}
