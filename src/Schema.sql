-- PFEP 业务库：SQL Server 与 MariaDB 均可执行
CREATE TABLE SapPlus (
    SapPlusId INT NOT NULL PRIMARY KEY,
    EffectTime DATETIME NULL,
    Workday INT NULL,
    SupplierCode NVARCHAR(50) NULL,
    DeliveryTime NVARCHAR(50) NULL,
    ZXBZL NVARCHAR(50) NULL,
    ZXSHL NVARCHAR(50) NULL,
    PB00 DECIMAL(18,4) NULL,
    Currency NVARCHAR(20) NULL,
    PriceUnit NVARCHAR(20) NULL,
    ApprovalFinishedDate DATETIME NULL,
    SapStatus INT NULL,
    EnquiryStatus NVARCHAR(20) NULL,
    EnquiryCount NVARCHAR(20) NULL,
    IsExceedTime NVARCHAR(20) NULL,
    ExceedTimeCount NVARCHAR(20) NULL
);

CREATE TABLE MaterialPricingInfo (
    SapPlusId INT NOT NULL PRIMARY KEY,
    供方编号 NVARCHAR(50) NULL,
    交货周期 NVARCHAR(50) NULL,
    最小包装量 NVARCHAR(50) NULL,
    最小送货量 NVARCHAR(50) NULL,
    PB00 DECIMAL(18,4) NULL,
    币别 NVARCHAR(20) NULL,
    价格单位 NVARCHAR(20) NULL,
    审批完成时间 DATETIME NULL
);

CREATE TABLE SupplierMainData (
    SupplierCode NVARCHAR(50) NOT NULL PRIMARY KEY
);

CREATE TABLE ReceivingSite (
    SupplierCode NVARCHAR(50) NOT NULL
);

CREATE TABLE EmailTask (
    Operator NVARCHAR(100) NULL,
    MailTo NVARCHAR(500) NULL,
    MailCc NVARCHAR(500) NULL,
    MailBcc NVARCHAR(500) NULL,
    Subject NVARCHAR(200) NULL,
    Body NVARCHAR(4000) NULL
);
