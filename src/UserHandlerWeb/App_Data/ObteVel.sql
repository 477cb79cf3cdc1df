-- Schema and seed rows of the site's SQLite database. The start command creates App_Data/ObteVel.db
-- from this file when it is missing. Players, cards, news and orders are data, not seed.

CREATE TABLE SystemSet (
    SetName TEXT PRIMARY KEY,
    SetValue TEXT NOT NULL DEFAULT ''
);

CREATE TABLE SystemStatusInfo (
    StatusName TEXT PRIMARY KEY,
    StatusValue INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE Users (
    UserID INTEGER PRIMARY KEY AUTOINCREMENT,
    Accounts TEXT NOT NULL UNIQUE,
    NickName TEXT NOT NULL DEFAULT '',
    LogonPass TEXT NOT NULL DEFAULT '',
    InsurePass TEXT NOT NULL DEFAULT '',
    Email TEXT NOT NULL DEFAULT '',
    SpreaderCode TEXT NOT NULL DEFAULT '',
    BelongsAgent INTEGER NOT NULL DEFAULT 0,
    IsRobot INTEGER NOT NULL DEFAULT 0,
    Disabled INTEGER NOT NULL DEFAULT 0,
    UnderWrite TEXT NOT NULL DEFAULT '',
    Score INTEGER NOT NULL DEFAULT 0,
    InsureScore INTEGER NOT NULL DEFAULT 0,
    Gold INTEGER NOT NULL DEFAULT 0,
    WinScore INTEGER NOT NULL DEFAULT 0,
    RegisterIP TEXT,
    RegisterMachine TEXT,
    RegisterDate TEXT
);

CREATE TABLE ProxyInfo (
    ProxyID INTEGER PRIMARY KEY AUTOINCREMENT,
    Account TEXT NOT NULL UNIQUE
);

CREATE TABLE PayOrder (
    OrderID INTEGER PRIMARY KEY AUTOINCREMENT,
    OrderNo TEXT NOT NULL UNIQUE,
    UserID INTEGER NOT NULL,
    OperUserID INTEGER NOT NULL DEFAULT 0,
    PayAmount INTEGER NOT NULL,
    Score INTEGER NOT NULL,
    PayType INTEGER NOT NULL,
    Status INTEGER NOT NULL DEFAULT 0,
    Remark TEXT,
    Note TEXT,
    CreateTime TEXT NOT NULL,
    DealTime TEXT,
    DealIP TEXT
);

CREATE TABLE OnLineOrder (
    OrderID TEXT PRIMARY KEY,
    UserID INTEGER NOT NULL,
    Accounts TEXT NOT NULL,
    ShareID INTEGER NOT NULL,
    CardTotal INTEGER NOT NULL,
    CardTypeID INTEGER NOT NULL,
    OrderAmount INTEGER NOT NULL,
    Score INTEGER NOT NULL DEFAULT 0,
    OperUserID INTEGER NOT NULL DEFAULT 0,
    IPAddress TEXT,
    OrderStatus INTEGER NOT NULL DEFAULT 0,
    ApplyDate TEXT NOT NULL,
    PayDate TEXT,
    PayIP TEXT
);

CREATE TABLE LivCard (
    SerialID TEXT PRIMARY KEY,
    Password TEXT NOT NULL,
    CardPrice INTEGER NOT NULL,
    Score INTEGER NOT NULL,
    UserID INTEGER,
    Accounts TEXT,
    OperUserID INTEGER,
    UseDate TEXT,
    UseIP TEXT
);

CREATE TABLE News (
    NewsID INTEGER PRIMARY KEY AUTOINCREMENT,
    Title TEXT NOT NULL,
    Description TEXT NOT NULL DEFAULT '',
    InfoType INTEGER NOT NULL,
    Platform INTEGER NOT NULL DEFAULT 0,
    Status INTEGER NOT NULL DEFAULT 1,
    IssueDate TEXT NOT NULL
);

CREATE TABLE Roulette (
    Id INTEGER PRIMARY KEY,
    PrizeId INTEGER NOT NULL,
    PrizeName TEXT NOT NULL,
    Probability INTEGER NOT NULL,
    Sequence INTEGER NOT NULL UNIQUE,
    Score INTEGER NOT NULL DEFAULT 0,
    Gold INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE RecordInsure (
    RecordID INTEGER PRIMARY KEY AUTOINCREMENT,
    SourceUserID INTEGER NOT NULL,
    TargetUserID INTEGER NOT NULL,
    SwapScore INTEGER NOT NULL,
    TradeType INTEGER NOT NULL,
    ClientIP TEXT,
    CollectNote TEXT,
    CollectDate TEXT NOT NULL
);

INSERT INTO SystemSet (SetName, SetValue) VALUES
    ('SysIYPay', 'ThirdTypezhifubaoapp'),
    ('RechargeCenterEnabledTabs', '1,2,3'),
    ('HandlerServerIP', '127.0.0.1'),
    ('HandlerServerPort', '8600'),
    ('EscrowAccounts', 'escrow'),
    ('WalletPassword', 'wallet-pass'),
    ('CardFillCopyCode', '5D41402ABC4B2A76B9719D911017C592'),
    ('QQYouXiCenterKey', 'card-token-key'),
    ('MD5Key1', 'pc-card-key-1'),
    ('fileKey', 'pc-card-key-0'),
    ('AppServiceIP', '127.0.0.1'),
    ('AppServicePort', '8600'),
    ('BccNotifyUrl', 'http://127.0.0.1:8080/MobileRechargeCenter/notify.aspx'),
    ('BccAppID', 'local-pay-app'),
    ('BccAppSecret', 'local-pay-secret'),
    ('BeeCloudAppId', 'local-pay-app'),
    ('BeeCloudAppSecret', 'local-pay-secret'),
    ('SocketServerIp', '127.0.0.1'),
    ('SocketServerPort', '8600'),
    ('SocketSignKey', 'socket-sign-key'),
    ('SocketSignPrefix', 'socket'),
    ('LuckDrawScore', '100');

INSERT INTO SystemStatusInfo (StatusName, StatusValue) VALUES
    ('MinPayAccount', 10),
    ('MinPayAccountme', 100),
    ('RechargeMin', 10),
    ('VipLevel', 1),
    ('CurrencyExchangeRate', 10000);

INSERT INTO Roulette (Id, PrizeId, PrizeName, Probability, Sequence, Score, Gold) VALUES
    (1, 101, '100分', 30, 1, 100, 0),
    (2, 102, '500分', 20, 2, 500, 0),
    (3, 103, '1000分', 10, 3, 1000, 0),
    (4, 201, '10元宝', 15, 4, 0, 10),
    (5, 202, '50元宝', 10, 5, 0, 50),
    (6, 104, '5000分', 5, 6, 5000, 0),
    (7, 0, '谢谢参与', 8, 7, 0, 0),
    (8, 105, '10000分', 2, 8, 10000, 0);
