-- Schema and seed of exeliqo.db (devices, firmware, configuration, monitors).
-- Build: sqlite3 exeliqo.db < exeliqo.sql
-- The program opens this file, attaches exeliqo_user.db AS dbUsers and uses unqualified
-- table names, so every table lives in exactly one of the two files.
-- Unqualified columns in the program's joins must be unique across the joined tables
-- (memory_bank_*, unit, resource_symbol, setting_ui_types_id, value_order, option_order, ...).
PRAGMA foreign_keys = ON;

-- Languages ---------------------------------------------------------------------------------
CREATE TABLE exeliqo_languages (
  id INTEGER PRIMARY KEY,
  name TEXT NOT NULL,
  shortcut TEXT NOT NULL);
-- DbUserManager reads the same table under this name.
CREATE VIEW velrobex_languages AS SELECT id, name, shortcut FROM exeliqo_languages;

-- Devices and firmware ----------------------------------------------------------------------
-- gtin0..5: the bytes the gear reports at bank 0 offset 3; endianness_id: 1 BIG, 2 LITTLE.
CREATE TABLE exeliqo_devices (
  id INTEGER PRIMARY KEY,
  name TEXT NOT NULL DEFAULT '',
  order_number INTEGER NOT NULL DEFAULT 0,
  gtin0 INTEGER NOT NULL DEFAULT 0, gtin1 INTEGER NOT NULL DEFAULT 0, gtin2 INTEGER NOT NULL DEFAULT 0,
  gtin3 INTEGER NOT NULL DEFAULT 0, gtin4 INTEGER NOT NULL DEFAULT 0, gtin5 INTEGER NOT NULL DEFAULT 0,
  endianness_id INTEGER NOT NULL DEFAULT 1);

-- version: "major.minor" as the gear reports it at bank 0 offset 9 (2 bytes).
CREATE TABLE exeliqo_ecg_fw_versions (
  id INTEGER PRIMARY KEY,
  version TEXT NOT NULL);

-- fw_version_id needs INTEGER affinity (getEcgTypeId compares it with a quoted number) and
-- has no FK, because monitors treat 0 as "any firmware". ecg_types_id: 1..6 = type A..F.
CREATE TABLE exeliqo_rel_devices_fw_versions (
  id INTEGER PRIMARY KEY,
  device_id INTEGER NOT NULL REFERENCES exeliqo_devices(id),
  fw_version_id INTEGER NOT NULL,
  ecg_types_id INTEGER NOT NULL DEFAULT 0);
-- DbEcgMonitorManager reads the same table under this name.
CREATE VIEW velrobex_rel_devices_fw_versions AS
  SELECT id, device_id, fw_version_id, ecg_types_id FROM exeliqo_rel_devices_fw_versions;

CREATE TABLE exeliqo_rel_devices_controllers_fw_update_protocols (
  id INTEGER PRIMARY KEY,
  device_id INTEGER NOT NULL REFERENCES exeliqo_devices(id),
  controller_id INTEGER NOT NULL,
  fw_update_protocol_id INTEGER NOT NULL);

CREATE TABLE exeliqo_ecg_memory_bank_unlock_keys (
  id INTEGER PRIMARY KEY,
  memory_bank_number INTEGER NOT NULL,
  rel_devices_fw_versions_id INTEGER NOT NULL REFERENCES exeliqo_rel_devices_fw_versions(id) ON DELETE CASCADE,
  unlock_byte_H INTEGER NOT NULL DEFAULT 0,
  unlock_byte_M INTEGER NOT NULL DEFAULT 0,
  unlock_byte_L INTEGER NOT NULL DEFAULT 0);

-- Configuration ----------------------------------------------------------------------------
-- memory_bank_number 255 marks a dummy setting.
CREATE TABLE exeliqo_memory_bank_locations (
  id INTEGER PRIMARY KEY,
  memory_bank_number INTEGER NOT NULL,
  memory_bank_data_offset INTEGER NOT NULL,
  memory_bank_data_length INTEGER NOT NULL);

-- resource_symbol: a cfg_* key of Resources; parent_id 0 (not NULL) marks a top-level group.
-- Group id 6 is parameter protection (DbEcgConfigurationManager.hasFeatureParameterProtection).
CREATE TABLE exeliqo_ecg_configuration_groups (
  id INTEGER PRIMARY KEY,
  name TEXT NOT NULL DEFAULT '',
  resource_symbol TEXT NOT NULL DEFAULT '',
  parent_id INTEGER NOT NULL DEFAULT 0,
  group_order INTEGER NOT NULL DEFAULT 0);

CREATE TABLE exeliqo_rel_devices_configuration_groups (
  id INTEGER PRIMARY KEY,
  rel_devices_fw_versions_id INTEGER NOT NULL REFERENCES exeliqo_rel_devices_fw_versions(id) ON DELETE CASCADE,
  configuration_group_id INTEGER NOT NULL REFERENCES exeliqo_ecg_configuration_groups(id));

