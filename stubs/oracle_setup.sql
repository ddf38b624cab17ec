-- Stand-in for the Oracle server's own rules that PostgreSQL with orafce lacks: implicit
-- conversions and functions, made in the oracle schema, which every session of the stand-in
-- searches first. Loaded by stubs/postgres.sh as the superuser, before sql/schema.sql.

-- Oracle's TO_DATE of a DATE: the date is first turned into text by NLS_DATE_FORMAT, then read
-- with the mask given.
CREATE FUNCTION oracle.to_date(oracle.date, text) RETURNS oracle.date
    AS $$ SELECT oracle.to_date(pg_catalog.to_char($1, current_setting('orafce.nls_date_format')), $2) $$ LANGUAGE sql STABLE;

-- Oracle's NVL of mixed types: the result takes the first argument's type and the second is
-- converted to it (character first: character; number first: number; date first: date). Made
-- over text, not varchar2, whose implicit casts to every type would make calls ambiguous.
CREATE FUNCTION oracle.nvl(text, text) RETURNS text
    AS $$ SELECT coalesce($1, $2) $$ LANGUAGE sql IMMUTABLE;
CREATE FUNCTION oracle.nvl(text, numeric) RETURNS text
    AS $$ SELECT coalesce($1, $2::text) $$ LANGUAGE sql IMMUTABLE;
CREATE FUNCTION oracle.nvl(text, integer) RETURNS text
    AS $$ SELECT coalesce($1, $2::text) $$ LANGUAGE sql IMMUTABLE;
CREATE FUNCTION oracle.nvl(numeric, numeric) RETURNS numeric
    AS $$ SELECT coalesce($1, $2) $$ LANGUAGE sql IMMUTABLE;
CREATE FUNCTION oracle.nvl(numeric, text) RETURNS numeric
    AS $$ SELECT coalesce($1, $2::numeric) $$ LANGUAGE sql IMMUTABLE;
CREATE FUNCTION oracle.nvl(oracle.date, text) RETURNS oracle.date
    AS $$ SELECT coalesce($1, $2::oracle.date) $$ LANGUAGE sql STABLE;
