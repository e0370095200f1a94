-- Stand-in for an SAP Business One company database on HANA, over PostgreSQL: the service-call tables of company
-- schema SBODEMOUS (OSCL, its lookups, solutions, queues, linked activities), the version table CINF and the
-- activity/calendar columns that 02_sbodemous.sql lacks, with a few rows. Loaded by load.sh after 02.

SET search_path = "SBODEMOUS";

-- Company version (SapVersionController: 920140 and later know OCLS.Active)
CREATE TABLE IF NOT EXISTS "CINF" (
    "Version" integer
);
INSERT INTO "CINF" ("Version") SELECT 1000190 WHERE NOT EXISTS (SELECT 1 FROM "CINF");

-- Domain logins (UserIdentificationController)
ALTER TABLE "OUSR" ADD COLUMN IF NOT EXISTS "DomainUser" varchar(254);

-- Service calls
CREATE TABLE IF NOT EXISTS "OSCL" (
    "callID" integer PRIMARY KEY,
    "DocNum" integer
);
ALTER TABLE "OSCL"
    ADD COLUMN IF NOT EXISTS "objType" integer DEFAULT 191,
    ADD COLUMN IF NOT EXISTS "Series" integer,
    ADD COLUMN IF NOT EXISTS "subject" varchar(254),
    ADD COLUMN IF NOT EXISTS "customer" varchar(15),
    ADD COLUMN IF NOT EXISTS "custmrName" varchar(100),
    ADD COLUMN IF NOT EXISTS "contctCode" integer,
    ADD COLUMN IF NOT EXISTS "status" integer,
    ADD COLUMN IF NOT EXISTS "priority" varchar(1) DEFAULT 'L',
    ADD COLUMN IF NOT EXISTS "origin" integer,
    ADD COLUMN IF NOT EXISTS "problemTyp" integer,
    ADD COLUMN IF NOT EXISTS "ProSubType" integer,
    ADD COLUMN IF NOT EXISTS "callType" integer,
    ADD COLUMN IF NOT EXISTS "assignee" integer,
    ADD COLUMN IF NOT EXISTS "technician" integer,
    ADD COLUMN IF NOT EXISTS "isQueue" varchar(1) DEFAULT 'N',
    ADD COLUMN IF NOT EXISTS "Queue" varchar(20),
    ADD COLUMN IF NOT EXISTS "respAssign" integer,
    ADD COLUMN IF NOT EXISTS "responder" integer,
    ADD COLUMN IF NOT EXISTS "descrption" text,
    ADD COLUMN IF NOT EXISTS "resolution" text,
    ADD COLUMN IF NOT EXISTS "createDate" timestamp,
    ADD COLUMN IF NOT EXISTS "closeDate" timestamp,
    ADD COLUMN IF NOT EXISTS "userSign" integer,
    ADD COLUMN IF NOT EXISTS "userSign2" integer;

CREATE TABLE IF NOT EXISTS "OSCS" (
    "statusID" integer PRIMARY KEY,
    "Name" varchar(30),
    "Descriptio" varchar(100)
);

CREATE TABLE IF NOT EXISTS "OSCT" (
    "callTypeID" integer PRIMARY KEY,
    "Name" varchar(30),
    "Descriptio" varchar(100)
);

CREATE TABLE IF NOT EXISTS "OSCP" (
    "prblmTypID" integer PRIMARY KEY,
    "Name" varchar(30),
    "Descriptio" varchar(100)
);

CREATE TABLE IF NOT EXISTS "OPST" (
    "ProSubTyId" integer PRIMARY KEY,
    "Name" varchar(30),
    "Descriptio" varchar(100)
);

CREATE TABLE IF NOT EXISTS "OSCO" (
    "originID" integer PRIMARY KEY,
    "Name" varchar(30),
    "Descriptio" varchar(100)
);

CREATE TABLE IF NOT EXISTS "OQUE" (
    "queueID" varchar(20) PRIMARY KEY,
    "descript" varchar(100),
    "manager" integer,
    "email" varchar(100),
    "inactive" varchar(1) DEFAULT 'N'
);

CREATE TABLE IF NOT EXISTS "QUE1" (
    "queueID" varchar(20),
    "member" integer,
    PRIMARY KEY ("queueID", "member")
);

