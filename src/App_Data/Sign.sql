-- 表單、再簽與單元選單；SQLite 與 SQL Server 皆可執行
CREATE TABLE ActMain (
    acmYear INT NOT NULL,
    acmWordNum VARCHAR(50) NOT NULL,
    acmKidNum VARCHAR(50)
);
CREATE TABLE ActVisa1 (
    acmYear INT NOT NULL,
    acmWordNum VARCHAR(50) NOT NULL,
    acmNo1 INT NOT NULL
);
CREATE TABLE SysMenu (
    PK_MnuNo INT PRIMARY KEY,
    mnuUrl VARCHAR(200) NOT NULL,
    acmDataSoure NVARCHAR(20),
    FormName NVARCHAR(20),
    modType NVARCHAR(20),
    DataType NVARCHAR(20)
);
