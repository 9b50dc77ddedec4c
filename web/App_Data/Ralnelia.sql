-- Ralnelia Blog: tables and seed rows (SQL Server).
CREATE TABLE [Ralnelia_Users] (
    [UserID] int IDENTITY(1,1) PRIMARY KEY,
    [IsLocked] int NOT NULL DEFAULT 0,
    [UserType] int NOT NULL DEFAULT 0,
    [UserName] nvarchar(100) NOT NULL DEFAULT '',
    [UserPass] nvarchar(50) NOT NULL DEFAULT '',
    [NickName] nvarchar(50) NOT NULL DEFAULT '',
    [UserFace] nvarchar(200) NOT NULL DEFAULT '',
    [UserSign] nvarchar(200) NOT NULL DEFAULT '',
    [AddTime] datetime NULL,
    [LoginIP] nvarchar(50) NOT NULL DEFAULT '',
    [LoginTime] datetime NULL,
    [PostCount] int NOT NULL DEFAULT 0,
    [CommentCount] int NOT NULL DEFAULT 0
)
GO
CREATE TABLE [Ralnelia_UFails] (
    [UserName] nvarchar(100) NOT NULL DEFAULT '',
    [LoginIP] nvarchar(50) NOT NULL DEFAULT '',
    [LoginTime] datetime NULL,
    [FailNum] int NOT NULL DEFAULT 0
)
GO
CREATE TABLE [Ralnelia_UOnlines] (
    [UserName] nvarchar(100) NOT NULL DEFAULT '',
    [OSessionID] nvarchar(100) NOT NULL DEFAULT '',
    [LoginIP] nvarchar(50) NOT NULL DEFAULT '',
    [LoginTime] datetime NULL,
    [UpdateTime] datetime NULL
)
GO
CREATE TABLE [Ralnelia_Posts] (
    [PostID] int IDENTITY(1,1) PRIMARY KEY,
    [IsDraft] int NOT NULL DEFAULT 0,
    [CategoryID] int NOT NULL DEFAULT 0,
    [UserID] int NOT NULL DEFAULT 0,
    [Title] nvarchar(100) NOT NULL DEFAULT '',
    [Intro] nvarchar(1000) NOT NULL DEFAULT '',
    [Content] nvarchar(max) NOT NULL DEFAULT '',
    [IsComment] int NOT NULL DEFAULT 0,
    [IsTop] int NOT NULL DEFAULT 0,
    [IsElite] int NOT NULL DEFAULT 0,
    [ViewCount] int NOT NULL DEFAULT 0,
    [CommentCount] int NOT NULL DEFAULT 0,
    [Keywords] nvarchar(200) NOT NULL DEFAULT '',
    [Description] nvarchar(400) NOT NULL DEFAULT '',
    [AddIP] nvarchar(50) NOT NULL DEFAULT '',
    [AddTime] datetime NULL,
    [UpdateTime] datetime NULL,
    [IsPic] int NOT NULL DEFAULT 0,
    [PicPath] nvarchar(400) NOT NULL DEFAULT '',
    [VisitFile] nvarchar(200) NOT NULL DEFAULT '',
    [VisitUrl] nvarchar(400) NOT NULL DEFAULT ''
)
GO
CREATE TABLE [Ralnelia_Categorys] (
    [CategoryID] int IDENTITY(1,1) PRIMARY KEY,
    [IsOnTop] int NOT NULL DEFAULT 0,
    [OrderID] int NOT NULL DEFAULT 0,
    [CategoryName] nvarchar(100) NOT NULL DEFAULT '',
    [CategoryDir] nvarchar(100) NOT NULL DEFAULT '',
    [CategoryIntro] nvarchar(400) NOT NULL DEFAULT '',
    [PostCount] int NOT NULL DEFAULT 0,
    [CommentCount] int NOT NULL DEFAULT 0,
    [Keywords] nvarchar(200) NOT NULL DEFAULT '',
    [Description] nvarchar(400) NOT NULL DEFAULT '',
    [VisitUrl] nvarchar(400) NOT NULL DEFAULT ''
)
GO
CREATE TABLE [Ralnelia_Comments] (
    [CommentID] int IDENTITY(1,1) PRIMARY KEY,
    [CategoryID] int NOT NULL DEFAULT 0,
    [PostID] int NOT NULL DEFAULT 0,
    [UserID] int NOT NULL DEFAULT 0,
    [Nickname] nvarchar(50) NOT NULL DEFAULT '',
    [Content] nvarchar(max) NOT NULL DEFAULT '',
    [IsElite] int NOT NULL DEFAULT 0,
    [PubIP] nvarchar(50) NOT NULL DEFAULT '',
    [PubTime] datetime NULL
)
GO
CREATE TABLE [Ralnelia_Tags] (
    [TagID] int IDENTITY(1,1) PRIMARY KEY,
    [TagLen] int NOT NULL DEFAULT 0,
    [TagText] nvarchar(100) NOT NULL DEFAULT '',
    [HitCount] int NOT NULL DEFAULT 0,
    [CiteCount] int NOT NULL DEFAULT 0,
    [Keywords] nvarchar(200) NOT NULL DEFAULT '',
    [Description] nvarchar(400) NOT NULL DEFAULT '',
    [IsElite] int NOT NULL DEFAULT 0,
    [UpdateTime] datetime NULL
)
GO
CREATE TABLE [Ralnelia_ALinks] (
    [LinkID] int IDENTITY(1,1) PRIMARY KEY,
    [LinkName] nvarchar(100) NOT NULL DEFAULT '',
    [LinkDes] nvarchar(400) NOT NULL DEFAULT '',
    [LinkUrl] nvarchar(200) NOT NULL DEFAULT ''
)
GO
CREATE TABLE [Ralnelia_Labels] (
    [LabelID] int IDENTITY(1,1) PRIMARY KEY,
    [IsSystem] int NOT NULL DEFAULT 0,
    [OrderID] int NOT NULL DEFAULT 0,
    [LabelTitle] nvarchar(100) NOT NULL DEFAULT '',
    [LabelName] nvarchar(100) NOT NULL DEFAULT '',
    [LabelContent] nvarchar(max) NOT NULL DEFAULT ''
)
GO
CREATE TABLE [Ralnelia_Atts] (
    [AttID] int IDENTITY(1,1) PRIMARY KEY,
    [PostID] int NOT NULL DEFAULT 0,
    [AttName] nvarchar(200) NOT NULL DEFAULT '',
    [AttPath] nvarchar(400) NOT NULL DEFAULT '',
    [AttSize] int NOT NULL DEFAULT 0,
    [AddTime] datetime NULL
)
GO
INSERT INTO [Ralnelia_Users]([IsLocked],[UserType],[UserName],[UserPass],[NickName],[UserFace],[UserSign],[AddTime],[LoginIP],[LoginTime],[PostCount],[CommentCount])
VALUES(0,9,N'admin@example.com',N'59F2443A4317918CE29AD28A14E1BDB7',N'admin',N'',N'','2026-01-01 00:00:00',N'127.0.0.1','2026-01-01 00:00:00',0,0)
GO
INSERT INTO [Ralnelia_Categorys]([IsOnTop],[OrderID],[CategoryName],[CategoryDir],[CategoryIntro],[PostCount],[CommentCount],[Keywords],[Description],[VisitUrl])
VALUES(0,1,N'默认分类',N'default',N'',0,0,N'',N'',N'')
GO
INSERT INTO [Ralnelia_Labels]([IsSystem],[OrderID],[LabelTitle],[LabelName],[LabelContent])
VALUES(1,1,N'页脚',N'footer',N'Copyright &copy; 2026 Ralnelia Blog. All rights reserved.')
GO
