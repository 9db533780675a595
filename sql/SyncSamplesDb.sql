-- Server schema of the sync sample on MariaDB, which stands in for SQL Server: the databases dbo and
-- Sales play the role of SQL Server's schemas. Each table records when a row was created and last
-- changed (anchors from the sequence dbo.sync_anchor) and which client made the last change (NULL for
-- a change made on the server itself; the sync procedures name the client in @sync_client_id). Each
-- deleted row is kept in the table's tombstone table.

CREATE DATABASE dbo;
CREATE DATABASE Sales;

CREATE SEQUENCE dbo.sync_anchor;

DELIMITER //

CREATE PROCEDURE dbo.sync_sp_SelectNewAnchor(OUT sync_new_received_anchor BIGINT)
    SET sync_new_received_anchor = NEXTVAL(dbo.sync_anchor) //

-- Artifact

CREATE TABLE dbo.Artifact (
    ArtifactId CHAR(36) NOT NULL,
    ArtifactName VARCHAR(100),
    ArtifactDescr VARCHAR(500),
    sync_create_anchor BIGINT,
    sync_update_anchor BIGINT,
    sync_update_client VARBINARY(16),
    PRIMARY KEY (ArtifactId)
) //

CREATE TABLE dbo.Artifact_tombstone (
    ArtifactId CHAR(36) NOT NULL,
    sync_delete_anchor BIGINT NOT NULL,
    sync_delete_client VARBINARY(16),
    PRIMARY KEY (ArtifactId)
) //

CREATE TRIGGER dbo.Artifact_sync_insert BEFORE INSERT ON dbo.Artifact FOR EACH ROW
BEGIN
    SET NEW.sync_create_anchor = NEXTVAL(dbo.sync_anchor);
    SET NEW.sync_update_anchor = NEW.sync_create_anchor;
    SET NEW.sync_update_client = @sync_client_id;
    DELETE FROM dbo.Artifact_tombstone WHERE ArtifactId = NEW.ArtifactId;
END //

CREATE TRIGGER dbo.Artifact_sync_update BEFORE UPDATE ON dbo.Artifact FOR EACH ROW
    SET NEW.sync_update_anchor = NEXTVAL(dbo.sync_anchor), NEW.sync_update_client = @sync_client_id //

CREATE TRIGGER dbo.Artifact_sync_delete AFTER DELETE ON dbo.Artifact FOR EACH ROW
    REPLACE INTO dbo.Artifact_tombstone (ArtifactId, sync_delete_anchor, sync_delete_client)
        VALUES (OLD.ArtifactId, NEXTVAL(dbo.sync_anchor), @sync_client_id) //

CREATE PROCEDURE dbo.sync_sp_Artifact_ApplyInsert(ArtifactId CHAR(36), ArtifactName VARCHAR(100), ArtifactDescr VARCHAR(500),
    sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), OUT sync_row_count INT)
BEGIN
    SET @sync_client_id = sync_client_id_binary;
    INSERT INTO dbo.Artifact (ArtifactId, ArtifactName, ArtifactDescr)
        SELECT ArtifactId, ArtifactName, ArtifactDescr FROM DUAL
        WHERE NOT EXISTS (SELECT 1 FROM dbo.Artifact t WHERE t.ArtifactId = ArtifactId);
    SET sync_row_count = ROW_COUNT();
    SET @sync_client_id = NULL;
END //

CREATE PROCEDURE dbo.sync_sp_Artifact_ApplyUpdate(ArtifactId CHAR(36), ArtifactName VARCHAR(100), ArtifactDescr VARCHAR(500),
    sync_force_write BOOL, sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), OUT sync_row_count INT)
BEGIN
    SET @sync_client_id = sync_client_id_binary;
    UPDATE dbo.Artifact t SET t.ArtifactName = ArtifactName, t.ArtifactDescr = ArtifactDescr
        WHERE t.ArtifactId = ArtifactId
        AND (sync_force_write = 1 OR t.sync_update_anchor <= sync_last_received_anchor
            OR t.sync_update_client <=> sync_client_id_binary);
    SET sync_row_count = ROW_COUNT();
    SET @sync_client_id = NULL;
END //

CREATE PROCEDURE dbo.sync_sp_Artifact_ApplyDelete(ArtifactId CHAR(36),
    sync_client_id_binary VARBINARY(16), sync_force_write BOOL, sync_last_received_anchor BIGINT, OUT sync_row_count INT)
BEGIN
    SET @sync_client_id = sync_client_id_binary;
    DELETE t FROM dbo.Artifact t
        WHERE t.ArtifactId = ArtifactId
        AND (sync_force_write = 1 OR t.sync_update_anchor <= sync_last_received_anchor
            OR t.sync_update_client <=> sync_client_id_binary);
    SET sync_row_count = ROW_COUNT();
    SET @sync_client_id = NULL;
END //

CREATE PROCEDURE dbo.sync_sp_Artifact_GetUpdateConflict(ArtifactId CHAR(36))
    SELECT t.ArtifactId, t.ArtifactName, t.ArtifactDescr FROM dbo.Artifact t WHERE t.ArtifactId = ArtifactId //

CREATE PROCEDURE dbo.sync_sp_Artifact_GetDeleteConflict(ArtifactId CHAR(36), sync_last_received_anchor BIGINT)
    SELECT t.ArtifactId FROM dbo.Artifact_tombstone t
        WHERE t.ArtifactId = ArtifactId AND t.sync_delete_anchor > IFNULL(sync_last_received_anchor, 0) //

CREATE PROCEDURE dbo.sync_sp_Artifact_SelectIncrementalInserts(sync_initialized BOOL,
    sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), sync_new_received_anchor BIGINT)
    SELECT t.ArtifactId, t.ArtifactName, t.ArtifactDescr FROM dbo.Artifact t
        WHERE NOT sync_initialized
        OR (t.sync_create_anchor > sync_last_received_anchor AND t.sync_create_anchor <= sync_new_received_anchor
            AND NOT (t.sync_update_client <=> sync_client_id_binary)) //

