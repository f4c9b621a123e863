/*
 * Holds the data shown on a patient dashboard, and derives display text from it.
 * PatientDashboardModel gathers sub-models and flattens the patient's tags into one summary
 * string. SampleScheduleDashboardModel describes a fixed periodic sample schedule and works out
 * the next due sample date. It encodes days as the digits 1 (Sunday) to 7 (Saturday), the same
 * scheme OpioidScriptMonitorDaysHelper uses. SampleDashboardModel reduces its tests to a single
 * status, which then drives its title and colour. The other classes are plain carriers for
 * appointments, scripts, pharmacy, clinic, referrer and demographics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SelleLio.Extensions;

namespace SelleLio.Models
{
    public class PatientDashboardModel
    {
        public int PatientId { get; set; }
        public string RecordNumber { get; set; }
        public bool IsAlertMessageActive { get; set; }
        public string AlertMessage { get; set; }
        public bool HasMissed3Doses { get; set; }
        /// <summary>
        /// The alert shows either when the message is active or when the missed-doses flag is set.
        /// </summary>
        public bool HasAlertMessages => IsAlertMessageActive || HasMissed3Doses;
        public string Classification { get; set; }
        public PatientDemographicsDashboardModel Demographics { get; set; }
        public PatientTagsModel Tags { get; set; }
        public SampleScheduleDashboardModel SampleSchedule { get; set; }
        public PharmacyDashboardModel Pharmacy { get; set; }
        public ClinicDashboardModel Clinic { get; set; }
        public ReferringPhysicianDashboardModel ReferredBy { get; set; }
        public CurrentOpioidScriptModel CurrentOpioidScript { get; set; }
        public CannabisKeyInfoDashboardModel CannabisKeyInfo { get; set; }
        public PainKeyInfoDashboardModel PainKeyInfo { get; set; }

        [JsonIgnore]
        public string TagsString
        {
            // Primary tags that are switched on come first, separated by ", ". Secondary tags with
            // a chosen value follow, each on its own line as "Name: Value". If no primary tag is
            // on but a secondary tag has a value, the result starts with a newline.
            get
            {
                var primaryTags = EnumerableEx.Yield(Tags.PrimaryTag1, Tags.PrimaryTag2, Tags.PrimaryTag3, Tags.PrimaryTag4, Tags.PrimaryTag5, Tags.PrimaryTag6);
                var primaryTagSummary = "";
                foreach (var tag in primaryTags)
                {
                    // A tag that is On but whose Type is neither Bool nor Date adds only the
                    // separator, with no name.
                    if (tag.On)
                    {
                        switch (tag.Type)
                        {
                            case PrimaryTagType.Bool:
                                primaryTagSummary += tag.Name;
                                break;
                            case PrimaryTagType.Date:
                                primaryTagSummary += tag.Name;
                                // A Date tag whose OtherValue does not parse still shows its name,
                                // just without a date.
                                if (DateTime.TryParse(tag.OtherValue, out var tagDate))
                                {
                                    primaryTagSummary = primaryTagSummary + ": " + tagDate.ToString("ddd MMM d, yyy");
                                }
                                break;
                        }
                        primaryTagSummary += ", ";
                    }
                }
                // Strips the separator left after the last primary tag. An empty summary is left
                // as it is.
                if (primaryTagSummary.EndsWith(", ", StringComparison.CurrentCulture)) {
                    primaryTagSummary = primaryTagSummary.Remove(primaryTagSummary.LastIndexOf(", ", StringComparison.CurrentCulture));
                }

                var secondaryTags = EnumerableEx.Yield(Tags.SecondaryTag1, Tags.SecondaryTag2, Tags.SecondaryTag3, Tags.SecondaryTag4);
                foreach (var tag in secondaryTags)
                {
                    // A secondary tag is skipped when it has no Value, or when its Value has no
                    // Name.
                    if (tag.Value?.Name != null)
                    {
                        primaryTagSummary = primaryTagSummary + "\n" + tag.Name + ": " + tag.Value.Name;
                    }
                }
                return primaryTagSummary;
            }
        }
    }

    public class TextLine
    {
        public string TheText1 { get; set; }
        public string TheText2 { get; set; }
        public string TheText3 { get; set; }
    }

    public class PatientTagsModel
    {
        public PatientPrimaryTagModel PrimaryTag1 { get; set; }
        public PatientPrimaryTagModel PrimaryTag2 { get; set; }
        public PatientPrimaryTagModel PrimaryTag3 { get; set; }
        public PatientPrimaryTagModel PrimaryTag4 { get; set; }
        public PatientPrimaryTagModel PrimaryTag5 { get; set; }
        public PatientPrimaryTagModel PrimaryTag6 { get; set; }
        public PatientSecondaryTagModel SecondaryTag1{ get; set; }
        public PatientSecondaryTagModel SecondaryTag2{ get; set; }
        public PatientSecondaryTagModel SecondaryTag3{ get; set; }
        public PatientSecondaryTagModel SecondaryTag4{ get; set; }
    }

    public class PatientPrimaryTagModel
    {
        public string Name { get; set; }
        public bool On { get; set; }
        public string OtherValue  { get; set; }
        public bool Active { get; set; }
        public PrimaryTagType Type { get; set; }
    }

    public class PatientSecondaryTagModel
    {
        public string Name { get; set; }
        public PatientSecondaryTagOption Value { get; set; }
        public bool Active { get; set; }
    }

    public class PatientSecondaryTagOption
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class SampleScheduleDashboardModel
    {
        public SampleScheduleType SampleScheduleType { get; set; }
        public string UrineDays { get; set; }
        public bool IsSundayScheduled { get; set; }
        public bool IsMondayScheduled { get; set; }
        public bool IsTuesdayScheduled { get; set; }
        public bool IsWednesdayScheduled { get; set; }
        public bool IsThursdayScheduled { get; set; }
        public bool IsFridayScheduled { get; set; }
        public bool IsSaturdayScheduled { get; set; }
        public string SampleScheduleDescription { get; set; }
        public SampleScheduleColor? SampleScheduleColour { get; set; }
        public int SamplePeriodWeeks { get; set; }
        public DateTime? SampleFixedStartDate { get; set; }
        public DateTime? LastSampleDate { get; set;}
        /// <summary>
        /// Any period of one week or less is shown as weekly. A longer period with no
        /// SampleFixedStartDate starts today, as GetNextSampleDate takes it.
        /// </summary>
        public string FixedPeriodicText 
        {
            get 
            { 
                string text;
                if (SamplePeriodWeeks > 1)
                {
                    var nextSampleDateText = GetNextSampleDate();
                    text = $"Every {SamplePeriodWeeks} weeks starting on {(SampleFixedStartDate ?? DateTime.Today).ToString("MMM dd, yyyy")}. \nNext sample: {nextSampleDateText}";
                }
                else
                {
                    text = $"Every week.";
                }

                return text;
            }
        }

        /// <summary>
        /// Works out the first listed weekday in the week from the fixed start (or today). Each
        /// such day is moved forward by whole periods until it is on or after today, and the
        /// earliest result is returned. That result is shown as "Today" or as a formatted date.
        /// </summary>
        private string GetNextSampleDate()
        {
            var today = DateTime.Today;
            var fixedStart = SampleFixedStartDate ?? DateTime.Today;
            var period = SamplePeriodWeeks;
            var nextDate = DateTime.MaxValue;
            var urineDays = UrineDays;
            var lastSampleDate = LastSampleDate;
            var daysInWeek = new List<DateTime>();

            // Takes the first seven days from the fixed start and keeps those whose day number
            // appears in UrineDays. The day numbers run from 1 for Sunday to 7 for Saturday.
            for (var i = 0; i < 7; i++)
            {
                if (urineDays.Contains(DayToUrineDayNumber(fixedStart.AddDays(i).DayOfWeek.ToString())))
                {
                    daysInWeek.Add(fixedStart.AddDays(i));
                }
            }

            foreach(var day in daysInWeek)
            {
                // The elapsed days are rounded up to whole periods. For example, with a period of
                // 2 weeks (14 days) and a day 20 days in the past: ceil(20/14) = 2, so 28 days are
                // added, which lands 8 days ahead.
                var dueDate = day >= today ? day : day.AddDays(7 * period * Math.Ceiling((today - day).TotalDays / (7 * period)));

                // If the sample due today has already been recorded today, the due date moves to
                // the next period instead.
                if(lastSampleDate != null && dueDate.Date == today.Date && lastSampleDate?.Date == dueDate.Date)
                { 
                    dueDate = dueDate.AddDays(7 * period);
                }

                nextDate = dueDate < nextDate ? dueDate : nextDate;
            }

            // If no day in the first week matches UrineDays, nextDate stays DateTime.MaxValue and
            // that value is formatted.
            return nextDate == today ? "Today" : nextDate.ToString("MMM dd, yyyy");
        }

        /// <summary>
        /// Maps a DayOfWeek name to the digit used in UrineDays. A name it does not know gets no
        /// digit.
        /// </summary>
        private string DayToUrineDayNumber(string day)
        {
            switch (day)
            {
                case "Sunday":
                    return "1";

                case "Monday":
                    return "2";

                case "Tuesday":
                    return "3";

                case "Wednesday":
                    return "4";

                case "Thursday":
                    return "5";

                case "Friday":
                    return "6";

                case "Saturday":
                    return "7";

                default:
                    return string.Empty;
            }
        }

        public List<SampleDashboardModel> ClearSamples { get; set; } = new List<SampleDashboardModel>();
        public List<SampleDashboardModel> PositiveSamples { get; set; } = new List<SampleDashboardModel>();
    }

    public class SampleDashboardModel
    {
        public int Id { get; set; }
        public DateTime SubmitDate { get; set; }
        public SampleTestStatus Status
        {
            // Abnormal outranks Invalid, and Invalid outranks Clear. A sample with no tests counts
            // as Clear.
            get
            {
                if (Tests.Any(o => o.Status == SampleTestStatus.Abnormal))
                {
                    return SampleTestStatus.Abnormal;
                }

                if (Tests.Any(o => o.Status == SampleTestStatus.Invalid))
                {
                    return SampleTestStatus.Invalid;
                }

                return SampleTestStatus.Clear;
            }
        }

        public string TestTitle
        {
            // Lists the codes of the abnormal tests, followed by the status. For example, tests A
            // (abnormal), B (clear) and C (abnormal) give " A, C  -  ABNORMAL". Any other status
            // gives just " CLEAR" or " INVALID".
            get
            {
                var result = string.Empty;
                if (Status == SampleTestStatus.Abnormal)
                {
                    foreach (var test in Tests)
                    {
                        if(test.Status == SampleTestStatus.Abnormal)
                        {
                            if(result == "")  
                            {              
                                result = $" {test.Code}";
                            }
                            else
                            {
                                result = $"{result}, {test.Code}";
                            }
                        }
                    }
                    return $"{result}  -  {Status.ToString().ToUpper()}";
                }
                else
                {
                    return $" {Status.ToString().ToUpper()}";
                }
            }
        }

        public string Color
        {
            // Maps each status to a named display colour. The final empty string is used only for
            // a status other than these three.
            get
            {
                if (Status == SampleTestStatus.Abnormal)
                {
                    return "Salmon";
                }

                if (Status == SampleTestStatus.Clear)
                {
                    return "LightGreen";
                }

                if (Status == SampleTestStatus.Invalid)
                {
                    return "BlanchedAlmond";
                }
                return "";
            }
        }

        public List<SampleTestDashboardModel> Tests { get; set; } = new List<SampleTestDashboardModel>();
    }

    public class SampleTestDashboardModel
    {
        public string Code { get; set; }
        public SampleTestStatus Status { get; set; }
    }

    public class CannabisKeyInfoDashboardModel
    {
        public AppointmentDashboardModel LastAppointment { get; set; }
        public AppointmentDashboardModel NextAppointment { get; set; }
        public List<CannabisScriptDashboardModel> CurrentScripts { get; set; } = new List<CannabisScriptDashboardModel>();
    }

    public class CannabisScriptDashboardModel
    {
        public double DailyQuantity { get; set; }
        public double MaxTHCPercentage { get; set; }
        public int Duration { get; set; }
        public DurationType DurationType { get; set; }
        public bool IsTHCNotApplicable { get; set; }
        public DateTime ScriptDate { get; set; }
        public DateTime EndDate { get; set; }
        public string PharmacyName { get; set; }
    }

    public class AppointmentDashboardModel
    {
        public DateTime? ScheduleDate { get; set; }
        public int StatusId { get; set; }
        public DateTime? ArrivalTime { get; set; }
        public string ProviderName { get; set; }
        public string AppointmentResource { get; set; }
        public string AppointmentReason { get; set; }
        public DateTime? CheckOutTime { get; set; }
    }

    public class PainKeyInfoDashboardModel
    {
        public AppointmentDashboardModel LastAppointment { get; set; }
        public AppointmentDashboardModel NextAppointment { get; set; }
        public List<GeneralScriptMedicationModel> CurrentScripts { get; set; } = new List<GeneralScriptMedicationModel>();
    }

    public class PharmacyDashboardModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
    }

    public class ClinicDashboardModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class ReferringPhysicianDashboardModel
    {
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Initial { get; set; }
        public string Prefix { get; set; }
        public string Suffix { get; set; }
    }

    public class PatientDemographicsDashboardModel
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FullName => LastName + ", " + FirstName;
        public string Gender { get; set; }
        public string Sex
        {
            get
            {
                // Null gives an empty string, "M" gives Male, and any other value gives Female.
                return Gender != null ? (Gender == "M" ? "Male" : "Female") : "";
            }
        }

        public DateTime BirthDate { get; set; }

        [JsonIgnore]
        public int Age
        {
            get
            {
                // Starts from the difference in years and takes one off if this year's birthday is
                // still to come. For example, someone born in month 10 whose year difference is 40
                // is 39 when today is in month 3.
                var today = DateTime.Today;
                var age = today.Year - BirthDate.Year;
                if (BirthDate > today.AddYears(-age))
                {
                    age--;
                }
                return age;
            }
        }

        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string City { get; set; }
        public string Province { get; set; }
        public string PostalCode { get; set; }
        public string EmailAddress { get; set; }
        public string HomePhone { get; set; }
        public string MobileOtherPhone { get; set; }
        public string Fax { get; set; }
        public string EmergencyContact { get; set; }
        public PatientType PatientType { get; set; }
        public string OtherInfo { get; set; }
        public bool IsConsentToBeContacted { get; set; }
    }

    public class CurrentOpioidScriptModel
    {
        public bool HasActiveScript { get; set; }
        public ScriptDrugType? Type { get; set; }
        public string DrugType { get; set; }
        public bool? ExpiresToday { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public DateTime? LastDoseDate { get; set; }
        public decimal? DailyTotal { get; set; }
        public string Level { get; set; }
        public MonitorDays MonitorDays { get; set; }
    }
}
