-- The tables and stored procedures that 010's providers call, for the PostgreSQL behind the
-- data-access stand-in. Load with: psql -f iAnywhere.Web.Security/sql/aspnet.sql
-- A procedure takes the callers' parameter names; "RV" ones answer in OUT ReturnValue (0 is
-- success), "ROW" ones with one row whose last column is the status (no row: not found), the
-- others with a result set. Names are compared lower-cased; dates are UTC.

create table if not exists aspnet_applications (
  application_id uuid primary key default gen_random_uuid(),
  application_name text not null, lowered_name text not null unique);
create table if not exists aspnet_users (
  user_id uuid primary key default gen_random_uuid(),
  application_id uuid not null references aspnet_applications,
  user_name text not null, lowered_name text not null, is_anonymous boolean not null default false,
  last_activity_date timestamp not null, unique (application_id, lowered_name));
create table if not exists aspnet_membership (
  user_id uuid primary key references aspnet_users on delete cascade,
  pwd text not null, password_format int not null, password_salt text not null,
  email_address text, lowered_email text, password_question text, password_answer text,
  is_approved boolean not null, is_locked_out boolean not null default false,
  create_date timestamp not null, last_login_date timestamp not null,
  last_password_changed_date timestamp not null, last_lockout_date timestamp not null,
  failed_password_count int not null default 0, failed_password_window_start timestamp not null,
  failed_answer_count int not null default 0, failed_answer_window_start timestamp not null,
  user_comment text);
create table if not exists aspnet_roles (
  role_id uuid primary key default gen_random_uuid(),
  application_id uuid not null references aspnet_applications,
  role_name text not null, lowered_name text not null, unique (application_id, lowered_name));
create table if not exists aspnet_usersinroles (
  user_id uuid references aspnet_users on delete cascade,
  role_id uuid references aspnet_roles on delete cascade, primary key (user_id, role_id));
create table if not exists aspnet_profile (
  user_id uuid primary key references aspnet_users on delete cascade,
  property_names text not null, property_values_string text not null,
  property_values_binary bytea not null, last_updated_date timestamp not null);
create table if not exists aspnet_paths (
  path_id uuid primary key default gen_random_uuid(),
  application_id uuid not null references aspnet_applications,
  page_path text not null, lowered_path text not null, unique (application_id, lowered_path));
create table if not exists aspnet_personalizationallusers (
  path_id uuid primary key references aspnet_paths on delete cascade,
  page_settings bytea not null, last_updated_date timestamp not null);
create table if not exists aspnet_personalizationperuser (
  path_id uuid references aspnet_paths on delete cascade,
  user_id uuid references aspnet_users on delete cascade,
  page_settings bytea not null, last_updated_date timestamp not null, primary key (path_id, user_id));
create table if not exists aspnet_webevent_events (
  event_id char(32) primary key, event_time_utc timestamp not null, event_time timestamp not null,
  event_type text not null, event_sequence numeric not null, event_occurrence numeric not null,
  event_code int not null, event_detail_code int not null, message text, application_path text,
  application_virtual_path text, machine_name text not null, request_url text,
  exception_type text, details text);
create table if not exists aspnet_schemaversions (
  feature_name text primary key, compatible_schema_version text not null);
insert into aspnet_schemaversions values ('common', '1'), ('membership', '1'), ('role manager', '1'),
  ('profile', '1'), ('personalization', '1'), ('health monitoring', '1') on conflict do nothing;

-- Helpers: the id of an application, user or path by name; null when missing and not created.
create or replace function aspnet_app(app text, make boolean) returns uuid language plpgsql as $$
declare id uuid;
begin
  select application_id into id from aspnet_applications where lowered_name = lower(app);
  if id is null and make then
    insert into aspnet_applications (application_name, lowered_name) values (app, lower(app))
      returning application_id into id;
  end if;
  return id;
end $$;

create or replace function aspnet_user(app text, name text) returns uuid language sql as $$
  select u.user_id from aspnet_users u
  where u.application_id = aspnet_app(app, false) and u.lowered_name = lower(name) $$;

create or replace function aspnet_user_make(app text, name text, anonymous boolean, now timestamp)
returns uuid language plpgsql as $$
declare id uuid := aspnet_user(app, name);
begin
  if id is null then
    insert into aspnet_users (application_id, user_name, lowered_name, is_anonymous, last_activity_date)
      values (aspnet_app(app, true), name, lower(name), anonymous, now) returning user_id into id;
  end if;
  return id;
