-- Stand-in for the Oracle server's own rules that PostgreSQL with orafce lacks: implicit
-- conversions and functions, made in the oracle schema, which every session of the stand-in
-- searches first. Loaded by stubs/postgres.sh as the superuser, before sql/schema.sql.

-- Oracle compares a CHAR with a VARCHAR2 by nonpadded semantics: the CHAR value keeps its trailing
-- blanks (PostgreSQL's cast of bpchar to text drops them; concat keeps them)
CREATE FUNCTION oracle.char_eq_text(bpchar, text) RETURNS boolean AS $$ SELECT concat($1) = $2 $$ LANGUAGE sql STABLE STRICT;
CREATE FUNCTION oracle.text_eq_char(text, bpchar) RETURNS boolean AS $$ SELECT $1 = concat($2) $$ LANGUAGE sql STABLE STRICT;
CREATE FUNCTION oracle.char_ne_text(bpchar, text) RETURNS boolean AS $$ SELECT concat($1) <> $2 $$ LANGUAGE sql STABLE STRICT;
CREATE FUNCTION oracle.text_ne_char(text, bpchar) RETURNS boolean AS $$ SELECT $1 <> concat($2) $$ LANGUAGE sql STABLE STRICT;
CREATE OPERATOR oracle.= (LEFTARG = bpchar, RIGHTARG = text, FUNCTION = oracle.char_eq_text, COMMUTATOR = OPERATOR(oracle.=), NEGATOR = OPERATOR(oracle.<>));
CREATE OPERATOR oracle.= (LEFTARG = text, RIGHTARG = bpchar, FUNCTION = oracle.text_eq_char, COMMUTATOR = OPERATOR(oracle.=), NEGATOR = OPERATOR(oracle.<>));
CREATE OPERATOR oracle.<> (LEFTARG = bpchar, RIGHTARG = text, FUNCTION = oracle.char_ne_text, COMMUTATOR = OPERATOR(oracle.<>), NEGATOR = OPERATOR(oracle.=));
CREATE OPERATOR oracle.<> (LEFTARG = text, RIGHTARG = bpchar, FUNCTION = oracle.text_ne_char, COMMUTATOR = OPERATOR(oracle.<>), NEGATOR = OPERATOR(oracle.=));

-- Oracle's TO_DATE of a DATE takes the date as text in NLS_DATE_FORMAT first (here DD/MM/YYYY,
-- so the time of day is dropped)
CREATE FUNCTION oracle.to_date(timestamp) RETURNS oracle.date AS $$ SELECT oracle.to_date(oracle.to_char($1)) $$ LANGUAGE sql STABLE STRICT;

-- Oracle's NVL of character values gives a character value (orafce's varchar2 also converts to
-- integer, bigint and numeric, so its own nvl overloads are ambiguous there)
CREATE FUNCTION oracle.nvl(text, text) RETURNS text AS $$ SELECT coalesce($1, $2) $$ LANGUAGE sql IMMUTABLE;
