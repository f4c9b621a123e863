/*
 * Holds the permission flags that decide which patient actions and screens the current user can
 * reach. Each flag is a separate boolean with no logic between them, so one flag gates one
 * feature. A flag named ViewAndEdit covers both viewing and editing, and cannot grant only one of
 * them.
 */
namespace SelleLio.Models
{
    public class PermissionsModel
    {
        /// <summary>
        /// All flags default to false until they are set, so an unfilled model grants nothing.
        /// </summary>
        public bool CanAddNewPatientRecord { get; set; }

        #region edit patient
        public bool CanEditPatientDemographics { get; set; }
        public bool CanEditPatientProvider { get; set; }
        public bool CanEditPatientSampleSchedule { get; set; }
        public bool CanEditPatientCaseInfo { get; set; }
        #endregion
        /// <summary>
        /// Viewing case info has its own flag, separate from editing it in the region above.
        /// </summary>
        public bool CanViewPatientCaseInfo { get; set; }

        public bool CanViewAndEditPatientCpp { get; set; }

        public bool CanViewAndEditIntakeAssessment { get; set; }

        public bool CanViewAndEditPatientProfile { get; set; }

        public bool CanViewAndEditPatientHealthMontior { get; set; }

        public bool CanViewPatientNotes { get; set; }

        public bool CanCreatePatientNotes { get; set; }

        public bool CanViewPatientSamples { get; set; }

        public bool CanCreatePatientSamples { get; set; }

        public bool CanReassignPatientSamples { get; set; }

        public bool CanDeletePatientSamples { get; set; }

        public bool CanViewPatientOpioidScripts { get; set; }

        public bool CanCreatePatientOpioidScripts { get; set; }

        public bool CanViewPatientGeneralScripts { get; set; }

        public bool CanCreatePatientGeneralScripts { get; set; }

        public bool CanCancelGeneralScripts { get; set; }

        public bool CanViewPatientCannabinoidScripts { get; set; }

        public bool CanCreatePatientCannabinoidScripts { get; set; }

        public bool CanViewPatientMedications { get; set; }

        public bool CanViewAndEditPatientReferrals { get; set; }

        public bool CanViewPatientDocuments { get; set; }

        public bool CanAddPatientDocuments { get; set; }

        public bool CanViewPatientAppointments { get; set; }
        public bool CanAddPatientAppointments { get; set; }
        public bool CanViewPatientCalendar { get; set; }

        /// <summary>
        /// This flag covers access to the mobile app as a whole, not one patient action.
        /// </summary>
        public bool CanAccessPVMobile { get; set; }
    }
}