end $$;

create or replace function aspnet_path(app text, name text, make boolean) returns uuid language plpgsql as $$
declare id uuid;
begin
  select path_id into id from aspnet_paths where application_id = aspnet_app(app, false) and lowered_path = lower(name);
  if id is null and make then
    insert into aspnet_paths (application_id, page_path, lowered_path) values (aspnet_app(app, true), name, lower(name))
      returning path_id into id;
  end if;
  return id;
end $$;

create or replace function aspnet_CheckSchemaVersion(Feature text, CompatibleSchemaVersion text, out ReturnValue int)
language sql as $$
  select count(*)::int from aspnet_schemaversions v
  where v.feature_name = lower(Feature) and v.compatible_schema_version = CompatibleSchemaVersion $$;

-- Membership
create or replace function aspnet_Membership_CreateUser(ApplicationName text, UserName text, Password text,
  PasswordSalt text, Email text, PasswordQuestion text, PasswordAnswer text, IsApproved boolean,
  CurrentTimeUtc timestamp, UniqueEmail boolean, PasswordFormat int, out UserId uuid, out ReturnValue int)
language plpgsql as $$
begin
  UserId := aspnet_user(ApplicationName, UserName);
  if exists (select 1 from aspnet_membership m where m.user_id = UserId) then
    ReturnValue := 6; -- DuplicateUserName
    return;
  end if;
  if UniqueEmail and exists (select 1 from aspnet_membership m join aspnet_users u using (user_id)
      where u.application_id = aspnet_app(ApplicationName, false) and m.lowered_email = lower(Email)) then
    ReturnValue := 7; -- DuplicateEmail
    return;
  end if;
  UserId := aspnet_user_make(ApplicationName, UserName, false, CurrentTimeUtc);
  insert into aspnet_membership (user_id, pwd, password_format, password_salt, email_address, lowered_email,
    password_question, password_answer, is_approved, create_date, last_login_date, last_password_changed_date,
    last_lockout_date, failed_password_window_start, failed_answer_window_start)
  values (UserId, Password, PasswordFormat, PasswordSalt, Email, lower(Email), PasswordQuestion, PasswordAnswer,
    IsApproved, CurrentTimeUtc, CurrentTimeUtc, CurrentTimeUtc, '1754-01-01', '1754-01-01', '1754-01-01');
  ReturnValue := 0;
end $$;

create or replace function aspnet_Users_DeleteUser(ApplicationName text, UserName text, TablesToDeleteFrom int,
  out ReturnValue int) language plpgsql as $$
declare id uuid := aspnet_user(ApplicationName, UserName); n int;
begin
  ReturnValue := 0;
  if TablesToDeleteFrom & 1 <> 0 then
    delete from aspnet_membership where user_id = id; get diagnostics n = row_count; ReturnValue := ReturnValue + n;
  end if;
  if TablesToDeleteFrom & 2 <> 0 then
    delete from aspnet_usersinroles where user_id = id; get diagnostics n = row_count; ReturnValue := ReturnValue + least(n, 1);
  end if;
  if TablesToDeleteFrom & 4 <> 0 then
    delete from aspnet_profile where user_id = id; get diagnostics n = row_count; ReturnValue := ReturnValue + n;
  end if;
  if TablesToDeleteFrom & 8 <> 0 then
    delete from aspnet_personalizationperuser where user_id = id; get diagnostics n = row_count; ReturnValue := ReturnValue + least(n, 1);
  end if;
  -- The user goes once nothing of it is left.
  delete from aspnet_users u where u.user_id = id
    and not exists (select 1 from aspnet_membership where user_id = id)
    and not exists (select 1 from aspnet_usersinroles where user_id = id)
    and not exists (select 1 from aspnet_profile where user_id = id)
    and not exists (select 1 from aspnet_personalizationperuser where user_id = id);
end $$;

create or replace function aspnet_membership_users(app text) returns table (user_name text, email text,
  question text, note text, approved boolean, created timestamp, last_login timestamp, last_activity timestamp,
  password_changed timestamp, id uuid, locked_out boolean, last_lockout timestamp) language sql as $$
  select u.user_name, m.email_address, m.password_question, m.user_comment, m.is_approved, m.create_date,
    m.last_login_date, u.last_activity_date, m.last_password_changed_date, u.user_id, m.is_locked_out,
    m.last_lockout_date
  from aspnet_users u join aspnet_membership m using (user_id)
  where u.application_id = aspnet_app(app, false) order by u.user_name $$;