-- Solutions (knowledge base), their statuses, and the solutions and activities of a call
CREATE TABLE IF NOT EXISTS "OSST" (
    "Number" integer PRIMARY KEY,
    "Descriptio" varchar(30)
);

CREATE TABLE IF NOT EXISTS "OSLT" (
    "SltCode" integer PRIMARY KEY,
    "ItemCode" varchar(50),
    "StatusNum" integer,
    "Owner" integer,
    "Subject" varchar(254),
    "Symptom" text,
    "Cause" text,
    "Descriptio" text,
    "CreateDate" timestamp
);

CREATE TABLE IF NOT EXISTS "SCL1" (
    "srvcCallID" integer,
    "line" integer,
    "solutionID" integer,
    PRIMARY KEY ("srvcCallID", "line")
);

CREATE TABLE IF NOT EXISTS "SCL5" (
    "SrvcCallId" integer,
    "Line" integer,
    "ClgID" integer,
    PRIMARY KEY ("SrvcCallId", "Line")
);

-- Rows
INSERT INTO "OSCS" VALUES (-3, 'Open', 'Open'), (-2, 'Pending', 'Pending'), (-1, 'Closed', 'Closed') ON CONFLICT DO NOTHING;
INSERT INTO "OSCT" VALUES (1, 'Repair', 'Repair'), (2, 'Installation', 'Installation') ON CONFLICT DO NOTHING;
INSERT INTO "OSCP" VALUES (1, 'Hardware', 'Hardware problem'), (2, 'Software', 'Software problem') ON CONFLICT DO NOTHING;
INSERT INTO "OPST" VALUES (1, 'Printer', 'Printer problem') ON CONFLICT DO NOTHING;
INSERT INTO "OSCO" VALUES (1, 'Phone', 'By phone'), (2, 'E-Mail', 'By e-mail') ON CONFLICT DO NOTHING;
INSERT INTO "OQUE" VALUES ('SUPPORT', 'Support desk', 1, 'support@oec.example', 'N'), ('OLD', 'Old queue', 1, NULL, 'Y') ON CONFLICT DO NOTHING;
INSERT INTO "QUE1" VALUES ('SUPPORT', 1) ON CONFLICT DO NOTHING;
INSERT INTO "OSST" VALUES (1, 'Internal'), (2, 'Publish') ON CONFLICT DO NOTHING;

INSERT INTO "OSLT" ("SltCode", "ItemCode", "StatusNum", "Owner", "Subject", "Symptom", "Cause", "Descriptio", "CreateDate")
VALUES (1, 'P10003', 2, 1, 'Printer jams', 'Paper jams on every page', 'Worn roller', 'Replace the feed roller', '2024-01-10'),
       (2, 'C00001', 1, 1, 'No display', 'Screen stays black', 'Loose cable', 'Reconnect the display cable', '2024-02-12')
ON CONFLICT DO NOTHING;

INSERT INTO "OSCL" ("callID", "DocNum", "Series", "subject", "customer", "custmrName", "contctCode", "status", "priority", "origin",
                    "problemTyp", "ProSubType", "callType", "assignee", "technician", "isQueue", "Queue", "descrption", "createDate", "userSign")
VALUES (1, 1, 3, 'Printer jams', 'C20000', 'Norm Thompson', 1, -3, 'H', 1, 1, 1, 1, 1, 2, 'N', NULL, 'The office printer jams.', '2024-05-02', 1),
       (2, 2, 3, 'Install software', 'C23900', 'Parameter Technology', 3, -1, 'L', 2, 2, NULL, 2, NULL, NULL, 'Y', 'SUPPORT', NULL, '2024-04-15', 1)
ON CONFLICT DO NOTHING;

INSERT INTO "SCL1" VALUES (1, 0, 1) ON CONFLICT DO NOTHING;
INSERT INTO "SCL5" VALUES (1, 0, 1) ON CONFLICT DO NOTHING;

-- An inactive activity subject and an absence of a former employee (both left out of the lookup lists)
INSERT INTO "OCLS" VALUES (3, 'Old subject', -1, 'N') ON CONFLICT DO NOTHING;
INSERT INTO "OHEM" ("empID", "lastName", "firstName", "termDate") VALUES (3, 'Former', 'Fred', '2023-12-31') ON CONFLICT DO NOTHING;
INSERT INTO "HEM1" VALUES (3, 1, '2023-06-01', '2023-06-30', 'Sabbatical', 1) ON CONFLICT DO NOTHING;
