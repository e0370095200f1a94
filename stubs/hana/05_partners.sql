-- Stand-in for an SAP Business One company database on HANA, over PostgreSQL (company schema SBODEMOUS): what the
-- business-partner, contact, tracking, company-data and pick-list reads use beyond 02_sbodemous.sql: lookups
-- (currencies, payment terms, warehouses, accounts, taxes, ...), tracked emails, and a few rows. Loaded by load.sh.
SET search_path = "SBODEMOUS";

-- Documents, payments, service calls and opportunities that a sender's match counts and a tracked email links to:
-- made here only where their own seed files have not, with the columns these reads use.
DO $$
DECLARE t text;
BEGIN
    FOREACH t IN ARRAY ARRAY['OQUT', 'ORDR', 'OINV', 'OPQT', 'OPOR', 'OPCH', 'ORCT', 'OVPM'] LOOP
        EXECUTE format('CREATE TABLE IF NOT EXISTS %I ("DocEntry" integer PRIMARY KEY)', t);
        EXECUTE format('ALTER TABLE %I ADD COLUMN IF NOT EXISTS "DocNum" integer, ADD COLUMN IF NOT EXISTS "CardCode" varchar(15),
            ADD COLUMN IF NOT EXISTS "CardName" varchar(100), ADD COLUMN IF NOT EXISTS "DocStatus" varchar(1) DEFAULT ''O'',
            ADD COLUMN IF NOT EXISTS "DocDate" timestamp, ADD COLUMN IF NOT EXISTS "DocDueDate" timestamp,
            ADD COLUMN IF NOT EXISTS "NumAtCard" varchar(100)', t);
    END LOOP;
END $$;

CREATE TABLE IF NOT EXISTS "OSCL" ("callID" integer PRIMARY KEY);
ALTER TABLE "OSCL" ADD COLUMN IF NOT EXISTS "DocNum" integer, ADD COLUMN IF NOT EXISTS "customer" varchar(15),
    ADD COLUMN IF NOT EXISTS "status" integer;

CREATE TABLE IF NOT EXISTS "OOPR" ("OpprId" integer PRIMARY KEY);
ALTER TABLE "OOPR" ADD COLUMN IF NOT EXISTS "CardCode" varchar(15), ADD COLUMN IF NOT EXISTS "Status" varchar(1) DEFAULT 'O';

-- Tracked emails (their user table is in 02): Bill Levine's mail linked to activity 1, a mail without a link
INSERT INTO "@BOY_F3_TRACK" VALUES
    ('TRACK0000000000000000000000001', 'TRACK0000000000000000000000001', 'jim@oec.example', 'GUID-ORDER', '2024-05-02 09:30',
     'C20000', 1, 'bill.levine@normthompson.example', 'Re: New order', 'Please confirm the order.', '33', '1', '2024-05-02', 0),
    ('TRACK0000000000000000000000002', 'TRACK0000000000000000000000002', 'sales@oec.example', 'GUID-PRICES', '2024-04-20 14:00',
     'C20000', 2, 'mary.cole@normthompson.example', 'Price list', 'The price list is attached.', '0', '', '2024-04-20', 0)
ON CONFLICT DO NOTHING;

-- Company data and lookups
CREATE TABLE IF NOT EXISTS "OADP" ("AttachPath" varchar(254));
INSERT INTO "OADP" SELECT '/B1_SHF/Attachments/' WHERE NOT EXISTS (SELECT 1 FROM "OADP");
CREATE TABLE IF NOT EXISTS "CINF" ("Version" integer);
INSERT INTO "CINF" SELECT 1000190 WHERE NOT EXISTS (SELECT 1 FROM "CINF");
ALTER TABLE "OADM" ADD COLUMN IF NOT EXISTS "ActSep" varchar(1) DEFAULT '-';
ALTER TABLE "OUSR" ADD COLUMN IF NOT EXISTS "GROUPS" integer DEFAULT 0;

CREATE TABLE IF NOT EXISTS "OCRN" ("CurrCode" varchar(3) PRIMARY KEY, "CurrName" varchar(20));
INSERT INTO "OCRN" VALUES ('$', 'US Dollar'), ('EUR', 'Euro') ON CONFLICT DO NOTHING;

CREATE TABLE IF NOT EXISTS "OCTG" ("GroupNum" integer PRIMARY KEY, "PymntGroup" varchar(100));
INSERT INTO "OCTG" VALUES (-1, 'Cash Basic'), (1, 'Net 30') ON CONFLICT DO NOTHING;

CREATE TABLE IF NOT EXISTS "OWHS" ("WhsCode" varchar(8) PRIMARY KEY, "WhsName" varchar(100));
INSERT INTO "OWHS" VALUES ('01', 'General Warehouse') ON CONFLICT DO NOTHING;

CREATE TABLE IF NOT EXISTS "OACT" ("AcctCode" varchar(15) PRIMARY KEY);
ALTER TABLE "OACT" ADD COLUMN IF NOT EXISTS "AcctName" varchar(100), ADD COLUMN IF NOT EXISTS "GroupMask" integer,
    ADD COLUMN IF NOT EXISTS "Postable" varchar(1) DEFAULT 'Y', ADD COLUMN IF NOT EXISTS "Segment_0" varchar(50),
    ADD COLUMN IF NOT EXISTS "Segment_1" varchar(50), ADD COLUMN IF NOT EXISTS "Segment_2" varchar(50),
    ADD COLUMN IF NOT EXISTS "Segment_3" varchar(50), ADD COLUMN IF NOT EXISTS "Segment_4" varchar(50),
    ADD COLUMN IF NOT EXISTS "Segment_5" varchar(50), ADD COLUMN IF NOT EXISTS "Segment_6" varchar(50),
    ADD COLUMN IF NOT EXISTS "Segment_7" varchar(50), ADD COLUMN IF NOT EXISTS "Segment_8" varchar(50),
    ADD COLUMN IF NOT EXISTS "Segment_9" varchar(50);
INSERT INTO "OACT" ("AcctCode", "AcctName", "GroupMask", "Segment_0") VALUES ('_SYS00000000001', 'Sales Revenues', 4, '410000')
ON CONFLICT DO NOTHING;

CREATE TABLE IF NOT EXISTS "OVTG" ("Code" varchar(8) PRIMARY KEY);
ALTER TABLE "OVTG" ADD COLUMN IF NOT EXISTS "Name" varchar(100), ADD COLUMN IF NOT EXISTS "Rate" numeric(19,6),
    ADD COLUMN IF NOT EXISTS "Category" varchar(1), ADD COLUMN IF NOT EXISTS "Inactive" varchar(1) DEFAULT 'N';
CREATE TABLE IF NOT EXISTS "OSTC" ("Code" varchar(8) PRIMARY KEY);
ALTER TABLE "OSTC" ADD COLUMN IF NOT EXISTS "Name" varchar(100), ADD COLUMN IF NOT EXISTS "Rate" numeric(19,6),
    ADD COLUMN IF NOT EXISTS "ValidForAR" varchar(1) DEFAULT 'Y', ADD COLUMN IF NOT EXISTS "ValidForAP" varchar(1) DEFAULT 'Y',
    ADD COLUMN IF NOT EXISTS "Lock" varchar(1) DEFAULT 'N';
INSERT INTO "OSTC" ("Code", "Name", "Rate") VALUES ('NY', 'New York sales tax', 8.875) ON CONFLICT DO NOTHING;

-- Sales opportunity lookups
CREATE TABLE IF NOT EXISTS "OOIR" ("Num" integer PRIMARY KEY, "Descript" varchar(30), "SortOrder" integer);
INSERT INTO "OOIR" VALUES (1, 'High', 1), (2, 'Low', 2) ON CONFLICT DO NOTHING;
CREATE TABLE IF NOT EXISTS "OOST" ("Num" integer PRIMARY KEY);
ALTER TABLE "OOST" ADD COLUMN IF NOT EXISTS "Descript" varchar(30), ADD COLUMN IF NOT EXISTS "StepId" integer,
    ADD COLUMN IF NOT EXISTS "CloPrcnt" numeric(19,6), ADD COLUMN IF NOT EXISTS "SalesStage" varchar(1) DEFAULT 'Y',
    ADD COLUMN IF NOT EXISTS "PurStage" varchar(1) DEFAULT 'Y', ADD COLUMN IF NOT EXISTS "Canceled" varchar(1) DEFAULT 'N';
CREATE TABLE IF NOT EXISTS "OOSR" ("Num" integer PRIMARY KEY, "Descript" varchar(30));
CREATE TABLE IF NOT EXISTS "OOND" ("IndCode" integer PRIMARY KEY, "IndName" varchar(30));
CREATE TABLE IF NOT EXISTS "OOIN" ("Num" integer PRIMARY KEY, "Descript" varchar(30));

-- Business-partner properties' groups and employees' roles
CREATE TABLE IF NOT EXISTS "OCQG" ("GroupCode" integer PRIMARY KEY, "GroupName" varchar(100));
INSERT INTO "OCQG" VALUES (1, 'Key account'), (2, 'Newsletter') ON CONFLICT DO NOTHING;
CREATE TABLE IF NOT EXISTS "HEM6" ("empID" integer, "line" integer, "roleID" integer, PRIMARY KEY ("empID", "line"));
INSERT INTO "HEM6" VALUES (1, 0, -2) ON CONFLICT DO NOTHING;
