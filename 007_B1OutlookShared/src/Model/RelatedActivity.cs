/*
 * Pairs an activity code with a flag. The @new prefix escapes the C# keyword so the parameter can
 * be named new.
 */
using Common.Interfaces;

namespace Common.Model {
    public class RelatedActivity : IRelatedActivity {
        public int ActivityCode { get; set; }
        public bool New { get; set; }

        public RelatedActivity(int activityCode, bool @new) {
            ActivityCode = activityCode;
            New = @new;
        }
    }
}
