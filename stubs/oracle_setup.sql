-- Stand-in for the Oracle server's own rules that PostgreSQL with orafce lacks: implicit
-- conversions and functions, made in the oracle schema, which every session of the stand-in
-- searches first. Loaded by stubs/postgres.sh as the superuser, before sql/schema.sql.

-- Oracle's NVL of character values (a VARCHAR2 or CHAR column with a text literal) gives VARCHAR2;
-- orafce's nvl overloads leave nvl(varchar2, unknown) ambiguous.
CREATE FUNCTION oracle.nvl(text, text) RETURNS oracle.varchar2 LANGUAGE sql IMMUTABLE
    AS $$SELECT CAST(coalesce($1, $2) AS oracle.varchar2)$$;