CREATE PROCEDURE dbo.sync_sp_Artifact_SelectIncrementalUpdates(sync_initialized BOOL,
    sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), sync_new_received_anchor BIGINT)
    SELECT t.ArtifactId, t.ArtifactName, t.ArtifactDescr FROM dbo.Artifact t
        WHERE sync_initialized
        AND t.sync_update_anchor > sync_last_received_anchor AND t.sync_update_anchor <= sync_new_received_anchor
        AND t.sync_create_anchor <= sync_last_received_anchor
        AND NOT (t.sync_update_client <=> sync_client_id_binary) //

CREATE PROCEDURE dbo.sync_sp_Artifact_SelectIncrementalDeletes(sync_initialized BOOL,
    sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), sync_new_received_anchor BIGINT)
    SELECT t.ArtifactId FROM dbo.Artifact_tombstone t
        WHERE sync_initialized
        AND t.sync_delete_anchor > sync_last_received_anchor AND t.sync_delete_anchor <= sync_new_received_anchor
        AND NOT (t.sync_delete_client <=> sync_client_id_binary) //

-- ArtifactDocument

CREATE TABLE dbo.ArtifactDocument (
    ArtifactId CHAR(36) NOT NULL,
    ArtifactFile LONGBLOB,
    DocumentName VARCHAR(255),
    sync_create_anchor BIGINT,
    sync_update_anchor BIGINT,
    sync_update_client VARBINARY(16),
    PRIMARY KEY (ArtifactId)
) //

CREATE TABLE dbo.ArtifactDocument_tombstone (
    ArtifactId CHAR(36) NOT NULL,
    sync_delete_anchor BIGINT NOT NULL,
    sync_delete_client VARBINARY(16),
    PRIMARY KEY (ArtifactId)
) //

CREATE TRIGGER dbo.ArtifactDocument_sync_insert BEFORE INSERT ON dbo.ArtifactDocument FOR EACH ROW
BEGIN
    SET NEW.sync_create_anchor = NEXTVAL(dbo.sync_anchor);
    SET NEW.sync_update_anchor = NEW.sync_create_anchor;
    SET NEW.sync_update_client = @sync_client_id;
    DELETE FROM dbo.ArtifactDocument_tombstone WHERE ArtifactId = NEW.ArtifactId;
END //

CREATE TRIGGER dbo.ArtifactDocument_sync_update BEFORE UPDATE ON dbo.ArtifactDocument FOR EACH ROW
    SET NEW.sync_update_anchor = NEXTVAL(dbo.sync_anchor), NEW.sync_update_client = @sync_client_id //

CREATE TRIGGER dbo.ArtifactDocument_sync_delete AFTER DELETE ON dbo.ArtifactDocument FOR EACH ROW
    REPLACE INTO dbo.ArtifactDocument_tombstone (ArtifactId, sync_delete_anchor, sync_delete_client)
        VALUES (OLD.ArtifactId, NEXTVAL(dbo.sync_anchor), @sync_client_id) //

CREATE PROCEDURE dbo.sync_sp_ArtifactDocument_ApplyInsert(ArtifactId CHAR(36), ArtifactFile LONGBLOB, DocumentName VARCHAR(255),
    sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), OUT sync_row_count INT)
BEGIN
    SET @sync_client_id = sync_client_id_binary;
    INSERT INTO dbo.ArtifactDocument (ArtifactId, ArtifactFile, DocumentName)
        SELECT ArtifactId, ArtifactFile, DocumentName FROM DUAL
        WHERE NOT EXISTS (SELECT 1 FROM dbo.ArtifactDocument t WHERE t.ArtifactId = ArtifactId);
    SET sync_row_count = ROW_COUNT();
    SET @sync_client_id = NULL;
END //

CREATE PROCEDURE dbo.sync_sp_ArtifactDocument_ApplyUpdate(ArtifactId CHAR(36), ArtifactFile LONGBLOB, DocumentName VARCHAR(255),
    sync_force_write BOOL, sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), OUT sync_row_count INT)
BEGIN
    SET @sync_client_id = sync_client_id_binary;
    UPDATE dbo.ArtifactDocument t SET t.ArtifactFile = ArtifactFile, t.DocumentName = DocumentName
        WHERE t.ArtifactId = ArtifactId
        AND (sync_force_write = 1 OR t.sync_update_anchor <= sync_last_received_anchor
            OR t.sync_update_client <=> sync_client_id_binary);
    SET sync_row_count = ROW_COUNT();
    SET @sync_client_id = NULL;
END //

CREATE PROCEDURE dbo.sync_sp_ArtifactDocument_ApplyDelete(ArtifactId CHAR(36),
    sync_client_id_binary VARBINARY(16), sync_force_write BOOL, sync_last_received_anchor BIGINT, OUT sync_row_count INT)
BEGIN
    SET @sync_client_id = sync_client_id_binary;
    DELETE t FROM dbo.ArtifactDocument t
        WHERE t.ArtifactId = ArtifactId
        AND (sync_force_write = 1 OR t.sync_update_anchor <= sync_last_received_anchor
            OR t.sync_update_client <=> sync_client_id_binary);
    SET sync_row_count = ROW_COUNT();
    SET @sync_client_id = NULL;
END //

CREATE PROCEDURE dbo.sync_sp_ArtifactDocument_GetUpdateConflict(ArtifactId CHAR(36))
    SELECT t.ArtifactId, t.ArtifactFile, t.DocumentName FROM dbo.ArtifactDocument t WHERE t.ArtifactId = ArtifactId //