create or replace function aspnet_Membership_GetAllUsers(ApplicationName text)
returns table (user_name text, email text, question text, note text, approved boolean, created timestamp,
  last_login timestamp, last_activity timestamp, password_changed timestamp, id uuid, locked_out boolean,
  last_lockout timestamp) language sql as $$ select * from aspnet_membership_users(ApplicationName) $$;

create or replace function aspnet_Membership_FindUsers(ApplicationName text, UserNameToMatch text, EmailToMatch text)
returns table (user_name text, email text, question text, note text, approved boolean, created timestamp,
  last_login timestamp, last_activity timestamp, password_changed timestamp, id uuid, locked_out boolean,
  last_lockout timestamp) language sql as $$
  select * from aspnet_membership_users(ApplicationName) m
  where (UserNameToMatch is null or lower(m.user_name) like lower(UserNameToMatch))
    and (EmailToMatch is null or lower(m.email) like lower(EmailToMatch)) $$;

create or replace function aspnet_Membership_GetNumberOfUsersOnline(ApplicationName text, MinutesSinceLastInActive int,
  CurrentTimeUtc timestamp, out ReturnValue int) language sql as $$
  select count(*)::int from aspnet_users u join aspnet_membership using (user_id)
  where u.application_id = aspnet_app(ApplicationName, false)
    and u.last_activity_date > CurrentTimeUtc - make_interval(mins => MinutesSinceLastInActive) $$;

create or replace function aspnet_Membership_GetPasswordWithFormat(ApplicationName text, UserName text,
  UpdateLastLoginActivityDate boolean, CurrentTimeUtc timestamp) returns table (password text, format int,
  salt text, failed_count int, failed_answer_count int, approved boolean, last_login timestamp,
  last_activity timestamp, status int) language plpgsql as $$
declare id uuid := aspnet_user(ApplicationName, UserName);
begin
  if UpdateLastLoginActivityDate then
    update aspnet_users u set last_activity_date = CurrentTimeUtc where u.user_id = id
      and exists (select 1 from aspnet_membership m where m.user_id = id and not m.is_locked_out);
    update aspnet_membership m set last_login_date = CurrentTimeUtc where m.user_id = id and not m.is_locked_out;
  end if;
  return query select m.pwd, m.password_format, m.password_salt, m.failed_password_count, m.failed_answer_count,
    m.is_approved, m.last_login_date, u.last_activity_date, case when m.is_locked_out then 99 else 0 end
  from aspnet_membership m join aspnet_users u using (user_id) where m.user_id = id;
end $$;

-- A wrong answer counts like a wrong password: too many in the window lock the user out.
create or replace function aspnet_answer_failed(id uuid, max_attempts int, window_minutes int, now timestamp)
returns void language sql as $$
  update aspnet_membership m set
    failed_answer_count = case when now > m.failed_answer_window_start + make_interval(mins => window_minutes)
      then 1 else m.failed_answer_count + 1 end,
    failed_answer_window_start = case when now > m.failed_answer_window_start + make_interval(mins => window_minutes)
      then now else m.failed_answer_window_start end
  where m.user_id = id;
  update aspnet_membership m set is_locked_out = true, last_lockout_date = now
  where m.user_id = id and m.failed_answer_count >= max_attempts $$;

create or replace function aspnet_Membership_GetPassword(ApplicationName text, UserName text,
  MaxInvalidPasswordAttempts int, PasswordAttemptWindow int, CurrentTimeUtc timestamp, PasswordAnswer text)
returns table (password text, format int, status int) language plpgsql as $$
declare id uuid := aspnet_user(ApplicationName, UserName); m aspnet_membership;
begin
  select * into m from aspnet_membership where user_id = id;
  if m.user_id is null then
    return query select null::text, null::int, 1;
  elsif m.is_locked_out then
    return query select null::text, null::int, 99;
  elsif PasswordAnswer is not null and m.password_answer is distinct from PasswordAnswer then
    perform aspnet_answer_failed(id, MaxInvalidPasswordAttempts, PasswordAttemptWindow, CurrentTimeUtc);
    return query select null::text, null::int, 3;
  else
    update aspnet_membership set failed_answer_count = 0 where user_id = id;
    return query select m.pwd, m.password_format, 0;
  end if;
end $$;

