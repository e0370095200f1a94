-- Stand-in for an SAP Business One company database on HANA, over PostgreSQL (company schema SBODEMOUS): the tables
-- of reports and settings: the program's own user tables for custom SQL reports (@BOY_41_FUNCTIONS) and MailChimp
-- (@BOY_18_CONFIG), and a user-defined table that a user-defined field takes its values from. Loaded by load.sh.
SET search_path = "SBODEMOUS";

CREATE TABLE IF NOT EXISTS "@BOY_41_FUNCTIONS" (
    "Code" varchar(50) PRIMARY KEY,
    "Name" varchar(100),
    "U_BOY_FUNC" varchar(8),
    "U_BOY_TIT" varchar(254),
    "U_BOY_SQL" text,
    "U_BOY_FOREX" varchar(254),
    "U_BOY_CL" integer,
    "U_BOY_SCL" varchar(1),
    "U_BOY_FIXCOLCNT" integer,
    "U_BOY_GRIDORCHART" integer,
    "U_BOY_SQL_LAYOUT" text,
    "U_BOY_REPGRP1" varchar(1), "U_BOY_REPGRP2" varchar(1), "U_BOY_REPGRP3" varchar(1), "U_BOY_REPGRP4" varchar(1),
    "U_BOY_REPGRP5" varchar(1), "U_BOY_REPGRP6" varchar(1), "U_BOY_REPGRP7" varchar(1), "U_BOY_REPGRP8" varchar(1),
    "U_BOY_REPGRP9" varchar(1), "U_BOY_REPGRP10" varchar(1)
);

CREATE TABLE IF NOT EXISTS "@BOY_18_CONFIG" (
    "Code" varchar(50) PRIMARY KEY,
    "Name" varchar(100),
    "U_BOY_18_APIKEY" varchar(254)
);

CREATE TABLE IF NOT EXISTS "@BOY_REGION" (
    "Code" varchar(50) PRIMARY KEY,
    "Name" varchar(100)
);

ALTER TABLE "OCRD" ADD COLUMN IF NOT EXISTS "U_BOY_REGION" varchar(50);

INSERT INTO "OUTB" VALUES ('BOY_41_FUNCTIONS', 'CRM: Universal functions', '0'), ('BOY_18_CONFIG', 'CRM: MailChimp', '0'),
                          ('BOY_REGION', 'Regions', '0')
ON CONFLICT DO NOTHING;

INSERT INTO "CUFD" ("TableID", "FieldID", "AliasID", "Descr", "TypeID", "EditType", "EditSize", "NotNull", "RTable")
VALUES ('@BOY_41_FUNCTIONS', 0, 'BOY_REPGRP1', 'Report group 1', 'A', NULL, 1, 'N', NULL),
       ('OCRD', 0, 'BOY_REGION', 'Region', 'A', NULL, 50, 'N', 'BOY_REGION')
ON CONFLICT DO NOTHING;

INSERT INTO "@BOY_41_FUNCTIONS" ("Code", "Name", "U_BOY_FUNC", "U_BOY_TIT", "U_BOY_SQL", "U_BOY_FOREX", "U_BOY_CL", "U_BOY_SCL",
                                 "U_BOY_FIXCOLCNT", "U_BOY_GRIDORCHART", "U_BOY_SQL_LAYOUT", "U_BOY_REPGRP1", "U_BOY_REPGRP2")
VALUES ('SQL001', 'Balance', '00000003', 'Customer balance',
        'SELECT T0.CardCode, T0.CardName, T0.Balance FROM OCRD T0 WHERE T0.CardCode = $[$5.0.0]', '3[SUM|CAP:Open balance]', 0, 'Y', 1, 0, '', 'Y', 'N'),
       ('SQL002', 'Customers', '00000003', NULL,
        'SELECT T0.CardCode, T0.CardName FROM OCRD T0 WHERE T0.CardType = ''C'' ORDER BY T0.CardCode', '', 0, 'N', 1, 1, '', 'N', 'Y'),
       ('SQL003', 'Asks', '00000003', 'Ask for a date', 'SELECT * FROM OCRD T0 WHERE T0.CreateDate > [%0]', '', 0, 'N', 1, 0, '', 'Y', 'Y'),
       ('FUN001', 'Open URL', '00000001', 'Not a report', NULL, '', 0, 'N', 1, 0, '', 'Y', 'Y')
ON CONFLICT DO NOTHING;

INSERT INTO "@BOY_18_CONFIG" VALUES ('1', '1', 'mc-0123456789abcdef-us5') ON CONFLICT DO NOTHING;

INSERT INTO "@BOY_REGION" VALUES ('N', 'North'), ('S', 'South'), ('W', 'West') ON CONFLICT DO NOTHING;

