-- Stand-in for an SAP Business One company database on HANA, over PostgreSQL: company schema SBODEMOUS with the
-- SAP tables and columns that the program's queries use (a start: business partners, contact persons, users,
-- employees, activities, their lookups, numbering series, user-defined fields and the program's own user tables),
-- names quoted as SAP spells them, and a few rows. Loaded by load.sh.

DROP SCHEMA IF EXISTS "SBODEMOUS" CASCADE;
CREATE SCHEMA "SBODEMOUS";
SET search_path = "SBODEMOUS";

-- Company details
CREATE TABLE "OADM" (
    "CompnyName" varchar(100),
    "CompnyAddr" varchar(254),
    "Country" varchar(3),
    "MainCurncy" varchar(3),
    "SysCurrncy" varchar(3),
    "AttachPath" varchar(254)
);

CREATE TABLE "ADM1" (
    "Street" varchar(100),
    "Block" varchar(100),
    "Building" varchar(100),
    "City" varchar(100),
    "County" varchar(100),
    "State" varchar(3),
    "ZipCode" varchar(20),
    "Country" varchar(3)
);

-- Countries and states
CREATE TABLE "OCRY" (
    "Code" varchar(3) PRIMARY KEY,
    "Name" varchar(100)
);

CREATE TABLE "OCST" (
    "Code" varchar(3),
    "Country" varchar(3),
    "Name" varchar(100),
    PRIMARY KEY ("Code", "Country")
);

-- Users, employees, sales employees
CREATE TABLE "OUSR" (
    "INTERNAL_K" integer PRIMARY KEY,
    "USERID" integer,
    "USER_CODE" varchar(25),
    "U_NAME" varchar(155),
    "E_Mail" varchar(100),
    "SUPERUSER" varchar(1) DEFAULT 'N',
    "Locked" varchar(1) DEFAULT 'N',
    "Department" integer,
    "Branch" integer
);

CREATE TABLE "OSLP" (
    "SlpCode" integer PRIMARY KEY,
    "SlpName" varchar(155),
    "Memo" varchar(50),
    "Email" varchar(100),
    "Active" varchar(1) DEFAULT 'Y'
);

CREATE TABLE "OHEM" (
    "empID" integer PRIMARY KEY,
    "lastName" varchar(50),
    "firstName" varchar(50),
    "middleName" varchar(50),
    "email" varchar(100),
    "mobile" varchar(50),
    "officeTel" varchar(20),
    "userId" integer,
    "salesPrson" integer,
    "manager" integer,
    "queueID" varchar(20),
    "termDate" timestamp,
    "Active" varchar(1) DEFAULT 'Y'
);

CREATE TABLE "HEM1" (
    "empID" integer,
    "line" integer,
    "fromDate" timestamp,
    "toDate" timestamp,
    "reason" varchar(100),
    "cnfrmrNum" integer,
    PRIMARY KEY ("empID", "line")
);

-- Business partners
CREATE TABLE "OCRG" (
    "GroupCode" integer PRIMARY KEY,
    "GroupName" varchar(100),
    "GroupType" varchar(1)
);

