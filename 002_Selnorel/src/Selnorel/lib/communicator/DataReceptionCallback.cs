/*
 * Declares the callback signature that receives a block of received bytes.
 */
using System.IO.Ports;
using _velrobex.lib.enums;
using Selnorel.lib.interfaces;

namespace Selnorel.lib.communicator {
    public delegate void DataReceptionCallback(byte[] receivedData);
}
