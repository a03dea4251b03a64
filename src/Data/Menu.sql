-- Schema of Data\Menu, the file that Menu.cs opens.
CREATE TABLE DataMenu([id] integer PRIMARY KEY AUTOINCREMENT, [MenuID] varchar(30), [MenuName] varchar(100), [MenuNameEn] varchar(100), [MenuUnit] varchar(20),
  [MenuPrice] numeric, [MenuDescription] text, [MenuStuffs] text, [MenuAssistant] text, [MenuTaste] text, [MenuImage] blob, [MenuVisible] varchar(5),
  [printer] integer, [defaultnumber] numeric, [increase] numeric);
CREATE TABLE PrinterSetting([id] integer PRIMARY KEY AUTOINCREMENT, [printername] varchar(50), [printeraddress] varchar(100), [printerdevice] varchar(100),
  [printbar] varchar(10), [state] varchar(1));
CREATE TABLE DataOption([id] varchar(30) PRIMARY KEY, [optionname] varchar(50), [orderid] integer);
CREATE TABLE DataTaste([id] varchar(30) PRIMARY KEY, [optionname] varchar(50), [orderid] integer);
CREATE TABLE MenuOption([id] integer PRIMARY KEY AUTOINCREMENT, [menuid] varchar(30), [optionid] varchar(30));
CREATE TABLE MenuTaste([id] integer PRIMARY KEY AUTOINCREMENT, [menuid] varchar(30), [optionid] varchar(30));
CREATE TABLE MenuRecord([id] integer PRIMARY KEY AUTOINCREMENT, [machinename] varchar(50), [posttime] varchar(19), [state] varchar(1), [deskid] varchar(30),
  [userid] varchar(30), [personnumber] varchar(10));
CREATE TABLE MenuRecordDetail([id] integer PRIMARY KEY AUTOINCREMENT, [recordid] integer, [menuid] varchar(30), [menunumber] numeric, [options] text, [price] numeric);
CREATE TABLE pay([id] integer PRIMARY KEY AUTOINCREMENT, [paytime] varchar(19), [deskid] varchar(30), [userid] varchar(30), [pay] numeric);
CREATE TABLE payRecord([id] integer PRIMARY KEY AUTOINCREMENT, [payid] integer, [recordid] integer);
CREATE TABLE desktypetable([id] integer PRIMARY KEY AUTOINCREMENT, [desktypename] varchar(50), [orderid] integer);
CREATE TABLE desktable([id] integer PRIMARY KEY AUTOINCREMENT, [deskid] varchar(30), [deskname] varchar(50), [desktype] integer, [orderid] integer,
  [state] varchar(1), [personnumber] integer);
CREATE TABLE usertable([id] integer PRIMARY KEY AUTOINCREMENT, [userid] varchar(30), [username] varchar(50), [password] varchar(100));
CREATE TABLE device([id] integer PRIMARY KEY AUTOINCREMENT, [machinename] varchar(50), [updateTime] varchar(19), [postCount] integer);
CREATE TABLE DeviceInfo([id] integer PRIMARY KEY AUTOINCREMENT, [machinename] varchar(50), [updateTime] varchar(19), [pc] integer, [tc] integer,
  [pc2] integer, [tc2] integer, [info] text);
CREATE TABLE UseRecord([id] integer PRIMARY KEY AUTOINCREMENT, [machinename] varchar(50), [updateTime] varchar(19), [ip] varchar(50), [version] varchar(30),
  [isregister] varchar(10), [device] varchar(100), [resolution] varchar(30));
CREATE TABLE AdManager([id] integer PRIMARY KEY AUTOINCREMENT, [machinename] varchar(50));
CREATE TABLE test([testname] varchar(30) PRIMARY KEY, [testvalue] text);
CREATE TABLE setting([setkey] varchar(50) PRIMARY KEY, [setvalue] text);
CREATE TABLE pagemain([id] integer PRIMARY KEY AUTOINCREMENT, [pagetype] varchar(1), [pageindex] integer);
INSERT INTO test(testname, testvalue) VALUES('test1', '0');
