SET search_path = "SBODEMOUS";
-- Stand-in for an SAP Business One company on HANA: what the DI API (SAPbobsCOM stand-in) reads from the company
-- database for numbering series: business-partner series per card type (NNM1.DocSubType C customer, S vendor),
-- their series group, and each object's default series (ONNM).

ALTER TABLE "NNM1" ADD COLUMN IF NOT EXISTS "GroupCode" integer DEFAULT 1;
UPDATE "NNM1" SET "DocSubType" = 'C' WHERE "ObjectCode" = '2' AND "Series" IN (1, 2);

INSERT INTO "NNM1" ("ObjectCode", "Series", "SeriesName", "InitialNum", "NextNumber", "LastNum", "BeginStr", "EndStr", "NumSize", "IsManual", "DocSubType")
VALUES ('2', 4, 'Vend', 70000, 70012, 79999, 'V', NULL, 6, 'N', 'S')
ON CONFLICT DO NOTHING;

-- A customer series of series group 2 (see 11_permissions.sql)
INSERT INTO "NNM1" ("ObjectCode", "Series", "SeriesName", "InitialNum", "NextNumber", "LastNum", "BeginStr", "EndStr", "NumSize", "IsManual", "DocSubType", "GroupCode")
VALUES ('2', 5, 'KeyAcc', 40000, 40000, 49999, 'K', NULL, 6, 'N', 'C', 2)
ON CONFLICT DO NOTHING;

CREATE TABLE IF NOT EXISTS "ONNM" (
    "ObjectCode" varchar(20),
    "DocSubType" varchar(2) DEFAULT '--',
    "AutoKey" integer,
    "DfltSeries" integer,
    PRIMARY KEY ("ObjectCode", "DocSubType")
);

INSERT INTO "ONNM" ("ObjectCode", "DocSubType", "AutoKey", "DfltSeries")
VALUES ('2', 'C', 30000, 2), ('2', 'S', 70012, 4), ('191', '--', 1, 3)
ON CONFLICT DO NOTHING;
