/*
 * Which field a patient search filters on, numbered implicitly, with None as the zero and default
 * value.
 */
namespace SelleLio.Models
{
    public enum PatientSearchFilterTypes
    {
        None,
        HealthNumber,
        PatientName,
        RecordNumber,
        RequisitionNumber,
        ScriptNumber,
        PhoneNumber,
        SiteId,
        ProviderId,
        PharmacyId,
        SelfPay
    }
}