-- One row per setting of a device and firmware. setting_ui_types_id: lib.enums.SettingUiTypes
-- (1 CHECKBOX, 2 SLIDER, 3 PASSWORD, 4 PARAMETER_PROTECTION, 5 RADIO, 7 GRAPH_CLO, 14 COMBOBOX, ...);
-- resource_symbol: a text_* key of Resources; configuration_group_id NULL: no group.
CREATE TABLE exeliqo_rel_devices_memory_bank_locations (
  id INTEGER PRIMARY KEY,
  rel_devices_fw_versions_id INTEGER REFERENCES exeliqo_rel_devices_fw_versions(id) ON DELETE CASCADE,
  memory_bank_locations_id INTEGER REFERENCES exeliqo_memory_bank_locations(id),
  configuration_group_id INTEGER REFERENCES exeliqo_ecg_configuration_groups(id),
  unit TEXT NOT NULL DEFAULT '',
  setting_ui_types_id INTEGER,
  resource_symbol TEXT NOT NULL DEFAULT '',
  is_multi_byte_value INTEGER NOT NULL DEFAULT 0,
  hidden INTEGER NOT NULL DEFAULT 0,
  ui_element_order INTEGER NOT NULL DEFAULT 0);

-- One row per byte; the program reads ORDER BY value_order DESC, so the highest value_order is
-- Values[0] (the first byte in the bank) and value_order 0 is the last, least significant byte.
CREATE TABLE exeliqo_ecg_configuration_default_values (
  id INTEGER PRIMARY KEY,
  rel_devices_memory_bank_locations_id INTEGER NOT NULL REFERENCES exeliqo_rel_devices_memory_bank_locations(id) ON DELETE CASCADE,
  value INTEGER NOT NULL,
  value_order INTEGER NOT NULL);

CREATE TABLE exeliqo_ecg_configuration_min_max_values (
  id INTEGER PRIMARY KEY,
  rel_devices_memory_bank_locations_id INTEGER NOT NULL REFERENCES exeliqo_rel_devices_memory_bank_locations(id) ON DELETE CASCADE,
  min_value INTEGER NOT NULL DEFAULT 0,
  max_value INTEGER NOT NULL DEFAULT 0);

-- Options of COMBOBOX and RADIO settings; a rowid table (the program selects and updates rowid).
CREATE TABLE exeliqo_setting_options (
  rel_devices_memory_bank_locations_id INTEGER NOT NULL REFERENCES exeliqo_rel_devices_memory_bank_locations(id) ON DELETE CASCADE,
  resource_symbol TEXT NOT NULL DEFAULT '',
  value INTEGER NOT NULL,
  option_order INTEGER NOT NULL DEFAULT 0);

CREATE TABLE exeliqo_activatable_ui_elements (
  id INTEGER PRIMARY KEY,
  rel_devices_memory_bank_locations_id INTEGER NOT NULL REFERENCES exeliqo_rel_devices_memory_bank_locations(id) ON DELETE CASCADE,
  memory_bank_locations_id INTEGER NOT NULL REFERENCES exeliqo_memory_bank_locations(id));

-- Maps a dummy setting (bank 255) onto bits of a real setting.
CREATE TABLE exeliqo_rel_dummy_to_real_setting (
  id INTEGER PRIMARY KEY,
  rel_devices_memory_bank_locations_id INTEGER NOT NULL REFERENCES exeliqo_rel_devices_memory_bank_locations(id) ON DELETE CASCADE,
  memory_bank_locations_id INTEGER NOT NULL REFERENCES exeliqo_memory_bank_locations(id),
  mask INTEGER NOT NULL DEFAULT 0,
  bit_pos INTEGER NOT NULL DEFAULT 0,
  note TEXT);

-- Monitors --------------------------------------------------------------------------------
-- value_transformers_id: TransformatorFactory ids (0 none, 1 dimming level 100..254, 2 temperature +-25, 3 x10).
CREATE TABLE velrobex_ecg_monitors (
  id INTEGER PRIMARY KEY,
  name TEXT,
  data_unit TEXT DEFAULT '',
  memory_bank_number INTEGER NOT NULL,
  memory_bank_data_offset INTEGER NOT NULL,
  memory_bank_data_length INTEGER NOT NULL,
  rel_devices_fw_versions_id INTEGER NOT NULL REFERENCES exeliqo_rel_devices_fw_versions(id) ON DELETE CASCADE,
  value_transformers_id INTEGER NOT NULL DEFAULT 0);

-- Seed ---------------------------------------------------------------------------------------
INSERT INTO exeliqo_languages (id, name, shortcut) VALUES (1, 'English', 'en'), (2, 'Deutsch', 'de');

