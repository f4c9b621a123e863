/*
 * Base class for a script as listed and shown. Each subclass supplies the Overview and Details
 * text, and this class holds the shared provider, pharmacy, clinic, signing and printing data. It
 * derives from Prism's BindableBase, so subclasses can raise change notifications, although these
 * auto-properties do not raise any themselves.
 */
using System;
using Newtonsoft.Json;
using Prism.Mvvm;

namespace SelleLio.Models
{
    public abstract class ScriptModel : BindableBase
    {
        public int Id { get; set; }

        public ScriptDrugType Type { get; set; }

        public string ScriptKey { get; set; }

        [JsonIgnore]
        public abstract string Overview { get; }

        [JsonIgnore]
        public abstract string Details { get; }

        public string Comments { get; set; }

        public ScriptProviderModel Provider { get; set; }

        public ScriptPharmacyModel Pharmacy { get; set; }

        public ScriptClinicModel Clinic { get; set; }

        public bool IsSigned { get; set; }

        public PrintInfoModel PrintInfo { get; set; }
        public int PrintCount { get; set; }

        [JsonIgnore]
        public bool PrintIcon => PrintCount > 0;
        public DateTime CreatedDate { get; set; }
    }

    public class ScriptProviderModel
    {
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        [JsonIgnore]
        public string FullName => LastName + ", " + FirstName;
    }

    public class ScriptPharmacyModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string City { get; set; }
    }

    public class ScriptClinicModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
