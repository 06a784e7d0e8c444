-- The structure VPhone's queries use, in the program's (Allaren) database. Every statement may run
-- again on a database that has it already; columns of the Allaren tables that VPhone reads are
-- added when they are missing. Run by VPhone.Data.DbManager.Initialize.

-- Employees (users) and their numbers.
CREATE TABLE IF NOT EXISTS tb_pracownicy (
    p_idpracownika serial PRIMARY KEY,
    p_login text NOT NULL UNIQUE
);
ALTER TABLE tb_pracownicy ADD COLUMN IF NOT EXISTS p_imie text;
ALTER TABLE tb_pracownicy ADD COLUMN IF NOT EXISTS p_nazwisko text;
ALTER TABLE tb_pracownicy ADD COLUMN IF NOT EXISTS p_email text;
ALTER TABLE tb_pracownicy ADD COLUMN IF NOT EXISTS p_czyaktywny boolean NOT NULL DEFAULT true;
ALTER TABLE tb_pracownicy ADD COLUMN IF NOT EXISTS p_dzial text;
ALTER TABLE tb_pracownicy ADD COLUMN IF NOT EXISTS p_stanowisko text;
ALTER TABLE tb_pracownicy ADD COLUMN IF NOT EXISTS p_telwew text;
ALTER TABLE tb_pracownicy ADD COLUMN IF NOT EXISTS p_telkom text;
ALTER TABLE tb_pracownicy ADD COLUMN IF NOT EXISTS p_telpryw text;

-- Clients; k_telefony, k_emaile and k_www are lists joined with 'É'.
CREATE TABLE IF NOT EXISTS tb_klient (
    k_idklienta serial PRIMARY KEY
);
ALTER TABLE tb_klient ADD COLUMN IF NOT EXISTS k_nazwa text;
ALTER TABLE tb_klient ADD COLUMN IF NOT EXISTS k_miejscowosc text;
ALTER TABLE tb_klient ADD COLUMN IF NOT EXISTS k_ulica text;
ALTER TABLE tb_klient ADD COLUMN IF NOT EXISTS k_nrdomu text;
ALTER TABLE tb_klient ADD COLUMN IF NOT EXISTS k_nrlokalu text;
ALTER TABLE tb_klient ADD COLUMN IF NOT EXISTS k_kod text;
ALTER TABLE tb_klient ADD COLUMN IF NOT EXISTS k_typ integer NOT NULL DEFAULT 0;
ALTER TABLE tb_klient ADD COLUMN IF NOT EXISTS k_status integer NOT NULL DEFAULT 1;
ALTER TABLE tb_klient ADD COLUMN IF NOT EXISTS k_imie text;
ALTER TABLE tb_klient ADD COLUMN IF NOT EXISTS k_nazwisko text;
ALTER TABLE tb_klient ADD COLUMN IF NOT EXISTS k_nrdowodu text;
ALTER TABLE tb_klient ADD COLUMN IF NOT EXISTS k_wydany text;
ALTER TABLE tb_klient ADD COLUMN IF NOT EXISTS k_datawydania text;
ALTER TABLE tb_klient ADD COLUMN IF NOT EXISTS k_nip text;
ALTER TABLE tb_klient ADD COLUMN IF NOT EXISTS k_regon text;
ALTER TABLE tb_klient ADD COLUMN IF NOT EXISTS k_kodpocztowy text;
ALTER TABLE tb_klient ADD COLUMN IF NOT EXISTS k_wojewodztwo text;
ALTER TABLE tb_klient ADD COLUMN IF NOT EXISTS k_kraj text;
ALTER TABLE tb_klient ADD COLUMN IF NOT EXISTS k_innyadreskoresp boolean NOT NULL DEFAULT false;
ALTER TABLE tb_klient ADD COLUMN IF NOT EXISTS k_telefony text;
ALTER TABLE tb_klient ADD COLUMN IF NOT EXISTS k_emaile text;
ALTER TABLE tb_klient ADD COLUMN IF NOT EXISTS k_www text;