-- One type A gear: GTIN 04 06 04 12 34 56, firmware "1.0", big endian.
INSERT INTO exeliqo_devices (id, name, order_number, gtin0, gtin1, gtin2, gtin3, gtin4, gtin5, endianness_id)
  VALUES (1, 'ECG type A 700 mA', 1001, 4, 6, 4, 18, 52, 86, 1);
INSERT INTO exeliqo_ecg_fw_versions (id, version) VALUES (1, '1.0');
INSERT INTO exeliqo_rel_devices_fw_versions (id, device_id, fw_version_id, ecg_types_id) VALUES (1, 1, 1, 1);

-- Placeholder keys (H, M, L) for bank 3 (settings, read and verify) and bank 4 (execute command).
INSERT INTO exeliqo_ecg_memory_bank_unlock_keys (id, memory_bank_number, rel_devices_fw_versions_id, unlock_byte_H, unlock_byte_M, unlock_byte_L)
  VALUES (1, 3, 1, 0, 0, 85), (2, 4, 1, 0, 0, 85);

INSERT INTO exeliqo_ecg_configuration_groups (id, name, resource_symbol, parent_id, group_order) VALUES
  (1, 'Output current', 'cfg_output_current', 0, 1),
  (2, 'CLO', 'cfg_clo', 0, 2),
  (3, 'Dimming method', 'cfg_dimming_method', 0, 3),
  (4, 'Recovery function', 'cfg_recovery_function', 0, 4),
  (6, 'Parameter protection', 'cfg_parameter_protection', 0, 6);
INSERT INTO exeliqo_rel_devices_configuration_groups (rel_devices_fw_versions_id, configuration_group_id)
  VALUES (1, 1), (1, 2), (1, 3), (1, 4);

-- Settings, all in bank 3 (offset, length): output current (0,2), CLO on/off (40,1),
-- CLO graph (41,22), dimming method (63,1), recovery (64,1).
INSERT INTO exeliqo_memory_bank_locations (id, memory_bank_number, memory_bank_data_offset, memory_bank_data_length) VALUES
  (1, 3, 0, 2), (4, 3, 40, 1), (5, 3, 41, 22), (6, 3, 63, 1), (7, 3, 64, 1);
INSERT INTO exeliqo_rel_devices_memory_bank_locations
  (id, rel_devices_fw_versions_id, memory_bank_locations_id, configuration_group_id, unit, setting_ui_types_id, resource_symbol, is_multi_byte_value, ui_element_order) VALUES
  (1, 1, 1, 1, 'mA', 2, 'text_output_current', 1, 0),
  (4, 1, 4, 2, '', 1, 'text_clo_on_off', 0, 1),
  (5, 1, 5, 2, '', 7, 'text_led_degradation', 0, 0),
  (6, 1, 6, 3, '', 14, 'text_dimming_method', 0, 0),
  (7, 1, 7, 4, '', 5, 'text_recovery_function', 0, 0);

INSERT INTO exeliqo_ecg_configuration_min_max_values (rel_devices_memory_bank_locations_id, min_value, max_value) VALUES
  (1, 100, 700), (4, 0, 1), (5, 0, 200), (6, 0, 2), (7, 0, 1);

-- Defaults: 500 mA = 0x01F4; CLO off; CLO graph points (x, y) = (0,0), (20,2) ... (200,20);
-- amplitude; recovery on.
INSERT INTO exeliqo_ecg_configuration_default_values (rel_devices_memory_bank_locations_id, value, value_order) VALUES
  (1, 244, 0), (1, 1, 1),
  (4, 0, 0),
  (5, 0, 21), (5, 0, 20), (5, 20, 19), (5, 2, 18), (5, 40, 17), (5, 4, 16), (5, 60, 15), (5, 6, 14),
  (5, 80, 13), (5, 8, 12), (5, 100, 11), (5, 10, 10), (5, 120, 9), (5, 12, 8), (5, 140, 7), (5, 14, 6),
  (5, 160, 5), (5, 16, 4), (5, 180, 3), (5, 18, 2), (5, 200, 1), (5, 20, 0),
  (6, 0, 0),
  (7, 1, 0);

INSERT INTO exeliqo_setting_options (rel_devices_memory_bank_locations_id, resource_symbol, value, option_order) VALUES
  (6, 'text_dimming_method_amplitude', 0, 1),
  (6, 'text_dimming_method_pwm', 1, 2),
  (6, 'text_dimming_method_mixed', 2, 3),
  (7, 'text_active', 1, 1),
  (7, 'text_inactive', 0, 2);

