-- The structure of the program's database: the tables and columns the program's queries and
-- records read and write. Every statement may run again on a database that has them already
-- (the version upgrade runs this file too). The settings table is Zalledor.Settings' own
-- (SettingsManager.CreateTableSql), run before this file.

-- Companies (head offices, fm_flagacentr bit 1, and their branches); fm_idindextab is the company's index into
-- tm_hasla.tm_oddzial.
CREATE TABLE IF NOT EXISTS tb_firma (
    fm_index serial PRIMARY KEY,
    fm_idcentrali integer,
    fm_idindextab integer,
    fm_nazwa text,
    fm_nazwaskr text,
    fm_flagacentr integer NOT NULL DEFAULT 0,
    fm_miejscowosc text,
    fm_adres text
);

-- Employees (users): p_uprawnieniapriv is the employee rights bit mask (bit 0: may log in),
-- p_uprawnienia the numbers of the program rights granted.
CREATE TABLE IF NOT EXISTS tb_pracownicy (
    p_idpracownika serial PRIMARY KEY,
    p_login text NOT NULL UNIQUE,
    p_email text,
    p_imie text,
    p_nazwisko text,
    p_czyaktywny boolean NOT NULL DEFAULT true,
    p_zablokowany integer NOT NULL DEFAULT 0,
    p_uprawnieniapriv bigint NOT NULL DEFAULT 0,
    p_uprawnienia integer[] NOT NULL DEFAULT '{}',
    p_firma integer REFERENCES tb_firma (fm_index),
    p_delegowaneuprawnienia integer
);

-- Passwords of the logins: with tm_encmethod 0 tm_haslo is the password itself, with 1 its MD5
-- (hex); tm_centrala is the company last chosen, tm_oddzial the branch chosen per company index.
CREATE TABLE IF NOT EXISTS tm_hasla (
    tm_login text PRIMARY KEY,
    tm_haslo text NOT NULL,
    tm_encmethod integer NOT NULL DEFAULT 1,
    tm_centrala integer,
    tm_oddzial integer[]
);

-- The companies an employee may work in.
CREATE TABLE IF NOT EXISTS ts_seriepracownikow (
    fm_index integer NOT NULL REFERENCES tb_firma (fm_index),
    p_idpracownika integer NOT NULL REFERENCES tb_pracownicy (p_idpracownika),
    PRIMARY KEY (fm_index, p_idpracownika)
);

-- Workstations logged in now.
CREATE TABLE IF NOT EXISTS tu_zalogowani (
    zs_nazwa text PRIMARY KEY,
    p_idpracownika integer,
    zs_od timestamp NOT NULL DEFAULT now()
);

-- The users' own windows (favourites) on their desktops.
CREATE TABLE IF NOT EXISTS tb_appcustomwindows (
    acw_id serial PRIMARY KEY,
    acw_ownerid integer NOT NULL,
    acw_destopid text NOT NULL,
    acw_windowuri text NOT NULL,
    acw_instanceid text,
    acw_caption text
);

-- Districts / countries of addresses.
CREATE TABLE IF NOT EXISTS tb_powiat (
    pw_id serial PRIMARY KEY,
    pw_nazwa text
);

-- Clients with their address and correspondence address.
CREATE TABLE IF NOT EXISTS tb_klient (
    k_idklienta serial PRIMARY KEY,
    k_nazwa text,
    k_geox double precision NOT NULL DEFAULT 0,
    k_geoy double precision NOT NULL DEFAULT 0,
    k_powiat integer,
    k_miejscowosc text,
    k_ulica text,
    k_nrdomu text,
    k_nrlokalu text,
    k_kpowiat integer,
    k_kmiejscowosc text,
    k_kulica text,
    k_knrdomu text,
    k_knrlokalu text
);

-- Articles, with the leased-car fields of the accounting macro.
CREATE TABLE IF NOT EXISTS tg_towary (
    ttw_idtowaru serial PRIMARY KEY,
    ttw_nazwa text,
    _ttw_leassamos boolean NOT NULL DEFAULT false,
    _ttw_leassamos_prv boolean NOT NULL DEFAULT false,
    ttw_leassamos_typ integer NOT NULL DEFAULT 0,
    ttw_wartosc_leasingu numeric(18, 2) NOT NULL DEFAULT 0,
    ttw_kontokh1 text,
    ttw_kontokh2 text
);

-- Documents (transactions) with the correspondence address.
CREATE TABLE IF NOT EXISTS tg_transakcje (
    tr_idtrans serial PRIMARY KEY,
    tr_pelnynumer text,
    tr_datawystaw date,
    tr_oidkraju integer,
    tr_omiasto text,
    tr_oadres text,
    tr_okodpocz text
);

-- Document items.
CREATE TABLE IF NOT EXISTS tg_transelem (
    te_idelem serial PRIMARY KEY,
    te_idtrans integer REFERENCES tg_transakcje (tr_idtrans),
    te_idtowaru integer,
    te_nazwa text
);

-- Events (CRM).
CREATE TABLE IF NOT EXISTS tb_zdarzenia (
    zd_id serial PRIMARY KEY,
    zd_temat text
);

-- Order plan items.
CREATE TABLE IF NOT EXISTS tg_planzlecen (
    pz_id serial PRIMARY KEY,
    pz_nazwa text
);