CREATE PROCEDURE dbo.sync_sp_ArtifactDocument_GetDeleteConflict(ArtifactId CHAR(36), sync_last_received_anchor BIGINT)
    SELECT t.ArtifactId FROM dbo.ArtifactDocument_tombstone t
        WHERE t.ArtifactId = ArtifactId AND t.sync_delete_anchor > IFNULL(sync_last_received_anchor, 0) //

CREATE PROCEDURE dbo.sync_sp_ArtifactDocument_SelectIncrementalInserts(sync_initialized BOOL,
    sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), sync_new_received_anchor BIGINT)
    SELECT t.ArtifactId, t.ArtifactFile, t.DocumentName FROM dbo.ArtifactDocument t
        WHERE NOT sync_initialized
        OR (t.sync_create_anchor > sync_last_received_anchor AND t.sync_create_anchor <= sync_new_received_anchor
            AND NOT (t.sync_update_client <=> sync_client_id_binary)) //

CREATE PROCEDURE dbo.sync_sp_ArtifactDocument_SelectIncrementalUpdates(sync_initialized BOOL,
    sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), sync_new_received_anchor BIGINT)
    SELECT t.ArtifactId, t.ArtifactFile, t.DocumentName FROM dbo.ArtifactDocument t
        WHERE sync_initialized
        AND t.sync_update_anchor > sync_last_received_anchor AND t.sync_update_anchor <= sync_new_received_anchor
        AND t.sync_create_anchor <= sync_last_received_anchor
        AND NOT (t.sync_update_client <=> sync_client_id_binary) //

CREATE PROCEDURE dbo.sync_sp_ArtifactDocument_SelectIncrementalDeletes(sync_initialized BOOL,
    sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), sync_new_received_anchor BIGINT)
    SELECT t.ArtifactId FROM dbo.ArtifactDocument_tombstone t
        WHERE sync_initialized
        AND t.sync_delete_anchor > sync_last_received_anchor AND t.sync_delete_anchor <= sync_new_received_anchor
        AND NOT (t.sync_delete_client <=> sync_client_id_binary) //

-- Customer

CREATE TABLE Sales.Customer (
    CustomerId CHAR(36) NOT NULL,
    ArtifactId CHAR(36),
    CustomerName VARCHAR(100),
    SalesPerson VARCHAR(100),
    CustomerType VARCHAR(50),
    sync_create_anchor BIGINT,
    sync_update_anchor BIGINT,
    sync_update_client VARBINARY(16),
    PRIMARY KEY (CustomerId)
) //

CREATE TABLE Sales.Customer_tombstone (
    CustomerId CHAR(36) NOT NULL,
    sync_delete_anchor BIGINT NOT NULL,
    sync_delete_client VARBINARY(16),
    PRIMARY KEY (CustomerId)
) //

CREATE TRIGGER Sales.Customer_sync_insert BEFORE INSERT ON Sales.Customer FOR EACH ROW
BEGIN
    SET NEW.sync_create_anchor = NEXTVAL(dbo.sync_anchor);
    SET NEW.sync_update_anchor = NEW.sync_create_anchor;
    SET NEW.sync_update_client = @sync_client_id;
    DELETE FROM Sales.Customer_tombstone WHERE CustomerId = NEW.CustomerId;
END //

CREATE TRIGGER Sales.Customer_sync_update BEFORE UPDATE ON Sales.Customer FOR EACH ROW
    SET NEW.sync_update_anchor = NEXTVAL(dbo.sync_anchor), NEW.sync_update_client = @sync_client_id //

CREATE TRIGGER Sales.Customer_sync_delete AFTER DELETE ON Sales.Customer FOR EACH ROW
    REPLACE INTO Sales.Customer_tombstone (CustomerId, sync_delete_anchor, sync_delete_client)
        VALUES (OLD.CustomerId, NEXTVAL(dbo.sync_anchor), @sync_client_id) //

CREATE PROCEDURE Sales.sync_sp_Customer_ApplyInsert(CustomerId CHAR(36), ArtifactId CHAR(36), CustomerName VARCHAR(100), SalesPerson VARCHAR(100), CustomerType VARCHAR(50),
    sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), OUT sync_row_count INT)
BEGIN
    SET @sync_client_id = sync_client_id_binary;
    INSERT INTO Sales.Customer (CustomerId, ArtifactId, CustomerName, SalesPerson, CustomerType)
        SELECT CustomerId, ArtifactId, CustomerName, SalesPerson, CustomerType FROM DUAL
        WHERE NOT EXISTS (SELECT 1 FROM Sales.Customer t WHERE t.CustomerId = CustomerId);
    SET sync_row_count = ROW_COUNT();
    SET @sync_client_id = NULL;
END //

CREATE PROCEDURE Sales.sync_sp_Customer_ApplyUpdate(CustomerId CHAR(36), ArtifactId CHAR(36), CustomerName VARCHAR(100), SalesPerson VARCHAR(100), CustomerType VARCHAR(50),
    sync_force_write BOOL, sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), OUT sync_row_count INT)
BEGIN
    SET @sync_client_id = sync_client_id_binary;
    UPDATE Sales.Customer t SET t.ArtifactId = ArtifactId, t.CustomerName = CustomerName, t.SalesPerson = SalesPerson, t.CustomerType = CustomerType
        WHERE t.CustomerId = CustomerId
        AND (sync_force_write = 1 OR t.sync_update_anchor <= sync_last_received_anchor
            OR t.sync_update_client <=> sync_client_id_binary);
    SET sync_row_count = ROW_COUNT();
    SET @sync_client_id = NULL;
END //

CREATE PROCEDURE Sales.sync_sp_Customer_ApplyDelete(CustomerId CHAR(36),
    sync_client_id_binary VARBINARY(16), sync_force_write BOOL, sync_last_received_anchor BIGINT, OUT sync_row_count INT)