-- Temperature derating (switch (3,15,1), curve (3,17,22)) and DC detection (switch (3,10,1) for
-- level (3,11,1) and lock (3,12,1)): the type A views hard-wire these addresses; all stay 0
-- (bytes without default rows read as 0).
INSERT INTO exeliqo_ecg_configuration_groups (id, name, resource_symbol, parent_id, group_order) VALUES
  (5, 'Temperature', 'cfg_temperature', 0, 5),
  (7, 'DC detection', 'cfg_dc_detection', 0, 7);
INSERT INTO exeliqo_rel_devices_configuration_groups (rel_devices_fw_versions_id, configuration_group_id)
  VALUES (1, 5), (1, 7);
INSERT INTO exeliqo_memory_bank_locations (id, memory_bank_number, memory_bank_data_offset, memory_bank_data_length) VALUES
  (8, 3, 10, 1), (9, 3, 11, 1), (10, 3, 12, 1), (11, 3, 15, 1), (12, 3, 17, 22);
INSERT INTO exeliqo_rel_devices_memory_bank_locations
  (id, rel_devices_fw_versions_id, memory_bank_locations_id, configuration_group_id, unit, setting_ui_types_id, resource_symbol, is_multi_byte_value, ui_element_order) VALUES
  (8, 1, 8, 7, '', 1, 'text_dc_detection', 0, 2),
  (9, 1, 9, 7, '%', 8, 'text_dc_dimming_level', 0, 1),
  (10, 1, 10, 7, '', 9, 'text_dc_level_locked', 0, 0),
  (11, 1, 11, 5, '', 1, 'text_temperature_detection', 0, 1),
  (12, 1, 12, 5, '', 6, '', 0, 0);
-- The level slider's limits are in percent (its transformator maps 0..254 to 0..100); they are
-- read through its default row.
INSERT INTO exeliqo_ecg_configuration_default_values (rel_devices_memory_bank_locations_id, value, value_order) VALUES (9, 0, 0);
INSERT INTO exeliqo_ecg_configuration_min_max_values (rel_devices_memory_bank_locations_id, min_value, max_value) VALUES (9, 0, 100);

INSERT INTO velrobex_ecg_monitors (id, name, data_unit, memory_bank_number, memory_bank_data_offset, memory_bank_data_length, rel_devices_fw_versions_id, value_transformers_id)
  VALUES (1, 'Temperature', '°C', 2, 20, 1, 1, 2);

-- One type F gear: GTIN 04 06 04 12 34 57, firmware "1.0", little endian (label F reads the
-- output current low byte first). Write protocol F puts lock bits (3,9,2) and password (3,11,8)
-- into its header, so parameter protection (group 6) belongs to this type, not to type A.
INSERT INTO exeliqo_devices (id, name, order_number, gtin0, gtin1, gtin2, gtin3, gtin4, gtin5, endianness_id)
  VALUES (2, 'ECG type F 700 mA', 1002, 4, 6, 4, 18, 52, 87, 2);
INSERT INTO exeliqo_rel_devices_fw_versions (id, device_id, fw_version_id, ecg_types_id) VALUES (2, 2, 1, 6);
INSERT INTO exeliqo_ecg_memory_bank_unlock_keys (id, memory_bank_number, rel_devices_fw_versions_id, unlock_byte_H, unlock_byte_M, unlock_byte_L)
  VALUES (3, 3, 2, 0, 0, 85), (4, 4, 2, 0, 0, 85);
INSERT INTO exeliqo_rel_devices_configuration_groups (rel_devices_fw_versions_id, configuration_group_id)
  VALUES (2, 1), (2, 6);
-- Lock bits (9,2), password (11,8), output current (0x15,2).
INSERT INTO exeliqo_memory_bank_locations (id, memory_bank_number, memory_bank_data_offset, memory_bank_data_length) VALUES
  (2, 3, 9, 2), (3, 3, 11, 8), (13, 3, 21, 2);
INSERT INTO exeliqo_rel_devices_memory_bank_locations
  (id, rel_devices_fw_versions_id, memory_bank_locations_id, configuration_group_id, unit, setting_ui_types_id, resource_symbol, is_multi_byte_value, ui_element_order) VALUES
  (2, 2, 2, 6, '', 4, 'text_protect', 1, 0),
  (3, 2, 3, 6, '', 3, 'text_password', 0, 1),
  (13, 2, 13, 1, 'mA', 2, 'text_output_current', 1, 0);
INSERT INTO exeliqo_ecg_configuration_min_max_values (rel_devices_memory_bank_locations_id, min_value, max_value) VALUES
  (2, 0, 65535), (13, 100, 700);
-- Defaults: lock bits 0000 (nothing locked); password none (read as 8 zero bytes); 500 mA.
INSERT INTO exeliqo_ecg_configuration_default_values (rel_devices_memory_bank_locations_id, value, value_order) VALUES
  (2, 0, 0), (2, 0, 1),
  (13, 244, 0), (13, 1, 1);
