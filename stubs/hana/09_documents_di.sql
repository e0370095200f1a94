-- Stand-in for an SAP Business One company database on HANA, over PostgreSQL: item prices (price lists ITM1, the
-- business partners' price list OCRD.ListNum and special prices OSPP, read by the SAPbobsCOM stand-in's GetItemPrice)
-- and the default warehouses and tax group that a special-price request reads. Loaded by load.sh.
SET search_path = "SBODEMOUS";

ALTER TABLE "OITM" ADD COLUMN IF NOT EXISTS "DfltWH" varchar(8);
ALTER TABLE "OADM" ADD COLUMN IF NOT EXISTS "DfltWhs" varchar(8) DEFAULT '01';
ALTER TABLE "OCRD" ADD COLUMN IF NOT EXISTS "ListNum" integer DEFAULT 1;

CREATE TABLE IF NOT EXISTS "ITM1" (
    "ItemCode" varchar(50),
    "PriceList" integer,
    "Price" numeric(21,6),
    "Currency" varchar(3),
    PRIMARY KEY ("ItemCode", "PriceList")
);

CREATE TABLE IF NOT EXISTS "OSPP" (
    "ItemCode" varchar(50),
    "CardCode" varchar(15),
    "Price" numeric(21,6),
    "Currency" varchar(3),
    "Discount" numeric(21,6),
    "ListNum" integer,
    PRIMARY KEY ("ItemCode", "CardCode")
);

INSERT INTO "ITM1" VALUES ('A00001', 1, 400, '$'), ('A00002', 1, 300, '$'), ('A00002', 2, 280, '$') ON CONFLICT DO NOTHING;
INSERT INTO "OSPP" VALUES ('A00002', 'C20000', 270, '$', 10, 1) ON CONFLICT DO NOTHING;

UPDATE "OITM" SET "DfltWH" = '02' WHERE "ItemCode" = 'A00002' AND "DfltWH" IS NULL;
UPDATE "OCRD" SET "ECVatGroup" = 'O1' WHERE "CardCode" = 'C20000' AND "ECVatGroup" IS NULL;