CREATE TABLE "OCRD" (
    "CardCode" varchar(15) PRIMARY KEY,
    "CardName" varchar(100),
    "CardType" varchar(1),
    "GroupCode" integer,
    "Address" varchar(100),
    "ZipCode" varchar(20),
    "City" varchar(100),
    "State1" varchar(3),
    "Country" varchar(3),
    "MailAddres" varchar(100),
    "Phone1" varchar(20),
    "Phone2" varchar(20),
    "Fax" varchar(20),
    "Cellular" varchar(50),
    "E_Mail" varchar(100),
    "IntrntSite" varchar(100),
    "CntctPrsn" varchar(90),
    "Notes" varchar(100),
    "Free_Text" text,
    "Balance" numeric(21,6) DEFAULT 0,
    "BalanceFC" numeric(21,6) DEFAULT 0,
    "Currency" varchar(3),
    "LicTradNum" varchar(32),
    "SlpCode" integer DEFAULT -1,
    "OwnerCode" integer,
    "IndustryC" integer,
    "GroupNum" integer,
    "Discount" numeric(21,6) DEFAULT 0,
    "ProjectCod" varchar(20),
    "ECVatGroup" varchar(8),
    "Series" integer,
    "BillToDef" varchar(50),
    "ShipToDef" varchar(50),
    "validFor" varchar(1) DEFAULT 'Y',
    "frozenFor" varchar(1) DEFAULT 'N',
    "CreateDate" timestamp,
    "UpdateDate" timestamp,
    "QryGroup1" varchar(1) DEFAULT 'N',
    "QryGroup2" varchar(1) DEFAULT 'N',
    "QryGroup3" varchar(1) DEFAULT 'N',
    "QryGroup4" varchar(1) DEFAULT 'N',
    "QryGroup5" varchar(1) DEFAULT 'N',
    "QryGroup6" varchar(1) DEFAULT 'N',
    "QryGroup7" varchar(1) DEFAULT 'N',
    "QryGroup8" varchar(1) DEFAULT 'N',
    "QryGroup9" varchar(1) DEFAULT 'N',
    "QryGroup10" varchar(1) DEFAULT 'N',
    "QryGroup11" varchar(1) DEFAULT 'N',
    "QryGroup12" varchar(1) DEFAULT 'N',
    "QryGroup13" varchar(1) DEFAULT 'N',
    "QryGroup14" varchar(1) DEFAULT 'N',
    "QryGroup15" varchar(1) DEFAULT 'N',
    "QryGroup16" varchar(1) DEFAULT 'N',
    "QryGroup17" varchar(1) DEFAULT 'N',
    "QryGroup18" varchar(1) DEFAULT 'N',
    "QryGroup19" varchar(1) DEFAULT 'N',
    "QryGroup20" varchar(1) DEFAULT 'N',
    "QryGroup21" varchar(1) DEFAULT 'N',
    "QryGroup22" varchar(1) DEFAULT 'N',
    "QryGroup23" varchar(1) DEFAULT 'N',
    "QryGroup24" varchar(1) DEFAULT 'N',
    "QryGroup25" varchar(1) DEFAULT 'N',
    "QryGroup26" varchar(1) DEFAULT 'N',
    "QryGroup27" varchar(1) DEFAULT 'N',
    "QryGroup28" varchar(1) DEFAULT 'N',
    "QryGroup29" varchar(1) DEFAULT 'N',
    "QryGroup30" varchar(1) DEFAULT 'N',
    "QryGroup31" varchar(1) DEFAULT 'N',
    "QryGroup32" varchar(1) DEFAULT 'N',
    "QryGroup33" varchar(1) DEFAULT 'N',
    "QryGroup34" varchar(1) DEFAULT 'N',
    "QryGroup35" varchar(1) DEFAULT 'N',
    "QryGroup36" varchar(1) DEFAULT 'N',
    "QryGroup37" varchar(1) DEFAULT 'N',
    "QryGroup38" varchar(1) DEFAULT 'N',
    "QryGroup39" varchar(1) DEFAULT 'N',
    "QryGroup40" varchar(1) DEFAULT 'N',
    "QryGroup41" varchar(1) DEFAULT 'N',
    "QryGroup42" varchar(1) DEFAULT 'N',
    "QryGroup43" varchar(1) DEFAULT 'N',
    "QryGroup44" varchar(1) DEFAULT 'N',
    "QryGroup45" varchar(1) DEFAULT 'N',
    "QryGroup46" varchar(1) DEFAULT 'N',
    "QryGroup47" varchar(1) DEFAULT 'N',
    "QryGroup48" varchar(1) DEFAULT 'N',
    "QryGroup49" varchar(1) DEFAULT 'N',
    "QryGroup50" varchar(1) DEFAULT 'N',
    "QryGroup51" varchar(1) DEFAULT 'N',
    "QryGroup52" varchar(1) DEFAULT 'N',
    "QryGroup53" varchar(1) DEFAULT 'N',
    "QryGroup54" varchar(1) DEFAULT 'N',
    "QryGroup55" varchar(1) DEFAULT 'N',
    "QryGroup56" varchar(1) DEFAULT 'N',
    "QryGroup57" varchar(1) DEFAULT 'N',
    "QryGroup58" varchar(1) DEFAULT 'N',
    "QryGroup59" varchar(1) DEFAULT 'N',
    "QryGroup60" varchar(1) DEFAULT 'N',
    "QryGroup61" varchar(1) DEFAULT 'N',
    "QryGroup62" varchar(1) DEFAULT 'N',
    "QryGroup63" varchar(1) DEFAULT 'N',
    "QryGroup64" varchar(1) DEFAULT 'N'
);

