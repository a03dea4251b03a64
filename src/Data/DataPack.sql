-- Schema of Data\DataPack, the file that MenuData.cs opens.
CREATE TABLE material([id] integer PRIMARY KEY AUTOINCREMENT, [Code] varchar(30), [MaterialName] varchar(100), [Words] text);
CREATE TABLE Health([id] integer PRIMARY KEY AUTOINCREMENT, [type] varchar(30), [tag] varchar(50), [content] text, [state] varchar(1), [healthvalue] text);
CREATE TABLE HealthItem([id] integer PRIMARY KEY AUTOINCREMENT, [healthid] integer, [stuffid] varchar(30), [flagid] varchar(30));
