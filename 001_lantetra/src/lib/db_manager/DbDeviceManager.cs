/*
 * Reads and edits device records, firmware versions, device-to-firmware relation rows and
 * per-memory-bank unlock keys in SQLite, building SQL text and running it on the connection held
 * by DbManager. Query rows become Ecg_t, FwVersion, Gtin_t or UnlockKey objects by matching each
 * column alias to a property name. A row in exeliqo_rel_devices_fw_versions links one device to
 * one firmware version and carries the type id. Unlock keys point at that row's id, so
 * specifyEcgFirmwareRelation has to create the relation before insertMemoryBankUnlockKey can use
 * it. Misses come back as 0, null, an empty list or a default-built object, and only newEcg
 * catches database errors.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using SQLite.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using lantetra.lib.structs;
using lantetra.lib.fw_version;
using lantetra.lib.enums;

namespace lantetra.lib.db_manager
{
    /// <summary>
    /// Every method runs on the static connection inherited from DbManager, so the connection used
    /// is the one passed to whichever DbManager subclass was constructed most recently, not
    /// necessarily the one given to this instance.
    /// </summary>
    public class DbDeviceManager : DbManager
    {
        /////////////////////////////////////////////////////////////////////////////////
        // Constructor
        /////////////////////////////////////////////////////////////////////////////////
        #region Constructor
        public DbDeviceManager( SQLiteConnection pDbConnection ) : base( pDbConnection )
        {
        }
        #endregion //Constructor

        //////////////////////////////////////////////////////////////////////////
        // getEndiannessByEcgId
        //////////////////////////////////////////////////////////////////////////
        #region getEndiannessByEcgId
        /// <summary>
        /// returns the endianness row <DataRow> of the database according the ID
        /// </summary>
        public Endianness getEndiannessByEcgId( uint pEcgId )
        {
            // This is the value returned when pEcgId is 0, because that id skips the query
            // entirely.
            Endianness endianness = Endianness.UNDEFINED;

            // Id 0 is never looked up and stands for "no device" here, as it does in getEcgById.
            if ( pEcgId != 0 )
            {
                // sql string
                string sqlString = @"
                            SELECT 
                                endianness_id
                            FROM	
	                            exeliqo_devices
                            WHERE     
                                exeliqo_devices.id = " + pEcgId + @"
                            LIMIT 1
                ";

                // query
                SQLiteCommand command = _dbConnection.CreateCommand( sqlString );
                // ExecuteScalar reads the first column of the first row, and when no device has
                // this id it yields 0, so the cast then gives whatever Endianness member has the
                // value 0.
                endianness = (Endianness) command.ExecuteScalar<uint>();
            }
            else
            {
                // do nothing
            }

            // result
            return endianness;
        }
        #endregion //getEndiannessByEcgId

        //////////////////////////////////////////////////////////////////////////
        // newEcg
        //////////////////////////////////////////////////////////////////////////
        #region newEcg
        /// <summary>
        /// creates a new ECG
        /// it clones the ECG with the given ID
        /// and returns the new ID of the new ECG
        /// </summary>
        public uint newEcg( uint pEcgId )
        {
            // 0 is the failure value, and it is also what the catch block sets.
            uint newEcgId = 0;

            // The source lookup, the insert and the rowid query all sit in one try. If pEcgId is 0
            // or unknown, getEcgById hands back a default-built Ecg_t and the insert still runs
            // with whatever name and endianness id that object holds.
            try
            {
                // get the given ECG
                Ecg_t ecg = getEcgById( pEcgId );

                // sql string
                string sqlString = @"
                        INSERT INTO
                            exeliqo_devices
                        (
                            name,
                            endianness_id
                        )
                        VALUES
                        (
                            ?,
                            " + ecg.EndiannessId + @"
                        )     
                ";

                // query
                SQLiteCommand command = _dbConnection.CreateCommand( sqlString, "Clone of " + ecg.Name );
                // Only the name, prefixed with "Clone of ", and the endianness id are copied, and
                // this insert does not set the order number or the six GTIN bytes. The name goes
                // in as the bound parameter for the ? placeholder, so quotes inside it need no
                // escaping.
                command.ExecuteNonQuery();

                // Now we return the last inserted id of the table
                sqlString = "SELECT last_insert_rowid()";

                // query
                command = _dbConnection.CreateCommand( sqlString );
                // last_insert_rowid() reports the rowid of the most recent insert on this
                // connection. It has to run right after the insert above, with no other insert on
                // the shared connection in between, or it returns the id of that other row.
                newEcgId = command.ExecuteScalar<uint>();
            }
            catch ( Exception )
            {
                // An error in any of the three steps is reported as 0, including one raised by the
                // rowid query after the insert already succeeded, so a new row can exist even when
                // 0 is returned.
                newEcgId = 0;
            }

            // Result
            return newEcgId;
        }
        #endregion //newEcg        

        //////////////////////////////////////////////////////////////////////////
        // getEcgTypeId
        //////////////////////////////////////////////////////////////////////////
        #region getEcgTypeId
        /// <summary>
        /// returns the ECG type id of the firmware version
        /// </summary>
        public uint getEcgTypeId(
            uint pEcgId,
            uint pFwVersionId
            )
        {
            // sql string
            string sqlString = @"
                        SELECT 
		                    ecg_types_id
		                FROM	
			                exeliqo_rel_devices_fw_versions
		                WHERE	
                        (
                            exeliqo_rel_devices_fw_versions.device_id = " + pEcgId + @"
                        AND
			                exeliqo_rel_devices_fw_versions.fw_version_id = '" + pFwVersionId + @"'
			            )
            ";

            // query
            SQLiteCommand command = _dbConnection.CreateCommand( sqlString );

            // type id
            uint ecgTypeId = command.ExecuteScalar<uint>();
          
            // result
            return ecgTypeId;
        }
        #endregion //getEcgTypeId

        //////////////////////////////////////////////////////////////////////////
        // ecgFirmwareVersionExists
        //////////////////////////////////////////////////////////////////////////
        #region ecgFirmwareVersionExists
        /// <summary>
        /// returns true, if the given ECG has the given firmware - version in the database
        /// </summary>
        public bool ecgFirmwareVersionExists(
            uint pEcgId,
            string pFirmwareVersion
            )
        {
            // sql string
            string sqlString = @"
                                SELECT 
		                            COUNT(*) as num
		                        FROM	
			                        exeliqo_rel_devices_fw_versions
                                JOIN
                                    exeliqo_ecg_fw_versions
                                ON
                                    exeliqo_ecg_fw_versions.id = exeliqo_rel_devices_fw_versions.fw_version_id
		                        WHERE	
                                    (
                                        exeliqo_rel_devices_fw_versions.device_id = " + pEcgId + @"
                                    AND
			                            exeliqo_ecg_fw_versions.version = '" + pFirmwareVersion.Replace("'", "''") + @"'
			                        )
            ";

            // query
            SQLiteCommand command = _dbConnection.CreateCommand( sqlString );

            // Return
            uint num = command.ExecuteScalar<uint>();

            // COUNT(*) always yields exactly one row, so num is the number of relation rows for
            // this device whose version string matches exactly. pFirmwareVersion must not be null
            // because Replace is called on it, and Replace doubles single quotes so that, for
            // example, 1'2 becomes '1''2' inside the SQL literal.
            return num != 0;
        }
        #endregion //ecgFirmwareVersionExists

        //////////////////////////////////////////////////////////////////////////
        // getEcgFirmwareDeviceRelation
        //////////////////////////////////////////////////////////////////////////
        #region getEcgFirmwareDeviceRelation
        /// <summary>
        /// returns the relation id between ECG, and FW-Version
        /// </summary>
        public uint getEcgFirmwareDeviceRelation(
            uint pEcgId,
            uint pFirmwareVersionId
            )
        {
            // sql string
            string sqlString = @"
                                SELECT 
		                            id as num
		                        FROM	
			                        exeliqo_rel_devices_fw_versions
                                WHERE	
                                    (
                                        exeliqo_rel_devices_fw_versions.device_id = " + pEcgId + @"
                                    AND
			                            exeliqo_rel_devices_fw_versions.fw_version_id= " + pFirmwareVersionId + @"
			                        )
            ";

            // query
            SQLiteCommand command = _dbConnection.CreateCommand( sqlString );

            // Return
            uint relationId = command.ExecuteScalar<uint>();

            // This is the id of a matching relation row, or 0 when the device and firmware id are
            // not linked, since ExecuteScalar yields the default for an empty result. There is no
            // LIMIT, so if the pair has several relation rows, only the first row SQLite returns
            // is used.
            return relationId;
        }
        #endregion //getEcgFirmwareDeviceRelation

        //////////////////////////////////////////////////////////////////////////
        // getEcgById
        //////////////////////////////////////////////////////////////////////////
        #region getEcgById
        /// <summary>
        /// returns a device from database via its id
        /// </summary>
        public Ecg_t getEcgById(
            uint pEcgId
            )
        {
            // This default-built object is returned unchanged when the id is 0 or no row is found,
            // so a miss shows only through the field values of the returned object.
            Ecg_t ecg = new Ecg_t();

            // Id 0 skips the database entirely.
            if ( pEcgId != 0 )
            {
                // sql string
                string sqlString = @"
                            SELECT 
                                exeliqo_devices.id as ID,
	                            exeliqo_devices.name as Name,
                                exeliqo_devices.order_number as OrderNumber,
                                gtin0 as Gtin0,
                                gtin1 as Gtin1,
                                gtin2 as Gtin2,
                                gtin3 as Gtin3,
                                gtin4 as Gtin4,
                                gtin5 as Gtin5,
                                endianness_id as EndiannessId
                            FROM	
	                            exeliqo_devices
                            WHERE     
                                exeliqo_devices.id = " + pEcgId + @"
                            LIMIT 1
                ";

                // query
                SQLiteCommand command = _dbConnection.CreateCommand( sqlString );
                // Each alias in the SELECT names an Ecg_t property, and that is how ExecuteQuery
                // fills ID, Name, OrderNumber, the six GTIN bytes and EndiannessId.
                List<Ecg_t> ecgList = command.ExecuteQuery<Ecg_t>();

                // LIMIT 1 caps the result at one row, so this test only separates found from not
                // found.
                if ( ( ecgList != null ) && ( ecgList.Count == 1 ) )
                {
                    ecg = ecgList[0];
                }
                else
                {
                    // Error
                }
            }
            else
            {
                // do nothing
            }

            // result
            return ecg;
        }
        #endregion //getEcgById

        //////////////////////////////////////////////////////////////////////////
        // updateMemoryBankUnlockKey
        //////////////////////////////////////////////////////////////////////////
        #region updateMemoryBankUnlockKey
        /// <summary>
        /// sets the unlockkey for the respective firmware of the anylizer
        /// </summary>
        public bool updateMemoryBankUnlockKey(
            uint pEcgId,
            uint pFwVersionId,
            UnlockKey key
            )
        {
            bool result = false;

            // A zero device id or zero firmware id returns false without touching the database.
            if ( ( pEcgId != 0 ) && ( pFwVersionId != 0 ) )
            {
                // Only the key row of key.MemoryBankNumber in that device/firmware relation gets
                // the three bytes. If the relation does not exist, the subquery yields NULL, nothing
                // matches, and the result is false.
                string sqlString = @"
                            UPDATE exeliqo_ecg_memory_bank_unlock_keys SET
                            unlock_byte_h=" + key.H + @",
                            unlock_byte_M=" + key.M + @",
                            unlock_byte_L=" + key.L + @"
                            WHERE
                            rel_devices_fw_versions_id
                                =(SELECT id from exeliqo_rel_devices_fw_versions WHERE device_id=" + pEcgId + " and fw_version_id=" + pFwVersionId + @" LIMIT 1)
                            AND memory_bank_number=?";

               // query
                SQLiteCommand command = _dbConnection.CreateCommand( sqlString, key.MemoryBankNumber );
                // ExecuteNonQuery returns the number of changed rows, so false also means that no
                // key row exists for that bank in that relation, and this method never creates
                // one; insertMemoryBankUnlockKey does that. The three bytes are written as decimal
                // literals, so H = 0xC8 appears as 200 in the SQL.
                result = (command.ExecuteNonQuery() > 0);
            }

            return result;
        }
        #endregion //updateMemoryBankUnlockKey

        //////////////////////////////////////////////////////////////////////////
        // updateEcgTypeId
        //////////////////////////////////////////////////////////////////////////
        #region updateEcgTypeId
        /// <summary>
        /// sets the Id of the respective memorybank into the relation between device+swversion
        /// </summary>
        public bool updateEcgTypeId(
            uint pEcgId,
            uint pFwVersionId,
            uint ecg_types_id
            )
        {
            bool result = false;

            // All three ids must be non-zero, so this method cannot set a type id back to 0.
            if ( ( pEcgId != 0 ) && ( pFwVersionId != 0 ) && ( ecg_types_id != 0 ) )
            {
                // The WHERE clause matches on device and firmware only, so every relation row for
                // that pair gets the new type id, whatever type id it had before.
                string sqlString = @"
                            UPDATE exeliqo_rel_devices_fw_versions SET
                            ecg_types_id= " + ecg_types_id + @"
                            WHERE
                            device_id=" + pEcgId + @" and fw_version_id=" + pFwVersionId;

                // query
                SQLiteCommand command = _dbConnection.CreateCommand( sqlString );
                // False means that no relation row exists for the pair, and no row is created in
                // that case. After a change, ecgFirmwareRelationExists no longer matches a
                // FwVersion that still carries the old type id.
                result = (command.ExecuteNonQuery() > 0);
            }

            return result;
        }
        #endregion //updateEcgTypeId

        //////////////////////////////////////////////////////////////////////////
        // updateEcg
        //////////////////////////////////////////////////////////////////////////
        #region updateEcg
        /// <summary>
        /// updates an ECG in the database
        /// </summary>
        public bool updateEcg( Ecg_t ecg )
        {
            bool result = false;

            // An Ecg_t with ID 0 is not written and the method returns false.
            if ( ecg.ID != 0 )
            {
                // sql string
                string sqlString = @"
                            UPDATE exeliqo_devices
                            SET
                                name=?,
                                order_number=" + ecg.OrderNumber + @",
                                gtin0 =" + ecg.Gtin0 + @",
                                gtin1 =" + ecg.Gtin1 + @",
                                gtin2 =" + ecg.Gtin2 + @",
                                gtin3 =" + ecg.Gtin3 + @",
                                gtin4 =" + ecg.Gtin4 + @",
                                gtin5 =" + ecg.Gtin5 + @",
                                endianness_id = " + ecg.EndiannessId + @"
                            WHERE 
                                id = " + ecg.ID;

                // query
                SQLiteCommand command = _dbConnection.CreateCommand( sqlString, ecg.Name ?? String.Empty );
                // The name is the only bound parameter, and a null name is stored as an empty
                // string; every other column is written as a number literal. The method returns
                // true when a row with this ID exists, because SQLite counts matched rows even
                // when their values do not change.
                result = ( command.ExecuteNonQuery() > 0 );
            }

            return result;
        }
        #endregion //updateEcg  

        //////////////////////////////////////////////////////////////////////////
        // getEcgByGtin
        //////////////////////////////////////////////////////////////////////////
        #region getEcgByGtin
        /// <summary>
        /// returns a device from database via its gtin
        /// </summary>
        /// <param name="pGtin">must be 6 Byte long</param>
        public Ecg_t getEcgByGtin(
            byte[] pGtin
            )
        {
            // This object is returned as-is when the GTIN is not exactly six bytes long or when no
            // device carries it.
            Ecg_t ecg = new Ecg_t();

            // A GTIN is stored as six separate byte columns, so the length check guards the
            // indexing from pGtin[0] to pGtin[5]. A null or wrong-length array skips the query
            // instead of throwing.
            if ( ( pGtin != null ) && ( pGtin.Length == 6 ) )
            {
                // sql string
                string sqlString = @"
                            SELECT 
                                exeliqo_devices.id as ID,
	                            exeliqo_devices.name as Name,
                                exeliqo_devices.order_number as OrderNumber,
                                gtin0 as Gtin0,
                                gtin1 as Gtin1,
                                gtin2 as Gtin2,
                                gtin3 as Gtin3,
                                gtin4 as Gtin4,
                                gtin5 as Gtin5,
                                endianness_id as EndiannessId
                            FROM	
	                            exeliqo_devices
                            WHERE     
                                exeliqo_devices.gtin0 = " + pGtin[0] + @" 
                            AND
                                exeliqo_devices.gtin1 = " + pGtin[1] + @"
                            AND
                                exeliqo_devices.gtin2 = " + pGtin[2] + @"
                            AND
                                exeliqo_devices.gtin3 = " + pGtin[3] + @"
                            AND
                                exeliqo_devices.gtin4 = " + pGtin[4] + @"
                            AND
                                exeliqo_devices.gtin5 = " + pGtin[5] + @"
                            LIMIT 1
                ";

                // query
                SQLiteCommand command = _dbConnection.CreateCommand( sqlString );
                // Each byte enters the WHERE clause as a decimal number, so the bytes {0, 64, 1,
                // 2, 3, 255} compare gtin0 = 0 through gtin5 = 255. All six values must match in
                // the same row.
                List<Ecg_t> ecgList = command.ExecuteQuery<Ecg_t>();

                // Because of LIMIT 1, two devices sharing a GTIN still produce a single row,
                // namely whichever one SQLite returns first.
                if ( ( ecgList != null ) && ( ecgList.Count == 1 ) )
                {
                    ecg = ecgList[0];
                }
                else
                {
                    // Error
                }
            }
            else
            {
                // do nothing
            }

            // result
            return ecg;
        }
        #endregion //getEcgByGtin

        //////////////////////////////////////////////////////////////////////////
        // getDevices
        //////////////////////////////////////////////////////////////////////////
        #region getDevices
        /// <summary>
        /// returns List of available Exeliqo-devices
        /// </summary>
        public List<Ecg_t> getDevices()
        {
            // sql string
            string sqlString = @"
                        SELECT 
	                        exeliqo_devices.id as ID,
                            exeliqo_devices.name as Name,
                            exeliqo_devices.order_number as OrderNumber
                        FROM	
	                        exeliqo_devices
                        ORDER BY
                            Name
            ";

            // query
            SQLiteCommand command = _dbConnection.CreateCommand( sqlString );
            // Only ID, Name and OrderNumber are selected, so the other Ecg_t properties of these
            // items are left unset. Rows are sorted by name, and an empty table gives an empty
            // list.
            List<Ecg_t> ecgList = command.ExecuteQuery<Ecg_t>();

            // result
            return ecgList;
        }
        #endregion //getDevices

        //////////////////////////////////////////////////////////////////////////
        // getGtinByDeviceId
        //////////////////////////////////////////////////////////////////////////
        #region getGtinByDeviceId
        /// <summary>
        /// returns the gtin of a device from database via its id
        /// </summary>
        public byte[] getGtinByDeviceId(
            uint pEcgId
            )
        {
            // null is the not-found value. Id 0 is not filtered here, so it simply finds nothing
            // unless some row has id 0.
            byte[] theGtin = null;

            // sql string
            string sqlString = @"
                            SELECT 
	                            exeliqo_devices.gtin0 as Gtin0,
                                exeliqo_devices.gtin1 as Gtin1,
                                exeliqo_devices.gtin2 as Gtin2,
                                exeliqo_devices.gtin3 as Gtin3,
                                exeliqo_devices.gtin4 as Gtin4,
                                exeliqo_devices.gtin5 as Gtin5    
                            FROM	
	                            exeliqo_devices
                            WHERE     
                                exeliqo_devices.id = " + pEcgId + @"
                            LIMIT 1
                ";

            // query
            SQLiteCommand command = _dbConnection.CreateCommand( sqlString );
            // The six GTIN columns are mapped onto the Gtin0 to Gtin5 properties of a Gtin_t, and
            // its Gtin property supplies the array that is returned.
            List<Gtin_t> gtinList = command.ExecuteQuery<Gtin_t>();

            if ( ( gtinList != null ) && ( gtinList.Count == 1 ) )
            {
                theGtin = gtinList[0].Gtin;
            }
            else
            {
                // Error
            }

            // result
            return theGtin;
        }
        #endregion //getGtinByDeviceId

        //////////////////////////////////////////////////////////////////////////
        // getDeviceNameByGtin
        //////////////////////////////////////////////////////////////////////////
        #region getDeviceNameByGtin
        /// <summary>
        /// // returns a name from database
        /// </summary>
        public String getDeviceNameByGtin(
            byte[] pGtin
            )
        {
            String name = null;

            // The length rule is the same as in getEcgByGtin: anything but a six-byte array
            // returns null without running a query.
            if ( (pGtin != null) && (pGtin.Length == 6) )
            {
                // sql string
                string sqlString = @"
                            SELECT 
	                            exeliqo_devices.name
                            FROM	
	                            exeliqo_devices
                            WHERE     
                                exeliqo_devices.gtin0 = " + pGtin[0] + @" 
                            AND
                                exeliqo_devices.gtin1 = " + pGtin[1] + @"
                            AND
                                exeliqo_devices.gtin2 = " + pGtin[2] + @"
                            AND
                                exeliqo_devices.gtin3 = " + pGtin[3] + @"
                            AND
                                exeliqo_devices.gtin4 = " + pGtin[4] + @"
                            AND
                                exeliqo_devices.gtin5 = " + pGtin[5] + @"
                            LIMIT 1
                ";

                SQLiteCommand command = _dbConnection.CreateCommand( sqlString );
                // ExecuteScalar<String> yields null when no device has this GTIN, so null covers
                // both bad input and not found.
                name = command.ExecuteScalar<String>();
            }
            else
            {
                // Error
            }

            return name;
        }
        #endregion //getDeviceNameByGtin

        //////////////////////////////////////////////////////////////////////////
        // getEcgByOrderNumber
        //////////////////////////////////////////////////////////////////////////
        #region getEcgByOrderNumber
        /// <summary>
        /// returns a device from database via its order number
        /// </summary>
        public Ecg_t getEcgByOrderNumber(
            uint pOrderNumber
            )
        {
            // Unlike getEcgById, this method has no check for 0, so order number 0 is looked up
            // like any other value.
            Ecg_t ecg = new Ecg_t();

            // sql string
            string sqlString = @"
                        SELECT 
                            exeliqo_devices.id as ID,
	                        exeliqo_devices.name as Name,
                            exeliqo_devices.order_number as OrderNumber,
                            gtin0 as Gtin0,
                            gtin1 as Gtin1,
                            gtin2 as Gtin2,
                            gtin3 as Gtin3,
                            gtin4 as Gtin4,
                            gtin5 as Gtin5
                        FROM	
	                        exeliqo_devices
                        WHERE     
                            order_number = " + pOrderNumber + @"
                        LIMIT 1
            ";

            // query
            SQLiteCommand command = _dbConnection.CreateCommand( sqlString );
            // EndiannessId is not in the SELECT, so it stays unset even when the device is found.
            // A caller that needs it has to fetch the device again with getEcgById using the
            // returned ID.
            List<Ecg_t> ecgList = command.ExecuteQuery<Ecg_t>();

            if ( ( ecgList != null ) && ( ecgList.Count == 1 ) )
            {
                ecg = ecgList[0];
            }
            else
            {
                // Error
            }

            // result
            return ecg;
        }
        #endregion //getEcgByOrderNumber

        //////////////////////////////////////////////////////////////////////////
        // getFwVersionByString
        //////////////////////////////////////////////////////////////////////////
        #region getEcgFwVersionByString
        /// <summary>
        /// returns the firmware version via its version string
        /// </summary>
        public FwVersion getFwVersionByString(
            uint pEcgId,
            string pFwVersion
            )
        {
            // null is returned unless exactly one matching row comes back.
            FwVersion fwVersion = null;

            // sql string
            string sqlString = @"
                                SELECT 
		                            exeliqo_ecg_fw_versions.id as ID,
		                            exeliqo_ecg_fw_versions.version as Version
		                        FROM	
		                            exeliqo_ecg_fw_versions
		                        JOIN
			                        exeliqo_rel_devices_fw_versions
		                        ON
			                        exeliqo_ecg_fw_versions.id = exeliqo_rel_devices_fw_versions.fw_version_id
		                        WHERE	
                                    (
                                    exeliqo_rel_devices_fw_versions.device_id = " + pEcgId + @"
                                AND
			                        exeliqo_ecg_fw_versions.version = '" + pFwVersion.Replace("'", "''") + @"'
			                        )
                                ORDER BY
			                    exeliqo_ecg_fw_versions.version
                ";

            // query
            SQLiteCommand command = _dbConnection.CreateCommand( sqlString );
            // There is no LIMIT, so if this device has several relation rows to the same version,
            // for example with different type ids, the list holds more than one entry and the
            // method returns null. EcgTypeId is not selected, so it stays unset.
            List<FwVersion> fwList = command.ExecuteQuery<FwVersion>();

            if ( ( fwList != null ) && ( fwList.Count == 1 ) )
            {
                fwVersion = fwList[0];
            }
            else
            {
                // Error
            }

            // result
            return fwVersion;
        }
        #endregion //getEcgFwVersionByString

        //////////////////////////////////////////////////////////////////////////
        // specifyEcgFirmwareRelation
        //////////////////////////////////////////////////////////////////////////
        #region specifyEcgFirmwareRelation
        /// <summary>
        /// returns true, if the relation between the given ECG and the corresponding
        /// firmware is stored - if not, then the ECG is stored with this information
        /// </summary>
        public uint specifyEcgFirmwareRelation(
            uint pEcgId,
            FwVersion pFirmwareVersion
            )
        {
            // 0 is returned when a matching relation already exists. In that case 0 means "nothing
            // inserted" and is not the id of the existing row; getEcgFirmwareDeviceRelation
            // returns that id.
            uint newEcgFirmwareRelationId = 0;

            // The existence check compares device id, firmware id and type id together. A row for
            // the same device and firmware with a different type id does not count, so a second
            // relation row is inserted. pFirmwareVersion must not be null because its ID and
            // EcgTypeId are read.
            if ( ecgFirmwareRelationExists( pEcgId, pFirmwareVersion ) )
            {
                // Relation exists yet... nothing to do here
                return newEcgFirmwareRelationId;               
            }
            else
            {
                // sql string
                string sqlString = @"
                            INSERT INTO
                                exeliqo_rel_devices_fw_versions
                            (
                                device_id,
                                fw_version_id,
                                ecg_types_id
                            )
                            VALUES
                            (
                                " + pEcgId + @",
                                " + pFirmwareVersion.ID + @",
                                " + pFirmwareVersion.EcgTypeId + @"
                            )     
                ";

                // query
                SQLiteCommand command = _dbConnection.CreateCommand( sqlString );
                // All three values are written as number literals, and nothing here catches an
                // insert failure, so it reaches the caller as an exception.
                command.ExecuteNonQuery();

                // Now we return the last inserted id of the table
                sqlString = "SELECT last_insert_rowid()";

                // query
                command = _dbConnection.CreateCommand( sqlString );
                // This is the rowid of the new relation row, read on the same connection right
                // after the insert. It is the id that insertMemoryBankUnlockKey and
                // updateMemoryBankUnlockKey's subquery refer to.
                newEcgFirmwareRelationId = command.ExecuteScalar<uint>();

                // result
                return newEcgFirmwareRelationId;
            }
        }
        #endregion //specifyEcgFirmwareRelation

        //////////////////////////////////////////////////////////////////////////
        // removeEcgFirmwareRelation
        //////////////////////////////////////////////////////////////////////////
        #region removeEcgFirmwareRelation
        /// <summary>
        /// removes the relation between device and firmware
        /// </summary>
        public bool removeEcgFirmwareRelation(
            uint pEcgId,
            uint pFirmwareVersionId
            )
        {
            bool result = false;

            // Zero ids return false without touching the database.
            if ( ( pEcgId != 0 ) && ( pFirmwareVersionId != 0 ) )
            {
                string sqlString = @"
                            DELETE FROM exeliqo_rel_devices_fw_versions 
                            WHERE device_id=" + pEcgId + @" 
                            AND fw_version_id=" + pFirmwareVersionId;

                // query
                SQLiteCommand command = _dbConnection.CreateCommand( sqlString );
                // This deletes every relation row for the pair, whatever its type id. Rows in
                // exeliqo_ecg_memory_bank_unlock_keys that pointed at those relation ids are not
                // deleted by this statement.
                result =( command.ExecuteNonQuery() > 0 );
            }

            return result;
        }
        #endregion //removeEcgFirmwareRelation

        //////////////////////////////////////////////////////////////////////////
        // ecgFirmwareRelationExists
        //////////////////////////////////////////////////////////////////////////
        #region ecgFirmwareRelationExists
        /// <summary>
        /// returns true, if the given ECG has the given firmware in the database
        /// </summary>
        private bool ecgFirmwareRelationExists(
            uint pEcgId,
            FwVersion pFirmwareVersion
            )
        {
            // sql string
            string sqlString = @"
                            SELECT 
		                        COUNT(*) as num
		                    FROM	
			                    exeliqo_rel_devices_fw_versions
		                    WHERE	
                                (
                                exeliqo_rel_devices_fw_versions.device_id = " + pEcgId + @"
                            AND
			                    exeliqo_rel_devices_fw_versions.fw_version_id = " + pFirmwareVersion.ID + @"
                            AND
			                    exeliqo_rel_devices_fw_versions.ecg_types_id = " + pFirmwareVersion.EcgTypeId + @"
			                    )
                ";

            // query
            SQLiteCommand command = _dbConnection.CreateCommand( sqlString );

            // Return
            uint num = command.ExecuteScalar<uint>();

            return num != 0;
        }
        #endregion //ecgFirmwareRelationExists

        //////////////////////////////////////////////////////////////////////////
        // getEcgFwVersions
        //////////////////////////////////////////////////////////////////////////
        #region getEcgFwVersions
        /// <summary>
        /// returns List of firmware-versions, which are available to the respective
        /// ECG type, in database
        /// </summary>
        public List<FwVersion> getEcgFwVersions(
            uint pId
            )
        {
            // The list starts empty, so an id of 0 yields an empty list rather than null.
            List<FwVersion> fwVersionList = new List<FwVersion>();

            // Id 0 is treated as "no device" and skips the query.
            if ( pId != 0 )
            {
                // sql string
                string sqlString = @"
                                SELECT 
		                            exeliqo_ecg_fw_versions.id as ID,
		                            exeliqo_ecg_fw_versions.version as Version,
                                    exeliqo_rel_devices_fw_versions.ecg_types_id as EcgTypeId
		                        FROM	
		                            exeliqo_ecg_fw_versions
		                        JOIN
			                        exeliqo_rel_devices_fw_versions
		                        ON
			                        exeliqo_ecg_fw_versions.id = exeliqo_rel_devices_fw_versions.fw_version_id
		                        WHERE	
			                        exeliqo_rel_devices_fw_versions.device_id = " + pId + @"
			                    ORDER BY
			                    exeliqo_ecg_fw_versions.version
                ";

                // query
                SQLiteCommand command = _dbConnection.CreateCommand( sqlString );
                // Unlike the overload without parameters, this one fills EcgTypeId from the
                // relation row. A version linked to the device more than once appears once per
                // relation row.
                fwVersionList = command.ExecuteQuery<FwVersion>();
            }
            else
            {
                // do nothing
            }

            // result
            return fwVersionList;
        }
        #endregion //getEcgFwVersions

        //////////////////////////////////////////////////////////////////////////
        // getEcgFwVersions
        //////////////////////////////////////////////////////////////////////////
        #region getEcgFwVersions
        /// <summary>
        /// returns List of all firmware-versions in database
        /// </summary>
        public List<FwVersion> getEcgFwVersions()
        {
            List<FwVersion> fwVersionList = new List<FwVersion>();

            // sql string
            string sqlString = @"
                            SELECT 
		                        exeliqo_ecg_fw_versions.id as ID,
		                        exeliqo_ecg_fw_versions.version as Version
		                    FROM	
		                        exeliqo_ecg_fw_versions
		                    ORDER BY
			                exeliqo_ecg_fw_versions.version
            ";

            // query
            SQLiteCommand command = _dbConnection.CreateCommand( sqlString );
            // This lists every stored firmware version regardless of device, ordered by the
            // version column. EcgTypeId is not selected because type ids live on the relation
            // rows, so it stays unset.
            fwVersionList = command.ExecuteQuery<FwVersion>();

            // result
            return fwVersionList;
        }
        #endregion //getEcgFwVersions

        //////////////////////////////////////////////////////////////////////////
        // getFirmwareUpdateProtocolId
        //////////////////////////////////////////////////////////////////////////
        #region getFirmwareUpdateProtocolId
        /// <summary>
        /// returns the update protocol of the respective ECG
        /// </summary>
        public uint getFirmwareUpdateProtocolId(
            byte[] pGtin,
            uint pControllerId
            )
        {
            // 0 is the result both for bad input and for no match.
            uint fwUpdateProtocolId = 0;

            // A null GTIN, a GTIN that is not six bytes long, or a controller id of 0 skips the
            // query.
            if ( (pGtin != null) && ( pGtin.Length == 6 ) && ( pControllerId != 0 ) )
            {
                // sql string
                string sqlString = @"
                            SELECT 
	                            exeliqo_rel_devices_controllers_fw_update_protocols.fw_update_protocol_id
                            FROM	
	                            exeliqo_rel_devices_controllers_fw_update_protocols
                            INNER JOIN
	                            exeliqo_devices
                            ON
	                            exeliqo_devices.id = exeliqo_rel_devices_controllers_fw_update_protocols.device_id 
                            WHERE     
                                exeliqo_rel_devices_controllers_fw_update_protocols.controller_id = " + pControllerId + @" 
                            AND
                                exeliqo_devices.gtin0 = " + pGtin[0] + @" 
                            AND
                                exeliqo_devices.gtin1 = " + pGtin[1] + @"
                            AND
                                exeliqo_devices.gtin2 = " + pGtin[2] + @"
                            AND
                                exeliqo_devices.gtin3 = " + pGtin[3] + @"
                            AND
                                exeliqo_devices.gtin4 = " + pGtin[4] + @"
                            AND
                                exeliqo_devices.gtin5 = " + pGtin[5] + @"
                            LIMIT 1
                ";

                // query
                SQLiteCommand command = _dbConnection.CreateCommand( sqlString );

                // result
                uint rowValue = command.ExecuteScalar<uint>();

                // The protocol is found by joining the device row that carries this GTIN to its
                // controller/protocol rows and keeping the row for pControllerId. ExecuteScalar
                // yields 0 when nothing matches, and a stored protocol id of 0 is reported the
                // same way.
                if ( rowValue != 0 )
                {
                    fwUpdateProtocolId = rowValue;
                }
                else
                {
                    // Error
                }
            }
            else
            {
                // do nothing
                // In the error case we return 0
            }

            // result
            return fwUpdateProtocolId;
        }
        #endregion //getFirmwareUpdateProtocolId

        //////////////////////////////////////////////////////////////////////////
        // getDeviceIdByGtin
        //////////////////////////////////////////////////////////////////////////
        #region getDeviceIdByGtin
        /// <summary>
        /// gets a device id from database corresponding to a gtin
        /// </summary>
        public uint getDeviceIdByGtin(
            byte[] pGtin
            )
        {
            // This stays 0 for a bad GTIN. A valid GTIN with no matching device also gives 0,
            // because ExecuteScalar returns the default value.
            uint deviceId = 0;

            // This is the same six-byte check as in the other GTIN lookups, guarding the indexing
            // from pGtin[0] to pGtin[5] below.
            if ( pGtin != null && pGtin.Length == 6 ) 
            {
                // sql string
                string sqlString = @"
                            SELECT 
	                            exeliqo_devices.id
                            FROM	
	                            exeliqo_devices
                            WHERE     
                                exeliqo_devices.gtin0 = " + pGtin[0] + @" 
                            AND
                                exeliqo_devices.gtin1 = " + pGtin[1] + @"
                            AND
                                exeliqo_devices.gtin2 = " + pGtin[2] + @"
                            AND
                                exeliqo_devices.gtin3 = " + pGtin[3] + @"
                            AND
                                exeliqo_devices.gtin4 = " + pGtin[4] + @"
                            AND
                                exeliqo_devices.gtin5 = " + pGtin[5] + @"
                            LIMIT 1
                ";

                // query
                SQLiteCommand command = _dbConnection.CreateCommand( sqlString );

                // result
                deviceId = command.ExecuteScalar<uint>();
            }
            else
            {
                // do nothing
                // In the error case we return 0
            }

            // result
            return deviceId;
        }
        #endregion //getDeviceIdByGtin

        //////////////////////////////////////////////////////////////////////////
        // insertMemoryBankUnlockKey
        //////////////////////////////////////////////////////////////////////////
        #region insertMemoryBankUnlockKey
        /// <summary>
        /// inserts the unlockkey of a memory bank with its respective ecg-firmware - relation in database
        /// </summary>
        public void insertMemoryBankUnlockKey(
            uint pEcgFirmwareRelationId,
            UnlockKey pUnlockKey
            )
        {
            // sql string
            string sqlString = @"
                        INSERT INTO
                            exeliqo_ecg_memory_bank_unlock_keys
                        (
                            memory_bank_number,
                            rel_devices_fw_versions_id,
                            unlock_byte_H,
                            unlock_byte_M,
                            unlock_byte_L
                        )
                        VALUES
                        (
                            " + pUnlockKey.MemoryBankNumber + @",
                            " + pEcgFirmwareRelationId + @",
                            " + pUnlockKey.H + @",
                            " + pUnlockKey.M + @",
                            " + pUnlockKey.L + @"
                        )     
            ";

            // query
            SQLiteCommand command = _dbConnection.CreateCommand( sqlString );
            // pEcgFirmwareRelationId is written exactly as given and is expected to come from
            // specifyEcgFirmwareRelation or getEcgFirmwareDeviceRelation; passing the 0 that
            // specifyEcgFirmwareRelation returns for an existing relation links the key to
            // relation id 0. Nothing checks for an existing key for the same bank, and errors
            // propagate to the caller.
            command.ExecuteNonQuery();
        }
        #endregion //insertMemoryBankUnlockKey

        //////////////////////////////////////////////////////////////////////////
        // getMemoryBankUnlockKeys
        //////////////////////////////////////////////////////////////////////////
        #region getMemoryBankUnlockKeys
        /// <summary>
        /// returns all unlockkeys of the memory banks corresponding to the given ecg-firmware - relation in database
        /// </summary>
        public List<UnlockKey> getMemoryBankUnlockKeys(
            uint pEcgId,
            uint pFwVersionId
            )
        {
            // sql string
            string sqlString = @"
                        SELECT 
                            memory_bank_number as MemoryBankNumber,
		                    unlock_byte_H as H,
                            unlock_byte_M as M,
                            unlock_byte_L as L
		                FROM	
			                exeliqo_ecg_memory_bank_unlock_keys
                        JOIN
                            exeliqo_rel_devices_fw_versions
                        ON
                            exeliqo_ecg_memory_bank_unlock_keys.rel_devices_fw_versions_id = exeliqo_rel_devices_fw_versions.id
		                WHERE	
                            (
                                exeliqo_rel_devices_fw_versions.device_id = " + pEcgId + @"
                            AND
			                    exeliqo_rel_devices_fw_versions.fw_version_id = " + pFwVersionId + @"
			                )
            ";

            // query
            SQLiteCommand command = _dbConnection.CreateCommand( sqlString );
            // The list holds one UnlockKey per key row of this device/firmware relation, with
            // MemoryBankNumber filled. No relation or no keys gives an empty list, and there is no
            // ORDER BY, so the order is not fixed.
            List<UnlockKey> keyList = command.ExecuteQuery<UnlockKey>();

            // result
            return keyList;
        }
        #endregion //getMemoryBankUnlockKeys

        //////////////////////////////////////////////////////////////////////////
        // getMemoryBankUnlockKey
        //////////////////////////////////////////////////////////////////////////
        #region getMemoryBankUnlockKey
        /// <summary>
        /// returns the unlockkey of the respective memory bank
        /// </summary>
        public uint getMemoryBankUnlockKey(
            uint pMemoryBankNumber,
            uint pEcgId,
            uint pFwVersionId
            )
        {
            // sql string
            string sqlString = @"
                        SELECT 
		                    unlock_byte_H as H,
                            unlock_byte_M as M,
                            unlock_byte_L as L
		                FROM	
			                exeliqo_ecg_memory_bank_unlock_keys
                        JOIN
                            exeliqo_rel_devices_fw_versions
                        ON
                            exeliqo_ecg_memory_bank_unlock_keys.rel_devices_fw_versions_id = exeliqo_rel_devices_fw_versions.id
		                WHERE	
                            (
                                exeliqo_rel_devices_fw_versions.device_id = " + pEcgId + @"
                            AND
			                    exeliqo_rel_devices_fw_versions.fw_version_id = " + pFwVersionId + @"
                            AND
                                exeliqo_ecg_memory_bank_unlock_keys.memory_bank_number = " + pMemoryBankNumber + @"
			                )
                        LIMIT 1
            ";

            // query
            SQLiteCommand command = _dbConnection.CreateCommand( sqlString );
            // Only H, M and L are selected, so MemoryBankNumber on the fetched key stays unset;
            // the packed result does not need it.
            List<UnlockKey> keyList = command.ExecuteQuery<UnlockKey>();

            // This is the fallback used when no key row is found, so a miss is packed from these
            // bytes instead of raising an error.
            UnlockKey theKey = new UnlockKey(0, 0, 0, 0);
            // LIMIT 1 keeps at most one row. The bytes are then packed as H << 16 | M << 8 | L;
            // for example, H = 0x12, M = 0x34 and L = 0x56 give 0x123456, so only the low 24 bits
            // of the result are ever set.
            if ( (keyList != null) && (keyList.Count == 1) )
            {
                theKey = keyList[0];
            }
            else
            {
                // Error
            }

            // result
            return ((uint)theKey.H << 16) | ((uint)theKey.M << 8) | theKey.L;
        }
        #endregion //getMemoryBankUnlockKey

        //////////////////////////////////////////////////////////////////////////
        // sub class UnlockKey
        //////////////////////////////////////////////////////////////////////////
        #region UnlockKey
        /// <summary>
        /// to create an UnlockKey reuqires 4 bytes.
        /// one for the MemoryBankNumber, and 3 Bytes for the actual key
        /// 
        /// e.g. <c>H:M:L</c> is 0XFF872310
        /// </summary>
        public struct UnlockKey
        {
            ///////////////////////////////////////////////////////////////////////////
            // Constructor
            ///////////////////////////////////////////////////////////////////////////
            #region Constructor
            public UnlockKey( 
                byte pMemoryBankNumber,
                byte pH,
                byte pM,
                byte pL
                )
            {
                // The memory bank number comes first, followed by the three key bytes from high to
                // low, which is the order getMemoryBankUnlockKey packs them in.
                _memoryBankNumber = pMemoryBankNumber;
                _H = pH;
                _M = pM;
                _L = pL;
            } 
            #endregion //Constructor

            ///////////////////////////////////////////////////////////////////////////
            // Properties
            ///////////////////////////////////////////////////////////////////////////
            #region Properties
            public byte MemoryBankNumber
            {
                // The public setters on these properties let ExecuteQuery fill an UnlockKey from
                // the MemoryBankNumber, H, M and L column aliases.
                get
                {
                    return _memoryBankNumber;
                }
                set
                {
                    _memoryBankNumber = value;
                }
            }            
            ///////////////////////////////////////////////////////////////////////////
            public byte H
            {
                get
                {
                    return _H;
                }
                set
                {
                    _H = value;
                }
            }
            ///////////////////////////////////////////////////////////////////////////
            public byte M
            {
                get
                {
                    return _M;
                }
                set
                {
                    _M = value;
                }
            }
            ///////////////////////////////////////////////////////////////////////////
            public byte L
            {
                get
                {
                    return _L;
                }
                set
                {
                    _L = value;
                }
            }
            #endregion //Properties

            ///////////////////////////////////////////////////////////////////////////
            // fields
            ///////////////////////////////////////////////////////////////////////////
            #region Fields
            private byte _memoryBankNumber;
            /// <summary>
            /// Each key part is one full byte from 0 to 255, so a packed key ranges from 0 to
            /// 0xFFFFFF.
            /// </summary>
            private byte _H;
            private byte _M;
            private byte _L;
            #endregion //Fields
        }
        #endregion
    }
}
