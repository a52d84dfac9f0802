-- The service's tables, in types that SQL Server and SQLite both take, and the first administrator:
-- login admin with an empty password (PasswordHash: base64 SHA-256 of no bytes) in a group with every right.
CREATE TABLE Users (ID uniqueidentifier NOT NULL PRIMARY KEY, Login nvarchar(100) NOT NULL, Name nvarchar(200) NULL, Description nvarchar(500) NULL, IsLocked bit NOT NULL, CanChangePassword bit NOT NULL, PasswordHash nvarchar(64) NOT NULL);
CREATE TABLE Groups (ID uniqueidentifier NOT NULL PRIMARY KEY, Name nvarchar(100) NOT NULL, Description nvarchar(500) NULL, Rights int NOT NULL);
CREATE TABLE GroupMembers (GroupID uniqueidentifier NOT NULL, UserID uniqueidentifier NOT NULL);

INSERT INTO Users (ID, Login, Name, Description, IsLocked, CanChangePassword, PasswordHash) VALUES ('a0000000-0000-0000-0000-000000000001', 'admin', 'Administrator', NULL, 0, 1, '47DEQpj8HBSa+/TImW+5JCeuQeRkm5NMpJWZG3hSuFU=');
INSERT INTO Groups (ID, Name, Description, Rights) VALUES ('a0000000-0000-0000-0000-000000000002', 'Administrators', NULL, 511);
INSERT INTO GroupMembers (GroupID, UserID) VALUES ('a0000000-0000-0000-0000-000000000002', 'a0000000-0000-0000-0000-000000000001');
