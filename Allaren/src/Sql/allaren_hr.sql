-- The HR and payroll module's tables (Allaren.HrDB): one table per entity, hr_<entity>, its columns
-- named as the entity's properties. Run by HrDb.EnsureTables on the module's first query.
CREATE TABLE IF NOT EXISTS hr_department (
    id serial PRIMARY KEY,
    code text,
    name text
);
CREATE TABLE IF NOT EXISTS hr_dzial (
    id serial PRIMARY KEY,
    grcode text,
    grname text
);
CREATE TABLE IF NOT EXISTS hr_employeemodel (
    id serial PRIMARY KEY,
    nazwisko text,
    imie text,
    pesel text,
    czyaktywny boolean NOT NULL DEFAULT true,
    b2b boolean NOT NULL DEFAULT false,
    departmentid integer,
    dzialid integer
);
CREATE TABLE IF NOT EXISTS hr_dblog (
    id serial PRIMARY KEY,
    recordid integer,
    logtablename text,
    data text,
    date timestamp NOT NULL DEFAULT now(),
    userid integer NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS hr_agreement (
    id serial PRIMARY KEY,
    employeeid integer,
    symbol text,
    type text,
    startdate date,
    enddate date
);
CREATE TABLE IF NOT EXISTS hr_employment (
    id serial PRIMARY KEY,
    agreementid integer,
    jobtime text,
    startdate date
);
CREATE TABLE IF NOT EXISTS hr_payrolldef (
    id serial PRIMARY KEY,
    name text
);
CREATE TABLE IF NOT EXISTS hr_payroll (
    id serial PRIMARY KEY,
    payrolldefid integer,
    symbol text,
    year integer,
    month integer,
    paymentdate date
);
CREATE TABLE IF NOT EXISTS hr_payment (
    id serial PRIMARY KEY,
    payrollid integer,
    agreementid integer,
    analysis text
);
CREATE TABLE IF NOT EXISTS hr_payrollcomponent (
    id serial PRIMARY KEY,
    code text,
    name text
);
CREATE TABLE IF NOT EXISTS hr_paymentcomponent (
    id serial PRIMARY KEY,
    paymentid integer,
    payrollcomponentid integer,
    valuecalc numeric(14,2) NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS hr_disabilitycode (
    id serial PRIMARY KEY,
    code text,
    shortname text,
    description text
);
CREATE TABLE IF NOT EXISTS hr_employeedisability (
    id serial PRIMARY KEY,
    employeeid integer,
    startdate date,
    enddate date,
    disabilitycodeid integer,
    specialdisease boolean,
    disabilityspecialcodeid integer,
    hoursperday numeric(6,2),
    disabilityleavedays numeric(6,2)
);
CREATE TABLE IF NOT EXISTS hr_worktimesummodel (
    id serial PRIMARY KEY,
    agreementid integer,
    year integer NOT NULL,
    month integer NOT NULL,
    nominalhourssum numeric(8,2) NOT NULL DEFAULT 0,
    nominaljobtimehourssum numeric(8,2) NOT NULL DEFAULT 0,
    normhourssum numeric(8,2),
    workedhourssum numeric(8,2),
    realworkedsum numeric(8,2),
    leaveabsencehourssum numeric(8,2),
    sickabsencehourssum numeric(8,2),
    otherabsencehourssum numeric(8,2),
    absencehourssum numeric(8,2),
    overtime0hourssum numeric(8,2),
    overtime50hourssum numeric(8,2),
    overtime100hourssum numeric(8,2),
    nighthourssum numeric(8,2)
);
-- An employee's change of department is logged in hr_dblog: the employee's row as JSON, when, and
-- the Zalledor user whose login is the database session's (0 when none is).
CREATE OR REPLACE FUNCTION hr_employeemodel_dblog() RETURNS trigger AS $$
BEGIN
    INSERT INTO hr_dblog (recordid, logtablename, data, date, userid)
    VALUES (NEW.id, 'EmployeeModel', row_to_json(NEW)::text, now(),
        coalesce((SELECT min(p_idpracownika) FROM tb_pracownicy WHERE p_login = session_user), 0));
    RETURN NEW;
END;
$$ LANGUAGE plpgsql;
CREATE OR REPLACE TRIGGER hr_employeemodel_dblog AFTER UPDATE OF departmentid ON hr_employeemodel
    FOR EACH ROW WHEN (OLD.departmentid IS DISTINCT FROM NEW.departmentid) EXECUTE FUNCTION hr_employeemodel_dblog();
