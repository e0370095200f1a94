/*
 * Maps a login code to SAP user, employee and sales person ids for one company database. A row in
 * the user-defined mapping table wins. Otherwise OUSR is joined with OHEM and matched by
 * DomainUser when the login carries a "DOMAIN\" prefix, or by USER_CODE when it does not. Blank
 * input, no matching row, or a user with no OHEM row give null. Errors in the mapping lookup are
 * logged and fall through to the standard lookup.
 */
using System;
using Common.Logging;
using Common.Model;
using SBO.DataAccess;
using Microsoft.Practices.ServiceLocation;

namespace ServerComponent.Worker.Control
{
    public class UserIdentificationController
    {
        private readonly IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;

        public UserIdentificationController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
        }

        internal UserIdentificationObject GetUserIdentificationObject(string database, string userCode)
        {
            if (string.IsNullOrWhiteSpace(database) || string.IsNullOrWhiteSpace(userCode))
            {
                return null;
            }

            // The override lookup uses the full login code, domain included, and compares it
            // case-insensitively.
            var overriddenUserMapping = GetOverriddenUserMapping(userCode, database);

            if (overriddenUserMapping != null)
            {
                return overriddenUserMapping;
            }

            var userIdentificationObject = new UserIdentificationObject();

            // Doubling "]" keeps the name inside the [..] identifier quotes, so "a]b" becomes
            // [a]]b].
            var escapedDatabase = database.Replace("]", "]]");

            var sqlBuilder = _sqlHelper.InitializeSqlBuilder();

            // ISNULL turns a null employee id or sales person on the joined OHEM row into 0.
            sqlBuilder.AppendFormat("SELECT T0.USERID AS UserId, ISNULL(T1.empID, 0) AS EmployeeId, ISnull(T1.salesPrson,0) AS SalesPersonId");
            sqlBuilder.AppendFormat("FROM [{0}].dbo.OUSR T0", escapedDatabase);
            sqlBuilder.AppendFormat("JOIN [{0}].dbo.OHEM T1 ON T1.userId = T0.USERID", escapedDatabase);

            // Must use username without domain here or logins with active directory will not match USER_CODE in SAP
            var loginWithoutDomain = StripDomain(userCode);

            if (!string.Equals(loginWithoutDomain, userCode, StringComparison.InvariantCultureIgnoreCase))
            {
                sqlBuilder.AppendFormat("WHERE UPPER(T0.DomainUser) = @LoginWithoutDomain");
            }
            else
            {
                sqlBuilder.AppendFormat("WHERE T0.USER_CODE = @UserCode");
            }

            var sql = sqlBuilder.ToString();

            var command = new DataLayerCommand(sql);

            // @UserCode is added in both branches, though only the USER_CODE filter refers to it.
            command.AddParameter("@UserCode", userCode);

            if (!string.Equals(loginWithoutDomain, userCode, StringComparison.InvariantCultureIgnoreCase))
            {
                // The value is uppercased to compare with UPPER(T0.DomainUser), which makes that
                // match case-insensitive.
                command.AddParameter("@LoginWithoutDomain", loginWithoutDomain.ToUpperInvariant());
            }

            using (var reader = _dataLayerInstance.GetRecord(command))
            {
                if (!reader.HasRow)
                {
                    return null;
                }

                // Despite the names, these hold the column values read by alias, not ordinals.
                var userIdOrdinal = reader.GetValueAsInteger("UserId");
                var employeeIdOrdinal = reader.GetValueAsInteger("EmployeeId");
                var salesPersonIdOrdinal = reader.GetValueAsInteger("SalesPersonId");

                userIdentificationObject.UserId = userIdOrdinal;
                userIdentificationObject.EmployeeId = employeeIdOrdinal;
                userIdentificationObject.SalesPersonId = salesPersonIdOrdinal;
            }

            return userIdentificationObject;
        }

        /// <summary>
        /// Returns null when no mapping row exists or when any exception occurs, which lets the
        /// caller fall back to the OUSR/OHEM lookup.
        /// </summary>
        private UserIdentificationObject GetOverriddenUserMapping(string userCode, string database)
        {
            try
            {
                var sqlBuilder = _sqlHelper.InitializeSqlBuilder();

                sqlBuilder.AppendFormat("SELECT");
                sqlBuilder.AppendFormat("U_{0},", "BOY_SAPSLP");
                sqlBuilder.AppendFormat("U_{0},", "BOY_SAPEMP");
                sqlBuilder.AppendFormat("U_{0}", "BOY_SAPUSER");
                sqlBuilder.AppendFormat("FROM [{0}].dbo.[@{1}]", database.Replace("]", "]]"), "BOY_F3_USERMAP");
                sqlBuilder.AppendFormat("WHERE UPPER(U_{0}) = UPPER(@LoginUserCode)", "BOY_LOGINCODE");

                var sql = sqlBuilder.ToString();

                var command = new DataLayerCommand(sql);

                command.AddParameter("@LoginUserCode", userCode);

                using (var reader = _dataLayerInstance.GetRecord(command))
                {
                    if (!reader.HasRow)
                    {
                        return null;
                    }

                    var employeeId = reader.GetValueAsInteger("U_BOY_SAPEMP");
                    var salesPersonId = reader.GetValueAsInteger("U_BOY_SAPSLP");

                    return new UserIdentificationObject(reader.GetValueAsInteger("U_BOY_SAPUSER"), employeeId, salesPersonId);
                }
            }
            catch (Exception e)
            {
                // The logger is fetched from the service locator when the error happens; the class
                // does not hold one.
                ServiceLocator.Current.GetInstance<ILogController>().LogMessage(e, LogEntryType.Error);
            }

            return null;
        }

        public string StripDomain(string username)
        {
            int idx = username.IndexOf('\\');
            if (idx == -1)
            {
                return username;
            }

            return username.Substring(idx + 1);
        }
    }
}