CREATE TABLE "CRD1" (
    "Address" varchar(50),
    "CardCode" varchar(15),
    "AdresType" varchar(1),
    "Street" varchar(100),
    "Block" varchar(100),
    "Building" varchar(100),
    "ZipCode" varchar(20),
    "City" varchar(100),
    "County" varchar(100),
    "State" varchar(3),
    "Country" varchar(3),
    "TaxCode" varchar(8),
    "LineNum" integer,
    PRIMARY KEY ("Address", "CardCode", "AdresType")
);

CREATE TABLE "OCPR" (
    "CntctCode" integer PRIMARY KEY,
    "CardCode" varchar(15),
    "Name" varchar(50),
    "FirstName" varchar(50),
    "MiddleName" varchar(50),
    "LastName" varchar(50),
    "Title" varchar(10),
    "Position" varchar(90),
    "Address" varchar(100),
    "Tel1" varchar(20),
    "Tel2" varchar(20),
    "Cellolar" varchar(50),
    "Fax" varchar(20),
    "E_MailL" varchar(100),
    "Gender" varchar(1) DEFAULT 'E',
    "Notes1" varchar(100),
    "Active" varchar(1) DEFAULT 'Y'
);

-- Activities and their lookups
CREATE TABLE "OCLT" (
    "Code" integer PRIMARY KEY,
    "Name" varchar(30),
    "Active" varchar(1) DEFAULT 'Y'
);

CREATE TABLE "OCLS" (
    "Code" integer PRIMARY KEY,
    "Name" varchar(30),
    "Type" integer,
    "Active" varchar(1) DEFAULT 'Y'
);

CREATE TABLE "OCLG" (
    "ClgCode" integer PRIMARY KEY,
    "CardCode" varchar(15),
    "Notes" text,
    "CntctDate" timestamp,
    "CntctTime" integer,
    "Recontact" timestamp,
    "Closed" varchar(1) DEFAULT 'N',
    "CloseDate" timestamp,
    "ContactPer" varchar(50),
    "Tel" varchar(20),
    "CntctSbjct" integer,
    "CntctType" integer,
    "CntctCode" integer,
    "AttendUser" integer,
    "AttendEmpl" integer,
    "UserSign" integer,
    "SlpCode" integer,
    "Action" varchar(1),
    "Details" varchar(100),
    "Location" integer,
    "BeginTime" integer,
    "ENDTime" integer,
    "endDate" timestamp,
    "Duration" numeric(21,6),
    "DurType" varchar(1),
    "Priority" varchar(1) DEFAULT '1',
    "Reminder" varchar(1) DEFAULT 'N',
    "RemQty" numeric(21,6),
    "RemType" varchar(1),
    "DocType" varchar(20),
    "DocNum" varchar(11),
    "DocEntry" varchar(11),
    "OprId" integer,
    "OprLine" integer,
    "AtcEntry" integer,
    "parentType" varchar(20),
    "parentId" integer,
    "prevActvty" integer,
    "status" integer,
    "personal" varchar(1) DEFAULT 'N',
    "inactive" varchar(1) DEFAULT 'N',
    "tentative" varchar(1) DEFAULT 'N',
    "RecurPat" varchar(1) DEFAULT 'N',
    "EndType" varchar(1),
    "SeStartDat" timestamp,
    "SeEndDat" timestamp,
    "MaxOccur" integer,
    "Interval" integer,
    "Sunday" varchar(1) DEFAULT 'N',
    "Monday" varchar(1) DEFAULT 'N',
    "Tuesday" varchar(1) DEFAULT 'N',
    "Wednesday" varchar(1) DEFAULT 'N',
    "Thursday" varchar(1) DEFAULT 'N',
    "Friday" varchar(1) DEFAULT 'N',
    "Saturday" varchar(1) DEFAULT 'N',
    "SubOption" varchar(1),
    "DayInMonth" integer,
    "Month" integer,
    "DayOfWeek" integer,
    "Week" integer,
    "AddrName" varchar(50),
    "AddrType" varchar(1),
    "street" varchar(100),
    "city" varchar(100),
    "room" varchar(50),
    "state" varchar(3),
    "country" varchar(3),
    "CreateDate" timestamp,
    "U_BOY_LASTUPDATE" timestamp,
    "U_BOY_OUTLOOKID" varchar(254)
);

