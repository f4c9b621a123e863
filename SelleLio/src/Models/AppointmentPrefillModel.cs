/*
 * Plain data carriers for booking an appointment. The prefill bundles the option lists a booking
 * form offers (roles, providers, extended types, reasons, resources) with the currently chosen
 * provider, patient, date, reason and resource ids. Each provider lists its clinics and its
 * default duration and type. The warning info flags conditions found for a proposed appointment,
 * and reports working hours as a check-result object rather than a bool.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SelleLio.Models
{
    public class AppointmentPrefillModel
    {
        /// <summary>
        /// The list initialisers mean a JSON payload that omits these keys still yields empty lists
        /// rather than null.
        /// </summary>
        public List<AppointmentRoleModel> Roles { get; set; } = new List<AppointmentRoleModel>();
        public List<AppointmentProviderModel> Providers { get; set; } = new List<AppointmentProviderModel>();
        public int ProviderId { get; set; }
        public int PatientId { get; set; }
        public DateTime ScheduleDate { get; set; }
        public List<AppointmentTypeExtendedModel> AppointmentTypesExtended { get; set; } = new List<AppointmentTypeExtendedModel>();
        public List<AppointmentAppSpecificInfoModel> AppointmentReasons { get; set; } = new List<AppointmentAppSpecificInfoModel>();
        public int AppointmentReasonId { get; set; }
        public List<AppointmentAppSpecificInfoModel> AppointmentResources { get; set; } = new List<AppointmentAppSpecificInfoModel>();
        public int AppointmentResourceId { get; set; }
    }

    public class AppointmentClinicModel
    {
        public int ClinicId { get; set; }
        public string ClinicName { get; set; }
        /// <summary>
        /// Nullable, so "unknown" is kept apart from an explicit false.
        /// </summary>
        public bool? IsPrimary { get; set; }
    }

    public class AppointmentRoleModel
    {
        public int RoleID { get; set; }
        public string RoleName { get; set; }
    }

    public class AppointmentProviderModel
    {
        public int Id { get; set; }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// Built as "Last, First", such as "Doe, Jane". Null parts are treated as empty, and
        /// JsonIgnore keeps it out of serialised output.
        /// </summary>
        [JsonIgnore]
        public string FullName => LastName + ", " + FirstName;
        /// <summary>
        /// Nullable, unlike the other ids here, so a provider can have no role.
        /// </summary>
        public int? RoleId { get; set; }
        public List<AppointmentClinicModel> UserClinics { get; set; } = new List<AppointmentClinicModel>();
        public int DefaultDuration { get; set; }
        public int DefaultAppointmentTypeId { get; set; }
    }

    public class AppointmentTypeExtendedModel
    {
        public int AppointmentTypeExtendedId { get; set; }
        public string Description { get; set; }
    }

    public class AppointmentAppSpecificInfoModel
    {
        public int AppSpecificInfoId { get; set; }
        public string Description { get; set; }
    }

    public class AppointmentWarningInfo
    {
        public bool WarnAboutPastDate { get; set; }
        public bool WarnAboutMultipleAppointments { get; set; }
        public bool WarnAboutDoubleBook { get; set; }
        public AppointmentTimeWorkingHourCheckResult WarnAboutWorkingHours { get; set; }
    }
}
