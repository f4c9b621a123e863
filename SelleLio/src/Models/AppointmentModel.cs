/*
 * Carries one appointment as it arrives as JSON, and derives status, check-in and check-out flags
 * and display text from its fields. Most computed properties are evaluated on every read rather
 * than stored. Overview and Details return a caller-set value if there is one, and otherwise build
 * their text. Those two and ShowArrow are marked JsonIgnore, so they are left out of
 * serialisation.
 */
using System;
using Newtonsoft.Json;

namespace SelleLio.Models
{
    public class AppointmentModel
    {
        /// <summary>
        /// The JSON key "AppointmentId" binds to Id, so the payload's name and the property name
        /// differ.
        /// </summary>
        [JsonProperty("AppointmentId")]
        public int Id { get; set; }
        public int PatientId { get; set; }
        public string PatientName { get; set; }
        public int ProviderId { get; set; }
        public string ProviderName { get; set; }
        public int ClinicId { get; set; }
        public string ClinicName { get; set; }
        public int StatusId { get; set; }
        /// <summary>
        /// Each read parses StatusId's decimal text into the enum. An id with no matching member
        /// still converts, but it compares unequal to every named status.
        /// </summary>
        public AppointmentStatus Status { get { return (AppointmentStatus)System.Enum.Parse(typeof(AppointmentStatus), StatusId.ToString(), true); } }
        public string StatusString { get; set; }
        public DateTime ScheduledDateTime { get; set; }
        public DateTime? CheckInTime { get; set; }
        public DateTime? CheckOutTime { get; set; }
        public bool IsCancelled { get; set; }
        public int CancelReasonId { get; set; }
        public string CancelReasonString { get; set; }
        public string CancelComments { get; set; }
        public string Comments { get; set; }
        public int Duration { get; set; }
        public bool RequestSample { get; set; }
        public string AppointmentReason { get; set; }
        public AppointmentTypeExtendedModel AppointmentTypeExtended { get; set; }
        public bool IsAutoCheckInEnabled { get; set; }

        public bool CanCheckIn
        {
            get
            {
                // Compares calendar dates in local time, so an appointment at 23:00 today is
                // check-in-able at 08:00 today, but not one at 00:30 tomorrow.
                return ScheduledDateTime.Date == DateTime.Now.Date
                    && Status == AppointmentStatus.Scheduled;
            }
        }

        public bool CanCheckOut
        {
            get
            {
                // Missed counts as check-out-able along with the three in-visit states.
                return Status == AppointmentStatus.Waiting
                    || Status == AppointmentStatus.WithProvider
                    || Status == AppointmentStatus.WithStaff
                    || Status == AppointmentStatus.Missed;
            }
        }

        public bool CanShowOptions
        {
            get
            {
                return CanCheckIn || CanCheckOut;
            }
        }

        private string _overview;
        [JsonIgnore]
        public string Overview
        {
            get
            {
                // With no override, formats as the time, five spaces and the patient name, such as
                // "9:05 AM     Smith". The AM/PM designator follows the current culture.
                return _overview ?? (ScheduledDateTime.ToString("h:mm tt") + "     " + PatientName);
            }
            set
            {
                _overview = value;
            }
        }

        private string _details;
        [JsonIgnore]
        public string Details
        {
            get
            {
                // Skips null parts. For example, status "Scheduled", a null reason, type
                // "Follow-up" and provider "Lee" give "Scheduled Follow-up with Lee". A null
                // StatusString adds nothing, so the text then starts with a space.
                return _details ?? (StatusString + " " + (AppointmentReason == null ? "" : AppointmentReason + " ") + (AppointmentTypeExtended == null ? "" : AppointmentTypeExtended.Description + " ") + (ProviderName != null ? "with " + ProviderName : ""));
            }
            set
            {
                _details = value;
            }
        }
        [JsonIgnore]
        public bool ShowArrow { get { return Id > 0; } }

        public bool ShowComments
        {
            get
            {
                // Only null or the empty string hide comments, so a whitespace-only comment still
                // shows.
                return Comments != null && Comments != "";
            }
        }
    }
}
