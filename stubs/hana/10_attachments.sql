-- Stand-in for an SAP Business One company database on HANA, over PostgreSQL: the attachment lines (ATC1) that the
-- attachment request reads, with one file in the attachments folder /tmp/crmfo-sbo-attachments (the file itself is
-- not part of the seed: the attachment request reads it from there). Loaded by load.sh.
SET search_path = "SBODEMOUS";

CREATE TABLE IF NOT EXISTS "ATC1" (
    "AbsEntry" integer,
    "Line" integer,
    "trgtPath" varchar(254),
    "FileName" varchar(254),
    "FileExt" varchar(8),
    "Date" timestamp,
    PRIMARY KEY ("AbsEntry", "Line")
);

INSERT INTO "ATC1" VALUES (1, 1, '/tmp/crmfo-sbo-attachments', 'Offer C20000', 'pdf', '2024-05-10') ON CONFLICT DO NOTHING;
