-- The client's message store for DATABASE_TYPE=ultralite: the tables that 008's repositories
-- name (the engine ignores their owner, ml_qa_user_group), and the store's own rows: the
-- sync-status row (its user is the store id "backend"), ias_StoreID, ias_MaxUploadSize and the
-- progress counter of store property changes. A message's delivery is split between the synced
-- delivery table and the staging table (its sync status and receiver). The application runs
-- these statements on a new database created with case=ignore (selectors name properties in
-- lower case).
create table ml_qa_repository_client (MsgId varchar(128) primary key, Props long binary, Content long binary);
create table ml_qa_repository_content_client_nosync (MsgId varchar(128), SeqNo bigint, Content long binary, primary key (MsgId, SeqNo));
create table ml_qa_repository_props_client_nosync (MsgId varchar(128), Name varchar(128), Value long varchar, primary key (MsgId, Name));
create table ml_qa_delivery_client (SeqNo bigint not null default autoincrement, MsgId varchar(128), Address varchar(255),
  Target varchar(128), Originator varchar(128), Priority integer, Expires timestamp, Kind integer, ContentSize bigint,
  Status integer, StatusTime timestamp, primary key (MsgId, Address));
create table ml_qa_delivery_staging_client_nosync (MsgId varchar(128), Address varchar(255), SyncStatus integer,
  ReceiverId varchar(128), primary key (MsgId, Address));
create table ml_qa_status_history_client_nosync (MsgId varchar(128), Address varchar(255), Status integer,
  StatusTime timestamp, SyncStatus integer);
create table ml_qa_global_props_client_nosync (Client varchar(128), Name varchar(128), Modifiers integer,
  Value long varchar, Last_Modified bigint, primary key (Client, Name));
create table ml_qaagent_sync_status_nosync (Ml_user varchar(128) primary key, Sync_flag integer not null default 0);
insert into ml_qaagent_sync_status_nosync (Ml_user) values ('backend');
insert into ml_qa_global_props_client_nosync (Client, Name, Modifiers, Value, Last_Modified) values
  ('c', 'ias_StoreID', 0, 'backend', 0), ('c', 'ias_MaxUploadSize', 0, '65536', 0), ('c', 'ias_Stored_End_Progress', 0, '0', 0);
