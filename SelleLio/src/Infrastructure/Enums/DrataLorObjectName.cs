/*
 * Kinds of object that an activity can be recorded against.
 */
namespace SelleLio.Infrastructure.Enums
{
    public enum DrataLorObjectName
    {
        /// <summary>
        /// Default_NotProvided is member 0, so it is also the default value of any uninitialised
        /// field of this type.
        /// </summary>
        Default_NotProvided,
        /// <summary>
        /// Values are implicit and sequential, so inserting a member anywhere but the end shifts
        /// the number of every member after it.
        /// </summary>
        Appointment,
        User,
        Record,
        Patient,
        Note,
        PatientProvider,
        PatientReferringHistory,
        PatientSampleSchedule,
        PatientOtherInformation,
        PatientPharmacy,
        PatientPhoto,
        PatientDemographics,
        PatientClassification,
        PatientClinic,
        PayerInformation,
        PatientTag,
        Survey,
        MethadoneScript,
        SuboxoneScript,
        GeneralScript,
        UserAdminSettings,
        Calendar,
        Sample,
        LabResult,
        Billing,
        Document,
        DocumentManagement,
        SystemDocument,
        AppointmentBook,
        ExternalMedication,
        MedicationComment,
        Medication,
        BillingShell,
        NotApplicable,
        ClinicLogo,
        CannabinoidScript,
        Message
    }
}