BEGIN
    SET @sync_client_id = sync_client_id_binary;
    DELETE t FROM Sales.Customer t
        WHERE t.CustomerId = CustomerId
        AND (sync_force_write = 1 OR t.sync_update_anchor <= sync_last_received_anchor
            OR t.sync_update_client <=> sync_client_id_binary);
    SET sync_row_count = ROW_COUNT();
    SET @sync_client_id = NULL;
END //

CREATE PROCEDURE Sales.sync_sp_Customer_GetUpdateConflict(CustomerId CHAR(36))
    SELECT t.CustomerId, t.ArtifactId, t.CustomerName, t.SalesPerson, t.CustomerType FROM Sales.Customer t WHERE t.CustomerId = CustomerId //

CREATE PROCEDURE Sales.sync_sp_Customer_GetDeleteConflict(CustomerId CHAR(36), sync_last_received_anchor BIGINT)
    SELECT t.CustomerId FROM Sales.Customer_tombstone t
        WHERE t.CustomerId = CustomerId AND t.sync_delete_anchor > IFNULL(sync_last_received_anchor, 0) //

CREATE PROCEDURE Sales.sync_sp_Customer_SelectIncrementalInserts(sync_initialized BOOL,
    sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), sync_new_received_anchor BIGINT)
    SELECT t.CustomerId, t.ArtifactId, t.CustomerName, t.SalesPerson, t.CustomerType FROM Sales.Customer t
        WHERE NOT sync_initialized
        OR (t.sync_create_anchor > sync_last_received_anchor AND t.sync_create_anchor <= sync_new_received_anchor
            AND NOT (t.sync_update_client <=> sync_client_id_binary)) //

CREATE PROCEDURE Sales.sync_sp_Customer_SelectIncrementalUpdates(sync_initialized BOOL,
    sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), sync_new_received_anchor BIGINT)
    SELECT t.CustomerId, t.ArtifactId, t.CustomerName, t.SalesPerson, t.CustomerType FROM Sales.Customer t
        WHERE sync_initialized
        AND t.sync_update_anchor > sync_last_received_anchor AND t.sync_update_anchor <= sync_new_received_anchor
        AND t.sync_create_anchor <= sync_last_received_anchor
        AND NOT (t.sync_update_client <=> sync_client_id_binary) //

CREATE PROCEDURE Sales.sync_sp_Customer_SelectIncrementalDeletes(sync_initialized BOOL,
    sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), sync_new_received_anchor BIGINT)
    SELECT t.CustomerId FROM Sales.Customer_tombstone t
        WHERE sync_initialized
        AND t.sync_delete_anchor > sync_last_received_anchor AND t.sync_delete_anchor <= sync_new_received_anchor
        AND NOT (t.sync_delete_client <=> sync_client_id_binary) //

-- CustomerContact

CREATE TABLE Sales.CustomerContact (
    CustomerId CHAR(36) NOT NULL,
    PhoneType VARCHAR(50) NOT NULL,
    PhoneNumber VARCHAR(50),
    sync_create_anchor BIGINT,
    sync_update_anchor BIGINT,
    sync_update_client VARBINARY(16),
    PRIMARY KEY (CustomerId, PhoneType)
) //

CREATE TABLE Sales.CustomerContact_tombstone (
    CustomerId CHAR(36) NOT NULL,
    PhoneType VARCHAR(50) NOT NULL,
    sync_delete_anchor BIGINT NOT NULL,
    sync_delete_client VARBINARY(16),
    PRIMARY KEY (CustomerId, PhoneType)
) //

CREATE TRIGGER Sales.CustomerContact_sync_insert BEFORE INSERT ON Sales.CustomerContact FOR EACH ROW
BEGIN
    SET NEW.sync_create_anchor = NEXTVAL(dbo.sync_anchor);
    SET NEW.sync_update_anchor = NEW.sync_create_anchor;
    SET NEW.sync_update_client = @sync_client_id;
    DELETE FROM Sales.CustomerContact_tombstone WHERE CustomerId = NEW.CustomerId AND PhoneType = NEW.PhoneType;
END //

CREATE TRIGGER Sales.CustomerContact_sync_update BEFORE UPDATE ON Sales.CustomerContact FOR EACH ROW
    SET NEW.sync_update_anchor = NEXTVAL(dbo.sync_anchor), NEW.sync_update_client = @sync_client_id //

CREATE TRIGGER Sales.CustomerContact_sync_delete AFTER DELETE ON Sales.CustomerContact FOR EACH ROW
    REPLACE INTO Sales.CustomerContact_tombstone (CustomerId, PhoneType, sync_delete_anchor, sync_delete_client)
        VALUES (OLD.CustomerId, OLD.PhoneType, NEXTVAL(dbo.sync_anchor), @sync_client_id) //

CREATE PROCEDURE Sales.sync_sp_CustomerContact_ApplyInsert(CustomerId CHAR(36), PhoneType VARCHAR(50), PhoneNumber VARCHAR(50),
    sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), OUT sync_row_count INT)
BEGIN
    SET @sync_client_id = sync_client_id_binary;
    INSERT INTO Sales.CustomerContact (CustomerId, PhoneType, PhoneNumber)
        SELECT CustomerId, PhoneType, PhoneNumber FROM DUAL
        WHERE NOT EXISTS (SELECT 1 FROM Sales.CustomerContact t WHERE t.CustomerId = CustomerId AND t.PhoneType = PhoneType);
    SET sync_row_count = ROW_COUNT();
    SET @sync_client_id = NULL;
END //

CREATE PROCEDURE Sales.sync_sp_CustomerContact_ApplyUpdate(CustomerId CHAR(36), PhoneType VARCHAR(50), PhoneNumber VARCHAR(50),
    sync_force_write BOOL, sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), OUT sync_row_count INT)