-- Persons of the clients; ko_telefony and ko_emaile are lists joined with 'É'.
CREATE TABLE IF NOT EXISTS tb_klientosoby (
    ko_idosoby serial PRIMARY KEY,
    k_idklienta integer NOT NULL,
    ko_imie text,
    ko_nazwisko text,
    ko_stanowisko text,
    ko_tytul text,
    ko_wplyw text,
    ko_ulica text,
    ko_kodpocztowy text,
    ko_miejscowosc text,
    ko_telefony text,
    ko_emaile text
);

-- The program's parts each user may use.
CREATE TABLE IF NOT EXISTS tb_vphone_rights (
    p_idpracownika integer PRIMARY KEY,
    vpr_voip boolean NOT NULL DEFAULT false,
    vpr_chat boolean NOT NULL DEFAULT false,
    vpr_channels boolean NOT NULL DEFAULT false
);

-- The program's settings (name, value as text).
CREATE TABLE IF NOT EXISTS tb_vphone_settings (
    vps_name text PRIMARY KEY,
    vps_value text
);

-- SIP accounts of the users.
CREATE TABLE IF NOT EXISTS tb_vphone_user (
    p_idpracownika integer PRIMARY KEY,
    vpu_displayname text,
    vpu_username text,
    vpu_registername text,
    vpu_registerpassword text,
    vpu_domain text,
    vpu_port integer NOT NULL DEFAULT 5060
);

-- Call history.
CREATE TABLE IF NOT EXISTS tb_vphone_history (
    vph_id serial PRIMARY KEY,
    vph_date timestamp NOT NULL DEFAULT now(),
    vph_incoming boolean NOT NULL DEFAULT false,
    vph_number text,
    vph_name text,
    vph_event integer,
    vph_work integer,
    p_idpracownika integer,
    vph_identitytype integer,
    vph_identityid integer,
    k_idklienta integer,
    ko_idosoby integer
);

-- FTP servers and their logins (per user, or shared when p_idpracownika is null).
CREATE TABLE IF NOT EXISTS tb_ftphost (
    fth_idhost serial PRIMARY KEY,
    fth_address text,
    fth_port integer NOT NULL DEFAULT 21,
    fth_filespath text
);
CREATE TABLE IF NOT EXISTS tb_ftpuser (
    fth_idhost integer NOT NULL,
    p_idpracownika integer,
    ftu_login text,
    ftu_password text
);

-- Chat: groups of users, conversations (members are identity ids: a user's id, 'g' and a group's
-- id, or 'all'), each user's state in a conversation, messages and the users' saved messages.
-- Changes are announced by NOTIFY on chat (message id), chat_con (conversation id), chat_stat
-- (conversation id) and chat_saved (user id).
CREATE TABLE IF NOT EXISTS chat_group (
    id serial PRIMARY KEY,
    code text NOT NULL,
    name text,
    active boolean NOT NULL DEFAULT true
);
CREATE TABLE IF NOT EXISTS chat_group_member (
    group_id integer NOT NULL,
    user_id integer NOT NULL,
    PRIMARY KEY (group_id, user_id)
);
CREATE TABLE IF NOT EXISTS chat_conversation (
    id serial PRIMARY KEY,
    title text,
    is_channel boolean NOT NULL DEFAULT false,
    object_type integer,
    object_id integer,
    members text[] NOT NULL DEFAULT '{}',
    active boolean NOT NULL DEFAULT true
);
CREATE TABLE IF NOT EXISTS chat_conversation_user (
    conversation_id integer NOT NULL,
    user_id integer NOT NULL,
    last_read_message_id integer,
    last_read_date timestamp,
    with_notifications boolean NOT NULL DEFAULT true,
    PRIMARY KEY (conversation_id, user_id)
);
CREATE TABLE IF NOT EXISTS chat_message (
    id serial PRIMARY KEY,
    conversation_id integer NOT NULL,
    sender_id integer NOT NULL,
    send_date timestamp NOT NULL DEFAULT now(),
    content text,
    format integer NOT NULL DEFAULT 0,
    is_public boolean NOT NULL DEFAULT false
);
CREATE TABLE IF NOT EXISTS chat_saved (
    user_id integer NOT NULL,
    message_id integer NOT NULL,
    PRIMARY KEY (user_id, message_id)
);
