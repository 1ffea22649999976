/* Schema of the MTA's master.fdb: the tables that the core library's queries read. */
CREATE TABLE ACCOUNTS (
    ID INTEGER NOT NULL PRIMARY KEY,
    FRIENDLYNAME VARCHAR(255),
    BASEPATH VARCHAR(1024)
);
