-- Schema and seed of exeliqo_user.db (the user database; the program attaches it AS dbUsers).
-- Build: sqlite3 exeliqo_user.db < exeliqo_user.sql
PRAGMA foreign_keys = ON;

-- Role ids are fixed in DbUserManager.getUserLevel: 1 ADMIN, 2 ENGINEERING, 3 PRODUCTION.
CREATE TABLE velrobex_user_roles (
  id INTEGER PRIMARY KEY,
  name TEXT NOT NULL);

-- password: lower-case hex SHA-256 of the ISO-8859-1 bytes (Utilities.getEncryptedPassword).
-- default_language_id points at exeliqo_languages in exeliqo.db (no FK across files).
CREATE TABLE velrobex_users (
  id INTEGER PRIMARY KEY,
  username TEXT NOT NULL,
  password TEXT NOT NULL DEFAULT '',
  forename TEXT NOT NULL DEFAULT '',
  surename TEXT NOT NULL DEFAULT '',
  user_role_id INTEGER NOT NULL REFERENCES velrobex_user_roles(id),
  default_language_id INTEGER,
  remember_me INTEGER NOT NULL DEFAULT 0);

-- monitor_id points at velrobex_ecg_monitors in exeliqo.db (no FK across files).
-- The primary key lets updateMonitorState's INSERT OR REPLACE replace the row.
CREATE TABLE velrobex_ecg_monitor_user_settings (
  monitor_id INTEGER NOT NULL,
  user_id INTEGER NOT NULL REFERENCES velrobex_users(id) ON DELETE CASCADE,
  enabled INTEGER NOT NULL DEFAULT 1,
  PRIMARY KEY (monitor_id, user_id));

INSERT INTO velrobex_user_roles (id, name) VALUES
  (1, 'Admin'),
  (2, 'Engineering'),
  (3, 'Production');

-- admin/password, engineer/engineer, production/production
INSERT INTO velrobex_users (id, username, password, forename, surename, user_role_id, default_language_id, remember_me) VALUES
  (1, 'admin', '5e884898da28047151d0e56f8dc6292773603d0d6aabbdd62a11ef721d1542d8', 'Admin', '', 1, 1, 0),
  (2, 'engineer', '7826b958b79c70626801b880405eb5111557dadceb2fee2b1ed69a18eed0c6dc', 'Engineer', '', 2, 1, 0),
  (3, 'production', 'ab8e18ef4ebebeddc0b3152ce9c9006e14fc05242e3fc9ce32246ea6a9543074', 'Production', '', 3, 1, 0);