BEGIN
    SET @sync_client_id = sync_client_id_binary;
    UPDATE Sales.CustomerContact t SET t.PhoneNumber = PhoneNumber
        WHERE t.CustomerId = CustomerId AND t.PhoneType = PhoneType
        AND (sync_force_write = 1 OR t.sync_update_anchor <= sync_last_received_anchor
            OR t.sync_update_client <=> sync_client_id_binary);
    SET sync_row_count = ROW_COUNT();
    SET @sync_client_id = NULL;
END //

CREATE PROCEDURE Sales.sync_sp_CustomerContact_ApplyDelete(CustomerId CHAR(36), PhoneType VARCHAR(50),
    sync_client_id_binary VARBINARY(16), sync_force_write BOOL, sync_last_received_anchor BIGINT, OUT sync_row_count INT)
BEGIN
    SET @sync_client_id = sync_client_id_binary;
    DELETE t FROM Sales.CustomerContact t
        WHERE t.CustomerId = CustomerId AND t.PhoneType = PhoneType
        AND (sync_force_write = 1 OR t.sync_update_anchor <= sync_last_received_anchor
            OR t.sync_update_client <=> sync_client_id_binary);
    SET sync_row_count = ROW_COUNT();
    SET @sync_client_id = NULL;
END //

CREATE PROCEDURE Sales.sync_sp_CustomerContact_GetUpdateConflict(CustomerId CHAR(36), PhoneType VARCHAR(50))
    SELECT t.CustomerId, t.PhoneType, t.PhoneNumber FROM Sales.CustomerContact t WHERE t.CustomerId = CustomerId AND t.PhoneType = PhoneType //

CREATE PROCEDURE Sales.sync_sp_CustomerContact_GetDeleteConflict(CustomerId CHAR(36), PhoneType VARCHAR(50), sync_last_received_anchor BIGINT)
    SELECT t.CustomerId, t.PhoneType FROM Sales.CustomerContact_tombstone t
        WHERE t.CustomerId = CustomerId AND t.PhoneType = PhoneType AND t.sync_delete_anchor > IFNULL(sync_last_received_anchor, 0) //

CREATE PROCEDURE Sales.sync_sp_CustomerContact_SelectIncrementalInserts(sync_initialized BOOL,
    sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), sync_new_received_anchor BIGINT)
    SELECT t.CustomerId, t.PhoneType, t.PhoneNumber FROM Sales.CustomerContact t
        WHERE NOT sync_initialized
        OR (t.sync_create_anchor > sync_last_received_anchor AND t.sync_create_anchor <= sync_new_received_anchor
            AND NOT (t.sync_update_client <=> sync_client_id_binary)) //

CREATE PROCEDURE Sales.sync_sp_CustomerContact_SelectIncrementalUpdates(sync_initialized BOOL,
    sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), sync_new_received_anchor BIGINT)
    SELECT t.CustomerId, t.PhoneType, t.PhoneNumber FROM Sales.CustomerContact t
        WHERE sync_initialized
        AND t.sync_update_anchor > sync_last_received_anchor AND t.sync_update_anchor <= sync_new_received_anchor
        AND t.sync_create_anchor <= sync_last_received_anchor
        AND NOT (t.sync_update_client <=> sync_client_id_binary) //

CREATE PROCEDURE Sales.sync_sp_CustomerContact_SelectIncrementalDeletes(sync_initialized BOOL,
    sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), sync_new_received_anchor BIGINT)
    SELECT t.CustomerId, t.PhoneType FROM Sales.CustomerContact_tombstone t
        WHERE sync_initialized
        AND t.sync_delete_anchor > sync_last_received_anchor AND t.sync_delete_anchor <= sync_new_received_anchor
        AND NOT (t.sync_delete_client <=> sync_client_id_binary) //

-- OrderHeader

CREATE TABLE Sales.OrderHeader (
    OrderId CHAR(36) NOT NULL,
    CustomerId CHAR(36),
    OrderDate DATETIME,
    OrderStatus VARCHAR(50),
    sync_create_anchor BIGINT,
    sync_update_anchor BIGINT,
    sync_update_client VARBINARY(16),
    PRIMARY KEY (OrderId)
) //

CREATE TABLE Sales.OrderHeader_tombstone (
    OrderId CHAR(36) NOT NULL,
    sync_delete_anchor BIGINT NOT NULL,
    sync_delete_client VARBINARY(16),
    PRIMARY KEY (OrderId)
) //

CREATE TRIGGER Sales.OrderHeader_sync_insert BEFORE INSERT ON Sales.OrderHeader FOR EACH ROW
BEGIN
    SET NEW.sync_create_anchor = NEXTVAL(dbo.sync_anchor);
    SET NEW.sync_update_anchor = NEW.sync_create_anchor;
    SET NEW.sync_update_client = @sync_client_id;
    DELETE FROM Sales.OrderHeader_tombstone WHERE OrderId = NEW.OrderId;
END //

CREATE TRIGGER Sales.OrderHeader_sync_update BEFORE UPDATE ON Sales.OrderHeader FOR EACH ROW
    SET NEW.sync_update_anchor = NEXTVAL(dbo.sync_anchor), NEW.sync_update_client = @sync_client_id //

CREATE TRIGGER Sales.OrderHeader_sync_delete AFTER DELETE ON Sales.OrderHeader FOR EACH ROW
    REPLACE INTO Sales.OrderHeader_tombstone (OrderId, sync_delete_anchor, sync_delete_client)
        VALUES (OLD.OrderId, NEXTVAL(dbo.sync_anchor), @sync_client_id) //

CREATE PROCEDURE Sales.sync_sp_OrderHeader_ApplyInsert(OrderId CHAR(36), CustomerId CHAR(36), OrderDate DATETIME, OrderStatus VARCHAR(50),
    sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), OUT sync_row_count INT)
