/*
 * Stores and reads ECG monitor definitions and per-user enabled flags through the SQLite
 * connection held by the base class. Monitors are inserted against a device/firmware relation row,
 * listed for one device by joining that relation and the user's settings, and deleted by id. A
 * separate settings table holds whether a user has a monitor enabled. A missing settings row is
 * read back as enabled. Each method builds one parameterised command and runs it at once.
 */
using SQLite.Net;
using System;
using System.Collections.Generic;

namespace lantetra.lib.db_manager
{
    /// <summary>
    /// Every command here runs on the _dbConnection inherited from DbManager.
    /// </summary>
    public class DbEcgMonitorManager : DbManager
    {
        public DbEcgMonitorManager(SQLiteConnection pDbConnection)
            : base(pDbConnection) { }

        public void addEcgMonitor(monitor.EcgMonitor pMonitor, uint pEcgFirmwareRelationId)
        {
            var insertQueryText = @"
                        INSERT INTO
                            velrobex_ecg_monitors
                        (
                            name,
                            data_unit,
                            memory_bank_number,
                            memory_bank_data_offset,
                            memory_bank_data_length,
                            rel_devices_fw_versions_id,
                            value_transformers_id
                        )
                        VALUES
                        (
                            ?,
                            ?,
                            ?,
                            ?,
                            ?,
                            ?,
                            ?
                        )     
            ";

            // Arguments bind in order to the seven ? placeholders, so their order must match the
            // column list; pEcgFirmwareRelationId fills rel_devices_fw_versions_id.
            var insertCmd = _dbConnection.CreateCommand(insertQueryText,
                pMonitor.Name,
                pMonitor.Unit,
                pMonitor.MemoryBankNumber,
                pMonitor.MemoryBankDataOffset,
                pMonitor.MemoryBankDataLength,
                pEcgFirmwareRelationId,
                pMonitor.TransformerId);
            insertCmd.ExecuteNonQuery();
        }

        public List<monitor.EcgMonitor> getMonitors(uint pEcgId, uint pUserId, uint pFwVersionId)
        {
            List<monitor.EcgMonitor> ret = new List<monitor.EcgMonitor>();

            // An ECG id of 0 skips the query and returns the empty list, never null.
            if (pEcgId != 0)
            {
                // The LEFT JOIN keeps monitors with no settings row for this user, and IFNULL
                // reports those as enabled (1). Relation rows with fw_version_id 0 match any
                // firmware, so asking for firmware 7 returns monitors linked to version 7 and to
                // version 0. The column aliases are the names ExecuteQuery maps onto EcgMonitor.
                var selectQueryText = @"
                            SELECT	
                                velrobex_ecg_monitors.id as ID,
	                            velrobex_ecg_monitors.name as Name,
	                            velrobex_ecg_monitors.data_unit as Unit,
                                velrobex_ecg_monitors.memory_bank_number as MemoryBankNumber,
                                velrobex_ecg_monitors.memory_bank_data_offset as MemoryBankDataOffset,
                                velrobex_ecg_monitors.memory_bank_data_length as MemoryBankDataLength,
                                IFNULL(velrobex_ecg_monitor_user_settings.enabled, 1) as Enabled,
                                velrobex_ecg_monitors.value_transformers_id as TransformerId,
                                velrobex_rel_devices_fw_versions.ecg_types_id as EcgType
                            FROM
	                            velrobex_ecg_monitors
                            LEFT JOIN
	                            velrobex_ecg_monitor_user_settings
                            ON
	                        (
	                            velrobex_ecg_monitors.id = velrobex_ecg_monitor_user_settings.monitor_id
                            AND	
	                            velrobex_ecg_monitor_user_settings.user_id = ?
	                        )
                            JOIN
                                velrobex_rel_devices_fw_versions
                            ON
                                velrobex_rel_devices_fw_versions.id = velrobex_ecg_monitors.rel_devices_fw_versions_id
                            WHERE
                            (
	                            velrobex_rel_devices_fw_versions.device_id = ?
                            AND
                                (
                                    velrobex_rel_devices_fw_versions.fw_version_id = ?
                                OR
                                    velrobex_rel_devices_fw_versions.fw_version_id = 0
                                )
                            )
                ";

                // Argument order follows placeholder order in the text: the user id for the join
                // condition comes first, then the device id and firmware id for the WHERE clause.
                var cmd = _dbConnection.CreateCommand(selectQueryText, pUserId, pEcgId, pFwVersionId);
                ret = cmd.ExecuteQuery<monitor.EcgMonitor>();
            }

            return ret;
        }

        /// <summary>
        /// Deletes the monitor row with this id; an id with no matching row simply affects nothing.
        /// </summary>
        public void removeMonitor(uint iD)
        {
            var deleteQueryText = @"
                        DELETE FROM velrobex_ecg_monitors
                        WHERE id=?";

            var deleteCmd = _dbConnection.CreateCommand(deleteQueryText, iD);
            deleteCmd.ExecuteNonQuery();
        }

        public bool monitorSettingsExist(int pMonitorId, int pUserId)
        {
            bool ret = false;

            // Zero or negative ids return false without touching the database.
            if (pMonitorId > 0 && pUserId > 0)
            {
                var selectQueryText = @"
                            SELECT 
                                COUNT(*) as num
                            FROM
                                velrobex_ecg_monitor_user_settings
                            WHERE
	                        (
	                            velrobex_ecg_monitor_user_settings.monitor_id = ?
                            AND	
	                            velrobex_ecg_monitor_user_settings.user_id = ?
	                        )
                            LIMIT 1
                ";

                var selectCmd = _dbConnection.CreateCommand(selectQueryText, pMonitorId, pUserId);
                // COUNT(*) always yields one row, so LIMIT 1 changes nothing; any count above zero
                // means a settings row exists.
                int count = selectCmd.ExecuteScalar<int>();
                ret = (count > 0);
            }

            return ret;
        }

        public void updateMonitorState(uint pMonitorId, uint pUserId, bool pEnable)
        {
            // A zero id makes the call a silent no-op.
            if (pMonitorId > 0 && pUserId != 0)
            {
                // In SQLite, REPLACE only removes an existing row when a uniqueness constraint on
                // the table conflicts; without one, each call adds another row.
                var queryText = @"
                            INSERT OR REPLACE INTO	
	                            velrobex_ecg_monitor_user_settings
                            (
                                monitor_id,
                                user_id,
                                enabled 
                            )
							VALUES
                            (
                                ?,
                                ?,
                                ?
                            )
                ";

                // Convert.ToUInt32 stores the flag as 1 or 0, matching the default of 1 that
                // getMonitors uses when no row exists.
                var cmd = _dbConnection.CreateCommand(queryText, pMonitorId, pUserId, Convert.ToUInt32(pEnable));
                cmd.ExecuteNonQuery();
            }
        }
    }
}
