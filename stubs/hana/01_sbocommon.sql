-- Stand-in for an SAP Business One database on HANA, over PostgreSQL: schema SBOCOMMON with the company list
-- (SRGC, read through the procedure TMSP_GETCOMPLIST, here a set-returning function that the Sap.Data.Hana
-- stand-in calls for CALL) and the version (SINF). Names quoted as SAP spells them. Loaded by load.sh.

DROP SCHEMA IF EXISTS "SBOCOMMON" CASCADE;
CREATE SCHEMA "SBOCOMMON";

CREATE TABLE "SBOCOMMON"."SRGC" (
    "dbName" varchar(100) PRIMARY KEY,
    "cmpName" varchar(100),
    "versStr" varchar(20),
    "dbUser" varchar(100),
    "loc" integer
);

INSERT INTO "SBOCOMMON"."SRGC" VALUES ('SBODEMOUS', 'OEC Computers US', '1000190', 'SYSTEM', 8);

CREATE TABLE "SBOCOMMON"."SINF" (
    "Version" integer
);

INSERT INTO "SBOCOMMON"."SINF" VALUES (1000190);

CREATE FUNCTION "SBOCOMMON"."TMSP_GETCOMPLIST"()
    RETURNS TABLE ("dbName" varchar, "cmpName" varchar, "versStr" varchar, "dbUser" varchar, "loc" integer)
    LANGUAGE sql STABLE
    AS 'SELECT "dbName", "cmpName", "versStr", "dbUser", "loc" FROM "SBOCOMMON"."SRGC" ORDER BY "dbName"';
