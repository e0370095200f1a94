-- Stand-in for an SAP Business One company database on HANA, over PostgreSQL: the marketing documents (sales and
-- purchase quotations, orders, invoices, credit notes, deliveries, returns, goods receipts and returns, down payments,
-- purchase requests, their lines and addresses), production orders, projects, payments, items, exchange rates,
-- sales opportunities and their lookups, and the company version (CINF). Loaded by load.sh.
-- ObjType is an integer here (SAP's is text), as the program unions it with numeric object types.
SET search_path = "SBODEMOUS";

CREATE TABLE IF NOT EXISTS "CINF" ("Version" integer);
INSERT INTO "CINF" SELECT 1000190 WHERE NOT EXISTS (SELECT 1 FROM "CINF");

CREATE TABLE IF NOT EXISTS "OITM" (
    "ItemCode" varchar(50) PRIMARY KEY,
    "ItemName" varchar(200),
    "FrgnName" varchar(200),
    "ItmsGrpCod" integer,
    "ItemType" varchar(1) DEFAULT 'I',
    "InvntItem" varchar(1) DEFAULT 'Y',
    "SellItem" varchar(1) DEFAULT 'Y',
    "PrchseItem" varchar(1) DEFAULT 'Y',
    "OnHand" numeric(21,6) DEFAULT 0,
    "validFor" varchar(1) DEFAULT 'Y',
    "frozenFor" varchar(1) DEFAULT 'N'
);

CREATE TABLE IF NOT EXISTS "ORTT" (
    "RateDate" timestamp,
    "Currency" varchar(3),
    "Rate" numeric(21,6),
    PRIMARY KEY ("RateDate", "Currency")
);

-- Document headers (one shape for all)
CREATE TABLE IF NOT EXISTS "OQUT" (
    "DocEntry" integer PRIMARY KEY,
    "DocNum" integer,
    "ObjType" integer,
    "DocType" varchar(1) DEFAULT 'I',
    "CANCELED" varchar(1) DEFAULT 'N',
    "DocStatus" varchar(1) DEFAULT 'O',
    "CardCode" varchar(15),
    "CardName" varchar(100),
    "CntctCode" integer,
    "NumAtCard" varchar(100),
    "Series" integer,
    "DocDate" timestamp,
    "DocDueDate" timestamp,
    "TaxDate" timestamp,
    "CreateDate" timestamp,
    "UserSign" integer,
    "SlpCode" integer DEFAULT -1,
    "OwnerCode" integer,
    "Comments" varchar(254),
    "ShipToCode" varchar(50),
    "PayToCode" varchar(50),
    "GroupNum" integer DEFAULT -1,
    "Project" varchar(20),
    "DocCur" varchar(3),
    "CurSource" varchar(1) DEFAULT 'L',
    "DocRate" numeric(21,6) DEFAULT 1,
    "SysRate" numeric(21,6) DEFAULT 1,
    "DiscPrcnt" numeric(21,6) DEFAULT 0,
    "DiscSum" numeric(21,6) DEFAULT 0,
    "DiscSumFC" numeric(21,6) DEFAULT 0,
    "DiscSumSy" numeric(21,6) DEFAULT 0,
    "DocTotal" numeric(21,6) DEFAULT 0,
    "DocTotalFC" numeric(21,6) DEFAULT 0,
    "DocTotalSy" numeric(21,6) DEFAULT 0,
    "VatSum" numeric(21,6) DEFAULT 0,
    "VatSumFC" numeric(21,6) DEFAULT 0,
    "VatSumSy" numeric(21,6) DEFAULT 0,
    "DpmAmnt" numeric(21,6) DEFAULT 0,
    "TotalExpns" numeric(21,6) DEFAULT 0,
    "TotalExpFC" numeric(21,6) DEFAULT 0,
    "TotalExpSC" numeric(21,6) DEFAULT 0,
    "RoundDif" numeric(21,6) DEFAULT 0,
    "PaidSum" numeric(21,6) DEFAULT 0,
    "PaidSumFc" numeric(21,6) DEFAULT 0,
    "PaidSumSc" numeric(21,6) DEFAULT 0,
    "GrosProfit" numeric(21,6) DEFAULT 0,
    "GrosProfSy" numeric(21,6) DEFAULT 0
);

-- Document lines
CREATE TABLE IF NOT EXISTS "QUT1" (
    "DocEntry" integer,
    "LineNum" integer,
    "ItemCode" varchar(50),
    "Dscription" varchar(200),
    "Quantity" numeric(21,6) DEFAULT 0,
    "OpenQty" numeric(21,6) DEFAULT 0,
    "Price" numeric(21,6) DEFAULT 0,
    "PriceBefDi" numeric(21,6) DEFAULT 0,
    "DiscPrcnt" numeric(21,6) DEFAULT 0,
    "LineTotal" numeric(21,6) DEFAULT 0,
    "Currency" varchar(3),
    "Rate" numeric(21,6) DEFAULT 0,
    "VatGroup" varchar(8),
    "TaxCode" varchar(8),
    "VatPrcnt" numeric(21,6) DEFAULT 0,
    "WhsCode" varchar(8),
    "AcctCode" varchar(15),
    "SpecPrice" varchar(1) DEFAULT 'N',
    "Project" varchar(20),
    "ShipDate" timestamp,
    "LineStatus" varchar(1) DEFAULT 'O',
    "BaseRef" varchar(16),
    "BaseType" integer DEFAULT -1,
    "BaseEntry" integer,
    "BaseLine" integer,
    "TargetType" integer DEFAULT -1,
    PRIMARY KEY ("DocEntry", "LineNum")
);

-- Document addresses
CREATE TABLE IF NOT EXISTS "QUT12" (
    "DocEntry" integer PRIMARY KEY,
    "StreetS" varchar(100),
    "CityS" varchar(100),
    "ZipCodeS" varchar(20),
    "StateS" varchar(3),
    "CountryS" varchar(3),
    "StreetB" varchar(100),
    "CityB" varchar(100),
    "ZipCodeB" varchar(20),
    "StateB" varchar(3),
    "CountryB" varchar(3)
);

CREATE TABLE IF NOT EXISTS "ORDR" (LIKE "OQUT" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "ODLN" (LIKE "OQUT" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "OINV" (LIKE "OQUT" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "ORIN" (LIKE "OQUT" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "OPQT" (LIKE "OQUT" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "OPOR" (LIKE "OQUT" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "OPCH" (LIKE "OQUT" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "ORPC" (LIKE "OQUT" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "ORDN" (LIKE "OQUT" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "OPDN" (LIKE "OQUT" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "ORPD" (LIKE "OQUT" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "ODPI" (LIKE "OQUT" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "ODPO" (LIKE "OQUT" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "OPRQ" (LIKE "OQUT" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "RDR1" (LIKE "QUT1" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "DLN1" (LIKE "QUT1" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "INV1" (LIKE "QUT1" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "RIN1" (LIKE "QUT1" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "PQT1" (LIKE "QUT1" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "POR1" (LIKE "QUT1" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "PCH1" (LIKE "QUT1" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "RPC1" (LIKE "QUT1" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "RDN1" (LIKE "QUT1" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "PDN1" (LIKE "QUT1" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "RPD1" (LIKE "QUT1" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "DPI1" (LIKE "QUT1" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "DPO1" (LIKE "QUT1" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "PRQ1" (LIKE "QUT1" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "RDR12" (LIKE "QUT12" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "DLN12" (LIKE "QUT12" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "INV12" (LIKE "QUT12" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "RIN12" (LIKE "QUT12" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "PQT12" (LIKE "QUT12" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "POR12" (LIKE "QUT12" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "PCH12" (LIKE "QUT12" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "RPC12" (LIKE "QUT12" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "RDN12" (LIKE "QUT12" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "PDN12" (LIKE "QUT12" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "RPD12" (LIKE "QUT12" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "DPI12" (LIKE "QUT12" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "DPO12" (LIKE "QUT12" INCLUDING ALL);
CREATE TABLE IF NOT EXISTS "PRQ12" (LIKE "QUT12" INCLUDING ALL);

-- Production orders and projects (pick lists)
CREATE TABLE IF NOT EXISTS "OWOR" (
    "DocEntry" integer PRIMARY KEY,
    "DocNum" integer,
    "ItemCode" varchar(50),
    "Status" varchar(1) DEFAULT 'P',
    "DueDate" timestamp
);

CREATE TABLE IF NOT EXISTS "OPRJ" (
    "PrjCode" varchar(20) PRIMARY KEY,
    "PrjName" varchar(100),
    "Active" varchar(1) DEFAULT 'Y'
);

-- Incoming and outgoing payments
CREATE TABLE IF NOT EXISTS "ORCT" (
    "DocEntry" integer PRIMARY KEY,
    "DocNum" integer,
    "ObjType" integer,
    "CardCode" varchar(15),
    "CardName" varchar(100),
    "DocDate" timestamp,
    "CreateDate" timestamp,
    "UserSign" integer,
    "DocTotal" numeric(21,6) DEFAULT 0,
    "Comments" varchar(254),
    "Canceled" varchar(1) DEFAULT 'N'
);
CREATE TABLE IF NOT EXISTS "OVPM" (LIKE "ORCT" INCLUDING ALL);

-- Sales opportunities and their lookups
CREATE TABLE IF NOT EXISTS "OOPR" (
    "OpprId" integer PRIMARY KEY,
    "CardCode" varchar(15),
    "CardName" varchar(100),
    "CprCode" integer,
    "SlpCode" integer DEFAULT -1,
    "LastSlp" integer,
    "Owner" integer,
    "Name" varchar(100),
    "Status" varchar(1) DEFAULT 'O',
    "OpenDate" timestamp,
    "PredDate" timestamp,
    "CloseDate" timestamp,
    "CloPrcnt" numeric(21,6) DEFAULT 0,
    "StepLast" integer,
    "IntRate" integer,
    "PrcnProf" numeric(21,6) DEFAULT 0,
    "SumProfL" numeric(21,6) DEFAULT 0,
    "SumProfS" numeric(21,6) DEFAULT 0,
    "MaxSumLoc" numeric(21,6) DEFAULT 0,
    "MaxSumSys" numeric(21,6) DEFAULT 0,
    "ChnCrdCode" varchar(15),
    "ChnCrdName" varchar(100),
    "ChnCrdCon" integer,
    "PrjCode" varchar(20),
    "Memo" text,
    "Industry" integer,
    "Source" integer,
    "DocEntry" integer,
    "UserSign" integer
);

CREATE TABLE IF NOT EXISTS "OPR1" (
    "OpprId" integer,
    "Line" integer,
    "SlpCode" integer,
    "Step_Id" integer,
    "ClosePrcnt" numeric(21,6) DEFAULT 0,
    "MaxSumLoc" numeric(21,6) DEFAULT 0,
    "MaxSumSys" numeric(21,6) DEFAULT 0,
    "WtSumLoc" numeric(21,6) DEFAULT 0,
    "WtSumSys" numeric(21,6) DEFAULT 0,
    "OpenDate" timestamp,
    "CloseDate" timestamp,
    "Owner" integer,
    "ObjType" integer DEFAULT -1,
    "DocId" integer,
    "DocNumber" integer,
    "Memo" text,
    PRIMARY KEY ("OpprId", "Line")
);

CREATE TABLE IF NOT EXISTS "OPR4" (
    "OprId" integer,
    "Line" integer,
    "IntId" integer,
    "Prmry" varchar(1) DEFAULT 'N',
    PRIMARY KEY ("OprId", "Line")
);

CREATE TABLE IF NOT EXISTS "OOST" (
    "Num" integer PRIMARY KEY,
    "StepId" integer,
    "Descript" varchar(30),
    "CloPrcnt" numeric(21,6),
    "SalesStage" varchar(1) DEFAULT 'Y',
    "PurStage" varchar(1) DEFAULT 'N',
    "Canceled" varchar(1) DEFAULT 'N'
);

CREATE TABLE IF NOT EXISTS "OCMT" (
    "CompetId" integer PRIMARY KEY,
    "Name" varchar(50),
    "ThreatLevl" integer,
    "Memo" varchar(254)
);

CREATE TABLE IF NOT EXISTS "OOSR" ("Num" integer PRIMARY KEY, "Descript" varchar(30));
CREATE TABLE IF NOT EXISTS "OOIN" ("Num" integer PRIMARY KEY, "Descript" varchar(30));
CREATE TABLE IF NOT EXISTS "OOND" ("IndCode" integer PRIMARY KEY, "IndName" varchar(30), "IndDesc" varchar(50));

-- Rows: customer C20000 (quotations, an order, invoices this year and last, a credit note, a return, a payment,
-- opportunities), supplier V10000 (a purchase quotation, a purchase order, a payment), production orders and projects.
INSERT INTO "OITM" ("ItemCode", "ItemName", "OnHand")
VALUES ('A00001', 'IBM Infoprint 1312', 100), ('A00002', 'IBM Infoprint 1222', 40), ('A00003', 'HP Color Laser Jet 5', 12)
ON CONFLICT DO NOTHING;

INSERT INTO "ORTT" VALUES ('2024-05-02', 'EUR', 1.08), ('2024-05-03', 'EUR', 1.09) ON CONFLICT DO NOTHING;

INSERT INTO "OQUT" ("DocEntry", "DocNum", "ObjType", "DocStatus", "CardCode", "CardName", "CntctCode", "NumAtCard", "Series", "DocDate",
                    "DocDueDate", "TaxDate", "CreateDate", "UserSign", "SlpCode", "OwnerCode", "Comments", "ShipToCode", "PayToCode",
                    "DocCur", "DocTotal", "DocTotalSy", "VatSum", "VatSumSy", "GrosProfit", "GrosProfSy")
VALUES (1, 101, 23, 'O', 'C20000', 'Norm Thompson', 1, 'PO-4711', 1, '2024-05-05', '2024-06-05', '2024-05-05', '2024-05-05', 1, 1, 1,
        'Printers for the new office', 'Ship to', 'Bill to', '$', 1080, 1080, 80, 80, 400, 400),
       (2, 102, 23, 'C', 'C20000', 'Norm Thompson', 1, 'PO-4650', 1, '2024-03-15', '2024-04-15', '2024-03-15', '2024-03-15', 1, 1, 1,
        NULL, 'Ship to', 'Bill to', '$', 540, 540, 40, 40, 150, 150)
ON CONFLICT DO NOTHING;
INSERT INTO "QUT1" ("DocEntry", "LineNum", "ItemCode", "Dscription", "Quantity", "OpenQty", "Price", "PriceBefDi", "LineTotal", "Currency",
                    "Rate", "VatGroup", "VatPrcnt", "WhsCode", "AcctCode", "ShipDate", "TargetType")
VALUES (1, 0, 'A00001', 'IBM Infoprint 1312', 2, 2, 300, 300, 600, '$', 300, 'EX', 8, '01', '_SYS00000000001', '2024-06-05', 17),
       (1, 1, 'A00002', 'IBM Infoprint 1222', 1, 1, 400, 400, 400, '$', 400, 'EX', 8, '01', '_SYS00000000001', '2024-06-05', -1),
       (2, 0, 'A00002', 'IBM Infoprint 1222', 1, 0, 500, 500, 500, '$', 500, 'EX', 8, '01', '_SYS00000000001', '2024-04-15', -1)
ON CONFLICT DO NOTHING;
INSERT INTO "QUT12" VALUES (1, '5 Dock Street', 'Andover', '01810', 'MA', 'US', '3 Pickwick Road', 'Andover', '01810', 'MA', 'US')
ON CONFLICT DO NOTHING;

INSERT INTO "ORDR" ("DocEntry", "DocNum", "ObjType", "CardCode", "CardName", "NumAtCard", "DocDate", "DocDueDate", "CreateDate", "UserSign",
                    "SlpCode", "DocCur", "DocTotal", "VatSum")
VALUES (1, 201, 17, 'C20000', 'Norm Thompson', 'PO-4711', '2024-05-07', '2024-06-07', '2024-05-07', 1, 1, '$', 648, 48)
ON CONFLICT DO NOTHING;

INSERT INTO "OINV" ("DocEntry", "DocNum", "ObjType", "DocStatus", "CANCELED", "CardCode", "CardName", "NumAtCard", "DocDate", "DocDueDate",
                    "CreateDate", "UserSign", "SlpCode", "DocCur", "DocTotal", "VatSum")
VALUES (1, 301, 13, 'O', 'N', 'C20000', 'Norm Thompson', 'PO-4711', date_trunc('year', now()::timestamp), date_trunc('year', now()::timestamp) + interval '30 days',
        date_trunc('year', now()::timestamp), 1, 1, '$', 1080, 80),
       (2, 302, 13, 'C', 'N', 'C20000', 'Norm Thompson', 'PO-4712', date_trunc('month', now()::timestamp), date_trunc('month', now()::timestamp) + interval '30 days',
        date_trunc('month', now()::timestamp), 1, 1, '$', 540, 40),
       (3, 303, 13, 'C', 'Y', 'C20000', 'Norm Thompson', 'PO-4713', date_trunc('month', now()::timestamp), NULL,
        date_trunc('month', now()::timestamp), 1, 1, '$', 9999, 0),
       (4, 251, 13, 'C', 'N', 'C20000', 'Norm Thompson', 'PO-4400', date_trunc('year', now()::timestamp) - interval '1 year', NULL,
        date_trunc('year', now()::timestamp) - interval '1 year', 1, 1, '$', 216, 16)
ON CONFLICT DO NOTHING;
INSERT INTO "INV1" ("DocEntry", "LineNum", "ItemCode", "Dscription", "Quantity", "LineTotal", "TargetType")
VALUES (1, 0, 'A00001', 'IBM Infoprint 1312', 2, 600, 14), (1, 1, 'A00002', 'IBM Infoprint 1222', 1, 400, -1),
       (2, 0, 'A00002', 'IBM Infoprint 1222', 1, 500, -1), (3, 0, 'A00003', 'HP Color Laser Jet 5', 10, 9999, -1)
ON CONFLICT DO NOTHING;

INSERT INTO "ORIN" ("DocEntry", "DocNum", "ObjType", "CardCode", "CardName", "DocDate", "CreateDate", "UserSign", "DocCur", "DocTotal", "VatSum")
VALUES (1, 401, 14, 'C20000', 'Norm Thompson', date_trunc('year', now()::timestamp), date_trunc('year', now()::timestamp), 1, '$', 108, 8)
ON CONFLICT DO NOTHING;

INSERT INTO "ORDN" ("DocEntry", "DocNum", "ObjType", "CardCode", "CardName", "NumAtCard", "DocDate", "DocDueDate", "CreateDate", "UserSign",
                    "SlpCode", "DocCur", "DocTotal", "VatSum")
VALUES (1, 451, 16, 'C20000', 'Norm Thompson', 'PO-4711', '2024-05-20', '2024-05-20', '2024-05-20', 1, 1, '$', 324, 24)
ON CONFLICT DO NOTHING;
INSERT INTO "RDN1" ("DocEntry", "LineNum", "ItemCode", "Dscription", "Quantity", "Price", "PriceBefDi", "LineTotal", "Currency", "VatGroup",
                    "VatPrcnt", "WhsCode")
VALUES (1, 0, 'A00001', 'IBM Infoprint 1312', 1, 300, 300, 300, '$', 'EX', 8, '01') ON CONFLICT DO NOTHING;

INSERT INTO "OWOR" VALUES (1, 801, 'A00001', 'P', '2024-07-01'), (2, 802, 'A00003', 'R', '2024-06-15') ON CONFLICT DO NOTHING;
INSERT INTO "OPRJ" VALUES ('PRJ-OFFICE', 'New office fit-out', 'Y'), ('PRJ-2023', 'Warehouse move 2023', 'N') ON CONFLICT DO NOTHING;

INSERT INTO "OPQT" ("DocEntry", "DocNum", "ObjType", "DocStatus", "CardCode", "CardName", "CntctCode", "NumAtCard", "Series", "DocDate",
                    "DocDueDate", "TaxDate", "CreateDate", "UserSign", "SlpCode", "OwnerCode", "Comments", "DocCur", "DocTotal", "DocTotalSy",
                    "VatSum", "VatSumSy")
VALUES (1, 491, 540000006, 'O', 'V10000', 'Acme Associates', 4, 'RFQ-77', 1, '2024-04-02', '2024-04-09', '2024-04-02', '2024-04-02', 1, -1, 1,
        'Toner for the new printers', '$', 162, 162, 12, 12)
ON CONFLICT DO NOTHING;
INSERT INTO "PQT1" ("DocEntry", "LineNum", "ItemCode", "Dscription", "Quantity", "OpenQty", "Price", "PriceBefDi", "LineTotal", "Currency",
                    "Rate", "VatGroup", "VatPrcnt", "WhsCode", "AcctCode", "ShipDate", "TargetType")
VALUES (1, 0, 'A00003', 'HP Color Laser Jet 5', 1, 1, 150, 150, 150, '$', 150, 'EX', 8, '01', '_SYS00000000001', '2024-04-09', -1)
ON CONFLICT DO NOTHING;

INSERT INTO "OPOR" ("DocEntry", "DocNum", "ObjType", "CardCode", "CardName", "NumAtCard", "DocDate", "DocDueDate", "CreateDate", "UserSign",
                    "SlpCode", "DocCur", "DocTotal", "VatSum")
VALUES (1, 501, 22, 'V10000', 'Acme Associates', 'SO-889', '2024-04-10', '2024-04-30', '2024-04-10', 1, -1, '$', 324, 24)
ON CONFLICT DO NOTHING;

INSERT INTO "ORCT" ("DocEntry", "DocNum", "ObjType", "CardCode", "CardName", "DocDate", "CreateDate", "UserSign", "DocTotal", "Comments")
VALUES (1, 601, 24, 'C20000', 'Norm Thompson', '2024-05-08', '2024-05-08', 1, 500, 'Down payment PO-4711') ON CONFLICT DO NOTHING;
INSERT INTO "OVPM" ("DocEntry", "DocNum", "ObjType", "CardCode", "CardName", "DocDate", "CreateDate", "UserSign", "DocTotal", "Comments")
VALUES (1, 701, 46, 'V10000', 'Acme Associates', '2024-04-20', '2024-04-20', 1, 324, 'Payment SO-889') ON CONFLICT DO NOTHING;

INSERT INTO "OOPR" ("OpprId", "CardCode", "CardName", "CprCode", "SlpCode", "LastSlp", "Owner", "Name", "Status", "OpenDate", "PredDate", "CloseDate",
                    "CloPrcnt", "StepLast", "IntRate", "PrcnProf", "SumProfL", "SumProfS", "MaxSumLoc", "MaxSumSys", "Memo", "Industry",
                    "Source", "UserSign")
VALUES (1, 'C20000', 'Norm Thompson', 1, 1, 1, 1, 'Printer upgrade', 'O', '2024-04-01', '2024-06-30', NULL, 60, 2, 2, 20, 1000, 1000,
        5000, 5000, 'All floors', 1, 1, 1),
       (2, 'C20000', 'Norm Thompson', 2, 1, 1, 1, 'Service contract', 'W', '2024-02-10', '2024-03-31', '2024-03-20', 100, 3, 1, 25, 750, 750,
        3000, 3000, NULL, 1, 2, 1)
ON CONFLICT DO NOTHING;
INSERT INTO "OPR1" ("OpprId", "Line", "SlpCode", "Step_Id", "ClosePrcnt", "MaxSumLoc", "MaxSumSys", "WtSumLoc", "WtSumSys", "OpenDate",
                    "CloseDate", "Owner", "ObjType", "DocId", "DocNumber", "Memo")
VALUES (1, 0, 1, 1, 10, 5000, 5000, 500, 500, '2024-04-01', '2024-04-20', 1, -1, NULL, NULL, 'First call'),
       (1, 1, 1, 2, 60, 5000, 5000, 3000, 3000, '2024-04-20', '2024-06-30', 1, 23, 1, 101, 'Quotation sent'),
       (2, 0, 1, 3, 100, 3000, 3000, 3000, 3000, '2024-02-10', '2024-03-20', 1, -1, NULL, NULL, NULL)
ON CONFLICT DO NOTHING;
INSERT INTO "OPR4" VALUES (1, 0, 1, 'Y'), (1, 1, 2, 'N') ON CONFLICT DO NOTHING;

INSERT INTO "OOST" VALUES (1, 1, 'Lead', 10, 'Y', 'N', 'N'), (2, 2, 'Proposal', 60, 'Y', 'N', 'N'), (3, 3, 'Negotiation', 80, 'Y', 'N', 'N'),
                          (4, 4, 'Vendor review', 50, 'N', 'Y', 'N')
ON CONFLICT DO NOTHING;
INSERT INTO "OCMT" VALUES (1, 'Acme Printers', 2, 'Cheaper, slower service') ON CONFLICT DO NOTHING;
INSERT INTO "OOSR" VALUES (1, 'Trade show'), (2, 'Website') ON CONFLICT DO NOTHING;
INSERT INTO "OOIN" VALUES (1, 'Printers'), (2, 'Scanners') ON CONFLICT DO NOTHING;
INSERT INTO "OOND" VALUES (1, 'Retail', 'Retail trade'), (2, 'Manufacturing', 'Manufacturing') ON CONFLICT DO NOTHING;