create or replace function aspnet_membership_user_row(id uuid, UpdateLastActivity boolean, CurrentTimeUtc timestamp)
returns table (email text, question text, note text, approved boolean, created timestamp, last_login timestamp,
  last_activity timestamp, password_changed timestamp, key_or_name text, locked_out boolean,
  last_lockout timestamp, status int) language sql as $$
  update aspnet_users u set last_activity_date = CurrentTimeUtc where u.user_id = id and UpdateLastActivity;
  select m.email_address, m.password_question, m.user_comment, m.is_approved, m.create_date, m.last_login_date,
    u.last_activity_date, m.last_password_changed_date, null::text, m.is_locked_out, m.last_lockout_date, 0
  from aspnet_membership m join aspnet_users u using (user_id) where m.user_id = id $$;

create or replace function aspnet_Membership_GetUserByName(ApplicationName text, UserName text,
  UpdateLastActivity boolean, CurrentTimeUtc timestamp) returns table (email text, question text, note text,
  approved boolean, created timestamp, last_login timestamp, last_activity timestamp, password_changed timestamp,
  id uuid, locked_out boolean, last_lockout timestamp, status int) language sql as $$
  select r.email, r.question, r.note, r.approved, r.created, r.last_login, r.last_activity, r.password_changed,
    aspnet_user(ApplicationName, UserName), r.locked_out, r.last_lockout, r.status
  from aspnet_membership_user_row(aspnet_user(ApplicationName, UserName), UpdateLastActivity, CurrentTimeUtc) r $$;

create or replace function aspnet_Membership_GetUserByUserId(UserId uuid, UpdateLastActivity boolean,
  CurrentTimeUtc timestamp) returns table (email text, question text, note text, approved boolean,
  created timestamp, last_login timestamp, last_activity timestamp, password_changed timestamp, name text,
  locked_out boolean, last_lockout timestamp, status int) language sql as $$
  select r.email, r.question, r.note, r.approved, r.created, r.last_login, r.last_activity, r.password_changed,
    (select u.user_name from aspnet_users u where u.user_id = UserId), r.locked_out, r.last_lockout, r.status
  from aspnet_membership_user_row(UserId, UpdateLastActivity, CurrentTimeUtc) r $$;

create or replace function aspnet_Membership_GetUserByEmail(ApplicationName text, Email text, UniqueEmail boolean)
returns table (name text, status int) language sql as $$
  select min(u.user_name), case when UniqueEmail and count(*) > 1 then 7 else 0 end
  from aspnet_users u join aspnet_membership m using (user_id)
  where u.application_id = aspnet_app(ApplicationName, false) and m.lowered_email is not distinct from lower(Email)
  having count(*) > 0 $$;

create or replace function aspnet_Membership_SetPassword(ApplicationName text, UserName text, NewPassword text,
  PasswordSalt text, PasswordFormat int, CurrentTimeUtc timestamp, out ReturnValue int) language plpgsql as $$
begin
  update aspnet_membership set pwd = NewPassword, password_salt = PasswordSalt, password_format = PasswordFormat,
    last_password_changed_date = CurrentTimeUtc where user_id = aspnet_user(ApplicationName, UserName);
  ReturnValue := case when found then 0 else 1 end;
end $$;

create or replace function aspnet_Membership_ResetPassword(ApplicationName text, UserName text, NewPassword text,
  MaxInvalidPasswordAttempts int, PasswordAttemptWindow int, PasswordSalt text, CurrentTimeUtc timestamp,
  PasswordFormat int, PasswordAnswer text, out ReturnValue int) language plpgsql as $$
declare id uuid := aspnet_user(ApplicationName, UserName); m aspnet_membership;
begin
  select * into m from aspnet_membership where user_id = id;
  if m.user_id is null then
    ReturnValue := 1;
  elsif m.is_locked_out then
    ReturnValue := 99;
  elsif PasswordAnswer is not null and m.password_answer is distinct from PasswordAnswer then
    perform aspnet_answer_failed(id, MaxInvalidPasswordAttempts, PasswordAttemptWindow, CurrentTimeUtc);
    ReturnValue := 3;
  else
    update aspnet_membership set pwd = NewPassword, password_salt = PasswordSalt, password_format = PasswordFormat,
      last_password_changed_date = CurrentTimeUtc, failed_answer_count = 0 where user_id = id;
    ReturnValue := 0;
  end if;
end $$;

create or replace function aspnet_Membership_ChangePasswordQuestionAndAnswer(ApplicationName text, UserName text,
  NewPasswordQuestion text, NewPasswordAnswer text, out ReturnValue int) language plpgsql as $$
