-- Stand-in for SQL Server's built-ins on PostgreSQL: the T-SQL functions and operators that the portal's SQL uses,
-- with SQL Server's meaning. Loaded into every database before db/schema.sql. The syntax that PostgreSQL cannot parse
-- (TOP, CONVERT, unit words, SELECT INTO #t, variables) is rewritten by stubs/EnterpriseLibrary.Data/TSql.cs.
CREATE SCHEMA IF NOT EXISTS dbo;

-- ISNULL keeps the type of its first argument: a decimal's fallback has the scale of the product's decimal(18,2) columns
-- (ISNULL(SUM(ISNULL(ItemValue,0)),0) is 0.00 over no rows), an integer's (COUNT, SUM of int) stays an integer.
CREATE OR REPLACE FUNCTION isnull(anycompatible, anycompatible) RETURNS anycompatible LANGUAGE plpgsql IMMUTABLE AS $$ BEGIN
    IF $1 IS NULL AND pg_typeof($2) = 'numeric'::regtype THEN RETURN round($2, greatest(scale($2), 2)); END IF;
    RETURN COALESCE($1, $2);
END $$;
CREATE OR REPLACE FUNCTION getdate() RETURNS timestamp LANGUAGE sql STABLE AS 'SELECT localtimestamp';
CREATE OR REPLACE FUNCTION newid() RETURNS varchar LANGUAGE sql VOLATILE AS 'SELECT upper(gen_random_uuid()::text)';
CREATE OR REPLACE FUNCTION len(text) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT length(rtrim($1))';
CREATE OR REPLACE FUNCTION charindex(text, text) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT strpos($2, $1)';
CREATE OR REPLACE FUNCTION year(timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT extract(year FROM $1)::int';
CREATE OR REPLACE FUNCTION month(timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT extract(month FROM $1)::int';
CREATE OR REPLACE FUNCTION day(timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT extract(day FROM $1)::int';
CREATE OR REPLACE FUNCTION "right"(numeric, int) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT right($1::text, $2)';
CREATE OR REPLACE FUNCTION stuff(text, int, int, text) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT overlay($1 placing $4 from $2 for $3)';

-- The unit word of DATEDIFF/DATEADD/DATENAME/DATEPART arrives as text (TSql.cs quotes it).
CREATE OR REPLACE FUNCTION tsql_unit(text) RETURNS text LANGUAGE sql IMMUTABLE AS $$
    SELECT CASE lower($1)
        WHEN 'yy' THEN 'year' WHEN 'yyyy' THEN 'year' WHEN 'qq' THEN 'quarter' WHEN 'q' THEN 'quarter'
        WHEN 'mm' THEN 'month' WHEN 'm' THEN 'month' WHEN 'dy' THEN 'dayofyear' WHEN 'y' THEN 'dayofyear'
        WHEN 'dd' THEN 'day' WHEN 'd' THEN 'day' WHEN 'wk' THEN 'week' WHEN 'ww' THEN 'week'
        WHEN 'dw' THEN 'weekday' WHEN 'w' THEN 'weekday' WHEN 'hh' THEN 'hour' WHEN 'mi' THEN 'minute' WHEN 'n' THEN 'minute'
        WHEN 'ss' THEN 'second' WHEN 's' THEN 'second' WHEN 'ms' THEN 'millisecond' ELSE lower($1) END $$;

-- DATEDIFF counts the unit boundaries crossed between the two dates, as SQL Server does.
CREATE OR REPLACE FUNCTION datediff(text, timestamp, timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $$
    SELECT CASE tsql_unit($1)
        WHEN 'year' THEN extract(year FROM $3)::int - extract(year FROM $2)::int
        WHEN 'quarter' THEN (extract(year FROM $3)::int * 4 + extract(quarter FROM $3)::int) - (extract(year FROM $2)::int * 4 + extract(quarter FROM $2)::int)
        WHEN 'month' THEN (extract(year FROM $3)::int * 12 + extract(month FROM $3)::int) - (extract(year FROM $2)::int * 12 + extract(month FROM $2)::int)
        WHEN 'week' THEN ((date_trunc('day', $3)::date - extract(dow FROM $3)::int) - (date_trunc('day', $2)::date - extract(dow FROM $2)::int)) / 7
        WHEN 'hour' THEN (extract(epoch FROM date_trunc('hour', $3) - date_trunc('hour', $2)) / 3600)::int
        WHEN 'minute' THEN (extract(epoch FROM date_trunc('minute', $3) - date_trunc('minute', $2)) / 60)::int
        WHEN 'second' THEN extract(epoch FROM date_trunc('second', $3) - date_trunc('second', $2))::int
        WHEN 'millisecond' THEN (extract(epoch FROM $3 - $2) * 1000)::int
        ELSE $3::date - $2::date END $$;

CREATE OR REPLACE FUNCTION dateadd(text, numeric, timestamp) RETURNS timestamp LANGUAGE sql IMMUTABLE AS $$
    SELECT CASE tsql_unit($1)
        WHEN 'year' THEN $3 + make_interval(years => $2::int)
        WHEN 'quarter' THEN $3 + make_interval(months => $2::int * 3)
        WHEN 'month' THEN $3 + make_interval(months => $2::int)
        WHEN 'week' THEN $3 + make_interval(weeks => $2::int)
        WHEN 'hour' THEN $3 + make_interval(hours => $2::int)
        WHEN 'minute' THEN $3 + make_interval(mins => $2::int)
        WHEN 'second' THEN $3 + make_interval(secs => $2)
        WHEN 'millisecond' THEN $3 + make_interval(secs => $2 / 1000)
        ELSE $3 + make_interval(days => $2::int) END $$;

CREATE OR REPLACE FUNCTION datepart(text, timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS $$
    SELECT CASE tsql_unit($1)
        WHEN 'dayofyear' THEN extract(doy FROM $2)::int
        WHEN 'weekday' THEN extract(dow FROM $2)::int + 1
        WHEN 'week' THEN extract(week FROM $2)::int
        WHEN 'millisecond' THEN (extract(milliseconds FROM $2)::int % 1000)
        ELSE date_part(tsql_unit($1), $2)::int END $$;

CREATE OR REPLACE FUNCTION datename(text, timestamp) RETURNS text LANGUAGE sql IMMUTABLE AS $$
    SELECT CASE tsql_unit($1)
        WHEN 'month' THEN trim(to_char($2, 'Month'))
        WHEN 'weekday' THEN trim(to_char($2, 'Day'))
        ELSE datepart($1, $2)::text END $$;

-- CONVERT(varchar, date, style): the text of a date in SQL Server's style numbers.
CREATE OR REPLACE FUNCTION tsql_convert(timestamp, int) RETURNS text LANGUAGE sql IMMUTABLE AS $$
    SELECT to_char($1, CASE $2
        WHEN 23 THEN 'YYYY-MM-DD' WHEN 120 THEN 'YYYY-MM-DD HH24:MI:SS' WHEN 20 THEN 'YYYY-MM-DD HH24:MI:SS'
        WHEN 121 THEN 'YYYY-MM-DD HH24:MI:SS.MS' WHEN 21 THEN 'YYYY-MM-DD HH24:MI:SS.MS' WHEN 126 THEN 'YYYY-MM-DD"T"HH24:MI:SS.MS'
        WHEN 112 THEN 'YYYYMMDD' WHEN 111 THEN 'YYYY/MM/DD' WHEN 102 THEN 'YYYY.MM.DD' WHEN 101 THEN 'MM/DD/YYYY'
        WHEN 103 THEN 'DD/MM/YYYY' WHEN 104 THEN 'DD.MM.YYYY' WHEN 105 THEN 'DD-MM-YYYY' WHEN 108 THEN 'HH24:MI:SS'
        WHEN 8 THEN 'HH24:MI:SS' WHEN 24 THEN 'HH24:MI:SS' ELSE 'YYYY-MM-DD HH24:MI:SS' END) $$;
-- CONVERT(date, text) takes a year alone ('2024') as its first day, as SQL Server does.
CREATE OR REPLACE FUNCTION tsql_todate(text) RETURNS timestamp LANGUAGE sql IMMUTABLE
    AS $$ SELECT CASE WHEN $1 ~ '^\d{4}$' THEN ($1 || '-01-01')::timestamp ELSE $1::timestamp END $$;

-- `+` on strings, and a number of days added to or taken from a date.
CREATE OR REPLACE FUNCTION tsql_add_days(timestamp, numeric) RETURNS timestamp LANGUAGE sql IMMUTABLE AS 'SELECT $1 + make_interval(secs => $2 * 86400)';
CREATE OR REPLACE FUNCTION tsql_sub_days(timestamp, numeric) RETURNS timestamp LANGUAGE sql IMMUTABLE AS 'SELECT $1 - make_interval(secs => $2 * 86400)';
-- A string mixed with a number, as SQL Server converts it: ISNULL keeps the type of its first argument, `number + string`
-- and `string = number` read the string as the number (PARAMSPLITBASEID IN (15,20) on a varchar key).
CREATE OR REPLACE FUNCTION isnull(text, text) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT COALESCE($1, $2)';
CREATE OR REPLACE FUNCTION isnull(text, integer) RETURNS text LANGUAGE sql IMMUTABLE AS 'SELECT COALESCE($1, $2::text)';
CREATE OR REPLACE FUNCTION tsql_int_plus_text(integer, text) RETURNS integer LANGUAGE sql IMMUTABLE AS 'SELECT $1 + $2::integer';
CREATE OR REPLACE FUNCTION tsql_text_eq_int(text, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1::integer = $2';
DO $$ BEGIN
    CREATE OPERATOR + (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);
    CREATE OPERATOR + (LEFTARG = timestamp, RIGHTARG = numeric, FUNCTION = tsql_add_days);
    CREATE OPERATOR - (LEFTARG = timestamp, RIGHTARG = numeric, FUNCTION = tsql_sub_days);
    CREATE OPERATOR + (LEFTARG = integer, RIGHTARG = text, FUNCTION = tsql_int_plus_text);
    CREATE OPERATOR = (LEFTARG = text, RIGHTARG = integer, FUNCTION = tsql_text_eq_int);
EXCEPTION WHEN duplicate_function THEN NULL; END $$;

-- A date compared with a number: the number is a count of days since 1900-01-01, as SQL Server converts it.
CREATE OR REPLACE FUNCTION tsql_eq_days(timestamp, int) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$ SELECT $1 = timestamp '1900-01-01' + make_interval(days => $2) $$;
DO $$ BEGIN
    CREATE OPERATOR = (LEFTARG = timestamp, RIGHTARG = int, FUNCTION = tsql_eq_days);
EXCEPTION WHEN duplicate_function THEN NULL; END $$;

-- A date written as text, as SQL Server converts it where a date is expected.
CREATE OR REPLACE FUNCTION datediff(text, text, text) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT datediff($1, tsql_todate($2), tsql_todate($3))';
CREATE OR REPLACE FUNCTION datediff(text, timestamp, text) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT datediff($1, $2, tsql_todate($3))';
CREATE OR REPLACE FUNCTION datediff(text, text, timestamp) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT datediff($1, tsql_todate($2), $3)';
CREATE OR REPLACE FUNCTION dateadd(text, numeric, text) RETURNS timestamp LANGUAGE sql IMMUTABLE AS 'SELECT dateadd($1, $2, tsql_todate($3))';
CREATE OR REPLACE FUNCTION year(text) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT year(tsql_todate($1))';
CREATE OR REPLACE FUNCTION month(text) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT month(tsql_todate($1))';
CREATE OR REPLACE FUNCTION day(text) RETURNS int LANGUAGE sql IMMUTABLE AS 'SELECT day(tsql_todate($1))';

-- A string where a number or a date is expected, converted as SQL Server does: DATENAME(YEAR, d) - 4,
-- DATENAME(...) > n, date > '2024-06-30', date + '08:30' (a time of day added to a date).
CREATE OR REPLACE FUNCTION tsql_text_minus(text, numeric) RETURNS numeric LANGUAGE sql IMMUTABLE AS 'SELECT $1::numeric - $2';
CREATE OR REPLACE FUNCTION tsql_text_gt(text, numeric) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1::numeric > $2';
CREATE OR REPLACE FUNCTION tsql_text_lt(text, numeric) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1::numeric < $2';
CREATE OR REPLACE FUNCTION tsql_date_gt(timestamp, text) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1 > tsql_todate($2)';
CREATE OR REPLACE FUNCTION tsql_date_lt(timestamp, text) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1 < tsql_todate($2)';
CREATE OR REPLACE FUNCTION tsql_date_ge(timestamp, text) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1 >= tsql_todate($2)';
CREATE OR REPLACE FUNCTION tsql_date_le(timestamp, text) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1 <= tsql_todate($2)';
CREATE OR REPLACE FUNCTION tsql_add_time(timestamp, text) RETURNS timestamp LANGUAGE sql IMMUTABLE AS 'SELECT $1 + $2::interval';
DO $$ BEGIN
    CREATE OPERATOR - (LEFTARG = text, RIGHTARG = numeric, FUNCTION = tsql_text_minus);
    CREATE OPERATOR > (LEFTARG = text, RIGHTARG = numeric, FUNCTION = tsql_text_gt);
    CREATE OPERATOR < (LEFTARG = text, RIGHTARG = numeric, FUNCTION = tsql_text_lt);
    CREATE OPERATOR > (LEFTARG = timestamp, RIGHTARG = text, FUNCTION = tsql_date_gt);
    CREATE OPERATOR < (LEFTARG = timestamp, RIGHTARG = text, FUNCTION = tsql_date_lt);
    CREATE OPERATOR >= (LEFTARG = timestamp, RIGHTARG = text, FUNCTION = tsql_date_ge);
    CREATE OPERATOR <= (LEFTARG = timestamp, RIGHTARG = text, FUNCTION = tsql_date_le);
    CREATE OPERATOR + (LEFTARG = timestamp, RIGHTARG = text, FUNCTION = tsql_add_time);
EXCEPTION WHEN duplicate_function THEN NULL; END $$;

CREATE OR REPLACE FUNCTION isnumeric(text) RETURNS int LANGUAGE sql IMMUTABLE
    AS $$ SELECT CASE WHEN $1 ~ '^\s*[-+]?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?\s*$' THEN 1 ELSE 0 END $$;
