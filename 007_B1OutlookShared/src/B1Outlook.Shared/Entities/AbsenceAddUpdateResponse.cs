/*
 * Carries the result of adding or updating an absence. The code fills both Code and DisplayCode,
 * and ObjectType starts as None.
 */
namespace Common.Model
{
    public class AbsenceAddUpdateResponse :IResponse
    {
        public string Code { get; set; }
        public string DisplayCode { get; set; }
        public string Database { get; set; }
        public ObjectType ObjectType { get; set; }

        /// <summary>
        /// Chains to the parameterless constructor first, so ObjectType is None before the code and
        /// database are stored.
        /// </summary>
        public AbsenceAddUpdateResponse(string code, string dataBase) : this()
        {
            this.Code = code;
            this.DisplayCode = code;
            this.Database = dataBase;
        }

        public AbsenceAddUpdateResponse()
        {
            this.ObjectType = ObjectType.None;
        }
    }
}