begin
  update aspnet_membership set password_question = NewPasswordQuestion, password_answer = NewPasswordAnswer
  where user_id = aspnet_user(ApplicationName, UserName);
  ReturnValue := case when found then 0 else 1 end;
end $$;

create or replace function aspnet_Membership_UnlockUser(ApplicationName text, UserName text, out ReturnValue int)
language plpgsql as $$
begin
  update aspnet_membership set is_locked_out = false, failed_password_count = 0, failed_answer_count = 0,
    last_lockout_date = '1754-01-01' where user_id = aspnet_user(ApplicationName, UserName);
  ReturnValue := case when found then 0 else 1 end;
end $$;

create or replace function aspnet_Membership_UpdateUser(ApplicationName text, UserName text, Email text,
  Comment text, IsApproved boolean, LastLoginDate timestamp, LastActivityDate timestamp, UniqueEmail int,
  out ReturnValue int) language plpgsql as $$
declare id uuid := aspnet_user(ApplicationName, UserName);
begin
  if id is null then
    ReturnValue := 1;
  elsif UniqueEmail = 1 and exists (select 1 from aspnet_membership m join aspnet_users u using (user_id)
      where u.application_id = aspnet_app(ApplicationName, false) and m.lowered_email = lower(Email) and m.user_id <> id) then
    ReturnValue := 7;
  else
    update aspnet_users set last_activity_date = LastActivityDate where user_id = id;
    update aspnet_membership set email_address = Email, lowered_email = lower(Email), user_comment = Comment,
      is_approved = IsApproved, last_login_date = LastLoginDate where user_id = id;
    ReturnValue := 0;
  end if;
end $$;

-- After a password check: a wrong one counts within the window and locks the user out at the
-- limit; a right one clears the counts.
create or replace function aspnet_Membership_UpdateUserInfo(ApplicationName text, UserName text,
  IsPasswordCorrect boolean, UpdateLastLoginActivityDate boolean, MaxInvalidPasswordAttempts int,
  PasswordAttemptWindow int, CurrentTimeUtc timestamp, LastLoginDate timestamp, LastActivityDate timestamp,
  out ReturnValue int) language plpgsql as $$
declare id uuid := aspnet_user(ApplicationName, UserName);
begin
  if not exists (select 1 from aspnet_membership where user_id = id) then
    ReturnValue := 1;
    return;
  end if;
  if IsPasswordCorrect then
    update aspnet_membership set failed_password_count = 0, failed_answer_count = 0 where user_id = id;
    if UpdateLastLoginActivityDate then
      update aspnet_membership set last_login_date = LastLoginDate where user_id = id;
      update aspnet_users set last_activity_date = LastActivityDate where user_id = id;
    end if;
  else
    update aspnet_membership m set
      failed_password_count = case when CurrentTimeUtc > m.failed_password_window_start
        + make_interval(mins => PasswordAttemptWindow) then 1 else m.failed_password_count + 1 end,
      failed_password_window_start = case when CurrentTimeUtc > m.failed_password_window_start
        + make_interval(mins => PasswordAttemptWindow) then CurrentTimeUtc else m.failed_password_window_start end
    where m.user_id = id;
    update aspnet_membership m set is_locked_out = true, last_lockout_date = CurrentTimeUtc
    where m.user_id = id and m.failed_password_count >= MaxInvalidPasswordAttempts;
  end if;
  ReturnValue := 0;
end $$;

-- Roles
create or replace function aspnet_role(app text, name text) returns uuid language sql as $$
  select r.role_id from aspnet_roles r where r.application_id = aspnet_app(app, false) and r.lowered_name = lower(name) $$;

create or replace function aspnet_Roles_CreateRole(ApplicationName text, RoleName text, out ReturnValue int)
language plpgsql as $$
begin
  if aspnet_role(ApplicationName, RoleName) is not null then
    ReturnValue := 1;
  else
    insert into aspnet_roles (application_id, role_name, lowered_name)
      values (aspnet_app(ApplicationName, true), RoleName, lower(RoleName));
    ReturnValue := 0;
  end if;
end $$;

create or replace function aspnet_Roles_DeleteRole(ApplicationName text, RoleName text,
  DeleteOnlyIfRoleIsEmpty boolean, out ReturnValue int) language plpgsql as $$
declare id uuid := aspnet_role(ApplicationName, RoleName);
begin
  if id is null then
    ReturnValue := 1;
  elsif DeleteOnlyIfRoleIsEmpty and exists (select 1 from aspnet_usersinroles where role_id = id) then
    ReturnValue := 2;
  else
    delete from aspnet_roles where role_id = id;
    ReturnValue := 0;
  end if;
