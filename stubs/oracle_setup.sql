-- Stand-in for the Oracle server's own rules that PostgreSQL with orafce lacks: implicit
-- conversions and functions, made in the oracle schema, which every session of the stand-in
-- searches first. Loaded by stubs/postgres.sh as the superuser, before sql/schema.sql.

-- Oracle's TO_DATE of a DATE value: the date is made text in NLS_DATE_FORMAT, then read with the mask
CREATE FUNCTION oracle.to_date(timestamp, text) RETURNS oracle.date
    AS $$ SELECT oracle.to_date(oracle.to_char($1), $2) $$ LANGUAGE sql STABLE;

-- Oracle's unary minus of character data: the text is converted to a number first
CREATE FUNCTION oracle.negate_text(text) RETURNS numeric AS $$ SELECT -$1::numeric $$ LANGUAGE sql IMMUTABLE;
CREATE OPERATOR oracle.- (RIGHTARG = text, FUNCTION = oracle.negate_text);

-- Oracle's NVL of character values (a VARCHAR2 or CHAR column with a text literal) gives VARCHAR2;
-- orafce's nvl overloads leave nvl(varchar2, unknown) and nvl(varchar2, NULL), from NVL(x, ''), ambiguous.
CREATE FUNCTION oracle.nvl(text, text) RETURNS oracle.varchar2 LANGUAGE sql IMMUTABLE
    AS $$SELECT CAST(coalesce($1, $2) AS oracle.varchar2)$$;

