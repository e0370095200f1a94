-- Stand-in for an SAP Business One company database on HANA, over PostgreSQL: the users' permissions (USR3, per
-- user and permission id: "UserLink" is the user's OUSR.USERID, "Permission" 'F' full, 'R' read only, 'N' none),
-- read by the SAPbobsCOM stand-in's GetSystemPermission. The DI worker leaves out of a numbering-series list the
-- series of each series group whose permission (218 group 1, 219 group 2, ... 227 group 10) the user holds in full
-- (UserPermissionController): manager's are none for group 1 and full for group 2. Loaded by load.sh.
SET search_path = "SBODEMOUS";

CREATE TABLE IF NOT EXISTS "USR3" (
    "UserLink" integer,
    "PermId" varchar(20),
    "Permission" varchar(1),
    PRIMARY KEY ("UserLink", "PermId")
);

INSERT INTO "USR3" VALUES (1, '218', 'N'), (1, '219', 'F') ON CONFLICT DO NOTHING;