end $$;

create or replace function aspnet_Roles_RoleExists(ApplicationName text, RoleName text, out ReturnValue int)
language sql as $$ select case when aspnet_role(ApplicationName, RoleName) is null then 0 else 1 end $$;

create or replace function aspnet_UsersInRoles_AddUserToRole(ApplicationName text, UserName text, RoleName text,
  out ReturnValue int) language plpgsql as $$
declare u uuid := aspnet_user(ApplicationName, UserName); r uuid := aspnet_role(ApplicationName, RoleName);
begin
  if u is null or r is null then
    ReturnValue := 1;
  else
    insert into aspnet_usersinroles values (u, r) on conflict do nothing;
    ReturnValue := 0;
  end if;
end $$;

create or replace function aspnet_UsersInRoles_RemoveUserFromRole(ApplicationName text, UserName text,
  RoleName text, out ReturnValue int) language plpgsql as $$
begin
  delete from aspnet_usersinroles
  where user_id = aspnet_user(ApplicationName, UserName) and role_id = aspnet_role(ApplicationName, RoleName);
  ReturnValue := case when found then 0 else 1 end;
end $$;

create or replace function aspnet_UsersInRoles_IsUserInRole(ApplicationName text, UserName text, RoleName text,
  out ReturnValue int) language sql as $$
  select count(*)::int from aspnet_usersinroles
  where user_id = aspnet_user(ApplicationName, UserName) and role_id = aspnet_role(ApplicationName, RoleName) $$;

-- Both names null: all roles; a user name: its roles; a role name: its users.
create or replace function aspnet_UsersInRoles_GetUsersOrRoles(ApplicationName text, UserName text, RoleName text)
returns setof text language sql as $$
  select r.role_name from aspnet_roles r
  where UserName is null and RoleName is null and r.application_id = aspnet_app(ApplicationName, false)
  union all
  select r.role_name from aspnet_roles r join aspnet_usersinroles ur using (role_id)
  where UserName is not null and ur.user_id = aspnet_user(ApplicationName, UserName)
  union all
  select u.user_name from aspnet_users u join aspnet_usersinroles ur using (user_id)
  where RoleName is not null and ur.role_id = aspnet_role(ApplicationName, RoleName)
  order by 1 $$;

create or replace function aspnet_UsersInRoles_FindUsersInRole(ApplicationName text, RoleName text,
  UserNameToMatch text) returns setof text language sql as $$
  select u.user_name from aspnet_users u join aspnet_usersinroles ur using (user_id)
  where ur.role_id = aspnet_role(ApplicationName, RoleName) and u.lowered_name like lower(UserNameToMatch)
  order by 1 $$;

-- Profiles: ProfileAuthOptions 0 anonymous, 1 authenticated, 2 all.
create or replace function aspnet_profiles(app text, options int, name_match text, inactive_since timestamp)
returns table (name text, anonymous boolean, last_activity timestamp, last_updated timestamp, size int, id uuid)
language sql as $$
  select u.user_name, u.is_anonymous, u.last_activity_date, p.last_updated_date,
    (length(p.property_names) + length(p.property_values_string) + length(p.property_values_binary))::int, u.user_id
  from aspnet_users u join aspnet_profile p using (user_id)
  where u.application_id = aspnet_app(app, false)
    and (options = 2 or u.is_anonymous = (options = 0))
    and (name_match is null or u.lowered_name like lower(name_match))
    and (inactive_since is null or u.last_activity_date <= inactive_since)
  order by u.user_name $$;

create or replace function aspnet_Profile_GetProfiles(ApplicationName text, ProfileAuthOptions int,
  UserNameToMatch text, InactiveSinceDate timestamp) returns table (name text, anonymous boolean,
  last_activity timestamp, last_updated timestamp, size int) language sql as $$
  select name, anonymous, last_activity, last_updated, size
  from aspnet_profiles(ApplicationName, ProfileAuthOptions, UserNameToMatch, InactiveSinceDate) $$;

create or replace function aspnet_Profile_GetNumberOfInactiveProfiles(ApplicationName text, ProfileAuthOptions int,
  InactiveSinceDate timestamp, out ReturnValue int) language sql as $$
  select count(*)::int from aspnet_profiles(ApplicationName, ProfileAuthOptions, null, InactiveSinceDate) $$;

