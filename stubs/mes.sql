-- Stand-in for the MES database (schema dalsadex) on MariaDB; can be loaded again over itself.
CREATE DATABASE IF NOT EXISTS dalsadex;
USE dalsadex;
CREATE TABLE IF NOT EXISTS terminal (ip VARCHAR(64) PRIMARY KEY, terminalid VARCHAR(64));
CREATE TABLE IF NOT EXISTS ate_log (sitem TEXT, fields TEXT, terminalid TEXT);
CREATE OR REPLACE FUNCTION f_get_sonosip(tip VARCHAR(64)) RETURNS VARCHAR(64) READS SQL DATA
  RETURN IFNULL((SELECT terminalid FROM terminal WHERE ip = tip), 'NG');
DELIMITER //
CREATE OR REPLACE PROCEDURE command_code_ate_WELRATRA(tsajet1 TEXT, tsajet2 TEXT, tsajet3 TEXT,
  tsajet4 TEXT, tsajet5 TEXT, tsajet6 TEXT, tsajet7 TEXT, tsajet8 TEXT, tlineid TEXT, tstageid TEXT,
  tprocessid TEXT, tterminalid TEXT, OUT tres TEXT, OUT tnextproc TEXT)
BEGIN
  INSERT INTO ate_log VALUES (tsajet1,
    CONCAT_WS(';', tsajet2, tsajet3, tsajet4, tsajet5, tsajet6, tsajet7, tsajet8), tterminalid);
  SET tres = 'OK', tnextproc = '';
END//
DELIMITER ;
CREATE USER IF NOT EXISTS apserver@'127.0.0.1' IDENTIFIED BY 'apserver';
GRANT ALL ON dalsadex.* TO apserver@'127.0.0.1';
