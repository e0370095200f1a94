/*
 * Maps a parsed join type to HANA join keywords. The exact left and right variants share the plain
 * outer keywords. None, unknown, apply, foreign key and comma joins throw with the type in the
 * message, and a value outside the enum throws ArgumentOutOfRangeException.
 */
using System;
using gudusoft.gsqlparser;

namespace Elderix.TSQLToHANA.Helpers
{
    public static class JoinHelper
    {
        /// <summary>
        /// Returns only the keywords; callers add the spaces around them.
        /// </summary>
        public static string GetJoinStringFromJoinType(TSelectJoinType selectJoinType)
        {
            switch (selectJoinType)
            {
            case TSelectJoinType.jtInner:
                return "INNER JOIN";
            case TSelectJoinType.jtLeftOuter:
            case TSelectJoinType.jtLeftOuterExact:
                return "LEFT OUTER JOIN";
            case TSelectJoinType.jtRightOuter:
            case TSelectJoinType.jtRightOuterExact:
                return "RIGHT OUTER JOIN";
            case TSelectJoinType.jtFull:
                return "FULL OUTER JOIN";
            case TSelectJoinType.jtCross:
                return "CROSS JOIN";
            case TSelectJoinType.jtNone:
            case TSelectJoinType.jtUnknown:
            case TSelectJoinType.jtApplyAnotherSelect:
            case TSelectJoinType.jtForeignKey:
            case TSelectJoinType.jtCommaJoin:
                throw new Exception("Unsupported join type: " + selectJoinType);
            default:
                throw new ArgumentOutOfRangeException();
            }
        }
    }
}