create or replace function aspnet_Profile_DeleteInactiveProfiles(ApplicationName text, ProfileAuthOptions int,
  InactiveSinceDate timestamp, out ReturnValue int) language plpgsql as $$
begin
  delete from aspnet_profile where user_id in
    (select id from aspnet_profiles(ApplicationName, ProfileAuthOptions, null, InactiveSinceDate));
  get diagnostics ReturnValue = row_count;
end $$;

create or replace function aspnet_Profile_GetProperties(ApplicationName text, UserName text,
  CurrentTimeUtc timestamp) returns table (names text, strings text, bytes bytea, status int) language sql as $$
  update aspnet_users set last_activity_date = CurrentTimeUtc where user_id = aspnet_user(ApplicationName, UserName);
  select p.property_names, p.property_values_string, p.property_values_binary, 0
  from aspnet_profile p where p.user_id = aspnet_user(ApplicationName, UserName) $$;

create or replace function aspnet_Profile_SetProperties(ApplicationName text, UserName text, PropertyNames text,
  PropertyValuesString text, PropertyValuesBinary bytea, IsUserAnonymous boolean, CurrentTimeUtc timestamp,
  out ReturnValue int) language plpgsql as $$
declare id uuid := aspnet_user_make(ApplicationName, UserName, IsUserAnonymous, CurrentTimeUtc);
begin
  update aspnet_users set last_activity_date = CurrentTimeUtc where user_id = id;
  insert into aspnet_profile values (id, PropertyNames, PropertyValuesString, coalesce(PropertyValuesBinary, ''::bytea), CurrentTimeUtc)
  on conflict (user_id) do update set property_names = excluded.property_names,
    property_values_string = excluded.property_values_string,
    property_values_binary = excluded.property_values_binary, last_updated_date = excluded.last_updated_date;
  ReturnValue := 0;
end $$;

-- Web Parts personalization: shared state per path (UserName null) and user state per path and user.
create or replace function aspnet_Personalization_GetPageSettings(ApplicationName text, UserName text, Path text,
  CurrentTimeUtc timestamp) returns table (settings bytea, status int) language sql as $$
  update aspnet_users set last_activity_date = CurrentTimeUtc where user_id = aspnet_user(ApplicationName, UserName);
  select s.page_settings, 0 from aspnet_personalizationallusers s
  where UserName is null and s.path_id = aspnet_path(ApplicationName, Path, false)
  union all
  select s.page_settings, 0 from aspnet_personalizationperuser s
  where UserName is not null and s.path_id = aspnet_path(ApplicationName, Path, false)
    and s.user_id = aspnet_user(ApplicationName, UserName) $$;

create or replace function aspnet_Personalization_SetPageSettings(ApplicationName text, UserName text, Path text,
  PageSettings bytea, CurrentTimeUtc timestamp, out ReturnValue int) language plpgsql as $$
declare p uuid := aspnet_path(ApplicationName, Path, true); u uuid;
begin
  if UserName is null then
    insert into aspnet_personalizationallusers values (p, PageSettings, CurrentTimeUtc)
    on conflict (path_id) do update set page_settings = excluded.page_settings, last_updated_date = excluded.last_updated_date;
  else
    u := aspnet_user_make(ApplicationName, UserName, false, CurrentTimeUtc);
    update aspnet_users set last_activity_date = CurrentTimeUtc where user_id = u;
    insert into aspnet_personalizationperuser values (p, u, PageSettings, CurrentTimeUtc)
    on conflict (path_id, user_id) do update set page_settings = excluded.page_settings,
      last_updated_date = excluded.last_updated_date;
  end if;
  ReturnValue := 0;
end $$;

create or replace function aspnet_Personalization_ResetPageSettings(ApplicationName text, UserName text, Path text,
  CurrentTimeUtc timestamp, out ReturnValue int) language plpgsql as $$
begin
  if UserName is null then
    delete from aspnet_personalizationallusers where path_id = aspnet_path(ApplicationName, Path, false);
  else
    update aspnet_users set last_activity_date = CurrentTimeUtc where user_id = aspnet_user(ApplicationName, UserName);
    delete from aspnet_personalizationperuser
    where path_id = aspnet_path(ApplicationName, Path, false) and user_id = aspnet_user(ApplicationName, UserName);
  end if;
  ReturnValue := 0;
end $$;

