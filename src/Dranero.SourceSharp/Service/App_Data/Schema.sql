-- The service's tables, in types that SQL Server and SQLite both take, and the first administrator:
-- login admin with an empty password (PasswordHash: base64 SHA-256 of no bytes) in a group with every right.
CREATE TABLE Users (ID uniqueidentifier NOT NULL PRIMARY KEY, Login nvarchar(100) NOT NULL, Name nvarchar(200) NULL, Description nvarchar(500) NULL, IsLocked bit NOT NULL, CanChangePassword bit NOT NULL, PasswordHash nvarchar(64) NOT NULL);
CREATE TABLE Groups (ID uniqueidentifier NOT NULL PRIMARY KEY, Name nvarchar(100) NOT NULL, Description nvarchar(500) NULL, Rights int NOT NULL);
CREATE TABLE GroupMembers (GroupID uniqueidentifier NOT NULL, UserID uniqueidentifier NOT NULL);

INSERT INTO Users (ID, Login, Name, Description, IsLocked, CanChangePassword, PasswordHash) VALUES ('a0000000-0000-0000-0000-000000000001', 'admin', 'Administrator', NULL, 0, 1, '47DEQpj8HBSa+/TImW+5JCeuQeRkm5NMpJWZG3hSuFU=');
INSERT INTO Groups (ID, Name, Description, Rights) VALUES ('a0000000-0000-0000-0000-000000000002', 'Administrators', NULL, 511);
INSERT INTO GroupMembers (GroupID, UserID) VALUES ('a0000000-0000-0000-0000-000000000002', 'a0000000-0000-0000-0000-000000000001');

-- Depots; each has a root folder. DepotAccess lists the users and groups that may use a depot.
CREATE TABLE Depots (ID uniqueidentifier NOT NULL PRIMARY KEY, Name nvarchar(200) NOT NULL, Description nvarchar(1000) NULL, IsActive bit NOT NULL, RootID uniqueidentifier NOT NULL);
CREATE TABLE DepotAccess (DepotID uniqueidentifier NOT NULL, ObjectID uniqueidentifier NOT NULL);

-- The folders of the depots' trees; a root folder has no parent.
CREATE TABLE Folders (ID uniqueidentifier NOT NULL PRIMARY KEY, ParentID uniqueidentifier NULL, DepotID uniqueidentifier NOT NULL, Name nvarchar(255) NOT NULL, FolderType int NOT NULL, SourceID uniqueidentifier NULL, IsDeleted bit NOT NULL, Modified datetime NOT NULL, UserID uniqueidentifier NOT NULL);

-- One row a change, of tree objects and of SQL objects alike.
CREATE TABLE History (ID uniqueidentifier NOT NULL PRIMARY KEY, ObjectID uniqueidentifier NOT NULL, ParentID uniqueidentifier NULL, DepotID uniqueidentifier NULL, Action int NOT NULL, Version int NOT NULL, Name nvarchar(255) NULL, UserID uniqueidentifier NOT NULL, Created datetime NOT NULL, Comment ntext NULL);

-- Administration: the rights of a user or group (AccessObjectID) on an object of a depot.
CREATE TABLE Permissions (DepotID uniqueidentifier NOT NULL, ObjectID uniqueidentifier NOT NULL, AccessObjectID uniqueidentifier NOT NULL, Rights int NOT NULL, Modified datetime NOT NULL);

-- File transactions: the versions that wait under a transaction id (BeginFileTransaction) until CommitFileTransaction
-- checks them in; Version is the client's version.
CREATE TABLE FileTransactions (TranID uniqueidentifier NOT NULL, FileID uniqueidentifier NOT NULL, Version int NOT NULL, Data image NULL, Comment ntext NULL);

-- Folders, files and versions: a file's Version is its latest one, LockedBy the user who has it checked out (NULL when nobody);
-- FileVersions holds every version's content.
CREATE TABLE Files (ID uniqueidentifier NOT NULL PRIMARY KEY, ParentID uniqueidentifier NOT NULL, DepotID uniqueidentifier NOT NULL, Name nvarchar(255) NOT NULL, Version int NOT NULL, IsDeleted bit NOT NULL, Modified datetime NOT NULL, UserID uniqueidentifier NOT NULL, LockedBy uniqueidentifier NULL, LockDate datetime NULL);
CREATE TABLE FileVersions (FileID uniqueidentifier NOT NULL, Version int NOT NULL, Data image NULL, Size int NOT NULL, UserID uniqueidentifier NOT NULL, Created datetime NOT NULL, Comment ntext NULL, PRIMARY KEY (FileID, Version));

-- SQL projects. A label is a SqlProjects row with IsLabel = 1 whose SourceID is the labelled project;
-- SqlLabelItems keeps the versions its objects had. SqlObjects holds each object's latest Version and lock.
CREATE TABLE SqlProjects (ID uniqueidentifier NOT NULL PRIMARY KEY, DepotID uniqueidentifier NOT NULL, Name nvarchar(255) NOT NULL, SourceID uniqueidentifier NULL, IsLabel bit NOT NULL, IsDeleted bit NOT NULL, Created datetime NOT NULL, UserID uniqueidentifier NOT NULL, Comment ntext NULL);
CREATE TABLE SqlObjects (ID uniqueidentifier NOT NULL PRIMARY KEY, ProjectID uniqueidentifier NOT NULL, Name nvarchar(255) NOT NULL, ObjectType int NOT NULL, Version int NOT NULL, IsDeleted bit NOT NULL, LockedBy uniqueidentifier NULL, SourceID uniqueidentifier NULL);
CREATE TABLE SqlObjectVersions (ObjectID uniqueidentifier NOT NULL, Version int NOT NULL, Owner nvarchar(128) NULL, Text ntext NULL, IsQuotedIdent bit NOT NULL, Created datetime NOT NULL, UserID uniqueidentifier NOT NULL, Comment ntext NULL);
CREATE TABLE SqlLabelItems (LabelID uniqueidentifier NOT NULL, ObjectID uniqueidentifier NOT NULL, Version int NOT NULL);
CREATE TABLE SqlGroups (ID uniqueidentifier NOT NULL PRIMARY KEY, ProjectID uniqueidentifier NOT NULL, Name nvarchar(255) NOT NULL);
CREATE TABLE SqlGroupMembers (GroupID uniqueidentifier NOT NULL, ObjectID uniqueidentifier NOT NULL);

-- Tree refresh: the folders that RefreshTree sent to a client's refresh, until ConfirmRefresh forgets them.
CREATE TABLE RefreshFolders (ClientID uniqueidentifier NOT NULL, RefreshID uniqueidentifier NOT NULL, FolderID uniqueidentifier NOT NULL);
