-- Stand-in for the Oracle server's own rules that PostgreSQL with orafce lacks: implicit
-- conversions and functions, made in the oracle schema, which every session of the stand-in
-- searches first. Loaded by stubs/postgres.sh as the superuser, before sql/schema.sql.
-- It also holds plain stand-ins for the site's database packages (GardaTroETLLIB).

-- Oracle converts a number given to a character function (LOWER) or to LIKE to text
CREATE FUNCTION oracle.lower(numeric) RETURNS text LANGUAGE sql IMMUTABLE AS $$ SELECT pg_catalog.lower(CAST($1 AS text)) $$;
CREATE FUNCTION oracle.number_like(numeric, text) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT CAST($1 AS text) LIKE $2 $$;
CREATE FUNCTION oracle.number_not_like(numeric, text) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT CAST($1 AS text) NOT LIKE $2 $$;
CREATE OPERATOR oracle.~~ (LEFTARG = numeric, RIGHTARG = text, FUNCTION = oracle.number_like);
CREATE OPERATOR oracle.!~~ (LEFTARG = numeric, RIGHTARG = text, FUNCTION = oracle.number_not_like);

-- Plain stand-in for the site's database package GardaTroETLLIB: gettotalsettlement gives the
-- day's total settlement as text; here it is always zero, in the format of the dashboard's totals
CREATE SCHEMA gardatroetllib;
GRANT USAGE ON SCHEMA gardatroetllib TO PUBLIC;
CREATE FUNCTION gardatroetllib.gettotalsettlement(oracle.date) RETURNS oracle.varchar2 LANGUAGE sql STABLE AS $$ SELECT CAST(pg_catalog.to_char(0, '9999999999999.00') AS oracle.varchar2) $$;