create or replace function aspnet_user_states(app text, path_match text, name_match text, inactive_since timestamp)
returns table (path text, last_updated timestamp, size int, name text, last_activity timestamp, path_id uuid, user_id uuid)
language sql as $$
  select p.page_path, s.last_updated_date, length(s.page_settings), u.user_name, u.last_activity_date, p.path_id, u.user_id
  from aspnet_personalizationperuser s join aspnet_paths p using (path_id) join aspnet_users u using (user_id)
  where p.application_id = aspnet_app(app, false)
    and (path_match is null or p.lowered_path like lower(path_match))
    and (name_match is null or u.lowered_name like lower(name_match))
    and (inactive_since is null or u.last_activity_date <= inactive_since)
  order by p.page_path, u.user_name $$;

create or replace function aspnet_shared_states(app text, path_match text)
returns table (path text, last_updated timestamp, size int, user_size int, path_id uuid)
language sql as $$
  select p.page_path, s.last_updated_date, length(s.page_settings),
    (select coalesce(sum(length(pu.page_settings)), 0)::int from aspnet_personalizationperuser pu where pu.path_id = p.path_id),
    p.path_id
  from aspnet_personalizationallusers s join aspnet_paths p using (path_id)
  where p.application_id = aspnet_app(app, false) and (path_match is null or p.lowered_path like lower(path_match))
  order by p.page_path $$;

-- One row shape serves both scopes: shared rows give the user states' total size as text and,
-- as the last column is a date in the user scope, no count there.
create or replace function aspnet_Personalization_FindState(ApplicationName text, AllUsersScope boolean, Path text,
  UserName text, InactiveSinceDate timestamp) returns table (path text, last_updated timestamp, size int,
  user_size_or_name text, last_activity timestamp) language sql as $$
  select s.path, s.last_updated, s.size, s.user_size::text, null::timestamp
  from aspnet_shared_states(ApplicationName, Path) s where AllUsersScope
  union all
  select s.path, s.last_updated, s.size, s.name, s.last_activity
  from aspnet_user_states(ApplicationName, Path, UserName, InactiveSinceDate) s where not AllUsersScope $$;

create or replace function aspnet_Personalization_GetCountOfState(ApplicationName text, AllUsersScope boolean,
  Path text, UserName text, InactiveSinceDate timestamp, out ReturnValue int) language sql as $$
  select case when AllUsersScope then (select count(*)::int from aspnet_shared_states(ApplicationName, Path))
    else (select count(*)::int from aspnet_user_states(ApplicationName, Path, UserName, InactiveSinceDate)) end $$;

create or replace function aspnet_Personalization_ResetSharedState(ApplicationName text, Path text,
  out ReturnValue int) language plpgsql as $$
begin
  delete from aspnet_personalizationallusers where path_id = aspnet_path(ApplicationName, Path, false);
  get diagnostics ReturnValue = row_count;
end $$;

create or replace function aspnet_Personalization_ResetUserState(ApplicationName text, InactiveSinceDate timestamp,
  UserName text, Path text, out ReturnValue int) language plpgsql as $$
begin
  delete from aspnet_personalizationperuser s using aspnet_user_states(ApplicationName, Path, UserName, InactiveSinceDate) x
  where s.path_id = x.path_id and s.user_id = x.user_id;
  get diagnostics ReturnValue = row_count;
end $$;

create or replace function aspnet_Personalization_DeleteAllState(ApplicationName text, AllUsersScope boolean,
  out ReturnValue int) language plpgsql as $$
begin
  if AllUsersScope then
    delete from aspnet_personalizationallusers where path_id in
      (select path_id from aspnet_paths where application_id = aspnet_app(ApplicationName, false));
  else
    delete from aspnet_personalizationperuser where path_id in
      (select path_id from aspnet_paths where application_id = aspnet_app(ApplicationName, false));
  end if;
  get diagnostics ReturnValue = row_count;
end $$;

-- Health monitoring
create or replace function aspnet_WebEvent_LogEvent(EventId text, EventTimeUtc timestamp, EventTime timestamp,
  EventType text, EventSequence numeric, EventOccurrence numeric, EventCode int, EventDetailCode int, Message text,
  ApplicationPath text, ApplicationVirtualPath text, MachineName text, RequestUrl text, ExceptionType text,
  Details text, out ReturnValue int) language sql as $$
  insert into aspnet_webevent_events values (EventId, EventTimeUtc, EventTime, EventType, EventSequence,
    EventOccurrence, EventCode, EventDetailCode, Message, ApplicationPath, ApplicationVirtualPath, MachineName,
    RequestUrl, ExceptionType, Details);
  select 0 $$;