-- Numbering series
CREATE TABLE "NNM1" (
    "ObjectCode" varchar(20),
    "Series" integer PRIMARY KEY,
    "SeriesName" varchar(8),
    "InitialNum" integer,
    "NextNumber" integer,
    "LastNum" integer,
    "BeginStr" varchar(20),
    "EndStr" varchar(20),
    "NumSize" integer,
    "IsManual" varchar(1) DEFAULT 'N',
    "Locked" varchar(1) DEFAULT 'N',
    "DocSubType" varchar(2) DEFAULT '--'
);

-- User-defined tables and fields
CREATE TABLE "OUTB" (
    "TableName" varchar(20) PRIMARY KEY,
    "Descr" varchar(30),
    "ObjectType" varchar(1)
);

CREATE TABLE "CUFD" (
    "TableID" varchar(20),
    "FieldID" integer,
    "AliasID" varchar(50),
    "Descr" varchar(80),
    "TypeID" varchar(1),
    "EditType" varchar(1),
    "EditSize" integer,
    "Dflt" varchar(254),
    "NotNull" varchar(1) DEFAULT 'N',
    "RTable" varchar(20),
    PRIMARY KEY ("TableID", "FieldID")
);

CREATE TABLE "UFD1" (
    "TableID" varchar(20),
    "FieldID" integer,
    "IndexID" integer,
    "FldValue" varchar(254),
    "Descr" varchar(254),
    PRIMARY KEY ("TableID", "FieldID", "IndexID")
);

CREATE TABLE "@BOY_F3_TRACK" (
    "Code" varchar(50) PRIMARY KEY,
    "Name" varchar(100),
    "U_BOY_USEREMAIL" varchar(254),
    "U_BOY_EMAILGUID" varchar(254),
    "U_BOY_RECIEVED" timestamp,
    "U_BOY_BPCODE" varchar(15),
    "U_BOY_CONTCODE" integer,
    "U_BOY_CONTEMAIL" varchar(254),
    "U_BOY_SUBJECT" text,
    "U_BOY_BODY" text,
    "U_BOY_LINKEDOJBT" varchar(254),
    "U_BOY_LINKEDKEY" varchar(254),
    "U_BOY_TRACKEDDATE" timestamp,
    "U_BOY_ACTIVITY" integer
);

CREATE TABLE "@BOY_F3_USERMAP" (
    "Code" varchar(50) PRIMARY KEY,
    "Name" varchar(100),
    "U_BOY_LOGINCODE" varchar(254),
    "U_BOY_SAPUSER" integer,
    "U_BOY_SAPEMP" integer,
    "U_BOY_SAPSLP" integer
);

-- Rows
INSERT INTO "OADM" VALUES ('OEC Computers US', '1000 Main Street', 'US', '$', '$', '/B1_SHF/Attachments/');
INSERT INTO "ADM1" VALUES ('1000 Main Street', '', '', 'New York', '', 'NY', '10001', 'US');

INSERT INTO "OCRY" VALUES ('US', 'USA'), ('DE', 'Germany'), ('NL', 'Netherlands');
INSERT INTO "OCST" VALUES ('NY', 'US', 'New York'), ('CA', 'US', 'California'), ('MA', 'US', 'Massachusetts');

INSERT INTO "OUSR" ("INTERNAL_K", "USERID", "USER_CODE", "U_NAME", "E_Mail", "SUPERUSER")
VALUES (1, 1, 'manager', 'Manager', 'manager@oec.example', 'Y'),
       (2, 2, 'B1i', 'B1i', NULL, 'N');

INSERT INTO "OSLP" ("SlpCode", "SlpName", "Email")
VALUES (-1, '-No Sales Employee-', NULL), (1, 'Jim Boswick', 'jim@oec.example'), (2, 'Sophie Klogg', 'sophie@oec.example');

INSERT INTO "OHEM" ("empID", "lastName", "firstName", "middleName", "email", "userId", "salesPrson")
VALUES (1, 'Boswick', 'Jim', NULL, 'jim@oec.example', 1, 1),
       (2, 'Klogg', 'Sophie', NULL, 'sophie@oec.example', NULL, 2);

INSERT INTO "HEM1" VALUES (2, 1, date_trunc('day', now()::timestamp), date_trunc('day', now()::timestamp) + interval '2 days', 'Vacation', 1);

INSERT INTO "OCRG" VALUES (100, 'Customers', 'C'), (101, 'Vendors', 'S');

