-- The consolidated database of the sample script (RentalScript.cs), made afresh: the rental
-- table with the time each row last changed, the ids deleted from it and when, and two rows that
-- the consolidated side changed. Load with: psql -f examples/MobiLink/rental.sql
drop table if exists rental;
drop table if exists rental_deleted;
create table rental (id integer primary key, tenant varchar(40) not null, rent double precision,
  since timestamp, last_modified timestamp not null default current_timestamp);
create table rental_deleted (id integer, deleted_at timestamp not null default current_timestamp);
create or replace function rental_track_delete() returns trigger language plpgsql as
  $$ begin insert into rental_deleted (id) values (old.id); return old; end $$;
create trigger rental_track_delete after delete on rental for each row execute function rental_track_delete();
insert into rental (id, tenant, rent, since) values (2, 'Grace', 650, '2025-03-01 00:00:00'),
  (3, 'Linus', 800, null), (10, 'Hopper', 900, '2026-06-01 12:00:00');
insert into rental_deleted (id) values (11);
