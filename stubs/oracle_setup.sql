-- Stand-in for the Oracle server's own rules that PostgreSQL with orafce lacks: implicit
-- conversions and functions, made in the oracle schema, which every session of the stand-in
-- searches first. Loaded by stubs/postgres.sh as the superuser, before sql/schema.sql.

-- NVL of a VARCHAR2 converts its second argument to VARCHAR2 (so NVL(x, '') is a NULL VARCHAR2);
-- orafce's varchar2, implicitly castable to numbers, leaves nvl(varchar2, NULL) ambiguous
CREATE FUNCTION oracle.nvl(oracle.varchar2, oracle.varchar2) RETURNS oracle.varchar2
    LANGUAGE sql IMMUTABLE AS 'SELECT coalesce($1, $2)';
