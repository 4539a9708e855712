/*
 * Declares the callback type that receives a cell binding's raw data bytes.
 */
namespace App.Import
{
    internal delegate void DataReceivedHandler(CellBinding ip, byte[] data);
}
