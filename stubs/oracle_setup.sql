-- Stand-in for the Oracle server's own rules that PostgreSQL with orafce lacks: implicit
-- conversions and functions, made in the oracle schema, which every session of the stand-in
-- searches first. Loaded by stubs/postgres.sh as the superuser, before sql/schema.sql.
-- It also holds plain stand-ins for the site's database packages (GardaTroETLLIB).

-- Oracle's TO_DATE of a DATE value: the date is made text in NLS_DATE_FORMAT (DD/MM/YYYY, so the
-- time of day is dropped), then read with the mask, or with that format when none is given
CREATE FUNCTION oracle.to_date(timestamp, text) RETURNS oracle.date
    AS $$ SELECT oracle.to_date(oracle.to_char($1), $2) $$ LANGUAGE sql STABLE;
CREATE FUNCTION oracle.to_date(timestamp) RETURNS oracle.date
    AS $$ SELECT oracle.to_date(oracle.to_char($1)) $$ LANGUAGE sql STABLE STRICT;

-- Oracle's unary minus of character data: the text is converted to a number first
CREATE FUNCTION oracle.negate_text(text) RETURNS numeric AS $$ SELECT -$1::numeric $$ LANGUAGE sql IMMUTABLE;
CREATE OPERATOR oracle.- (RIGHTARG = text, FUNCTION = oracle.negate_text);

-- Oracle converts a number given to a character function (LOWER) or to LIKE to text
CREATE FUNCTION oracle.lower(numeric) RETURNS text LANGUAGE sql IMMUTABLE AS $$ SELECT pg_catalog.lower(CAST($1 AS text)) $$;
CREATE FUNCTION oracle.number_like(numeric, text) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT CAST($1 AS text) LIKE $2 $$;
CREATE OPERATOR oracle.~~ (LEFTARG = numeric, RIGHTARG = text, FUNCTION = oracle.number_like);

-- Plain stand-in for the site's database package GardaTroETLLIB: gettotalsettlement gives the
-- day's total settlement as text; here it is always zero, in the format of the dashboard's totals
CREATE SCHEMA gardatroetllib;
GRANT USAGE ON SCHEMA gardatroetllib TO PUBLIC;
CREATE FUNCTION gardatroetllib.gettotalsettlement(oracle.date) RETURNS oracle.varchar2 LANGUAGE sql STABLE AS $$ SELECT CAST(pg_catalog.to_char(0, '9999999999999.00') AS oracle.varchar2) $$;

-- Oracle's || takes NULL as empty text (NULL only when both sides are): orafce's varchar2 || by its switch, text by this
DO $$ BEGIN EXECUTE format('ALTER DATABASE %I SET orafce.varchar2_null_safe_concat = on', current_database()); END $$;
CREATE FUNCTION oracle.concat_null_empty(text, text) RETURNS text LANGUAGE sql STABLE AS $$ SELECT CASE WHEN $1 IS NULL AND $2 IS NULL THEN NULL ELSE pg_catalog.concat($1, $2) END $$;
CREATE OPERATOR oracle.|| (LEFTARG = text, RIGHTARG = text, FUNCTION = oracle.concat_null_empty);

-- Oracle's ADD_MONTHS returns a DATE (so DATE - ADD_MONTHS(..) is days) and takes any number of months, truncated
CREATE FUNCTION oracle.add_months(oracle.date, integer) RETURNS oracle.date LANGUAGE sql STABLE AS $$ SELECT CAST(oracle.add_months(CAST($1 AS pg_catalog.date), $2) + CAST($1 AS time) AS oracle.date) $$;
CREATE FUNCTION oracle.add_months(oracle.date, numeric) RETURNS oracle.date LANGUAGE sql STABLE AS $$ SELECT oracle.add_months($1, CAST(trunc($2) AS integer)) $$;

-- Oracle's NVL with character text second: the result takes the first argument's type (character,
-- number or date) and the text is converted to it. Made over text, not varchar2, whose implicit
-- casts to every type would make calls ambiguous.
CREATE FUNCTION oracle.nvl(text, text) RETURNS text
    AS $$ SELECT coalesce($1, $2) $$ LANGUAGE sql IMMUTABLE;
CREATE FUNCTION oracle.nvl(numeric, text) RETURNS numeric
    AS $$ SELECT coalesce($1, $2::numeric) $$ LANGUAGE sql IMMUTABLE;
CREATE FUNCTION oracle.nvl(oracle.date, text) RETURNS oracle.date
    AS $$ SELECT coalesce($1, $2::oracle.date) $$ LANGUAGE sql STABLE;

-- Oracle compares a CHAR with a VARCHAR2 by nonpadded semantics: the CHAR value keeps its trailing
-- blanks (PostgreSQL's cast of bpchar to text drops them; concat keeps them)
CREATE FUNCTION oracle.char_eq_text(bpchar, text) RETURNS boolean AS $$ SELECT concat($1) = $2 $$ LANGUAGE sql STABLE STRICT;
CREATE OPERATOR oracle.= (LEFTARG = bpchar, RIGHTARG = text, FUNCTION = oracle.char_eq_text);
