/*
 * Declares the delivery record that extends BaseMessageObject with a sequence number, address,
 * target and originator, priority, expiry, kind, content size, status with its time and verbiage,
 * sync status and receiver ID. Status, Kind and SyncStatus are plain ints, not enums.
 */
using System;
using iAnywhere.QAnywhere;

namespace iAnywhere.QAnywhere.ClientImpl
{
    interface DeliveryObject : BaseMessageObject
	{
        long SeqNo { get; set; }
        
        string Address { get; set; }
        
        string Target { get; set; }
        
        string Originator { get; set; }
        
        int Priority { get; set; }
        
        // Used upon insert to insert null values for this column
        object Expires { get; set; }
        
        int Kind { get; set; }
        
        long ContentSize { get; set; }
        
        int Status { get; set; }
        
        DateTime StatusTime { get; set; }
        
        string Verbiage { get; set; }

        int SyncStatus { get; set; }

        string ReceiverId { get; set; }
    }
}