-- Pre-postings of documents (filled by the pre-posting migration).
CREATE TABLE IF NOT EXISTS tb_predekret (
    dz_id serial PRIMARY KEY,
    dz_document_id integer,
    dz_etap integer,
    dz_dzial integer,
    dz_zlecenie_id integer,
    dz_koszt numeric(18, 2),
    dz_przychod numeric(18, 2),
    dz_ttw_idtowaru integer,
    dz_zlecenie_typ integer,
    dz_documentdesc text,
    es_idelem integer,
    dz_etap_projektu_id integer,
    dz_etap_projektu_rodzaj integer,
    dz_miesiac integer
);

-- Declarations of the custom fields (multi-values) and the articles' custom field values, one
-- column per declaration.
CREATE SCHEMA IF NOT EXISTS mv;
CREATE TABLE IF NOT EXISTS mv.ts_multivals (
    mvs_id serial PRIMARY KEY,
    mvs_nzmiennej text,
    mvs_kolumna text,
    mvs_datatypefor integer NOT NULL,
    mvs_inputtype integer NOT NULL
);
CREATE SCHEMA IF NOT EXISTS mvv;
CREATE TABLE IF NOT EXISTS mvv.tg_towary_mv (
    ttw_idtowaru integer PRIMARY KEY REFERENCES tg_towary (ttw_idtowaru)
);

-- Attachments of records: za_typdanych is the owner's kind (Zalledor.Logic.DTO.TypDanychRekordu).
CREATE TABLE IF NOT EXISTS tb_zalaczniki (
    za_id serial PRIMARY KEY,
    za_typdanych integer NOT NULL,
    za_idwlasciciela integer NOT NULL,
    za_nazwa text,
    za_zawartosc bytea
);

-- Entries of the user dictionaries (sl_idslownika: the dictionary).
CREATE TABLE IF NOT EXISTS tb_slownikelem (
    sl_id serial PRIMARY KEY,
    sl_idslownika integer NOT NULL,
    sl_nazwa text
);

-- Procedures of events (CRM) and their stages in order; an event is in one stage of its
-- procedure, for one employee; zd_dataod / zd_datado: the term it plans (e.g. a vacation).
CREATE TABLE IF NOT EXISTS tb_procedury (
    pr_id serial PRIMARY KEY,
    pr_nazwa text
);
CREATE TABLE IF NOT EXISTS tb_proceduryetapy (
    pe_id serial PRIMARY KEY,
    pe_idprocedury integer NOT NULL REFERENCES tb_procedury (pr_id),
    pe_kolejnosc integer NOT NULL DEFAULT 0,
    pe_nazwa text
);
ALTER TABLE tb_zdarzenia ADD COLUMN IF NOT EXISTS zd_idprocedury integer;
ALTER TABLE tb_zdarzenia ADD COLUMN IF NOT EXISTS zd_idetapu integer;
ALTER TABLE tb_zdarzenia ADD COLUMN IF NOT EXISTS zd_idpracownika integer;
ALTER TABLE tb_zdarzenia ADD COLUMN IF NOT EXISTS zd_dataod timestamp;
ALTER TABLE tb_zdarzenia ADD COLUMN IF NOT EXISTS zd_datado timestamp;

-- The app's lists by their names (its list example and print test open them): clients, the
-- events and documents of a client (zd_idklienta: the event's client, tr_idnabywcy: the
-- document's buyer) and orders.
ALTER TABLE tb_zdarzenia ADD COLUMN IF NOT EXISTS zd_idklienta integer;
ALTER TABLE tg_transakcje ADD COLUMN IF NOT EXISTS tr_idnabywcy integer;
CREATE OR REPLACE VIEW "Klienci" AS SELECT k_idklienta AS "ID", k_nazwa AS "Nazwa", k_miejscowosc AS "Miejscowosc" FROM tb_klient;
CREATE OR REPLACE VIEW "Zdarzenia" AS SELECT zd_id AS "ID", zd_temat AS "Temat", zd_idklienta AS "Klient" FROM tb_zdarzenia;
CREATE OR REPLACE VIEW "Dokumenty" AS SELECT tr_idtrans AS "ID", tr_pelnynumer AS "Numer", tr_datawystaw AS "DataWystawienia", tr_idnabywcy AS "KlientNabywca" FROM tg_transakcje;
CREATE OR REPLACE VIEW "Zlecenia" AS SELECT pz_id AS "ID", pz_nazwa AS "Nazwa" FROM tg_planzlecen;

-- The report pages of the main window (Zalledor.Data.DB.Entity.Models.ZakladkaRaportowa);
-- zr_uzytkownicy: the users the page is for, empty is everybody.
CREATE TABLE IF NOT EXISTS tb_zakladkiraportowe (
    zr_id integer PRIMARY KEY,
    zr_nazwa text,
    zr_nazwawidoku text,
    zr_menuid text,
    zr_menugroupid uuid,
    zr_zrodloszablonutyp integer NOT NULL DEFAULT 0,
    zr_zrodloschematywidokuids integer[] NOT NULL DEFAULT '{}',
    zr_czydostepnawtrybieczytnika boolean NOT NULL DEFAULT false,
    zr_uzytkownicy integer[] NOT NULL DEFAULT '{}'
);
