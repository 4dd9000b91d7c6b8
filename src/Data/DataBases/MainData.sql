-- The schema of Data\DataBases\MainData.sdf, which the build makes from this file with sqlite3.
-- The pages insert without a column list, so each table's columns stand in the order of the code's
-- INSERT, and a page's key is its first column. Text that the code compares with = or DISTINCT is
-- COLLATE NOCASE, as SQL Server Compact ignores case. MONEY columns take the MONEY cast of the
-- SqlServerCe replacement.

-- USER_NAME is kept unique by an index on lower(USER_NAME) and is no primary key: SQLite would read
-- a primary key's index for SELECT USER_NAME FROM PASSWORDS and list the names sorted, while both
-- user lists drop the first name they get, which must be the first account.
CREATE TABLE PASSWORDS (
    USER_NAME TEXT NOT NULL COLLATE NOCASE,
    PASSWORD TEXT,
    TYPE TEXT,
    CREATED_BY TEXT,
    CREATED_ON TEXT
);
CREATE UNIQUE INDEX PASSWORDS_USER_NAME ON PASSWORDS (lower(USER_NAME));

CREATE TABLE HISTORY (
    Date_time TEXT,
    Activity TEXT,
    User_name TEXT
);

CREATE TABLE VEHICLES (
    Truck_trailer TEXT PRIMARY KEY COLLATE NOCASE,
    Chassis_number_truck TEXT,
    Chassis_number_trailer TEXT,
    Vehicle_type TEXT,
    Vehicle_category TEXT,
    Tank_capacity REAL,
    Driver_name TEXT COLLATE NOCASE
);

CREATE TABLE DRIVERS (
    Licence_number TEXT PRIMARY KEY COLLATE NOCASE,
    Licence_issue_date TEXT,
    Licence_expire_date TEXT,
    Name TEXT,
    Mobile_number1 TEXT,
    Mobile_number2 TEXT,
    Mobile_number3 TEXT,
    Home_address TEXT,
    Salary_info TEXT,
    Salary_description MONEY,
    PhotoName TEXT
);

CREATE TABLE VENDORS (
    Vendor_number INTEGER PRIMARY KEY,
    Name TEXT,
    Address TEXT,
    Email TEXT,
    Phone_number TEXT,
    Mobile_number TEXT
);

CREATE TABLE SERVICES (
    Service_number INTEGER PRIMARY KEY,
    Truck_trailer TEXT,
    Cost MONEY,
    Description TEXT,
    Kilometres REAL,
    Date TEXT,
    Vendor TEXT COLLATE NOCASE,
    Quantity TEXT
);

CREATE TABLE TRIP_HISTORY (
    Trip_number INTEGER PRIMARY KEY,
    Truck_trailer TEXT,
    Driver_name TEXT COLLATE NOCASE,
    Total_litres_transported REAL,
    Diesel_used REAL,
    Trip_origin TEXT,
    Trip_destination TEXT,
    Driver_allowance MONEY,
    Other_details TEXT,
    Other_details_cost MONEY,
    Departure_date TEXT,
    Return_date TEXT,
    Description TEXT
);

CREATE TABLE EXPENSE (
    Expense_number INTEGER PRIMARY KEY,
    Vehicle TEXT,
    Vendor TEXT COLLATE NOCASE,
    Quantity TEXT,
    Cost MONEY,
    Description TEXT,
    Date TEXT
);

CREATE TABLE DIESEL_IN (
    Entry_number INTEGER PRIMARY KEY,
    Vendor TEXT COLLATE NOCASE,
    Litres_received REAL,
    Cost MONEY,
    Date TEXT,
    Balance REAL
);

CREATE TABLE DIESEL_OUT (
    Entry_number INTEGER PRIMARY KEY,
    Truck_trailer TEXT,
    Litres_out REAL,
    Date TEXT,
    Balance REAL
);

CREATE TABLE TIRE_IN (
    Entry_number INTEGER PRIMARY KEY,
    Date TEXT,
    Description TEXT COLLATE NOCASE,
    Brand TEXT COLLATE NOCASE,
    Condition TEXT COLLATE NOCASE,
    Quantity INTEGER,
    Balance_tire_new INTEGER,
    Balance_tire_retread INTEGER
);

