-- The client's message store (the default store type) in the PostgreSQL behind the data-access
-- stand-in: the tables, view, procedures and functions that 008's repositories, sync agent and
-- selectors name under owner ml_qa_user_group, and the store's own rows: the sync-status row
-- (its user is the store id "backend"), ias_StoreID and ias_MaxUploadSize (messages larger than
-- that are put in parts). Load with: psql -f iAnywhere.QAnywhere.Client/sql/store.sql
-- Columns carry the names of the store objects' properties (MsgId, Address, ...). Property names
-- and values compare ignoring case (citext), as selectors name properties in lower case.

create schema if not exists ml_qa_user_group;
create extension if not exists citext;

create table if not exists ml_qa_user_group.ml_qa_repository_client (
  msgid varchar(128) primary key, props bytea, content bytea);
create table if not exists ml_qa_user_group.ml_qa_repository_content_client (
  msgid varchar(128), seqno bigint, content bytea, primary key (msgid, seqno));
create table if not exists ml_qa_user_group.ml_qa_repository_content_client_nosync (
  msgid varchar(128), seqno bigint, content bytea, primary key (msgid, seqno));
create table if not exists ml_qa_user_group.ml_qa_repository_props_client (
  msgid varchar(128), name citext, value citext, primary key (msgid, name));
create table if not exists ml_qa_user_group.ml_qa_repository_props_client_nosync (
  msgid varchar(128), name citext, value citext, primary key (msgid, name));
create table if not exists ml_qa_user_group.ml_qa_delivery_client (
  seqno bigserial unique, msgid varchar(128), address varchar(255), target varchar(128),
  originator varchar(128), priority integer, expires timestamp, kind integer, contentsize bigint,
  status integer, statustime timestamp, syncstatus integer, receiverid varchar(128),
  primary key (msgid, address));
create table if not exists ml_qa_user_group.ml_qa_delivery_staging_client_nosync (
  msgid varchar(128), address varchar(255), syncstatus integer, receiverid varchar(128),
  primary key (msgid, address));
create table if not exists ml_qa_user_group.ml_qa_status_history_client_nosync (
  msgid varchar(128), address varchar(255), status integer, statustime timestamp, syncstatus integer);
create table if not exists ml_qa_user_group.ml_qa_global_props_client (
  client varchar(128), name citext, modifiers integer, value citext, last_modified timestamp,
  primary key (client, name));
create table if not exists ml_qa_user_group.ml_qa_global_props_client_nosync (
  client varchar(128), name citext, modifiers integer, value citext, last_modified timestamp,
  primary key (client, name));
create table if not exists ml_qa_user_group.ml_qaagent_sync_status (
  ml_user varchar(128) primary key, sync_flag integer not null default 0);
create table if not exists ml_qa_user_group.ml_qaagent_sync_status_nosync (
  ml_user varchar(128) primary key, sync_flag integer not null default 0);
-- Counts the signals the wait hook waits for.
create table if not exists ml_qa_user_group.ml_qa_signal_client_nosync (signals bigint not null);

insert into ml_qa_user_group.ml_qaagent_sync_status (ml_user)
  select 'backend' where not exists (select 1 from ml_qa_user_group.ml_qaagent_sync_status);
insert into ml_qa_user_group.ml_qa_signal_client_nosync
  select 0 where not exists (select 1 from ml_qa_user_group.ml_qa_signal_client_nosync);
insert into ml_qa_user_group.ml_qa_global_props_client (client, name, modifiers, value)
  values ('c', 'ias_StoreID', 0, 'backend'), ('c', 'ias_MaxUploadSize', 0, '65536')
  on conflict do nothing;

-- A delivery with its message's properties and content.
create or replace view ml_qa_user_group.ml_qa_messages_client_readpast as
  select dr.msgid, dr.seqno, dr.address, dr.target, dr.originator, dr.priority, dr.expires, dr.kind,
    dr.contentsize, dr.status, dr.statustime, cast(null as varchar) as verbiage, dr.syncstatus,
    dr.receiverid, mr.props, mr.content
  from ml_qa_user_group.ml_qa_delivery_client dr
    join ml_qa_user_group.ml_qa_repository_client mr on mr.msgid = dr.msgid;

