-- Stand-in for the Oracle server's own rules that PostgreSQL with orafce lacks: implicit
-- conversions and functions, made in the oracle schema, which every session of the stand-in
-- searches first. Loaded by stubs/postgres.sh as the superuser, before sql/schema.sql.

-- NVL of a VARCHAR2 and a character value is a VARCHAR2 (orafce's nvl overloads leave
-- nvl(varchar2 column, 'literal') ambiguous)
CREATE OR REPLACE FUNCTION oracle.nvl(oracle.varchar2, oracle.varchar2) RETURNS oracle.varchar2
    LANGUAGE sql IMMUTABLE AS $$ SELECT coalesce($1, $2) $$;

-- TO_DATE of a DATE first turns it into text in NLS_DATE_FORMAT (here DD/MM/YYYY, so its time of
-- day is lost), then reads that text with the mask
CREATE OR REPLACE FUNCTION oracle.to_date(timestamp, text) RETURNS oracle.date
    LANGUAGE sql STABLE STRICT AS $$ SELECT oracle.to_date(oracle.to_char($1), $2) $$;