BEGIN
    SET @sync_client_id = sync_client_id_binary;
    INSERT INTO Sales.OrderHeader (OrderId, CustomerId, OrderDate, OrderStatus)
        SELECT OrderId, CustomerId, OrderDate, OrderStatus FROM DUAL
        WHERE NOT EXISTS (SELECT 1 FROM Sales.OrderHeader t WHERE t.OrderId = OrderId);
    SET sync_row_count = ROW_COUNT();
    SET @sync_client_id = NULL;
END //

CREATE PROCEDURE Sales.sync_sp_OrderHeader_ApplyUpdate(OrderId CHAR(36), CustomerId CHAR(36), OrderDate DATETIME, OrderStatus VARCHAR(50),
    sync_force_write BOOL, sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), OUT sync_row_count INT)
BEGIN
    SET @sync_client_id = sync_client_id_binary;
    UPDATE Sales.OrderHeader t SET t.CustomerId = CustomerId, t.OrderDate = OrderDate, t.OrderStatus = OrderStatus
        WHERE t.OrderId = OrderId
        AND (sync_force_write = 1 OR t.sync_update_anchor <= sync_last_received_anchor
            OR t.sync_update_client <=> sync_client_id_binary);
    SET sync_row_count = ROW_COUNT();
    SET @sync_client_id = NULL;
END //

CREATE PROCEDURE Sales.sync_sp_OrderHeader_ApplyDelete(OrderId CHAR(36),
    sync_client_id_binary VARBINARY(16), sync_force_write BOOL, sync_last_received_anchor BIGINT, OUT sync_row_count INT)
BEGIN
    SET @sync_client_id = sync_client_id_binary;
    DELETE t FROM Sales.OrderHeader t
        WHERE t.OrderId = OrderId
        AND (sync_force_write = 1 OR t.sync_update_anchor <= sync_last_received_anchor
            OR t.sync_update_client <=> sync_client_id_binary);
    SET sync_row_count = ROW_COUNT();
    SET @sync_client_id = NULL;
END //

CREATE PROCEDURE Sales.sync_sp_OrderHeader_GetUpdateConflict(OrderId CHAR(36))
    SELECT t.OrderId, t.CustomerId, t.OrderDate, t.OrderStatus FROM Sales.OrderHeader t WHERE t.OrderId = OrderId //

CREATE PROCEDURE Sales.sync_sp_OrderHeader_GetDeleteConflict(OrderId CHAR(36), sync_last_received_anchor BIGINT)
    SELECT t.OrderId FROM Sales.OrderHeader_tombstone t
        WHERE t.OrderId = OrderId AND t.sync_delete_anchor > IFNULL(sync_last_received_anchor, 0) //

CREATE PROCEDURE Sales.sync_sp_OrderHeader_SelectIncrementalInserts(sync_initialized BOOL,
    sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), sync_new_received_anchor BIGINT)
    SELECT t.OrderId, t.CustomerId, t.OrderDate, t.OrderStatus FROM Sales.OrderHeader t
        WHERE NOT sync_initialized
        OR (t.sync_create_anchor > sync_last_received_anchor AND t.sync_create_anchor <= sync_new_received_anchor
            AND NOT (t.sync_update_client <=> sync_client_id_binary)) //

CREATE PROCEDURE Sales.sync_sp_OrderHeader_SelectIncrementalUpdates(sync_initialized BOOL,
    sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), sync_new_received_anchor BIGINT)
    SELECT t.OrderId, t.CustomerId, t.OrderDate, t.OrderStatus FROM Sales.OrderHeader t
        WHERE sync_initialized
        AND t.sync_update_anchor > sync_last_received_anchor AND t.sync_update_anchor <= sync_new_received_anchor
        AND t.sync_create_anchor <= sync_last_received_anchor
        AND NOT (t.sync_update_client <=> sync_client_id_binary) //

CREATE PROCEDURE Sales.sync_sp_OrderHeader_SelectIncrementalDeletes(sync_initialized BOOL,
    sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), sync_new_received_anchor BIGINT)
    SELECT t.OrderId FROM Sales.OrderHeader_tombstone t
        WHERE sync_initialized
        AND t.sync_delete_anchor > sync_last_received_anchor AND t.sync_delete_anchor <= sync_new_received_anchor
        AND NOT (t.sync_delete_client <=> sync_client_id_binary) //

-- OrderDetail

CREATE TABLE Sales.OrderDetail (
    OrderId CHAR(36) NOT NULL,
    OrderDetailId INT NOT NULL,
    Product VARCHAR(100),
    Quantity INT,
    sync_create_anchor BIGINT,
    sync_update_anchor BIGINT,
    sync_update_client VARBINARY(16),
    PRIMARY KEY (OrderId, OrderDetailId)
) //

CREATE TABLE Sales.OrderDetail_tombstone (
    OrderId CHAR(36) NOT NULL,
    OrderDetailId INT NOT NULL,
    sync_delete_anchor BIGINT NOT NULL,
    sync_delete_client VARBINARY(16),
    PRIMARY KEY (OrderId, OrderDetailId)
) //

CREATE TRIGGER Sales.OrderDetail_sync_insert BEFORE INSERT ON Sales.OrderDetail FOR EACH ROW
BEGIN
    SET NEW.sync_create_anchor = NEXTVAL(dbo.sync_anchor);
    SET NEW.sync_update_anchor = NEW.sync_create_anchor;
    SET NEW.sync_update_client = @sync_client_id;
    DELETE FROM Sales.OrderDetail_tombstone WHERE OrderId = NEW.OrderId AND OrderDetailId = NEW.OrderDetailId;
END //

CREATE TRIGGER Sales.OrderDetail_sync_update BEFORE UPDATE ON Sales.OrderDetail FOR EACH ROW
    SET NEW.sync_update_anchor = NEXTVAL(dbo.sync_anchor), NEW.sync_update_client = @sync_client_id //

