-- Stand-in for an SAP HANA server, over PostgreSQL: HANA's built-in functions and the DUMMY table that the
-- HANA SQL uses (written by the program or made by Elderix.TSQLToHANA), made in schema public, which the
-- Sap.Data.Hana stand-in puts on the search path after the company schema. Loaded by load.sh.

CREATE OR REPLACE FUNCTION public.IFNULL(value anycompatible, replacement anycompatible) RETURNS anycompatible
    LANGUAGE sql IMMUTABLE AS 'SELECT COALESCE(value, replacement)';

CREATE OR REPLACE FUNCTION public.ADD_DAYS(value timestamptz, days integer) RETURNS timestamp
    LANGUAGE sql STABLE AS 'SELECT (value + make_interval(days => days))::timestamp';

CREATE OR REPLACE FUNCTION public.ADD_MONTHS(value timestamptz, months integer) RETURNS timestamp
    LANGUAGE sql STABLE AS 'SELECT (value + make_interval(months => months))::timestamp';

CREATE OR REPLACE FUNCTION public.ADD_YEARS(value timestamptz, years integer) RETURNS timestamp
    LANGUAGE sql STABLE AS 'SELECT (value + make_interval(years => years))::timestamp';

CREATE OR REPLACE FUNCTION public.DAYS_BETWEEN(first timestamptz, second timestamptz) RETURNS integer
    LANGUAGE sql STABLE AS 'SELECT second::date - first::date';

CREATE OR REPLACE FUNCTION public.SECONDS_BETWEEN(first timestamptz, second timestamptz) RETURNS bigint
    LANGUAGE sql STABLE AS 'SELECT floor(extract(epoch FROM second - first))::bigint';

CREATE OR REPLACE FUNCTION public.YEAR(value timestamptz) RETURNS integer
    LANGUAGE sql STABLE AS 'SELECT extract(year FROM value)::integer';

CREATE OR REPLACE FUNCTION public.MONTH(value timestamptz) RETURNS integer
    LANGUAGE sql STABLE AS 'SELECT extract(month FROM value)::integer';

CREATE OR REPLACE FUNCTION public.WEEK(value timestamptz) RETURNS integer
    LANGUAGE sql STABLE AS 'SELECT extract(week FROM value)::integer';

CREATE OR REPLACE FUNCTION public.HOUR(value timestamptz) RETURNS integer
    LANGUAGE sql STABLE AS 'SELECT extract(hour FROM value)::integer';

CREATE OR REPLACE FUNCTION public.SPACE(count integer) RETURNS varchar
    LANGUAGE sql IMMUTABLE AS 'SELECT repeat('' '', count)';

-- HANA's one-row table (unquoted DUMMY, which PostgreSQL reads as dummy).
CREATE OR REPLACE VIEW public.dummy AS SELECT 'X'::varchar(1) AS "DUMMY";
