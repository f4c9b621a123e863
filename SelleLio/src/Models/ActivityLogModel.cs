/*
 * Data shape for one activity log entry; ActivityLogger fills object name, action, object id,
 * patient id and content, leaving the other fields at their defaults.
 */
using System;

namespace SelleLio.Models
{
    public class ActivityLogModel
    {
        public int ActivityId { get; set; }
        public string ObjectName { get; set; }
        public int ObjectId { get; set; }
        public string Action { get; set; }
        public int UserId { get; set; }
        public int PatientId { get; set; }
        public string SessionId { get; set; }
        public DateTime CreatedDate { get; set; }
        public string Content { get; set; }

    }
}