CREATE TABLE TIRE_OUT (
    Entry_number INTEGER PRIMARY KEY,
    Date TEXT,
    Description TEXT COLLATE NOCASE,
    Brand TEXT COLLATE NOCASE,
    Condition TEXT COLLATE NOCASE,
    Quantity INTEGER,
    Balance_tire_new INTEGER,
    Balance_tire_retread INTEGER,
    Vehicle TEXT,
    Type TEXT
);

CREATE TABLE SPARE_IN (
    Entry_number INTEGER PRIMARY KEY,
    Date TEXT,
    Description TEXT COLLATE NOCASE,
    Category TEXT COLLATE NOCASE,
    Quantity INTEGER,
    Units TEXT COLLATE NOCASE
);

CREATE TABLE SPARE_OUT (
    Entry_number INTEGER PRIMARY KEY,
    Date TEXT,
    Description TEXT COLLATE NOCASE,
    Category TEXT COLLATE NOCASE,
    Quantity INTEGER,
    Units TEXT COLLATE NOCASE,
    Vehicle TEXT
);

CREATE TABLE SPARE_SUMMARY (
    Description TEXT COLLATE NOCASE,
    Quantity_in INTEGER,
    Quantity_out INTEGER,
    Total INTEGER
);

CREATE TABLE VEHICLES_DETAILS (
    Detail_number INTEGER PRIMARY KEY,
    Truck_trailer TEXT,
    Sumatra_truck_issue_date TEXT,
    Sumatra_truck_expire_date TEXT,
    Sumatra_truck_cost MONEY,
    Sumatra_truck_status TEXT,
    Sumatra_trailer_issue_date TEXT,
    Sumatra_trailer_expire_date TEXT,
    Sumatra_trailer_cost MONEY,
    Sumatra_trailer_status TEXT,
    Motor_vehicle_truck_issue_date TEXT,
    Motor_vehicle_truck_expire_date TEXT,
    Motor_vehicle_truck_cost MONEY,
    Motor_vehicle_truck_status TEXT,
    Motor_vehicle_trailer_issue_date TEXT,
    Motor_vehicle_trailer_expire_date TEXT,
    Motor_vehicle_trailer_cost MONEY,
    Motor_vehicle_trailer_status TEXT,
    Cover_note_truck_issue_date TEXT,
    Cover_note_truck_expire_date TEXT,
    Cover_note_truck_cost MONEY,
    Cover_note_truck_status TEXT,
    Cover_note_trailer_issue_date TEXT,
    Cover_note_trailer_expire_date TEXT,
    Cover_note_trailer_cost MONEY,
    Cover_note_trailer_status TEXT,
    Calibration_issue_date TEXT,
    Calibration_expire_date TEXT,
    Calibration_cost MONEY,
    Calibration_status TEXT,
    Registration_card_issue_date TEXT,
    Registration_card_expire_date TEXT,
    Registration_card_cost MONEY,
    Registration_card_status TEXT,
    Calibration_chart_issue_date TEXT,
    Calibration_chart_expire_date TEXT,
    Calibration_chart_cost MONEY,
    Calibration_chart_status TEXT,
    C32_issue_date TEXT,
    C32_expire_date TEXT,
    C32_cost MONEY,
    C32_status TEXT,
    D1 TEXT,
    D2 TEXT,
    D3 TEXT,
    D4 TEXT,
    D5 TEXT,
    D6 TEXT,
    D7 TEXT,
    D9 TEXT,
    D10 TEXT,
    D11 TEXT
);

-- The first account. Both user lists leave it out, so it is typed in at the login. Its password,
-- admin, is stored as LogInPage.HashPassword stores every password: "salt:hash" in Base64.
INSERT INTO PASSWORDS VALUES ('admin', 'Jlg37tEa4SaRdLPw5nHNmQ==:Pd7VuVIXX8TzoQTxlUT90ndUXCNvXvKTaeBEfzpLGkE=', 'ADMINISTRATOR', '', '');