create or replace procedure ml_qa_user_group.ml_qa_signal_waiters() language sql as
  $$ update ml_qa_user_group.ml_qa_signal_client_nosync set signals = signals + 1 $$;

-- Returns once a signal is committed after the call began, or after max_wait ms (0: no limit).
create or replace procedure ml_qa_user_group.ml_qa_client_wait_hook(name text, max_wait integer) language plpgsql as $$
declare
  seen bigint := (select signals from ml_qa_user_group.ml_qa_signal_client_nosync);
  deadline timestamptz := clock_timestamp() + max_wait * interval '1 millisecond';
begin
  while (max_wait = 0 or clock_timestamp() < deadline)
      and (select signals from ml_qa_user_group.ml_qa_signal_client_nosync) = seen loop
    perform pg_sleep(0.05);
  end loop;
end $$;

create or replace procedure ml_qa_user_group.ml_qa_update_sync_status(flag integer) language sql as
  $$ update ml_qa_user_group.ml_qaagent_sync_status set sync_flag = sync_flag | flag $$;

create or replace function ml_qa_user_group.ml_qa_get_msg_prop(id varchar, prop citext) returns citext language sql stable as
  $$ select value from ml_qa_user_group.ml_qa_repository_props_client where msgid = id and name = prop $$;
create or replace function ml_qa_user_group.ml_qa_get_prop(id varchar, prop citext) returns citext language sql stable as
  $$ select ml_qa_user_group.ml_qa_get_msg_prop(id, prop) $$;
-- A store property: this client's ('c'), else the default ('d').
create or replace function ml_qa_user_group.ml_qa_get_global_property(prop citext) returns citext language sql stable as
  $$ select value from ml_qa_user_group.ml_qa_global_props_client where name = prop and client in ('c', 'd') order by client limit 1 $$;
-- Property p of object o is the store property "o.p".
create or replace function ml_qa_user_group.ml_qa_get_object_prop(o citext, p citext) returns citext language sql stable as
  $$ select ml_qa_user_group.ml_qa_get_global_property(cast(o || '.' || p as citext)) $$;

-- Property values are text; a selector compares them with numbers, and reckons with them, as
-- numbers. A missing property (NULL) compares as unknown.
create or replace function ml_qa_user_group.text_numeric_cmp(a text, b numeric) returns integer language sql immutable strict as
  $$ select case when a::numeric < b then -1 when a::numeric > b then 1 else 0 end $$;
create or replace function ml_qa_user_group.numeric_text_cmp(a numeric, b text) returns integer language sql immutable strict as
  $$ select -ml_qa_user_group.text_numeric_cmp(b, a) $$;
do $$
declare op text; arith boolean;
begin
  foreach op in array array['=', '<>', '<', '>', '<=', '>=', '+', '-', '*', '/'] loop
    arith := op in ('+', '-', '*', '/');
    if not exists (select 1 from pg_operator where oprname = op and oprleft = 'text'::regtype and oprright = 'numeric'::regtype) then
      execute format('create function ml_qa_user_group.%I(a text, b numeric) returns %s language sql immutable as %L',
        'text_numeric_' || md5(op), case when arith then 'numeric' else 'boolean' end,
        case when arith then format('select a::numeric %s b', op) else format('select ml_qa_user_group.text_numeric_cmp(a, b) %s 0', op) end);
      execute format('create function ml_qa_user_group.%I(a numeric, b text) returns %s language sql immutable as %L',
        'numeric_text_' || md5(op), case when arith then 'numeric' else 'boolean' end,
        case when arith then format('select a %s b::numeric', op) else format('select ml_qa_user_group.numeric_text_cmp(a, b) %s 0', op) end);
      execute format('create operator public.%s (leftarg = text, rightarg = numeric, function = ml_qa_user_group.%I)', op, 'text_numeric_' || md5(op));
      execute format('create operator public.%s (leftarg = numeric, rightarg = text, function = ml_qa_user_group.%I)', op, 'numeric_text_' || md5(op));
    end if;
  end loop;
end $$;
