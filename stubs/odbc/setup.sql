-- Stands in for a FileMaker database behind ODBC: the tables of the entities the example and the
-- tests use (exact-case names, double precision for numbers), FileMaker's functions that
-- FMMapper's SQL calls, and FileMaker's system table FileMaker_Fields as a view.
DROP TABLE IF EXISTS "STAWertelisten", "TEAMANFRA", "Dokumente" CASCADE;

CREATE TABLE "STAWertelisten" (
    "UUID" varchar PRIMARY KEY,
    "Flag_Essen_Restaurant" double precision,
    "Flag_Essen_Zeit" double precision,
    "Flag_Leistungsgruppe" double precision,
    "Flag_Treffpunkt" double precision,
    "Essen_Restaurant" varchar,
    "Essen_Zeit" varchar,
    "Leistungsgruppe" varchar,
    "Leistungsgruppe_Kurzzeichen" varchar,
    "Treffpunkt" varchar
);

CREATE TABLE "TEAMANFRA" (
    "UUID" varchar PRIMARY KEY,
    "Anmerkungen" varchar,
    "Flag_Abgelehnt" double precision,
    "Flag_Angenommen" double precision,
    "UUID_Mitarbeiter" varchar,
    "UUID_Adresse" varchar,
    "Flag_Abwesenheit" double precision,
    "Abwesenheit_Beginn" date,
    "Abwesenheit_Ende" date,
    "Abwesenheit_Tageszeit" varchar,
    "Flag_Ticketverlaengerung" double precision,
    "Flag_Ticketdaten" double precision,
    "Ticketverlaengerung_Beginn" date,
    "Ticketverlaengerung_Ende" date,
    "UUID_Verkaufsposition" varchar,
    "Flag_Adressdaten" double precision,
    "Mobil_1" varchar,
    "Mobil_2" varchar,
    "Mobil_3" varchar,
    "UUID_Leistungsgruppe" varchar,
    "Adresse_Name_gesamt" varchar,
    "Flag_Skirennen" double precision,
    "Skirennen_Typ" varchar,
    "UUID_Skirennen" varchar
);

-- A table with a container field.
CREATE TABLE "Dokumente" (
    "UUID" varchar PRIMARY KEY,
    "Datei" bytea
);

CREATE OR REPLACE FUNCTION dateval(text) RETURNS date AS $$ SELECT $1::date $$ LANGUAGE sql IMMUTABLE;
CREATE OR REPLACE FUNCTION timeval(text) RETURNS time AS $$ SELECT $1::time $$ LANGUAGE sql IMMUTABLE;
CREATE OR REPLACE FUNCTION timestampval(text) RETURNS timestamp AS $$ SELECT $1::timestamp $$ LANGUAGE sql IMMUTABLE;
-- PutAs(data, type) stores the bound bytes in a container field.
CREATE OR REPLACE FUNCTION putas(bytea, text) RETURNS bytea AS $$ SELECT $1 $$ LANGUAGE sql IMMUTABLE;

CREATE OR REPLACE VIEW filemaker_fields AS
SELECT table_name::varchar AS tablename,
       column_name::varchar AS fieldname,
       (CASE data_type
            WHEN 'double precision' THEN 'decimal'
            WHEN 'date' THEN 'date'
            WHEN 'time without time zone' THEN 'time'
            WHEN 'timestamp without time zone' THEN 'timestamp'
            WHEN 'bytea' THEN 'binary'
            ELSE 'varchar'
        END)::varchar AS fieldtype
FROM information_schema.columns
WHERE table_schema = 'public';