-- Tables of other areas that the dashboards read (documents, sales opportunities, service calls and their queues):
-- made here only where their own seed files have not, with the columns the dashboards use.
DO $$
DECLARE t text;
BEGIN
    FOREACH t IN ARRAY ARRAY['OQUT', 'ORDR', 'OINV', 'ORIN', 'OPQT', 'OPOR', 'OPCH', 'ORPC'] LOOP
        EXECUTE format('CREATE TABLE IF NOT EXISTS %I ("DocEntry" integer PRIMARY KEY)', t);
        EXECUTE format('ALTER TABLE %I ADD COLUMN IF NOT EXISTS "DocNum" integer, ADD COLUMN IF NOT EXISTS "ObjType" varchar(20),
            ADD COLUMN IF NOT EXISTS "CardCode" varchar(15), ADD COLUMN IF NOT EXISTS "CardName" varchar(100),
            ADD COLUMN IF NOT EXISTS "DocDate" timestamp, ADD COLUMN IF NOT EXISTS "DocDueDate" timestamp,
            ADD COLUMN IF NOT EXISTS "DocStatus" varchar(1) DEFAULT ''O'', ADD COLUMN IF NOT EXISTS "CANCELED" varchar(1) DEFAULT ''N'',
            ADD COLUMN IF NOT EXISTS "DocCur" varchar(3), ADD COLUMN IF NOT EXISTS "DocTotal" numeric(21,6) DEFAULT 0,
            ADD COLUMN IF NOT EXISTS "DocTotalFC" numeric(21,6) DEFAULT 0, ADD COLUMN IF NOT EXISTS "VatSum" numeric(21,6) DEFAULT 0,
            ADD COLUMN IF NOT EXISTS "DpmAmnt" numeric(21,6) DEFAULT 0, ADD COLUMN IF NOT EXISTS "TotalExpns" numeric(21,6) DEFAULT 0,
            ADD COLUMN IF NOT EXISTS "RoundDif" numeric(21,6) DEFAULT 0, ADD COLUMN IF NOT EXISTS "NumAtCard" varchar(100),
            ADD COLUMN IF NOT EXISTS "SlpCode" integer DEFAULT -1, ADD COLUMN IF NOT EXISTS "OwnerCode" integer,
            ADD COLUMN IF NOT EXISTS "UserSign" integer', t);
    END LOOP;
    FOREACH t IN ARRAY ARRAY['QUT1', 'INV1', 'PQT1', 'PCH1'] LOOP
        EXECUTE format('CREATE TABLE IF NOT EXISTS %I ("DocEntry" integer, "LineNum" integer, PRIMARY KEY ("DocEntry", "LineNum"))', t);
        EXECUTE format('ALTER TABLE %I ADD COLUMN IF NOT EXISTS "TargetType" integer DEFAULT -1', t);
    END LOOP;
END $$;

CREATE TABLE IF NOT EXISTS "OOPR" ("OpprId" integer PRIMARY KEY);
ALTER TABLE "OOPR" ADD COLUMN IF NOT EXISTS "CardCode" varchar(15), ADD COLUMN IF NOT EXISTS "CardName" varchar(100),
    ADD COLUMN IF NOT EXISTS "Name" varchar(100), ADD COLUMN IF NOT EXISTS "OpenDate" timestamp,
    ADD COLUMN IF NOT EXISTS "PredDate" timestamp, ADD COLUMN IF NOT EXISTS "CloseDate" timestamp,
    ADD COLUMN IF NOT EXISTS "MaxSumLoc" numeric(21,6), ADD COLUMN IF NOT EXISTS "CloPrcnt" numeric(21,6),
    ADD COLUMN IF NOT EXISTS "StepLast" integer, ADD COLUMN IF NOT EXISTS "Status" varchar(1) DEFAULT 'O',
    ADD COLUMN IF NOT EXISTS "SlpCode" integer, ADD COLUMN IF NOT EXISTS "Owner" integer, ADD COLUMN IF NOT EXISTS "UserSign" integer;

CREATE TABLE IF NOT EXISTS "OOST" ("Num" integer PRIMARY KEY);
ALTER TABLE "OOST" ADD COLUMN IF NOT EXISTS "Descript" varchar(30);

CREATE TABLE IF NOT EXISTS "OSCL" ("callID" integer PRIMARY KEY);
ALTER TABLE "OSCL" ADD COLUMN IF NOT EXISTS "DocNum" integer, ADD COLUMN IF NOT EXISTS "objType" varchar(20) DEFAULT '191',
    ADD COLUMN IF NOT EXISTS "customer" varchar(15), ADD COLUMN IF NOT EXISTS "custmrName" varchar(100),
    ADD COLUMN IF NOT EXISTS "subject" varchar(254), ADD COLUMN IF NOT EXISTS "createDate" timestamp,
    ADD COLUMN IF NOT EXISTS "status" integer, ADD COLUMN IF NOT EXISTS "priority" varchar(1),
    ADD COLUMN IF NOT EXISTS "assignee" integer, ADD COLUMN IF NOT EXISTS "isQueue" varchar(1) DEFAULT 'N',
    ADD COLUMN IF NOT EXISTS "Queue" varchar(20), ADD COLUMN IF NOT EXISTS "userSign" integer, ADD COLUMN IF NOT EXISTS "userSign2" integer,
    ADD COLUMN IF NOT EXISTS "respAssign" integer, ADD COLUMN IF NOT EXISTS "responder" integer;

CREATE TABLE IF NOT EXISTS "OQUE" ("queueID" varchar(20) PRIMARY KEY);
ALTER TABLE "OQUE" ADD COLUMN IF NOT EXISTS "manager" integer;

CREATE TABLE IF NOT EXISTS "QUE1" ("queueID" varchar(20), "member" integer, PRIMARY KEY ("queueID", "member"));
