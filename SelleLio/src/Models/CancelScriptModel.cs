/*
 * One script cancellation request. Both dose cancel choices are nullable, so either may be left
 * unset.
 */
using System;

namespace SelleLio.Models
{
    public class CancelScriptModel
    {
        public int CancelTypeId { get; set; }
        public DateTime CancelDate { get; set; }
        public string CancelComments { get; set; }
        public DoseCancelTypeEnum? CarryCancelType { get; set; }
        public DoseCancelTypeEnum? InStockCancelType { get; set; }
    }
}