CREATE TRIGGER Sales.OrderDetail_sync_delete AFTER DELETE ON Sales.OrderDetail FOR EACH ROW
    REPLACE INTO Sales.OrderDetail_tombstone (OrderId, OrderDetailId, sync_delete_anchor, sync_delete_client)
        VALUES (OLD.OrderId, OLD.OrderDetailId, NEXTVAL(dbo.sync_anchor), @sync_client_id) //

CREATE PROCEDURE Sales.sync_sp_OrderDetail_ApplyInsert(OrderId CHAR(36), OrderDetailId INT, Product VARCHAR(100), Quantity INT,
    sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), OUT sync_row_count INT)
BEGIN
    SET @sync_client_id = sync_client_id_binary;
    INSERT INTO Sales.OrderDetail (OrderId, OrderDetailId, Product, Quantity)
        SELECT OrderId, OrderDetailId, Product, Quantity FROM DUAL
        WHERE NOT EXISTS (SELECT 1 FROM Sales.OrderDetail t WHERE t.OrderId = OrderId AND t.OrderDetailId = OrderDetailId);
    SET sync_row_count = ROW_COUNT();
    SET @sync_client_id = NULL;
END //

CREATE PROCEDURE Sales.sync_sp_OrderDetail_ApplyUpdate(OrderId CHAR(36), OrderDetailId INT, Product VARCHAR(100), Quantity INT,
    sync_force_write BOOL, sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), OUT sync_row_count INT)
BEGIN
    SET @sync_client_id = sync_client_id_binary;
    UPDATE Sales.OrderDetail t SET t.Product = Product, t.Quantity = Quantity
        WHERE t.OrderId = OrderId AND t.OrderDetailId = OrderDetailId
        AND (sync_force_write = 1 OR t.sync_update_anchor <= sync_last_received_anchor
            OR t.sync_update_client <=> sync_client_id_binary);
    SET sync_row_count = ROW_COUNT();
    SET @sync_client_id = NULL;
END //

CREATE PROCEDURE Sales.sync_sp_OrderDetail_ApplyDelete(OrderId CHAR(36), OrderDetailId INT,
    sync_client_id_binary VARBINARY(16), sync_force_write BOOL, sync_last_received_anchor BIGINT, OUT sync_row_count INT)
BEGIN
    SET @sync_client_id = sync_client_id_binary;
    DELETE t FROM Sales.OrderDetail t
        WHERE t.OrderId = OrderId AND t.OrderDetailId = OrderDetailId
        AND (sync_force_write = 1 OR t.sync_update_anchor <= sync_last_received_anchor
            OR t.sync_update_client <=> sync_client_id_binary);
    SET sync_row_count = ROW_COUNT();
    SET @sync_client_id = NULL;
END //

CREATE PROCEDURE Sales.sync_sp_OrderDetail_GetUpdateConflict(OrderId CHAR(36), OrderDetailId INT)
    SELECT t.OrderId, t.OrderDetailId, t.Product, t.Quantity FROM Sales.OrderDetail t WHERE t.OrderId = OrderId AND t.OrderDetailId = OrderDetailId //

CREATE PROCEDURE Sales.sync_sp_OrderDetail_GetDeleteConflict(OrderId CHAR(36), OrderDetailId INT, sync_last_received_anchor BIGINT)
    SELECT t.OrderId, t.OrderDetailId FROM Sales.OrderDetail_tombstone t
        WHERE t.OrderId = OrderId AND t.OrderDetailId = OrderDetailId AND t.sync_delete_anchor > IFNULL(sync_last_received_anchor, 0) //

CREATE PROCEDURE Sales.sync_sp_OrderDetail_SelectIncrementalInserts(sync_initialized BOOL,
    sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), sync_new_received_anchor BIGINT)
    SELECT t.OrderId, t.OrderDetailId, t.Product, t.Quantity FROM Sales.OrderDetail t
        WHERE NOT sync_initialized
        OR (t.sync_create_anchor > sync_last_received_anchor AND t.sync_create_anchor <= sync_new_received_anchor
            AND NOT (t.sync_update_client <=> sync_client_id_binary)) //

CREATE PROCEDURE Sales.sync_sp_OrderDetail_SelectIncrementalUpdates(sync_initialized BOOL,
    sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), sync_new_received_anchor BIGINT)
    SELECT t.OrderId, t.OrderDetailId, t.Product, t.Quantity FROM Sales.OrderDetail t
        WHERE sync_initialized
        AND t.sync_update_anchor > sync_last_received_anchor AND t.sync_update_anchor <= sync_new_received_anchor
        AND t.sync_create_anchor <= sync_last_received_anchor
        AND NOT (t.sync_update_client <=> sync_client_id_binary) //

CREATE PROCEDURE Sales.sync_sp_OrderDetail_SelectIncrementalDeletes(sync_initialized BOOL,
    sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), sync_new_received_anchor BIGINT)
    SELECT t.OrderId, t.OrderDetailId FROM Sales.OrderDetail_tombstone t
        WHERE sync_initialized
        AND t.sync_delete_anchor > sync_last_received_anchor AND t.sync_delete_anchor <= sync_new_received_anchor
        AND NOT (t.sync_delete_client <=> sync_client_id_binary) //

-- Vendor

CREATE TABLE Sales.Vendor (
    VendorId CHAR(36) NOT NULL,
    VendorName VARCHAR(100),
    CreditRating TINYINT UNSIGNED,
    PreferredVendor BOOL,
    sync_create_anchor BIGINT,
    sync_update_anchor BIGINT,
    sync_update_client VARBINARY(16),
    PRIMARY KEY (VendorId)
) //

CREATE TABLE Sales.Vendor_tombstone (
    VendorId CHAR(36) NOT NULL,
    sync_delete_anchor BIGINT NOT NULL,
    sync_delete_client VARBINARY(16),
    PRIMARY KEY (VendorId)
) //

