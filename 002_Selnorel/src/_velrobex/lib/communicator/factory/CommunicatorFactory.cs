/*
 * Builds a communicator from a type and a parameter list, returning null when none can be made, so
 * callers must check the result. Both serial types first resolve a port name: SERIAL reads it from
 * the "port" parameter, and SERIAL_AUTO takes the first entry from Utilities.getBagComPort for the
 * given interface description. The port is then validated and wrapped in a SerialCommunicator with
 * a new FrameManager and 38400. FILE_STREAM needs no parameters, and any other type falls through
 * to null.
 */
using _velrobex.lib.utilities;
using _velrobex.lib.communicator.file_stream_communicator;
using _velrobex.lib.enums;
using _velrobex.lib.parameter;
using _velrobex.lib.parameter_manager;
using System;
using System.Collections.Generic;
using Selnorel.lib.communicator;
using Selnorel.lib.communicator.serial;
using Selnorel.lib.logger;
using Selnorel.lib.protocol;

namespace _velrobex.lib.communicator.factory
{
    class CommunicatorFactory
    {
        public static Communicator produceCommunicator(CommunicatorType pType, List<Parameter> pParameter)
        {
            Communicator communicator = null;

            switch (pType)
            {
                case CommunicatorType.SERIAL:
                // Both serial cases share the port lookup, validation and construction below; only
                // the source of comPort differs.
                case CommunicatorType.SERIAL_AUTO:
                    string comPort = null;
                    if (pType == CommunicatorType.SERIAL)
                    {
                        comPort = (String)ParameterManager.getParameterValue(pParameter, "port");                                                
                    }
                    else if (pType == CommunicatorType.SERIAL_AUTO)
                    {
                        string[] bagPorts = Utilities.getBagComPort("BAG USB DALI Interface", 1);

                        if (bagPorts != null && bagPorts.Length > 0)
                        {
                            // Only the first port found is used, even when more than one is
                            // returned.
                            comPort = bagPorts[0];
                        }
                        else
                        { 
                        }
                    }
                    else
                    {
                    }

                    // If the lookup gave no port or validation fails, communicator stays null and
                    // null is returned.
                    if (Utilities.validateComPort(comPort))
                    {
                        communicator = new SerialCommunicator(new FrameManager(), 38400, comPort);
                    }
                    else
                    { 
                    }
                    break;

                case CommunicatorType.FILE_STREAM:
                    communicator = new FileStreamCommunicator();
                    break;

                default:
                    break;
            }

            return communicator;
        }
    }
}
