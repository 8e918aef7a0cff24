-- Stand-in for the order server: seed data for the OrderServer stub (not the real server's data).
-- Run once by OrderServer when its database file does not exist yet.
-- The twelve master-data tables keep the columns of the program's local tables (Form1.createTbl...)
-- and their declared types, which the stub maps to the .NET types SQL CE would give.

-- ---------------------------------------------------------------- master data
CREATE TABLE reseller (
  RESELID INT NOT NULL,
  PASSWD  NVARCHAR(20),
  RE_BARCODE NVARCHAR(100),
  RE_NAME NVARCHAR(100),
  AGENTID INT NOT NULL DEFAULT 1,
  PRIMARY KEY (RESELID) );

CREATE TABLE ishop_mbr (
  LOGIN NVARCHAR(20) NOT NULL default 'L1',
  PASSWORD NVARCHAR(10) NOT NULL default '',
  COMPANY NVARCHAR(40) NOT NULL default '',
  TRKEY NVARCHAR(65),
  BASEDISC numeric(15,2) NOT NULL default '0.00',
  PRLISTNO INT,
  RESELID INT,
  CSALESGRP1 INT,
  PLANID INT default '1',
  MINORDER numeric(15,4) NOT NULL default '0.00',
  LASTUPDATE DATETIME NOT NULL,
  PRIMARY KEY  (LOGIN),
  UNIQUE (PLANID,LOGIN) );

CREATE TABLE ishop_ctg (
  PAGENO nvarchar(20) NOT NULL default '',
  VIEWSEQ nvarchar(20) NOT NULL default '',
  ABBREV nvarchar(20) NOT NULL default '',
  TITLE nvarchar(60) NOT NULL default '',
  COLOR nvarchar(10) NOT NULL default '',
  BGCOLOR nvarchar(10) NOT NULL default '',
  FONTSIZE int NOT NULL default '0',
  LASTUPDATE DATETIME NOT NULL,
  PRIMARY KEY  (PAGENO),
  UNIQUE (VIEWSEQ, PAGENO) );

CREATE TABLE ishop_item (
  PAGENO nvarchar(20) NOT NULL default '1',
  PAGENO2 nvarchar(20) NOT NULL default '',
  VIEWSEQ nvarchar(20) NOT NULL default 'z',
  COLOR nvarchar(10) NOT NULL default '',
  BGCOLOR nvarchar(10) NOT NULL default '',
  FONTSIZE int NOT NULL default '0',
  CODE nvarchar(20) NOT NULL default '',
  BARCODE nvarchar(40) NOT NULL default '',
  NAME nvarchar(50) NOT NULL default 'Unavailable',
  TRKEY nvarchar(75) default NULL,
  VATCAT tinyint NOT NULL default '2',
  PRICE1 numeric(15,4) NOT NULL default '0.0000',
  PRICE2 numeric(15,4) NOT NULL default '0.0000',
  MAXDISCOUNT numeric(15,4) NOT NULL default '0.0000',
  STDPRICE numeric(15,4) NOT NULL default '0.0000',
  UNIT nvarchar(20) NOT NULL default '',
  AVAILABLE int NOT NULL default '0',
  COUVER tinyint NOT NULL default '0',
  LISTINCAT tinyint NOT NULL default '1',
  ILOCKED tinyint NOT NULL default '0',
  WEIGHTINP tinyint NOT NULL default '0',
  INFO nvarchar(255) NOT NULL default '',
  ISALESGRP1 int default NULL,
  ISALESOMA1 nvarchar(10) default NULL,
  STOMADA int NOT NULL default '0',
  STGRP int NOT NULL default '0',
  LASTUPDATE DATETIME NOT NULL,
  PRIMARY KEY  (CODE) );

CREATE TABLE ishop_pager (
  PAGEX nvarchar(20) NOT NULL default '1',
  VIEWSEQ nvarchar(20) NOT NULL default 'z',
  CODE nvarchar(20) NOT NULL default '',
  NAME nvarchar(50) NOT NULL default '',
  PRIMARY KEY  (PAGEX,CODE) );

CREATE TABLE ishop_pricing (
  CODE nvarchar(20) NOT NULL default '',
  PRLISTNO int NOT NULL default '0',
  PRICE numeric(15,4) default NULL,
  PRIC2 numeric(15,4) NOT NULL default '0.0000',
  DISCOUNT numeric(10,4) default NULL,
  LASTUPDATE DATETIME NOT NULL,
  PRIMARY KEY  (CODE,PRLISTNO) );

CREATE TABLE ishop_priseason (
  FROMDAY DATETIME NOT NULL,
  TILLDAY DATETIME NOT NULL,
  DELTA numeric(10,4) NOT NULL,
  LASTUPDATE DATETIME NOT NULL,
  PRIMARY KEY  (FROMDAY) );

CREATE TABLE ishop_subitem (
  CODE nvarchar(20) NOT NULL default '',
  SUBCODE nvarchar(20) NOT NULL default '',
  UCODE nvarchar(40) NOT NULL default '',
  SUBCOLOR nvarchar(40) NOT NULL default '',
  SUBSIZE nvarchar(20) NOT NULL default '',
  SUBWIDTH numeric(10,3) default NULL,
  SUBHEIGHT numeric(10,3) default NULL,
  SUBDEPTH numeric(10,3) default NULL,
  LASTUPDATE DATETIME NOT NULL,
  PRIMARY KEY  (CODE,SUBCODE) );

CREATE TABLE ishop_xtra (
  XTRID int NOT NULL,
  XDBID int NOT NULL default '0',
  CODE nvarchar(20) NOT NULL default '',
  SUBCODE nvarchar(20) NOT NULL default '',
  VIEWSEQ nvarchar(20) NOT NULL default '',
  XTRCODE nvarchar(20) NOT NULL default '',
  XTRSUBCODE nvarchar(20) NOT NULL default '',
  XTYPE smallint NOT NULL default '1',
  PRICE1 numeric(15,4) default NULL,
  PRICE2 numeric(15,4) default NULL,
  QUANTITY numeric(15,2) NOT NULL default '0.00',
  LASTUPDATE DATETIME NOT NULL,
  PRIMARY KEY (XTRID),
  UNIQUE (CODE,SUBCODE,XTRCODE,XTRSUBCODE) );

CREATE TABLE reselpref (
  RESELID int NOT NULL default '0',
  PNAME nvarchar(64) NOT NULL default '',
  PVALUE nvarchar(255) NOT NULL default '',
  LASTUPDATE DATETIME NOT NULL,
  PRIMARY KEY  (RESELID,PNAME) );

CREATE TABLE menurep (
  AGENTID int NOT NULL default '0',
  MENUTYPE int NOT NULL default '0',
  MENUID int NOT NULL default '0',
  MENUDES nvarchar(100) default NULL,
  LASTUPDATE DATETIME NOT NULL,
  PRIMARY KEY  (MENUTYPE,MENUID) );

CREATE TABLE agent_main (
  PNAME nvarchar(64) NOT NULL default '',
  PVALUE nvarchar(255) default NULL,
  LASTUPDATE DATETIME NOT NULL,
  PRIMARY KEY  (PNAME) );

-- ---------------------------------------------------------------- orders
-- STATE of order_main: 4 open (listed as pending); 110 paid, 111 self-delivery, 112 treat (ended).
-- STATE of order_line: 1 sent; PRINTED 1 once a receipt covers the line.
CREATE TABLE order_main (
  ORDERID INTEGER PRIMARY KEY AUTOINCREMENT,
  AGENTID INT NOT NULL,
  ORDTYPE INT NOT NULL DEFAULT 0,
  STATE INT NOT NULL DEFAULT 4,
  MBR_LOGIN NVARCHAR(20) NOT NULL DEFAULT '',
  LOGTIME DATETIME NOT NULL,
  RE_RESELID INT NOT NULL DEFAULT 0,
  LOCALID INT NOT NULL DEFAULT 0,
  DISCOUNT NUMERIC(15,4) NOT NULL DEFAULT 0,
  ROOMNR NVARCHAR(20) NOT NULL DEFAULT '',
  RACCOUNT NVARCHAR(50) NOT NULL DEFAULT '',
  PRLISTNO INT NOT NULL DEFAULT 0,
  PAYVALUE NUMERIC(15,2),
  CASH NUMERIC(15,2),
  PAYMETHOD INT,
  INHOUSE INT NOT NULL DEFAULT 0,
  INHOUSE_USR INT,
  ANAVALUE NUMERIC(15,2),
  ANATIME DATETIME,
  CLOSETIME DATETIME );
CREATE INDEX order_main_localid ON order_main (LOCALID);

CREATE TABLE order_line (
  ORDERID INT NOT NULL,
  ORDLINE INT NOT NULL,
  SUBID INT NOT NULL DEFAULT 0,
  ICODE NVARCHAR(20) NOT NULL DEFAULT '',
  ISUBCODE NVARCHAR(20) NOT NULL DEFAULT '',
  QUANTITY NUMERIC(15,4) NOT NULL DEFAULT 0,
  GTPRICE NUMERIC(15,4) NOT NULL DEFAULT 0,
  DISC NUMERIC(15,4) NOT NULL DEFAULT 0,
  COMMENTS NVARCHAR(255) NOT NULL DEFAULT '',
  PRINTED INT NOT NULL DEFAULT 0,
  STATE INT NOT NULL DEFAULT 1,
  LOGTIME DATETIME NOT NULL,
  PRIMARY KEY (ORDERID, ORDLINE, SUBID) );

-- server order numbers start at 1001
INSERT INTO sqlite_sequence (name, seq) VALUES ('order_main', 1000);

-- ---------------------------------------------------------------- hotel (filoxenia) side
CREATE TABLE ishop_filo_room (
  AGENTID INT NOT NULL,
  ROOMNR NVARCHAR(20) NOT NULL,
  ACCOUNT NVARCHAR(50) NOT NULL,
  FULLNAME NVARCHAR(100) NOT NULL DEFAULT '',
  DEAL NVARCHAR(20) NOT NULL DEFAULT '',
  DEALBR NVARCHAR(20) NOT NULL DEFAULT '',
  DEALME NVARCHAR(20) NOT NULL DEFAULT '',
  DEALDI NVARCHAR(20) NOT NULL DEFAULT '',
  PRIMARY KEY (AGENTID, ROOMNR, ACCOUNT) );

CREATE TABLE ishop_filo_bill (
  AGENTID INT NOT NULL,
  MBR_LOGIN NVARCHAR(20) NOT NULL,
  AMOUNT DOUBLE NOT NULL DEFAULT 0,
  REQUESTDAYTI DATETIME NOT NULL,
  ANSWERDAYTI DATETIME,
  PRIMARY KEY (AGENTID, MBR_LOGIN) );

-- ================================================================ data
-- Sellers. RESELID 1 / '1' is also the sync account (client settings SYNCUSR=1, SYNCPWD=1).
INSERT INTO reseller (RESELID, PASSWD, RE_BARCODE, RE_NAME, AGENTID) VALUES
 (1,  '1',    '', 'Manager', 1),
 (11, '1111', '', 'Maria',   1),
 (12, '1212', '', 'Nikos',   1);

-- Tables of the restaurant (LOGIN = table code typed on the keypad). Table 7 is on the terrace price list.
INSERT INTO ishop_mbr (LOGIN, PASSWORD, COMPANY, TRKEY, BASEDISC, PRLISTNO, RESELID, CSALESGRP1, PLANID, MINORDER, LASTUPDATE) VALUES
 ('1', '', 'Table 1', '', 0, 1, 0, 0, 1, 0,  '2024-01-01 00:00:00'),
 ('2', '', 'Table 2', '', 0, 1, 0, 0, 1, 0,  '2024-01-01 00:00:00'),
 ('3', '', 'Table 3', '', 0, 1, 0, 0, 1, 0,  '2024-01-01 00:00:00'),
 ('4', '', 'Table 4', '', 0, 1, 0, 0, 1, 0,  '2024-01-01 00:00:00'),
 ('5', '', 'Table 5', '', 0, 1, 0, 0, 1, 0,  '2024-01-01 00:00:00'),
 ('7', '', 'Terrace 7', '', 0, 2, 0, 0, 1, 15, '2024-01-01 00:00:00');

-- Categories; 2.1 is a sub-category of 2.
INSERT INTO ishop_ctg (PAGENO, VIEWSEQ, ABBREV, TITLE, COLOR, BGCOLOR, FONTSIZE, LASTUPDATE) VALUES
 ('1',   'a', 'DRINKS',  'Drinks',   '', '', 0, '2024-01-01 00:00:00'),
 ('2',   'b', 'FOOD',    'Food',     '', '', 0, '2024-01-01 00:00:00'),
 ('2.1', 'a', 'SALADS',  'Salads',   '', '', 0, '2024-01-01 00:00:00'),
 ('3',   'c', 'DESSERT', 'Desserts', '', '', 0, '2024-01-01 00:00:00');

-- Items. COF has subitems; the X_ items are extras only (not on a page). WINE asks for a quantity.
INSERT INTO ishop_item (PAGENO, PAGENO2, VIEWSEQ, COLOR, BGCOLOR, FONTSIZE, CODE, BARCODE, NAME, TRKEY, VATCAT,
  PRICE1, PRICE2, MAXDISCOUNT, STDPRICE, UNIT, AVAILABLE, COUVER, LISTINCAT, ILOCKED, WEIGHTINP, INFO,
  ISALESGRP1, ISALESOMA1, STOMADA, STGRP, LASTUPDATE) VALUES
 ('1',   '', 'a', '', '', 0, 'COF',     '', 'Coffee',        '', 2, 2.50,  2.50,  0, 2.50,  'pc', 1, 0, 1, 0, 0, '', 1, '', 0, 0, '2024-01-01 00:00:00'),
 ('1',   '', 'b', '', '', 0, 'WAT',     '', 'Water 1L',      '', 2, 1.00,  1.00,  0, 1.00,  'pc', 1, 0, 1, 0, 0, '', 1, '', 0, 0, '2024-01-01 00:00:00'),
 ('1',   '', 'c', '', '', 0, 'BEER',    '', 'Beer 500ml',    '', 2, 4.00,  4.00,  0, 4.00,  'pc', 1, 0, 1, 0, 0, '', 1, '', 0, 0, '2024-01-01 00:00:00'),
 ('1',   '', 'd', '', '', 0, 'WINE',    '', 'House wine',    '', 2, 8.00,  8.00,  0, 8.00,  'lt', 1, 0, 1, 0, 1, '', 1, '', 0, 0, '2024-01-01 00:00:00'),
 ('2',   '', 'a', '', '', 0, 'SOUV',    '', 'Souvlaki',      '', 2, 9.00,  9.00,  0, 9.00,  'pc', 1, 0, 1, 0, 0, '', 2, '', 0, 0, '2024-01-01 00:00:00'),
 ('2',   '', 'b', '', '', 0, 'MOUS',    '', 'Moussaka',      '', 2, 11.00, 11.00, 0, 11.00, 'pc', 1, 0, 1, 0, 0, '', 2, '', 0, 0, '2024-01-01 00:00:00'),
 ('2',   '', 'c', '', '', 0, 'STEAK',   '', 'Pork steak',    '', 2, 12.50, 12.50, 0, 12.50, 'pc', 1, 0, 1, 0, 0, '', 2, '', 0, 0, '2024-01-01 00:00:00'),
 ('2',   '', 'd', '', '', 0, 'BREAD',   '', 'Bread',         '', 2, 1.00,  1.00,  0, 1.00,  'pc', 1, 0, 1, 0, 0, '', 2, '', 0, 0, '2024-01-01 00:00:00'),
 ('2.1', '', 'a', '', '', 0, 'HORI',    '', 'Greek salad',   '', 2, 8.00,  8.00,  0, 8.00,  'pc', 1, 0, 1, 0, 0, '', 2, '', 0, 0, '2024-01-01 00:00:00'),
 ('2.1', '', 'b', '', '', 0, 'CAES',    '', 'Caesar salad',  '', 2, 9.50,  9.50,  0, 9.50,  'pc', 1, 0, 1, 0, 0, '', 2, '', 0, 0, '2024-01-01 00:00:00'),
 ('3',   '', 'a', '', '', 0, 'BAKL',    '', 'Baklava',       '', 2, 5.00,  5.00,  0, 5.00,  'pc', 1, 0, 1, 0, 0, '', 3, '', 0, 0, '2024-01-01 00:00:00'),
 ('9',   '', 'a', '', '', 0, 'X_FETA',  '', 'Extra feta',    '', 2, 1.50,  1.50,  0, 1.50,  'pc', 1, 0, 0, 0, 0, '', 2, '', 0, 0, '2024-01-01 00:00:00'),
 ('9',   '', 'b', '', '', 0, 'X_FRIES', '', 'Fries',         '', 2, 2.00,  2.00,  0, 2.00,  'pc', 1, 0, 0, 0, 0, '', 2, '', 0, 0, '2024-01-01 00:00:00'),
 ('9',   '', 'c', '', '', 0, 'X_ONION', '', 'Onion',         '', 2, 0.00,  0.00,  0, 0.00,  'pc', 1, 0, 0, 0, 0, '', 2, '', 0, 0, '2024-01-01 00:00:00'),
 ('9',   '', 'd', '', '', 0, 'X_MILK',  '', 'Milk',          '', 2, 0.30,  0.30,  0, 0.30,  'pc', 1, 0, 0, 0, 0, '', 1, '', 0, 0, '2024-01-01 00:00:00'),
 ('9',   '', 'e', '', '', 0, 'X_SUGAR', '', 'Sugar',         '', 2, 0.00,  0.00,  0, 0.00,  'pc', 1, 0, 0, 0, 0, '', 1, '', 0, 0, '2024-01-01 00:00:00');

-- Items on pages (PAGEX = ishop_ctg.PAGENO).
INSERT INTO ishop_pager (PAGEX, VIEWSEQ, CODE, NAME) VALUES
 ('1',   'a', 'COF',   'Coffee'),
 ('1',   'b', 'WAT',   'Water 1L'),
 ('1',   'c', 'BEER',  'Beer 500ml'),
 ('1',   'd', 'WINE',  'House wine'),
 ('2',   'a', 'SOUV',  'Souvlaki'),
 ('2',   'b', 'MOUS',  'Moussaka'),
 ('2',   'c', 'STEAK', 'Pork steak'),
 ('2',   'd', 'BREAD', 'Bread'),
 ('2.1', 'a', 'HORI',  'Greek salad'),
 ('2.1', 'b', 'CAES',  'Caesar salad'),
 ('3',   'a', 'BAKL',  'Baklava');

-- Price list 2 (terrace); list 1 uses the items' PRICE2.
INSERT INTO ishop_pricing (CODE, PRLISTNO, PRICE, PRIC2, DISCOUNT, LASTUPDATE) VALUES
 ('COF',  2, 3.00,  3.00,  0, '2024-01-01 00:00:00'),
 ('BEER', 2, 4.50,  4.50,  0, '2024-01-01 00:00:00'),
 ('SOUV', 2, 10.00, 10.00, 0, '2024-01-01 00:00:00'),
 ('HORI', 2, 9.00,  9.00,  0, '2024-01-01 00:00:00');

-- Season: +10% on every price (except tickets) for all of 2000..2099.
INSERT INTO ishop_priseason (FROMDAY, TILLDAY, DELTA, LASTUPDATE) VALUES
 ('2000-01-01 00:00:00', '2099-12-31 23:59:59', 10, '2024-01-01 00:00:00');

INSERT INTO ishop_subitem (CODE, SUBCODE, UCODE, SUBCOLOR, SUBSIZE, SUBWIDTH, SUBHEIGHT, SUBDEPTH, LASTUPDATE) VALUES
 ('COF', 'ESP', 'COF-ESP', 'Espresso', 'single', NULL, NULL, NULL, '2024-01-01 00:00:00'),
 ('COF', 'ESD', 'COF-ESD', 'Espresso', 'double', NULL, NULL, NULL, '2024-01-01 00:00:00'),
 ('COF', 'FRE', 'COF-FRE', 'Freddo',   '',       NULL, NULL, NULL, '2024-01-01 00:00:00');

-- Extras: XTYPE 1 = with (adds a price), XTYPE 0 = without.
INSERT INTO ishop_xtra (XTRID, XDBID, CODE, SUBCODE, VIEWSEQ, XTRCODE, XTRSUBCODE, XTYPE, PRICE1, PRICE2, QUANTITY, LASTUPDATE) VALUES
 (1, 0, 'SOUV', '',    'a', 'X_FRIES', '', 1, 2.00, 2.00, 1, '2024-01-01 00:00:00'),
 (2, 0, 'SOUV', '',    'b', 'X_ONION', '', 0, 0.00, 0.00, 1, '2024-01-01 00:00:00'),
 (3, 0, 'HORI', '',    'a', 'X_FETA',  '', 1, 1.50, 1.50, 1, '2024-01-01 00:00:00'),
 (4, 0, 'HORI', '',    'b', 'X_ONION', '', 0, 0.00, 0.00, 1, '2024-01-01 00:00:00'),
 (5, 0, 'COF',  'ESP', 'a', 'X_MILK',  '', 1, 0.30, 0.30, 1, '2024-01-01 00:00:00'),
 (6, 0, 'COF',  'ESP', 'b', 'X_SUGAR', '', 0, 0.00, 0.00, 1, '2024-01-01 00:00:00'),
 (7, 0, 'COF',  'FRE', 'a', 'X_SUGAR', '', 0, 0.00, 0.00, 1, '2024-01-01 00:00:00');

-- Seller permissions (PNAME values the program reads at login). CE_ASYNCSEND stays off.
INSERT INTO reselpref (RESELID, PNAME, PVALUE, LASTUPDATE) VALUES
 (1,  'CE_ORDSEL',             '31', '2024-01-01 00:00:00'),
 (1,  'CE_REQUEST_ROOM',       '0',  '2024-01-01 00:00:00'),
 (1,  'CE_TOTDISC_ON_ITEM',    '0',  '2024-01-01 00:00:00'),
 (1,  'CE_CTG_VIEWSEQ',        '2',  '2024-01-01 00:00:00'),
 (1,  'CE_ITEM_VIEWSEQ',       '2',  '2024-01-01 00:00:00'),
 (1,  'CE_ISSUE_MAKESEL',      '0',  '2024-01-01 00:00:00'),
 (1,  'CE_ASYNCSEND',          '0',  '2024-01-01 00:00:00'),
 (1,  'CE_SPLIT_ORDER',        '1',  '2024-01-01 00:00:00'),
 (1,  'CAN_REDEEM_OPEN',       '1',  '2024-01-01 00:00:00'),
 (1,  'CAN_ISSUE_ORDER',       '1',  '2024-01-01 00:00:00'),
 (1,  'CAN_REDEEM_ORDER',      '1',  '2024-01-01 00:00:00'),
 (1,  'CAN_CHARGE_ONTHEHOUSE', '1',  '2024-01-01 00:00:00'),
 (1,  'CAN_TREAT_ORDER',       '1',  '2024-01-01 00:00:00'),
 (1,  'OTHER_RESELLER',        '1',  '2024-01-01 00:00:00'),
 (1,  'BTN_CASH',              '0',  '2024-01-01 00:00:00'),
 (1,  'BTN_ISSUE_Z',           '0',  '2024-01-01 00:00:00'),
 (1,  'BTN_MOVETABLE',         '1',  '2024-01-01 00:00:00'),
 (1,  'ALLOWITEMPRI2',         '1',  '2024-01-01 00:00:00'),
 (1,  'ALLOWTOTALDISC',        '1',  '2024-01-01 00:00:00'),
 (11, 'CE_ORDSEL',             '31', '2024-01-01 00:00:00'),
 (11, 'CE_REQUEST_ROOM',       '0',  '2024-01-01 00:00:00'),
 (11, 'CE_TOTDISC_ON_ITEM',    '0',  '2024-01-01 00:00:00'),
 (11, 'CE_CTG_VIEWSEQ',        '2',  '2024-01-01 00:00:00'),
 (11, 'CE_ITEM_VIEWSEQ',       '2',  '2024-01-01 00:00:00'),
 (11, 'CE_ISSUE_MAKESEL',      '0',  '2024-01-01 00:00:00'),
 (11, 'CE_ASYNCSEND',          '0',  '2024-01-01 00:00:00'),
 (11, 'CE_SPLIT_ORDER',        '1',  '2024-01-01 00:00:00'),
 (11, 'CAN_REDEEM_OPEN',       '0',  '2024-01-01 00:00:00'),
 (11, 'CAN_ISSUE_ORDER',       '1',  '2024-01-01 00:00:00'),
 (11, 'CAN_REDEEM_ORDER',      '1',  '2024-01-01 00:00:00'),
 (11, 'CAN_CHARGE_ONTHEHOUSE', '1',  '2024-01-01 00:00:00'),
 (11, 'CAN_TREAT_ORDER',       '1',  '2024-01-01 00:00:00'),
 (11, 'OTHER_RESELLER',        '1',  '2024-01-01 00:00:00'),
 (11, 'BTN_CASH',              '0',  '2024-01-01 00:00:00'),
 (11, 'BTN_ISSUE_Z',           '0',  '2024-01-01 00:00:00'),
 (11, 'BTN_MOVETABLE',         '1',  '2024-01-01 00:00:00'),
 (11, 'ALLOWITEMPRI2',         '0',  '2024-01-01 00:00:00'),
 (11, 'ALLOWTOTALDISC',        '1',  '2024-01-01 00:00:00'),
 (12, 'CE_ORDSEL',             '31', '2024-01-01 00:00:00'),
 (12, 'CE_CTG_VIEWSEQ',        '0',  '2024-01-01 00:00:00'),
 (12, 'CE_ITEM_VIEWSEQ',       '1',  '2024-01-01 00:00:00'),
 (12, 'CE_ISSUE_MAKESEL',      '1',  '2024-01-01 00:00:00'),
 (12, 'CE_ASYNCSEND',          '0',  '2024-01-01 00:00:00'),
 (12, 'CE_SPLIT_ORDER',        '0',  '2024-01-01 00:00:00'),
 (12, 'CAN_ISSUE_ORDER',       '1',  '2024-01-01 00:00:00'),
 (12, 'CAN_REDEEM_ORDER',      '0',  '2024-01-01 00:00:00'),
 (12, 'OTHER_RESELLER',        '0',  '2024-01-01 00:00:00'),
 (12, 'BTN_MOVETABLE',         '0',  '2024-01-01 00:00:00');

-- MENUTYPE 9: pay methods (MENUID > 0; 0 is cash in the program). MENUTYPE 3: hotel price lists.
INSERT INTO menurep (AGENTID, MENUTYPE, MENUID, MENUDES, LASTUPDATE) VALUES
 (1, 9, 1, 'Card',          '2024-01-01 00:00:00'),
 (1, 9, 2, 'Meal voucher',  '2024-01-01 00:00:00'),
 (1, 3, 1, 'Standard',      '2024-01-01 00:00:00'),
 (1, 3, 2, 'Half board',    '2024-01-01 00:00:00');

-- Agent settings. VALUECALCMETHOD 1 would switch the program to hotel (filoxenia) mode.
INSERT INTO agent_main (PNAME, PVALUE, LASTUPDATE) VALUES
 ('DELTA_ROUNDUP',   '2', '2024-01-01 00:00:00'),
 ('VALUECALCMETHOD', '0', '2024-01-01 00:00:00'),
 ('ABC_CUSTOMER',    '0', '2024-01-01 00:00:00');

-- Hotel room 101 with one open account, and an answered bill for table 5.
INSERT INTO ishop_filo_room (AGENTID, ROOMNR, ACCOUNT, FULLNAME, DEAL, DEALBR, DEALME, DEALDI) VALUES
 (1, '101', 'A101', 'Papadopoulos Nikos', 'HB', 'BR', 'ME', '-');
INSERT INTO ishop_filo_bill (AGENTID, MBR_LOGIN, AMOUNT, REQUESTDAYTI, ANSWERDAYTI) VALUES
 (1, '5', 42.5, '2024-01-01 12:00:00', '2024-01-01 12:00:05');