CREATE TRIGGER Sales.Vendor_sync_insert BEFORE INSERT ON Sales.Vendor FOR EACH ROW
BEGIN
    SET NEW.sync_create_anchor = NEXTVAL(dbo.sync_anchor);
    SET NEW.sync_update_anchor = NEW.sync_create_anchor;
    SET NEW.sync_update_client = @sync_client_id;
    DELETE FROM Sales.Vendor_tombstone WHERE VendorId = NEW.VendorId;
END //

CREATE TRIGGER Sales.Vendor_sync_update BEFORE UPDATE ON Sales.Vendor FOR EACH ROW
    SET NEW.sync_update_anchor = NEXTVAL(dbo.sync_anchor), NEW.sync_update_client = @sync_client_id //

CREATE TRIGGER Sales.Vendor_sync_delete AFTER DELETE ON Sales.Vendor FOR EACH ROW
    REPLACE INTO Sales.Vendor_tombstone (VendorId, sync_delete_anchor, sync_delete_client)
        VALUES (OLD.VendorId, NEXTVAL(dbo.sync_anchor), @sync_client_id) //

CREATE PROCEDURE Sales.sync_sp_Vendor_ApplyInsert(VendorId CHAR(36), VendorName VARCHAR(100), CreditRating TINYINT UNSIGNED, PreferredVendor BOOL,
    sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), OUT sync_row_count INT)
BEGIN
    SET @sync_client_id = sync_client_id_binary;
    INSERT INTO Sales.Vendor (VendorId, VendorName, CreditRating, PreferredVendor)
        SELECT VendorId, VendorName, CreditRating, PreferredVendor FROM DUAL
        WHERE NOT EXISTS (SELECT 1 FROM Sales.Vendor t WHERE t.VendorId = VendorId);
    SET sync_row_count = ROW_COUNT();
    SET @sync_client_id = NULL;
END //

CREATE PROCEDURE Sales.sync_sp_Vendor_ApplyUpdate(VendorId CHAR(36), VendorName VARCHAR(100), CreditRating TINYINT UNSIGNED, PreferredVendor BOOL,
    sync_force_write BOOL, sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), OUT sync_row_count INT)
BEGIN
    SET @sync_client_id = sync_client_id_binary;
    UPDATE Sales.Vendor t SET t.VendorName = VendorName, t.CreditRating = CreditRating, t.PreferredVendor = PreferredVendor
        WHERE t.VendorId = VendorId
        AND (sync_force_write = 1 OR t.sync_update_anchor <= sync_last_received_anchor
            OR t.sync_update_client <=> sync_client_id_binary);
    SET sync_row_count = ROW_COUNT();
    SET @sync_client_id = NULL;
END //

CREATE PROCEDURE Sales.sync_sp_Vendor_ApplyDelete(VendorId CHAR(36),
    sync_client_id_binary VARBINARY(16), sync_force_write BOOL, sync_last_received_anchor BIGINT, OUT sync_row_count INT)
BEGIN
    SET @sync_client_id = sync_client_id_binary;
    DELETE t FROM Sales.Vendor t
        WHERE t.VendorId = VendorId
        AND (sync_force_write = 1 OR t.sync_update_anchor <= sync_last_received_anchor
            OR t.sync_update_client <=> sync_client_id_binary);
    SET sync_row_count = ROW_COUNT();
    SET @sync_client_id = NULL;
END //

CREATE PROCEDURE Sales.sync_sp_Vendor_GetUpdateConflict(VendorId CHAR(36))
    SELECT t.VendorId, t.VendorName, t.CreditRating, t.PreferredVendor FROM Sales.Vendor t WHERE t.VendorId = VendorId //

CREATE PROCEDURE Sales.sync_sp_Vendor_GetDeleteConflict(VendorId CHAR(36), sync_last_received_anchor BIGINT)
    SELECT t.VendorId FROM Sales.Vendor_tombstone t
        WHERE t.VendorId = VendorId AND t.sync_delete_anchor > IFNULL(sync_last_received_anchor, 0) //

CREATE PROCEDURE Sales.sync_sp_Vendor_SelectIncrementalInserts(sync_initialized BOOL,
    sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), sync_new_received_anchor BIGINT)
    SELECT t.VendorId, t.VendorName, t.CreditRating, t.PreferredVendor FROM Sales.Vendor t
        WHERE NOT sync_initialized
        OR (t.sync_create_anchor > sync_last_received_anchor AND t.sync_create_anchor <= sync_new_received_anchor
            AND NOT (t.sync_update_client <=> sync_client_id_binary)) //

CREATE PROCEDURE Sales.sync_sp_Vendor_SelectIncrementalUpdates(sync_initialized BOOL,
    sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), sync_new_received_anchor BIGINT)
    SELECT t.VendorId, t.VendorName, t.CreditRating, t.PreferredVendor FROM Sales.Vendor t
        WHERE sync_initialized
        AND t.sync_update_anchor > sync_last_received_anchor AND t.sync_update_anchor <= sync_new_received_anchor
        AND t.sync_create_anchor <= sync_last_received_anchor
        AND NOT (t.sync_update_client <=> sync_client_id_binary) //

CREATE PROCEDURE Sales.sync_sp_Vendor_SelectIncrementalDeletes(sync_initialized BOOL,
    sync_last_received_anchor BIGINT, sync_client_id_binary VARBINARY(16), sync_new_received_anchor BIGINT)
    SELECT t.VendorId FROM Sales.Vendor_tombstone t
        WHERE sync_initialized
        AND t.sync_delete_anchor > sync_last_received_anchor AND t.sync_delete_anchor <= sync_new_received_anchor
        AND NOT (t.sync_delete_client <=> sync_client_id_binary) //

DELIMITER ;
