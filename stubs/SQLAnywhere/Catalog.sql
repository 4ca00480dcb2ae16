-- Part of the stand-in for the database server (see SAConnection.cs): the catalog tables that
-- callers query, as views over PostgreSQL's own catalog in schema sys. An owner (user) is a
-- schema. Key joins between them are natural joins: the views share only their key columns'
-- names (user_id, table_id, column_id, index_id, proc_id, domain_id).
create schema if not exists sys;

create or replace function sys.sa_version() returns text language sql stable
as $$ select split_part(current_setting('server_version'), ' ', 1) || '.0.0' $$;

create or replace function sys.connection_property(property text) returns text language sql stable
as $$ select case lower(property) when 'quoted_identifier' then 'On' end $$;

create or replace view sys.sysuserlist as
  select n.oid::int as user_id, n.nspname::text as name, 'N'::text as resourceauth,
         'N'::text as dbaauth, 'N'::text as scheduleauth, 'N'::text as user_group
  from pg_namespace n
  where n.nspname not like 'pg\_%' and n.nspname <> 'information_schema';

create or replace view sys.systable as
  select c.oid::int as table_id, c.relnamespace::int as user_id, c.relnamespace::int as creator,
         c.relname::text as table_name, case c.relkind when 'v' then 'VIEW' else 'BASE' end as table_type
  from pg_class c
  where c.relkind in ('r', 'v', 'p');

create or replace view sys.sysdomain as
  select t.oid::int as domain_id,
         case t.typname when 'int4' then 'integer' when 'int2' then 'smallint' when 'int8' then 'bigint'
           when 'bpchar' then 'char' when 'text' then 'long varchar' when 'bool' then 'bit'
           when 'timestamp' then 'timestamp' when 'timestamptz' then 'timestamp with time zone'
           when 'float8' then 'double' when 'float4' then 'real' when 'bytea' then 'long binary'
           when 'uuid' then 'uniqueidentifier' else t.typname::text end as domain_name
  from pg_type t;

create or replace view sys.syscolumn as
  select a.attrelid::int as table_id, a.attnum::int as column_id, a.attname::text as column_name,
         a.atttypid::int as domain_id, case when a.attnotnull then 'N' else 'Y' end as nulls,
         case when a.atttypid in (1042, 1043) and a.atttypmod > 0 then a.atttypmod - 4
              when a.atttypid = 1700 and a.atttypmod > 0 then (a.atttypmod - 4) >> 16
              else a.attlen end::int as width,
         case when a.atttypid = 1700 and a.atttypmod > 0 then (a.atttypmod - 4) & 65535 else 0 end::int as scale,
         pg_get_expr(d.adbin, d.adrelid) as "default",
         case when exists (select 1 from pg_index i where i.indrelid = a.attrelid and i.indisprimary
                           and a.attnum = any (i.indkey)) then 'Y' else 'N' end as pkey, null::int as user_type
  from pg_attribute a left join pg_attrdef d on d.adrelid = a.attrelid and d.adnum = a.attnum
  where a.attnum > 0 and not a.attisdropped;

create or replace view sys.sysfkcol as
  select c.conrelid::int as table_id, c.oid::int as foreign_key_id, k.col::int as column_id,
         c.confkey[k.n]::int as primary_column_id
  from pg_constraint c, unnest(c.conkey) with ordinality as k(col, n)
  where c.contype = 'f';

create or replace view sys.sysindex as
  select i.indrelid::int as table_id, i.indexrelid::int as index_id, c.relname::text as index_name,
         case when i.indisprimary then 'P' when i.indisunique then 'Y' else 'N' end as "unique"
  from pg_index i join pg_class c on c.oid = i.indexrelid;

create or replace view sys.sysixcol as
  select i.indrelid::int as table_id, i.indexrelid::int as index_id, (k.n - 1)::int as sequence,
         k.col::int as column_id, 'A'::text as "order"
  from pg_index i, unnest(i.indkey::int2[]) with ordinality as k(col, n);

create or replace view sys.sysprocedure as
  select p.pronamespace::int as user_id, p.oid::int as proc_id, p.proname::text as proc_name,
         p.pronamespace::int as creator,
         case when p.prokind = 'p' then 'create procedure ' else 'create function ' end || p.proname as proc_defn
  from pg_proc p;

create or replace view sys.sysprocparm as
  select p.oid::int as proc_id, a.n::int as parm_id, coalesce(p.proargnames[a.n], '')::text as parm_name,
         a.typ::int as domain_id, case when p.proargmodes[a.n] = 't' then 1 else 0 end as parm_type,
         case when coalesce(p.proargmodes[a.n], 'i') in ('i', 'b') then 'Y' else 'N' end as parm_mode_in,
         case when coalesce(p.proargmodes[a.n], 'i') in ('o', 'b', 't') then 'Y' else 'N' end as parm_mode_out
  from pg_proc p, unnest(coalesce(p.proallargtypes, p.proargtypes::oid[])) with ordinality as a(typ, n);

create or replace view sys.sysviews as
  select n.nspname::text as vcreator, c.relname::text as viewname, pg_get_viewdef(c.oid) as viewtext,
         c.oid::int as table_id
  from pg_class c join pg_namespace n on n.oid = c.relnamespace
  where c.relkind = 'v' and n.nspname not like 'pg\_%' and n.nspname <> 'information_schema';

-- What the IDE's data tools (007) ask: users by name, user types, procedures' owners and text,
-- parameters by name, and foreign keys by table names.
create or replace view sys.sysuserperms as
  select user_id, name as user_name from sys.sysuserlist;

create or replace view sys.sysusertype as
  select t.oid::int as type_id, t.typname::text as type_name
  from pg_type t join pg_namespace n on n.oid = t.typnamespace
  where t.typtype = 'd';

create or replace view sys.sysprocparms as
  select u.name as creator, p.proc_name as procname, pp.parm_name as parmname, d.domain_name as parmdomain,
         pp.parm_id, 0 as length, 0 as scale, pp.parm_type as parmtype,
         case when pp.parm_mode_in = 'Y' and pp.parm_mode_out = 'Y' then 'INOUT'
              when pp.parm_mode_out = 'Y' then 'OUT' else 'IN' end as parmmode, null::int as user_type
  from sys.sysprocparm pp join sys.sysprocedure p on p.proc_id = pp.proc_id
    join sys.sysuserlist u on u.user_id = p.user_id join sys.sysdomain d on d.domain_id = pp.domain_id;

create or replace view sys.sysforeignkeys as
  select fu.name as foreign_creator, ft.table_name as foreign_tname, pu.name as primary_creator,
         pt.table_name as primary_tname,
         (select string_agg(fa.attname || ' IS ' || pa.attname, ', ' order by k.n)
          from unnest(c.conkey, c.confkey) with ordinality as k(f, p, n)
            join pg_attribute fa on fa.attrelid = c.conrelid and fa.attnum = k.f
            join pg_attribute pa on pa.attrelid = c.confrelid and pa.attnum = k.p) as columns
  from pg_constraint c join sys.systable ft on ft.table_id = c.conrelid join sys.sysuserlist fu on fu.user_id = ft.user_id
    join sys.systable pt on pt.table_id = c.confrelid join sys.sysuserlist pu on pu.user_id = pt.user_id
  where c.contype = 'f';