INSERT INTO "OCRD" ("CardCode", "CardName", "CardType", "GroupCode", "Address", "ZipCode", "City", "Country", "Phone1", "E_Mail",
                    "IntrntSite", "CntctPrsn", "Balance", "Currency", "LicTradNum", "SlpCode", "Series", "BillToDef", "ShipToDef",
                    "validFor", "frozenFor", "CreateDate", "QryGroup1")
VALUES ('C20000', 'Norm Thompson', 'C', 100, '3 Pickwick Road', '01810', 'Andover', 'US', '978-555-0100', 'info@normthompson.example',
        'www.normthompson.example', 'Bill Levine', 1250.50, '$', '12-3456789', 1, 1, 'Bill to', 'Ship to', 'Y', 'N', '2024-01-15', 'Y'),
       ('C23900', 'Parameter Technology', 'C', 100, '128 Spring Street', '02421', 'Lexington', 'US', '781-555-0133', 'sales@parameter.example',
        NULL, 'Jacob Stone', 0, '$', NULL, 2, 1, 'Bill to', 'Ship to', 'Y', 'N', '2024-02-01', 'N'),
       ('V10000', 'Acme Associates', 'S', 101, '22 Industrial Way', '94107', 'San Francisco', 'US', '415-555-0199', 'orders@acme.example',
        NULL, 'Ann Miller', -300, '$', NULL, -1, 1, 'Bill to', NULL, 'Y', 'N', '2023-11-20', 'N'),
       ('L10000', 'Lead Prospects Inc', 'L', 100, NULL, NULL, 'Boston', 'US', NULL, 'hello@leadprospects.example',
        NULL, NULL, 0, '$', NULL, -1, 1, NULL, NULL, 'Y', 'N', '2024-03-03', 'N');

INSERT INTO "CRD1" ("Address", "CardCode", "AdresType", "Street", "ZipCode", "City", "State", "Country", "LineNum")
VALUES ('Bill to', 'C20000', 'B', '3 Pickwick Road', '01810', 'Andover', 'MA', 'US', 0),
       ('Ship to', 'C20000', 'S', '5 Dock Street', '01810', 'Andover', 'MA', 'US', 1),
       ('Bill to', 'C23900', 'B', '128 Spring Street', '02421', 'Lexington', 'MA', 'US', 0),
       ('Ship to', 'C23900', 'S', '128 Spring Street', '02421', 'Lexington', 'MA', 'US', 1),
       ('Bill to', 'V10000', 'B', '22 Industrial Way', '94107', 'San Francisco', 'CA', 'US', 0);

INSERT INTO "OCPR" ("CntctCode", "CardCode", "Name", "FirstName", "LastName", "Title", "Position", "Tel1", "Cellolar", "E_MailL", "Gender", "Active")
VALUES (1, 'C20000', 'Bill Levine', 'Bill', 'Levine', 'Mr.', 'Purchasing Manager', '978-555-0101', '978-555-0191', 'bill.levine@normthompson.example', 'M', 'Y'),
       (2, 'C20000', 'Mary Cole', 'Mary', 'Cole', 'Ms.', 'Accounts Payable', '978-555-0102', NULL, 'mary.cole@normthompson.example', 'F', 'Y'),
       (3, 'C23900', 'Jacob Stone', 'Jacob', 'Stone', 'Mr.', 'Buyer', '781-555-0134', NULL, 'jacob.stone@parameter.example', 'M', 'Y'),
       (4, 'V10000', 'Ann Miller', 'Ann', 'Miller', 'Ms.', 'Sales', '415-555-0198', NULL, 'ann.miller@acme.example', 'F', 'Y'),
       (5, 'C20000', 'Old Contact', 'Old', 'Contact', NULL, NULL, NULL, NULL, 'old@normthompson.example', 'E', 'N');

INSERT INTO "OCLT" VALUES (-1, 'General', 'Y'), (1, 'Meeting', 'Y'), (2, 'Phone call', 'Y');
INSERT INTO "OCLS" VALUES (-1, 'General', -1, 'Y'), (1, 'Follow up', 1, 'Y'), (2, 'Quotation', 2, 'Y');

INSERT INTO "OCLG" ("ClgCode", "CardCode", "Notes", "CntctDate", "CntctTime", "Recontact", "Closed", "CntctSbjct", "CntctType", "CntctCode",
                    "AttendUser", "AttendEmpl", "UserSign", "Action", "Details", "BeginTime", "ENDTime", "endDate", "Priority", "CreateDate")
