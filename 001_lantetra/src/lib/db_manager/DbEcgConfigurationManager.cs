/*
 * Reads and writes the configuration metadata of devices in a SQLite database. That metadata
 * covers shared memory bank locations, the relation rows that tie a location to one device and
 * firmware pair, and what hangs off a relation row: default bytes, min/max limits, selectable
 * options, trigger links and dummy-to-real mappings, plus configuration groups. Every query is
 * scoped to a device through rel_devices_fw_versions, and a setting is matched by bank number,
 * data offset and data length. Reads usually take two steps: fetch the relation rows, then run one
 * more query per setting to fill its bytes and limits. Writes get or create the location, insert
 * or update the relation row, read its id with last_insert_rowid, and then write the dependent
 * rows keyed by that id. All methods share the one inherited connection, and that id read relies
 * on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace lantetra.lib.db_manager
{
    public class DbEcgConfigurationManager : DbManager
    {
        /// <summary>
        /// Hands the connection to the base class. Every method here reaches it through the
        /// inherited _dbConnection field, so all statements run on this one connection.
        /// </summary>
        public DbEcgConfigurationManager(SQLite.Net.SQLiteConnection pDbConnection) : base(pDbConnection)
        {
        }

        /// <summary>
        /// Copies every dummy-to-real mapping row of relation oldId to relation newId, with the
        /// same location, mask, bit position and note. The joins keep only source rows whose
        /// relation belongs to the given device and firmware pair, so an oldId of another pair
        /// copies nothing. newId is a literal in the SELECT list, so each copied row gets it as its
        /// relation id. Example: two mapping rows on relation 10 with newId 25 give two new rows on
        /// relation 25.
        /// </summary>
        public void CopyDummySettings(UInt32 pEcgId, UInt32 pFwVersionId, UInt32 oldId, UInt32 newId)
        {
            String sql = @"
                        INSERT INTO exeliqo_rel_dummy_to_real_setting (rel_devices_memory_bank_locations_id, memory_bank_locations_id, mask, bit_pos, note)
                        SELECT " + newId + @", rdr.memory_bank_locations_id, rdr.mask, rdr.bit_pos, rdr.note FROM exeliqo_rel_dummy_to_real_setting as rdr 
                        JOIN exeliqo_rel_devices_memory_bank_locations as rdml ON rdr.rel_devices_memory_bank_locations_id=rdml.id 
                        JOIN exeliqo_rel_devices_fw_versions as rdfv on rdml.rel_devices_fw_versions_id=rdfv.id
                        where rdfv.device_id=" + pEcgId + " and rdfv.fw_version_id=" + pFwVersionId + " and rdr.rel_devices_memory_bank_locations_id=" + oldId;
            SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql);
            Int32 res = oSqlCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Resolves the real settings that a dummy setting maps to. The dummy is matched by bank
        /// number, offset and length within the device and firmware pair. Each mapping row gives a
        /// target location id plus a mask and a bit position. Each target is loaded with
        /// getEcgSettingById and then given the mapping's mask and bit position. A null dummy gives
        /// an empty list without querying.
        /// </summary>
        public List<ecg_setting.EcgSetting> getDummyTargetSettings(ecg_setting.EcgSetting pDummySetting, UInt32 pEcgId, UInt32 pFwVersionId)
        {
            List<ecg_setting.EcgSetting> settings = new List<ecg_setting.EcgSetting>();
            if (pDummySetting != null)
            {

                // The dummy's location triple selects its relation rows. Their mapping rows supply
                // ID (a memory_bank_locations id), Mask and Pos, which fill TargetSetting by
                // matching these aliases to its property names.
                String sql = @"
                            SELECT	           
                                exeliqo_rel_dummy_to_real_setting.memory_bank_locations_id as ID,
                                exeliqo_rel_dummy_to_real_setting.mask as Mask,
                                exeliqo_rel_dummy_to_real_setting.bit_pos as Pos
                            FROM
                                exeliqo_rel_dummy_to_real_setting
                            JOIN
                                exeliqo_rel_devices_memory_bank_locations
                            ON
                                exeliqo_rel_devices_memory_bank_locations.id = exeliqo_rel_dummy_to_real_setting.rel_devices_memory_bank_locations_id
                            JOIN
                                exeliqo_memory_bank_locations
                            ON
                                exeliqo_rel_devices_memory_bank_locations.memory_bank_locations_id = exeliqo_memory_bank_locations.id
                            JOIN    
                                exeliqo_rel_devices_fw_versions
                            ON
                                exeliqo_rel_devices_fw_versions.id =  exeliqo_rel_devices_memory_bank_locations.rel_devices_fw_versions_id
                            WHERE
                                exeliqo_rel_devices_fw_versions.device_id = " + pEcgId + @"
                            AND
                                exeliqo_rel_devices_fw_versions.fw_version_id = " + pFwVersionId + @"
                            AND
                                exeliqo_memory_bank_locations.memory_bank_number = " + pDummySetting.MemBnkNum + @"
                            AND
                                exeliqo_memory_bank_locations.memory_bank_data_offset = " + pDummySetting.DataOffset + @"
                            AND
                                exeliqo_memory_bank_locations.memory_bank_data_length = " + pDummySetting.DataLen + @"
                ";

                SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql);
                // One TargetSetting per mapping row. A dummy with no mapping rows gives an empty
                // list, and the loop below adds nothing.
                List<TargetSetting> targets = oSqlCommand.ExecuteQuery<TargetSetting>();
                foreach (TargetSetting target in targets)
                {
                    // getEcgSettingById filters on the location id alone. A target whose location
                    // has no relation row comes back null and is skipped, so the result can be
                    // shorter than the number of mapping rows.
                    ecg_setting.EcgSetting setting = getEcgSettingById(target.ID);
                    if (setting != null)
                    {
                        // Mask and bit position come from the mapping, not from the location row.
                        // Two mappings onto the same location with different masks therefore give
                        // two settings that differ only in these two fields.
                        setting.BitPos = target.Pos;
                        setting.Mask = target.Mask;

                        settings.Add(setting);
                    }
                }

            }

            return settings;
        }

        /// <summary>
        /// Loads the layout and presentation fields of one setting for a memory_bank_locations id.
        /// The joins through the relation and device tables reach unit, UI type, symbol, flags and
        /// the device endianness. The filter is on the location id alone, not on device or
        /// firmware: when several relation rows use that location, LIMIT 1 takes whichever row
        /// SQLite returns first. RelDevicesMemoryBankLocationsId, Values, MinValue and MaxValue are
        /// not selected, so they keep whatever a new EcgSetting holds.
        /// </summary>
        public ecg_setting.EcgSetting getEcgSettingById(UInt32 pMemoryBankLocationsId)
        {
            // Stays null unless exactly one row is read, so a location id that is not linked to
            // any device yields null.
            ecg_setting.EcgSetting setting = null;
            String sql = @"
                            SELECT	                        
                                memory_bank_number as MemBnkNum,
                                memory_bank_data_offset as DataOffset,
                                memory_bank_data_length as DataLen,
                                configuration_group_id as ConfigurationGroupId,
                                unit as Unit,
                                setting_ui_types_id as SettingUiTypeId,
                                resource_symbol as ResourceSymbol,
                                is_multi_byte_value as IsMultiByteValue,
                                exeliqo_devices.endianness_id as Endianness,
                                hidden as Hidden
                            FROM
	                            exeliqo_memory_bank_locations
                            JOIN
                                exeliqo_rel_devices_memory_bank_locations
                            ON
                                exeliqo_rel_devices_memory_bank_locations.memory_bank_locations_id = exeliqo_memory_bank_locations.id
                            JOIN
                                exeliqo_rel_devices_fw_versions
                            ON
                                exeliqo_rel_devices_memory_bank_locations.rel_devices_fw_versions_id = exeliqo_rel_devices_fw_versions.id
                            JOIN
                                exeliqo_devices
                            ON
                                exeliqo_devices.id = exeliqo_rel_devices_fw_versions.device_id
                            WHERE
                               exeliqo_memory_bank_locations.id = " + pMemoryBankLocationsId + @"
                            LIMIT 1
                ";

            SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql);
            List<ecg_setting.EcgSetting> settings = oSqlCommand.ExecuteQuery<ecg_setting.EcgSetting>();

            // Because of LIMIT 1, Count == 1 is the only non-empty case. The null check guards the
            // list itself.
            if (settings != null && settings.Count == 1)
            {
                setting = settings[0];
            }

            return setting;
        }

        /// <summary>
        /// Finds the setting that acts as the activation trigger for the setting at the given bank,
        /// offset and length on this device and firmware. The activatable_ui_elements row links the
        /// relation of the controlled setting to a memory_bank_locations id. That id is then loaded
        /// through getEcgSettingById.
        /// </summary>
        public ecg_setting.EcgSetting getActivationTriggerSetting(UInt32 pEcgId, UInt32 pFwVersionId, byte pMemoryBankNumber, byte pMemoryBankDataOffset, byte pMemoryBankDataLength)
        {
            String sql = @"
                        SELECT 
                            exeliqo_activatable_ui_elements.memory_bank_locations_id
                        FROM	
	                        exeliqo_activatable_ui_elements
                        JOIN
                            exeliqo_memory_bank_locations
                        ON 
                            exeliqo_rel_devices_memory_bank_locations.memory_bank_locations_id = exeliqo_memory_bank_locations.id
                        JOIN
                            exeliqo_rel_devices_memory_bank_locations
                        ON
                            exeliqo_activatable_ui_elements.rel_devices_memory_bank_locations_id = exeliqo_rel_devices_memory_bank_locations.id
                        JOIN
                            exeliqo_rel_devices_fw_versions
                        ON
                            exeliqo_rel_devices_memory_bank_locations.rel_devices_fw_versions_id = exeliqo_rel_devices_fw_versions.id
                        WHERE
                            exeliqo_rel_devices_fw_versions.fw_version_id = " + pFwVersionId + @"
                        AND
                            exeliqo_rel_devices_fw_versions.device_id = " + pEcgId + @"
                        AND
                            exeliqo_memory_bank_locations.memory_bank_number = " + pMemoryBankNumber + @" 
                        AND
                            exeliqo_memory_bank_locations.memory_bank_data_offset = " + pMemoryBankDataOffset + @" 
                        AND
                            exeliqo_memory_bank_locations.memory_bank_data_length = " + pMemoryBankDataLength + @" 
            ";

            SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql);

            // When several rows match, the scalar is taken from the first row returned.
            UInt32 value = oSqlCommand.ExecuteScalar<UInt32>();

            // The location id goes straight to getEcgSettingById. That method returns null when no
            // relation row uses the id, so callers must handle a null setting here.
            return this.getEcgSettingById(value);
        }

        /// <summary>
        /// Reads the trigger location id stored for one relation row. It skips the device and
        /// firmware joins that getActivationTriggerSetting uses. addActivatableUiElement and
        /// updateActivatableUiElement write the same column.
        /// </summary>
        public UInt32 getActivatableUiElementMemoryBankLocationsId(UInt32 rel_devices_memory_bank_locations_id)
        {
            String sql = @"
                        SELECT 
                            exeliqo_activatable_ui_elements.memory_bank_locations_id
                        FROM	
	                        exeliqo_activatable_ui_elements
                        WHERE
                            exeliqo_activatable_ui_elements.rel_devices_memory_bank_locations_id = " + rel_devices_memory_bank_locations_id;

            SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql);

            UInt32 value = oSqlCommand.ExecuteScalar<UInt32>();

            return value;
        }

        /// <summary>
        /// Inserts the link from a relation row to its trigger location. No check for an existing
        /// link is made. updateActivatableUiElement returns false when no link row exists, and that
        /// is the case where an insert like this one is needed. Returns true when at least one row
        /// was inserted.
        /// </summary>
        public bool addActivatableUiElement(UInt32 rel_devices_memory_bank_locations_id, UInt32 memory_bank_locations_id)
        {
            string sql = @"
                        INSERT INTO 
                            exeliqo_activatable_ui_elements (rel_devices_memory_bank_locations_id, memory_bank_locations_id)
                        VALUES (" + rel_devices_memory_bank_locations_id + "," + memory_bank_locations_id + ")";
            SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql);
            int res = oSqlCommand.ExecuteNonQuery();
            return res > 0;
        }

        /// <summary>
        /// Sets the trigger location on every activatable row of this relation. Returns false when
        /// the relation has no such row; in that case nothing is created.
        /// </summary>
        public bool updateActivatableUiElement(UInt32 rel_devices_memory_bank_locations_id, UInt32 memory_bank_locations_id)
        {
            string sql = @"UPDATE exeliqo_activatable_ui_elements SET memory_bank_locations_id=" + memory_bank_locations_id + @"
                            WHERE rel_devices_memory_bank_locations_id=" + rel_devices_memory_bank_locations_id;
            SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql);
            int res = oSqlCommand.ExecuteNonQuery();
            return res > 0;
        }

        /// <summary>
        /// Tells whether the setting at this bank, offset and length on this device and firmware
        /// has a trigger link. It uses the same joins and filters as getActivationTriggerSetting
        /// but counts rows instead of reading the id. COUNT(*) always yields one row, so the scalar
        /// is 0 when nothing matches.
        /// </summary>
        public bool isActivatableUiElement(UInt32 pEcgId, UInt32 pFwVersionId, byte pMemoryBankNumber, byte pMemoryBankDataOffset, byte pMemoryBankDataLength)
        {
            String sql = @"
                        SELECT 
                            COUNT(*) as num
                        FROM	
	                        exeliqo_activatable_ui_elements
                        JOIN
                            exeliqo_memory_bank_locations
                        ON 
                            exeliqo_rel_devices_memory_bank_locations.memory_bank_locations_id = exeliqo_memory_bank_locations.id
                        JOIN
                            exeliqo_rel_devices_memory_bank_locations
                        ON
                            exeliqo_activatable_ui_elements.rel_devices_memory_bank_locations_id = exeliqo_rel_devices_memory_bank_locations.id
                        JOIN
                            exeliqo_rel_devices_fw_versions
                        ON
                            exeliqo_rel_devices_memory_bank_locations.rel_devices_fw_versions_id = exeliqo_rel_devices_fw_versions.id
                        WHERE
                            exeliqo_rel_devices_fw_versions.fw_version_id = " + pFwVersionId + @"
                        AND
                            exeliqo_rel_devices_fw_versions.device_id = " + pEcgId + @"
                        AND
                            exeliqo_memory_bank_locations.memory_bank_number = " + pMemoryBankNumber + @" 
                        AND
                            exeliqo_memory_bank_locations.memory_bank_data_offset = " + pMemoryBankDataOffset + @" 
                        AND
                            exeliqo_memory_bank_locations.memory_bank_data_length = " + pMemoryBankDataLength + @" 
            ";

            SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql);

            UInt32 value = oSqlCommand.ExecuteScalar<UInt32>();

            return value > 0;
        }

        /// <summary>
        /// Deletes only the relation row whose id is the setting's RelDevicesMemoryBankLocationsId.
        /// This method issues no delete for the location row, nor for default values, min/max
        /// values, options, dummy mappings or trigger links keyed by that id. The setting must
        /// carry the id; getEcgSettingById does not select it. Returns true whatever number of rows
        /// was deleted, including none.
        /// </summary>
        public bool removeSetting(ecg_setting.EcgSetting set)
        {
            String sql = @"
                            DELETE FROM exeliqo_rel_devices_memory_bank_locations
                            WHERE 
                                id = " + set.RelDevicesMemoryBankLocationsId;

            SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql);
            oSqlCommand = _dbConnection.CreateCommand(sql);
            oSqlCommand.ExecuteNonQuery();
            return true;
        }

        /// <summary>
        /// Counts the links between this device and firmware pair and the configuration group whose
        /// id is 6, and reports whether there is at least one. The group id is fixed in the SQL
        /// text, so checking another group means changing that literal.
        /// </summary>
        public bool hasFeatureParameterProtection(UInt32 pEcgId, UInt32 pFwVersionId)
        {
            String sql = @"
                        SELECT 
                            COUNT(*) as num
                        FROM	
	                        exeliqo_rel_devices_configuration_groups
                        JOIN
                            exeliqo_rel_devices_fw_versions
                        ON
                            exeliqo_rel_devices_configuration_groups.rel_devices_fw_versions_id = exeliqo_rel_devices_fw_versions.id
                        WHERE
                            exeliqo_rel_devices_fw_versions.fw_version_id = " + pFwVersionId + @"
                        AND
                            exeliqo_rel_devices_fw_versions.device_id = " + pEcgId + @"
                        AND
                            exeliqo_rel_devices_configuration_groups.configuration_group_id = " + 6u + @"
            ";


            SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql);

            UInt32 value = oSqlCommand.ExecuteScalar<UInt32>();

            return value > 0;
        }

        /// <summary>
        /// Builds the full list of settings for a device and firmware pair, each with its default
        /// bytes and limits. The first query fetches the relation rows sorted by bank number, then
        /// offset. The loop then runs one more query per setting to collect its default values and
        /// min/max pair. A device id of 0 skips the first query, so the list stays empty and the
        /// loop does nothing.
        /// </summary>
        public List<ecg_setting.EcgSetting> getEcgDefaultSettings(UInt32 pEcgId, UInt32 pFwVersionId)
        {
            List<ecg_setting.EcgSetting> settings = new List<ecg_setting.EcgSetting>();
            // Only the device id is checked. A firmware id with no relation rows still runs the
            // query and simply returns no settings.
            if (pEcgId != 0)
            {
                String sql = @"
                            SELECT
                                exeliqo_rel_devices_memory_bank_locations.id as RelDevicesMemoryBankLocationsId,
                                configuration_group_id as ConfigurationGroupId,
                                memory_bank_number as MemBnkNum,
                                memory_bank_data_offset as DataOffset,
                                memory_bank_data_length as DataLen,
                                unit as Unit,
                                setting_ui_types_id as SettingUiTypeId,
                                resource_symbol as ResourceSymbol,
                                is_multi_byte_value as IsMultiByteValue,
                                exeliqo_devices.endianness_id as Endianness,
                                hidden as Hidden
                            FROM
	                            exeliqo_memory_bank_locations
                            JOIN
                                exeliqo_rel_devices_memory_bank_locations
                            ON
                                exeliqo_rel_devices_memory_bank_locations.memory_bank_locations_id = exeliqo_memory_bank_locations.id
                            JOIN
                                exeliqo_rel_devices_fw_versions
                            ON
                                exeliqo_rel_devices_memory_bank_locations.rel_devices_fw_versions_id = exeliqo_rel_devices_fw_versions.id
                            JOIN
                                exeliqo_devices
                            ON
                                exeliqo_devices.id = exeliqo_rel_devices_fw_versions.device_id
                            WHERE
                                exeliqo_rel_devices_fw_versions.device_id = " + pEcgId + @"
                            AND
                                exeliqo_rel_devices_fw_versions.fw_version_id = " + pFwVersionId + @"
                            ORDER BY
                                memory_bank_number,
                                memory_bank_data_offset    
                ";

                SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql);
                // The list the library returns replaces the empty one created above, and the loop
                // below fills in that returned list.
                settings = oSqlCommand.ExecuteQuery<ecg_setting.EcgSetting>();
            }

            foreach (ecg_setting.EcgSetting setting in settings)
            {
                // Settings are matched again by device, firmware, bank, offset and length, not by
                // relation id. If one location is linked twice for the same pair, each setting's
                // list therefore holds the bytes of both relation rows. The LEFT JOIN keeps
                // default rows that have no min/max row. Descending value_order puts the highest
                // order first.
                String sql = @"
                            SELECT	
                                exeliqo_ecg_configuration_default_values.value as Value,
                                exeliqo_ecg_configuration_min_max_values.min_value as MinValue,
                                exeliqo_ecg_configuration_min_max_values.max_value as MaxValue
                            FROM
                                exeliqo_ecg_configuration_default_values
                            JOIN
                                exeliqo_rel_devices_memory_bank_locations
                            ON
                                exeliqo_rel_devices_memory_bank_locations.id = exeliqo_ecg_configuration_default_values.rel_devices_memory_bank_locations_id
                            LEFT JOIN
                                exeliqo_ecg_configuration_min_max_values
                            ON
                                exeliqo_rel_devices_memory_bank_locations.id = exeliqo_ecg_configuration_min_max_values.rel_devices_memory_bank_locations_id
                            
                            JOIN
                                exeliqo_memory_bank_locations
                            ON
                                exeliqo_memory_bank_locations.id = exeliqo_rel_devices_memory_bank_locations.memory_bank_locations_id
                            JOIN
	                            exeliqo_rel_devices_fw_versions
                            ON
                                exeliqo_rel_devices_memory_bank_locations.rel_devices_fw_versions_id = exeliqo_rel_devices_fw_versions.id
                            WHERE
                            (
                                exeliqo_rel_devices_fw_versions.device_id = " + pEcgId + @"
                            AND
                                exeliqo_rel_devices_fw_versions.fw_version_id = " + pFwVersionId + @"
                            AND
                                exeliqo_memory_bank_locations.memory_bank_number = " + setting.MemBnkNum + @"
                            AND
                                exeliqo_memory_bank_locations.memory_bank_data_offset = " + setting.DataOffset + @"
                            AND
                                exeliqo_memory_bank_locations.memory_bank_data_length = " + setting.DataLen + @"
                            )
                            ORDER BY value_order DESC
                ";

                SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql);
                List<ConfigurationDefaultValue_t> values = oSqlCommand.ExecuteQuery<ConfigurationDefaultValue_t>();
                List<byte> real_values = new List<byte>();
                // Bytes are appended in descending value_order: rows with orders 0 and 1 holding
                // 0x12 and 0x34 give [0x34, 0x12]. MinValue and MaxValue are overwritten on each
                // row, so the pair from the last row stands. When there are no default rows, both
                // keep the values the setting already had.
                foreach (ConfigurationDefaultValue_t value in values)
                {
                    real_values.Add(value.Value);
                    setting.MinValue = value.MinValue;
                    setting.MaxValue = value.MaxValue;
                }

                // Pads the list with zero bytes up to DataLen. The loop bound reads values.Count,
                // which does not grow while real_values does, so exactly DataLen minus Count zeros
                // are added: DataLen 4 with 2 rows gives [0x34, 0x12, 0, 0]. When there are more
                // rows than DataLen, nothing is trimmed.
                if (setting.DataLen > values.Count)
                {
                    for (int i = 0; i < setting.DataLen - values.Count; i++)
                    {
                        real_values.Add(0);
                    }
                }

                // Values is always replaced with a fresh list, so a setting with no default rows
                // ends with DataLen zero bytes.
                setting.Values = real_values;
            }

            return settings;
        }

        /// <summary>
        /// Stores a new setting under the device and firmware relation rel_devices_fw_versions_id.
        /// The steps run in a fixed order: get or create the location, insert the relation row,
        /// read its new id into setting.RelDevicesMemoryBankLocationsId, then write one min/max row
        /// and one default value row per byte keyed by that id. Each statement runs on its own, so
        /// if a later one fails, the rows written before it remain. A null setting writes nothing
        /// and still returns true.
        /// </summary>
        public bool addSetting(UInt32 rel_devices_fw_versions_id, ecg_setting.EcgSetting setting)
        {
            if (setting != null)
            {
                // Location rows are shared by their bank, offset and length triple. An existing
                // row is reused; a missing one is created and then read back.
                ecg_memory_bank_location.EcgMemoryBankLocation loc = this.getEcgMemoryBankLocation(setting.MemBnkNum, setting.DataOffset, setting.DataLen);
                if (loc == null)
                {
                    this.addEcgMemoryBankLocation(setting.MemBnkNum, setting.DataOffset, setting.DataLen);
                    // addEcgMemoryBankLocation returns the new id, but the row is read again so
                    // that loc is a full object with its ID set.
                    loc = this.getEcgMemoryBankLocation(setting.MemBnkNum, setting.DataOffset, setting.DataLen);
                }

                // A ConfigurationGroupId or SettingUiTypeId of 0 is written as NULL, any other
                // value as its number, and the two flags become 1 or 0. The two ? placeholders
                // take unit and then resource_symbol, matching the argument order in the
                // CreateCommand call below.
                String sql = @"INSERT INTO exeliqo_rel_devices_memory_bank_locations 
                (rel_devices_fw_versions_id, 
                memory_bank_locations_id, 
                configuration_group_id, 
                unit, 
                setting_ui_types_id, 
                resource_symbol, 
                is_multi_byte_value, 
                hidden)
                VALUES
                (" + rel_devices_fw_versions_id + "," +
 loc.ID + "," +
 (setting.ConfigurationGroupId == 0 ? "NULL" : setting.ConfigurationGroupId + "") + ",?," +
 (setting.SettingUiTypeId == 0 ? "NULL" : setting.SettingUiTypeId + "") + ",?," +
 (setting.IsMultiByteValue ? 1 : 0) + "," +
 (setting.Hidden ? 1 : 0) + ")";

                // Null strings are passed as empty strings, so a setting without a unit or symbol
                // stores '' in these columns, not NULL.
                SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql, setting.Unit ?? String.Empty, setting.ResourceSymbol ?? String.Empty);
                oSqlCommand.ExecuteNonQuery();

                // last_insert_rowid belongs to the connection. It must run directly after the
                // relation insert and before any other insert on the same connection, or it
                // returns the wrong row's id.
                sql = @"SELECT last_insert_rowid()";
                oSqlCommand = _dbConnection.CreateCommand(sql);
                // The id is written back into the caller's setting object. The later statements,
                // and callers such as addEcgSettingOption, use that field.
                setting.RelDevicesMemoryBankLocationsId = oSqlCommand.ExecuteScalar<UInt32>();


                // One min/max row is inserted for the new relation. updateSetting relies on this
                // row existing, because it only updates limits and never inserts them.
                sql = @"
                            INSERT INTO exeliqo_ecg_configuration_min_max_values (rel_devices_memory_bank_locations_id, min_value, max_value)
                            VALUES(" + setting.RelDevicesMemoryBankLocationsId + "," + setting.MinValue + "," + setting.MaxValue + ")";
                oSqlCommand = _dbConnection.CreateCommand(sql);
                oSqlCommand.ExecuteNonQuery();

                // Clears any default values stored under the new id before writing them; for an id
                // that was just created, this finds nothing to delete. updateSetting uses the same
                // delete-then-insert steps.
                sql = @"
                            DELETE FROM exeliqo_ecg_configuration_default_values
                            WHERE 
                                rel_devices_memory_bank_locations_id = " + setting.RelDevicesMemoryBankLocationsId;
                oSqlCommand = _dbConnection.CreateCommand(sql);
                oSqlCommand.ExecuteNonQuery();
                // value_order is the index in Values, so [0x12, 0x34] is stored with orders 0 and
                // 1. The getEcgDefaultSettings readers sort by value_order descending and so
                // return this list reversed. Values must not be null at this point.
                for (int i = 0; i < setting.Values.Count; i++)
                {

                    sql = @"
                            INSERT INTO exeliqo_ecg_configuration_default_values (rel_devices_memory_bank_locations_id, value, value_order)
                            VALUES (" + setting.RelDevicesMemoryBankLocationsId + ", " + setting.Values[i] + "," + i + ")";
                    oSqlCommand = _dbConnection.CreateCommand(sql);
                    oSqlCommand.ExecuteNonQuery();
                }

            }
            return true;
        }

        /// <summary>
        /// Writes back an edited setting, identified by RelDevicesMemoryBankLocationsId. The
        /// location is looked up or created for the current bank, offset and length, so changing
        /// those fields moves the relation onto another location row. The relation, its
        /// dummy-to-real mappings, its min/max row and its default values are then rewritten in
        /// that order. Returns false only for a null setting; statements that match no row still
        /// end in true.
        /// </summary>
        public bool updateSetting(ecg_setting.EcgSetting setting)
        {
            if (setting != null)
            {
                // Lookup and creation work as in addSetting. The old location row is kept even
                // when the relation moves away from it.
                ecg_memory_bank_location.EcgMemoryBankLocation loc = this.getEcgMemoryBankLocation(setting.MemBnkNum, setting.DataOffset, setting.DataLen);
                if (loc == null)
                {
                    this.addEcgMemoryBankLocation(setting.MemBnkNum, setting.DataOffset, setting.DataLen);
                    loc = this.getEcgMemoryBankLocation(setting.MemBnkNum, setting.DataOffset, setting.DataLen);
                }

                // The SET list is built in pieces, and each piece ends with a comma so that the
                // final memory_bank_locations_id assignment always closes it. The placeholders
                // take resource_symbol and then unit, the reverse of addSetting, and the arguments
                // below follow that order. configuration_group_id is not in the list and keeps its
                // stored value.
                String sql = @"
                            UPDATE exeliqo_rel_devices_memory_bank_locations
                            SET
                                resource_symbol=?,
                                unit=?,
                                hidden=" + (uint)(setting.Hidden ? 1 : 0) + @",
                                is_multi_byte_value=" + (uint)(setting.IsMultiByteValue ? 1 : 0) + @",
                ";
                // A SettingUiTypeId of 0 leaves the stored UI type unchanged, whereas addSetting
                // stores NULL for 0.
                if (setting.SettingUiTypeId != 0)
                {
                    sql += "setting_ui_types_id=" + setting.SettingUiTypeId + ",";
                }
                sql += "memory_bank_locations_id=" + loc.ID + @"
                            WHERE 
                                id = " + setting.RelDevicesMemoryBankLocationsId;

                // Swapping these two arguments would store the symbol as the unit and the unit as
                // the symbol, because the placeholders are filled by position.
                SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql, setting.ResourceSymbol ?? String.Empty, setting.Unit ?? String.Empty);
                oSqlCommand.ExecuteNonQuery();

                // Sets mask and bit position on every dummy-to-real row of this relation. When the
                // relation has no such rows, nothing changes.
                sql = @"
                            UPDATE exeliqo_rel_dummy_to_real_setting
                            SET
                                bit_pos=" + setting.BitPos + @",
                                mask=" + setting.Mask + @"
                                
                            WHERE 
                                rel_devices_memory_bank_locations_id = " + setting.RelDevicesMemoryBankLocationsId;

                oSqlCommand = _dbConnection.CreateCommand(sql);
                oSqlCommand.ExecuteNonQuery();


                // Only an UPDATE is issued. A relation without a min/max row, such as one created
                // through addEcgMemoryBankLocationRelation, gets no limits from this step.
                sql = @"
                            UPDATE exeliqo_ecg_configuration_min_max_values
                            SET
                                max_value=" + setting.MaxValue + @",
                                min_value=" + setting.MinValue + @"
                                
                            WHERE 
                                rel_devices_memory_bank_locations_id = " + setting.RelDevicesMemoryBankLocationsId;
                oSqlCommand = _dbConnection.CreateCommand(sql);
                oSqlCommand.ExecuteNonQuery();

                
                // Default values are replaced as a whole. All rows of the relation are deleted and
                // each byte of Values is written again with its index as value_order, so a shorter
                // list drops the extra bytes.
                sql = @"
                            DELETE FROM exeliqo_ecg_configuration_default_values
                            WHERE 
                                rel_devices_memory_bank_locations_id = " + setting.RelDevicesMemoryBankLocationsId;
                oSqlCommand = _dbConnection.CreateCommand(sql);
                oSqlCommand.ExecuteNonQuery();
                for (int i = 0; i < setting.Values.Count; i++)
                {

                    sql = @"
                            INSERT INTO exeliqo_ecg_configuration_default_values (rel_devices_memory_bank_locations_id, value, value_order)
                            VALUES (" + setting.RelDevicesMemoryBankLocationsId + ", " + setting.Values[i] + "," + i + ")";
                    oSqlCommand = _dbConnection.CreateCommand(sql);
                    oSqlCommand.ExecuteNonQuery();
                }

            }
            else
            {
                return false;
            }



            return true;
        }

        /// <summary>
        /// Removes the trigger links of one relation row. Returns true when at least one row was
        /// deleted.
        /// </summary>
        public bool deleteActivatableUiElement(UInt32 relDevicesMemoryBankLocationsId)
        {
            String sql = @"
                            DELETE FROM exeliqo_activatable_ui_elements
                            WHERE 
                                rel_devices_memory_bank_locations_id = " + relDevicesMemoryBankLocationsId;
            SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql);
           
            return oSqlCommand.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// Row type for the per-setting default-value query in the getEcgDefaultSettings methods.
        /// The library fills it by matching the Value, MinValue and MaxValue aliases to these
        /// property names, so renaming a property means renaming its alias too.
        /// </summary>
        private struct ConfigurationDefaultValue_t
        {
            private byte _value;
            public ConfigurationDefaultValue_t(byte pValue, int pMinValue, int pMaxValue)
            {
                _value = pValue;
                _minValue = pMinValue;
                _maxValue = pMaxValue;
            }

            public byte Value
            {
                get { return _value; }
                set { _value = value; }
            }
            private int _minValue;
            public int MinValue
            {
                get { return _minValue; }
                set { _minValue = value; }
            }
            private int _maxValue;
            public int MaxValue
            {
                get { return _maxValue; }
                set { _maxValue = value; }
            }
        }

        /// <summary>
        /// Runs the same two-step load as getEcgDefaultSettings, restricted to relation rows
        /// without a group: configuration_group_id NULL or an empty string. That covers the NULL
        /// that addSetting stores for group 0. ConfigurationGroupId is not selected here.
        /// </summary>
        public List<ecg_setting.EcgSetting> getEcgDefaultSettingsWithoutGroup(UInt32 pEcgId, UInt32 pFwVersionId)
        {
            List<ecg_setting.EcgSetting> settings = new List<ecg_setting.EcgSetting>();
            // A device id of 0 returns an empty list, as in getEcgDefaultSettings.
            if (pEcgId != 0)
            {
                String sql = @"
                            SELECT
                                exeliqo_rel_devices_memory_bank_locations.id as RelDevicesMemoryBankLocationsId,
                                memory_bank_number as MemBnkNum,
                                memory_bank_data_offset as DataOffset,
                                memory_bank_data_length as DataLen,
                                unit as Unit,
                                setting_ui_types_id as SettingUiTypeId,
                                resource_symbol as ResourceSymbol,
                                is_multi_byte_value as IsMultiByteValue,
                                exeliqo_devices.endianness_id as Endianness,
                                hidden as Hidden
                            FROM
	                            exeliqo_memory_bank_locations
                            JOIN
                                exeliqo_rel_devices_memory_bank_locations
                            ON
                                exeliqo_rel_devices_memory_bank_locations.memory_bank_locations_id = exeliqo_memory_bank_locations.id
                            JOIN
                                exeliqo_rel_devices_fw_versions
                            ON
                                exeliqo_rel_devices_memory_bank_locations.rel_devices_fw_versions_id = exeliqo_rel_devices_fw_versions.id
                            JOIN
                                exeliqo_devices
                            ON
                                exeliqo_devices.id = exeliqo_rel_devices_fw_versions.device_id
                            WHERE
                                exeliqo_rel_devices_fw_versions.device_id = " + pEcgId + @"
                            AND
                                exeliqo_rel_devices_fw_versions.fw_version_id = " + pFwVersionId + @"
                            AND
                                (configuration_group_id is null or configuration_group_id='')
                            ORDER BY
                                memory_bank_number,
                                memory_bank_data_offset    
                ";

                SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql);
                settings = oSqlCommand.ExecuteQuery<ecg_setting.EcgSetting>();
            }

            // Fills the bytes and limits of each setting exactly as getEcgDefaultSettings does:
            // descending value_order, the last min/max pair wins, and zeros pad the list up to
            // DataLen.
            foreach (ecg_setting.EcgSetting setting in settings)
            {
                String sql = @"
                            SELECT	
                                exeliqo_ecg_configuration_default_values.value as Value,
                                exeliqo_ecg_configuration_min_max_values.min_value as MinValue,
                                exeliqo_ecg_configuration_min_max_values.max_value as MaxValue
                            FROM
                                exeliqo_ecg_configuration_default_values
                            JOIN
                                exeliqo_rel_devices_memory_bank_locations
                            ON
                                exeliqo_rel_devices_memory_bank_locations.id = exeliqo_ecg_configuration_default_values.rel_devices_memory_bank_locations_id
                            LEFT JOIN
                                exeliqo_ecg_configuration_min_max_values
                            ON
                                exeliqo_rel_devices_memory_bank_locations.id = exeliqo_ecg_configuration_min_max_values.rel_devices_memory_bank_locations_id
                            
                            JOIN
                                exeliqo_memory_bank_locations
                            ON
                                exeliqo_memory_bank_locations.id = exeliqo_rel_devices_memory_bank_locations.memory_bank_locations_id
                            JOIN
	                            exeliqo_rel_devices_fw_versions
                            ON
                                exeliqo_rel_devices_memory_bank_locations.rel_devices_fw_versions_id = exeliqo_rel_devices_fw_versions.id
                            WHERE
                            (
                                exeliqo_rel_devices_fw_versions.device_id = " + pEcgId + @"
                            AND
                                exeliqo_rel_devices_fw_versions.fw_version_id = " + pFwVersionId + @"
                            AND
                                exeliqo_memory_bank_locations.memory_bank_number = " + setting.MemBnkNum + @"
                            AND
                                exeliqo_memory_bank_locations.memory_bank_data_offset = " + setting.DataOffset + @"
                            AND
                                exeliqo_memory_bank_locations.memory_bank_data_length = " + setting.DataLen + @"
                            )
                            ORDER BY value_order DESC
                ";

                SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql);
                // Limits come from the LEFT JOIN in the query above. A default row without a
                // min/max row still contributes its byte.
                List<ConfigurationDefaultValue_t> values = oSqlCommand.ExecuteQuery<ConfigurationDefaultValue_t>();
                List<byte> real_values = new List<byte>();
                foreach (ConfigurationDefaultValue_t value in values)
                {
                    real_values.Add(value.Value);
                    setting.MinValue = value.MinValue;
                    setting.MaxValue = value.MaxValue;
                }

                if (setting.DataLen > values.Count)
                {
                    for (int i = 0; i < setting.DataLen - values.Count; i++)
                    {
                        real_values.Add(0);
                    }
                }

                setting.Values = real_values;
            }

            return settings;
        }

        /// <summary>
        /// Looks up the label symbol of the option whose value equals the setting's single value
        /// byte. Only settings with exactly one byte in Values are looked up; a null setting, or
        /// Values that are null, empty or longer than one byte, gives String.Empty. The option is
        /// matched by bank, offset and length within the device and firmware pair.
        /// </summary>
        public String getEcgSettingOptionResourceSymbol(UInt32 pEcgId, UInt32 pFwVersionId, ecg_setting.EcgSetting pSetting)
        {
            String resourceSymbol = String.Empty;
            if (pSetting != null && pSetting.Values != null && pSetting.Values.Count == 1)
            {
                String sql = @"
                            SELECT	                        
                                exeliqo_setting_options.resource_symbol as ResourceSymbol
                            FROM
	                            exeliqo_setting_options
                            JOIN
                                exeliqo_rel_devices_memory_bank_locations
                            ON
                                exeliqo_rel_devices_memory_bank_locations.id = exeliqo_setting_options.rel_devices_memory_bank_locations_id
                            JOIN
                                exeliqo_rel_devices_fw_versions
                            ON
                                exeliqo_rel_devices_memory_bank_locations.rel_devices_fw_versions_id = exeliqo_rel_devices_fw_versions.id 
                            JOIN
                                exeliqo_memory_bank_locations
                            ON
                                exeliqo_memory_bank_locations.id = exeliqo_rel_devices_memory_bank_locations.memory_bank_locations_id
                            WHERE
                                exeliqo_rel_devices_fw_versions.device_id = " + pEcgId + @"
                            AND
                                exeliqo_rel_devices_fw_versions.fw_version_id = " + pFwVersionId + @"
                            AND 
                                exeliqo_memory_bank_locations.memory_bank_number = " + pSetting.MemBnkNum + @"
                            AND 
                                exeliqo_memory_bank_locations.memory_bank_data_offset = " + pSetting.DataOffset + @"
                            AND 
                                exeliqo_memory_bank_locations.memory_bank_data_length = " + pSetting.DataLen + @"
                            AND
                                exeliqo_setting_options.value = " + pSetting.Values[0] + @"    
                            LIMIT 1 
                ";

                SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql);
                // Whatever ExecuteScalar returns replaces the initial String.Empty, including the
                // case where no option matches.
                resourceSymbol = oSqlCommand.ExecuteScalar<String>();
            }

            return resourceSymbol;
        }

        /// <summary>
        /// Lists the selectable options of a setting for the device and firmware pair, sorted by
        /// option_order. The SQLite rowid is selected as RowId because updateEcgSettingOption and
        /// deleteEcgSettingOption address options by it. A null setting gives an empty list.
        /// </summary>
        public List<ecg_setting_option.EcgSettingOption> getEcgSettingOptions(UInt32 pEcgId, UInt32 pFwVersionId, ecg_setting.EcgSetting pSetting)
        {
            List<ecg_setting_option.EcgSettingOption> options = new List<ecg_setting_option.EcgSettingOption>();
            if (pSetting != null)
            {
                String sql = @"
                            SELECT	                        
                                exeliqo_setting_options.value as Value,
                                exeliqo_setting_options.resource_symbol as ResourceSymbol,
                                exeliqo_setting_options.rowid as RowId,
                                option_order as OptionOrder
                            FROM
	                            exeliqo_setting_options
                            JOIN
                                exeliqo_rel_devices_memory_bank_locations
                            ON
                                exeliqo_rel_devices_memory_bank_locations.id = exeliqo_setting_options.rel_devices_memory_bank_locations_id
                            JOIN
                                exeliqo_rel_devices_fw_versions
                            ON
                                exeliqo_rel_devices_memory_bank_locations.rel_devices_fw_versions_id = exeliqo_rel_devices_fw_versions.id 
                            JOIN
                                exeliqo_memory_bank_locations
                            ON
                                exeliqo_memory_bank_locations.id = exeliqo_rel_devices_memory_bank_locations.memory_bank_locations_id
                            WHERE
                                exeliqo_rel_devices_fw_versions.device_id = " + pEcgId + @"
                            AND
                                exeliqo_rel_devices_fw_versions.fw_version_id = " + pFwVersionId + @"
                            AND 
                                exeliqo_memory_bank_locations.memory_bank_number = " + pSetting.MemBnkNum + @"
                            AND 
                                exeliqo_memory_bank_locations.memory_bank_data_offset = " + pSetting.DataOffset + @"
                            AND 
                                exeliqo_memory_bank_locations.memory_bank_data_length = " + pSetting.DataLen + @"
                            ORDER BY
                                option_order   
                ";

                SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql);
                options = oSqlCommand.ExecuteQuery<ecg_setting_option.EcgSettingOption>();
            }
            
            return options;
        }

        /// <summary>
        /// Rewrites the value, order and symbol of the option with this rowid, so the option object
        /// must come from getEcgSettingOptions. Returns true when a row changed. A null symbol is
        /// stored as ''.
        /// </summary>
        public bool updateEcgSettingOption(ecg_setting_option.EcgSettingOption pEcgSettingOption)
        {
            String sql = @"
                            UPDATE exeliqo_setting_options
                            SET
                                resource_symbol=?,
                                value=" + pEcgSettingOption.Value + @",
                                option_order=" + pEcgSettingOption.OptionOrder + @"
                            WHERE 
                                rowid = " + pEcgSettingOption.RowId;

            SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql, pEcgSettingOption.ResourceSymbol ?? String.Empty);
            
            return oSqlCommand.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// Deletes the option with this rowid. Returns true when a row was deleted; an option
        /// without a loaded RowId matches nothing.
        /// </summary>
        public bool deleteEcgSettingOption(ecg_setting_option.EcgSettingOption pEcgSettingOption)
        {
            String sql = @"
                            DELETE FROM exeliqo_setting_options
                            WHERE 
                                rowid = " + pEcgSettingOption.RowId;

            SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql);
           
            return oSqlCommand.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// Adds an option to the relation row of pEcgSetting, so the setting must carry
        /// RelDevicesMemoryBankLocationsId. The getEcgDefaultSettings methods and addSetting set
        /// that field; getEcgSettingById does not. The new rowid is not read back, so this option
        /// object's RowId is not set here.
        /// </summary>
        public bool addEcgSettingOption(ecg_setting_option.EcgSettingOption pEcgSettingOption, ecg_setting.EcgSetting pEcgSetting)
        {
            String sql = @"
                            INSERT INTO exeliqo_setting_options
                            (rel_devices_memory_bank_locations_id, resource_symbol, value, option_order)
                            VALUES
                            (" + pEcgSetting.RelDevicesMemoryBankLocationsId + @",?," + pEcgSettingOption.Value + "," + pEcgSettingOption.OptionOrder + ")";

            SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql, pEcgSettingOption.ResourceSymbol ?? String.Empty);
            
            return oSqlCommand.ExecuteNonQuery() > 0;
        }

        /// <summary>
        /// Returns the parent_id of one configuration group. The group table is queried directly,
        /// with no device or firmware filter.
        /// </summary>
        public UInt32 getParentId(UInt32 pGroupId)
        {
            String sql = @"
                        SELECT 
                            parent_id
                        FROM	
	                        exeliqo_ecg_configuration_groups
                        WHERE
                            id = " + pGroupId + @"
            ";

            SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql);

            UInt32 value = oSqlCommand.ExecuteScalar<UInt32>();

            return value;
        }

        /// <summary>
        /// Returns true when at least one group names pGroupId as its parent. The group table is
        /// not joined to any device link, so children of every device count.
        /// </summary>
        public bool groupHasChildren(UInt32 pGroupId)
        {
            String sql = @"
                        SELECT 
                            COUNT(*) as num
                        FROM	
	                        exeliqo_ecg_configuration_groups
                        WHERE
                            parent_id = " + pGroupId + @"
            ";

            SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql);

            UInt32 value = oSqlCommand.ExecuteScalar<UInt32>();

            return value != 0;
        }

        /// <summary>
        /// Runs the same two-step load as getEcgDefaultSettings, restricted to one configuration
        /// group. Sorting by ui_element_order descending comes first, so bank and offset only order
        /// settings that share a ui_element_order. ConfigurationGroupId is not selected, so the
        /// group is known only from the argument.
        /// </summary>
        public List<ecg_setting.EcgSetting> getEcgDefaultSettingsByGroupId(UInt32 pEcgId, UInt32 pFwVersionId, UInt32 pGroupId)
        {
            List<ecg_setting.EcgSetting> settings = new List<ecg_setting.EcgSetting>();
            if (pEcgId != 0)
            {
                String sql = @"
                            SELECT
                                exeliqo_rel_devices_memory_bank_locations.id as RelDevicesMemoryBankLocationsId,
                                memory_bank_number as MemBnkNum,
                                memory_bank_data_offset as DataOffset,
                                memory_bank_data_length as DataLen,
                                unit as Unit,
                                setting_ui_types_id as SettingUiTypeId,
                                resource_symbol as ResourceSymbol,
                                is_multi_byte_value as IsMultiByteValue,
                                exeliqo_devices.endianness_id as Endianness,
                                hidden as Hidden
                            FROM
	                            exeliqo_memory_bank_locations
                            JOIN
                                exeliqo_rel_devices_memory_bank_locations
                            ON
                                exeliqo_rel_devices_memory_bank_locations.memory_bank_locations_id = exeliqo_memory_bank_locations.id
                            JOIN
                                exeliqo_rel_devices_fw_versions
                            ON
                                exeliqo_rel_devices_memory_bank_locations.rel_devices_fw_versions_id = exeliqo_rel_devices_fw_versions.id
                            JOIN
                                exeliqo_devices
                            ON
                                exeliqo_devices.id = exeliqo_rel_devices_fw_versions.device_id    
                            WHERE                    
                                exeliqo_rel_devices_fw_versions.device_id = " + pEcgId + @"
                            AND
                                exeliqo_rel_devices_fw_versions.fw_version_id = " + pFwVersionId + @"
                            AND 
                                exeliqo_rel_devices_memory_bank_locations.configuration_group_id = " + pGroupId + @"
                            ORDER BY
                                ui_element_order DESC,
                                memory_bank_number,
                                memory_bank_data_offset    
                ";

                SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql);
                settings = oSqlCommand.ExecuteQuery<ecg_setting.EcgSetting>();
            }

            // Fills the bytes and limits of each setting as getEcgDefaultSettings does, including
            // the reversed order and the zero padding up to DataLen.
            foreach (ecg_setting.EcgSetting setting in settings)
            {
                String sql = @"
                            SELECT	
                                exeliqo_ecg_configuration_default_values.value as Value,
                                exeliqo_ecg_configuration_min_max_values.min_value as MinValue,
                                exeliqo_ecg_configuration_min_max_values.max_value as MaxValue
                            FROM
                                exeliqo_ecg_configuration_default_values
                            JOIN
                                exeliqo_rel_devices_memory_bank_locations
                            ON
                                exeliqo_rel_devices_memory_bank_locations.id = exeliqo_ecg_configuration_default_values.rel_devices_memory_bank_locations_id
                            LEFT JOIN
                                exeliqo_ecg_configuration_min_max_values
                            ON
                                exeliqo_rel_devices_memory_bank_locations.id = exeliqo_ecg_configuration_min_max_values.rel_devices_memory_bank_locations_id
                            
                            JOIN
                                exeliqo_memory_bank_locations
                            ON
                                exeliqo_memory_bank_locations.id = exeliqo_rel_devices_memory_bank_locations.memory_bank_locations_id
                            JOIN
	                            exeliqo_rel_devices_fw_versions
                            ON
                                exeliqo_rel_devices_memory_bank_locations.rel_devices_fw_versions_id = exeliqo_rel_devices_fw_versions.id
                            WHERE
                            (
                                exeliqo_rel_devices_fw_versions.device_id = " + pEcgId + @"
                            AND
                                exeliqo_rel_devices_fw_versions.fw_version_id = " + pFwVersionId + @"
                            AND
                                exeliqo_memory_bank_locations.memory_bank_number = " + setting.MemBnkNum + @"
                            AND
                                exeliqo_memory_bank_locations.memory_bank_data_offset = " + setting.DataOffset + @"
                            AND
                                exeliqo_memory_bank_locations.memory_bank_data_length = " + setting.DataLen + @"
                            )
                            ORDER BY value_order DESC
                ";

                SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql);
                List<ConfigurationDefaultValue_t> values = oSqlCommand.ExecuteQuery<ConfigurationDefaultValue_t>();
                List<byte> real_values = new List<byte>();
                foreach (ConfigurationDefaultValue_t value in values)
                {
                    real_values.Add(value.Value);
                    setting.MinValue = value.MinValue;
                    setting.MaxValue = value.MaxValue;
                }

                if (setting.DataLen > values.Count)
                {
                    for (int i = 0; i < setting.DataLen - values.Count; i++)
                    {
                        real_values.Add(0);
                    }
                }

                setting.Values = real_values;
            }

            return settings;
        }

        /// <summary>
        /// Returns a configuration group only when it is linked to this device and firmware pair. A
        /// group id of 0 or a device id of 0 returns null without querying.
        /// </summary>
        public ecg_configuration_group.EcgConfigurationGroup getConfigurationGroupById(UInt32 pGroupId, UInt32 pEcgId, UInt32 pFwVersionId)
        {
            ecg_configuration_group.EcgConfigurationGroup configurationGroup = null;
            if (pGroupId > 0 && pEcgId != 0 )
            {
                String sql = @"
                            SELECT	
                                exeliqo_ecg_configuration_groups.id as ID,
                                exeliqo_ecg_configuration_groups.name as Name,
                                exeliqo_ecg_configuration_groups.resource_symbol as ResourceSymbol,
                                exeliqo_ecg_configuration_groups.parent_id as ParentId
                            FROM
	                            exeliqo_ecg_configuration_groups
                            JOIN
	                            exeliqo_rel_devices_configuration_groups
                            ON
	                            exeliqo_rel_devices_configuration_groups.configuration_group_id = exeliqo_ecg_configuration_groups.id
                            JOIN
                                exeliqo_rel_devices_fw_versions 
                            ON
                                exeliqo_rel_devices_configuration_groups.rel_devices_fw_versions_id = exeliqo_rel_devices_fw_versions.id
                            WHERE
	                            exeliqo_rel_devices_fw_versions.device_id = " + pEcgId + @"
                            AND
                                exeliqo_rel_devices_fw_versions.fw_version_id = " + pFwVersionId + @"                
                            AND
                                exeliqo_ecg_configuration_groups.id = " + pGroupId + @"
                            LIMIT 1
                ";

                SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql);
                List<ecg_configuration_group.EcgConfigurationGroup> configurationGroups = oSqlCommand.ExecuteQuery<ecg_configuration_group.EcgConfigurationGroup>();

                // LIMIT 1 caps the list at one entry, so null is returned whenever the group is
                // not linked to this pair.
                if (configurationGroups != null && configurationGroups.Count == 1)
                {
                    configurationGroup = configurationGroups[0];
                }
            }

            return configurationGroup;
        }

        /// <summary>
        /// Links each group in the list to one device and firmware relation row. Each group is
        /// inserted as given, without a check for an existing link, so a repeated group or a second
        /// call issues the insert again. A null list does nothing.
        /// </summary>
        public void specifyEcgConfigurationGroupRelations(UInt32 pEcgFirmwareRelationId, List<ecg_configuration_group.EcgConfigurationGroup> pGroups)
        {
            if (pGroups != null)
            {
                foreach (ecg_configuration_group.EcgConfigurationGroup group in pGroups)
                {
                    String sql = @"
                            INSERT INTO
                                exeliqo_rel_devices_configuration_groups
                            (
                                rel_devices_fw_versions_id,
                                configuration_group_id
                            )
                            VALUES
                            (
                                " + pEcgFirmwareRelationId + @",
                                " + group.ID + @"
                            )     
                ";

                    SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql);
                    int res = oSqlCommand.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Finds the shared location row for a bank, offset and length triple. When several rows
        /// match, the first one returned is used; when none match, the result is null. addSetting
        /// and updateSetting use this result to decide whether a row must be created.
        /// </summary>
        public ecg_memory_bank_location.EcgMemoryBankLocation getEcgMemoryBankLocation(UInt32 memory_bank_number, UInt32 memory_bank_offset, UInt32 memory_bank_data_length)
        {
            String sql = @"
                            SELECT	
                                id as ID,
                                memory_bank_number as MemoryBankNumber,
                                memory_bank_data_offset as MemoryBankDataOffset,
                                memory_bank_data_length as MemoryBankDataLength
                            FROM
	                            exeliqo_memory_bank_locations
                            WHERE
	                            memory_bank_number= " + memory_bank_number + @"
                            AND
                                memory_bank_data_offset = " + memory_bank_offset + @"
                            AND
                                memory_bank_data_length= " + memory_bank_data_length + @"
                            
                ";

            SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql);
            List<ecg_memory_bank_location.EcgMemoryBankLocation> locations = oSqlCommand.ExecuteQuery<ecg_memory_bank_location.EcgMemoryBankLocation>();
            if(locations.Count > 0) return locations[0]; else  return null;
        }

        /// <summary>
        /// Creates a location row and returns its id through last_insert_rowid on the same
        /// connection, so the read must follow the insert directly. No check for an existing triple
        /// is made here; addSetting and updateSetting call getEcgMemoryBankLocation first.
        /// </summary>
        public UInt32 addEcgMemoryBankLocation(UInt32 memory_bank_number, UInt32 memory_bank_offset, UInt32 memory_bank_data_length)
        {
            String sql = @"
                            INSERT INTO
                                exeliqo_memory_bank_locations
                            (
                                memory_bank_number,
                                memory_bank_data_offset,
                                memory_bank_data_length
                            )
                            VALUES
                            (
                                " + memory_bank_number + @",
                                " + memory_bank_offset + @",
                                " + memory_bank_data_length + @"
                            )

            ";

            SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql);
            Int32 res = oSqlCommand.ExecuteNonQuery();

            sql = @"SELECT last_insert_rowid()";
            oSqlCommand = _dbConnection.CreateCommand(sql);
            UInt32 id = oSqlCommand.ExecuteScalar<UInt32>();
            return id;
        }

        /// <summary>
        /// Inserts a relation row taken straight from an EcgMemoryBankLocationRelation and returns
        /// its new id. Each nullable id that has no value is written as NULL. The hidden column is
        /// not listed, so it takes the table's default value. The two placeholders take unit and
        /// then resource_symbol, matching the argument order below.
        /// </summary>
        public UInt32 addEcgMemoryBankLocationRelation(ecg_memory_bank_location_relation.EcgMemoryBankLocationRelation pRelation)
        {
            String sql = @"
                            INSERT INTO
                                exeliqo_rel_devices_memory_bank_locations
                            (
                                rel_devices_fw_versions_id,
                                memory_bank_locations_id,
                                configuration_group_id,
                                unit,
                                setting_ui_types_id,
                                resource_symbol,
                                is_multi_byte_value
                            )
                            VALUES
                            (
                                " + (!pRelation.RelDevicesFirmwareVersionsId.HasValue ? "NULL" : pRelation.RelDevicesFirmwareVersionsId.ToString()) + @",
                                " + (!pRelation.MemoryBankLocationsId.HasValue ? "NULL" : pRelation.MemoryBankLocationsId.ToString()) + @",
                                " + (!pRelation.ConfigurationGroupsId.HasValue ? "NULL" : pRelation.ConfigurationGroupsId.ToString()) + @",
                                ?,
                                " + (!pRelation.SettingUiTypesId.HasValue ? "NULL" : pRelation.SettingUiTypesId.ToString()) + @",
                                ?,
                                " + Convert.ToUInt32(pRelation.IsMultiByteValue) + @"
                            )

            ";

            SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql, pRelation.Unit ?? String.Empty, pRelation.ResourceSymbol ?? String.Empty);
            Int32 res = oSqlCommand.ExecuteNonQuery();

            sql = @"SELECT last_insert_rowid()";
            oSqlCommand = _dbConnection.CreateCommand(sql);
            // The id is read right after the insert on the same connection, as in addSetting.
            UInt32 id = oSqlCommand.ExecuteScalar<UInt32>();
            return id;
        }

        /// <summary>
        /// Returns the raw relation rows of a device and firmware pair, holding ids rather than
        /// resolved locations. Their ID values are the keys that getEcgConfigurationDefaultValues,
        /// getEcgConfigurationMinMaxValues and getEcgConfigurationSettingOptions take.
        /// </summary>
        public List<ecg_memory_bank_location_relation.EcgMemoryBankLocationRelation> getEcgMemoryBankLocationRelations(UInt32 pEcgId, UInt32 pFwVersionId)
        {
            String sql = @"
                            SELECT	
                                exeliqo_rel_devices_memory_bank_locations.id as ID,
                                exeliqo_rel_devices_memory_bank_locations.rel_devices_fw_versions_id as RelDevicesFirmwareVersionsId,
                                exeliqo_rel_devices_memory_bank_locations.memory_bank_locations_id as MemoryBankLocationsId,
                                exeliqo_rel_devices_memory_bank_locations.configuration_group_id as ConfigurationGroupsId,
                                exeliqo_rel_devices_memory_bank_locations.unit as Unit,    
                                exeliqo_rel_devices_memory_bank_locations.setting_ui_types_id as SettingUiTypesId,
                                exeliqo_rel_devices_memory_bank_locations.resource_symbol as ResourceSymbol,
                                exeliqo_rel_devices_memory_bank_locations.is_multi_byte_value as IsMultiByteValue,
                                exeliqo_rel_devices_memory_bank_locations.hidden as Hidden
                            FROM
	                            exeliqo_rel_devices_memory_bank_locations
                            JOIN
                                exeliqo_rel_devices_fw_versions 
                            ON
                                exeliqo_rel_devices_memory_bank_locations.rel_devices_fw_versions_id = exeliqo_rel_devices_fw_versions.id
                            WHERE
	                            exeliqo_rel_devices_fw_versions.device_id = " + pEcgId + @"
                            AND
                                exeliqo_rel_devices_fw_versions.fw_version_id = " + pFwVersionId + @"
                ";
            SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql);
            List<ecg_memory_bank_location_relation.EcgMemoryBankLocationRelation> relations = oSqlCommand.ExecuteQuery<ecg_memory_bank_location_relation.EcgMemoryBankLocationRelation>();
            return relations;
        }

        /// <summary>
        /// Inserts one default byte exactly as given. Unlike addSetting and updateSetting, it
        /// removes no existing rows first, so rows already stored for the relation stay.
        /// </summary>
        public void addEcgConfigurationDefaultValue(ecg_configuration_default_value.EcgConfigurationDefaultValue pDefaultValue)
        {
            String sql = @" 
                        INSERT INTO
                            exeliqo_ecg_configuration_default_values
                        (
                            rel_devices_memory_bank_locations_id,
                            value,
                            value_order
                        )
                        VALUES
                        (
                            " + pDefaultValue.RelDevicesMemoryBankLocationsId + @",
                            " + pDefaultValue.Value + @",
                            " + pDefaultValue.ValueOrder + @"
                        )
            ";

            SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql);
            Int32 res = oSqlCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Returns the default value rows of one relation in whatever order SQLite yields them,
        /// since the query has no ORDER BY. Sort by ValueOrder where the byte order matters.
        /// </summary>
        public List<ecg_configuration_default_value.EcgConfigurationDefaultValue> getEcgConfigurationDefaultValues(UInt32 pEcgMemoryBankLocationRelationId)
        {
            String sql = @"
                        SELECT
                            exeliqo_ecg_configuration_default_values.id as ID,   
                            exeliqo_ecg_configuration_default_values.rel_devices_memory_bank_locations_id as RelDevicesMemoryBankLocationsId,
                            exeliqo_ecg_configuration_default_values.value as Value,
                            exeliqo_ecg_configuration_default_values.value_order as ValueOrder
                        FROM
                            exeliqo_ecg_configuration_default_values
                        WHERE
                            exeliqo_ecg_configuration_default_values.rel_devices_memory_bank_locations_id = " + pEcgMemoryBankLocationRelationId + @"
                        ";
            SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql);
            List<ecg_configuration_default_value.EcgConfigurationDefaultValue> values = oSqlCommand.ExecuteQuery<ecg_configuration_default_value.EcgConfigurationDefaultValue>();
            return values;
        }

        /// <summary>
        /// Inserts one min/max row exactly as given. Nothing checks for an existing row for the
        /// relation, and updateSetting updates every row that matches.
        /// </summary>
        public void addEcgConfigurationMinMaxValue(ecg_configuration_min_max_value.EcgConfigurationMinMaxValue pMinMaxValue)
        {
            String sql = @" 
                        INSERT INTO
                            exeliqo_ecg_configuration_min_max_values
                        (
                            rel_devices_memory_bank_locations_id,
                            min_value,
                            max_value
                        )
                        VALUES
                        (
                            " + pMinMaxValue.RelDevicesMemoryBankLocationsId + @",
                            " + pMinMaxValue.MinValue + @",
                            " + pMinMaxValue.MaxValue + @"
                        )
            ";

            SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql);
            Int32 res = oSqlCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Returns all min/max rows of one relation. When more than one exists, the
        /// getEcgDefaultSettings readers keep only the last pair they read.
        /// </summary>
        public List<ecg_configuration_min_max_value.EcgConfigurationMinMaxValue> getEcgConfigurationMinMaxValues(UInt32 pEcgMemoryBankLocationRelationId)
        {
            String sql = @"
                        SELECT
                            exeliqo_ecg_configuration_min_max_values.rel_devices_memory_bank_locations_id as RelDevicesMemoryBankLocationsId,
                            exeliqo_ecg_configuration_min_max_values.min_value as MinValue,
                            exeliqo_ecg_configuration_min_max_values.max_value as MaxValue
                        FROM
                            exeliqo_ecg_configuration_min_max_values
                        WHERE
                            exeliqo_ecg_configuration_min_max_values.rel_devices_memory_bank_locations_id = " + pEcgMemoryBankLocationRelationId + @"
                        ";
            SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql);
            List<ecg_configuration_min_max_value.EcgConfigurationMinMaxValue> minMaxValues = oSqlCommand.ExecuteQuery<ecg_configuration_min_max_value.EcgConfigurationMinMaxValue>();
            return minMaxValues;
        }


        /// <summary>
        /// Inserts one option row. The symbol goes through the single placeholder, with null stored
        /// as ''. The new rowid is not read back.
        /// </summary>
        public void addEcgConfigurationSettingOption(ecg_configuration_setting_option.EcgConfigurationSettingOption pSettingOption)
        {
            String sql = @" 
                        INSERT INTO
                            exeliqo_setting_options
                        (
                            rel_devices_memory_bank_locations_id,
                            resource_symbol,
                            value,
                            option_order
                        )
                        VALUES
                        (
                            " + pSettingOption.RelDevicesMemoryBankLocationsId + @",
                            ?,
                            " + pSettingOption.Value + @",
                            " + pSettingOption.OptionOrder + @"
                        )
            ";

            SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql, pSettingOption.ResourceSymbol ?? String.Empty);
            Int32 res = oSqlCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Returns the option rows of one relation without their rowid and without ordering, unlike
        /// getEcgSettingOptions.
        /// </summary>
        public List<ecg_configuration_setting_option.EcgConfigurationSettingOption> getEcgConfigurationSettingOptions(UInt32 pEcgMemoryBankLocationRelationId)
        {
            String sql = @"
                        SELECT 
                            exeliqo_setting_options.rel_devices_memory_bank_locations_id as RelDevicesMemoryBankLocationsId,
                            exeliqo_setting_options.resource_symbol as ResourceSymbol,       
                            exeliqo_setting_options.value as Value,
                            exeliqo_setting_options.option_order as OptionOrder
                        FROM
                            exeliqo_setting_options
                        WHERE
                            exeliqo_setting_options.rel_devices_memory_bank_locations_id = " + pEcgMemoryBankLocationRelationId + @"
                        ";
            SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql);
            List<ecg_configuration_setting_option.EcgConfigurationSettingOption> options = oSqlCommand.ExecuteQuery<ecg_configuration_setting_option.EcgConfigurationSettingOption>();
            return options;
        }

        /// <summary>
        /// Lists the configuration groups linked to the device and firmware pair, sorted by
        /// group_order. A pParentGroupId of -1 means no parent filter; any other value adds a
        /// parent_id condition, so 0 selects groups whose parent_id is 0 and 5 selects those under
        /// group 5. A device id of 0 gives an empty list.
        /// </summary>
        public List<ecg_configuration_group.EcgConfigurationGroup> getConfigurationGroups(UInt32 pEcgId, UInt32 pFwVersionId, Int32 pParentGroupId)
        {
            List<ecg_configuration_group.EcgConfigurationGroup> groups = new List<ecg_configuration_group.EcgConfigurationGroup>();
            if (pEcgId != 0)
            {
                String sql = @"
                            SELECT	
                                exeliqo_ecg_configuration_groups.id as ID,
                                exeliqo_ecg_configuration_groups.name as Name,
                                exeliqo_ecg_configuration_groups.resource_symbol as ResourceSymbol,
                                exeliqo_ecg_configuration_groups.parent_id as ParentId
                            FROM
	                            exeliqo_ecg_configuration_groups
                            JOIN
	                            exeliqo_rel_devices_configuration_groups
                            ON
	                            exeliqo_rel_devices_configuration_groups.configuration_group_id = exeliqo_ecg_configuration_groups.id
                            JOIN
                                exeliqo_rel_devices_fw_versions 
                            ON
                                exeliqo_rel_devices_configuration_groups.rel_devices_fw_versions_id = exeliqo_rel_devices_fw_versions.id
                            WHERE
	                            exeliqo_rel_devices_fw_versions.device_id = " + pEcgId + @"
                            AND
                                exeliqo_rel_devices_fw_versions.fw_version_id = " + pFwVersionId + @"
                ";

                if (pParentGroupId != -1)
                {
                    // The fragment starts with AND and the ORDER BY is appended after it, so the
                    // query stays valid with or without the parent filter.
                    sql += @"AND
                                exeliqo_ecg_configuration_groups.parent_id = " + pParentGroupId + @"
                    ";
                }

                sql += @"ORDER BY
                                exeliqo_ecg_configuration_groups.group_order ASC
                ";


                SQLite.Net.SQLiteCommand oSqlCommand = _dbConnection.CreateCommand(sql);
                groups = oSqlCommand.ExecuteQuery<ecg_configuration_group.EcgConfigurationGroup>();
            }

            return groups;
        }


        /// <summary>
        /// Row type for the mapping query in getDummyTargetSettings. The property names ID, Mask
        /// and Pos must match the aliases in that SQL for the library to fill them.
        /// </summary>
        private struct TargetSetting
        {
            private UInt32 _id;

            public UInt32 ID
            {
                get { return _id; }
                set { _id = value; }
            }
            private UInt32 _mask;

            public UInt32 Mask
            {
                get { return _mask; }
                set { _mask = value; }
            }
            private byte _pos;

            public byte Pos
            {
                get { return _pos; }
                set { _pos = value; }
            }
        }
    }
}
