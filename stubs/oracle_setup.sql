-- Stand-in for the Oracle server's own rules that PostgreSQL with orafce lacks: implicit
-- conversions and functions, made in the oracle schema, which every session of the stand-in
-- searches first. Loaded by stubs/postgres.sh as the superuser, before sql/schema.sql.

-- NVL of a VARCHAR2 and a character value is a VARCHAR2 (orafce's nvl overloads leave
-- nvl(varchar2 column, 'literal') ambiguous)
CREATE OR REPLACE FUNCTION oracle.nvl(oracle.varchar2, oracle.varchar2) RETURNS oracle.varchar2
    LANGUAGE sql IMMUTABLE AS $$ SELECT coalesce($1, $2) $$;