VALUES (1, 'C20000', 'Discussed the new order.', '2024-05-02', 1000, '2024-05-06', 'N', 1, 2, 1, 1, NULL, 1, 'C', 'Call about order', 1000, 1030, '2024-05-06', '1', '2024-05-02'),
       (2, 'C20000', 'Demo of the new product line.', '2024-05-03', 900, '2024-05-10', 'N', 2, 1, 2, NULL, 1, 1, 'M', 'Product demo', 900, 1100, '2024-05-10', '2', '2024-05-03'),
       (3, 'C23900', 'Sent the price list.', '2024-04-20', 1400, '2024-04-20', 'Y', -1, -1, 3, 1, NULL, 1, 'E', 'Price list', 1400, 1415, '2024-04-20', '1', '2024-04-20');

INSERT INTO "NNM1" ("ObjectCode", "Series", "SeriesName", "InitialNum", "NextNumber", "LastNum", "BeginStr", "EndStr", "NumSize", "IsManual")
VALUES ('2', 1, 'Primary', 1, 1, NULL, NULL, NULL, 0, 'Y'),
       ('2', 2, 'Cust', 30000, 30000, 39999, 'C', NULL, 6, 'N'),
       ('191', 3, 'Primary', 1, 1, NULL, NULL, NULL, 0, 'N');

INSERT INTO "OUTB" VALUES ('BOY_F3_TRACK', 'CRM: Tracking', '0'), ('BOY_F3_USERMAP', 'CRM: User Mapping', '0');

INSERT INTO "CUFD" ("TableID", "FieldID", "AliasID", "Descr", "TypeID", "EditType", "EditSize", "NotNull")
VALUES ('@BOY_F3_TRACK', 0, 'BOY_USEREMAIL', 'User email', 'A', NULL, 254, 'N'),
       ('@BOY_F3_TRACK', 1, 'BOY_EMAILGUID', 'Email guid', 'A', NULL, 254, 'N'),
       ('@BOY_F3_TRACK', 2, 'BOY_RECIEVED', 'Received', 'D', NULL, 8, 'N'),
       ('@BOY_F3_TRACK', 3, 'BOY_BPCODE', 'BP Code', 'A', NULL, 15, 'N'),
       ('@BOY_F3_TRACK', 4, 'BOY_CONTCODE', 'Contact code', 'N', NULL, 11, 'N'),
       ('@BOY_F3_TRACK', 5, 'BOY_CONTEMAIL', 'Contact email', 'A', NULL, 254, 'N'),
       ('@BOY_F3_TRACK', 6, 'BOY_SUBJECT', 'Subject', 'M', NULL, 64000, 'N'),
       ('@BOY_F3_TRACK', 7, 'BOY_BODY', 'Email body', 'M', NULL, 64000, 'N'),
       ('@BOY_F3_TRACK', 8, 'BOY_LINKEDOJBT', 'Linked type', 'A', NULL, 254, 'N'),
       ('@BOY_F3_TRACK', 9, 'BOY_LINKEDKEY', 'Linked key', 'A', NULL, 254, 'N'),
       ('@BOY_F3_TRACK', 10, 'BOY_TRACKEDDATE', 'Tracked Date', 'D', NULL, 8, 'N'),
       ('@BOY_F3_TRACK', 11, 'BOY_ACTIVITY', 'Linked Activity', 'N', NULL, 11, 'N'),
       ('@BOY_F3_USERMAP', 0, 'BOY_LOGINCODE', 'Login user from client', 'A', NULL, 254, 'N'),
       ('@BOY_F3_USERMAP', 1, 'BOY_SAPUSER', 'SAP User Internal Key', 'N', NULL, 11, 'N'),
       ('@BOY_F3_USERMAP', 2, 'BOY_SAPEMP', 'SAP Employee Id', 'N', NULL, 11, 'N'),
       ('@BOY_F3_USERMAP', 3, 'BOY_SAPSLP', 'SAP Sales employee Id', 'N', NULL, 11, 'N'),
       ('OCLG', 0, 'BOY_LASTUPDATE', 'Last Updated', 'D', NULL, 8, 'N'),
       ('OCLG', 1, 'BOY_OUTLOOKID', 'Outlook Id', 'A', NULL, 254, 'N');
